// Stand-in for WebView2 (Microsoft.Web.WebView2.Core.CoreWebView2EnvironmentOptions): no options are read.
namespace Microsoft.Web.WebView2.Core;

public class CoreWebView2EnvironmentOptions
{
}
