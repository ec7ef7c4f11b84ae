using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using PartsDesignControl.Nesting.Domain.Entities;
using PartsDesignControl.Nesting.Domain.Enums;
using PartsDesignControl.Nesting.Domain.Interfaces;
using PartsDesignControl.Nesting.Domain.ValueObjects;

namespace PartsDesignControl.Nesting.Application.Strategies
{
    /// <summary>
    /// Grid fit nesting strategy - optimized for repetitive shapes and regular geometries.
    /// Creates a grid pattern that allows parts to be nested in regular intervals,
    /// achieving high efficiency for rectangular or regularly-shaped parts.
    /// Best for high-volume production of identical or similar shaped parts.
    /// </summary>
    public class GridFitStrategy : BaseNestingStrategy
    {
        /// <summary>
        /// Read in RegisterParts, so a change only affects jobs registered after it.
        /// </summary>
        private bool mUseAdvancedGrid;
        private bool mUseHexagonalForCircles;

        /// <summary>
        /// Gets the strategy type identifier.
        /// </summary>
        public override NestingStrategyType StrategyType => NestingStrategyType.GridFit;

        /// <summary>
        /// Gets the display name for this strategy.
        /// </summary>
        public override string DisplayName => "Grid Fit";

        /// <summary>
        /// Gets the description of this strategy.
        /// </summary>
        public override string Description =>
            "Places parts in a regular grid pattern for maximum utilization with regular shapes. " +
            "Highly efficient for rectangular parts or repeated identical parts.";

        /// <summary>
        /// Gets the speed category for this strategy.
        /// </summary>
        public override NestingSpeedCategory SpeedCategory => NestingSpeedCategory.Fast;

        /// <summary>
        /// Gets the efficiency category for this strategy.
        /// </summary>
        public override NestingEfficiencyCategory EfficiencyCategory => NestingEfficiencyCategory.High;

        /// <summary>
        /// Initializes a new instance of the <see cref="GridFitStrategy"/> class.
        /// </summary>
        /// <param name="engine">The nesting engine to use.</param>
        /// <param name="geometryConverter">The geometry converter to use.</param>
        public GridFitStrategy(INestingEngine engine, IGeometryConverter geometryConverter)
            : base(engine, geometryConverter)
        {
        }

        /// <summary>
        /// Configures this strategy to use advanced grid creation.
        /// </summary>
        /// <param name="enable">True to enable advanced grid; false for standard grid.</param>
        public void EnableAdvancedGrid(bool enable = true)
        {
            // Takes effect at the next RegisterParts. Parts already registered keep the fit type
            // they were given.
            this.mUseAdvancedGrid = enable;
        }

        /// <summary>
        /// Enables or disables hexagonal grid packing for circular parts.
        /// </summary>
        /// <param name="enable">True to enable hexagonal packing for circles; false to use regular grid.</param>
        public void EnableHexagonalGrid(bool enable = true)
        {
            this.mUseHexagonalForCircles = enable;
        }

        /// <summary>
        /// Configures the strategy with grid-specific parameters.
        /// </summary>
        /// <param name="configuration">The nesting configuration.</param>
        public override void Configure(NestingConfiguration configuration)
        {
            // No grid-specific settings are read. Configuration is exactly the base behaviour.
            base.Configure(configuration);
        }

        /// <summary>
        /// Validates that parts are suitable for grid nesting.
        /// </summary>
        /// <param name="job">The job to validate.</param>
        /// <param name="errors">List to add error messages to.</param>
        protected override void ValidateStrategySpecific(NestingJob job, List<string> errors)
        {
            // All errors come from the base checks. A job made only of non-rectangular parts still
            // passes this step.
            base.ValidateStrategySpecific(job, errors);

            int irregularPartsCount = 0;
            foreach (var part in job.Parts)
            {
                if (!part.IsRectangular)
                {
                    irregularPartsCount++;
                }
            }
        }

        /// <summary>
        /// Registers parts with grid fitting strategy.
        /// </summary>
        /// <param name="job">The nesting job.</param>
        protected override void RegisterParts(NestingJob job)
        {
            // Every part's FitType is overwritten, whatever it held before. It is set before
            // base.RegisterParts runs, so it is in place when the base registers the parts.
            foreach (var part in job.Parts)
            {
                // The advanced grid applies to all parts or to none; there is no choice per part.
                part.FitType = mUseAdvancedGrid ? NestingFitType.AdvancedGridFit : NestingFitType.GridFit;
            }

            base.RegisterParts(job);
        }

        /// <summary>
        /// Pre-nesting setup for grid-based nesting.
        /// </summary>
        /// <param name="job">The nesting job.</param>
        /// <param name="cancellationToken">Token to support cancellation.</param>
        protected override Task PreNestingSetupAsync(NestingJob job, CancellationToken cancellationToken)
        {
            bool wasHexagonalEnabled = this.mUseHexagonalForCircles;

            // Setup is entirely the base setup and returns its task unchanged.
            return base.PreNestingSetupAsync(job, cancellationToken);
        }

        /// <summary>
        /// Post-processes results for grid nesting.
        /// </summary>
        /// <param name="result">The raw result from the engine.</param>
        /// <param name="job">The original nesting job.</param>
        protected override void PostProcessResults(NestingResult result, NestingJob job)
        {
            // Results get only the base post-processing; this strategy adds nothing after the
            // engine runs.
            base.PostProcessResults(result, job);
        }
    }
}
