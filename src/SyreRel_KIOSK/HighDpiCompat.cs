/*
 * Adds a static SetHighDpiMode to Application through a C# extension block. On Windows NT it calls
 * user32's SetProcessDPIAware whatever mode is passed; elsewhere it does nothing.
 */
using System.Runtime.InteropServices;

namespace Pt.SyreRel.Kiosk;

// O .NET Framework 4.8 não tem Application.SetHighDpiMode: equivalente para o Program.Main
internal enum HighDpiMode
{
    SystemAware
}

internal static class HighDpiCompat
{
    [DllImport("user32.dll")]
    private static extern bool SetProcessDPIAware();

    extension(Application)
    {
        public static void SetHighDpiMode(HighDpiMode mode)
        {
            if (Environment.OSVersion.Platform == PlatformID.Win32NT)
            {
                SetProcessDPIAware();
            }
        }
    }
}
