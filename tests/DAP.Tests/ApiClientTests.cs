using System.Net.Http;
using System.Threading.Tasks;
using MelbeRa.DesignStudio.Interfaces;
using Microsoft.Extensions.DependencyInjection;
using Refit;
using Xunit;
using ZALRERIO.Api.DAP;
using ZALRERIO.Api.DAPClient;
using ZALRERIO.Dto.Models.Requests.DAPRequests;
using ZALRERIO.Dto.Models.Requests.PlotRequests;
using ZALRERIO.Dto.Models.V2.Requests.UserPatternsRequests;

namespace DAP.Tests
{
    public class ApiClientTests
    {
        private const string Ok = "{\"success\":true,\"errorMessage\":null,\"response\":";

        private static readonly RefitSettings Token = new RefitSettings { AuthorizationHeaderValueGetter = (_, _) => new ValueTask<string>("TOKEN") };

        private static T Client<T>(LocalListener api, RefitSettings settings = null) =>
            RestService.For<T>(new HttpClient { BaseAddress = api.BaseAddress }, settings);

        [Fact]
        public async Task DAPClientFromDISendsLoginAndReadsScreenCapture()
        {
            using var api = new LocalListener(200, Ok + "{\"allowed\":true}}");
            var services = new ServiceCollection();
            services.AddRefitClient<IDAPClientApi>(Token).ConfigureHttpClient(c => c.BaseAddress = api.BaseAddress);
            var client = services.BuildServiceProvider().GetRequiredService<IDAPClientApi>();

            Assert.True((await client.UpdateLoginAsync("K 1", new Manifest())).Content.Success);
            Assert.Equal("POST /api/v1/dap/login?wsKey=K%201 {} Bearer TOKEN", api.Request + " " + api.Body + " " + api.Authorization);
            Assert.True((await client.CanScreenCapAsync()).Content.Response.Allowed);
            Assert.Equal("GET /api/v1/dap/checkScreenCap", api.Request);
        }

        [Fact]
        public async Task PatternApiDownloadsAPatternAndUploadsARevision()
        {
            using var api = new LocalListener(200, Ok + "{\"patternName\":\"Hood\",\"patternInfo\":\"AQID\"}}");
            var client = Client<IPatternApi>(api, Token);

            var pattern = (await client.GetVkmAsync("PN-1", 5)).Content.Response;
            Assert.Equal("GET /api/v1/patterns/vkm/PN-1/5 Bearer TOKEN", api.Request + " " + api.Authorization);
            Assert.Equal("Hood", pattern.PatternName);
            Assert.Equal(new byte[] { 1, 2, 3 }, pattern.PatternInfo);
            await client.UpdateRevisionAsync(3, new SaveRevisionWithPartNumberRequest());
            Assert.Equal("POST /api/v2/patterns/3 {}", api.Request + " " + api.Body);
        }

        [Fact]
        public async Task PartMediaApiListsInstallNotes()
        {
            using var api = new LocalListener(200, Ok + "[{},{}]}");
            var notes = await Client<IPartMediaApi>(api, Token).GetNotesAsync("PN 1");
            Assert.Equal("GET /api/v1/partmedia/PN%201/notes Bearer TOKEN", api.Request + " " + api.Authorization);
            Assert.Equal(2, notes.Content.Response.Count);
        }

        [Fact]
        public async Task PlotApiRecordsAPlot()
        {
            using var api = new LocalListener(200, Ok + "{\"allowPlot\":true,\"identifier\":42}}");
            var record = (await Client<IPlotApi>(api, Token).RecordPlotAsync(new PlotRequest())).Content.Response;
            Assert.Equal("POST /api/v1/plot {} Bearer TOKEN", api.Request + " " + api.Body + " " + api.Authorization);
            Assert.Equal((true, 42), (record.AllowPlot, record.Identifier));
        }

        [Fact]
        public async Task WorkOrdersApiSendsTheBearerTokenAndListsTechnicians()
        {
            using var api = new LocalListener(200, Ok + "[{\"id\":4,\"name\":\"Ann\"}]}");
            var technicians = await Client<IWorkOrdersApi>(api, Token).GetAllTechniciansAsync();
            Assert.Equal("GET /api/v3/crm/workOrders/technicians Bearer TOKEN", api.Request + " " + api.Authorization);
            Assert.Equal("Ann", Assert.Single(technicians.Content.Response).Name);
        }

        [Fact]
        public async Task DesignStudioApiDeletesATemporaryPatternWithTheBearerToken()
        {
            using var api = new LocalListener(200, Ok + "true}");
            var deleted = await Client<IDesignStudioApi>(api, Token).DeleteTempPatternAsync(9);
            Assert.Equal("DELETE /api/DesignerTool/tempPattern/9 Bearer TOKEN", api.Request + " " + api.Authorization);
            Assert.True(deleted.Content.Response);
        }

        [Fact]
        public async Task ErrorMessageComesFromTheResultThenTheErrorBodyThenTheStatus()
        {
            Assert.Equal("busy", await PlotError(200, "{\"success\":false,\"errorMessage\":\"busy\"}"));
            Assert.Equal("no label", await PlotError(400, "{\"success\":false,\"errorMessage\":\"no label\"}"));
            Assert.Equal("HTTP 404 Not Found", await PlotError(404, "{\"success\":false}"));

            using var api = new LocalListener(403, "{\"errorMessage\":\"misuse\"}");
            Assert.Equal("misuse", (await Client<IPatternApi>(api).ReportMisuseAsync(new { Reason = 1 })).GetErrorMessage());
            Assert.Equal("{\"reason\":1}", api.Body);
        }

        private static async Task<string> PlotError(int status, string answer)
        {
            using var api = new LocalListener(status, answer);
            return (await Client<IPlotApi>(api).RecordPlotAsync(new PlotRequest())).GetAnyErrorMessage();
        }
    }
}
