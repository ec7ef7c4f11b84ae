using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using System.Windows;
using DAP_WPF.Services.WpfDispatchers;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Web.WebView2.Core;
using Newtonsoft.Json;
using ZALRERIO.Dto.Enums;
using ZALRERIO.Telemetry;

namespace DAP_WPF.Services;

/// <summary>
/// Bridge class for communication between the Next.js DAP WebView2 frontend and the WPF DAP_WPF backend
/// </summary>
[ComVisible(true)]
[ClassInterface(ClassInterfaceType.AutoDual)]
public class DAPNextBridge
{
    private readonly CoreWebView2 _webView2;
    private readonly MainWindow _mainWindow;
    private readonly ZALRERIOTelemetry _telemetryClient;
    private readonly IServiceProvider _serviceProvider;
    private readonly AuthenticationManager _authManager;


    /// <summary>
    /// Initializes a new instance of the DAPNextBridge class
    /// </summary>
    /// <param name="webView2">The WebView2 control instance</param>
    /// <param name="mainWindow">Reference to the main WPF window for UI operations</param>
    /// <param name="serviceProvider">Service provider for dependency resolution</param>
    /// <param name="authManager">Authentication manager for token processing</param>
    public DAPNextBridge(CoreWebView2 webView2, MainWindow mainWindow, IServiceProvider serviceProvider, AuthenticationManager authManager)
    {
        // Each dependency is checked at construction, so later calls can use these fields without
        // null checks.
        _webView2 = webView2 ?? throw new ArgumentNullException(nameof(webView2));
        _mainWindow = mainWindow ?? throw new ArgumentNullException(nameof(mainWindow));
        _serviceProvider = serviceProvider ?? throw new ArgumentNullException(nameof(serviceProvider));
        _authManager = authManager ?? throw new ArgumentNullException(nameof(authManager));

        // Initialize telemetry client
        _telemetryClient = serviceProvider.GetRequiredService<ZALRERIOTelemetry>();

        Log("Constructor completed");
    }


    private void Log(string message, [CallerMemberName] string methodName = "")
    {
    }

    private void LogError(string message, Exception ex = null, [CallerMemberName] string methodName = "")
    {
    }

    private void TrackException(Exception ex, Dictionary<string, string> properties = null, [CallerMemberName] string methodName = "")
    {
        // Method and Class are written last, so they overwrite any keys with the same names that
        // the caller passed in.
        properties ??= new Dictionary<string, string>();
        properties["Method"] = methodName;
        properties["Class"] = nameof(DAPNextBridge);

        _telemetryClient.TrackException(ex, properties);
    }

    #region ExecuteHelpers
    /// <summary>
    /// Executes an operation with loading indicator and proper error handling
    /// </summary>
    /// <typeparam name="T">The expected request type</typeparam>
    /// <param name="request">The JSON request string</param>
    /// <param name="buildDispatchUrl">A function that maps the request into RunDispatchAsync's query string</param>
    /// <param name="getLogMessage">A function that gets the log message</param>
    /// <param name="methodName">Method name for logging</param>
    private async Task ExecuteWithLoadingAsync<T>(
        string request,
        Func<T, string> buildDispatchUrl,
        Func<T, string> getLogMessage,
        [CallerMemberName] string methodName = "") where T : IBridgeRequest
    {
        try
        {
            // Parsing happens inside the try, so malformed JSON is also logged, sent to telemetry
            // and rethrown to the caller.
            T parsedRequest = DeserializeRequest<T>(request);

            Log(getLogMessage(parsedRequest));

            await DispatchRegistry.RunDispatchAsync(buildDispatchUrl(parsedRequest), _webView2, _mainWindow, _serviceProvider);

            Log($"{methodName} completed successfully");
        }
        catch (Exception ex)
        {
            LogError($"Failed to execute {methodName}", ex);
            // The raw request string is serialized again, so telemetry holds it as an escaped,
            // quoted JSON string.
            TrackException(ex,
                new Dictionary<string, string>
                {
                    { "Request", JsonConvert.SerializeObject(request) }
                });
            // A bare throw keeps the original stack trace, and the Task returned to the caller
            // faults.
            throw;
        }
    }

    /// <summary>
    /// Executes an operation directly without loading indicator
    /// </summary>
    /// <typeparam name="T">The expected request type</typeparam>
    /// <param name="request">The JSON request string</param>
    /// <param name="action">The action to execute with the parsed request</param>
    /// <param name="getLogMessage">A function that gets the log message</param>
    /// <param name="methodName">Method name for logging</param>
    private async Task ExecuteDirectAsync<T>(
        string request,
        Func<T, Task> action,
        Func<T, string> getLogMessage,
        [CallerMemberName] string methodName = "") where T : IBridgeRequest
    {
        try
        {
            T parsedRequest = DeserializeRequest<T>(request);

            Log(getLogMessage(parsedRequest));

            await action(parsedRequest);

            Log($"{methodName} completed successfully");
        }
        catch (Exception ex)
        {
            LogError($"Failed to execute {methodName}", ex);
            TrackException(ex,
                new Dictionary<string, string>
                {
                    { "Request", JsonConvert.SerializeObject(request) }
                });
            throw;
        }
    }

    /// <summary>
    /// Deserializes the JSON request string to the specified type
    /// </summary>
    /// <typeparam name="T">Target type for deserialization</typeparam>
    /// <param name="request">JSON request string</param>
    /// <returns>Deserialized request object</returns>
    /// <exception cref="ArgumentException">Thrown when request is null or empty, or when deserialization fails</exception>
    private T DeserializeRequest<T>(string request) where T : IBridgeRequest
    {
        // Null, empty and whitespace-only input is rejected before the parser runs.
        if (string.IsNullOrWhiteSpace(request))
        {
            throw new ArgumentException("Request cannot be null or empty", nameof(request));
        }

        try
        {
            // DeserializeObject returns null for the JSON literal null. The
            // InvalidOperationException thrown for that is caught below, so every failure leaves
            // this method as an ArgumentException that wraps the cause.
            var result = JsonConvert.DeserializeObject<T>(request);
            if (result == null)
            {
                throw new InvalidOperationException("Deserialized request is null");
            }

            return result;
        }
        catch (Exception ex)
        {
            throw new ArgumentException($"Invalid JSON format: {ex.Message}", nameof(request), ex);
        }
    }
    #endregion

    [ComVisible(true)]
    public void OnTokensReceived(string tokensJson)
    {
        // Unlike the other bridge methods, this one never rethrows. A failure here is only
        // recorded and is not reported to the caller.
        try
        {
            // Only the length of the token payload is logged, never its content.
            int length = tokensJson?.Length ?? 0;
            Log($"Tokens received from browser (length: {length})");

            if (string.IsNullOrWhiteSpace(tokensJson))
            {
                LogError("Received empty/null token JSON from browser — interceptor may be misconfigured");
                return;
            }

            // This is a cheap shape check, not validation. Input whose first non-blank character
            // is not "{" is dropped, including JSON arrays and quoted strings.
            if (!tokensJson.TrimStart().StartsWith("{"))
            {
                LogError("Received non-JSON token data from browser");
                return;
            }

            // BeginInvoke only queues the work and returns, so the browser call finishes before
            // the tokens are handled. The success log after it means queued, not processed.
            // Exceptions thrown inside HandleTokensReceivedAsync never reach the catch below; only
            // the continuation sees them.
            _mainWindow.Dispatcher.BeginInvoke(() =>
            {
                Log("Token processing executing on UI thread");
                _authManager.HandleTokensReceivedAsync(tokensJson)
                    .ContinueWith(t =>
                    {
                        // Result is read only when the task completed successfully, because
                        // reading it on a faulted task would throw again. A cancelled task logs
                        // nothing.
                        if (t.IsFaulted)
                            LogError("HandleTokensReceivedAsync faulted", t.Exception?.InnerException);
                        else if (t.IsCompletedSuccessfully)
                            Log($"Token processing completed, authenticated={t.Result}");
                    }, TaskContinuationOptions.ExecuteSynchronously);
            });
            Log("Token processing queued to UI dispatcher successfully");
        }
        catch (Exception ex)
        {
            LogError("Failed to process received tokens", ex);
            // Only the payload length goes to telemetry, and "null" is used when the payload is
            // null.
            TrackException(ex, new Dictionary<string, string> { { "TokenJsonLength", tokensJson?.Length.ToString() ?? "null" } });
        }
    }

    /// <summary>
    /// Opens a part for editing
    /// </summary>
    /// <param name="request">JSON request containing part details</param>
    public async Task OpenPart(string request) => await ExecuteWithLoadingAsync<OpenPartRequest>(
        request,
        req =>
        {
            // Equal start and end years collapse to one, e.g. 2015/2015 gives "2015" and 2012/2015
            // gives "2012-2015". If either year is null, the range form still applies, e.g.
            // 2012/null gives "2012-" and null/null gives "-".
            string years = req.SYear.HasValue && req.EYear.HasValue && req.SYear.Value == req.EYear.Value
                ? $"{req.SYear}"
                : $"{req.SYear}-{req.EYear}";
            // Slashes are replaced because this text becomes a path segment of the dispatch
            // string. For example, "2012-2015 Ford F-150/F-250" becomes "2012-2015 Ford F-150
            // F-250". Trim drops the trailing space left when Model is null.
            string vehicle = $"{years} {req.Make} {req.Model}".Replace("/", " ").Trim();
            // The shape is edit/PartNumber/VkmId, then an empty segment, then the vehicle text.
            // The double slash keeps that empty segment in place.
            return $"edit/{req.PartNumber}/{req.VkmId}//{vehicle}";
        },
        req => $"Opening part {req.PartNumber} (VkmId: {req.VkmId})");


    /// <summary>
    /// Opens a user pattern for editing
    /// </summary>
    /// <param name="request">JSON request containing user pattern details</param>
    public async Task OpenUserPattern(string request) => await ExecuteWithLoadingAsync<OpenUserPatternRequest>(
        request,
        req => $"upedit/{req.UserPatternId}",
        req => $"Opening user pattern {req.UserPatternId}");


    /// <summary>
    /// Opens a work order part for editing
    /// </summary>
    /// <param name="request">JSON request containing work order part details</param>
    public async Task OpenWorkOrderPart(string request) => await ExecuteWithLoadingAsync<OpenWorkOrderPart>(
        request,
        req => $"workOrderPlot/{req.PartNumber}/{req.WorkOrderId}/{req.WorkOrderLinePartId}/{req.UserPatternId.GetValueOrDefault()}/{req.KitMapId.GetValueOrDefault()}",
        req => $"Opening work order part {req.PartNumber} (WorkOrderId: {req.WorkOrderId})");


    /// <summary>
    /// Opens a job part for editing
    /// </summary>
    /// <param name="request">JSON request containing job part details</param>
    public async Task OpenJobPart(string request) => await ExecuteWithLoadingAsync<OpenJobPart>(
        request,
        req => $"jobplot/{req.PartNumber}/{req.JobId}/{req.JobPartId}",
        req => $"Opening job part {req.PartNumber} (JobId: {req.JobId})");


    /// <summary>
    /// Edits a temporary pattern
    /// </summary>
    /// <param name="request">JSON request containing temporary pattern metadata</param>
    [ComVisible(true)]
    public async Task EditTemporaryPattern(string request) => await ExecuteDirectAsync<EditTemporaryPatternRequest>(
        request,
        async req => await _mainWindow.OpenTemporaryPatternAsync(req.TemporaryPatternId, req.Description, "TemporaryPattern"),
        req => $"Editing temporary pattern {req.TemporaryPatternId}: {req.Description}");


    /// <summary>
    /// Sets the version of a temporary pattern UPI.
    /// </summary>
    /// <param name="request">JSON request containing metadata for the temporary pattern to be set.</param>
    [ComVisible(true)]
    public async Task EditTemporaryPaternVersion(string request) => await ExecuteDirectAsync<EditTemporaryPatternDetailRequest>(
        request,
        async req => await _mainWindow.OpenTemporaryPatternVersionAsync(req.TemporaryPatternId, req.TemporaryPatternDataId, req.Description),
        req => $"Setting temporary pattern version - PatternId: {req.TemporaryPatternId}, VersionId: {req.TemporaryPatternDataId}");


    /// <summary>
    /// Edit's a pattern
    /// </summary>
    /// <param name="request">JSON request containing the pattern metadata</param>
    public async Task EditPattern(string request) => await ExecuteDirectAsync<EditPatternRequest>(
        request,
        async req => await _mainWindow.EditPatternAsync(req.PartNumber, req.PartId, req.Operation),
        req => $"Editing pattern {req.PartNumber} with operation {req.Operation}");


    /// <summary>
    /// Opens a part in the designer for editing
    /// </summary>
    /// <param name="request">JSON request containing the part metadata</param>
    public async Task OpenDesignerPart(string request) => await ExecuteDirectAsync<OpenPartRequest>(
        request,
        async req => await _mainWindow.ImportPatternIntoNewAsync(req.PartNumber),
        req => $"Opening designer part {req.PartNumber}");


    /// <summary>
    /// Sets the unit of measure for the application
    /// </summary>
    /// <param name="request">JSON request containing the unit of measurement</param>
    public void SetUnitOfMeasure(string request)
    {
        try
        {
            // This method runs synchronously. The telemetry event is sent only after
            // UpdateUnitOfMeasure returns without throwing.
            var parsedRequest = DeserializeRequest<SetUnitOfMeasureRequest>(request);

            Log($"Setting unit of measure to {parsedRequest.UnitOfMeasurement}");

            _mainWindow.UpdateUnitOfMeasure(parsedRequest.UnitOfMeasurement);

            // Track telemetry for important operation
            _telemetryClient.TelemetryClient.TrackEvent("WPF_SetUnitOfMeasure", new Dictionary<string, string>
            {
                {"UnitOfMeasurement", parsedRequest.UnitOfMeasurement.ToString()}
            });

            Log($"Unit of measure set successfully to {parsedRequest.UnitOfMeasurement}");
        }
        catch (Exception ex)
        {
            LogError("Failed to set unit of measure", ex);
            TrackException(ex,
                new Dictionary<string, string>
                {
                    { "Request", JsonConvert.SerializeObject(request) }
                });
            throw;
        }
    }


    /// <summary>
    /// Checks if a job plot is available
    /// </summary>
    /// <returns>True if job plot is available, otherwise false</returns>
    public bool HasJobPlot()
    {
        try
        {
            // This only checks whether a "jobplot" entry is registered. Any error is reported as
            // false instead of being thrown.
            bool hasJobPlot = DispatchRegistry.RegistryContains("jobplot");
            Log($"HasJobPlot check: {hasJobPlot}");
            return hasJobPlot;
        }
        catch (Exception ex)
        {
            LogError("Failed to check job plot availability", ex);
            return false;
        }
    }

    /// <summary>
    /// Sets the location ID for the current session
    /// </summary>
    /// <param name="id">The location ID to set</param>
    public void SetLocationId(int? id)
    {
        try
        {
            Log($"Setting location ID to {id?.ToString() ?? "null"}");

            // The state manager is resolved on each call rather than held in a field.
            ApplicationStateManager stateManager = _serviceProvider.GetRequiredService<ApplicationStateManager>();
            // A null id is stored as is, which clears the location.
            stateManager.LocationId = id;

            // Track telemetry for important operation
            _telemetryClient.TelemetryClient.TrackEvent("WPF_SetLocationId", new Dictionary<string, string>
            {
                {"LocationId", id?.ToString() ?? "null"}
            });

            Log($"Location ID set successfully to {id?.ToString() ?? "null"}");
        }
        catch (Exception ex)
        {
            LogError("Failed to set location ID", ex);
            TrackException(ex,
                new Dictionary<string, string>
                {
                    { "LocationId", id?.ToString() ?? "null" }
                });
            throw;
        }
    }

    /// <summary>
    /// Sets the current job
    /// </summary>
    public void SetCurrentJob()
    {
        Log("SetCurrentJob called (no action required)");
    }
}

#region Helper Classes
[System.Reflection.Obfuscation(Feature = "renaming", Exclude = true)]
internal class OpenUserPatternRequest : IBridgeRequest
{
    /// <summary>
    /// Newtonsoft leaves a missing JSON key at the default value, so an absent UserPatternId
    /// arrives as 0 and is not rejected.
    /// </summary>
    public int UserPatternId { get; set; }
}

[System.Reflection.Obfuscation(Feature = "renaming", Exclude = true)]
internal class OpenPartRequest : IBridgeRequest
{
    public string PartNumber { get; set; }
    /// <summary>
    /// A missing VkmId arrives as 0 and is still placed in the dispatch string.
    /// </summary>
    public int VkmId { get; set; }
    /// <summary>
    /// These years are nullable, so a missing year changes the formatted range rather than failing.
    /// </summary>
    public int? SYear { get; set; }
    public int? EYear { get; set; }
    public string Make { get; set; }
    public string Model { get; set; }
    public string SubModel { get; set; }
    public string Series { get; set; }
    public string SpecialNote { get; set; }
    public string FootNote { get; set; }
}

[System.Reflection.Obfuscation(Feature = "renaming", Exclude = true)]
internal class OpenJobPart : IBridgeRequest
{
    public string PartNumber { get; set; }
    public int JobId { get; set; }
    public int JobPartId { get; set; }
    public int? KitMapId { get; set; }
    public string WorkOrderId { get; set; }
}

[System.Reflection.Obfuscation(Feature = "renaming", Exclude = true)]
internal class OpenWorkOrderPart : IBridgeRequest
{
    public string PartNumber { get; set; }
    public int WorkOrderId { get; set; }
    public int WorkOrderLinePartId { get; set; }
    /// <summary>
    /// A null KitMapId or UserPatternId is sent as 0 in the dispatch string, so that string always
    /// has five segments after workOrderPlot.
    /// </summary>
    public int? KitMapId { get; set; }
    public int? UserPatternId { get; set; }

}

[System.Reflection.Obfuscation(Feature = "renaming", Exclude = true)]
internal class SetUnitOfMeasureRequest : IBridgeRequest
{
    public EnUnitOfMeasurement UnitOfMeasurement { get; set; }
}

[System.Reflection.Obfuscation(Feature = "renaming", Exclude = true)]
internal class EditTemporaryPatternRequest : IBridgeRequest
{
    public int TemporaryPatternId { get; set; }
    public string Description { get; set; }
}

[System.Reflection.Obfuscation(Feature = "renaming", Exclude = true)]
internal class EditTemporaryPatternDetailRequest : EditTemporaryPatternRequest
{
    public int TemporaryPatternDataId { get; set; }
}

[System.Reflection.Obfuscation(Feature = "renaming", Exclude = true)]
internal class EditPatternRequest : IBridgeRequest
{
    public int PartId { get; set; }
    public string PartNumber { get; set; }
    /// <summary>
    /// The enum binds from either its numeric value or its member name under Newtonsoft's default
    /// settings.
    /// </summary>
    public EnEditPattern Operation { get; set; }
}
#endregion
