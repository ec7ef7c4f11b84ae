/*
 * Each test builds ZALRERIOTelemetry over a TelemetryClient whose configuration sends to a
 * RecordingChannel, so every tracked item lands in channel.Items in call order. The tests check
 * the properties added to exceptions, the shared ambient properties and the client that dependency
 * injection registers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.ApplicationInsights;
using Microsoft.ApplicationInsights.DataContracts;
using Microsoft.ApplicationInsights.Extensibility;
using Microsoft.Extensions.DependencyInjection;
using Xunit;
using ZALRERIO.Telemetry;
using ZALRERIO.Telemetry.Extensions;

namespace DAP.Tests
{
    public class TelemetryTests
    {
        /// <summary>
        /// A fresh channel and configuration per test keep items from one test out of another's
        /// list.
        /// </summary>
        private static (ZALRERIOTelemetry, RecordingChannel) Create()
        {
            var channel = new RecordingChannel();
            var telemetry = new ZALRERIOTelemetry(new TelemetryClient(new TelemetryConfiguration { TelemetryChannel = channel }));
            return (telemetry, channel);
        }

        [Fact]
        public void TrackExceptionAddsTheCallersName()
        {
            var (telemetry, channel) = Create();
            telemetry.TrackException(new InvalidOperationException("x"), new Dictionary<string, string> { ["Part"] = "1" });
            var sent = Assert.IsType<ExceptionTelemetry>(Assert.Single(channel.Items));
            // The Function property holds the calling method's name, here this test's own,
            // alongside the caller's properties.
            Assert.Equal(nameof(TrackExceptionAddsTheCallersName), sent.Properties["Function"]);
            Assert.Equal("1", sent.Properties["Part"]);
        }

        [Fact]
        public void DiagnosticTrackExceptionSendsSeverityProblemIdAndAmbientProperties()
        {
            var (telemetry, channel) = Create();
            ZALRERIOTelemetry.SetAmbientProperty("Screen", "Nesting");
            telemetry.TrackException(new ArgumentException("bad"), "Plot", SeverityLevel.Error, "ref-7", new Dictionary<string, string> { ["Sheet"] = "A" });
            // Ambient properties are static, so Screen is cleared right away. Null removes it,
            // which is why the second item lacks it.
            ZALRERIOTelemetry.SetAmbientProperty("Screen", null);
            telemetry.TrackException(new ArgumentException("bad"), "Plot", SeverityLevel.Warning, "ref-8");

            var first = (ExceptionTelemetry)channel.Items[0];
            Assert.Equal(SeverityLevel.Error, first.SeverityLevel);
            // The problem id joins the passed name and the exception's type name.
            Assert.Equal("Plot_ArgumentException", first.ProblemId);
            Assert.Equal("ref-7", first.Properties["ReferenceId"]);
            Assert.Equal("A", first.Properties["Sheet"]);
            Assert.Equal("Nesting", first.Properties["Screen"]);
            Assert.Contains("ThreadId", first.Properties.Keys);
            Assert.DoesNotContain("Screen", ((ExceptionTelemetry)channel.Items[1]).Properties.Keys);
        }

        [Fact]
        public void AddTelemetryRegistersAClientWithTheKey()
        {
            var provider = new ServiceCollection().AddTelemetry("key-1").BuildServiceProvider();
            var telemetry = provider.GetRequiredService<ZALRERIOTelemetry>();
            Assert.Equal("key-1", telemetry.TelemetryClient.TelemetryConfiguration.InstrumentationKey);
            Assert.Equal("Desktop", telemetry.TelemetryClient.Context.Device.Type);
            // The session counts as first only after SetFirstSession is called.
            telemetry.SetFirstSession();
            Assert.True(telemetry.TelemetryClient.Context.Session.IsFirst);
        }
    }
}
