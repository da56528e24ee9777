// Stand-in for WebView2 (Microsoft.Web.WebView2.Core.CoreWebView2NavigationStartingEventArgs).
namespace Microsoft.Web.WebView2.Core;

/// <summary>
/// Empty here; WebView2's version carries Uri and Cancel.
/// </summary>
public class CoreWebView2NavigationStartingEventArgs : EventArgs
{
}
