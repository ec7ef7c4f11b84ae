using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using NorvaLia;

namespace PartsDesignControl.Plotter;

/// <summary>
/// Coordinates are written in 254 × 4 = 1016 units per inch. The command string is sent through
/// IMimaki_API rather than being printed.
/// </summary>
public class MGLPlotter : AbstractWindowsRAWPlotter
{
    private readonly IMimaki_API mApi;

    /// <summary>
    /// Upper limit on how long a single <see cref="PlotAsync"/> call waits
    /// for the command to the plotter to be sent.
    /// </summary>
    public TimeSpan MimakiTimeout { get; set; } = TimeSpan.FromSeconds(30);

    /// <summary>
    /// Parameterless ctor; uses the default <see cref="Mimaki_API"/>.
    /// </summary>
    public MGLPlotter() : this(api: null)
    {
    }

    public MGLPlotter(IMimaki_API api)
    {
        // A null api falls back to the default Mimaki_API, so the parameterless constructor and
        // injected test doubles share one path.
        mApi = api ?? new Mimaki_API();
    }

    public override bool UsePenOnly
    {
        get
        {
            return false; 
        }

        set
        {
            // Only false is supported, so any assignment throws, even an assignment of false.
            throw new Exception("UsePenOnly not supported for HPGL Plotters");
        }
    }

    protected override string GetTerminatorCharacter()
    {
        return ";";
    }

    protected override string GetCommandString(System.Collections.IEnumerable drawItems, RectangleF br)
    {
        StringBuilder command = new StringBuilder("IN;");

        // These offsets shift the top-left of br to 0.2 inch. With br.Left = 3, a point at x = 3
        // lands at 0.2 inch, which is 203 units.
        float xOffset = -br.Left + 0.2f;
        float yOffset = -br.Top + 0.2f;

        float scale = 1.0f;

        foreach (DrawingItem di in drawItems)
        {
            foreach (DrawingItem ed in di.GetEditables())
            {
                if (ed.IsEntity())
                {
                    EntitySegmentizer es = new EntitySegmentizer();
                    Entity seg = es.SegmentizeEntity((Entity)(object)ed, mDrawingSettings);
                    // Reset for each entity, so every entity starts with a pen-up move to its
                    // first vertex. Later segments go on from the previous end.
                    bool firstLine = false;
                    foreach (EntitySegment s in seg.GetSegments())
                    {
                        //Initial Move
                        var itp = new Point((int)Math.Round(((xOffset + scale * s.GetStartVertex().Position.X) * 254) * 4), (int)Math.Round(((yOffset + scale * s.GetStartVertex().Position.Y) * 254) * 4));

                        //End
                        var etp = new Point((int)Math.Round(((xOffset + scale * s.GetEndVertex().Position.X) * 254) * 4), (int)Math.Round(((yOffset + scale * s.GetEndVertex().Position.Y) * 254) * 4));

                        string terminator = GetTerminatorCharacter();

                        if (!firstLine)
                        {
                            command
                                .Append("PU")
                                .Append(itp.X)
                                .Append(',')
                                .Append(itp.Y)
                                .Append(terminator);

                            firstLine = true;
                        }

                        // Trace.Assert stays active in release builds, so a mismatch is reported
                        // there as well.
                        Trace.Assert(s.GetStartVertex().EgressType == s.GetEndVertex().IngressType,
                            "Ingress and Egress Types do not mach for plotting");

                        // Only Line segments are cut with the pen down. Any other segment type,
                        // and every segment when mNoCut is set, is passed over with the pen up.
                        if (!mNoCut && s.GetStartVertex().EgressType == VertexType.Line)
                        {
                            command.Append("PD").Append(etp.X).Append(',').Append(etp.Y).Append(terminator);
                        }
                        else
                        {
                            command.Append("PU").Append(etp.X).Append(',').Append(etp.Y).Append(terminator);
                        }

                    }
                }
            }
        }

        // AdvanceAfterPlot takes precedence over SetOrigin. With a width of 10 inches and a
        // PostFeedAmount of 1, the pen moves to x = 11 × 1016 = 11176.
        if (AdvanceAfterPlot)
        {
            command
                .Append("PU")
                .Append((int)Math.Round(((br.Width + PostFeedAmount) * 254) * 4))
                .Append(",0")
                .Append(GetTerminatorCharacter());
        }
        else if (SetOrigin)
        {
            command.Append("PU")
                .Append((int)Math.Round((br.Width * 254) * 4))
                .Append(",0")
                .Append(GetTerminatorCharacter());
        }

        if (ContinueFromLastCutPosition)
        {
            // !PG follows the feed move, so it comes after the final position has been set.
            command.Append("!PG").Append(GetTerminatorCharacter());
        }

        // SP0 and IN always close the command string, after any feed and !PG.
        command.Append("SP0")
               .Append(GetTerminatorCharacter())
               .Append("IN")
               .Append(GetTerminatorCharacter());

        return command.ToString();
    }

    public override async Task PlotAsync(string printerName, DrawingSettings ds, System.Collections.IEnumerable items, RectangleF br, CancellationToken cancellationToken = default)
    {
        // The plotter call runs on a background task guarded by a wall-clock
        // timeout, so a hung plotter does not block the caller forever.
        mDrawingSettings = ds;

        // The command string is built on the caller's thread, so any error while building it is
        // thrown directly and no background task is started.
        string commandString = GetCommandString(items, br);

        CancellationTokenSource timeoutCts = null;
        Exception sendException = null;
        try
        {
            // Exceptions are stored in sendException instead of faulting the task. They are
            // inspected only after the timeout has been checked, so a timeout always wins.
            var sendTask = Task.Run(() =>
            {
                try
                {
                    var devices = mApi.GetPlotters();
                    string device = ResolveMimakiDevice(printerName, devices);
                    mApi.SendCommandToPlotter(commandString, device);
                }
                catch (Exception ex)
                {
                    sendException = ex;
                }
            }, cancellationToken);

            // Linked to the caller's token, so either a caller cancellation or the timeout ends
            // the wait. The send itself is not cancelled and may go on running after the timeout.
            timeoutCts = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken);
            timeoutCts.CancelAfter(MimakiTimeout);

            try
            {
                // The filter turns only the timeout into a TimeoutException. A caller cancellation
                // passes through as OperationCanceledException, and so does a task that never
                // started because the token was already cancelled.
                await sendTask.WaitAsync(timeoutCts.Token).ConfigureAwait(false);
            }
            catch (OperationCanceledException canceledException) when (!cancellationToken.IsCancellationRequested)
            {
                string message = $"The Mimaki plotter is not responding after {(int)MimakiTimeout.TotalSeconds} seconds. " +
                                 $"Please check that the plotter is powered on and properly connected, then try again.";
                throw new TimeoutException(message, canceledException);
            }
            // This covers the timer firing just as the send finished. The timeout is still
            // reported, with any send error as the inner exception.
            if (timeoutCts.IsCancellationRequested && !cancellationToken.IsCancellationRequested)
            {
                string message = $"The Mimaki plotter is not responding after {(int)MimakiTimeout.TotalSeconds} seconds. " +
                                 $"Please check that the plotter is powered on and properly connected, then try again.";
                throw new TimeoutException(message, sendException);
            }

            // Re-throw the exception from the plotter call with its original
            // stack trace intact.
            if (sendException != null)
            {
                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(sendException).Throw();
            }
        }
        finally
        {
            timeoutCts?.Dispose();
        }
    }

    public static bool IsMimakiPlotter(string printerName, IMimaki_API api = null)
    {
        // Null or blank names return false without scanning for devices.
        if (string.IsNullOrWhiteSpace(printerName))
            return false;

        try
        {
            // Any failure from creating the API or scanning is swallowed, and the check falls back
            // to matching on the name alone.
            api ??= new Mimaki_API();
            var devices = api.GetPlotters();
            if (MatchesDiscoveredDevice(printerName, devices)) return true;
        }
        catch (Exception)
        {
            // Plotter not running or DLL not present - return false
        }
        return FallbackSubstringMatch(printerName);
    }

    /// <summary>
    /// Overload that accepts a pre-fetched device list, avoiding another
    /// device scan when the caller has already called GetPlotters().
    /// </summary>
    public static bool IsMimakiPlotter(string printerName, IList<string> discoveredDevices)
    {
        if (string.IsNullOrWhiteSpace(printerName))
            return false;
        // No device scan happens here. A null or empty list goes straight to the name fallback.
        if (MatchesDiscoveredDevice(printerName, discoveredDevices)) return true;
        return FallbackSubstringMatch(printerName);
    }

    /// <summary>
    /// Matches the printer name against the names the Mimaki driver reports.
    /// Ordinal-ignore-case equality or prefix in either direction counts as a match.
    /// </summary>
    private static bool MatchesDiscoveredDevice(string printerName, IList<string> devices)
    {
        if (devices == null || devices.Count == 0) return false;
        foreach (var d in devices)
        {
            if (string.IsNullOrEmpty(d)) continue;
            // A prefix in either direction counts as a match. For example, device "Plotter1"
            // matches printer "Plotter1 (Copy)", and the reverse also matches.
            if (string.Equals(d, printerName, StringComparison.OrdinalIgnoreCase) ||
                printerName.StartsWith(d, StringComparison.OrdinalIgnoreCase) ||
                d.StartsWith(printerName, StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }
        }
        return false;
    }

    private static bool FallbackSubstringMatch(string printerName)
    {
        // True when "mimaki" appears anywhere in the name, in any case.
        return printerName.IndexOf("mimaki", StringComparison.OrdinalIgnoreCase) >= 0;
    }

    /// <summary>
    /// Matches a Windows printer name to one of the device identifiers
    /// returned by the Mimaki driver. Falls back to the only device when
    /// the list contains exactly one entry.
    /// </summary>
    public static string ResolveMimakiDevice(string printerName, IList<string> discoveredDevices)
    {
        // Throws rather than returning null, so callers never send to a missing device.
        if (discoveredDevices == null || discoveredDevices.Count == 0)
        {
            throw new InvalidOperationException("Mimaki plotter could not be found. Please check the connection.");
        }

        // Exact case-insensitive name match first.
        for (int i = 0; i < discoveredDevices.Count; i++)
        {
            if (string.Equals(discoveredDevices[i], printerName, StringComparison.OrdinalIgnoreCase))
            {
                return discoveredDevices[i];
            }
        }

        // Single-plotter convenience fallback so shops with one Mimaki keep
        // working even if the Windows printer name is user-customized.
        if (discoveredDevices.Count == 1)
        {
            return discoveredDevices[0];
        }

        // Multi-device: use an explicit "Mimaki1" / "Mimaki2" numeric suffix
        // encoded in the printer name as an index into the device list.
        // Otherwise error out rather than silently picking device[0].
        if (!string.IsNullOrEmpty(printerName))
        {
            // Every "Mimaki" is removed, ignoring case. "Mimaki2" leaves "2", which gives index 1.
            // int.TryParse accepts surrounding spaces, so "Mimaki 2" works too. "Mimaki0" and
            // values above Count are rejected.
            var suffix = printerName.Replace("Mimaki", "", StringComparison.OrdinalIgnoreCase);
            if (int.TryParse(suffix, out int ordinal) && ordinal >= 1 && ordinal <= discoveredDevices.Count)
            {
                return discoveredDevices[ordinal - 1];
            }
        }

        var available = string.Join(", ", discoveredDevices);
        throw new InvalidOperationException(
            $"Cannot match printer '{printerName}' to a Mimaki device. Discovered: [{available}]. " +
            $"Rename the printer to match one of the discovered devices, or select one directly.");
    }

}
