#pragma warning disable

namespace Refit.Implementation
{
    using System;

    [global::System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
    [global::System.Diagnostics.DebuggerNonUserCode]
    [global::DAPRefitInternalGenerated.Preserve]
    [global::System.Reflection.Obfuscation(Exclude = true)]
    [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Never)]
    internal static class Generated
    {
        [global::System.Runtime.CompilerServices.ModuleInitializer]
        [global::System.Diagnostics.CodeAnalysis.DynamicDependency(global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.All, typeof(Generated))]
        public static void Initialize()
        {
        }

        /// <summary>
        /// The Implementation for <see cref="global::DAP.Providers.IClientTokenApi"/>
        /// </summary>
        [global::System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::DAPRefitInternalGenerated.Preserve]
        [global::System.Reflection.Obfuscation(Exclude = true)]
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Never)]
        private class DAPProvidersIClientTokenApi : global::DAP.Providers.IClientTokenApi
        {
            /// <inheritdoc />
            public System.Net.Http.HttpClient Client { get; }
            readonly Refit.IRequestBuilder requestBuilder;

            /// <inheritdoc />
            public DAPProvidersIClientTokenApi(System.Net.Http.HttpClient client, Refit.IRequestBuilder requestBuilder)
            {
                Client = client;
                this.requestBuilder = requestBuilder;
            }

            /// <inheritdoc />
            public async System.Threading.Tasks.Task<Refit.ApiResponse<global::ZALRERIO.Dto.Models.Responses.JwtResponses.AuthTokens>> RefreshTokensAsync(global::ZALRERIO.Dto.Models.Requests.TokenRequests.RefreshTokenForUser request)
            {
                var arguments = new object[] { request };
                var func = requestBuilder.BuildRestResultFuncForMethod("RefreshTokensAsync", ______typeParameters, null);
                return await ((System.Threading.Tasks.Task<Refit.ApiResponse<global::ZALRERIO.Dto.Models.Responses.JwtResponses.AuthTokens>>)func(Client, arguments)).ConfigureAwait(false);
            }

            static readonly Type[] ______typeParameters = new Type[] { typeof(global::ZALRERIO.Dto.Models.Requests.TokenRequests.RefreshTokenForUser) };
        }
    }

}
#pragma warning restore
