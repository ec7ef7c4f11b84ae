using Microsoft.Web.WebView2.Core;
using WhiteLabeling;

namespace DAP_WPF.Services.WpfDispatchers;

/// <summary>
/// "dapnext/{url}": shows the DAP Next page in the web view.
/// </summary>
public class WpfShowDAPNextWindow : IWebDispatchable
{
    public Task DispatchAsync(object[] parameters, CoreWebView2 webView2, MainWindow mainWindow, IServiceProvider serviceProvider)
    {
        // Relative URLs resolve against DAPNextUrl, the same page the web view starts on.
        webView2.Navigate(WpfDispatchHelper.GetUrl(parameters, WhiteLabelHelper.DAPNextUrl));
        return Task.CompletedTask;
    }
}
