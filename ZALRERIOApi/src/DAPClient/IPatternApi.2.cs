/*
 * Refit contract for pattern data. It reads a part's pattern, a user pattern revision or a part
 * pattern picked by vkmId. It also creates or updates revisions and reports misuse.
 */
using System.Threading.Tasks;
using Refit;
using ZALRERIO.Dto.Models;
using ZALRERIO.Dto.Models.Responses.PatternResponses;
using ZALRERIO.Dto.Models.V2.Requests.UserPatternsRequests;

namespace ZALRERIO.Api.DAPClient;

[Headers(new[] { "Authorization: Bearer" })]
public interface IPatternApi
{
    [Get("/api/pattern/v2/parts/{partNumber}")]
    Task<ApiResponse<Result<GetPatternResponse>>> GetPatternAsync(string partNumber);
    [Get("/api/pattern/v2/revisions/{userPatternId}")]
    Task<ApiResponse<Result<GetPatternResponse>>> GetUserPatternAsync(int userPatternId);
    // Shares the parts/{partNumber} route with GetPatternAsync, and the extra vkmId segment
    // selects this call.
    [Get("/api/pattern/v2/parts/{partNumber}/{vkmId}")]
    Task<ApiResponse<Result<GetPatternResponse>>> GetVkmAsync(string partNumber, int vkmId);
    [Post("/api/pattern/v2/revisions")]
    Task<ApiResponse<Result<int>>> CreateRevisionAsync([Body] SaveRevisionWithPartNumberRequest request);
    // Takes the same request type as CreateRevisionAsync, but the revision is named by the path
    // instead.
    [Put("/api/pattern/v2/revisions/{revisionId}")]
    Task<ApiResponse<Result>> UpdateRevisionAsync(int revisionId, [Body] SaveRevisionWithPartNumberRequest request);
    [Post("/api/pattern/v2/misuse")]
    Task<ApiResponse<Result>> ReportMisuseAsync([Body] object request);
}
