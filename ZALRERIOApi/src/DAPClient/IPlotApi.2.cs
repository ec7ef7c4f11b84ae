/*
 * Refit contract with one call, which POSTs a plot request and returns a PlotRecordResponse.
 */
using System.Threading.Tasks;
using Refit;
using ZALRERIO.Dto.Models;
using ZALRERIO.Dto.Models.Requests.PlotRequests;
using ZALRERIO.Dto.Models.Responses.PlotResponses;

namespace ZALRERIO.Api.DAPClient;

[Headers(new[] { "Authorization: Bearer" })]
public interface IPlotApi
    {
        [Post("/api/plots")]
        Task<ApiResponse<Result<PlotRecordResponse>>> RecordPlotAsync([Body] PlotRequest request);
    }
