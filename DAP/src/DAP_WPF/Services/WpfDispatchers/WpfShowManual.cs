/*
 * Resolves the route's parameters against the white-label base URL and hands the result to the
 * system browser; the web view itself is left where it is.
 */
using Microsoft.Web.WebView2.Core;
using WhiteLabeling;

namespace DAP_WPF.Services.WpfDispatchers;

/// <summary>
/// "manual/{url}": opens the manual in the browser.
/// </summary>
public class WpfShowManual : IWebDispatchable
{
    public Task DispatchAsync(object[] parameters, CoreWebView2 webView2, MainWindow mainWindow, IServiceProvider serviceProvider)
    {
        WpfDispatchHelper.OpenInBrowser(WpfDispatchHelper.GetUrl(parameters, WhiteLabelHelper.Url));
        return Task.CompletedTask;
    }
}
