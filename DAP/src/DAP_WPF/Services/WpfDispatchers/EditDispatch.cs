using Microsoft.Extensions.DependencyInjection;
using Microsoft.Web.WebView2.Core;
using ZALRERIO.Api.DAPClient;

namespace DAP_WPF.Services.WpfDispatchers;

/// <summary>
/// "edit/{partNumber}/{vkmId}//{vehicle}": opens the part's pattern (the vehicle's own when a VKM id is given) in a drawing window.
/// </summary>
public class EditDispatch : IWebDispatchable
{
    public async Task DispatchAsync(object[] parameters, CoreWebView2 webView2, MainWindow mainWindow, IServiceProvider serviceProvider)
    {
        // Convert.ToString rather than a cast, because a part number made only of digits arrives
        // as an int.
        string partNumber = Convert.ToString(parameters[0]);
        // The VKM segment must be an integer or the cast throws; zero asks for the plain part
        // pattern.
        int vkmId = (int)parameters[1];
        // Without a vehicle segment, Trim leaves just the part number as the title.
        string vehicle = parameters.Length > 3 ? Convert.ToString(parameters[3]) : "";
        IPatternApi patternApi = serviceProvider.GetRequiredService<IPatternApi>();
        await WpfDispatchHelper.OpenPatternAsync(
            vkmId == 0 ? patternApi.GetPatternAsync(partNumber) : patternApi.GetVkmAsync(partNumber, vkmId),
            $"{partNumber} {vehicle}".Trim(), webView2, mainWindow);
    }
}
