using System.Threading;
using System.Threading.Tasks;
using PartsDesignControl.Nesting.Domain.Entities;
using PartsDesignControl.Nesting.Domain.Enums;
using PartsDesignControl.Nesting.Domain.Interfaces;
using PartsDesignControl.Nesting.Domain.ValueObjects;
using PartsDesignControl.Nesting.Infrastructure.NestLib;
using PartsDesignControl.Operation.Positioning.Nesting.Nestlib;

namespace PartsDesignControl.Nesting.Application.Strategies
{
    /// <summary>
    /// Nesting strategy that prioritizes total parts nested over material conservation.
    /// Uses the quickest fit placement with additional engine settings:
    /// - Fit max on last is enabled
    /// - Clusters are placed first when the job contains clusters
    /// - Nested length is used as the trial selection criterion instead of utilization
    /// 
    /// This strategy is designed for high-volume production where material savings
    /// are secondary to maximizing throughput.
    /// </summary>
    public class CountMaximizerStrategy : BaseNestingStrategy
    {
        /// <summary>
        /// Gets the strategy type identifier.
        /// </summary>
        public override NestingStrategyType StrategyType => NestingStrategyType.CountMaximizer;

        /// <summary>
        /// Gets the display name for this strategy.
        /// </summary>
        public override string DisplayName => "Count Maximizer";

        /// <summary>
        /// Gets the description of this strategy.
        /// </summary>
        public override string Description =>
            "Maximizes the number of parts nested, even if it requires more material. " +
            "Uses first-fit placement, part-in-part nesting, hole filling priority, " +
            "and nested length optimization. Best for high-volume production where " +
            "maximizing part count is more important than material efficiency.";

        /// <summary>
        /// Gets the speed category for this strategy.
        /// </summary>
        public override NestingSpeedCategory SpeedCategory => NestingSpeedCategory.Medium;

        /// <summary>
        /// Gets the efficiency category for this strategy.
        /// </summary>
        public override NestingEfficiencyCategory EfficiencyCategory => NestingEfficiencyCategory.Good;

        /// <summary>
        /// Count maximizer requires the LossLess module.
        /// </summary>
        public override bool RequiresOptimizerModule => true;

        /// <summary>
        /// Initializes a new instance of the <see cref="CountMaximizerStrategy"/> class.
        /// </summary>
        /// <param name="engine">The nesting engine to use.</param>
        /// <param name="geometryConverter">The geometry converter to use.</param>
        public CountMaximizerStrategy(INestingEngine engine, IGeometryConverter geometryConverter)
            : base(engine, geometryConverter)
        {
        }

        /// <summary>
        /// Configures the strategy with count maximizer parameters.
        /// </summary>
        /// <param name="configuration">The nesting configuration.</param>
        public override void Configure(NestingConfiguration configuration)
        {
            // There is no fallback here: a null configuration throws from the base, unlike the
            // quick and center of gravity strategies.
            base.Configure(configuration);
        }

        /// <summary>
        /// Configures the nesting engine with count maximizer specific parameters.
        /// Uses SetParameters action if available to enable fit max on last and cluster first.
        /// </summary>
        /// <param name="config">The nesting configuration.</param>
        /// <param name="job">The nesting job for context.</param>
        protected override void ConfigureEngineParameters(NestingConfiguration config, NestingJob job)
        {
            // The extra settings apply only through NestLibEngine. Any other engine gets the plain
            // parameters, without fit max on last or cluster first.
            if (mEngine is NestLibEngine nestLibEngine)
            {
                // The two extra settings are handed over as a callback together with the
                // configuration.
                nestLibEngine.SetParameters(config, () =>
                {
                    NestCore.NSetFitMaxOnLast(Bool.TRUE);

                    // Cluster first is enabled only when the job has clusters. job.Clusters must
                    // not be null here.
                    if (job.Clusters.Count > 0)
                    {
                        NestCore.NSetFitClusterFirst(Bool.TRUE);
                    }
                });
            }
            else
            {
                base.ConfigureEngineParameters(config, job);
            }
        }

        /// <summary>
        /// Registers parts with quickest fit strategy optimized for count maximization.
        /// </summary>
        /// <param name="job">The nesting job.</param>
        protected override void RegisterParts(NestingJob job)
        {
            // Top-level parts use QuickestFit. Parts inside clusters keep their fit type.
            foreach (var part in job.Parts)
            {
                part.FitType = NestingFitType.QuickestFit;
            }

            base.RegisterParts(job);
        }

        /// <summary>
        /// Pre-nesting setup for count maximizer.
        /// Enables the optimizer module with nested length as the selection criterion instead of utilization.
        /// </summary>
        /// <param name="job">The nesting job.</param>
        /// <param name="cancellationToken">Token to support cancellation.</param>
        protected override Task PreNestingSetupAsync(NestingJob job, CancellationToken cancellationToken)
        {
            if (mEngine is NestLibEngine nestLibEngine)
            {
                // Jobs with clusters skip the optimizer entirely and fall through to the base
                // setup.
                if (job.Clusters != null && job.Clusters.Count > 0)
                {
                    return base.PreNestingSetupAsync(job, cancellationToken);
                }

                // More trials are allowed only above 120 seconds: 120 gives 15 trials and 121
                // gives 20. The trial check interval is fixed at 2 seconds.
                int trialCount = this.mConfiguration.MaxTimeSeconds > 120 ? 20 : 15;
                int maxTimeSeconds = this.mConfiguration.MaxTimeSeconds;
                double timeBetweenTrialCheckSeconds = 2.0;

                nestLibEngine.EnableOptimizer(trialCount, maxTimeSeconds, timeBetweenTrialCheckSeconds);

                // The selection criterion and the trial sets are applied only after
                // EnableOptimizer, in this order.
                Nestlib.OptimApi.NOptSetNestedLenAsTrialSelectionCriteria(Bool.TRUE, Bool.FALSE, 0.0);

                Nestlib.OptimApi.NOptSelectTrialSet(15);
                Nestlib.OptimApi.NOptSelectTrialSet(9);
                Nestlib.OptimApi.NOptSelectTrialSet(17);
                Nestlib.OptimApi.NOptSelectTrialSet(3);
            }

            return base.PreNestingSetupAsync(job, cancellationToken);
        }

        /// <summary>
        /// Post-processes results and closes the optimizer.
        /// </summary>
        /// <param name="result">The raw result from the engine.</param>
        /// <param name="job">The original nesting job.</param>
        protected override void PostProcessResults(NestingResult result, NestingJob job)
        {
            // Base post-processing runs first, so StrategyUsed is set before the optimizer is
            // closed.
            base.PostProcessResults(result, job);
            int totalPartsNested = 0;
            foreach (var nestedSheet in result.NestedSheets)
            {
                totalPartsNested += nestedSheet.PartsNested;
            }

            if (mEngine is NestLibEngine nestLibEngine)
            {
                // The optimizer is closed for every run on NestLibEngine, whether or not this run
                // enabled it.
                nestLibEngine.CloseOptimizer();
            }
        }
    }
}
