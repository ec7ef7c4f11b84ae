using Microsoft.Extensions.DependencyInjection;
using Microsoft.Web.WebView2.Core;
using ZALRERIO.Api.DAPClient;

namespace DAP_WPF.Services.WpfDispatchers;

/// <summary>
/// "og/{graphicId}": opens the graphic (a user pattern) in a new drawing window.
/// </summary>
public class WpfOpenGraphicDispatch : IWebDispatchable
{
    public async Task DispatchAsync(object[] parameters, CoreWebView2 webView2, MainWindow mainWindow, IServiceProvider serviceProvider)
    {
        IPatternApi patternApi = serviceProvider.GetRequiredService<IPatternApi>();
        // Opens a new window every time; the id must be an integer, and the pattern's own name
        // becomes the title.
        await WpfDispatchHelper.OpenPatternAsync(patternApi.GetUserPatternAsync((int)parameters[0]), null, webView2, mainWindow);
    }
}
