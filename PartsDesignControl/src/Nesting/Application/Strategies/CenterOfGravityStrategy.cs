using PartsDesignControl.Nesting.Domain.Entities;
using PartsDesignControl.Nesting.Domain.Enums;
using PartsDesignControl.Nesting.Domain.Interfaces;
using PartsDesignControl.Nesting.Domain.ValueObjects;

namespace PartsDesignControl.Nesting.Application.Strategies
{
    /// <summary>
    /// Center of Gravity nesting strategy - balances execution speed with material efficiency.
    /// Uses geometric center positioning to place parts at optimal locations that maximize sheet utilization.
    /// Recommended for most production nesting operations.
    /// </summary>
    public class CenterOfGravityStrategy : BaseNestingStrategy
    {
        /// <summary>
        /// Gets the strategy type identifier.
        /// </summary>
        public override NestingStrategyType StrategyType => NestingStrategyType.CenterOfGravity;

        /// <summary>
        /// Gets the display name for this strategy.
        /// </summary>
        public override string DisplayName => "Center of Gravity";

        /// <summary>
        /// Gets the description of this strategy.
        /// </summary>
        public override string Description =>
            "Places parts by minimizing the distance to the center of gravity of placed parts. " +
            "Provides good material efficiency with moderate execution time. " +
            "Recommended for most production use.";

        /// <summary>
        /// Gets the speed category for this strategy.
        /// </summary>
        public override NestingSpeedCategory SpeedCategory => NestingSpeedCategory.Medium;

        /// <summary>
        /// Gets the efficiency category for this strategy.
        /// </summary>
        public override NestingEfficiencyCategory EfficiencyCategory => NestingEfficiencyCategory.Good;

        /// <summary>
        /// Initializes a new instance of the <see cref="CenterOfGravityStrategy"/> class.
        /// </summary>
        /// <param name="engine">The nesting engine to use.</param>
        /// <param name="geometryConverter">The geometry converter to use.</param>
        public CenterOfGravityStrategy(INestingEngine engine, IGeometryConverter geometryConverter)
            : base(engine, geometryConverter)
        {
        }

        /// <summary>
        /// Configures the strategy with optimal parameters for center of gravity placement.
        /// </summary>
        /// <param name="configuration">The nesting configuration.</param>
        public override void Configure(NestingConfiguration configuration)
        {
            // Unlike the base, a null configuration does not throw. The default configuration is
            // used instead.
            var cgConfig = configuration ?? NestingConfiguration.Default;

            base.Configure(cgConfig);
        }

        /// <summary>
        /// Registers parts with center of gravity fitting strategy.
        /// </summary>
        /// <param name="job">The nesting job.</param>
        protected override void RegisterParts(NestingJob job)
        {
            // Only top-level parts get CenterOfGravityFit. Parts inside clusters keep the fit type
            // they already have.
            foreach (var part in job.Parts)
            {
                part.FitType = NestingFitType.CenterOfGravityFit;
            }

            // Fit types must be assigned before base registration so the engine receives them with
            // each part.
            base.RegisterParts(job);
        }

        /// <summary>
        /// Post-processes results for center of gravity nesting.
        /// </summary>
        /// <param name="result">The raw result from the engine.</param>
        /// <param name="job">The original nesting job.</param>
        protected override void PostProcessResults(NestingResult result, NestingJob job)
        {
            // Base post-processing stamps StrategyUsed as CenterOfGravity.
            base.PostProcessResults(result, job);
        }
    }
}
