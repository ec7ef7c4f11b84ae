namespace NorvaLia
{
    /// <summary>
    /// Outcome of <see cref="IMimaki_API.TrySendCommandToPlotterAsync"/>: the native result code
    /// (<see cref="uint.MaxValue"/> when the driver could not be loaded), the last error and a message on failure.
    /// </summary>
    public class SendCommandOutcome
    {
        /// <summary>
        /// All values are fixed once built. Success is passed in, not derived from resultCode, so
        /// callers must set both to agree.
        /// </summary>
        public SendCommandOutcome(bool success, uint resultCode, int lastError, string errorMessage)
        {
            Success = success;
            ResultCode = resultCode;
            LastError = lastError;
            ErrorMessage = errorMessage;
        }

        public bool Success { get; }
        public uint ResultCode { get; }
        public int LastError { get; }
        public string ErrorMessage { get; }
    }
}
