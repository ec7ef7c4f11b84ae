using System.IdentityModel.Tokens.Jwt;
using System.Security.Claims;
using DAP.Providers;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json;
using Refit;
using ZALRERIO.Dto.Models.Requests.TokenRequests;
using ZALRERIO.Dto.Models.Responses.JwtResponses;

namespace DAP_WPF.Services;

/// <summary>
/// Keeps the tokens the web page hands over after the user signs in, the user and roles they carry,
/// and refreshes them through the token endpoint once they expire.
/// </summary>
public class AuthenticationManager : IAuthenticationManager
{
    private readonly IServiceProvider _serviceProvider;
    private AuthTokens _tokens;
    private ClaimsPrincipal _user = new ClaimsPrincipal(new ClaimsIdentity());
    private MainWindow _mainWindow;

    public AuthenticationManager(IServiceProvider serviceProvider)
    {
        _serviceProvider = serviceProvider;
    }

    public event EventHandler TokensReceived;

    /// <summary>
    /// ValidTo is UTC and is DateTime.MinValue for a token without an exp claim, so such a token
    /// never counts as authenticated.
    /// </summary>
    public bool IsAuthenticated => _tokens != null && CachedTokenExpiry > DateTime.UtcNow;

    public string CurrentUserName => _user.Identity?.Name;

    public DateTime? CachedTokenExpiry { get; private set; }

    public AuthTokens GetCachedTokens() => _tokens;

    public ClaimsPrincipal GetUser() => _user;

    public bool IsInRole(string role) => _user.IsInRole(role);

    /// <summary>
    /// False for an empty list.
    /// </summary>
    public bool IsInAnyRole(params string[] roles) => roles.Any(IsInRole);

    public void SetMainWindow(MainWindow mainWindow) => _mainWindow = mainWindow;

    /// <summary>
    /// The tokens to call the API with: the cached ones, refreshed first when they have expired.
    /// </summary>
    public async Task<AuthTokens> GetAPITokensAsync()
    {
        // Without tokens there is nothing to refresh, so null is returned; tokens that are still
        // valid are returned as they are.
        if (_tokens == null || IsAuthenticated)
        {
            return _tokens;
        }

        return await ForceRefreshTokensAsync();
    }

    /// <summary>
    /// Trades the refresh token for new tokens at the server.
    /// </summary>
    public async Task<AuthTokens> ForceRefreshTokensAsync()
    {
        IClientTokenApi tokenApi = _serviceProvider.GetRequiredService<IClientTokenApi>();
        ApiResponse<AuthTokens> response = await tokenApi.RefreshTokensAsync(new RefreshTokenForUser { RefreshToken = _tokens?.RefreshToken });
        // Throws when the server refuses, and the cached tokens stay as they were.
        await response.EnsureSuccessStatusCodeAsync();
        SetTokens(response.Content);
        return _tokens;
    }

    /// <summary>
    /// Takes the tokens the web page sends as JSON ({"jwtToken": ..., "refreshToken": ...}).
    /// </summary>
    /// <returns>Whether the user is now authenticated</returns>
    public Task<bool> HandleTokensReceivedAsync(string tokensJson)
    {
        // Any failure, including JSON that reads as null, comes back as a faulted task rather than
        // a synchronous throw.
        try
        {
            SetTokens(JsonConvert.DeserializeObject<AuthTokens>(tokensJson));
            return Task.FromResult(IsAuthenticated);
        }
        catch (Exception ex)
        {
            return Task.FromException<bool>(ex);
        }
    }

    private void SetTokens(AuthTokens tokens)
    {
        // The token is read before anything is assigned, so a malformed token leaves the previous
        // tokens, expiry and user in place.
        JwtSecurityToken jwt = new JwtSecurityTokenHandler().ReadJwtToken(tokens.JWTToken);
        _tokens = tokens;
        CachedTokenExpiry = jwt.ValidTo;
        // With "name" and "role" as claim types, Identity.Name and IsInRole read the JWT's short
        // claim names.
        _user = new ClaimsPrincipal(new ClaimsIdentity(jwt.Claims, "Bearer", "name", "role"));
        TokensReceived?.Invoke(this, EventArgs.Empty);
    }
}
