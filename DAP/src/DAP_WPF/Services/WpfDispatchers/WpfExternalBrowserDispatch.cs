/*
 * Rejoins the split query into a URL, resolving a relative one against the white label site, and
 * opens it in the default browser.
 */
using Microsoft.Web.WebView2.Core;
using WhiteLabeling;

namespace DAP_WPF.Services.WpfDispatchers;

/// <summary>
/// "externalbrowser/{url}": opens the URL in the browser.
/// </summary>
public class WpfExternalBrowserDispatch : IWebDispatchable
{
    public Task DispatchAsync(object[] parameters, CoreWebView2 webView2, MainWindow mainWindow, IServiceProvider serviceProvider)
    {
        // A URL that is neither http nor https is dropped without any message.
        WpfDispatchHelper.OpenInBrowser(WpfDispatchHelper.GetUrl(parameters, WhiteLabelHelper.Url));
        return Task.CompletedTask;
    }
}
