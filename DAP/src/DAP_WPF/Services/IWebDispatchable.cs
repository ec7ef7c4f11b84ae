using System;
using System.Threading.Tasks;
using Microsoft.Web.WebView2.Core;

namespace DAP_WPF.Services
{
    /// <summary>
    /// Handles a call dispatched from web content.
    /// </summary>
    public interface IWebDispatchable
    {
        /// <summary>
        /// Parameters arrive untyped, so each implementation must check their count and types
        /// itself.
        /// </summary>
        Task DispatchAsync(object[] parameters, CoreWebView2 webView2, MainWindow mainWindow, IServiceProvider serviceProvider);
    }
}
