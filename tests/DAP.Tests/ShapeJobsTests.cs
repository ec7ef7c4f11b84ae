/*
 * xUnit tests that drive a drawing window's control with text commands, then read back entities,
 * ruler lines and query results to check outline edits, path booleans, guides, markings, grid and
 * ruler items, queries and artwork placement. Each test opens a window through Open with a
 * starting script and sends further commands through Run. Most tests then step back with "undo" to
 * check that each job reverts in order. Tests in the Window collection share it, so xUnit runs
 * them one at a time. D and Egress give short access to the drawing and to each vertex's outgoing
 * segment type.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using PartsDesignControl;
using PartsDesignControl.Operation.temp;
using PartsDesignControl.Operation.VariableGeometry;
using Xunit;
using static DAP.Tests.ControlTests;

namespace DAP.Tests
{
    /// <summary>
    /// The drawing control's outline, path, guide, marking, view, query and artwork jobs, run on a drawing window's
    /// control as the example drives it. Covered elsewhere: ruler guides dragged out, Move Canvas (ControlTests), Set
    /// Drawing Mode (the example script), Mark Hood and Measure Line (OperationBasesTests).
    /// </summary>
    [Collection(Window)]
    public class ShapeJobsTests
    {
        /// <summary>An ellipse from (4, 1) to (6, 3), drawn with the mouse: four curves.</summary>
        private const string Ellipse = "tool Draw Ellipse\nmouse down 4 1\nmouse move 6 3\nmouse up 6 3";

        /// <summary>
        /// Tests use this to read drawing items, size and selection directly, outside the command
        /// script.
        /// </summary>
        private static Drawing D(DrawingForm form) => form.GetDesignControl().GetDrawing();

        /// <summary>
        /// Yields the outgoing segment type of each vertex in vertex order; for Ellipse that is
        /// four Curve entries.
        /// </summary>
        private static IEnumerable<VertexType> Egress(Entity e) => e.myVerticies.Select(v => v.EgressType);

        [Fact]
        public void OpenEntityOpensAtTheClickedCornerAndCloseEntityJoinsItAgain()
        {
            // The rectangle spans (1, 1) to (3, 2), so the click at (3, 2) lands on a corner.
            using (DrawingForm form = Open(ControlTests.Rectangle, "Select All", "tool Open Entity", "mouse down 3 2", "mouse up 3 2"))
            {
                Entity open = Entities(form).Single();
                Assert.False(open.IsClosed());
                // Opening at a corner leaves that corner at both ends of the vertex list, so the
                // first and last positions match.
                Assert.Equal(new PointF(3, 2), open.myVerticies.First().Position);
                Assert.Equal(new PointF(3, 2), open.myVerticies.Last().Position);
                Run(form, "Select All", "Close Entity");
                Assert.True(Entities(form).Single().IsClosed());
                // Closing joins the two copies of the corner, so the count goes back to the
                // rectangle's four vertices.
                Assert.Equal(4, Entities(form).Single().VertexCount);
                // The first undo reverts the close and the second reverts the open, which checks
                // that each job is a separate undo step.
                Run(form, "undo");
                Assert.False(Entities(form).Single().IsClosed());
                Run(form, "undo");
                Assert.True(Entities(form).Single().IsClosed());
                Assert.Equal(4, Entities(form).Single().VertexCount);
            }
        }

        [Fact]
        public void NormalizeStartsEachOpenOutlineAtItsOpenEnd()
        {
            using (DrawingForm form = Open())
            {
                // The square is built by hand rather than drawn, so the starting vertex order
                // (0,0), (0,1), (1,1), (1,0) is known exactly.
                Entity e = new Entity(form.GetDesignControl());
                foreach (PointF p in new[] { new PointF(0, 0), new PointF(0, 1), new PointF(1, 1), new PointF(1, 0) })
                    e.AddVertex(new Vertex(e, p.X, p.Y));
                e.Loop();
                // Cutting the segment from index 1 (0,1) to index 2 (1,1) on both sides leaves an
                // open outline whose ends are (0,1) and (1,1).
                e.GetVertexAtPosition(1).EgressType = e.GetVertexAtPosition(2).IngressType = VertexType.None;
                // The entity has to be in the drawing for the Normalize command to reach it.
                D(form).Add(e);
                Run(form, "Normalize");
                // Normalize rotates the order so the open end (1,1) comes first and (0,1) comes
                // last, with the order of the other vertices unchanged.
                Assert.Equal(new[] { new PointF(1, 1), new PointF(1, 0), new PointF(0, 0), new PointF(0, 1) }, e.myVerticies.Select(v => v.Position));
                Assert.Equal(VertexType.None, e.myVerticies.First().IngressType);
            }
        }

        [Fact]
        public void StraightenSegmentsTurnsTheSelectedCurvesIntoLines()
        {
            using (DrawingForm form = Open(Ellipse, "Select All", "Straighten Segments"))
            {
                Assert.All(Egress(Entities(form).Single()), t => Assert.Equal(VertexType.Line, t));
                // The bounding box stays the ellipse's 2 by 2 box at (4, 1) after the curves
                // become lines.
                AssertBounds(4, 1, 2, 2, Entities(form).Single().GetBoundingRectangle());
                Run(form, "undo");
                Assert.All(Egress(Entities(form).Single()), t => Assert.Equal(VertexType.Curve, t));
            }
        }

        [Fact]
        public void ConvertToSmartCurveFitsCurvesToTheSelectedSegments()
        {
            // With EditMode on, a pointer drag from (0.5, 0.5) to (3.5, 2.5) encloses the whole
            // rectangle, which selects its segments.
            using (DrawingForm form = Open(ControlTests.Rectangle, "Select All", "Set Drawing Mode | DrawingModes EditMode | bool true", "tool New Pointer",
                "mouse down 0.5 0.5", "mouse move 3.5 2.5", "mouse up 3.5 2.5"))
            {
                // All four sides must be selected segments, or the conversion would have less to
                // work on.
                Assert.Equal(4, D(form).GetSelection().GetSegments().Count);
                Run(form, "Convert To Smart Curve");
                Entity curved = Entities(form).Single();
                Assert.Contains(Egress(curved), t => t.IsCurve);
                // After the conversion the active tool is still the pointer chosen before it.
                Assert.Equal("New Pointer", form.GetDesignControl().GetCurrentTool());
                Run(form, "undo");
                Assert.All(Egress(Entities(form).Single()), t => Assert.Equal(VertexType.Line, t));
            }
        }

        [Fact]
        public void PieceCurveSplitsEachSelectedCurveInTwoHalves()
        {
            using (DrawingForm form = Open(Ellipse, "Select All", "Piece Curve"))
            {
                // The first entity is skipped; the rest are the pieces.
                List<Entity> pieces = Entities(form).Skip(1).ToList();
                // Each of the ellipse's four curves is split in two, giving 8 pieces of 2 vertices
                // each.
                Assert.Equal(8, pieces.Count);
                Assert.All(pieces, p => Assert.Equal(2, p.VertexCount));
                // Aggregate needs a non-empty sequence, which the count check above already
                // ensures.
                RectangleF all = pieces.Select(p => p.GetBoundingRectangle(true)).Aggregate(RectangleF.Union);
                AssertBounds(4, 1, 2, 2, all);
            }
        }

        /// <summary>The path merge's dialog as DAP shows it: the chosen boolean, then Keep.</summary>
        private static void Merge(DrawingForm form, string how)
        {
            PartsDesignControl.PartsDesignControl control = form.GetDesignControl();
            // Both shapes are selected before the Merge Paths tool starts, so the operation takes
            // the two shapes as its inputs.
            Run(form, "Select All", "tool Merge Paths");
            global::PartsDesignControl.Operation.Operation merge = control.GetCurrentOperation();
            using (Form dialog = new Form())
            {
                // The answers are sent from the Shown handler, so they reach the operation only
                // when it shows the dialog during SetEntities; closing the dialog then returns
                // control to the test.
                dialog.Shown += (sender, e) =>
                {
                    merge.AdditionalInput(how);
                    merge.AdditionalInput("Keep");
                    dialog.Close();
                };
                // The form must be handed over before SetEntities, because the Shown handler is
                // what supplies the boolean and Keep.
                merge.AdditionalInput("Form", dialog);
                merge.AdditionalInput("SetEntities");
            }
        }

        /// <summary>
        /// Union covers x 1 to 4 and y 1 to 3, giving (1, 1, 3, 2); Intersection is the overlap (2,
        /// 1, 1, 1); Subtract A removes the first rectangle from the second, leaving an L with box
        /// (2, 1, 2, 2); Subtract B removes the second from the first, leaving (1, 1, 1, 1).
        /// </summary>
        [Theory]
        [InlineData("Union", 1, 1, 3, 2)]
        [InlineData("Intersection", 2, 1, 1, 1)]
        [InlineData("Subtract A", 2, 1, 2, 2)]
        [InlineData("Subtract B", 1, 1, 1, 1)]
        public void MergePathsKeepsTheBooleanOfTheTwoSelectedShapes(string how, float x, float y, float width, float height)
        {
            // The second drag draws another rectangle, (2, 1) to (4, 3), overlapping the first,
            // (1, 1) to (3, 2), in the square (2, 1) to (3, 2).
            using (DrawingForm form = Open(ControlTests.Rectangle, "mouse down 2 1", "mouse move 4 3", "mouse up 4 3"))
            {
                Merge(form, how);
                AssertBounds(x, y, width, height, Entities(form).Single().GetBoundingRectangle(true));
                // One undo brings back the two rectangles and a second undo removes the second
                // drawing, leaving only the first.
                Run(form, "undo");
                Assert.Equal(2, Entities(form).Count);
                Run(form, "undo");
                Assert.Single(Entities(form));
            }
        }

        [Fact]
        public void BisectCutsTheSelectionInHalvesAndMovesThemApart()
        {
            using (DrawingForm form = Open(ControlTests.Rectangle, "Select All", "Bisect Selection | BisectionType Vertical"))
            {
                // Sorting by X puts the left half first, so the indexes below do not depend on the
                // order of the drawing items.
                List<RectangleF> halves = Entities(form).Select(e => e.GetBoundingRectangle(true)).OrderBy(r => r.X).ToList();
                Assert.Equal(2, halves.Count);
                // The vertical cut at x 2 gives halves x 1..2 and x 2..3, and each half moves 1
                // unit outward, to x 0 and x 3.
                AssertBounds(0, 1, 1, 1, halves[0]);
                AssertBounds(3, 1, 1, 1, halves[1]);
                Run(form, "undo");
                AssertBounds(1, 1, 2, 1, Entities(form).Single().GetBoundingRectangle(true));
                // A second rectangle from (5, 1) to (9, 2) joins the selection and the bisection
                // gets an extra float of -3; only the two leftmost pieces are checked.
                Run(form, "mouse down 5 1", "mouse move 9 2", "mouse up 9 2", "Select All", "Bisect Selection | BisectionType Vertical | float -3");
                List<RectangleF> pieces = Entities(form).Select(e => e.GetBoundingRectangle(true)).OrderBy(r => r.X).ToList();
                AssertBounds(0, 1, 1, 1, pieces[0]);
                AssertBounds(3, 1, 1, 1, pieces[1]);
            }
        }

        [Fact]
        public void GuideEntitiesAreCreatedFromTheSelectionAndPurged()
        {
            using (DrawingForm form = Open(ControlTests.Rectangle, "Select All", "Create Guide Entities"))
            {
                // Single requires exactly one guide entity, with the same box as the rectangle it
                // came from.
                Entity guide = Entities(form).Single(e => e.GuideEntity);
                AssertBounds(1, 1, 2, 1, guide.GetBoundingRectangle(true));
                Run(form, "Purge Guide Entities");
                Assert.DoesNotContain(Entities(form), e => e.GuideEntity);
                Run(form, "undo");
                // Undoing the purge brings back the same guide object.
                Assert.Contains(guide, Entities(form));
                Run(form, "undo");
                Assert.Single(Entities(form));
            }
        }

        [Theory]
        [InlineData("Mark Butt Seam", "ButtSeam")]
        [InlineData("Mark Extendable", "CurveWrapOutward")]
        [InlineData("Mark Pre-Wrap Edge", "PreWrappedCurvedEdge")]
        public void MarkingBoxMarksTheCurvesItEncloses(string tool, string type)
        {
            // The box from (4.9, 0.9) to (6.1, 2.1) encloses only the quarter of the ellipse
            // between its top point (5, 1) and its right point (6, 2).
            using (DrawingForm form = Open(Ellipse, "Select All", "tool " + tool, "mouse down 4.9 0.9", "mouse move 6.1 2.1", "mouse up 6.1 2.1"))
            {
                // The enum member is looked up by name so the inline data can be given as plain
                // strings; a name with no matching field makes GetField return null and the test
                // fail.
                VertexType marked = (VertexType)typeof(VertexType).GetField(type).GetValue(null);
                // Only the third vertex's outgoing curve is marked, and the other three stay plain
                // curves.
                Assert.Equal(new[] { VertexType.Curve, VertexType.Curve, marked, VertexType.Curve }, Egress(Entities(form).Single()));
            }
        }

        [Fact]
        public void GridLinesAreAddedAroundTheSelectionAndRemoved()
        {
            using (DrawingForm form = Open(ControlTests.Rectangle, "Select All", "Bounding Grid Lines", "Add Grid Line | float 5 | float 4"))
            {
                // Each ruler line has infinity in one coordinate, and the other coordinate holds
                // its position.
                float n = float.PositiveInfinity;
                Func<IEnumerable<PointF>, IEnumerable<PointF>> sorted = points => points.OrderBy(p => p.X).ThenBy(p => p.Y);
                // Both sides are sorted, so only the set of lines is compared: the selection's
                // edges at 1 and 2 and at 1 and 3, plus the line added at (5, 4).
                Assert.Equal(sorted(new[] { new PointF(n, 1), new PointF(n, 2), new PointF(1, n), new PointF(3, n), new PointF(5, 4) }),
                    sorted(D(form).DrawingItems.OfType<RulerLine>().Select(l => new PointF(l.HorizontalPos, l.VerticalPos))));
                // Removing grid lines also drops the one added by hand, so no RulerLine is left.
                Run(form, "Remove Grid Lines");
                Assert.Empty(D(form).DrawingItems.OfType<RulerLine>());
            }
        }

        [Fact]
        public void RulerItemCrossesTheSelectionCentre()
        {
            using (DrawingForm form = Open(ControlTests.Rectangle, "Select All", "Add Ruler Item | RulerTypes VerticalRuler"))
            {
                RulerLine ruler = D(form).DrawingItems.OfType<RulerLine>().Single();
                // The vertical ruler sits at x 2, the middle of the rectangle's x span 1 to 3,
                // checked to 3 decimal places.
                Assert.Equal(2, ruler.HorizontalPos, 3);
                Assert.True(float.IsInfinity(ruler.VerticalPos));
            }
        }

        [Fact]
        public void TSquareRulerFollowsTheMouseFromTheSelectionCentreUntilClicked()
        {
            using (DrawingForm form = Open(ControlTests.Rectangle, "Select All", "tool New Pointer", "tool Add TSquare Ruler", "mouse move 4 1.5", "mouse move 5 1.5"))
            {
                TSquareRulerLine square = D(form).DrawingItems.OfType<TSquareRulerLine>().Single();
                // The square starts at the selection's centre (2, 1.5), and the mouse at the same
                // y gives an angle of 0.
                Assert.Equal(new PointF(2, 1.5f), square.Start);
                Assert.Equal(0, square.GetAngleDegrees(), 1);
                Run(form, "mouse down 5 1.5", "mouse up 5 1.5");
                // The click places the square and hands control back to the pointer, leaving
                // exactly one square.
                Assert.Equal("New Pointer", form.GetDesignControl().GetCurrentTool());
                Assert.Single(D(form).DrawingItems.OfType<TSquareRulerLine>());
                // Its corner, dragged in steps under half a grid cell, still follows the mouse.
                Run(form, "Set Drawing Mode | DrawingModes MoveGirdLine | bool true", "Set Drawing Mode | DrawingModes SnapToGrid | bool true",
                    "mouse down 2 1.5", "mouse move 2.1 1.5", "mouse move 2.2 1.5", "mouse move 2.3 1.5", "mouse move 2.4 1.5", "mouse up 2.4 1.5");
                // The 0.4 total drag from x 2, with snapping on, ends at 2.5.
                Assert.Equal(2.5f, square.Start.X, 3);
            }
        }

        [Fact]
        public void RollVisualizerAndMaterialSizeShowWithoutChangingTheBounds()
        {
            using (DrawingForm form = Open(ControlTests.Rectangle, "Roll Visualizer", "Set Material Size | float 48 | float 60"))
            {
                PartsDesignControl.PartsDesignControl control = form.GetDesignControl();
                // The rectangle plus the two items added by the commands make three drawing items.
                Assert.Equal(3, D(form).DrawingItems.Count);
                Assert.Equal(new SizeF(48, 60), D(form).GetSize());
                Assert.NotNull(control.GetRegisteredDrawingItem("MaterialBoundingBox"));
                // A repaint runs before the bounds check, so whatever drawing the added items do
                // still does not widen the drawing's bounds.
                control.Refresh();
                AssertBounds(1, 1, 2, 1, D(form).GetBoundingRectangle(true));
            }
        }

        [Fact]
        public void QueriesReportPerimeterDimensionsItemsAndFeatures()
        {
            using (DrawingForm form = Open(ControlTests.Rectangle, Ellipse, "Select All", "tool Mark Hood", "mouse down 4.9 0.9", "mouse move 6.1 2.1", "mouse up 6.1 2.1"))
            {
                PartsDesignControl.PartsDesignControl control = form.GetDesignControl();
                control.Execute("Get Perimeter Length");
                // The perimeter is 6 for the 2 by 1 rectangle plus 2π for the ellipse, whose
                // radius is 1, checked to 1 decimal place.
                Assert.Equal(6 + 2 * Math.PI, (double)control.GetPerimeter(), 1);
                OperationGetDrawingDimensions.Dimensions size = new OperationGetDrawingDimensions.Dimensions(0, 0);
                control.Execute("Get Dimensions", size);
                // The two shapes span x 1 to 6 and y 1 to 3, so the dimensions are 5 by 2.
                Assert.Equal(new[] { 5f, 2f }, new[] { size.Width, size.Height });
                ArrayList items = new ArrayList();
                control.Execute("Gather Drawing Items", items);
                // The gathered items match the entities in the same order.
                Assert.Equal(Entities(form), items.Cast<Entity>());
                OperationCheckPatternFeatures.PatternFeatures features = new OperationCheckPatternFeatures.PatternFeatures();
                control.Execute("Check Pattern Features", features);
                // Only the hood mark set above is present, so the hood is curveable and the edges
                // are not wrappable.
                Assert.True(features.HoodCurveable);
                Assert.False(features.EdgesWrappable);
            }
        }

        [Fact]
        public void ArtworkLayoutKeepsTheArtworkPlacementApartFromTheEntityPlacement()
        {
            using (DrawingForm form = Open(ControlTests.Rectangle, "Toggle Artwork Layout", "Select All", "Rotate | float 90"))
            {
                PartsDesignControl.PartsDesignControl control = form.GetDesignControl();
                Assert.Equal(PositionTransformMode.Artwork, control.GetArtworkLayoutMode());
                Func<RectangleF> bounds = () => Entities(form).Single().GetBoundingRectangle(true);
                // In artwork mode a 90° turn about the centre (2, 1.5) turns the 2 by 1 box into 1
                // by 2 at (1.5, 0.5).
                AssertBounds(1.5f, 0.5f, 1, 2, bounds());
                Run(form, "Toggle Artwork Layout");
                Assert.Equal(PositionTransformMode.Entity, control.GetArtworkLayoutMode());
                // In entity mode the box is the unturned one, so the turn changed only the artwork
                // placement.
                AssertBounds(1, 1, 2, 1, bounds());
                Run(form, "Move To Artwork Position");
                // Moving to the artwork position gives the entity the turned placement.
                AssertBounds(1.5f, 0.5f, 1, 2, bounds());
                Run(form, "Reset Artwork Position", "Toggle Artwork Layout", "Toggle Artwork Layout");
                // After a reset and a toggle in and out, the box is back to the unturned 2 by 1 at
                // (1, 1).
                AssertBounds(1, 1, 2, 1, bounds());
            }
        }

        [Fact]
        public void MarkArtworkPositionTakesTheEntityPlacementAndUndoes()
        {
            using (DrawingForm form = Open(ControlTests.Rectangle, "Select All", "Rotate | float 90"))
            {
                Entity e = Entities(form).Single();
                // PointF is a struct, so this keeps the old value for the check after undo.
                PointF artwork = e.ArtworkVector;
                Run(form, "Mark Artwork Position");
                // Marking copies the entity placement into the artwork placement; the turn made
                // the two differ before.
                Assert.Equal(e.EntityVector, e.ArtworkVector);
                Assert.NotEqual(artwork, e.ArtworkVector);
                Run(form, "undo");
                Assert.Equal(artwork, e.ArtworkVector);
            }
        }

        [Fact]
        public void GraphicsAssetFlagIsSetOnTheSelectionAndChecked()
        {
            using (DrawingForm form = Open(ControlTests.Rectangle, Ellipse, "Select All", "Set Graphics Asset Byte | bool true"))
            {
                PartsDesignControl.PartsDesignControl control = form.GetDesignControl();
                // The flag is bit 0 of AppByte2, set on both selected shapes.
                Assert.All(Entities(form), e => Assert.Equal(1, e.AppByte2 & 1));
                ArrayList result = new ArrayList();
                control.Execute("All Graphics Selected", result);
                // When every shape carries the flag, the query adds a single "pass".
                Assert.Equal(new[] { "pass" }, result.Cast<string>());
                Run(form, "Set Graphics Asset Byte | bool false");
                result.Clear();
                control.Execute("All Graphics Selected", result);
                // With the flag cleared, the query adds one "fail" for each of the two shapes.
                Assert.Equal(new[] { "fail", "fail" }, result.Cast<string>());
            }
        }
    }
}
