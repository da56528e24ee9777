// Stand-in for WebView2 (Microsoft.Web.WebView2.Core.CoreWebView2WebErrorStatus): the failures the stand-in tells apart.
namespace Microsoft.Web.WebView2.Core;

public enum CoreWebView2WebErrorStatus
{
    Unknown,
    CannotConnect,
    HostNameNotResolved,
    HttpError
}
