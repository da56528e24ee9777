/*
 * Helpers for the kiosk tests, which run one at a time (parallelization is off for the assembly)
 * and share the config file, the page's visit counter and the message loop. Settings rewrites the
 * config. Run shows a new KioskWebView, plays the script once it is shown, and rethrows any
 * failure after the loop ends. Answer must be armed before the action that opens a dialog.
 */
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Text;
using Microsoft.Web.WebView2.WinForms;
using Timer = System.Windows.Forms.Timer;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace Pt.SyreRel.Kiosk.Tests;

// Corre o quiosque como o Program.Main, com definições numa pasta própria e uma página servida em 127.0.0.1
internal static class Kiosk
{
    private static readonly HttpListener Server = new();
    private static readonly List<Timer> Pending = new();
    private static int _visits;

    public static readonly string SiteUrl = $"http://127.0.0.1:{FreePort()}/";

    static Kiosk()
    {
        // On Linux, LocalApplicationData follows XDG_DATA_HOME, so settings go to a fresh
        // temporary folder for this test run.
        Environment.SetEnvironmentVariable("XDG_DATA_HOME", Path.Combine(Path.GetTempPath(), Path.GetRandomFileName()));
        Server.Prefixes.Add(SiteUrl);
        Server.Start();
        // Every request gets a page whose heading counts visits, so each load, reload included,
        // shows new text such as 'Visita 1', then 'Visita 2'.
        new Thread(() =>
        {
            while (true)
            {
                var context = Server.GetContext();
                var page = Encoding.UTF8.GetBytes($"<html><body><h1>Visita {Interlocked.Increment(ref _visits)}</h1></body></html>");
                context.Response.OutputStream.Write(page, 0, page.Length);
                context.Response.Close();
            }
        }) { IsBackground = true }.Start();
    }

    public static string ConfigFile => Path.Combine(
        Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "SyreRelKiosk", "config.ini");

    public static void Settings(string? endpoint, string? zoom = null)
    {
        if (File.Exists(ConfigFile)) File.Delete(ConfigFile);
        var config = new ConfigManager();
        if (endpoint != null) config.SetValue("Application", "Endpoint", endpoint);
        if (zoom != null) config.SetValue("Application", "Zoom", zoom);
        config.Save();
    }

    public static string? Saved(string key) => new ConfigManager().GetValue("Application", key, null);

    public static void Run(Func<KioskWebView, Task> script)
    {
        Exception? failure = null;
        var kiosk = new KioskWebView();
        var context = new ApplicationContext(kiosk);
        // After 20 s, a still-open kiosk counts as a timeout; open dialogs are cancelled and the
        // loop is ended so Run can return.
        var guard = new Timer { Interval = 20000 };
        guard.Tick += (_, _) =>
        {
            if (!kiosk.IsDisposed) failure = new TimeoutException();
            Dialogs().ForEach(f => f.DialogResult = DialogResult.Cancel);
            // O Mono perde o pedido de saída que envia à janela principal quando esta já foi destruída
            context.MainForm = null;
            Application.Exit();
        };
        guard.Start();
        kiosk.Shown += async (_, _) =>
        {
            // The script runs on the UI thread, and the form closes whether it passed or failed,
            // which ends the context's loop.
            try { await script(kiosk); }
            catch (Exception ex) { failure = ex; }
            kiosk.Close();
        };
        Application.Run(context);
        guard.Dispose();
        Pending.ForEach(timer => timer.Dispose());
        if (failure != null) ExceptionDispatchInfo.Capture(failure).Throw();
    }

    public static async Task Until(Func<bool> condition)
    {
        // Polls every 50 ms and throws TimeoutException once the wait passes 10000 ms, that is
        // after 201 delays, or about 10 s.
        for (var waited = 0; !condition(); waited += 50)
        {
            if (waited > 10000) throw new TimeoutException();
            await Task.Delay(50);
        }
    }

    public static WebView2 View(KioskWebView kiosk) => kiosk.Controls.OfType<WebView2>().Single();

    public static Task Loaded(KioskWebView kiosk) => Until(() => View(kiosk).Text.StartsWith("Visita"));

    public static IEnumerable<Control> All(Control parent) =>
        parent.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(All(c)));

    public static void Press(Control parent, string text) =>
        All(parent).OfType<Button>().Single(b => b.Text == text).PerformClick();

    /// <summary>
    /// Invokes a protected handler such as OnClick or OnMouseMove by reflection, to simulate input.
    /// </summary>
    public static void Raise(Control control, string method, EventArgs args) =>
        control.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic)!.Invoke(control, new object[] { args });

    // Responde ao próximo diálogo ou caixa de mensagem e devolve "título: texto" do que mostrou
    public static Func<string> Answer(Action<Form> answer)
    {
        // A 50 ms timer waits for any open form other than the kiosk, answers the first one once
        // and stops. The text after the colon comes from a private msgbox_text field if the form
        // has one, and is empty otherwise. Until then, shown stays empty.
        var shown = "";
        var timer = new Timer { Interval = 50 };
        Pending.Add(timer);
        timer.Tick += (_, _) =>
        {
            var form = Dialogs().FirstOrDefault();
            if (form == null) return;
            timer.Stop();
            shown = $"{form.Text}: {form.GetType().GetField("msgbox_text", BindingFlags.Instance | BindingFlags.NonPublic)?.GetValue(form)}";
            answer(form);
        };
        timer.Start();
        return () => shown;
    }

    public static Func<string> Answer(DialogResult result) => Answer(form => form.DialogResult = result);

    public static Action<Form> Type(string? url) => dialog =>
    {
        if (url != null) dialog.Controls.OfType<TextBox>().Single().Text = url;
        Press(dialog, url != null ? "OK" : "Cancelar");
    };

    private static List<Form> Dialogs() => Application.OpenForms.Cast<Form>().Where(f => f is not KioskWebView).ToList();

    /// <summary>
    /// The port had no listener when checked, so connections to it are expected to fail.
    /// </summary>
    public static string ClosedUrl() => $"http://127.0.0.1:{FreePort()}/";

    private static int FreePort()
    {
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        var port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return port;
    }
}
