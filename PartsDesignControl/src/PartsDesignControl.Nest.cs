using System;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using PartsDesignControl.Nesting.Application.Commands;
using PartsDesignControl.Nesting.Application.Strategies;
using PartsDesignControl.Nesting.Domain.Entities;
using PartsDesignControl.Nesting.Infrastructure.NestLib;

namespace PartsDesignControl
{
    /// <summary>
    /// The control's nesting (DAP's "Nest"): the drawing's parts nested on a sheet.
    /// </summary>
    public partial class PartsDesignControl
    {
        /// <summary>A nesting applied to the drawing was undone (the host updates its nesting buttons).</summary>
        public event EventHandler NestingUndone;

        /// <summary>The nesting engine reported a warning or an error.</summary>
        public event EventHandler<NestingErrorEventArgs> NestingError;

        public void FireNestingUndone()
        {
            NestingUndone?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Nests the drawing on <paramref name="sheet"/> with the strategy of that display name ("Quick Nest",
        /// "Center of Gravity", "Enhanced CG (CG2)", "Grid Fit", "Grid Fit (Optimized)", "Count Maximizer"):
        /// each entity is a part, each group a cluster nested whole. The placements are applied as one
        /// undoable command.
        /// </summary>
        public async Task<NestingResult> NestAsync(string strategyName, SheetDefinition sheet, NestingConfiguration configuration,
            IProgress<NestingProgress> progress, CancellationToken cancellationToken)
        {
            var converter = new NestLibGeometryConverter();
            var job = new NestingJob { Sheet = sheet, Configuration = configuration };
            // Parts and clusters share one counter, so names run 1, 2, 3 in drawing order across
            // both kinds. Items that are neither Entity nor Group are not nested.
            int id = 0;
            foreach (DrawingItem item in mDrawing.DrawingItemsList)
            {
                if (item is Entity entity)
                {
                    RectangleF box = converter.GetBoundingBox(entity);
                    // A part counts as rectangular when its area fills at least 99.9% of its
                    // bounding box, which tolerates rounding. For a 10 by 5 box the area must be
                    // at least 49.95.
                    bool rectangular = converter.CalculateArea(entity) >= 0.999 * box.Width * box.Height;
                    job.Parts.Add(new PartQuantity { PartName = (++id).ToString(), Entity = entity, IsRectangular = rectangular });
                }
                else if (item is Group group)
                {
                    job.Clusters.Add(new GroupCluster(++id, group));
                }
            }

            using (var engine = new NestLibEngine())
            {
                // Errors are re-raised with this control as the sender. The handler lives only as
                // long as the engine inside this using.
                engine.Error += (sender, e) => NestingError?.Invoke(this, e);
                BaseNestingStrategy[] strategies =
                {
                    new QuickNestStrategy(engine, converter), new CenterOfGravityStrategy(engine, converter), new CG2Strategy(engine, converter),
                    new GridFitStrategy(engine, converter), new GridFitOptimizedStrategy(engine, converter), new CountMaximizerStrategy(engine, converter)
                };
                // Names must match a DisplayName exactly, including case. An unknown name throws
                // before anything is nested.
                BaseNestingStrategy strategy = strategies.FirstOrDefault(s => s.DisplayName == strategyName)
                    ?? throw new ArgumentException($"No nesting strategy is called {strategyName}", nameof(strategyName));
                strategy.Configure(configuration);
                NestingResult result = await strategy.ExecuteAsync(job, progress, cancellationToken);

                var command = new ApplyNestingResultCommand(mDrawing, this, result, job);
                // The command is executed before it is pushed on the command stack, so the stack
                // holds only applied nestings. If ExecuteAsync throws, for example on
                // cancellation, nothing is applied.
                command.Execute();
                mDrawing.CommandStack.Add(command);
                Invalidate();
                return result;
            }
        }
    }
}
