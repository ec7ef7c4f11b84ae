/*
 * Wraps a native plotter library behind IMimaki_API: one native call fills a fixed-size buffer
 * with '|'-separated device names, and another sends a command string to a named device and
 * returns a result code plus a last-error value. The synchronous methods turn library load
 * failures (missing DLL or wrong architecture) and non-zero result codes into
 * InvalidOperationException, with readable text built by DescribeSendResult. The async methods run
 * that logic on a thread-pool task. The Try variant instead packs success, code, last error and
 * message into a SendCommandOutcome, using uint.MaxValue as the code when the library cannot load.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace NorvaLia
{
    public class Mimaki_API : IMimaki_API
    {
        /// <summary>
        /// Result codes returned by SendCommandToPrinter; only 0 means success, DescribeSendResult
        /// maps 1 through 9 to text, and any other value falls to its default branch.
        /// </summary>
        private const uint SEND_CMD_RESULT_SUCCESS = 0;
        private const uint SEND_CMD_RESULT_DEVICE_ALREADY_OPEN = 1;
        private const uint SEND_CMD_RESULT_CREATEFILE_FAILED = 2;
        private const uint SEND_CMD_RESULT_NOT_ENOUGH_MEMORY = 3;
        private const uint SEND_CMD_RESULT_CREATE_UNEXPECTED = 4;
        private const uint SEND_CMD_RESULT_CONVERSION_FAILED = 5;
        private const uint SEND_CMD_RESULT_ALLOCATION_FAILED = 6;
        private const uint SEND_CMD_RESULT_WAIT_DEADLINE_EXCEEDED = 7;
        private const uint SEND_CMD_RESULT_TIMEOUT_RETRIES_EXHAUSTED = 8;
        private const uint SEND_CMD_RESULT_WRITE_FAILED = 9;

        /// <summary>
        /// Character capacity of the device-list buffer; the same number is passed to the native
        /// search as its size limit, so the two must stay equal.
        /// </summary>
        private const int DEVICES_BUFFER_CAPACITY = 4096;

        /// <summary>
        /// Fills deviceNames with device names that GetPlotters splits on '|'; the count argument
        /// tells the native side how many characters it may write.
        /// </summary>
        [DllImport("MimakiPlotterLibrary.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern void SearchForDevices(StringBuilder deviceNames, nuint deviceNamesCount);

        /// <summary>
        /// Returns a code matching the SEND_CMD_RESULT constants and writes a last-error value that
        /// DescribeSendResult shows in hex for some codes.
        /// </summary>
        [DllImport("MimakiPlotterLibrary.dll", CharSet = CharSet.Unicode)]
        public static extern uint SendCommandToPrinter(string command, string strDeviceName, out uint lastError);

        public List<string> GetPlotters()
        {
            var buffer = new StringBuilder(DEVICES_BUFFER_CAPACITY);
            try
            {
                // Library load problems surface here, on the call into the DLL, as
                // DllNotFoundException or BadImageFormatException.
                SearchForDevices(buffer, (nuint)DEVICES_BUFFER_CAPACITY);
            }
            catch (DllNotFoundException ex)
            {
                throw new InvalidOperationException(
                    "The Mimaki driver library (MimakiPlotterLibrary.dll) is missing. " +
                    "Please reinstall DAP or contact Technical Support.", ex);
            }
            catch (BadImageFormatException ex)
            {
                throw new InvalidOperationException(
                    "The Mimaki driver library has the wrong architecture (32-bit vs 64-bit). " +
                    "Please reinstall DAP with the matching build.", ex);
            }
            catch (Exception ex)
            {
                // Any other exception from the native search is wrapped too, so this step only
                // throws InvalidOperationException.
                throw new InvalidOperationException(
                    $"Failed to enumerate Mimaki devices: {ex.Message}. " +
                    "Please check that the plotter is connected and powered on.", ex);
            }

            if (buffer.Length > 0)
            {
                // Example: a buffer of "A|B|" splits into "A", "B" and "", and RemoveAll drops the
                // empty entry, leaving two names.
                var result = buffer.ToString().Split('|').ToList();
                result.RemoveAll(x => x == "");
                return result;
            }

            // An empty buffer means no devices were found; an empty list is returned rather than
            // null.
            return new List<string>();
        }

        /// <summary>
        /// Runs the blocking native call on a background thread.
        /// Cancellation is observed before the native call starts; once it has started it runs to
        /// completion.
        /// </summary>
        public Task<List<string>> GetPlottersAsync(CancellationToken cancellationToken = default)
        {
            // Exceptions thrown by GetPlotters fault the returned task instead of being thrown
            // from this method.
            return Task.Run(() => GetPlotters(), cancellationToken);
        }

        public void SendCommandToPlotter(string command, string deviceName)
        {
            uint result;
            uint lastError;
            try
            {
                // Unlike GetPlotters, only the two load exceptions are translated here; any other
                // exception from the native call propagates unchanged.
                result = SendCommandToPrinter(command, deviceName, out lastError);
            }
            catch (DllNotFoundException ex)
            {
                throw new InvalidOperationException(
                    "Cannot load Mimaki drivers.", ex);
            }
            catch (BadImageFormatException ex)
            {
                throw new InvalidOperationException(
                    "The Mimaki driver library has the wrong architecture (32-bit vs 64-bit). " +
                    "Please reinstall DAP with the matching build.", ex);
            }

            if (result == SEND_CMD_RESULT_SUCCESS)
            {
                return;
            }

            // Example: result 2 with lastError 5 gives "CreateFile failed (Win32 error
            // 0x00000005)".
            var reason = DescribeSendResult(result, lastError);
            throw new InvalidOperationException($"Failed to send command to plotter '{deviceName}': {reason}");
        }

        /// <summary>
        /// The X8 format prints lastError as eight uppercase hex digits; codes 1, 3, 5 and 6 leave
        /// lastError out of the message.
        /// </summary>
        private static string DescribeSendResult(uint result, uint lastError)
        {
            switch (result)
            {
                case SEND_CMD_RESULT_DEVICE_ALREADY_OPEN:
                    return "device is already open by another process";
                case SEND_CMD_RESULT_CREATEFILE_FAILED:
                    return $"CreateFile failed (Win32 error 0x{lastError:X8})";
                case SEND_CMD_RESULT_NOT_ENOUGH_MEMORY:
                    return "not enough memory to open device";
                case SEND_CMD_RESULT_CREATE_UNEXPECTED:
                    return $"unexpected error opening device (code 0x{lastError:X8})";
                case SEND_CMD_RESULT_CONVERSION_FAILED:
                    return "failed to convert command to MBCS";
                case SEND_CMD_RESULT_ALLOCATION_FAILED:
                    return "failed to allocate conversion buffer";
                case SEND_CMD_RESULT_WAIT_DEADLINE_EXCEEDED:
                    return $"write wait deadline exceeded (last error 0x{lastError:X8})";
                case SEND_CMD_RESULT_TIMEOUT_RETRIES_EXHAUSTED:
                    return $"plotter timeout retries exhausted (last error 0x{lastError:X8})";
                case SEND_CMD_RESULT_WRITE_FAILED:
                    return $"write failed (error 0x{lastError:X8})";
                default:
                    // Both callers reach this method only with non-zero codes, so this branch
                    // handles codes 10 and above.
                    return $"unknown native error code {result} (last error 0x{lastError:X8})";
            }
        }

        /// <summary>
        /// Async wrapper that throws on failure, matching <see cref="SendCommandToPlotter"/> semantics.
        /// </summary>
        public Task SendCommandToPlotterAsync(string command, string deviceName, CancellationToken cancellationToken = default)
        {
            // A non-zero native code arrives as a faulted task carrying the
            // InvalidOperationException from SendCommandToPlotter.
            return Task.Run(() => SendCommandToPlotter(command, deviceName), cancellationToken);
        }

        /// <summary>
        /// Non-throwing variant for callers that need to inspect <see cref="uint.MaxValue"/> on the
        /// result rather than catch exceptions.
        /// </summary>
        public Task<SendCommandOutcome> TrySendCommandToPlotterAsync(
            string command,
            string deviceName,
            CancellationToken cancellationToken = default)
        {
            return Task.Run(() =>
            {
                uint result;
                uint lastError;
                try
                {
                    result = SendCommandToPrinter(command, deviceName, out lastError);
                }
                catch (DllNotFoundException ex)
                {
                    // lastError is reported as 0 because the native call never ran; uint.MaxValue
                    // is distinct from the defined codes 0 through 9.
                    return new SendCommandOutcome(false, uint.MaxValue, 0,
                        $"Cannot load Mimaki drivers (MimakiPlotterLibrary.dll missing): {ex.Message}");
                }
                catch (BadImageFormatException ex)
                {
                    return new SendCommandOutcome(false, uint.MaxValue, 0,
                        $"Mimaki driver architecture mismatch: {ex.Message}");
                }

                if (result == SEND_CMD_RESULT_SUCCESS)
                {
                    // The unchecked cast reinterprets the bits, so a lastError of 0x80000000
                    // becomes -2147483648 instead of overflowing.
                    return new SendCommandOutcome(true, result, unchecked((int)lastError), null);
                }

                // Native failure codes are returned rather than thrown; exceptions other than the
                // two load failures still fault the task.
                return new SendCommandOutcome(false, result, unchecked((int)lastError), DescribeSendResult(result, lastError));
            }, cancellationToken);
        }
    }
}
