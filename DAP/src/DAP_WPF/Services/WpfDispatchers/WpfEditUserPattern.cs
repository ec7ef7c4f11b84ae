/*
 * Handles an "upedit" query by fetching the user pattern for the id and opening it in a drawing
 * window, then hiding the page's loading indicator.
 */
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Web.WebView2.Core;
using ZALRERIO.Api.DAPClient;

namespace DAP_WPF.Services.WpfDispatchers;

/// <summary>
/// "upedit/{userPatternId}": opens the user's pattern in a drawing window.
/// </summary>
public class WpfEditUserPattern : IWebDispatchable
{
    public async Task DispatchAsync(object[] parameters, CoreWebView2 webView2, MainWindow mainWindow, IServiceProvider serviceProvider)
    {
        IPatternApi patternApi = serviceProvider.GetRequiredService<IPatternApi>();
        // The cast needs parameters[0] to be a boxed int, or it throws. A null title makes the
        // window take the pattern's own name.
        await WpfDispatchHelper.OpenPatternAsync(patternApi.GetUserPatternAsync((int)parameters[0]), null, webView2, mainWindow);
    }
}
