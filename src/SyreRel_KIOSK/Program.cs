/*
 * Starts the application. Main sets a per-user touch-keyboard registry flag, configures WinForms
 * rendering and checks FontManager for the required icon font. A missing font shows an error,
 * writes a crash log and ends startup; otherwise font cleanup is registered for exit and the kiosk
 * window runs. TouchKeyboardHelper starts osk.exe, or shows and hides its window through user32.
 * Errors inside the registry and keyboard helpers are swallowed.
 */
using System.Runtime.Versioning;
using System.Diagnostics;

namespace Pt.SyreRel.Kiosk;

static class Program
{
    [STAThread]
    static void Main()
    {
        // Only touches the registry, so it can run before any WinForms setup.
        TouchKeyboardConfig.EnableAutomaticKeyboardOnce();
        // These three calls must come before any window is created;
        // SetCompatibleTextRenderingDefault throws once one exists.
        Application.SetHighDpiMode(HighDpiMode.SystemAware);
        Application.EnableVisualStyles();
        Application.SetCompatibleTextRenderingDefault(false);

        if (!FontManager.IsCustomFontAvailable)
        {
            var error = FontManager.GetInitializationError();
            MessageBox.Show(
                $"ERRO CRÍTICO: Fonte RentaRel Icons não foi encontrada.\n\n" +
                $"Detalhes técnicos:\n{error}\n\n" +
                $"A aplicação não pode continuar sem os recursos necessários.\n" +
                $"Contacte o suporte técnico.",
                "Recurso Obrigatório Ausente",
                MessageBoxButtons.OK,
                MessageBoxIcon.Error);

            // Log para diagnóstico
            LogCriticalError("Font initialization failed: " + error);

            // Returning before Application.Run ends the process without showing the kiosk window.
            return; // Fecha a aplicação
        }

        // Limpa a fonte quando a aplicação encerra normalmente
        Application.ApplicationExit += (s, e) =>
        {
            // Registered only after the font check succeeds.
            FontManager.Cleanup();
        };

        // === CONTINUA INICIALIZAÇÃO NORMAL ===
        Application.Run(new KioskWebView());
    }

    private static void LogCriticalError(string message)
    {
        try
        {
            var logPath = Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                "SyreRelKiosk",
                "Logs"
            );
            // Does nothing when the folder already exists.
            Directory.CreateDirectory(logPath);

            // The name has one-second resolution, so two crashes in the same second write to the
            // same file.
            File.WriteAllText(
                Path.Combine(logPath, $"crash_{DateTime.Now:yyyyMMdd_HHmmss}.log"),
                $"[{DateTime.Now:yyyy-MM-dd HH:mm:ss}] CRITICAL ERROR\n{message}\n" +
                $"OS: {Environment.OSVersion}\n" +
                $"App: {Application.ProductVersion}\n"
            );
        }
        catch { } // Se até log falhar, apenas ignora
    }
}



internal static class TouchKeyboardConfig
{
    const string RegistryPath = @"Software\Microsoft\TabletTip\1.7";
    const string RegistryValueName = "EnableDesktopModeAutoInvoke";

    [SupportedOSPlatform("windows")]
    public static void EnableAutomaticKeyboardOnce()
    {
        try
        {
            // Opens the key, or creates it if missing, under HKEY_CURRENT_USER, so no machine-wide
            // rights are needed.
            using var key = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(RegistryPath);
            if (key == null)
            {
                return;
            }

            var value = key.GetValue(RegistryValueName);

            // Writes only when the value is missing, is not a DWORD read as int, or differs from
            // 1, so later starts leave it unchanged.
            if (value is not int intValue || intValue != 1)
            {
                key.SetValue(RegistryValueName, 1, Microsoft.Win32.RegistryValueKind.DWord);

            }

        }
        catch (Exception)
        {
        }
    }
}


[SupportedOSPlatform("windows")]
public static class TouchKeyboardHelper
{
    private static class NativeMethods
    {
        public const int SW_HIDE = 0;
        public const int SW_SHOW = 5;

        [System.Runtime.InteropServices.DllImport("user32.dll", CharSet = System.Runtime.InteropServices.CharSet.Unicode, SetLastError = true)]
        public static extern IntPtr FindWindow(string lpClassName, string? lpWindowName);

        [System.Runtime.InteropServices.DllImport("user32.dll", SetLastError = true)]
        public static extern bool ShowWindow(IntPtr hWnd, int nCmdShow);
    }

    // Caminho padrão do osk.exe
    private static readonly string OskPath = Path.Combine(Environment.SystemDirectory, "osk.exe");
    const string OskWndClass = "OSKMainClass";

    public static void ShowFallbackKeyboard()
    {
        // Returns silently when osk.exe is absent from the system directory.
        if (!File.Exists(OskPath))
        {

            return;
        }

        try
        {
            // Se ainda não existe janela do osk, inicia o processo
            if (Process.GetProcessesByName("osk").Length == 0)
            {
                // Launched through the shell only when no process named "osk" is running.
                Process.Start(new ProcessStartInfo
                {
                    FileName = OskPath,
                    UseShellExecute = true,
                    WindowStyle = ProcessWindowStyle.Normal
                });
            }
            else
            {
                // Se já existe, apenas mostre a janela (útil após GO BACK)
                IntPtr hWnd = NativeMethods.FindWindow(OskWndClass, null);
                // FindWindow returns zero when no window has that class.
                if (hWnd != IntPtr.Zero)
                {
                    NativeMethods.ShowWindow(hWnd, NativeMethods.SW_SHOW);
                }
            }
        }
        catch (Exception)
        {
        }
    }

    public static void HideFallbackKeyboard()
    {
        try
        {
            // Hiding keeps the osk process alive, so a later ShowFallbackKeyboard only has to show
            // the existing window.
            IntPtr hWnd = NativeMethods.FindWindow(OskWndClass, null);
            if (hWnd != IntPtr.Zero)
            {
                NativeMethods.ShowWindow(hWnd, NativeMethods.SW_HIDE);
            }
        }
        catch (Exception)
        {
        }
    }
}
