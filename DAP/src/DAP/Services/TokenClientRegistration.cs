using System;
using System.Net.Http;
using System.Threading.Tasks;

using DAP.Providers;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Http.Resilience;
using Polly;
using Refit;

namespace DAP.Services;

/// <summary>
/// Shared registration for the auth endpoints exposed by <see cref="IClientTokenApi"/>.
/// </summary>
public static class TokenClientRegistration
{
    /// <summary>
    /// Resilient (no retries) Refit client against the token-endpoints API.
    /// </summary>
    public static void AddTokenRefreshClient(this IServiceCollection services,
        RefitSettings refitSettings, Uri apiUri, Func<HttpMessageHandler> primaryHandlerFactory)
    {
        // The factory runs each time the client factory rebuilds the handler chain, so it should
        // return a new handler every call.
        services.AddRefitClient<IClientTokenApi>(refitSettings)
            .ConfigureHttpClient(client => client.BaseAddress = apiUri)
            .ConfigurePrimaryHttpMessageHandler(primaryHandlerFactory)
            .AddStandardResilienceHandler(ConfigureTokenClientResilience);
    }

    /// <summary>
    /// Retries disabled for the token endpoints.
    /// </summary>
    public static void ConfigureTokenClientResilience(HttpStandardResilienceOptions options)
    {
        // ShouldHandle never matches, so every token request is sent exactly once; the standard
        // handler's timeouts, rate limiter and circuit breaker still apply.
        options.Retry.ShouldHandle = _ => ValueTask.FromResult(false);
    }
}
