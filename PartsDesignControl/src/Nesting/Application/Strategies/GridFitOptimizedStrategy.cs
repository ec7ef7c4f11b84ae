using System.Threading;
using System.Threading.Tasks;
using PartsDesignControl.Nesting.Domain.Entities;
using PartsDesignControl.Nesting.Domain.Enums;
using PartsDesignControl.Nesting.Domain.Interfaces;
using PartsDesignControl.Nesting.Domain.ValueObjects;

namespace PartsDesignControl.Nesting.Application.Strategies
{
    /// <summary>
    /// Grid fit optimized nesting strategy - enhanced grid fitting with optimization.
    /// Uses advanced grid placement and keeps a configurable maximum number of trials.
    /// </summary>
    public class GridFitOptimizedStrategy : GridFitStrategy
    {
        /// <summary>
        /// Gets the strategy type identifier.
        /// </summary>
        public override NestingStrategyType StrategyType => NestingStrategyType.GridFitOptimized;

        /// <summary>
        /// Gets the display name for this strategy.
        /// </summary>
        public override string DisplayName => "Grid Fit (Optimized)";

        /// <summary>
        /// Gets the description of this strategy.
        /// </summary>
        public override string Description =>
            "Combines grid fitting with optimization trials for best efficiency. " +
            "Runs multiple trial patterns and selects the best result.";

        /// <summary>
        /// Gets the speed category for this strategy.
        /// </summary>
        public override NestingSpeedCategory SpeedCategory => NestingSpeedCategory.Slow;

        /// <summary>
        /// Gets the efficiency category for this strategy.
        /// </summary>
        public override NestingEfficiencyCategory EfficiencyCategory => NestingEfficiencyCategory.Optimal;

        /// <summary>
        /// This is the default trial limit, and SetMaxTrials falls back to the same value.
        /// </summary>
        private int mMaxTrials = 21;

        /// <summary>
        /// Initializes a new instance of the <see cref="GridFitOptimizedStrategy"/> class.
        /// </summary>
        /// <param name="engine">The nesting engine to use.</param>
        /// <param name="geometryConverter">The geometry converter to use.</param>
        public GridFitOptimizedStrategy(INestingEngine engine, IGeometryConverter geometryConverter)
            : base(engine, geometryConverter)
        {
            // Every instance starts with advanced grid placement enabled, set in the constructor
            // before any Configure call.
            EnableAdvancedGrid(true);
        }

        /// <summary>
        /// Sets the maximum number of trials to run with different grid patterns.
        /// </summary>
        /// <param name="trials">Maximum number of trial grid configurations.</param>
        public void SetMaxTrials(int trials)
        {
            // Zero or negative counts reset to 21 rather than being rejected. For example,
            // SetMaxTrials(0) gives 21 and SetMaxTrials(5) gives 5.
            this.mMaxTrials = trials > 0 ? trials : 21;
        }

        /// <summary>
        /// Pre-nesting setup for optimized grid nesting.
        /// </summary>
        /// <param name="job">The nesting job.</param>
        /// <param name="cancellationToken">Token to support cancellation.</param>
        protected override Task PreNestingSetupAsync(NestingJob job, CancellationToken cancellationToken)
        {
            // Grid setup is left entirely to GridFitStrategy.
            return base.PreNestingSetupAsync(job, cancellationToken);
        }

        /// <summary>
        /// Post-processes results for optimized grid nesting.
        /// </summary>
        /// <param name="result">The raw result from the engine.</param>
        /// <param name="job">The original nesting job.</param>
        protected override void PostProcessResults(NestingResult result, NestingJob job)
        {
            // Post-processing is left to the base classes, which stamp StrategyUsed as
            // GridFitOptimized.
            base.PostProcessResults(result, job);
        }
    }
}
