using System.Collections.Generic;

namespace PartsDesignControl.Nesting.Domain.Entities
{
    /// <summary>
    /// Whether a strategy can run a job, and why not.
    /// </summary>
    public class StrategyValidationResult
    {
        public bool IsValid { get; set; }

        /// <summary>
        /// Starts empty, so callers can add errors without creating the list.
        /// </summary>
        public List<string> Errors { get; set; } = new List<string>();
    }
}
