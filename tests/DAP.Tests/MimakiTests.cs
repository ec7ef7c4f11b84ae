/*
 * Tests the plotter API against a device list and an output file named through two process-wide
 * environment variables. UseStandIn sets both before each test builds a fresh API object. The
 * assertions expect each sent command as one line of the file, giving the device name, a tab and
 * the command text, in call order. Failures are expected as an exception from the plain send and
 * as a code and message from the Try form. The shared collection keeps these tests from running in
 * parallel, because they change variables that the whole process sees.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using NorvaLia;
using Xunit;

namespace DAP.Tests
{
    [Collection("Mimaki")]
    public class MimakiTests
    {
        /// <summary>
        /// Each call points output at a new temp file named by a GUID, so one test never reads
        /// another's lines; the path is returned for reading back.
        /// </summary>
        private static string UseStandIn(string devices)
        {
            var output = Path.Combine(Path.GetTempPath(), "mimaki-" + Guid.NewGuid().ToString("N") + ".txt");
            Environment.SetEnvironmentVariable("MIMAKI_DEVICES", devices);
            Environment.SetEnvironmentVariable("MIMAKI_OUTPUT", output);
            return output;
        }

        [Fact]
        public async Task ListsThePlottersAndSendsCommands()
        {
            // The trailing '|' leaves an empty entry, and the assertion expects two plotters, not
            // three.
            var output = UseStandIn("Mimaki CG-60SR|Mimaki CG-130|");
            IMimaki_API api = new Mimaki_API();
            Assert.Equal(new[] { "Mimaki CG-60SR", "Mimaki CG-130" }, api.GetPlotters());
            Assert.Equal(2, (await api.GetPlottersAsync()).Count);

            api.SendCommandToPlotter("IN;PU0,0;PD100,0;", "Mimaki CG-130");
            await api.SendCommandToPlotterAsync("SP0;IN;", "Mimaki CG-60SR");
            var outcome = await api.TrySendCommandToPlotterAsync("IN;", "Mimaki CG-60SR");

            Assert.True(outcome.Success);
            // Three sends give three lines, in call order.
            Assert.Equal(new[] { "Mimaki CG-130\tIN;PU0,0;PD100,0;", "Mimaki CG-60SR\tSP0;IN;", "Mimaki CG-60SR\tIN;" }, File.ReadAllLines(output));
        }

        [Fact]
        public async Task AFailureCodeBecomesItsMessage()
        {
            UseStandIn("Mimaki CG-60SR");
            IMimaki_API api = new Mimaki_API();
            // A device not in the list is expected to fail with error code 2, shown in hex inside
            // the exception message.
            var error = Assert.Throws<InvalidOperationException>(() => api.SendCommandToPlotter("IN;", "Unknown"));
            Assert.Equal("Failed to send command to plotter 'Unknown': CreateFile failed (Win32 error 0x00000002)", error.Message);

            // The Try form reports the same failure as data: Success false, code 2 and the bare
            // message without the plotter prefix.
            var outcome = await api.TrySendCommandToPlotterAsync("IN;", "Unknown");
            Assert.False(outcome.Success);
            Assert.Equal(2u, outcome.ResultCode);
            Assert.Equal("CreateFile failed (Win32 error 0x00000002)", outcome.ErrorMessage);
        }

        [Fact]
        public void TrySendReportsAMissingDriverWithoutThrowing()
        {
            // Only the API and test assemblies are copied into an empty folder, and a new
            // AppDomain uses it as its base, so nothing else from the test's own folder can be
            // loaded there.
            var folder = Path.Combine(Path.GetTempPath(), "no-driver-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            foreach (var assembly in new[] { typeof(Mimaki_API).Assembly, typeof(MimakiTests).Assembly })
                File.Copy(assembly.Location, Path.Combine(folder, Path.GetFileName(assembly.Location)));
            var domain = AppDomain.CreateDomain("NoDriver", null, new AppDomainSetup { ApplicationBase = folder });
            try
            {
                domain.DoCallBack(SendWithoutDriver);
                // The code crosses the domain boundary through SetData and GetData; uint.MaxValue
                // is the code expected when the driver is absent.
                Assert.Equal(uint.MaxValue, (uint)domain.GetData("ResultCode"));
            }
            finally
            {
                AppDomain.Unload(domain);
            }
        }

        /// <summary>
        /// This runs inside the other domain through DoCallBack, which takes a synchronous
        /// callback, so .Result blocks until the send completes.
        /// </summary>
        private static void SendWithoutDriver()
        {
            var outcome = new Mimaki_API().TrySendCommandToPlotterAsync("IN;", "Mimaki CG-60SR").Result;
            AppDomain.CurrentDomain.SetData("ResultCode", outcome.ResultCode);
        }
    }
}
