/*
 * Handles a "jobplot" query by opening the part's pattern, fetched by part number only. The job id
 * serves only to label the window.
 */
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Web.WebView2.Core;
using ZALRERIO.Api.DAPClient;

namespace DAP_WPF.Services.WpfDispatchers;

/// <summary>
/// "jobplot/{partNumber}/{jobId}/{jobPartId}": opens the job's part in a drawing window.
/// </summary>
public class WpfJobPlotDispatch : IWebDispatchable
{
    public async Task DispatchAsync(object[] parameters, CoreWebView2 webView2, MainWindow mainWindow, IServiceProvider serviceProvider)
    {
        string partNumber = Convert.ToString(parameters[0]);
        // The direct cast throws unless parameters[1] is already a boxed int.
        int jobId = (int)parameters[1];
        IPatternApi patternApi = serviceProvider.GetRequiredService<IPatternApi>();
        // With part "A123" and job 7, the window is titled "A123 (Job 7)".
        await WpfDispatchHelper.OpenPatternAsync(patternApi.GetPatternAsync(partNumber), $"{partNumber} (Job {jobId})", webView2, mainWindow);
    }
}
