// Stand-in for WebView2 (Microsoft.Web.WebView2.Core.CoreWebView2NavigationCompletedEventArgs).
namespace Microsoft.Web.WebView2.Core;

/// <summary>
/// Unlike WebView2's class, this stub has no NavigationId.
/// </summary>
public class CoreWebView2NavigationCompletedEventArgs : EventArgs
{
    internal CoreWebView2NavigationCompletedEventArgs(bool isSuccess, CoreWebView2WebErrorStatus webErrorStatus)
    {
        IsSuccess = isSuccess;
        WebErrorStatus = webErrorStatus;
    }

    public bool IsSuccess { get; }

    public CoreWebView2WebErrorStatus WebErrorStatus { get; }
}
