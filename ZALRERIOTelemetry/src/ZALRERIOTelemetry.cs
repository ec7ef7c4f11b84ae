/*
 * Wraps a TelemetryClient to send exceptions to Application Insights. The short overload tags the
 * exception with the calling member's name. The detailed overload gathers culture, process, thread
 * and GUI-handle diagnostics, then merges in caller-supplied properties and process-wide ambient
 * properties. It sends the result as an ExceptionTelemetry with a severity and a ProblemId.
 * Ambient properties sit in a static dictionary that every instance and thread shares and that
 * SetAmbientProperty fills. Both overloads swallow any exception raised while reporting.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Microsoft.ApplicationInsights;
using Microsoft.ApplicationInsights.DataContracts;

namespace ZALRERIO.Telemetry;

public class ZALRERIOTelemetry
{
    public readonly TelemetryClient TelemetryClient;

    /// <summary>
    /// These are the uiFlags selectors for GetGuiResources: 0 counts GDI objects and 1 counts USER
    /// objects.
    /// </summary>
    private const uint GR_GDIOBJECTS = 0;
    private const uint GR_USEROBJECTS = 1;

    [DllImport("user32.dll")]
    private static extern uint GetGuiResources(IntPtr hProcess, uint uiFlags);

    public ZALRERIOTelemetry(TelemetryClient telemetryClient)
    {
        this.TelemetryClient = telemetryClient;
    }

    /// <summary>
    /// A static concurrent map, so values set once apply to reports from every instance and thread.
    /// </summary>
    private static readonly ConcurrentDictionary<string, string> AmbientProperties = new ConcurrentDictionary<string, string>();

    public static void SetAmbientProperty(string name, string value)
    {
        // A null or empty name is ignored, and a null value deletes the entry instead of storing
        // null.
        if (string.IsNullOrEmpty(name)) return;
        if (value == null)
        {
            AmbientProperties.TryRemove(name, out _);
        }
        else
        {
            AmbientProperties[name] = value;
        }
    }

    public void TrackException(Exception exception, Dictionary<string, string> properties = null, [CallerMemberName] string methodName = "")
    {
        try
        {
            if (TelemetryClient != null)
            {
                // When the caller passes a dictionary, that same dictionary receives the
                // "Function" entry, so the caller's object is modified.
                Dictionary<string, string> props = properties ?? new Dictionary<string, string>();
                if (!string.IsNullOrEmpty(methodName))
                {
                    // TryAdd leaves any "Function" value the caller already supplied in place.
                    props.TryAdd("Function", methodName);
                }

                TelemetryClient.TrackException(exception, props);
            }
        }
        catch (Exception ex)
        {
        }
    }

    public void SetFirstSession()
    {
        this.TelemetryClient.Context.Session.IsFirst = true;
    }

    public void TrackException(
        Exception exception,
        string source,
        SeverityLevel severity,
        string referenceId,
        Dictionary<string, string> additionalProperties = null)
    {
        try
        {
            // HResult is written as eight hex digits, so -2146233079 becomes "80131509".
            // WorkingSet is divided by 1048576 to give megabytes with one decimal, for example
            // "12.5", using invariant culture.
            var props = new Dictionary<string, string>
            {
                ["ReferenceId"] = referenceId,
                ["ExceptionSource"] = source,
                ["HResult"] = exception.HResult.ToString("X8"),
                ["ExceptionAssembly"] = exception.Source ?? "N/A",
                ["UptimeMinutes"] = GetAppUptimeMinutes(),

                ["CurrentCulture"] = System.Globalization.CultureInfo.CurrentCulture.Name,
                ["CurrentUICulture"] = System.Globalization.CultureInfo.CurrentUICulture.Name,
                ["WindowsUser"] = Environment.UserName,
                ["Is64BitProcess"] = Environment.Is64BitProcess.ToString(),
                ["CLRVersion"] = Environment.Version.ToString(),
                ["WorkingSetMB"] = (Environment.WorkingSet / 1048576.0).ToString("F1", System.Globalization.CultureInfo.InvariantCulture),
                ["GdiObjects"] = GetGuiResourceCount(GR_GDIOBJECTS),
                ["UserObjects"] = GetGuiResourceCount(GR_USEROBJECTS),
                ["ThreadId"] = Environment.CurrentManagedThreadId.ToString(),
                ["IsThreadPoolThread"] = System.Threading.Thread.CurrentThread.IsThreadPoolThread.ToString(),
                ["IsBackgroundThread"] = System.Threading.Thread.CurrentThread.IsBackground.ToString(),
            };
            var propsMut = (IDictionary<string, string>) props;

            if (exception.InnerException != null)
                props["InnerExceptionHResult"] = exception.InnerException.HResult.ToString("X8");

            // If Data is null, the null-conditional yields null and the comparison is false. The
            // inner try drops only ExceptionData when a key or value fails to format.
            if (exception.Data?.Count > 0)
            {
                try
                {
                    var dataItems = new List<string>();
                    foreach (var key in exception.Data.Keys)
                    {
                        dataItems.Add($"{key}={exception.Data[key]}");
                    }
                    props["ExceptionData"] = string.Join("; ", dataItems);
                }
                catch { }
            }

            // Built-in keys take precedence over caller keys, and caller keys take precedence over
            // ambient ones. A caller "ReferenceId" is therefore ignored.
            if (additionalProperties != null)
            {
                foreach (var prop in additionalProperties)
                {
                    if (!propsMut.ContainsKey(prop.Key))
                        props[prop.Key] = prop.Value;
                }
            }

            foreach (var prop in AmbientProperties)
            {
                if (!propsMut.ContainsKey(prop.Key))
                    props[prop.Key] = prop.Value;
            }

            // ProblemId groups reports by source and exception type, so source "Import" with
            // InvalidOperationException gives "Import_InvalidOperationException".
            var exTelemetry = new ExceptionTelemetry(exception)
            {
                SeverityLevel = severity,
                ProblemId = source + "_" + exception.GetType().Name
            };

            foreach (var prop in props)
            {
                exTelemetry.Properties.TryAdd(prop.Key, prop.Value);
            }

            TelemetryClient.TrackException(exTelemetry);
        }
        catch (Exception ex)
        {
        }
    }

    private string GetAppUptimeMinutes()
    {
        try
        {
            using (Process process = Process.GetCurrentProcess())
            {
                // Elapsed local time since the process started, so 90 seconds gives "1.5". Returns
                // "N/A" if the start time cannot be read.
                var uptime = DateTime.Now - process.StartTime;
                return uptime.TotalMinutes.ToString("F1", System.Globalization.CultureInfo.InvariantCulture);
            }
        }
        catch
        {
            return "N/A";
        }
    }

    private static string GetGuiResourceCount(uint resourceType)
    {
        try
        {
            using (var process = Process.GetCurrentProcess())
            {
                // Asks Win32 for the number of GDI or USER handles this process holds, using the
                // handle of the current process.
                var resources = GetGuiResources(process.Handle, resourceType);
                return resources.ToString(System.Globalization.CultureInfo.InvariantCulture);
            }
        }
        catch
        {
            return "N/A";
        }
    }
}
