/*
 * Loads the embedded icon font once, in the static constructor, and picks its family by name.
 * Failures are stored as a message, not thrown, for IsCustomFontAvailable and
 * GetInitializationError to report. GetIconFont returns a new Font each call for the caller to
 * dispose. Cleanup clears the family and frees everything, so it comes after the last GetIconFont.
 */
using System.Drawing.Text;
using System.Runtime.InteropServices;

namespace Pt.SyreRel.Kiosk;

public static class FontManager
{
    private const string FONT_FAMILY = "RentaRel Icons";

    private static PrivateFontCollection? _fonts;
    private static IntPtr _fontMemory;
    private static FontFamily? _family;
    private static string? _error;

    static FontManager()
    {
        try
        {
            var data = Properties.Resources.Rentarel_ICON;
            // GDI+ reads the font from this block for the collection's lifetime, so the block
            // stays allocated until Cleanup has disposed the collection.
            _fontMemory = Marshal.AllocCoTaskMem(data.Length);
            Marshal.Copy(data, 0, _fontMemory, data.Length);

            _fonts = new PrivateFontCollection();
            _fonts.AddMemoryFont(_fontMemory, data.Length);
            _family = _fonts.Families.FirstOrDefault(f => f.Name == FONT_FAMILY);

            if (_family == null)
            {
                _error = $"A família \"{FONT_FAMILY}\" não existe no recurso Rentarel_ICON.";
            }
        }
        catch (Exception ex)
        {
            _error = ex.Message;
        }
    }

    public static bool IsCustomFontAvailable => _family != null;

    public static string? GetInitializationError() => _error;

    // Fonte de ícones para o FAB e o menu
    public static Font GetIconFont(float size) => new(_family!, size, GraphicsUnit.Pixel);

    public static void Cleanup()
    {
        _family = null;
        _fonts?.Dispose();
        _fonts = null;

        if (_fontMemory != IntPtr.Zero)
        {
            Marshal.FreeCoTaskMem(_fontMemory);
            _fontMemory = IntPtr.Zero;
        }
    }
}
