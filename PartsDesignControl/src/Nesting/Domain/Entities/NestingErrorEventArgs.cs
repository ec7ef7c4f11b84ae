using System;

namespace PartsDesignControl.Nesting.Domain.Entities
{
    /// <summary>
    /// The engine reported a problem: a warning it recovered from, or a fatal error that ends the run.
    /// </summary>
    public class NestingErrorEventArgs : EventArgs
    {
        /// <summary>
        /// The engine's error number.
        /// </summary>
        public int Code { get; set; }

        public string Message { get; set; }

        /// <summary>
        /// True for fatal and internal errors; only their message is kept for the exception of a
        /// failing step.
        /// </summary>
        public bool IsFatal { get; set; }
    }
}
