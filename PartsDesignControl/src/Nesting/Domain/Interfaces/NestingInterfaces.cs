/*
 * Nesting domain contracts: a converter that writes entity and group geometry, applies or clones
 * with a PlacementTransform and measures entities. An engine takes configuration, parts with
 * geometry callbacks and a sheet before running asynchronously, and a strategy describes itself,
 * validates parts and runs a job.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Threading;
using System.Threading.Tasks;
using PartsDesignControl.Nesting.Domain.Entities;
using PartsDesignControl.Nesting.Domain.Enums;
using PartsDesignControl.Nesting.Domain.ValueObjects;

namespace PartsDesignControl.Nesting.Domain.Interfaces
{
    public interface IGeometryConverter
    {
        void WriteEntityGeometry(Entity entity);
        void WriteGroupGeometry(Group group);
        void ApplyPlacement(Entity entity, PlacementTransform transform);
        /// <summary>
        /// Returns an Entity where ApplyPlacement returns nothing, and takes DrawingSettings as
        /// well.
        /// </summary>
        Entity CreateNestedClone(Entity original, PlacementTransform transform, DrawingSettings settings);
        PointF TransformPoint(PointF point, PlacementTransform transform);
        /// <summary>
        /// Bounds come back as a float RectangleF, while area and perimeter are double.
        /// </summary>
        RectangleF GetBoundingBox(Entity entity);
        double CalculateArea(Entity entity);
        double CalculatePerimeter(Entity entity);
    }

    /// <summary>
    /// Disposable, so an engine's owner should dispose it when done.
    /// </summary>
    public interface INestingEngine : IDisposable
    {
        bool IsInitialized { get; }

        void Initialize(string workingDirectory);
        void SetParameters(NestingConfiguration config);
        /// <summary>
        /// Geometry arrives through a parameterless Action per part; RegisterParts takes them in a
        /// dictionary keyed by Guid.
        /// </summary>
        void RegisterPart(PartQuantity part, Action geometryProvider);
        void RegisterParts(IEnumerable<PartQuantity> parts, Dictionary<Guid, Action> geometryProviders);
        void ConfigureSheet(SheetDefinition sheet);
        /// <summary>
        /// Progress can come through the IProgress argument and the ProgressChanged event; stopping
        /// can come through the token or Stop.
        /// </summary>
        Task<NestingResult> ExecuteAsync(IProgress<NestingProgress> progress, CancellationToken cancellationToken);
        void EnableOptimizer(int maxTrials, int maxTimeSeconds, double minImprovement);
        void EnableNextGen(bool enableMultiPart, int maxTimeSeconds);
        void ConfigureCluster(ClusterConfiguration clusterConfig);
        void Stop();
        void Reset();

        event EventHandler<PartNestedEventArgs> PartNested;
        event EventHandler<NestingProgressEventArgs> ProgressChanged;
        event EventHandler<NestingErrorEventArgs> Error;
    }

    public interface INestingStrategy
    {
        NestingStrategyType StrategyType { get; }
        string DisplayName { get; }
        string Description { get; }
        NestingSpeedCategory SpeedCategory { get; }
        NestingEfficiencyCategory EfficiencyCategory { get; }
        /// <summary>
        /// Report per strategy whether optimizer, cluster or grid modules are required.
        /// </summary>
        bool RequiresOptimizerModule { get; }
        bool RequiresClusterModule { get; }
        bool RequiresGridModule { get; }

        void Configure(NestingConfiguration configuration);
        StrategyValidationResult Validate(IEnumerable<PartQuantity> parts);
        Task<NestingResult> ExecuteAsync(NestingJob job, IProgress<NestingProgress> progress, CancellationToken cancellationToken);
    }
}
