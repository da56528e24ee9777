// Stand-in for WebView2 (Microsoft.Web.WebView2.Core.CoreWebView2): downloads the page and hands its text to the control.
using System.Net;
using System.Text;
using System.Text.RegularExpressions;

namespace Microsoft.Web.WebView2.Core;

public class CoreWebView2
{
    private readonly Control _view;
    private string? _source;

    internal CoreWebView2(Control view)
    {
        _view = view;
    }

    public CoreWebView2Settings Settings { get; } = new();

    public event EventHandler<CoreWebView2NavigationStartingEventArgs>? NavigationStarting;

    public event EventHandler<CoreWebView2NavigationCompletedEventArgs>? NavigationCompleted;

    public async void Navigate(string uri)
    {
        _source = uri;
        NavigationStarting?.Invoke(this, new CoreWebView2NavigationStartingEventArgs());

        var status = CoreWebView2WebErrorStatus.Unknown;
        try
        {
            using var client = new WebClient { Encoding = Encoding.UTF8 };
            var html = await client.DownloadStringTaskAsync(uri);
            // The text kept is what lies outside head, script and style elements and all other
            // tags, with whitespace runs collapsed and entities decoded; WebView2 instead renders
            // the markup.
            var text = Regex.Replace(html, @"<(head|script|style)\b[\s\S]*?</\1>|<[^>]*>", " ", RegexOptions.IgnoreCase);
            _view.Text = WebUtility.HtmlDecode(Regex.Replace(text, @"\s+", " ").Trim());
            NavigationCompleted?.Invoke(this, new CoreWebView2NavigationCompletedEventArgs(true, status));
            return;
        }
        catch (WebException ex)
        {
            status = ex.Status switch
            {
                WebExceptionStatus.ConnectFailure => CoreWebView2WebErrorStatus.CannotConnect,
                WebExceptionStatus.NameResolutionFailure => CoreWebView2WebErrorStatus.HostNameNotResolved,
                WebExceptionStatus.ProtocolError => CoreWebView2WebErrorStatus.HttpError,
                _ => CoreWebView2WebErrorStatus.Unknown
            };
        }
        NavigationCompleted?.Invoke(this, new CoreWebView2NavigationCompletedEventArgs(false, status));
    }

    public void Reload()
    {
        if (_source != null)
        {
            Navigate(_source);
        }
    }
}
