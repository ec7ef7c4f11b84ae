using Microsoft.Extensions.DependencyInjection;
using Microsoft.Web.WebView2.Core;
using ZALRERIO.Api.DAPClient;

namespace DAP_WPF.Services.WpfDispatchers;

/// <summary>
/// "pg/{graphicId}": places the graphic (a user pattern) into the open drawing window, or a new one when none is open.
/// </summary>
public class WpfPlaceGraphicsDispatch : IWebDispatchable
{
    public async Task DispatchAsync(object[] parameters, CoreWebView2 webView2, MainWindow mainWindow, IServiceProvider serviceProvider)
    {
        IPatternApi patternApi = serviceProvider.GetRequiredService<IPatternApi>();
        // Loads into the most recently opened drawing window, or a new one when none is open; the
        // id must be an integer.
        await WpfDispatchHelper.OpenPatternAsync(patternApi.GetUserPatternAsync((int)parameters[0]), null, webView2, mainWindow, intoExisting: true);
    }
}
