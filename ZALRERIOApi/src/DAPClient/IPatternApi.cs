using Newtonsoft.Json;
using Refit;
using System.Threading.Tasks;
using ZALRERIO.Dto.Models;
using ZALRERIO.Dto.Models.Responses.PatternResponses;
using ZALRERIO.Dto.Models.V2.Requests.UserPatternsRequests;

namespace ZALRERIO.Api.DAPClient
{
    /// <summary>
    /// Api for requesting pattern information.
    /// </summary>
    [Headers("Authorization: Bearer")]
    public interface IPatternApi
    {
        /// <summary>
        /// Retrieves the pattern with the given part number.
        /// </summary>
        /// <param name="partNumber">The part number of the product family to retrieve.</param>
        /// <returns>The pattern for the product family.</returns>
        [Get("/api/v1/patterns/{partNumber}")]
        Task<ApiResponse<Result<GetPatternResponse>>> GetPatternAsync(string partNumber);

        /// <summary>
        /// Retrieves the user pattern with the given id.
        /// </summary>
        /// <param name="userPatternId">The id of the user pattern to retrieve.</param>
        /// <returns>The user pattern with the given id.</returns>
        [Get("/api/v1/patterns/usercuts/{userPatternId}")]
        Task<ApiResponse<Result<GetPatternResponse>>> GetUserPatternAsync(int userPatternId);

        /// <summary>
        /// Both values fill path segments. Refit escapes them, so a part number containing "/"
        /// stays within one segment. The response type is the same as GetPatternAsync.
        /// </summary>
        [Get("/api/v1/patterns/vkm/{partNumber}/{vkmId}")]
        Task<ApiResponse<Result<GetPatternResponse>>> GetVkmAsync(string partNumber, int vkmId);

        /// <summary>
        /// Creates a user pattern revision.
        /// </summary>
        /// <param name="request">The data uploaded to the server.</param>
        /// <returns>The result of the request</returns>
        [Post("/api/v2/patterns/")]
        Task<ApiResponse<Result<int>>> CreateRevisionAsync(SaveRevisionWithPartNumberRequest request);

        /// <summary>
        /// Updates a user pattern revision.
        /// </summary>
        /// <param name="revisionId">The revision ID to update.</param>
        /// <param name="request">The data uploaded to the server.</param>
        /// <returns>The result of the request</returns>
        [Post("/api/v2/patterns/{revisionId}")]
        Task<ApiResponse<Result>> UpdateRevisionAsync(int revisionId, [Body] SaveRevisionWithPartNumberRequest request);

        /// <summary>
        /// This is v3 under patterns, distinct from the DAP misuse route. Its body is typed object,
        /// so any shape passes unchanged.
        /// </summary>
        [Post("/api/v3/patterns/misuse")]
        Task<ApiResponse<Result>> ReportMisuseAsync([Body] object request);
    }
}
