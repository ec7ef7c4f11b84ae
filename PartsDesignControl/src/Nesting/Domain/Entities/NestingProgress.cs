using PartsDesignControl.Nesting.Domain.Enums;

namespace PartsDesignControl.Nesting.Domain.Entities
{
    /// <summary>
    /// How far a nesting run has come.
    /// </summary>
    public class NestingProgress
    {
        public NestingStage Stage { get; set; }

        /// <summary>
        /// While parts are placed, the engine reports from 25 to 95.
        /// </summary>
        public int PercentComplete { get; set; }

        public string Message { get; set; }
    }
}
