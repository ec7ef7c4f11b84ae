/*
 * Maps operation names to IWebDispatchable handlers and runs them from slash-separated query
 * strings. Initialize fills the static dictionary once, guarded by a flag, and RunDispatchAsync
 * calls it lazily before use. A query's first segment picks the handler, the remaining segments
 * are turned into ints or strings, and the handler is awaited with the WebView2, window and
 * service provider. Any exception is routed to HandleDispatchError, which reports telemetry, shows
 * a message box and fades out the page's loading element. The dictionary and flag are static state
 * shared by every caller.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices.ComTypes;
using System.Windows;
using DAP.Localization;
using DAP_WPF.Services.WpfDispatchers;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Web.WebView2.Core;
using ZALRERIO.Telemetry;

namespace DAP_WPF.Services;

public static class DispatchRegistry
{
    /// <summary>
    /// Keys are operation names matched against the first query segment; registering an existing
    /// key replaces its handler because RegisterDispatch assigns through the indexer.
    /// </summary>
    private static readonly Dictionary<string, IWebDispatchable> _registry = new();

    /// <summary>
    /// Set only after all built-in entries are added; ClearRegistry resets it so the next dispatch
    /// repopulates the registry.
    /// </summary>
    private static bool _initialized = false;


    private static void Log(string message, [CallerMemberName] string methodName = "")
    {
    }

    /// <summary>
    /// Initializes the dispatch registry with all available dispatchers
    /// </summary>
    public static void Initialize()
    {
        // Makes repeated calls no-ops, so RunDispatchAsync can call this on every dispatch without
        // duplicating work.
        if (_initialized)
        {
            return; // Already initialized
        }

        Log("Initializing browser action dispatch registry");

        // Register all dispatchers
        RegisterDispatch("edit", new EditDispatch(), new[] { typeof(string), typeof(int), typeof(string), typeof(string) });
        RegisterDispatch("upedit", new WpfEditUserPattern(), new[] { typeof(int) });
        RegisterDispatch("upopen", new WpfEditUserPrivatePattern(), new[] { typeof(int) });
        RegisterDispatch("workOrderPlot", new WpfWorkOrderPlotDispatch(), new[] { typeof(object), typeof(int), typeof(int), typeof(int), typeof(int) });
        RegisterDispatch("jobplot", new WpfJobPlotDispatch(), new[] { typeof(string), typeof(int), typeof(int) });
        RegisterDispatch("og", new WpfOpenGraphicDispatch(), new[] { typeof(int) });
        RegisterDispatch("pg", new WpfPlaceGraphicsDispatch(), new[] { typeof(int) });
        RegisterDispatch("catalog", new WpfShowCatalog(), new[] { typeof(string) });
        RegisterDispatch("manual", new WpfShowManual(), new[] { typeof(string) });
        RegisterDispatch("opendocument", new WpfOpenDocumentDispatch(), new[] { typeof(string) });
        // An empty type array marks an operation that takes no segments after its name.
        RegisterDispatch("timeout_search", new WpfTimeoutDispatch(), new Type[] { });
        RegisterDispatch("externalbrowser", new WpfExternalBrowserDispatch(), new[] { typeof(string) });
        RegisterDispatch("toolbox", new WpfToolBoxDispatch(), new[] { typeof(string) });
        RegisterDispatch("toolboxmanual", new WpfShowToolboxManual(), new[] { typeof(string) });
        RegisterDispatch("dapnext", new WpfShowDAPNextWindow(), new[] { typeof(string) });

        Log($"Initialized with {_registry.Count} dispatch actions");
        _initialized = true;
    }

    public static void RegisterSSODispatch(string ssoURL)
    {
        Log("Registering SSO dispatch for URL: " + ssoURL);

        // The URL string itself becomes the registry key, so it is looked up exactly like any
        // other operation name.
        RegisterDispatch(ssoURL, new WpfSSODispatch(ssoURL), new[] { typeof(string), typeof(string), typeof(string) });

        Log("SSO dispatch registered successfully for: " + ssoURL);
    }

    public static async Task RunDispatchAsync(string query, CoreWebView2 webView2, MainWindow mainWindow, IServiceProvider serviceProvider)
    {

        // Ensure registry is initialized
        if (!_initialized)
        {
            Initialize();
        }

        try
        {
            Log($"Running dispatch for query: '{query}'");

            // Parse the query parameters
            string[] parts = query.Split('/');
            if (parts.Length == 0)
            {
                Log("Empty query parts, returning");
                return;
            }

            // For "jobplot/P1/12/34" the operation is "jobplot" and "P1", "12", "34" become
            // parameters. A null query throws on Split and ends up in HandleDispatchError.
            string operation = parts[0];
            Log($"Operation: '{operation}'");

            IWebDispatchable dispatcher;
            if (operation == "edit")
            {
                // "edit" always gets a fresh EditDispatch instance instead of the registered one,
                // so it works even if the registry entry was removed.
                dispatcher = new EditDispatch();
            }
            else
            {
                // Find the dispatcher in the registry
                if (!_registry.TryGetValue(operation, out dispatcher))
                {
                    // Unknown operations only log and return: no error box is shown and the
                    // loading indicator is not hidden.
                    Log($"Unknown operation '{operation}'. Available: [{string.Join(", ", _registry.Keys)}]");
                    return;
                }
            }

            // Parse parameters based on the operation
            object[] parsedParameters = ParseParameters(parts);

            Log($"Calling {dispatcher.GetType().Name}.DispatchAsync");

            await dispatcher.DispatchAsync(parsedParameters, webView2, mainWindow, serviceProvider);

            Log($"{dispatcher.GetType().Name} completed successfully");
        }
        catch (Exception ex)
        {
            await HandleDispatchError(ex, query, webView2, mainWindow, serviceProvider);
        }
    }

    private static object[] ParseParameters(string[] parts)
    {
        // Skip the first part (operation) and parse the rest
        object[] parsedParameters = new object[parts.Length - 1];

        for (int i = 1; i < parts.Length; i++)
        {
            string currentPart = parts[i];

            // Try to parse as integer first, then fall back to string
            if (int.TryParse(currentPart, out int intValue))
            {
                // Segments that parse as int become boxed ints, others stay strings. For
                // "edit/AB12/345//2020 Ford" the result is ["AB12", 345, "", "2020 Ford"]; the
                // empty segment from "//" stays an empty string, "007" becomes 7, and values
                // outside int range remain strings.
                parsedParameters[i - 1] = intValue;
            }
            else
            {
                parsedParameters[i - 1] = currentPart;
            }
        }

        return parsedParameters;
    }

    private static async Task HandleDispatchError(Exception ex, string query, CoreWebView2 webView2, MainWindow mainWindow, IServiceProvider serviceProvider)
    {
        Log($"Dispatch error: {ex.Message}");

        // Track telemetry
        ZALRERIOTelemetry telemetryClient = serviceProvider.GetRequiredService<ZALRERIOTelemetry>();
        telemetryClient.TrackException(ex, new Dictionary<string, string>
        {
            {"Query", query},
            {"Function", "RunDispatchAsync"},
            {"System", "WPF_Dispatch"}
        });

        // Show error to user on UI thread
        try
        {
            // Invoke blocks until the user closes the message box; a null window skips display
            // entirely.
            mainWindow?.Dispatcher?.Invoke(() =>
            {
                string errorMessage = LanguageManager.GetMessagesString(
                    "Error.PatternLoadFailed",
                    "The pattern could not be loaded.");

                string title = LanguageManager.GetMessagesString("Title.Error", "Error");

                MessageBox.Show(
                    $"{errorMessage}\n\nError: {ex.GetType().Name} — {ex.Message}",
                    title,
                    MessageBoxButton.OK,
                    MessageBoxImage.Error);
            });
        }
        catch (Exception uiEx)
        {
            Log($"Error displaying dispatch error: {uiEx.Message}");
        }
        finally
        {
            // Always hide loading indicator
            try
            {
                // Runs whether or not showing the message failed, and its own errors are only
                // logged, so nothing after the telemetry call escapes this method.
                await webView2.ExecuteScriptAsync("$('#loading').fadeOut('slow')");
            }
            catch (Exception scriptEx)
            {
                Log($"Script error: {scriptEx.Message}");
            }
        }
    }

    // Helper methods for external registry management
    public static void RegisterDispatch(string operation, IWebDispatchable dispatchable, Type[] parameters)
    {
        _registry[operation] = dispatchable;
        Log($"Registered '{operation}' -> {dispatchable.GetType().Name}");
    }

    public static bool RegistryContains(string dispatch)
    {
        return _registry.ContainsKey(dispatch);
    }

    // Method to clear registry (useful for testing or reinitialization)
    public static void ClearRegistry()
    {
        // Built-in entries come back on the next Initialize, but SSO entries added through
        // RegisterSSODispatch do not.
        _registry.Clear();
        _initialized = false;
        Log("Registry cleared");
    }
}
