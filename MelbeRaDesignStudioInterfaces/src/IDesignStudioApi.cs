/*
 * Declares a Refit client for a design-studio web API covering coverages and coverage classes,
 * temporary patterns with their saved versions, part patterns, deleting a temporary pattern and
 * fetching an updater URL. Refit builds each call's HTTP request from the attributes and
 * parameters below, and every method returns the HTTP response wrapped in a Result payload.
 */
using Refit;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using V2Models = ZALRERIO.Dto.Models.V2;
using ZALRERIO.Dto.Models.Responses.ApplicationResponses;
using ZALRERIO.Dto.Models.Requests.DesignStudioRequests;
using ZALRERIO.Dto.Models;
using ZALRERIO.Dto.Models.Responses.DesignStudioResponses;
using ZALRERIO.Dto.Models.Responses.PatternResponses;
using ZALRERIO.Dto.Models.Requests.ApplicationRequests;

namespace MelbeRa.DesignStudio.Interfaces
{
    /// <summary>
    /// Applies to every method; with a Refit authorization value getter configured, Refit supplies
    /// the bearer token in this header.
    /// </summary>
    [Headers("Authorization: Bearer")]
    public interface IDesignStudioApi
    {
        /// <summary>
        /// Returns ApiResponse rather than the bare payload, so Refit does not throw on a
        /// non-success status and callers must check the response themselves.
        /// </summary>
        [Get("/api/v2/coverages")]
        Task<ApiResponse<Result<List<V2Models.Responses.CoveragesResponses.CoverageClassResponseV2>>>> GetCoveragesAsync();
        [Get("/api/v2/coverages/classes")]
        Task<ApiResponse<Result<GetCoverageClassResponses>>> GetCoverageClassesAsync();
        [Post("/api/v2/coverages")]
        Task<ApiResponse<Result<AddCoverageResponse>>> AddCoverageAsync([Body]V2Models.Requests.CoverageRequests.AddCoverageRequestV2 request);


        [Post("/api/v2/coverages/classes")]
        Task<ApiResponse<Result<CoverageClassResponse>>> AddCoverageClassAsync(AddCoverageClassRequest request);

        #region Temporary Patterns

        [Get("/api/designstudio/settings")]
        Task<ApiResponse<Result<PartFormSettingsResponse>>> GetSettingsAsync();

        [Get("/api/designstudio/temporaryPatterns")]
        Task<ApiResponse<Result<List<GetTemporaryPatternResponse>>>> GetAllTemporaryPatternsAsync();

        /// <summary>
        /// Route placeholders bind to parameters by name, so renaming temporaryPatternId or
        /// temporaryPatternDataId breaks the URL.
        /// </summary>
        [Get("/api/designstudio/temporaryPatterns/{temporaryPatternId}")]
        Task<ApiResponse<Result<GetTemporaryPatternDataResponse>>> GetTemporaryPatternAsync(int temporaryPatternId);

        [Get("/api/designstudio/temporaryPatterns/{temporaryPatternId}/version/{temporaryPatternDataId}")]
        Task<ApiResponse<Result<GetTemporaryPatternDataResponse>>> GetTemporaryPatternVersionAsync(int temporaryPatternId, int temporaryPatternDataId);

        [Get("/api/designstudio/temporaryPatterns/{temporaryPatternId}/versions")]
        Task<ApiResponse<Result<List<GetTemporaryPatternVersionsResponse>>>> GetTemporaryPatternVersionsAsync(int temporaryPatternId);

        [Post("/api/designstudio/temporaryPatterns")]
        Task<ApiResponse<Result<UpsertTemporaryPatternResponse>>> CreateTemporaryPatternAsync(CreateTemporaryPatternRequest request);

        /// <summary>
        /// This is the only method here that takes a cancellation token, letting a caller abandon a
        /// revision upload partway.
        /// </summary>
        [Put("/api/designstudio/temporaryPatterns")]
        Task<ApiResponse<Result<UpsertTemporaryPatternResponse>>> SaveTemporaryPatternRevisionAsync(UpdateTemporaryPatternRequest request, CancellationToken cancellationToken = default);

        /// <summary>
        /// Selects an existing saved version by its data id; the response carries no data payload.
        /// </summary>
        [Put("/api/designstudio/temporaryPatterns/{temporaryPatternId}/versions/{temporaryPatternDataId}")]
        Task<ApiResponse<Result>> SetTemporaryPatternVersionAsync(int temporaryPatternId, int temporaryPatternDataId);

        #endregion Temporary Patterns

        #region Patterns
        /// <summary>
        /// The part number is inserted into the path as text.
        /// </summary>
        [Get("/api/designstudio/pattern/{partNumber}")]
        Task<ApiResponse<Result<GetPatternResponse>>> GetPatternAsync(string partNumber);

        [Put("/api/designstudio/pattern")]
        Task<ApiResponse<Result<PatternRevisionResponse>>> SavePatternRevisionAsync(PatternRevisionRequest request);

        #endregion Patterns

        /// <summary>
        /// This route uses a different base path from the other temporary-pattern calls.
        /// </summary>
        [Delete("/api/DesignerTool/tempPattern/{id}")]
        Task<ApiResponse<Result<bool>>> DeleteTempPatternAsync(int id);


        /// <summary>
        /// On a GET, Refit sends the request object's properties as query-string values, not as a
        /// body.
        /// </summary>
        [Get("/api/AppUpdater")]
        Task<ApiResponse<Result<UpdateURLResponse>>> GetUpdaterUrl(UpdateURLRequest request);
    }
}
