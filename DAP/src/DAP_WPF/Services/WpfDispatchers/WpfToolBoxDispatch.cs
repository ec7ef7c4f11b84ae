using Microsoft.Web.WebView2.Core;
using WhiteLabeling;

namespace DAP_WPF.Services.WpfDispatchers;

/// <summary>
/// "toolbox/{url}": shows the toolbox page in the web view.
/// </summary>
public class WpfToolBoxDispatch : IWebDispatchable
{
    public Task DispatchAsync(object[] parameters, CoreWebView2 webView2, MainWindow mainWindow, IServiceProvider serviceProvider)
    {
        // Unlike the manual dispatcher, this navigates the web view itself instead of opening an
        // outside browser.
        webView2.Navigate(WpfDispatchHelper.GetUrl(parameters, WhiteLabelHelper.Url));
        return Task.CompletedTask;
    }
}
