// Stand-in for WebView2 (Microsoft.Web.WebView2.WinForms.CoreWebView2CreationProperties): no properties are read.
namespace Microsoft.Web.WebView2.WinForms;

public class CoreWebView2CreationProperties
{
}
