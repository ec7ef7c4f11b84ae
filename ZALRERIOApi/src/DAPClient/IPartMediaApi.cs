using System.Collections.Generic;
using System.Threading.Tasks;
using Refit;
using ZALRERIO.Dto.Models;
using ZALRERIO.Dto.Models.Responses.PartMediaResponses;

namespace ZALRERIO.Api.DAPClient
{
    /// <summary>
    /// Api for requesting part media information.
    /// </summary>
    [Headers("Authorization: Bearer")]
    public interface IPartMediaApi
    {
        /// <summary>
        /// Retrieves the media object with the given id associated with the given part number.
        /// </summary>
        /// <param name="partNumber">The part number to search by.</param>
        /// <param name="mediaId">The id of the media object.</param>
        /// <returns>The media object associated with the given part number.</returns>
        [Get("/api/v1/partmedia/{partNumber}/media/{mediaId}")]
        Task<ApiResponse<Result<BasePartMediaResponse>>> GetMediaAsync(string partNumber, int mediaId);

        /// <summary>
        /// Retrieves an aggregate list of install notes objects match the given part number.
        /// </summary>
        /// <param name="partNumber">The part number to search by.</param>
        /// <returns>The list of matching install note objects.</returns>
        [Get("/api/v1/partmedia/{partNumber}/notes")]
        Task<ApiResponse<Result<List<GetPartInstallNotesResponse>>>> GetNotesAsync(string partNumber);
    }
}
