using PartsDesignControl.Nesting.Domain.Entities;
using PartsDesignControl.Nesting.Domain.Enums;
using PartsDesignControl.Nesting.Domain.Interfaces;
using PartsDesignControl.Nesting.Domain.ValueObjects;

namespace PartsDesignControl.Nesting.Application.Strategies
{
    /// <summary>
    /// CG2 nesting strategy - similar to Center of Gravity but with improved material utilization.
    /// CG2 optimizes the center of gravity calculation to achieve better results,
    /// especially for complex part geometries and irregular shapes.
    /// </summary>
    public class CG2Strategy : BaseNestingStrategy
    {
        /// <summary>
        /// Gets the strategy type identifier.
        /// </summary>
        public override NestingStrategyType StrategyType => NestingStrategyType.CG2;

        /// <summary>
        /// Gets the display name for this strategy.
        /// </summary>
        public override string DisplayName => "Enhanced CG (CG2)";

        /// <summary>
        /// Gets the description of this strategy.
        /// </summary>
        public override string Description =>
            "Enhanced Center of Gravity algorithm with improved placement heuristics. " +
            "Provides better efficiency than standard CG with slightly longer execution time.";

        /// <summary>
        /// Gets the speed category for this strategy.
        /// </summary>
        public override NestingSpeedCategory SpeedCategory => NestingSpeedCategory.Medium;

        /// <summary>
        /// Gets the efficiency category for this strategy.
        /// </summary>
        public override NestingEfficiencyCategory EfficiencyCategory => NestingEfficiencyCategory.High;

        /// <summary>
        /// Initializes a new instance of the <see cref="CG2Strategy"/> class.
        /// </summary>
        /// <param name="engine">The nesting engine to use.</param>
        /// <param name="geometryConverter">The geometry converter to use.</param>
        public CG2Strategy(INestingEngine engine, IGeometryConverter geometryConverter)
            : base(engine, geometryConverter)
        {
        }

        /// <summary>
        /// Registers parts with CG2 fitting strategy.
        /// </summary>
        /// <param name="job">The nesting job.</param>
        protected override void RegisterParts(NestingJob job)
        {
            // Only top-level parts get CG2Fit. Parts inside clusters keep the fit type they
            // already have.
            foreach (var part in job.Parts)
            {
                part.FitType = NestingFitType.CG2Fit;
            }

            // The fit type is set before base registration, so each part carries it when it is
            // passed to the engine.
            base.RegisterParts(job);
        }

        /// <summary>
        /// Post-processes results for CG2 nesting.
        /// </summary>
        /// <param name="result">The raw result from the engine.</param>
        /// <param name="job">The original nesting job.</param>
        protected override void PostProcessResults(NestingResult result, NestingJob job)
        {
            // Adds nothing beyond the base, which stamps StrategyUsed as CG2 and walks the
            // utilization metrics.
            base.PostProcessResults(result, job);
        }
    }
}
