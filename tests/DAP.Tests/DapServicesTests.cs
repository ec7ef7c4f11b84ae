/*
 * Tests service registration and the machine-information helpers against LocalListener, which
 * answers every request with a fixed status and body and records the request line, body and query.
 * ScreenCaptureManager builds a container holding logging and the manager, and adds a Refit client
 * aimed at the listener only when a listener is passed; null therefore tests the path with no
 * client. TokenClient registers the token refresh client with a CountingHandler so the tests can
 * count outgoing sends. The SystemInfoHelper tests read live machine values and check only their
 * relations and ranges. The settings persistence test points XDG_DATA_HOME at a fresh temp folder
 * and restores the static settings in finally.
 */
using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using DAP.Providers;
using DAP.Services;
using DAP_WPF.Helper;
using Microsoft.ApplicationInsights;
using Microsoft.ApplicationInsights.DataContracts;
using Microsoft.ApplicationInsights.Extensibility;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json;
using PartsDesignControl.Operation;
using Refit;
using Xunit;
using ZALRERIO.Api.DAPClient;
using ZALRERIO.Dto.Models.Requests.TokenRequests;

namespace DAP.Tests
{
    public class DapServicesTests
    {
        /// <summary>
        /// Ok is the opening of a success envelope. Tests append the response object and one
        /// closing brace, as in Ok + "{\"allowed\":true}}".
        /// </summary>
        private const string Ok = "{\"success\":true,\"errorMessage\":null,\"response\":";
        /// <summary>
        /// This is a non-zero handle for the cases where ApplyProtectionPolicy is expected to act
        /// on a window; IntPtr.Zero is used for the refusal case.
        /// </summary>
        private static readonly IntPtr Window = new IntPtr(0x1234);

        private static IScreenCaptureManager ScreenCaptureManager(LocalListener api)
        {
            var services = new ServiceCollection().AddLogging().AddSingleton<IScreenCaptureManager, ScreenCaptureManager>();
            // Without a listener, no IDAPClientApi is registered, and the failure test expects the
            // check to come back as not allowed.
            if (api != null)
                services.AddRefitClient<IDAPClientApi>().ConfigureHttpClient(c => c.BaseAddress = api.BaseAddress);
            return services.BuildServiceProvider().GetRequiredService<IScreenCaptureManager>();
        }

        [Fact]
        public async Task ScreenCaptureManagerAsksTheServerAndRemovesProtectionWhenCaptureIsAllowed()
        {
            using var api = new LocalListener(200, Ok + "{\"allowed\":true}}");
            var manager = ScreenCaptureManager(api);

            Assert.True(await manager.CheckScreenCaptureAllowedAsync());
            // The listener records the method and path of the request the manager sent.
            Assert.Equal("GET /api/v1/dap/checkScreenCap", api.Request);
            Assert.True(manager.IsScreenCaptureAllowed);
            // Removing protection succeeds here: off Windows there is nothing to protect.
            Assert.True(manager.ApplyProtectionPolicy(Window));
            // A zero handle returns false even after capture was allowed, so the result depends on
            // the handle as well as the server's answer.
            Assert.False(manager.ApplyProtectionPolicy(IntPtr.Zero));
        }

        [Fact]
        public async Task ScreenCaptureManagerProtectsTheWindowWhenTheCheckFails()
        {
            using var api = new LocalListener(500, "{}");
            // A 500 reply and a manager with no client at all are expected to end in the same
            // denied state.
            foreach (var manager in new[] { ScreenCaptureManager(api), ScreenCaptureManager(null) })
            {
                Assert.False(await manager.CheckScreenCaptureAllowedAsync());
                Assert.False(manager.IsScreenCaptureAllowed);
                // Protection is asked for, and off Windows it cannot be had: false, where removal would give true.
                Assert.False(manager.ApplyProtectionPolicy(Window));
            }
            // Only the first manager talks to the listener; the one built without a listener sends
            // nothing.
            Assert.Equal("GET /api/v1/dap/checkScreenCap", api.Request);
        }

        /// <summary>
        /// Counts the requests that reach the HTTP layer, so retries added by the client pipeline
        /// would show as extra sends.
        /// </summary>
        private sealed class CountingHandler : HttpClientHandler
        {
            public int Sends;

            protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
            {
                // Interlocked keeps the count correct if sends run on more than one thread.
                Interlocked.Increment(ref Sends);
                return base.SendAsync(request, cancellationToken);
            }
        }

        private static (IClientTokenApi, CountingHandler) TokenClient(LocalListener api)
        {
            var handler = new CountingHandler();
            var services = new ServiceCollection();
            // The factory hands back the same handler instance, so the test can read its Sends
            // count after the call.
            services.AddTokenRefreshClient(new RefitSettings(), api.BaseAddress, () => handler);
            return (services.BuildServiceProvider().GetRequiredService<IClientTokenApi>(), handler);
        }

        [Fact]
        public async Task TokenRefreshClientPostsTheRequestAndReturnsTheTokens()
        {
            using var api = new LocalListener(200, "{\"jwtToken\":\"J1\",\"refreshToken\":\"R1\"}");
            var (client, _) = TokenClient(api);

            var tokens = (await client.RefreshTokensAsync(new RefreshTokenForUser { RefreshToken = "R0" })).Content;
            // The request body is serialized with a camel-cased property name, and the request
            // goes to the refresh path with POST.
            Assert.Equal("POST /api/token/refreshUserToken {\"refreshToken\":\"R0\"}", api.Request + " " + api.Body);
            // The reply's jwtToken and refreshToken fields map to the JWTToken and RefreshToken
            // properties.
            Assert.Equal(("J1", "R1"), (tokens.JWTToken, tokens.RefreshToken));
        }

        [Fact]
        public async Task TokenRefreshClientDoesNotRetryAServerError()
        {
            using var api = new LocalListener(503, "{}");
            var (client, handler) = TokenClient(api);

            // A 503 is expected to come back as a non-success response rather than an exception.
            Assert.False((await client.RefreshTokensAsync(new RefreshTokenForUser())).IsSuccessStatusCode);
            // Sends equals 1, so the client made no second attempt after the 503.
            Assert.Equal(1, handler.Sends);
        }

        [Fact]
        public void SystemInfoHelperCollectsDescribesAndReportsTheMachine()
        {
            // Initialize runs before any property is read, and IsInitialized confirms that the
            // snapshot is in place.
            SystemInfoHelper.Initialize();
            Assert.True(SystemInfoHelper.IsInitialized);

            var properties = SystemInfoHelper.GetTelemetryProperties();
            Assert.Equal(RuntimeInformation.OSArchitecture.ToString(), properties["CpuArchitecture"]);
            // Bitness comes from the running process, not the OS: a 32-bit process on a 64-bit OS
            // reports x86.
            Assert.Equal(Environment.Is64BitProcess ? "x64" : "x86", properties["DotNetBitness"]);
            Assert.Contains($"Architecture: {properties["CpuArchitecture"]}", SystemInfoHelper.GetDebugDisplayString());
            Assert.Contains($"CPU: {properties["CpuName"]}", SystemInfoHelper.GetDebugDisplayString());

            var channel = new RecordingChannel();
            var client = new TelemetryClient(new TelemetryConfiguration { TelemetryChannel = channel });
            // Once per launch: no other test reports the snapshot.
            SystemInfoHelper.ReportSnapshot(client);
            // The second call sends nothing, so the channel holds exactly one item.
            SystemInfoHelper.ReportSnapshot(client);
            var sent = Assert.IsType<EventTelemetry>(Assert.Single(channel.Items));
            Assert.Equal("WPF_SystemInfo", sent.Name);
            // Both sides are sorted by key before comparison because dictionary enumeration order
            // is not fixed. The event therefore carries exactly the telemetry properties.
            Assert.Equal(properties.OrderBy(p => p.Key), sent.Properties.OrderBy(p => p.Key));
        }

        [Fact]
        public void SystemInfoHelperBuildsTheSupportBundleSnapshot()
        {
            // Values come from the live machine, so only identities and ranges are asserted.
            var snapshot = SystemInfoHelper.GetSupportBundleSnapshot();
            Assert.Equal(Environment.MachineName, snapshot.MachineName);
            Assert.True(snapshot.ProcessWorkingSetBytes > 0);
            Assert.True(snapshot.Uptime > TimeSpan.Zero);
            Assert.Equal(SystemInfoHelper.CpuName, snapshot.CpuName);
            Assert.NotEmpty(snapshot.Disks);
            // Each disk must show free space of at least 1 byte and at most its total size.
            Assert.All(snapshot.Disks, d => Assert.InRange(d.FreeBytes, 1, d.TotalBytes));
        }
    }
}

namespace DAP.Tests
{
    /// <summary>
    /// This class shares the window collection because RoundedRectangleSettings is static state
    /// that drawing tests also change (DrawRectangleRoundsTheCornersWhenAsked sets
    /// SessionRadiusEdgesEnabled). Sharing the collection keeps the classes from running at the
    /// same time.
    /// </summary>
    [Collection(ControlTests.Window)]
    public class RoundedRectangleSettingsPersistenceTests
    {
        [Fact]
        public void LoadsTheSavedSettingsSavesEachChangeAndFallsBackToTheDefaults()
        {
            // The defaults are captured before any change, so both the fallback check and finally
            // can restore them.
            var defaults = RoundedRectangleSettings.GetSettingsData();
            var home = Path.Combine(Path.GetTempPath(), "dap-" + Guid.NewGuid().ToString("N"));
            // The settings file path is expected under this variable, as the file path two lines
            // below shows. A unique folder per run keeps a real settings file from being read.
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", home);
            try
            {
                var persistence = new RoundedRectangleSettingsPersistence();
                var file = Path.Combine(home, "ZALRERIO", "DAP", "rounded-rectangle-settings.json");
                var saved = new RoundedRectangleSettingsData { CornerRadiusPercent = 0.3f, CornerRadiusInches = 1.5f, RadiusMode = RadiusModeType.Inches, RadiusEdgesEnabled = true };
                // File.WriteAllText does not create folders, so the folder must already exist
                // here, after the persistence object has been built.
                File.WriteAllText(file, JsonConvert.SerializeObject(saved));

                // Initialize is expected to load the saved file into the static settings; the
                // check compares the two as serialized JSON.
                persistence.Initialize();
                Assert.Equal(JsonConvert.SerializeObject(saved), JsonConvert.SerializeObject(RoundedRectangleSettings.GetSettingsData()));
                RoundedRectangleSettings.SessionCornerRadiusInches = 2f;
                // Shutdown writes the values current at that moment. The later change to 3 is
                // never saved, so the file still reads 2.
                persistence.Shutdown();
                RoundedRectangleSettings.SessionCornerRadiusInches = 3f;
                Assert.Equal(2f, JsonConvert.DeserializeObject<RoundedRectangleSettingsData>(File.ReadAllText(file)).CornerRadiusInches);

                // Resetting to the defaults first means the final comparison proves that the
                // broken and missing files left the settings untouched.
                RoundedRectangleSettings.LoadSettingsData(defaults);
                File.WriteAllText(file, "{ broken");
                // Invalid JSON and a missing file are both expected to load without throwing and
                // without changing the settings.
                new RoundedRectangleSettingsPersistence().LoadSettings();
                File.Delete(file);
                new RoundedRectangleSettingsPersistence().LoadSettings();
                Assert.Equal(JsonConvert.SerializeObject(defaults), JsonConvert.SerializeObject(RoundedRectangleSettings.GetSettingsData()));
            }
            finally
            {
                RoundedRectangleSettings.LoadSettingsData(defaults);
                // Setting the variable to null removes it from the process environment.
                Environment.SetEnvironmentVariable("XDG_DATA_HOME", null);
            }
        }
    }
}
