using Refit;
using ZALRERIO.Dto.Models;
using ZALRERIO.Dto.Models.Requests.DAPRequests;
using ZALRERIO.Dto.Models.Responses.DAPResponses;
using ZALRERIO.Dto.Models.Responses.PlotResponses;
using ZALRERIO.Dto.Models.Responses.PlotLabelResponses;
using ZALRERIO.Api.DAP;

namespace ZALRERIO.Api.DAPClient
{
    /// <summary>
    /// Refit completes a bare Bearer scheme with the token from its settings' authorization getter.
    /// ApiResponse results report failures through the response instead of throwing.
    /// </summary>
    [Headers("Authorization: Bearer")]
    public interface IDAPClientApi
    {
        /// <summary>
        /// Validates the client has licensing access.
        /// </summary>
        [Get("/api/v1/dap/initialize")]
        Task<ApiResponse<Result<InitializeDAPResponse>>> InitializeAsync();

        /// <summary>
        /// Checks whether the client may capture the screen.
        /// </summary>
        [Get("/api/v1/dap/checkScreenCap")]
        Task<ApiResponse<Result<ScreenCapResponse>>> CanScreenCapAsync();

        /// <summary>
        /// Gets settings for CAD Cutter / CAD Plotter.
        /// </summary>
        [Get("/api/v1/dap/clientsettings")]
        Task<ApiResponse<Result<GetClientSettingsResponse>>> GetClientSettingsAsync();

        /// <summary>
        /// Gets settings for CAD Cutter / CAD Plotter.
        /// </summary>
        [Get("/api/v1/dap/plotsettings")]
        Task<ApiResponse<Result<GetPlotSettingsResponse>>> GetPlotSettingsAsync();

        /// <summary>
        /// Saves settings for CAD Cutter / CAD Plotter.
        /// </summary>
        [Post("/api/v1/dap/plotsettings")]
        Task<ApiResponse<Result<GetPlotSettingsResponse>>> UpdateSettingsAsync([Body] SavePlotSettingsRequest settings);

        /// <summary>
        /// Gets the display pricing setting.
        /// </summary>
        [Get("/api/v1/dap/displaypricingsetting")]
        Task<ApiResponse<Result<bool>>> GetDisplayPricingAsync();

        /// <summary>
        /// Saves the display pricing setting.
        /// </summary>
        [Post("/api/v1/dap/displaypricingsetting")]
        Task<ApiResponse<Result<bool>>> SaveDisplayPricingAsync([Body] SaveDisplayPricingRequest request);

        /// <summary>
        /// Gets the available plot label formats.
        /// </summary>
        [Get("/api/v1/dap/plotlabelformats")]
        Task<ApiResponse<Result<List<GetPlotLabelResponse>>>> GetPlotLabelFormatsAsync();

        /// <summary>
        /// Gets the ZPL for the given plot label format.
        /// </summary>
        [Get("/api/v1/dap/plotlabelZpl")]
        Task<ApiResponse<Result<string>>> GetPlotLabelZplAsync([Query] int plotLabelFormatId);

        /// <summary>
        /// The route versions differ across this interface. Changing v3 to v1 calls a different
        /// server endpoint.
        /// </summary>
        [Get("/api/v3/dap/credits")]
        Task<ApiResponse<Result<decimal>>> GetTotalCreditsAsync();

        /// <summary>
        /// The non-generic Result has no payload, so read failures with GetErrorMessage.
        /// </summary>
        [Post("/api/v3/dap/misuse")]
        Task<ApiResponse<Result>> ReportMisuseAsync([Body] ReportMisuseRequest request);

        /// <summary>
        /// Both arguments go into the query string, and Refit URL-encodes them.
        /// </summary>
        [Get("/api/v1/dap/updaterUrl")]
        Task<ApiResponse<Result<string>>> GetUpdaterUrlAsync([Query] int applicationId, [Query] string environment);

        /// <summary>
        /// wsKey travels in the query string, while the manifest is serialized as the JSON body.
        /// </summary>
        [Post("/api/v1/dap/login")]
        Task<ApiResponse<Result>> UpdateLoginAsync([Query] string wsKey, [Body] Manifest request);

        /// <summary>
        /// The body is typed object, so whatever shape is passed is serialized as it stands.
        /// </summary>
        [Post("/api/v1/dap/localprocesses")]
        Task<ApiResponse<Result>> SendLocalProcesses([Body] object request);

        [Get("/api/v3/dap/location")]
        Task<ApiResponse<Result<ZALRERIO.Dto.Models.V3.Response.LocationResponses.GetLocationRequirementsResponse>>> GetPlotRequirementsAsync();

        /// <summary>
        /// Returns only success or an error message, with no payload.
        /// </summary>
        [Post("/api/v3/dap/printLog")]
        Task<ApiResponse<Result>> LogPrintAttemptAsync([Body] PrintEventLogRequest request);
    }
}
