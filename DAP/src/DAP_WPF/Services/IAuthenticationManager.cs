/*
 * Contract for getting API tokens or forcing their refresh, reading cached token state, querying
 * the signed-in user's identity and roles, receiving the main window, and raising TokensReceived.
 */
using System;
using System.Security.Claims;
using System.Threading.Tasks;
using ZALRERIO.Dto.Models.Responses.JwtResponses;

namespace DAP_WPF.Services
{
    /// <summary>
    /// Provides API tokens and the signed-in user's identity and roles.
    /// </summary>
    public interface IAuthenticationManager
    {
        Task<AuthTokens> GetAPITokensAsync();

        Task<AuthTokens> ForceRefreshTokensAsync();

        bool IsAuthenticated { get; }

        string CurrentUserName { get; }

        DateTime? CachedTokenExpiry { get; }

        AuthTokens GetCachedTokens();

        ClaimsPrincipal GetUser();

        bool IsInRole(string role);

        /// <summary>
        /// The params modifier lets callers list roles as separate arguments.
        /// </summary>
        bool IsInAnyRole(params string[] roles);

        void SetMainWindow(MainWindow mainWindow);

        event EventHandler TokensReceived;
    }
}
