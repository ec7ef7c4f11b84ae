using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace NorvaLia
{
    public interface IMimaki_API
    {
        List<string> GetPlotters();
        Task<List<string>> GetPlottersAsync(CancellationToken cancellationToken = default);

        /// <summary>
        /// Throws InvalidOperationException on failure. Callers that want the native result code
        /// instead should use TrySendCommandToPlotterAsync, which returns it in the outcome.
        /// </summary>
        void SendCommandToPlotter(string command, string deviceName);
        Task SendCommandToPlotterAsync(string command, string deviceName, CancellationToken cancellationToken = default);

        /// <summary>
        /// Non-throwing send. Returns <see cref="uint.MaxValue"/> as the result code on
        /// DLL-level failures (missing library or architecture mismatch).
        /// </summary>
        Task<SendCommandOutcome> TrySendCommandToPlotterAsync(
            string command,
            string deviceName,
            CancellationToken cancellationToken = default);
    }
}
