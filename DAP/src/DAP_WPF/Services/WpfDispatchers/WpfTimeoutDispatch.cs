using System.Windows;
using DAP.Localization;
using Microsoft.Web.WebView2.Core;

namespace DAP_WPF.Services.WpfDispatchers;

/// <summary>
/// "timeout_search": the page's search timed out; hides its loading indicator and tells the user.
/// </summary>
public class WpfTimeoutDispatch : IWebDispatchable
{
    public async Task DispatchAsync(object[] parameters, CoreWebView2 webView2, MainWindow mainWindow, IServiceProvider serviceProvider)
    {
        // The indicator is hidden before the message box because MessageBox.Show blocks until the
        // user closes it.
        await webView2.ExecuteScriptAsync("$('#loading').fadeOut('slow')");
        MessageBox.Show(
            mainWindow,
            LanguageManager.GetMessagesString("Error.SearchTimeout", "The search took too long. Please try again."),
            LanguageManager.GetMessagesString("Title.Error", "Error"),
            MessageBoxButton.OK,
            MessageBoxImage.Warning);
    }
}
