/*
 * Writes a config file by hand, with a key before any header, padded spaces and an '=' inside a
 * value. It then checks per-section reads, the default for a missing section, and that Save keeps
 * every section readable.
 */
using Xunit;

namespace Pt.SyreRel.Kiosk.Tests;

public class ConfigManagerTests
{
    [Fact]
    public void ReadsTheKeysOfEachSectionAndSavesThemBack()
    {
        Kiosk.Settings(null);
        File.WriteAllText(Kiosk.ConfigFile, "Zoom=2\n[Outra]\nZoom=3\n\n[Application]\n  Zoom = 1.5 \nEndpoint=http://a/?b=c\n");

        var config = new ConfigManager();
        Assert.Equal("1.5", config.GetValue("Application", "Zoom", null));
        Assert.Equal("http://a/?b=c", config.GetValue("Application", "Endpoint", null));
        Assert.Equal("1", config.GetValue("Nenhuma", "Zoom", "1"));

        config.SetValue("Application", "Zoom", "1.1");
        config.Save();
        Assert.Equal("1.1", new ConfigManager().GetValue("Application", "Zoom", null));
        Assert.Equal("3", new ConfigManager().GetValue("Outra", "Zoom", null));
    }
}
