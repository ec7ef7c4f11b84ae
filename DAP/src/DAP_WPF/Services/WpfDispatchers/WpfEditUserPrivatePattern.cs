/*
 * Handles an "upopen" query by fetching the user pattern for the id through the same call as
 * "upedit" and opening it in a drawing window.
 */
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Web.WebView2.Core;
using ZALRERIO.Api.DAPClient;

namespace DAP_WPF.Services.WpfDispatchers;

/// <summary>
/// "upopen/{userPatternId}": opens the user's private pattern in a drawing window.
/// </summary>
public class WpfEditUserPrivatePattern : IWebDispatchable
{
    public async Task DispatchAsync(object[] parameters, CoreWebView2 webView2, MainWindow mainWindow, IServiceProvider serviceProvider)
    {
        IPatternApi patternApi = serviceProvider.GetRequiredService<IPatternApi>();
        // The cast requires a boxed int in parameters[0]. Passing a null title lets the pattern's
        // name title the window.
        await WpfDispatchHelper.OpenPatternAsync(patternApi.GetUserPatternAsync((int)parameters[0]), null, webView2, mainWindow);
    }
}
