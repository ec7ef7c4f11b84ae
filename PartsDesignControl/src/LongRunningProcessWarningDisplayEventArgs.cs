using System;

namespace PartsDesignControl
{
    /// <summary>Asks the host to show (or hide) a warning that a long job is running.</summary>
    public class LongRunningProcessWarningDisplayEventArgs : EventArgs
    {
        /// <summary>
        /// Both values are fixed at construction.
        /// </summary>
        public LongRunningProcessWarningDisplayEventArgs(bool display, string message)
        {
            Display = display;
            Message = message;
        }

        public bool Display { get; }

        public string Message { get; }
    }
}
