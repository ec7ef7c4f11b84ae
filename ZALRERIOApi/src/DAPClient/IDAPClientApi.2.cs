/*
 * Declares the Refit contract for the DAP endpoints: setup and capability checks, client and plot
 * settings, the display-pricing flag, plot label formats and their ZPL, credit totals, misuse and
 * print logging, updater URL lookup, login manifest updates and posting local process data. Refit
 * generates the implementation. Each method maps to one HTTP verb and route, and the ApiResponse
 * wrapper lets callers read the status code and body rather than catch exceptions on error
 * statuses.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Refit;
using ZALRERIO.Api.DAP;
using ZALRERIO.Dto.Models;
using ZALRERIO.Dto.Models.Requests.DAPRequests;
using ZALRERIO.Dto.Models.Responses.DAPResponses;

namespace ZALRERIO.Api.DAPClient;

/// <summary>
/// The Bearer scheme is named here without a token, so the token has to come from how the Refit
/// client is set up.
/// </summary>
[Headers(new[] { "Authorization: Bearer" })]
public interface IDAPClientApi
{
    [Get("/api/dap/v1/initialize")]
    Task<ApiResponse<Result<InitializeDAPResponse>>> InitializeAsync();

    [Get("/api/dap/v1/captest")]
    Task<ApiResponse<Result<ScreenCapResponse>>> CanScreenCapAsync();

    [Get("/api/dap/v1/settings")]
    Task<ApiResponse<Result<GetClientSettingsResponse>>> GetClientSettingsAsync();

    [Get("/api/dap/v1/settings/plot")]
    Task<ApiResponse<Result<GetPlotSettingsResponse>>> GetPlotSettingsAsync();

    // Writes to the same route GetPlotSettingsAsync reads from, and returns the same response
    // shape.
    [Put("/api/dap/v1/settings/plot")]
    Task<ApiResponse<Result<GetPlotSettingsResponse>>> UpdateSettingsAsync([Body] SavePlotSettingsRequest settings);

    [Get("/api/dap/v1/settings/displayPricing")]
    Task<ApiResponse<Result<bool>>> GetDisplayPricingAsync();

    [Put("/api/dap/v1/settings/displayPricing")]
    Task<ApiResponse<Result<bool>>> SaveDisplayPricingAsync(SaveDisplayPricingRequest request);

    [Get("/api/dap/v1/plotLabelFormats")]
    Task<ApiResponse<Result<List<GetPlotLabelResponse>>>> GetPlotLabelFormatsAsync();

    [Get("/api/dap/v1/plotLabelFormats/{plotLabelFormatId}/zpl")]
    Task<ApiResponse<Result<string>>> GetPlotLabelZplAsync(int plotLabelFormatId);

    // Unlike the other calls here, this route lies outside the dap/v1 prefix.
    [Get("/api/cutbankregistration/total")]
    Task<ApiResponse<Result<decimal>>> GetTotalCreditsAsync();

    [Post("/api/dap/v1/reportMisuse")]
    Task<ApiResponse<Result>> ReportMisuseAsync(ReportMisuseRequest request);

    [Get("/api/dap/v1/updateUrl/{applicationId}/{environment}")]
    Task<ApiResponse<Result<string>>> GetUpdaterUrlAsync(int applicationId, string environment);

    [Patch("/api/dap/v1/login/{wsKey}")]
    Task<ApiResponse<Result>> UpdateLoginAsync(string wsKey, [Body] Manifest request);

    // The body is typed as object, so the JSON that is sent follows the runtime type of the
    // argument.
    [Post("/api/dap/v1")]
    Task<ApiResponse<Result>> SendLocalProcesses([Body] object request);

    [Get("/api/dap/v1/plotRequirements")]
    Task<ApiResponse<Result<ZALRERIO.Dto.Models.V3.Response.LocationResponses.GetLocationRequirementsResponse>>> GetPlotRequirementsAsync();

    [Post("/api/dap/v1/print")]
    Task<ApiResponse<Result>> LogPrintAttemptAsync([Body] PrintEventLogRequest request);
}
