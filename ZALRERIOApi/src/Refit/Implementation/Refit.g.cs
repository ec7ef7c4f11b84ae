#pragma warning disable
[assembly:System.Reflection.AssemblyMetadata("RefitInternalGenerator", "1000")]
namespace Refit.Implementation {
using global::System;
using global::System.Collections.Generic;
using global::System.Diagnostics.CodeAnalysis;
using global::System.Net;
using global::System.Net.Http;
using global::System.Net.Http.Headers;
using global::System.Threading.Tasks;
    
    
    
        
        partial class Generated
        {
            
            /// <inheritdoc />
            [global::System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
            [global::System.Diagnostics.DebuggerNonUserCode]
            [global::ZALRERIO.Api.DAPRefitInternalGenerated.Preserve]
            [global::System.Reflection.Obfuscation(Exclude=true)]
            [global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
            partial class MelbeRaDAPClientIDAPClientApi
                : global::ZALRERIO.Api.DAPClient.IDAPClientApi
            {
                static readonly global::System.Type[] ______typeParameters = new global::System.Type[] { typeof(global::ZALRERIO.Dto.Models.Requests.DAPRequests.SavePlotSettingsRequest) };
                static readonly global::System.Type[] ______typeParameters0 = new global::System.Type[] { typeof(global::ZALRERIO.Dto.Models.Requests.DAPRequests.SaveDisplayPricingRequest) };
                static readonly global::System.Type[] ______typeParameters1 = new global::System.Type[] { typeof(int) };
                static readonly global::System.Type[] ______typeParameters2 = new global::System.Type[] { typeof(global::ZALRERIO.Dto.Models.Requests.DAPRequests.ReportMisuseRequest) };
                static readonly global::System.Type[] ______typeParameters3 = new global::System.Type[] { typeof(int), typeof(string) };
                static readonly global::System.Type[] ______typeParameters4 = new global::System.Type[] { typeof(string), typeof(global::ZALRERIO.Dto.Models.Requests.DAPRequests.Manifest) };
                static readonly global::System.Type[] ______typeParameters5 = new global::System.Type[] { typeof(object) };
                static readonly global::System.Type[] ______typeParameters6 = new global::System.Type[] { typeof(global::ZALRERIO.Api.DAP.PrintEventLogRequest) };
                private readonly IRequestBuilder requestBuilder;
                public global::System.Net.Http.HttpClient Client { get; }
                
                public MelbeRaDAPClientIDAPClientApi(global::System.Net.Http.HttpClient client, IRequestBuilder requestBuilder)
                {
                    this.Client = client;
                    this.requestBuilder = requestBuilder;
                }
                
                /// <inheritdoc />
                public async global::System.Threading.Tasks.Task<global::Refit.ApiResponse<global::ZALRERIO.Dto.Models.Result<global::ZALRERIO.Api.DAP.InitializeDAPResponse>>> InitializeAsync()
                {
                    var arguments = global::System.Array.Empty<object>();
                    
                    return await ((global::System.Threading.Tasks.Task<global::Refit.ApiResponse<global::ZALRERIO.Dto.Models.Result<global::ZALRERIO.Api.DAP.InitializeDAPResponse>>>)requestBuilder.BuildRestResultFuncForMethod(
                        "InitializeAsync",
                        global::System.Array.Empty<global::System.Type>()
                        , null       )(Client, arguments)).ConfigureAwait(false);
                }
                
                /// <inheritdoc />
                public async global::System.Threading.Tasks.Task<global::Refit.ApiResponse<global::ZALRERIO.Dto.Models.Result<global::ZALRERIO.Dto.Models.Responses.DAPResponses.ScreenCapResponse>>> CanScreenCapAsync()
                {
                    var arguments = global::System.Array.Empty<object>();
                    
                    return await ((global::System.Threading.Tasks.Task<global::Refit.ApiResponse<global::ZALRERIO.Dto.Models.Result<global::ZALRERIO.Dto.Models.Responses.DAPResponses.ScreenCapResponse>>>)requestBuilder.BuildRestResultFuncForMethod(
                        "CanScreenCapAsync",
                        global::System.Array.Empty<global::System.Type>()
                        , null       )(Client, arguments)).ConfigureAwait(false);
                }
                
                /// <inheritdoc />
                public async global::System.Threading.Tasks.Task<global::Refit.ApiResponse<global::ZALRERIO.Dto.Models.Result<global::ZALRERIO.Dto.Models.Responses.DAPResponses.GetClientSettingsResponse>>> GetClientSettingsAsync()
                {
                    var arguments = global::System.Array.Empty<object>();
                    
                    return await ((global::System.Threading.Tasks.Task<global::Refit.ApiResponse<global::ZALRERIO.Dto.Models.Result<global::ZALRERIO.Dto.Models.Responses.DAPResponses.GetClientSettingsResponse>>>)requestBuilder.BuildRestResultFuncForMethod(
                        "GetClientSettingsAsync",
                        global::System.Array.Empty<global::System.Type>()
                        , null       )(Client, arguments)).ConfigureAwait(false);
                }
                
                /// <inheritdoc />
                public async global::System.Threading.Tasks.Task<global::Refit.ApiResponse<global::ZALRERIO.Dto.Models.Result<global::ZALRERIO.Dto.Models.Responses.DAPResponses.GetPlotSettingsResponse>>> GetPlotSettingsAsync()
                {
                    var arguments = global::System.Array.Empty<object>();
                    
                    return await ((global::System.Threading.Tasks.Task<global::Refit.ApiResponse<global::ZALRERIO.Dto.Models.Result<global::ZALRERIO.Dto.Models.Responses.DAPResponses.GetPlotSettingsResponse>>>)requestBuilder.BuildRestResultFuncForMethod(
                        "GetPlotSettingsAsync",
                        global::System.Array.Empty<global::System.Type>()
                        , null       )(Client, arguments)).ConfigureAwait(false);
                }
                
                /// <inheritdoc />
                public async global::System.Threading.Tasks.Task<global::Refit.ApiResponse<global::ZALRERIO.Dto.Models.Result<global::ZALRERIO.Dto.Models.Responses.DAPResponses.GetPlotSettingsResponse>>> UpdateSettingsAsync(global::ZALRERIO.Dto.Models.Requests.DAPRequests.SavePlotSettingsRequest settings)
                {
                    var arguments = new object[] { settings };
                    
                    return await ((global::System.Threading.Tasks.Task<global::Refit.ApiResponse<global::ZALRERIO.Dto.Models.Result<global::ZALRERIO.Dto.Models.Responses.DAPResponses.GetPlotSettingsResponse>>>)requestBuilder.BuildRestResultFuncForMethod(
                        "UpdateSettingsAsync",
                        ______typeParameters
                        , null       )(Client, arguments)).ConfigureAwait(false);
                }
                
                /// <inheritdoc />
                public async global::System.Threading.Tasks.Task<global::Refit.ApiResponse<global::ZALRERIO.Dto.Models.Result<bool>>> GetDisplayPricingAsync()
                {
                    var arguments = global::System.Array.Empty<object>();
                    
                    return await ((global::System.Threading.Tasks.Task<global::Refit.ApiResponse<global::ZALRERIO.Dto.Models.Result<bool>>>)requestBuilder.BuildRestResultFuncForMethod(
                        "GetDisplayPricingAsync",
                        global::System.Array.Empty<global::System.Type>()
                        , null       )(Client, arguments)).ConfigureAwait(false);
                }
                
                /// <inheritdoc />
                public async global::System.Threading.Tasks.Task<global::Refit.ApiResponse<global::ZALRERIO.Dto.Models.Result<bool>>> SaveDisplayPricingAsync(global::ZALRERIO.Dto.Models.Requests.DAPRequests.SaveDisplayPricingRequest request)
                {
                    var arguments = new object[] { request };
                    
                    return await ((global::System.Threading.Tasks.Task<global::Refit.ApiResponse<global::ZALRERIO.Dto.Models.Result<bool>>>)requestBuilder.BuildRestResultFuncForMethod(
                        "SaveDisplayPricingAsync",
                        ______typeParameters0
                        , null       )(Client, arguments)).ConfigureAwait(false);
                }
                
                /// <inheritdoc />
                public async global::System.Threading.Tasks.Task<global::Refit.ApiResponse<global::ZALRERIO.Dto.Models.Result<global::System.Collections.Generic.List<global::ZALRERIO.Dto.Models.Responses.DAPResponses.GetPlotLabelResponse>>>> GetPlotLabelFormatsAsync()
                {
                    var arguments = global::System.Array.Empty<object>();
                    
                    return await ((global::System.Threading.Tasks.Task<global::Refit.ApiResponse<global::ZALRERIO.Dto.Models.Result<global::System.Collections.Generic.List<global::ZALRERIO.Dto.Models.Responses.DAPResponses.GetPlotLabelResponse>>>>)requestBuilder.BuildRestResultFuncForMethod(
                        "GetPlotLabelFormatsAsync",
                        global::System.Array.Empty<global::System.Type>()
                        , null       )(Client, arguments)).ConfigureAwait(false);
                }
                
                /// <inheritdoc />
                public async global::System.Threading.Tasks.Task<global::Refit.ApiResponse<global::ZALRERIO.Dto.Models.Result<string>>> GetPlotLabelZplAsync(int plotLabelFormatId)
                {
                    var arguments = new object[] { plotLabelFormatId };
                    
                    return await ((global::System.Threading.Tasks.Task<global::Refit.ApiResponse<global::ZALRERIO.Dto.Models.Result<string>>>)requestBuilder.BuildRestResultFuncForMethod(
                        "GetPlotLabelZplAsync",
                        ______typeParameters1
                        , null       )(Client, arguments)).ConfigureAwait(false);
                }
                
                /// <inheritdoc />
                public async global::System.Threading.Tasks.Task<global::Refit.ApiResponse<global::ZALRERIO.Dto.Models.Result<decimal>>> GetTotalCreditsAsync()
                {
                    var arguments = global::System.Array.Empty<object>();
                    
                    return await ((global::System.Threading.Tasks.Task<global::Refit.ApiResponse<global::ZALRERIO.Dto.Models.Result<decimal>>>)requestBuilder.BuildRestResultFuncForMethod(
                        "GetTotalCreditsAsync",
                        global::System.Array.Empty<global::System.Type>()
                        , null       )(Client, arguments)).ConfigureAwait(false);
                }
                
                /// <inheritdoc />
                public async global::System.Threading.Tasks.Task<global::Refit.ApiResponse<global::ZALRERIO.Dto.Models.Result>> ReportMisuseAsync(global::ZALRERIO.Dto.Models.Requests.DAPRequests.ReportMisuseRequest request)
                {
                    var arguments = new object[] { request };
                    
                    return await ((global::System.Threading.Tasks.Task<global::Refit.ApiResponse<global::ZALRERIO.Dto.Models.Result>>)requestBuilder.BuildRestResultFuncForMethod(
                        "ReportMisuseAsync",
                        ______typeParameters2
                        , null       )(Client, arguments)).ConfigureAwait(false);
                }
                
                /// <inheritdoc />
                public async global::System.Threading.Tasks.Task<global::Refit.ApiResponse<global::ZALRERIO.Dto.Models.Result<string>>> GetUpdaterUrlAsync(int applicationId, string environment)
                {
                    var arguments = new object[] { applicationId, environment };
                    
                    return await ((global::System.Threading.Tasks.Task<global::Refit.ApiResponse<global::ZALRERIO.Dto.Models.Result<string>>>)requestBuilder.BuildRestResultFuncForMethod(
                        "GetUpdaterUrlAsync",
                        ______typeParameters3
                        , null       )(Client, arguments)).ConfigureAwait(false);
                }
                
                /// <inheritdoc />
                public async global::System.Threading.Tasks.Task<global::Refit.ApiResponse<global::ZALRERIO.Dto.Models.Result>> UpdateLoginAsync(string wsKey, global::ZALRERIO.Dto.Models.Requests.DAPRequests.Manifest request)
                {
                    var arguments = new object[] { wsKey, request };
                    
                    return await ((global::System.Threading.Tasks.Task<global::Refit.ApiResponse<global::ZALRERIO.Dto.Models.Result>>)requestBuilder.BuildRestResultFuncForMethod(
                        "UpdateLoginAsync",
                        ______typeParameters4
                        , null       )(Client, arguments)).ConfigureAwait(false);
                }
                
                /// <inheritdoc />
                public async global::System.Threading.Tasks.Task<global::Refit.ApiResponse<global::ZALRERIO.Dto.Models.Result>> SendLocalProcesses(object request)
                {
                    var arguments = new object[] { request };
                    
                    return await ((global::System.Threading.Tasks.Task<global::Refit.ApiResponse<global::ZALRERIO.Dto.Models.Result>>)requestBuilder.BuildRestResultFuncForMethod(
                        "SendLocalProcesses",
                        ______typeParameters5
                        , null       )(Client, arguments)).ConfigureAwait(false);
                }
                
                /// <inheritdoc />
                public async global::System.Threading.Tasks.Task<global::Refit.ApiResponse<global::ZALRERIO.Dto.Models.Result<global::ZALRERIO.Dto.Models.V3.Response.LocationResponses.GetLocationRequirementsResponse>>> GetPlotRequirementsAsync()
                {
                    var arguments = global::System.Array.Empty<object>();
                    
                    return await ((global::System.Threading.Tasks.Task<global::Refit.ApiResponse<global::ZALRERIO.Dto.Models.Result<global::ZALRERIO.Dto.Models.V3.Response.LocationResponses.GetLocationRequirementsResponse>>>)requestBuilder.BuildRestResultFuncForMethod(
                        "GetPlotRequirementsAsync",
                        global::System.Array.Empty<global::System.Type>()
                        , null       )(Client, arguments)).ConfigureAwait(false);
                }
                
                /// <inheritdoc />
                public async global::System.Threading.Tasks.Task<global::Refit.ApiResponse<global::ZALRERIO.Dto.Models.Result>> LogPrintAttemptAsync(global::ZALRERIO.Api.DAP.PrintEventLogRequest request)
                {
                    var arguments = new object[] { request };
                    
                    return await ((global::System.Threading.Tasks.Task<global::Refit.ApiResponse<global::ZALRERIO.Dto.Models.Result>>)requestBuilder.BuildRestResultFuncForMethod(
                        "LogPrintAttemptAsync",
                        ______typeParameters6
                        , null       )(Client, arguments)).ConfigureAwait(false);
                }
            }
        }
    }
namespace Refit.Implementation {
using global::System;
using global::System.Collections.Generic;
using global::System.Diagnostics.CodeAnalysis;
using global::System.Net;
using global::System.Net.Http;
using global::System.Net.Http.Headers;
using global::System.Threading.Tasks;
    
    
    
        
        partial class Generated
        {
            
            /// <inheritdoc />
            [global::System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
            [global::System.Diagnostics.DebuggerNonUserCode]
            [global::ZALRERIO.Api.DAPRefitInternalGenerated.Preserve]
            [global::System.Reflection.Obfuscation(Exclude=true)]
            [global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
            partial class MelbeRaDAPClientIPartMediaApi
                : global::ZALRERIO.Api.DAPClient.IPartMediaApi
            {
                static readonly global::System.Type[] ______typeParameters = new global::System.Type[] { typeof(string), typeof(int) };
                static readonly global::System.Type[] ______typeParameters0 = new global::System.Type[] { typeof(string) };
                private readonly IRequestBuilder requestBuilder;
                public global::System.Net.Http.HttpClient Client { get; }
                
                public MelbeRaDAPClientIPartMediaApi(global::System.Net.Http.HttpClient client, IRequestBuilder requestBuilder)
                {
                    this.Client = client;
                    this.requestBuilder = requestBuilder;
                }
                
                /// <inheritdoc />
                public async global::System.Threading.Tasks.Task<global::Refit.ApiResponse<global::ZALRERIO.Dto.Models.Result<global::ZALRERIO.Dto.Models.Responses.PartMediaResponses.BasePartMediaResponse>>> GetMediaAsync(string partNumber, int mediaId)
                {
                    var arguments = new object[] { partNumber, mediaId };
                    
                    return await ((global::System.Threading.Tasks.Task<global::Refit.ApiResponse<global::ZALRERIO.Dto.Models.Result<global::ZALRERIO.Dto.Models.Responses.PartMediaResponses.BasePartMediaResponse>>>)requestBuilder.BuildRestResultFuncForMethod(
                        "GetMediaAsync",
                        ______typeParameters
                        , null       )(Client, arguments)).ConfigureAwait(false);
                }
                
                /// <inheritdoc />
                public async global::System.Threading.Tasks.Task<global::Refit.ApiResponse<global::ZALRERIO.Dto.Models.Result<global::System.Collections.Generic.List<global::ZALRERIO.Dto.Models.Responses.PartMediaResponses.GetPartInstallNotesResponse>>>> GetNotesAsync(string partNumber)
                {
                    var arguments = new object[] { partNumber };
                    
                    return await ((global::System.Threading.Tasks.Task<global::Refit.ApiResponse<global::ZALRERIO.Dto.Models.Result<global::System.Collections.Generic.List<global::ZALRERIO.Dto.Models.Responses.PartMediaResponses.GetPartInstallNotesResponse>>>>)requestBuilder.BuildRestResultFuncForMethod(
                        "GetNotesAsync",
                        ______typeParameters0
                        , null       )(Client, arguments)).ConfigureAwait(false);
                }
            }
        }
    }
namespace Refit.Implementation {
using global::System;
using global::System.Collections.Generic;
using global::System.Diagnostics.CodeAnalysis;
using global::System.Net;
using global::System.Net.Http;
using global::System.Net.Http.Headers;
using global::System.Threading.Tasks;
    
    
    
        
        partial class Generated
        {
            
            /// <inheritdoc />
            [global::System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
            [global::System.Diagnostics.DebuggerNonUserCode]
            [global::ZALRERIO.Api.DAPRefitInternalGenerated.Preserve]
            [global::System.Reflection.Obfuscation(Exclude=true)]
            [global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
            partial class MelbeRaDAPClientIPatternApi
                : global::ZALRERIO.Api.DAPClient.IPatternApi
            {
                static readonly global::System.Type[] ______typeParameters = new global::System.Type[] { typeof(string) };
                static readonly global::System.Type[] ______typeParameters0 = new global::System.Type[] { typeof(int) };
                static readonly global::System.Type[] ______typeParameters1 = new global::System.Type[] { typeof(string), typeof(int) };
                static readonly global::System.Type[] ______typeParameters2 = new global::System.Type[] { typeof(global::ZALRERIO.Dto.Models.V2.Requests.UserPatternsRequests.SaveRevisionWithPartNumberRequest) };
                static readonly global::System.Type[] ______typeParameters3 = new global::System.Type[] { typeof(int), typeof(global::ZALRERIO.Dto.Models.V2.Requests.UserPatternsRequests.SaveRevisionWithPartNumberRequest) };
                static readonly global::System.Type[] ______typeParameters4 = new global::System.Type[] { typeof(object) };
                private readonly IRequestBuilder requestBuilder;
                public global::System.Net.Http.HttpClient Client { get; }
                
                public MelbeRaDAPClientIPatternApi(global::System.Net.Http.HttpClient client, IRequestBuilder requestBuilder)
                {
                    this.Client = client;
                    this.requestBuilder = requestBuilder;
                }
                
                /// <inheritdoc />
                public async global::System.Threading.Tasks.Task<global::Refit.ApiResponse<global::ZALRERIO.Dto.Models.Result<global::ZALRERIO.Dto.Models.Responses.PatternResponses.GetPatternResponse>>> GetPatternAsync(string partNumber)
                {
                    var arguments = new object[] { partNumber };
                    
                    return await ((global::System.Threading.Tasks.Task<global::Refit.ApiResponse<global::ZALRERIO.Dto.Models.Result<global::ZALRERIO.Dto.Models.Responses.PatternResponses.GetPatternResponse>>>)requestBuilder.BuildRestResultFuncForMethod(
                        "GetPatternAsync",
                        ______typeParameters
                        , null       )(Client, arguments)).ConfigureAwait(false);
                }
                
                /// <inheritdoc />
                public async global::System.Threading.Tasks.Task<global::Refit.ApiResponse<global::ZALRERIO.Dto.Models.Result<global::ZALRERIO.Dto.Models.Responses.PatternResponses.GetPatternResponse>>> GetUserPatternAsync(int userPatternId)
                {
                    var arguments = new object[] { userPatternId };
                    
                    return await ((global::System.Threading.Tasks.Task<global::Refit.ApiResponse<global::ZALRERIO.Dto.Models.Result<global::ZALRERIO.Dto.Models.Responses.PatternResponses.GetPatternResponse>>>)requestBuilder.BuildRestResultFuncForMethod(
                        "GetUserPatternAsync",
                        ______typeParameters0
                        , null       )(Client, arguments)).ConfigureAwait(false);
                }
                
                /// <inheritdoc />
                public async global::System.Threading.Tasks.Task<global::Refit.ApiResponse<global::ZALRERIO.Dto.Models.Result<global::ZALRERIO.Dto.Models.Responses.PatternResponses.GetPatternResponse>>> GetVkmAsync(string partNumber, int vkmId)
                {
                    var arguments = new object[] { partNumber, vkmId };
                    
                    return await ((global::System.Threading.Tasks.Task<global::Refit.ApiResponse<global::ZALRERIO.Dto.Models.Result<global::ZALRERIO.Dto.Models.Responses.PatternResponses.GetPatternResponse>>>)requestBuilder.BuildRestResultFuncForMethod(
                        "GetVkmAsync",
                        ______typeParameters1
                        , null       )(Client, arguments)).ConfigureAwait(false);
                }
                
                /// <inheritdoc />
                public async global::System.Threading.Tasks.Task<global::Refit.ApiResponse<global::ZALRERIO.Dto.Models.Result<int>>> CreateRevisionAsync(global::ZALRERIO.Dto.Models.V2.Requests.UserPatternsRequests.SaveRevisionWithPartNumberRequest request)
                {
                    var arguments = new object[] { request };
                    
                    return await ((global::System.Threading.Tasks.Task<global::Refit.ApiResponse<global::ZALRERIO.Dto.Models.Result<int>>>)requestBuilder.BuildRestResultFuncForMethod(
                        "CreateRevisionAsync",
                        ______typeParameters2
                        , null       )(Client, arguments)).ConfigureAwait(false);
                }
                
                /// <inheritdoc />
                public async global::System.Threading.Tasks.Task<global::Refit.ApiResponse<global::ZALRERIO.Dto.Models.Result>> UpdateRevisionAsync(int revisionId, global::ZALRERIO.Dto.Models.V2.Requests.UserPatternsRequests.SaveRevisionWithPartNumberRequest request)
                {
                    var arguments = new object[] { revisionId, request };
                    
                    return await ((global::System.Threading.Tasks.Task<global::Refit.ApiResponse<global::ZALRERIO.Dto.Models.Result>>)requestBuilder.BuildRestResultFuncForMethod(
                        "UpdateRevisionAsync",
                        ______typeParameters3
                        , null       )(Client, arguments)).ConfigureAwait(false);
                }
                
                /// <inheritdoc />
                public async global::System.Threading.Tasks.Task<global::Refit.ApiResponse<global::ZALRERIO.Dto.Models.Result>> ReportMisuseAsync(object request)
                {
                    var arguments = new object[] { request };
                    
                    return await ((global::System.Threading.Tasks.Task<global::Refit.ApiResponse<global::ZALRERIO.Dto.Models.Result>>)requestBuilder.BuildRestResultFuncForMethod(
                        "ReportMisuseAsync",
                        ______typeParameters4
                        , null       )(Client, arguments)).ConfigureAwait(false);
                }
            }
        }
    }
namespace Refit.Implementation {
using global::System;
using global::System.Collections.Generic;
using global::System.Diagnostics.CodeAnalysis;
using global::System.Net;
using global::System.Net.Http;
using global::System.Net.Http.Headers;
using global::System.Threading.Tasks;
    
    
    
        
        partial class Generated
        {
            
            /// <inheritdoc />
            [global::System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
            [global::System.Diagnostics.DebuggerNonUserCode]
            [global::ZALRERIO.Api.DAPRefitInternalGenerated.Preserve]
            [global::System.Reflection.Obfuscation(Exclude=true)]
            [global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
            partial class MelbeRaDAPClientIPlotApi
                : global::ZALRERIO.Api.DAPClient.IPlotApi
            {
                static readonly global::System.Type[] ______typeParameters = new global::System.Type[] { typeof(global::ZALRERIO.Dto.Models.Requests.PlotRequests.PlotRequest) };
                private readonly IRequestBuilder requestBuilder;
                public global::System.Net.Http.HttpClient Client { get; }
                
                public MelbeRaDAPClientIPlotApi(global::System.Net.Http.HttpClient client, IRequestBuilder requestBuilder)
                {
                    this.Client = client;
                    this.requestBuilder = requestBuilder;
                }
                
                /// <inheritdoc />
                public async global::System.Threading.Tasks.Task<global::Refit.ApiResponse<global::ZALRERIO.Dto.Models.Result<global::ZALRERIO.Dto.Models.Responses.PlotResponses.PlotRecordResponse>>> RecordPlotAsync(global::ZALRERIO.Dto.Models.Requests.PlotRequests.PlotRequest request)
                {
                    var arguments = new object[] { request };
                    
                    return await ((global::System.Threading.Tasks.Task<global::Refit.ApiResponse<global::ZALRERIO.Dto.Models.Result<global::ZALRERIO.Dto.Models.Responses.PlotResponses.PlotRecordResponse>>>)requestBuilder.BuildRestResultFuncForMethod(
                        "RecordPlotAsync",
                        ______typeParameters
                        , null       )(Client, arguments)).ConfigureAwait(false);
                }
            }
        }
    }
namespace Refit.Implementation {
using global::System;
using global::System.Collections.Generic;
using global::System.Diagnostics.CodeAnalysis;
using global::System.Net;
using global::System.Net.Http;
using global::System.Net.Http.Headers;
using global::System.Threading.Tasks;
    
    
    
        
        partial class Generated
        {
            
            /// <inheritdoc />
            [global::System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
            [global::System.Diagnostics.DebuggerNonUserCode]
            [global::ZALRERIO.Api.DAPRefitInternalGenerated.Preserve]
            [global::System.Reflection.Obfuscation(Exclude=true)]
            [global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
            partial class MelbeRaDAPIWorkOrdersApi
                : global::ZALRERIO.Api.DAP.IWorkOrdersApi
            {
                static readonly global::System.Type[] ______typeParameters = new global::System.Type[] { typeof(int), typeof(int) };
                static readonly global::System.Type[] ______typeParameters0 = new global::System.Type[] { typeof(int), typeof(global::ZALRERIO.Dto.Models.V3.Requests.CRMWorkOrderRequests.AddWorkOrderLinePartRequest) };
                private readonly IRequestBuilder requestBuilder;
                public global::System.Net.Http.HttpClient Client { get; }
                
                public MelbeRaDAPIWorkOrdersApi(global::System.Net.Http.HttpClient client, IRequestBuilder requestBuilder)
                {
                    this.Client = client;
                    this.requestBuilder = requestBuilder;
                }
                
                /// <inheritdoc />
                public async global::System.Threading.Tasks.Task<global::Refit.ApiResponse<global::ZALRERIO.Dto.Models.Result<global::ZALRERIO.Dto.Models.V3.Response.CRMWorkOrderResponses.GetWorkOrderLinePartDetailsResponse>>> GetLinePartDetailsAsync(int workOrderId, int workOrderPartLineId)
                {
                    var arguments = new object[] { workOrderId, workOrderPartLineId };
                    
                    return await ((global::System.Threading.Tasks.Task<global::Refit.ApiResponse<global::ZALRERIO.Dto.Models.Result<global::ZALRERIO.Dto.Models.V3.Response.CRMWorkOrderResponses.GetWorkOrderLinePartDetailsResponse>>>)requestBuilder.BuildRestResultFuncForMethod(
                        "GetLinePartDetailsAsync",
                        ______typeParameters
                        , null       )(Client, arguments)).ConfigureAwait(false);
                }
                
                /// <inheritdoc />
                public async global::System.Threading.Tasks.Task<global::Refit.ApiResponse<global::ZALRERIO.Dto.Models.Result<global::System.Collections.Generic.List<global::ZALRERIO.Dto.Models.V3.Response.CRMWorkOrderResponses.GetWorkOrderLinePartsResponse>>>> AddLinePartAsync(int crmWorkOrderId, global::ZALRERIO.Dto.Models.V3.Requests.CRMWorkOrderRequests.AddWorkOrderLinePartRequest addWorkOrderPartRequest)
                {
                    var arguments = new object[] { crmWorkOrderId, addWorkOrderPartRequest };
                    
                    return await ((global::System.Threading.Tasks.Task<global::Refit.ApiResponse<global::ZALRERIO.Dto.Models.Result<global::System.Collections.Generic.List<global::ZALRERIO.Dto.Models.V3.Response.CRMWorkOrderResponses.GetWorkOrderLinePartsResponse>>>>)requestBuilder.BuildRestResultFuncForMethod(
                        "AddLinePartAsync",
                        ______typeParameters0
                        , null       )(Client, arguments)).ConfigureAwait(false);
                }
                
                /// <inheritdoc />
                public async global::System.Threading.Tasks.Task<global::Refit.ApiResponse<global::ZALRERIO.Dto.Models.Result<global::System.Collections.Generic.List<global::ZALRERIO.Dto.Models.KeyValuePair>>>> GetAllTechniciansAsync()
                {
                    var arguments = global::System.Array.Empty<object>();
                    
                    return await ((global::System.Threading.Tasks.Task<global::Refit.ApiResponse<global::ZALRERIO.Dto.Models.Result<global::System.Collections.Generic.List<global::ZALRERIO.Dto.Models.KeyValuePair>>>>)requestBuilder.BuildRestResultFuncForMethod(
                        "GetAllTechniciansAsync",
                        global::System.Array.Empty<global::System.Type>()
                        , null       )(Client, arguments)).ConfigureAwait(false);
                }
            }
        }
    }
namespace ZALRERIO.Api.DAPRefitInternalGenerated {
    /// <summary>
    /// Custom implementation of the PreserveAttribute.
    /// </summary>
    [global::System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
    [global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
    [global::System.AttributeUsage (
        global::System.AttributeTargets.Class |
        global::System.AttributeTargets.Struct |
        global::System.AttributeTargets.Enum |
        global::System.AttributeTargets.Constructor |
        global::System.AttributeTargets.Method |
        global::System.AttributeTargets.Property |
        global::System.AttributeTargets.Field |
        global::System.AttributeTargets.Event |
        global::System.AttributeTargets.Interface |
        global::System.AttributeTargets.Delegate)]
    internal sealed class PreserveAttribute : global::System.Attribute
    {
        /// <summary>
        /// Whether to preserve all members.
        /// </summary>
        public bool AllMembers;

        /// <summary>
        /// Whether to preserve the conditional.
        /// </summary>
        public bool Conditional;
    }
    }
namespace Refit.Implementation {
using global::System;
using global::System.Collections.Generic;
using global::System.Diagnostics.CodeAnalysis;
using global::System.Net;
using global::System.Net.Http;
using global::System.Net.Http.Headers;
using global::System.Threading.Tasks;
    /// <summary>
    /// Auto-generated module initializer for Refit (to make AOT / Trimming work).
    /// </summary>
    [global::System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
    [global::System.Diagnostics.DebuggerNonUserCode]
    [global::ZALRERIO.Api.DAPRefitInternalGenerated.Preserve]
    [global::System.Reflection.Obfuscation(Exclude=true)]
    [global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
    static partial class Generated
    {
        /// <summary>
        /// This method is called by a module initializer to ensure Refit is initialized.
        /// </summary>
        [global::System.Runtime.CompilerServices.ModuleInitializer]
        [global::System.Diagnostics.CodeAnalysis.DynamicDependency (global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.All, typeof(Generated))]
        public static void Initialize()
            {
            }
        }
    }
#pragma warning restore
