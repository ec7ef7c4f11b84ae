using Refit;
using System.Threading.Tasks;
using ZALRERIO.Dto.Models.Requests.TokenRequests;
using ZALRERIO.Dto.Models.Responses.JwtResponses;

namespace DAP.Providers
{
    /// <summary>
    /// Refit interface for the API — handles auth-related endpoints only.
    /// </summary>
    public interface IClientTokenApi
    {
        // ======= TOKEN METHODS =======
        [Post("/api/token/refreshUserToken")]
        Task<ApiResponse<AuthTokens>> RefreshTokensAsync(RefreshTokenForUser request);
    }
}
