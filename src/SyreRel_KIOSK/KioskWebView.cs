/*
 * Hosts a borderless, maximized WebView2 browser with a floating action button (FAB) that hides
 * after five seconds without nearby mouse activity and opens a menu for zoom, reload, endpoint
 * setup and exit. The constructor builds the controls, loads settings, starts the hide timer and
 * wires the menu, then launches InitializeAsync without awaiting it. InitializeAsync creates the
 * WebView2 environment, applies settings, restores the saved zoom and navigates to the stored
 * endpoint, asking for one if the stored value is not an absolute http/https URL. Mouse events
 * from the WebView are converted to form coordinates and passed to the form's own handlers, so the
 * FAB reappears near its last position.
 */
using Microsoft.Web.WebView2.Core;

namespace Pt.SyreRel.Kiosk;

public class KioskWebView : Form
{

    /// <summary>
    /// Settings store for the Endpoint and Zoom keys; every zoom change is saved at once.
    /// </summary>
    private readonly ConfigManager _config;
    private const string CONFIG_SECTION = "Application";
    private const string CONFIG_KEY_ENDPOINT = "Endpoint";
    private const string CONFIG_KEY_ZOOM = "Zoom";

    /// <summary>
    /// Polls the cursor every 100 ms (see InitializeFabAutoHide).
    /// </summary>
    private System.Windows.Forms.Timer _globalMouseTimer;


    private System.Windows.Forms.Timer _fabHideTimer;
    private const int FAB_HIDE_DELAY_MS = 5000; // 5 segundos
    /// <summary>
    /// The FAB rectangle captured when it was hidden, in form client coordinates; pointer proximity
    /// to it decides when the FAB comes back.
    /// </summary>
    private Rectangle _fabHiddenBounds; // Armazena posição do FAB escondido

    private System.ComponentModel.IContainer components;
    private FloatingActionButton floatingActionButton;
    private FloatingMenu floatingMenu;
    private Microsoft.Web.WebView2.WinForms.WebView2 WebView;

    public KioskWebView()
    {
        // Must run first: InitializeFabAutoHide reads the FAB's location and SubscribeEvents
        // attaches to floatingMenu, and both controls are created here.
        InitializeComponent();
        _config = new ConfigManager();
        InitializeFabAutoHide();
        SubscribeEvents();
        // The Task is not awaited; InitializeAsync catches its own exceptions, shows a message and
        // exits the application.
        InitializeAsync(); // Fire-and-forget
    }
    private void InitializeFabAutoHide()
    {
        // Timer para esconder automaticamente
        _fabHideTimer = new System.Windows.Forms.Timer { Interval = FAB_HIDE_DELAY_MS };
        // Fires once the full 5000 ms pass without a restart; ShowFab and mouse moves over a
        // visible FAB restart the countdown.
        _fabHideTimer.Tick += FabHideTimer_Tick;
        _fabHideTimer.Start();

        // Detecta movimento do mouse para mostrar
        MouseMove += KioskWebView_MouseMove;
        MouseClick += KioskWebView_MouseClick;

        // Salva posição inicial do FAB
        _fabHiddenBounds = new Rectangle(
            floatingActionButton.Location,
            floatingActionButton.Size
        );


        // Every 100 ms, if the cursor is inside the client area, a buttonless synthetic click at
        // that point goes to KioskWebView_MouseClick, so simply resting the pointer over the
        // hidden FAB's rectangle reveals it even when no real mouse event reaches the form.
        _globalMouseTimer = new System.Windows.Forms.Timer { Interval = 100 };
        _globalMouseTimer.Tick += (s, e) =>
        {
            var clientPos = this.PointToClient(Control.MousePosition);
            if (this.ClientRectangle.Contains(clientPos))
            {
                var args = new MouseEventArgs(MouseButtons.None, 0, clientPos.X, clientPos.Y, 0);
                KioskWebView_MouseClick(this, args);
            }
        };
        _globalMouseTimer.Start();
    }

    private void SubscribeWebViewMouseEvents()
    {
        // The docked WebView receives the mouse events; converting through screen coordinates into
        // form client coordinates makes them comparable with _fabHiddenBounds.
        WebView.MouseMove += (s, e) =>
        {
            var screenPos = WebView.PointToScreen(e.Location);
            var clientPos = this.PointToClient(screenPos);
            var args = new MouseEventArgs(e.Button, e.Clicks, clientPos.X, clientPos.Y, e.Delta);
            KioskWebView_MouseMove(WebView, args);
        };

        WebView.MouseClick += (s, e) =>
        {
            var screenPos = WebView.PointToScreen(e.Location);
            var clientPos = this.PointToClient(screenPos);
            var args = new MouseEventArgs(e.Button, e.Clicks, clientPos.X, clientPos.Y, e.Delta);
            KioskWebView_MouseClick(WebView, args);
        };
    }

    private void FabHideTimer_Tick(object? sender, EventArgs e)
    {
        // Stopped so the timer acts once per countdown instead of repeating.
        _fabHideTimer.Stop();
        HideFab();
    }

    private void HideFab()
    {
        if (floatingActionButton.Visible)
        {
            // Recaptured at hide time because the FAB is anchored bottom-left and moves when the
            // form resizes, so the initial position can be stale.
            _fabHiddenBounds = new Rectangle(floatingActionButton.Location, floatingActionButton.Size);
            floatingActionButton.Visible = false;
        }
    }

    private void ShowFab()
    {
        if (!floatingActionButton.Visible)
        {
            floatingActionButton.Visible = true;
        }

        // Stop then Start restarts the countdown from a full 5000 ms.
        _fabHideTimer.Stop();
        _fabHideTimer.Start();
    }

    private void KioskWebView_MouseMove(object? sender, MouseEventArgs e)
    {
        if (!floatingActionButton.Visible)
        {
            // Rectangle is a struct, so Inflate changes only this copy; a 64×64 FAB at (12, 404)
            // becomes 164×164 at (-38, 354).
            var expandedBounds = _fabHiddenBounds;
            expandedBounds.Inflate(50, 50);

            if (expandedBounds.Contains(e.Location))
            {
                ShowFab();
            }
        }
        else
        {
            // While the FAB is visible, any movement postpones hiding.
            _fabHideTimer.Stop();
            _fabHideTimer.Start();
        }
    }

    private void KioskWebView_MouseClick(object? sender, MouseEventArgs e)
    {
        // Unlike MouseMove, a click must fall inside the exact rectangle, with no 50 px margin.
        if (!floatingActionButton.Visible && _fabHiddenBounds.Contains(e.Location))
        {
            ShowFab();
        }
    }

    private void SubscribeEvents()
    {
        // FAB abre menu
        floatingActionButton.ShowMenuRequested += (_, __) =>
        {
            // The timer stays stopped while the menu is open; CloseRequested calls ShowFab, which
            // restarts it.
            floatingMenu.Visible = true;
            _fabHideTimer.Stop();
        };

       
        floatingMenu.CloseRequested += (_, __) =>
        {
            floatingMenu.Visible = false;
            ShowFab();
        };

        // Zoom
        floatingMenu.ZoomInRequested += (s, e) =>
        {
            WebView.ZoomFactor += 0.1;
            floatingMenu.UpdateZoomValue(WebView.ZoomFactor);
            _config.SetValue(CONFIG_SECTION, CONFIG_KEY_ZOOM, WebView.ZoomFactor.ToString());
            _config.Save();
        };

        floatingMenu.ResetZoomRequested += (s, e) =>
        {
            WebView.ZoomFactor = 1.0;
            floatingMenu.UpdateZoomValue(WebView.ZoomFactor);
            _config.SetValue(CONFIG_SECTION, CONFIG_KEY_ZOOM, WebView.ZoomFactor.ToString());
            _config.Save();
        };

        floatingMenu.ZoomOutRequested += (s, e) =>
        {
            WebView.ZoomFactor = Math.Max(0.1, WebView.ZoomFactor - 0.1);
            floatingMenu.UpdateZoomValue(WebView.ZoomFactor);
            _config.SetValue(CONFIG_SECTION, CONFIG_KEY_ZOOM, WebView.ZoomFactor.ToString());
            _config.Save();
        };

        floatingMenu.ConfigRequested += FloatingMenu_ConfigRequested;
        // Before InitializeAsync has finished, CoreWebView2 is null and refresh does nothing.
        floatingMenu.RefreshRequested += (s, e) => WebView?.CoreWebView2?.Reload();
        floatingMenu.ExitRequested += FloatingMenu_ExitRequested;
    }

    private async Task InitializeAsync()
    {
        try
        {
            // ===== WEBVIEW2 SETUP =====
            var userDataFolder = Path.Combine(
                Path.GetTempPath(),
                "SyreRelKiosk"
            );

            // Browser profile data goes to a subfolder of the temp path; a null
            // browserExecutableFolder lets WebView2 use the installed runtime.
            var environment = await CoreWebView2Environment.CreateAsync(
                browserExecutableFolder: null,
                userDataFolder: userDataFolder,
                options: null
            );

            // Must complete before the next steps: ConfigureWebViewSettings and NavigateToUrl
            // return without doing anything while CoreWebView2 is null.
            await WebView.EnsureCoreWebView2Async(environment);
            ConfigureWebViewSettings();
            SubscribeWebViewMouseEvents();


            // ===== ZOOM =====
            var savedZoom = Convert.ToDouble(_config.GetValue(CONFIG_SECTION, CONFIG_KEY_ZOOM, "1"));
            // Falls back to "1" when no zoom has been saved.
            WebView.ZoomFactor = savedZoom;
            floatingMenu.UpdateZoomValue(savedZoom);

            // ===== NAVEGAÇÃO =====
            var endpointUrl = _config.GetValue(CONFIG_SECTION, CONFIG_KEY_ENDPOINT, null);

            if (!IsValidUrl(endpointUrl))
            {
                endpointUrl = PromptUserAndSaveUrl();
            }

            if (!string.IsNullOrEmpty(endpointUrl))
            {
                NavigateToUrl(endpointUrl);
            }
            else
            {
                // A cancelled dialog leaves no endpoint, so startup ends the application.
                Application.Exit();
            }
        }
        catch (Exception ex)
        {
            // Any setup failure, including an unparseable saved zoom, is treated as fatal.
            MessageBox.Show($"Erro ao inicializar: {ex.Message}",
                "Erro Fatal", MessageBoxButtons.OK, MessageBoxIcon.Error);
            Application.Exit();
        }
    }

    private async void ConfigureWebViewSettings()
    {
        if (WebView.CoreWebView2 == null) return;

        var settings = WebView.CoreWebView2.Settings;

        // === BLOQUEIA TUDO EXCETO ZOOM ===
        settings.AreDefaultContextMenusEnabled = false;
        settings.AreDevToolsEnabled = false;
        settings.IsStatusBarEnabled = false;
        settings.IsZoomControlEnabled = true;  // zoom via CoreWebView2

        // Bloqueia TODOS os atalhos
        settings.AreBrowserAcceleratorKeysEnabled = false;

        // Eventos
        WebView.CoreWebView2.NavigationStarting += (s, e) =>
        {
            // The title stays on this loading text until a successful NavigationCompleted resets
            // it.
            this.Text = "SyreRel Kiosk - Carregando...";
        };

        WebView.CoreWebView2.NavigationCompleted += WebView_NavigationCompleted;
    }

    private string? PromptUserAndSaveUrl()
    {
        // Pre-fills the dialog with the stored endpoint, which may be null.
        using var configDialog = new ConfigDialog(
            _config.GetValue(CONFIG_SECTION, CONFIG_KEY_ENDPOINT, null)
        );

        if (configDialog.ShowDialog() != DialogResult.OK)
        {
            // Callers read null as "no change": startup exits, and the menu action does nothing.
            return null;
        }

        var url = configDialog.Url;

        try
        {
            // The URL is not checked here; NavigateToUrl validates it before navigating.
            _config.SetValue(CONFIG_SECTION, CONFIG_KEY_ENDPOINT, url);
            _config.Save();
        }
        catch (Exception ex)
        {
            // A failed save only warns; the URL is still returned and used for this session.
            MessageBox.Show($"Erro ao salvar configuração: {ex.Message}",
                "Aviso", MessageBoxButtons.OK, MessageBoxIcon.Warning);
        }

        return url;
    }

    private void NavigateToUrl(string url)
    {
        // Invalid URLs are ignored silently. The WebView stays hidden, showing the form's
        // background, until the first accepted navigation.
        if (WebView.CoreWebView2 != null && IsValidUrl(url))
        {
            WebView.CoreWebView2.Navigate(url);
            WebView.Visible = true;
        }
    }

    private bool IsValidUrl(string? url)
    {
        return !string.IsNullOrWhiteSpace(url) &&
               Uri.TryCreate(url, UriKind.Absolute, out var uri) &&
               (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps);
    }

    private void FloatingMenu_ConfigRequested(object? sender, EventArgs e)
    {
        var url = PromptUserAndSaveUrl();
        if (!string.IsNullOrEmpty(url))
        {
            NavigateToUrl(url);
            MessageBox.Show("Configuração atualizada com sucesso!",
                "Sucesso", MessageBoxButtons.OK, MessageBoxIcon.Information);
        }
    }

    private void FloatingMenu_ExitRequested(object? sender, EventArgs e)
    {
        var result = MessageBox.Show("Tem certeza que deseja sair da aplicação?",
            "Confirmar Saída", MessageBoxButtons.YesNo, MessageBoxIcon.Question);

        if (result == DialogResult.Yes)
        {
            Application.Exit();
        }
    }

    private void WebView_NavigationCompleted(object? sender,
        Microsoft.Web.WebView2.Core.CoreWebView2NavigationCompletedEventArgs e)
    {
        if (e.IsSuccess)
        {
            this.Text = $"SyreRel Kiosk";
        }
        else
        {
            // On failure the title keeps its loading text.
            MessageBox.Show($"Erro ao carregar página.\nCódigo: {e.WebErrorStatus}",
                "Erro de Navegação", MessageBoxButtons.OK, MessageBoxIcon.Warning);
        }
    }


    private void WebView_Click(object? sender, EventArgs e)
    {
        MessageBox.Show("Erro ao carregar página", "Erro de Navegação", MessageBoxButtons.OK, MessageBoxIcon.Warning);
    }
    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            _globalMouseTimer?.Dispose();
            _fabHideTimer?.Dispose();
            // The handler was attached only after CoreWebView2 existed, so it is detached only
            // then.
            if (WebView?.CoreWebView2 != null)
            {
                WebView.CoreWebView2.NavigationCompleted -= WebView_NavigationCompleted;
            }
        }
        base.Dispose(disposing);
    }

    /// <summary>
    /// FAB and menu are added before the WebView, which puts them above the docked WebView in
    /// z-order.
    /// </summary>
    private void InitializeComponent()
    {
        var resources = new System.ComponentModel.ComponentResourceManager(typeof(KioskWebView));
        floatingActionButton = new FloatingActionButton();
        floatingMenu = new FloatingMenu();
        WebView = new Microsoft.Web.WebView2.WinForms.WebView2();
        ((System.ComponentModel.ISupportInitialize)WebView).BeginInit();
        SuspendLayout();
        // 
        // floatingActionButton
        // 
        floatingActionButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
        floatingActionButton.BackColor = Color.Transparent;
        floatingActionButton.Location = new Point(12, 404);
        floatingActionButton.Name = "floatingActionButton";
        floatingActionButton.Size = new Size(64, 64);
        floatingActionButton.TabIndex = 0;
        // 
        // floatingMenu
        // 
        floatingMenu.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
        floatingMenu.BackColor = Color.White;
        floatingMenu.Location = new Point(10, 263);
        floatingMenu.Margin = new Padding(4);
        floatingMenu.Name = "floatingMenu";
        floatingMenu.Padding = new Padding(12);
        floatingMenu.Size = new Size(365, 205);
        floatingMenu.TabIndex = 1;
        floatingMenu.Visible = false;
        // 
        // WebView
        // 
        WebView.AllowExternalDrop = false;
        WebView.BackColor = Color.FromArgb(0, 15, 158);
        WebView.CreationProperties = null;
        WebView.DefaultBackgroundColor = Color.FromArgb(0, 15, 158);
        WebView.Dock = DockStyle.Fill;
        WebView.Location = new Point(0, 0);
        WebView.Name = "WebView";
        WebView.Size = new Size(640, 480);
        WebView.TabIndex = 6;
        WebView.Visible = false;
        WebView.ZoomFactor = 1D;
        // 
        // KioskWebView
        // 
        AutoScaleDimensions = new SizeF(7F, 15F);
        AutoScaleMode = AutoScaleMode.Font;
        BackColor = Color.FromArgb(26, 35, 46);
        ClientSize = new Size(640, 480);
        Controls.Add(floatingMenu);
        Controls.Add(floatingActionButton);
        Controls.Add(WebView);
        FormBorderStyle = FormBorderStyle.None;
        Icon = (Icon)resources.GetObject("$this.Icon");
        KeyPreview = true;
        Name = "KioskWebView";
        StartPosition = FormStartPosition.CenterScreen;
        Text = "SyreRel Kiosk";
        WindowState = FormWindowState.Maximized;
        ((System.ComponentModel.ISupportInitialize)WebView).EndInit();
        ResumeLayout(false);
    }
}
