/*
 * Tests nesting the drawing on a sheet through a drawing window. Each test opens a form from a
 * script of control lines (Open and Run come from ControlTests) and runs NestAsync on the design
 * control while pumping Windows messages. It then checks the result, the bounds of the items, the
 * error events and the progress reports. AssertNested holds the sheet geometry: the 10 x 8 sheet
 * with a 0.5 margin leaves a usable area from (0.5, 0.5) to (9.5, 7.5), and items must keep apart.
 * Undo, redo, refused input and cancellation are checked by comparing the rounded, sorted bounds
 * from before and after.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using PartsDesignControl;
using PartsDesignControl.Nesting.Domain.Entities;
using PartsDesignControl.Nesting.Domain.Enums;
using PartsDesignControl.IO;
using Xunit;
using static DAP.Tests.ControlTests;

namespace DAP.Tests
{
    /// <summary>
    /// Nesting the drawing on a sheet through the control (DAP's "Nest"), with NestLib's stand-in stubs/n64dll,
    /// and the car-kit nesting operation.
    /// </summary>
    [Collection(Window)]
    public class NestingTests
    {
        /// <summary>A grid line; a group of two 1 x 1 squares 1.5 apart; rectangles of 2 x 1, 3 x 3 and 1 x 4: drawn with the mouse.</summary>
        private const string Parts = "Add Grid Line | float 2 | float 1\ntool Draw Rectangle\nmouse down 1 3\nmouse move 2 4\nmouse up 2 4\n"
            + "mouse down 2.5 3\nmouse move 3.5 4\nmouse up 3.5 4\nSelect All\nGroup\n" + ControlTests.Rectangle
            + "\nmouse down 4 1\nmouse move 7 4\nmouse up 7 4\nmouse down 8 1\nmouse move 9 5\nmouse up 9 5";

        /// <summary>
        /// Length runs along X and Width along Y, matching AssertNested: 10 - 0.5 = 9.5 and 8 - 0.5
        /// = 7.5.
        /// </summary>
        private static readonly SheetDefinition Sheet = new SheetDefinition { Length = 10, Width = 8, Margin = 0.5 };

        /// <summary>Reports as they come (Progress&lt;T&gt; would post them).</summary>
        private sealed class Reports : List<NestingProgress>, IProgress<NestingProgress>
        {
            /// <summary>
            /// An optional hook that runs after each report is stored; the cancellation test uses
            /// it to cancel partway through.
            /// </summary>
            public Action<NestingProgress> OnReport;
            public void Report(NestingProgress value) { Add(value); OnReport?.Invoke(value); }
        }

        /// <summary>
        /// Blocks the test thread until the task finishes, calling DoEvents every 10 ms so that
        /// work posted back to the UI thread can run. GetResult rethrows the task's own exception
        /// rather than an AggregateException, and the refusal test checks that exception's type.
        /// </summary>
        private static NestingResult Nest(DrawingForm form, string strategy, IProgress<NestingProgress> progress = null,
            CancellationToken cancellation = default, SheetDefinition sheet = null)
        {
            Task<NestingResult> run = form.GetDesignControl().NestAsync(strategy, sheet ?? Sheet, NestingConfiguration.Default, progress, cancellation);
            while (!run.IsCompleted)
            {
                Application.DoEvents();
                Thread.Sleep(10);
            }
            return run.GetAwaiter().GetResult();
        }

        /// <summary>
        /// Rounding to 3 decimals and sorting by X, then Y, lets two snapshots compare equal
        /// whatever the item order and small float noise.
        /// </summary>
        private static List<RectangleF> Bounds(DrawingForm form)
        {
            return form.GetDesignControl().GetDrawing().DrawingItems.Select(i => i.GetBoundingRectangle())
                .Select(r => new RectangleF((float)Math.Round(r.X, 3), (float)Math.Round(r.Y, 3), (float)Math.Round(r.Width, 3), (float)Math.Round(r.Height, 3)))
                .OrderBy(r => r.X).ThenBy(r => r.Y).ToList();
        }

        /// <summary>Each item on the sheet inside its margin, the part spacing between any two.</summary>
        private static void AssertNested(List<RectangleF> items)
        {
            // The margin edges are widened by 0.001 so that rounding in Bounds does not fail items
            // lying exactly on the margin.
            RectangleF inside = RectangleF.FromLTRB(0.5f - 1e-3f, 0.5f - 1e-3f, 9.5f + 1e-3f, 7.5f + 1e-3f);
            Assert.All(items, r => Assert.True(inside.Contains(r), $"{r} is not inside the sheet"));
            foreach (RectangleF a in items)
                foreach (RectangleF b in items.Where(b => b != a))
                    Assert.False(RectangleF.Inflate(a, 0.06f, 0.06f).IntersectsWith(b), $"{a} overlaps {b}");
        }

        [Theory]
        [InlineData("Quick Nest", NestingStrategyType.QuickNest)]
        [InlineData("Center of Gravity", NestingStrategyType.CenterOfGravity)]
        [InlineData("Enhanced CG (CG2)", NestingStrategyType.CG2)]
        [InlineData("Grid Fit", NestingStrategyType.GridFit)]
        [InlineData("Grid Fit (Optimized)", NestingStrategyType.GridFitOptimized)]
        public void NestMovesThePartsOntoTheSheetAndUndoRestoresThem(string strategy, NestingStrategyType type)
        {
            using (DrawingForm form = Open(Parts))
            {
                List<RectangleF> drawn = Bounds(form);
                NestingResult result = Nest(form, strategy);

                Assert.Equal(type, result.StrategyUsed);
                // The group counts as one part, with the 2 x 1, 3 x 3 and 1 x 4 rectangles making
                // four; the grid line is expected to be gone from the drawing.
                Assert.Equal(4, result.TotalPartsNested);
                Assert.Empty(form.GetDesignControl().GetDrawing().DrawingItems.OfType<RulerLine>());
                AssertNested(Bounds(form));
                List<Entity> squares = form.GetDesignControl().GetDrawing().DrawingItems.OfType<Group>().Single().GetEditables().Cast<Entity>().ToList();
                // The group moves as a unit: its two squares stay 1.5 apart in X.
                Assert.Equal(1.5, Math.Abs(squares[1].GetBoundingRectangle().X - squares[0].GetBoundingRectangle().X), 3);

                // One undo must restore every item, and redo followed by undo must land on the
                // same bounds again.
                Run(form, "undo");
                Assert.Equal(drawn, Bounds(form));
                Run(form, "redo", "undo");
                Assert.Equal(drawn, Bounds(form));
            }
        }

        [Fact]
        public void CountMaximizerNestsGroupsFirstAndElseTriesSeveralLayouts()
        {
            using (DrawingForm form = Open(Parts))
            {
                NestingResult result = Nest(form, "Count Maximizer");
                Assert.Equal(NestingStrategyType.CountMaximizer, result.StrategyUsed);
                AssertNested(Bounds(form));
                // The group is expected at the usable corner (0.5, 0.5). It is 2.5 wide, since
                // squares at x 1 to 2 and 2.5 to 3.5 span 2.5, and 1 high.
                AssertBounds(0.5f, 0.5f, 2.5f, 1, form.GetDesignControl().GetDrawing().DrawingItems.OfType<Group>().Single().GetBoundingRectangle());

            }
            using (DrawingForm form = Open(ControlTests.Rectangle, "mouse down 4 1", "mouse move 7 4", "mouse up 7 4"))
            {
                // With two plain rectangles and no group, the strategy is expected to try three
                // layouts.
                Assert.Equal(3, Nest(form, "Count Maximizer").TrialsRun);
                AssertNested(Bounds(form));
            }
        }

        [Fact]
        public void NestReportsProgressAndThePartTooLargeForTheSheet()
        {
            // The second rectangle is 12 x 1, and 12 is more than both the sheet's 10 and its 8,
            // so it fits in neither orientation.
            using (DrawingForm form = Open(ControlTests.Rectangle, "mouse down 0 3", "mouse move 12 4", "mouse up 12 4"))
            {
                var errors = new List<NestingErrorEventArgs>();
                form.GetDesignControl().NestingError += (sender, e) => errors.Add(e);
                var reports = new Reports();
                NestingResult result = Nest(form, "Quick Nest", reports);

                NestingErrorEventArgs error = Assert.Single(errors);
                // Code 604 is not fatal, so nesting goes on and places the other part.
                Assert.Equal(604, error.Code);
                Assert.False(error.IsFatal);
                Assert.Contains("larger than sheet", error.Message);
                // Progress is expected at exactly these percentages, and the seventh report, at
                // 60, names a nested part.
                Assert.Equal(new[] { 0, 5, 10, 15, 20, 25, 60, 95, 100 }, reports.Select(r => r.PercentComplete));
                Assert.StartsWith("Nested part", reports[6].Message);
                Assert.Equal(NestingStage.Completed, reports.Last().Stage);

                Assert.Equal(1, result.TotalPartsNested);
                Entity large = Assert.Single(result.UnnestedParts).Entity;
                // The part that did not fit is parked past the sheet: its Top, the smallest Y, at
                // 8 + 5 = 13.
                Assert.Equal(Sheet.Width + 5, large.GetBoundingRectangle().Top, 3);
                // With one unplaced part, the control's bounds of unnested items equal that part's
                // bounds.
                Assert.Equal(large.GetBoundingRectangle(), form.GetDesignControl().GetUnnestedItemsBounds());
            }
        }

        [Theory]
        [InlineData("Bad sheet")]
        [InlineData("No such strategy")]
        [InlineData("Cancelled")]
        public void ARefusedOrCancelledNestLeavesTheDrawingAsItWas(string why)
        {
            using (DrawingForm form = Open(Parts))
            {
                List<RectangleF> drawn = Bounds(form);
                var cancel = new CancellationTokenSource();
                // Cancels at the first report in the nesting stage that is past 25 percent, so the
                // run stops partway through placing parts.
                var reports = new Reports { OnReport = r => { if (r.Stage == NestingStage.Nesting && r.PercentComplete > 25) cancel.Cancel(); } };
                // Only the case under test is broken. It is either an unknown strategy name, or a
                // margin of 4 on an 8-wide sheet (8 - 2 x 4 leaves no usable width), or
                // cancellation. Otherwise the call is a valid Quick Nest.
                Exception e = Record.Exception(() => Nest(form, why == "No such strategy" ? why : "Quick Nest", reports, cancel.Token,
                    why == "Bad sheet" ? new SheetDefinition { Length = 10, Width = 8, Margin = 4 } : null));

                // A bad sheet is expected to raise InvalidOperationException, cancellation
                // OperationCanceledException, and the unknown name ArgumentException. In all three
                // cases the bounds must be unchanged.
                Assert.IsType(why == "Bad sheet" ? typeof(InvalidOperationException) : why == "Cancelled" ? typeof(OperationCanceledException) : typeof(ArgumentException), e);
                Assert.Equal(drawn, Bounds(form));
            }
        }

        [Fact]
        public void NestCarKitsPutsTheSmallKitCentredJustAboveTheLargeOne()
        {
            // Draws the shape in its own window, groups it, and writes it out through "Write XPL
            // Array" into a byte buffer whose data is returned.
            byte[] Kit(string shape)
            {
                using (DrawingForm kit = Open(shape, "Select All", "Group"))
                {
                    ByteBucket bucket = new ByteBucket();
                    kit.GetDesignControl().Execute("Write XPL Array", bucket);
                    return bucket.Data;
                }
            }
            byte[] small = Kit("tool Draw Rectangle\nmouse down 0 0\nmouse move 2 1\nmouse up 2 1");
            byte[] large = Kit("tool Draw Rectangle\nmouse down 0 0\nmouse move 6 2\nmouse up 6 2");
            using (DrawingForm form = Open())
            {
                // The kits go to the empty drawing in the order small, then large.
                form.GetDesignControl().Execute("Nest Car Kits", small, large);
                // Sorting by width puts the 2-wide small kit first and the 6-wide large kit
                // second.
                List<RectangleF> kits = Entities(form).Select(e => e.GetBoundingRectangle()).OrderBy(r => r.Width).ToList();
                // The X centres of the two kits must match to 3 decimals.
                Assert.Equal(kits[1].X + kits[1].Width / 2, kits[0].X + kits[0].Width / 2, 3);
                // The small kit's smallest Y minus the large kit's largest Y must be between 0 and
                // 0.25: no overlap, and a gap of at most 0.25.
                Assert.InRange(kits[0].Top - kits[1].Bottom, 0, 0.25f);
            }
        }
    }
}
