using System.Diagnostics;
using Microsoft.Web.WebView2.Core;
using Refit;
using ZALRERIO.Dto.Models;
using ZALRERIO.Dto.Models.Responses.PatternResponses;

namespace DAP_WPF.Services.WpfDispatchers;

/// <summary>
/// What the dispatchers share: opening a pattern the API returns, and the URL they are handed.
/// </summary>
internal static class WpfDispatchHelper
{
    /// <summary>
    /// Opens the pattern the request returns in a drawing window, then hides the page's loading indicator.
    /// </summary>
    public static async Task OpenPatternAsync(Task<ApiResponse<Result<GetPatternResponse>>> request, string title, CoreWebView2 webView2, MainWindow mainWindow, bool intoExisting = false)
    {
        // The loading indicator is hidden here only on success; on failure the registry's error
        // handler hides it.
        await mainWindow.OpenPatternAsync(request, title, intoExisting);
        await webView2.ExecuteScriptAsync("$('#loading').fadeOut('slow')");
    }

    /// <summary>
    /// The URL a dispatcher is handed: the query was split at '/', so its parts are joined again;
    /// a relative URL is taken from the site at baseUrl.
    /// </summary>
    public static string GetUrl(object[] parameters, string baseUrl)
    {
        // Integer segments join back as their digits, and the empty part left by a scheme's "//"
        // restores it.
        string url = string.Join("/", parameters);
        // baseUrl must be absolute; a relative url follows the usual URI rules, so if baseUrl has
        // no trailing slash its last segment is replaced.
        return Uri.TryCreate(url, UriKind.Absolute, out Uri absolute) ? absolute.ToString() : new Uri(new Uri(baseUrl), url).ToString();
    }

    /// <summary>
    /// Opens the URL in the user's default browser.
    /// </summary>
    public static void OpenInBrowser(string url)
    {
        // Only absolute http and https URLs are opened; anything else is dropped without a
        // message.
        if (!Uri.TryCreate(url, UriKind.Absolute, out Uri target) || (target.Scheme != Uri.UriSchemeHttp && target.Scheme != Uri.UriSchemeHttps))
        {
            return;
        }
        // UseShellExecute hands the URL to the system's default handler; on .NET Core it defaults
        // to false.
        Process.Start(new ProcessStartInfo(target.AbsoluteUri) { UseShellExecute = true });
    }
}
