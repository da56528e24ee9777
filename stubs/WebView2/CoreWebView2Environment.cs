// Stand-in for WebView2 (Microsoft.Web.WebView2.Core.CoreWebView2Environment): only makes the user data folder.
namespace Microsoft.Web.WebView2.Core;

public class CoreWebView2Environment
{
    public static async Task<CoreWebView2Environment> CreateAsync(
        string? browserExecutableFolder, string userDataFolder, CoreWebView2EnvironmentOptions? options)
    {
        await Task.Yield();
        Directory.CreateDirectory(userDataFolder);
        return new CoreWebView2Environment();
    }
}
