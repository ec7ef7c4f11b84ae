using Microsoft.Web.WebView2.Core;
using WhiteLabeling;

namespace DAP_WPF.Services.WpfDispatchers;

/// <summary>
/// "catalog/{url}": shows the catalog page in the web view.
/// </summary>
public class WpfShowCatalog : IWebDispatchable
{
    public Task DispatchAsync(object[] parameters, CoreWebView2 webView2, MainWindow mainWindow, IServiceProvider serviceProvider)
    {
        // Shown in this web view, replacing the current page; relative URLs resolve against
        // WhiteLabelHelper.Url.
        webView2.Navigate(WpfDispatchHelper.GetUrl(parameters, WhiteLabelHelper.Url));
        return Task.CompletedTask;
    }
}
