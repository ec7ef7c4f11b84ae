using Microsoft.Extensions.DependencyInjection;
using Microsoft.Web.WebView2.Core;
using ZALRERIO.Api.DAPClient;

namespace DAP_WPF.Services.WpfDispatchers;

/// <summary>
/// "workOrderPlot/{partNumber}/{workOrderId}/{workOrderLinePartId}/{userPatternId}/{kitMapId}": opens the work order's part
/// (its user pattern when one is given, else the part's pattern) in a drawing window.
/// </summary>
public class WpfWorkOrderPlotDispatch : IWebDispatchable
{
    public async Task DispatchAsync(object[] parameters, CoreWebView2 webView2, MainWindow mainWindow, IServiceProvider serviceProvider)
    {
        string partNumber = Convert.ToString(parameters[0]);
        // The ids must arrive as boxed ints, or the cast throws InvalidCastException. Parameters 2
        // and 4 are not read.
        int workOrderId = (int)parameters[1];
        int userPatternId = (int)parameters[3];
        IPatternApi patternApi = serviceProvider.GetRequiredService<IPatternApi>();
        // A userPatternId of 0 means no user pattern, so the part's own pattern is fetched by part
        // number.
        await WpfDispatchHelper.OpenPatternAsync(
            userPatternId == 0 ? patternApi.GetPatternAsync(partNumber) : patternApi.GetUserPatternAsync(userPatternId),
            $"{partNumber} (Work order {workOrderId})", webView2, mainWindow);
    }
}
