// Stand-in for WebView2 (Microsoft.Web.WebView2.Core.CoreWebView2Settings): the switches are kept, the stand-in has no menus, tools or keys to switch.
namespace Microsoft.Web.WebView2.Core;

public class CoreWebView2Settings
{
    public bool AreDefaultContextMenusEnabled { get; set; } = true;

    public bool AreDevToolsEnabled { get; set; } = true;

    public bool IsStatusBarEnabled { get; set; } = true;

    public bool IsZoomControlEnabled { get; set; } = true;

    public bool AreBrowserAcceleratorKeysEnabled { get; set; } = true;
}
