using Microsoft.Web.WebView2.Core;

namespace DAP_WPF.Services.WpfDispatchers;

/// <summary>
/// "{ssoURL}/..." (registered under the single sign-on site's URL): shows the sign-on page it is handed in the web view.
/// </summary>
public class WpfSSODispatch : IWebDispatchable
{
    private readonly string _ssoUrl;

    public WpfSSODispatch(string ssoUrl)
    {
        _ssoUrl = ssoUrl;
    }

    public Task DispatchAsync(object[] parameters, CoreWebView2 webView2, MainWindow mainWindow, IServiceProvider serviceProvider)
    {
        // Relative URLs resolve against the SSO URL, and the page opens in this web view, not in
        // the browser.
        webView2.Navigate(WpfDispatchHelper.GetUrl(parameters, _ssoUrl));
        return Task.CompletedTask;
    }
}
