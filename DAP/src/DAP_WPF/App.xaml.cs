/*
 * Starts and stops the WPF program. On startup it enables Windows Forms interop for the drawing
 * windows, builds the service container, and reports a system snapshot to telemetry. It then
 * initializes the rounded-rectangle settings and the dispatch registry, and only after that shows
 * the main window, which resolves its services from the container. On exit it shuts the settings
 * down, flushes telemetry and disposes the container.
 */
using System.Net.Http;
using System.Windows;
using DAP.Services;
using DAP_WPF.Helper;
using DAP_WPF.Services;
using MelbeRa.DesignStudio.Interfaces;
using Microsoft.Extensions.DependencyInjection;
using Refit;
using WhiteLabeling;
using ZALRERIO.Api.DAP;
using ZALRERIO.Api.DAPClient;
using ZALRERIO.Telemetry;
using ZALRERIO.Telemetry.Extensions;

namespace DAP_WPF
{
    /// <summary>
    /// The program's start: builds the services the windows resolve, then shows the main window.
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// Assigned in OnStartup. The Refit authorization getter reads this field when a request is
        /// sent, not when it is built, so the field must be set before any API call runs.
        /// </summary>
        private ServiceProvider _serviceProvider;
        private readonly RoundedRectangleSettingsPersistence _roundedRectangleSettings = new RoundedRectangleSettingsPersistence();

        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            // Lets modeless Windows Forms windows, such as the drawing forms, get keyboard input
            // while the WPF message loop runs.
            System.Windows.Forms.Integration.WindowsFormsHost.EnableWindowsFormsInterop();

            _serviceProvider = BuildServiceProvider();
            ZALRERIOTelemetry telemetry = _serviceProvider.GetRequiredService<ZALRERIOTelemetry>();
            SystemInfoHelper.Initialize();
            SystemInfoHelper.ReportSnapshot(telemetry.TelemetryClient);

            _roundedRectangleSettings.Initialize();
            DispatchRegistry.Initialize();
            MainWindow = new MainWindow(_serviceProvider);
            MainWindow.Show();
        }

        protected override void OnExit(ExitEventArgs e)
        {
            _roundedRectangleSettings.Shutdown();
            // The null checks cover an exit before the container was built. Telemetry is flushed
            // before Dispose so buffered items are sent while the client still exists.
            _serviceProvider?.GetRequiredService<ZALRERIOTelemetry>().TelemetryClient.Flush();
            _serviceProvider?.Dispose();
            base.OnExit(e);
        }

        /// <summary>
        /// Telemetry, the sign-in state and the clients of the DAP web API at the white label's address; the API
        /// calls that need a bearer token take the signed-in user's from the authentication manager.
        /// </summary>
        private ServiceProvider BuildServiceProvider()
        {
            Uri apiUri = new Uri(WhiteLabelHelper.ApiURL);
            // The getter runs on each request that asks for a bearer token. It resolves the
            // authentication manager at that moment and sends an empty string when no tokens are
            // held.
            RefitSettings refitSettings = new RefitSettings
            {
                AuthorizationHeaderValueGetter = async (request, cancellationToken) =>
                    (await _serviceProvider.GetRequiredService<AuthenticationManager>().GetAPITokensAsync())?.JWTToken ?? string.Empty
            };

            ServiceCollection services = new ServiceCollection();
            services.AddTelemetry(WhiteLabelHelper.AppInsightsKey);
            services.AddLogging();
            services.AddSingleton<AuthenticationManager>();
            // The interface forwards to the concrete singleton, so both resolve the one instance
            // that holds the tokens.
            services.AddSingleton<IAuthenticationManager>(provider => provider.GetRequiredService<AuthenticationManager>());
            services.AddSingleton<ApplicationStateManager>();
            services.AddSingleton<IScreenCaptureManager, ScreenCaptureManager>();
            services.AddTokenRefreshClient(refitSettings, apiUri, () => new HttpClientHandler());
            AddApiClient<IDAPClientApi>(services, refitSettings, apiUri);
            AddApiClient<IPatternApi>(services, refitSettings, apiUri);
            AddApiClient<IPartMediaApi>(services, refitSettings, apiUri);
            AddApiClient<IPlotApi>(services, refitSettings, apiUri);
            AddApiClient<IWorkOrdersApi>(services, refitSettings, apiUri);
            AddApiClient<IDesignStudioApi>(services, refitSettings, apiUri);
            return services.BuildServiceProvider();
        }

        private static void AddApiClient<T>(IServiceCollection services, RefitSettings refitSettings, Uri apiUri) where T : class
        {
            // Every API client gets the same settings, and with them the same token getter, plus
            // the same base address.
            services.AddRefitClient<T>(refitSettings).ConfigureHttpClient(client => client.BaseAddress = apiUri);
        }
    }
}
