/*
 * Keeps an INI-style settings file under the user's local application data folder as in-memory
 * maps of section to key to value. The constructor reads the file once, if it exists. GetValue and
 * SetValue work on memory only, and nothing reaches the disk until Save rewrites the whole file
 * from every section.
 */
using System.Text;

namespace Pt.SyreRel.Kiosk;

public class ConfigManager
{
    private readonly string _path = Path.Combine(
        Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
        "SyreRelKiosk",
        "config.ini"
    );

    private readonly Dictionary<string, Dictionary<string, string>> _sections = new();

    public ConfigManager()
    {
        if (!File.Exists(_path)) return;

        Dictionary<string, string>? section = null;
        foreach (var rawLine in File.ReadAllLines(_path))
        {
            var line = rawLine.Trim();
            var separator = line.IndexOf('=');

            if (line.StartsWith("[") && line.EndsWith("]"))
            {
                section = GetSection(line.Substring(1, line.Length - 2).Trim());
            }
            else if (section != null && separator > 0)
            {
                section[line.Substring(0, separator).Trim()] = line.Substring(separator + 1).Trim();
            }
        }
    }

    public string? GetValue(string section, string key, string? defaultValue)
    {
        return _sections.TryGetValue(section, out var values) && values.TryGetValue(key, out var value)
            ? value
            : defaultValue;
    }

    public void SetValue(string section, string key, string value)
    {
        GetSection(section)[key] = value;
    }

    public void Save()
    {
        Directory.CreateDirectory(Path.GetDirectoryName(_path)!);

        var text = new StringBuilder();
        foreach (var section in _sections)
        {
            text.AppendLine($"[{section.Key}]");
            foreach (var pair in section.Value)
            {
                text.AppendLine($"{pair.Key}={pair.Value}");
            }
            text.AppendLine();
        }
        File.WriteAllText(_path, text.ToString());
    }

    private Dictionary<string, string> GetSection(string name)
    {
        if (!_sections.TryGetValue(name, out var values))
        {
            values = new Dictionary<string, string>();
            _sections[name] = values;
        }
        return values;
    }
}
