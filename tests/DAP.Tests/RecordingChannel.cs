using System.Collections.Generic;
using Microsoft.ApplicationInsights.Channel;

namespace DAP.Tests
{
    /// <summary>A telemetry channel that keeps what was tracked, so tests can see it without a network.</summary>
    public class RecordingChannel : ITelemetryChannel
    {
        public List<ITelemetry> Items { get; } = new List<ITelemetry>();
        public bool? DeveloperMode { get; set; }
        public string EndpointAddress { get; set; }
        /// <summary>
        /// Send only records. Nothing is buffered, so Flush and Dispose have no work to do.
        /// </summary>
        public void Send(ITelemetry item) => Items.Add(item);
        public void Flush() { }
        public void Dispose() { }
    }
}
