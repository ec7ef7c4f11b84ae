namespace PartsDesignControl.Nesting.Domain.Entities
{
    /// <summary>
    /// Parameters of a nesting run.
    /// </summary>
    public class NestingConfiguration
    {
        /// <summary>
        /// Parameters for production nesting.
        /// </summary>
        public static NestingConfiguration Default => new NestingConfiguration { PartSpacing = 0.125, MaxTimeSeconds = 60 };

        /// <summary>
        /// Parameters for a quick look at a layout: the same spacing, a short time limit.
        /// </summary>
        public static NestingConfiguration QuickPreview => new NestingConfiguration { PartSpacing = 0.125, MaxTimeSeconds = 10 };

        /// <summary>
        /// Clearance kept between neighbouring parts, in drawing units (inches).
        /// </summary>
        public double PartSpacing { get; set; }

        /// <summary>
        /// Longest time the engine may spend, in seconds (the optimizer's time limit).
        /// </summary>
        public int MaxTimeSeconds { get; set; }
    }
}
