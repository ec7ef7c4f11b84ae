/*
 * Refit contract that fetches one media item of a part by id, and that part's install notes. Both
 * routes use the part number as a path segment.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Refit;
using ZALRERIO.Dto.Models;
using ZALRERIO.Dto.Models.Responses.PartMediaResponses;

namespace ZALRERIO.Api.DAPClient;

[Headers(new[] { "Authorization: Bearer" })]
public interface IPartMediaApi
{
    [Get("/api/partmedia/v1/{partNumber}/media/{mediaId}")]
    Task<ApiResponse<Result<BasePartMediaResponse>>> GetMediaAsync(string partNumber, int mediaId);

    [Get("/api/partmedia/v1/{partNumber}/notes")]
    Task<ApiResponse<Result<List<GetPartInstallNotesResponse>>>> GetNotesAsync(string partNumber);
}
