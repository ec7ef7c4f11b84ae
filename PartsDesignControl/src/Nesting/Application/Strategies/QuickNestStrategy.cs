using PartsDesignControl.Nesting.Domain.Entities;
using PartsDesignControl.Nesting.Domain.Enums;
using PartsDesignControl.Nesting.Domain.Interfaces;
using PartsDesignControl.Nesting.Domain.ValueObjects;

namespace PartsDesignControl.Nesting.Application.Strategies
{
    /// <summary>
    /// Quickest fit nesting strategy - prioritizes execution speed over material efficiency.
    /// Uses first-fit algorithm that places parts quickly without extensive optimization.
    /// Suitable for preview operations or scenarios where nesting time is critical.
    /// </summary>
    public class QuickNestStrategy : BaseNestingStrategy
    {
        /// <summary>
        /// Gets the strategy type identifier.
        /// </summary>
        public override NestingStrategyType StrategyType => NestingStrategyType.QuickNest;

        /// <summary>
        /// Gets the display name for this strategy.
        /// </summary>
        public override string DisplayName => "Quick Nest";

        /// <summary>
        /// Gets the description of this strategy.
        /// </summary>
        public override string Description =>
            "Fastest nesting algorithm using first-fit placement. " +
            "Best for quick previews and simple layouts where speed is more important than material efficiency.";

        /// <summary>
        /// Gets the speed category for this strategy.
        /// </summary>
        public override NestingSpeedCategory SpeedCategory => NestingSpeedCategory.Fast;

        /// <summary>
        /// Gets the efficiency category for this strategy.
        /// </summary>
        public override NestingEfficiencyCategory EfficiencyCategory => NestingEfficiencyCategory.Basic;

        /// <summary>
        /// Initializes a new instance of the <see cref="QuickNestStrategy"/> class.
        /// </summary>
        /// <param name="engine">The nesting engine to use.</param>
        /// <param name="geometryConverter">The geometry converter to use.</param>
        public QuickNestStrategy(INestingEngine engine, IGeometryConverter geometryConverter)
            : base(engine, geometryConverter)
        {
        }

        /// <summary>
        /// Configures the strategy with nesting parameters optimized for speed.
        /// </summary>
        /// <param name="configuration">The nesting configuration.</param>
        public override void Configure(NestingConfiguration configuration)
        {
            // A null configuration falls back to the QuickPreview preset instead of throwing.
            var quickConfig = configuration ?? NestingConfiguration.QuickPreview;

            base.Configure(quickConfig);
        }

        /// <summary>
        /// Registers parts with quickest fit strategy.
        /// </summary>
        /// <param name="job">The nesting job.</param>
        protected override void RegisterParts(NestingJob job)
        {
            // Top-level parts use QuickestFit. Parts inside clusters keep the fit type they
            // already have.
            foreach (var part in job.Parts)
            {
                part.FitType = NestingFitType.QuickestFit;
            }

            // The fit type is set before base registration so the engine receives it with each
            // part.
            base.RegisterParts(job);
        }

        /// <summary>
        /// Post-processes results for quick nesting.
        /// </summary>
        /// <param name="result">The raw result from the engine.</param>
        /// <param name="job">The original nesting job.</param>
        protected override void PostProcessResults(NestingResult result, NestingJob job)
        {
            // Base post-processing stamps StrategyUsed as QuickNest and walks the utilization
            // metrics.
            base.PostProcessResults(result, job);
        }
    }
}
