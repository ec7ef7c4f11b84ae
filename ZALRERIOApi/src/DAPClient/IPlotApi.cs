/*
 * Declares one Refit call that posts a plot request as the body and returns the recorded plot in a
 * Result wrapper.
 */
using Refit;
using ZALRERIO.Dto.Models;
using ZALRERIO.Dto.Models.Requests.PlotRequests;
using ZALRERIO.Dto.Models.Responses.PlotResponses;

namespace ZALRERIO.Api.DAPClient
{
    [Headers("Authorization: Bearer")]
    public interface IPlotApi
    {
        [Post("/api/v1/plot")]
        Task<ApiResponse<Result<PlotRecordResponse>>> RecordPlotAsync([Body] PlotRequest request);
    }
}
