using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using PartsDesignControl.Nesting.Domain.Entities;
using PartsDesignControl.Nesting.Domain.Enums;
using PartsDesignControl.Nesting.Domain.Interfaces;
using PartsDesignControl.Nesting.Domain.ValueObjects;
using PartsDesignControl.Nesting.Infrastructure.NestLib;

namespace PartsDesignControl.Nesting.Application.Strategies
{
    /// <summary>
    /// Base class for nesting strategies.
    /// </summary>
    public abstract class BaseNestingStrategy : INestingStrategy
    {
        /// <summary>
        /// The nesting engine instance.
        /// </summary>
        protected INestingEngine mEngine;

        /// <summary>
        /// Geometry converter for creating engine geometry.
        /// </summary>
        protected IGeometryConverter mGeometryConverter;

        /// <summary>
        /// Configuration for the current nesting operation.
        /// </summary>
        protected NestingConfiguration mConfiguration;

        /// <summary>
        /// Whether the strategy has been configured.
        /// </summary>
        protected bool mIsConfigured;

        /// <summary>
        /// The type of nesting strategy.
        /// </summary>
        public abstract NestingStrategyType StrategyType { get; }

        /// <summary>
        /// Human-readable name for this strategy.
        /// </summary>
        public abstract string DisplayName { get; }

        /// <summary>
        /// Brief description of the strategy's approach.
        /// </summary>
        public abstract string Description { get; }

        /// <summary>
        /// Speed category indicating expected execution time.
        /// </summary>
        public abstract NestingSpeedCategory SpeedCategory { get; }

        /// <summary>
        /// Efficiency category indicating expected material utilization.
        /// </summary>
        public abstract NestingEfficiencyCategory EfficiencyCategory { get; }

        /// <summary>
        /// Indicates whether this strategy requires the LossLess module for optimization.
        /// </summary>
        public virtual bool RequiresOptimizerModule { get { return false; } }

        /// <summary>
        /// Indicates whether this strategy requires the Cluster module.
        /// </summary>
        public virtual bool RequiresClusterModule { get { return false; } }

        /// <summary>
        /// Indicates whether this strategy requires the Grid module.
        /// </summary>
        public virtual bool RequiresGridModule { get { return false; } }

        /// <summary>
        /// Initializes a new instance of the <see cref="BaseNestingStrategy"/> class.
        /// </summary>
        /// <param name="engine">The nesting engine to use.</param>
        /// <param name="geometryConverter">The geometry converter to use.</param>
        protected BaseNestingStrategy(INestingEngine engine, IGeometryConverter geometryConverter)
        {
            // Both dependencies are required up front because every later step calls through them.
            // A null is rejected here, not at first use.
            this.mEngine = engine ?? throw new ArgumentNullException(nameof(engine));
            this.mGeometryConverter = geometryConverter ?? throw new ArgumentNullException(nameof(geometryConverter));
        }

        /// <summary>
        /// Configures the strategy with nesting parameters.
        /// </summary>
        /// <param name="configuration">The nesting configuration.</param>
        public virtual void Configure(NestingConfiguration configuration)
        {
            // A null configuration throws and leaves the strategy unconfigured. Calling Configure
            // again replaces the earlier configuration.
            this.mConfiguration = configuration ?? throw new ArgumentNullException(nameof(configuration));
            this.mIsConfigured = true;
        }

        /// <summary>
        /// Validates whether parts can be nested with this strategy.
        /// </summary>
        /// <param name="parts">Parts to validate.</param>
        /// <returns>Validation result indicating success or specific errors.</returns>
        public virtual StrategyValidationResult Validate(IEnumerable<PartQuantity> parts)
        {
            var result = new StrategyValidationResult { IsValid = true };
            var errors = new List<string>();

            // Only the first element is probed, so a lazily produced sequence is not enumerated in
            // full. Null and empty give the same error.
            if (parts == null || !parts.GetEnumerator().MoveNext())
            {
                result.IsValid = false;
                errors.Add("Parts collection cannot be null or empty");
            }

            // Checks do not stop at the first failure. A null parts collection on an unconfigured
            // strategy returns two errors.
            if (!this.mIsConfigured)
            {
                result.IsValid = false;
                errors.Add("Strategy has not been configured. Call Configure() first.");
            }

            result.Errors = errors;
            return result;
        }

        /// <summary>
        /// Validates whether a job can be executed with this strategy.
        /// </summary>
        /// <param name="job">The nesting job to validate.</param>
        /// <returns>Validation result indicating success or specific errors.</returns>
        public virtual StrategyValidationResult Validate(NestingJob job)
        {
            var result = new StrategyValidationResult { IsValid = true };
            var errors = new List<string>();

            // A null job returns at once because every later check reads from it.
            if (job == null)
            {
                result.IsValid = false;
                errors.Add("Job cannot be null");
                result.Errors = errors;
                return result;
            }

            if (!this.mIsConfigured)
            {
                result.IsValid = false;
                errors.Add("Strategy has not been configured. Call Configure() first.");
            }

            // Top-level parts and cluster parts are counted together, so a job whose only parts
            // sit in clusters passes. A null list counts as zero.
            var totalPartCount = (job.Parts?.Count ?? 0);
            if (job.Clusters != null)
            {
                foreach (var cluster in job.Clusters)
                {
                    totalPartCount += (cluster.Parts?.Count ?? 0);
                }
            }

            if (totalPartCount == 0)
            {
                result.IsValid = false;
                errors.Add("Job must have at least one part to nest");
            }

            if (job.Sheet == null)
            {
                result.IsValid = false;
                errors.Add("Job must have a sheet defined");
            }
            else
            {
                // The sheet's own check runs only when a sheet exists, so a missing sheet yields
                // one error, not two.
                if (!job.Sheet.IsValid(out string sheetError))
                {
                    result.IsValid = false;
                    errors.Add($"Sheet validation failed: {sheetError}");
                }
            }

            // This hook runs even when earlier checks failed, so overrides must tolerate a job
            // with no sheet or no parts.
            ValidateStrategySpecific(job, errors);

            result.Errors = errors;
            return result;
        }

        /// <summary>
        /// Performs strategy-specific validation. Derived classes should override this to add custom validation.
        /// </summary>
        /// <param name="job">The job to validate.</param>
        /// <param name="errors">List to add error messages to.</param>
        protected virtual void ValidateStrategySpecific(NestingJob job, List<string> errors)
        {
        }

        /// <summary>
        /// Executes the nesting workflow for a job.
        /// </summary>
        /// <param name="job">The nesting job to process.</param>
        /// <param name="progress">Optional progress reporter.</param>
        /// <param name="cancellationToken">Token to support cancellation.</param>
        /// <returns>Nesting result containing placements and statistics.</returns>
        /// <exception cref="ArgumentNullException">Thrown when required parameters are null.</exception>
        /// <exception cref="OperationCanceledException">Thrown when operation is cancelled.</exception>
        public async Task<NestingResult> ExecuteAsync(
            NestingJob job,
            IProgress<NestingProgress> progress,
            CancellationToken cancellationToken)
        {
            if (job == null)
            {
                throw new ArgumentNullException(nameof(job));
            }

            // Validation runs before the try block. An invalid job throws without a Failed
            // progress report and without resetting the engine.
            var validation = Validate(job);
            if (!validation.IsValid)
            {
                // Errors are joined with ", ", e.g. "Job validation failed: Job must have at least
                // one part to nest, Job must have a sheet defined".
                throw new InvalidOperationException($"Job validation failed: {string.Join(", ", validation.Errors)}");
            }

            var stopwatch = Stopwatch.StartNew();

            try
            {
                // Progress before the core run moves in fixed steps of 5, from 0 to 25. After the
                // core run, 95 follows, and 100 marks every terminal stage.
                progress?.Report(new NestingProgress
                {
                    Stage = NestingStage.Initializing,
                    PercentComplete = 0,
                    Message = $"Starting {this.DisplayName} nesting..."
                });

                // Initialization is skipped when the engine already reports itself initialized.
                // The system temp directory is passed as its path.
                if (!this.mEngine.IsInitialized)
                {
                    string tlbPath = Path.GetTempPath();
                    this.mEngine.Initialize(tlbPath);
                }

                // The hook order is fixed: post-initialize setup, engine parameters, parts, sheet,
                // pre-nesting setup, then the core run. Overrides may depend on earlier steps
                // having run.
                PostInitializeSetup(job);

                progress?.Report(new NestingProgress
                {
                    Stage = NestingStage.Initializing,
                    PercentComplete = 5,
                    Message = "Configuring nesting parameters..."
                });

                ConfigureEngine(job);

                progress?.Report(new NestingProgress
                {
                    Stage = NestingStage.AnalyzingParts,
                    PercentComplete = 10,
                    Message = "Registering parts..."
                });

                RegisterParts(job);

                progress?.Report(new NestingProgress
                {
                    Stage = NestingStage.ConfiguringSheet,
                    PercentComplete = 15,
                    Message = "Configuring sheet..."
                });

                ConfigureSheet(job);

                progress?.Report(new NestingProgress
                {
                    Stage = NestingStage.Initializing,
                    PercentComplete = 20,
                    Message = "Preparing nesting algorithm..."
                });

                // Pre-nesting setup runs only after parameters, parts and sheet have been passed
                // to the engine.
                await PreNestingSetupAsync(job, cancellationToken);

                progress?.Report(new NestingProgress
                {
                    Stage = NestingStage.Nesting,
                    PercentComplete = 25,
                    Message = "Executing nesting..."
                });

                var result = await ExecuteNestingCoreAsync(job, progress, cancellationToken);

                progress?.Report(new NestingProgress
                {
                    Stage = NestingStage.ProcessingResults,
                    PercentComplete = 95,
                    Message = "Processing results..."
                });

                // Post-processing runs before EndTime is stamped and before the completion report,
                // which reads TotalPartsNested and Utilization from the result.
                PostProcessResults(result, job);

                stopwatch.Stop();
                // EndTime is recorded in UTC.
                result.EndTime = DateTime.UtcNow;

                progress?.Report(new NestingProgress
                {
                    Stage = NestingStage.Completed,
                    PercentComplete = 100,
                    Message = $"Nesting complete. {result.TotalPartsNested} parts nested at {result.Utilization:F1}% utilization."
                });

                return result;
            }
            catch (OperationCanceledException)
            {
                // This handler must stay ahead of the general one, since
                // OperationCanceledException derives from Exception. The bare throw keeps the
                // original stack trace.
                progress?.Report(new NestingProgress
                {
                    Stage = NestingStage.Cancelled,
                    PercentComplete = 100,
                    Message = "Nesting cancelled"
                });
                throw;
            }
            catch (Exception ex)
            {
                // A failure reports 100 percent with the exception message, then rethrows the
                // exception unchanged.
                progress?.Report(new NestingProgress
                {
                    Stage = NestingStage.Failed,
                    PercentComplete = 100,
                    Message = $"Nesting failed: {ex.Message}"
                });
                throw;
            }
            finally
            {
                // Reset runs after success, cancellation and failure alike, but not for a job
                // rejected by validation.
                this.mEngine.Reset();
            }
        }

        /// <summary>
        /// Configures the nesting engine with strategy-specific and job-specific parameters.
        /// </summary>
        /// <param name="job">The nesting job.</param>
        protected virtual void ConfigureEngine(NestingJob job)
        {
            // The strategy's own configuration takes precedence over the job's.
            var config = this.mConfiguration ?? job.Configuration;
            ConfigureEngineParameters(config, job);
        }

        /// <summary>
        /// Configures engine parameters. Derived classes can override to customize parameter configuration.
        /// </summary>
        /// <param name="config">The nesting configuration.</param>
        /// <param name="job">The nesting job for context.</param>
        protected virtual void ConfigureEngineParameters(NestingConfiguration config, NestingJob job)
        {
            this.mEngine.SetParameters(config);
        }

        /// <summary>
        /// Registers parts with the nesting engine.
        /// </summary>
        /// <param name="job">The nesting job containing parts to register.</param>
        protected virtual void RegisterParts(NestingJob job)
        {
            var geometryProviders = new Dictionary<Guid, Action>();
            // Parts are registered with a provider callback rather than with geometry. The
            // converter writes a part's entity geometry only when the engine invokes the callback.
            foreach (var part in job.Parts)
            {
                // Each closure captures its own part, so a provider always writes the geometry of
                // the part it was registered with.
                var partCopy = part;
                Action provider = () => this.mGeometryConverter.WriteEntityGeometry(partCopy.Entity);
                geometryProviders[part.PartId] = provider;
                this.mEngine.RegisterPart(part, provider);
            }

            // Cluster geometry providers exist only for NestLibEngine and are keyed by
            // ClusterName. Other engines receive only the individual cluster parts.
            foreach (var cluster in job.Clusters)
            {
                if (this.mEngine is NestLibEngine nestLibEngine)
                {
                    var clusterCopy = cluster;
                    Action clusterGeometryProvider = () => this.mGeometryConverter.WriteGroupGeometry(clusterCopy.Group);
                    nestLibEngine.RegisterClusterGeometryProvider(cluster.ClusterName, clusterGeometryProvider);
                }

                foreach (var part in cluster.Parts)
                {
                    var partCopy = part;
                    Action provider = () => this.mGeometryConverter.WriteEntityGeometry(partCopy.Entity);
                    geometryProviders[part.PartId] = provider;
                    this.mEngine.RegisterPart(part, provider);
                }
            }

            if (this.mEngine is NestLibEngine nestLib)
            {
                // The list holds the top-level parts first, then each cluster's parts in cluster
                // order.
                var allParts = new List<PartQuantity>(job.Parts);
                foreach (var cluster in job.Clusters)
                {
                    allParts.AddRange(cluster.Parts);
                }

                // With no clusters, null is passed instead of an empty list.
                nestLib.AddPartsAndClustersToNestLib(allParts, job.Clusters.Count > 0 ? job.Clusters : null);
            }
        }

        /// <summary>
        /// Configures the sheet for nesting.
        /// </summary>
        /// <param name="job">The nesting job containing sheet information.</param>
        protected virtual void ConfigureSheet(NestingJob job)
        {
            this.mEngine.ConfigureSheet(job.Sheet);
        }

        /// <summary>
        /// Optional setup after engine initialization but before parameter configuration.
        /// </summary>
        /// <param name="job">The nesting job.</param>
        protected virtual void PostInitializeSetup(NestingJob job)
        {
        }

        /// <summary>
        /// Optional pre-nesting setup steps such as optimization, grid creation, etc.
        /// </summary>
        /// <param name="job">The nesting job.</param>
        /// <param name="cancellationToken">Token to support cancellation.</param>
        protected virtual Task PreNestingSetupAsync(NestingJob job, CancellationToken cancellationToken)
        {
            // The base does no pre-nesting work and completes synchronously.
            return Task.CompletedTask;
        }

        /// <summary>
        /// Executes the core nesting algorithm using the engine.
        /// </summary>
        /// <param name="job">The nesting job.</param>
        /// <param name="progress">Optional progress reporter.</param>
        /// <param name="cancellationToken">Token to support cancellation.</param>
        /// <returns>Raw nesting result (may be refined in PostProcessResults).</returns>
        protected virtual Task<NestingResult> ExecuteNestingCoreAsync(
            NestingJob job,
            IProgress<NestingProgress> progress,
            CancellationToken cancellationToken)
        {
            // The job itself is not passed on. The engine works from what the earlier steps
            // registered.
            return this.mEngine.ExecuteAsync(progress, cancellationToken);
        }

        /// <summary>
        /// Post-processes the nesting result before returning it to the caller.
        /// </summary>
        /// <param name="result">The raw result from the engine.</param>
        /// <param name="job">The original nesting job.</param>
        protected virtual void PostProcessResults(NestingResult result, NestingJob job)
        {
            // StrategyUsed comes from the concrete strategy's type, so overrides that call base
            // get it set.
            result.StrategyUsed = StrategyType;
            LogUtilizationMetrics(result);
        }

        /// <summary>
        /// Walks the utilization metrics of a nesting result.
        /// </summary>
        /// <param name="result">The nesting result to inspect.</param>
        protected void LogUtilizationMetrics(NestingResult result)
        {
            var trialsRun = result.TrialsRun;

            if (result.NestedSheets != null && result.NestedSheets.Count > 0)
            {
                int sheetIndex = 1;
                foreach (var sheet in result.NestedSheets)
                {
                    // Unnamed sheets get a 1-based label, e.g. the third sheet becomes "Sheet 3".
                    // The index advances for named sheets too.
                    var sheetLabel = (!string.IsNullOrEmpty(sheet.SheetName))
                        ? sheet.SheetName
                        : $"Sheet {sheetIndex}";
                    sheetIndex++;
                }
            }

            if (result.UnnestedParts != null && result.UnnestedParts.Count > 0)
            {
                foreach (var unnested in result.UnnestedParts)
                {
                }
            }
        }
    }
}
