/*
 * Runs the drawing control's selecting, drawing, editing and arranging jobs on a drawing window
 * and checks what each job leaves in the drawing. Each test opens a form from script lines with
 * Open, feeds it more lines with Run, and disposes it at the end of its using block. The helpers
 * below read back the drawing, its selection and rounded item corners. Most tests then run undo
 * and check that the change comes back out. The class belongs to the Window collection, so xUnit
 * runs it one test at a time with the other tests in that collection.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using PartsDesignControl;
using PartsDesignControl.Command;
using PartsDesignControl.DrawingItems;
using PartsDesignControl.Operation;
using PartsDesignControl.Operation.Font;
using Xunit;
using static DAP.Tests.ControlTests;

namespace DAP.Tests
{
    /// <summary>
    /// The drawing control's selecting, drawing, editing and arranging jobs, run on a drawing window's control as the
    /// example drives it. Covered elsewhere: New Pointer selecting and dragging, Draw Rectangle, Rotate by an angle
    /// (ControlTests), Draw Ellipse, UnGroup (OperationBasesTests), Copy and Paste (ImportExportTests), Mirror Selection
    /// (ProductionTests), Scale (PatternCustomisationTests).
    /// </summary>
    [Collection(Window)]
    public class EditJobsTests
    {
        /// <summary>An ellipse from (4, 2) to (6, 4), drawn with the mouse.</summary>
        private const string Ellipse = "tool Draw Ellipse\nmouse down 4 2\nmouse move 6 4\nmouse up 6 4";

        /// <summary>A 1 x 1 square from (9, 5) to (10, 6), drawn with the mouse.</summary>
        private const string Square = "tool Draw Rectangle\nmouse down 9 5\nmouse move 10 6\nmouse up 10 6";

        /// <summary>Takes the right side out of the rectangle: its segment clicked in edit mode, deleted in designer mode.</summary>
        private const string OpenRightSide = "Select All\nSet Drawing Mode | DrawingModes IsDesigner | bool true\nSet Drawing Mode | DrawingModes EditMode | bool true\n"
            + "tool New Pointer\nmouse down 3 1.5\nmouse up 3 1.5\nDelete Open Entity";

        /// <summary>
        /// Reads the drawing behind the form's design control afresh on each call, so it follows
        /// whatever the control currently holds.
        /// </summary>
        private static Drawing D(DrawingForm form) => form.GetDesignControl().GetDrawing();

        /// <summary>
        /// Maps each selection item back to the drawing item it stands for, in selection order,
        /// because the tests compare these lists element by element; Cast throws if the selection
        /// holds anything that is not a SelectionItem.
        /// </summary>
        private static List<DrawingItem> Selected(DrawingForm form) => D(form).GetSelection().Cast<SelectionItem>().Select(i => i.GetItem()).ToList();

        /// <summary>The lower left corner of the item's bounds, to a thousandth.</summary>
        private static PointF Corner(DrawingItem e) => Round(e.GetBoundingRectangle().Location);

        /// <summary>
        /// Rounds each coordinate to three decimals so float noise from moves and transforms does
        /// not break exact equality, e.g. 1.9999999 becomes 2; Math.Round rounds exact midpoints to
        /// the even digit.
        /// </summary>
        private static PointF Round(PointF p) => new PointF((float)Math.Round(p.X, 3), (float)Math.Round(p.Y, 3));

        [Fact]
        public void SelectAllSelectAllVisibleAndDeselectInvisible()
        {
            using (DrawingForm form = Open(ControlTests.Rectangle, Ellipse))
            {
                List<Entity> shapes = Entities(form);
                // Hides the ellipse, the second entity drawn, from the artwork while leaving it in
                // the drawing.
                shapes[1].DisplayInArtwork = false;
                // Only the rectangle is visible, so only it is picked.
                Run(form, "Select All Visible");
                Assert.Equal(new[] { shapes[0] }, Selected(form));
                // Select All ignores visibility and takes both shapes, in drawing order.
                Run(form, "Select All");
                Assert.Equal(shapes, Selected(form));
                // Drops the hidden ellipse again, leaving only the rectangle.
                Run(form, "Deselect Invisible");
                Assert.Equal(new[] { shapes[0] }, Selected(form));
            }
        }

        [Fact]
        public void EntityPointerTogglesTheClickedShapeAndBoxesIn()
        {
            // (5, 3) is the centre of the ellipse from (4, 2) to (6, 4) and lies outside the
            // rectangle from (1, 1) to (3, 2), so the first click picks only the ellipse.
            using (DrawingForm form = Open(ControlTests.Rectangle, Ellipse, "tool Entity Pointer", "mouse down 5 3", "mouse up 5 3"))
            {
                List<Entity> shapes = Entities(form);
                Assert.Equal(new[] { shapes[1] }, Selected(form));
                // A second click on the same shape takes it back out of the selection.
                Run(form, "mouse down 5 3", "mouse up 5 3");
                Assert.Empty(Selected(form));
                // A drag from (0.5, 0.5) to (7, 5) boxes in both shapes, so both end up selected.
                Run(form, "mouse down 0.5 0.5", "mouse move 7 5", "mouse up 7 5");
                Assert.Equal(shapes, Selected(form));
            }
        }

        [Fact]
        public void MoveEntityDragsTheSelection()
        {
            // The drag passes through (3, 2), but only its end counts: going from (2, 1.5) to (3,
            // 1) is a net move of (1, -0.5).
            using (DrawingForm form = Open(ControlTests.Rectangle, Ellipse, "Select All", "tool Move Entity", "mouse down 2 1.5", "mouse move 3 2", "mouse move 3 1", "mouse up 3 1"))
            {
                List<Entity> shapes = Entities(form);
                // The rectangle's corner (1, 1) becomes (2, 0.5) and the ellipse's corner (4, 2)
                // becomes (5, 1.5).
                Assert.Equal(new[] { new PointF(2, 0.5f), new PointF(5, 1.5f) }, shapes.Select(Corner));
                Run(form, "undo");
                // One undo puts both shapes back, so the whole drag is a single undo step.
                Assert.Equal(new[] { new PointF(1, 1), new PointF(4, 2) }, shapes.Select(Corner));
            }
        }

        [Fact]
        public void DrawRectangleRoundsTheCornersWhenAsked()
        {
            // A static session setting that makes Draw Rectangle round the corners; the finally
            // block turns it off again so later tests in the collection draw square corners.
            RoundedRectangleSettings.SessionRadiusEdgesEnabled = true;
            try
            {
                using (DrawingForm form = Open(ControlTests.Rectangle))
                {
                    Entity rounded = Entities(form).Single();
                    AssertBounds(1, 1, 2, 1, rounded.GetBoundingRectangle());
                    // Each of the four corners is replaced by two vertices, which gives 8.
                    Assert.Equal(8, rounded.VertexCount);
                    // The bottom side now starts 0.15 in from the corner (1, 1).
                    Assert.Equal(new PointF(1.15f, 1), Round(rounded.GetVertexAtPosition(1).Position));
                    // Undo takes away the whole rounded rectangle, not just its rounding.
                    Run(form, "undo");
                    Assert.Empty(Entities(form));
                }
            }
            finally
            {
                RoundedRectangleSettings.SessionRadiusEdgesEnabled = false;
            }
        }

        [Fact]
        public void InstructionArrowAndLabelArePlacedWithTheMouse()
        {
            // The arrow is dragged from (1, 1) to (4, 1); the label is placed by a single click at
            // (2, 3).
            using (DrawingForm form = Open("tool Draw Instruction Arrow", "mouse down 1 1", "mouse move 4 1", "mouse up 4 1",
                "tool Add Label", "mouse down 2 3", "mouse up 2 3"))
            {
                DirectionArrow arrow = D(form).DrawingItems.OfType<DirectionArrow>().Single();
                // The arrow's two vertices are exactly the press and release points.
                Assert.Equal(new[] { new PointF(1, 1), new PointF(4, 1) }, arrow.myVerticies.Select(v => Round(v.Position)));
                Label label = D(form).DrawingItems.OfType<Label>().Single();
                Assert.Equal(new PointF(2, 3), Round(label.GetCenterPosition()));
                // A new label's text is the clicked position to three decimals, with inch marks.
                Assert.Equal("(2.000\", 3.000\")", label.Text);
            }
        }

        [Fact]
        public void RenderStringTurnsTextIntoGroupedOutlines()
        {
            // Renders the text "DO" in DejaVu Sans at the point (1, 1), giving a single group of
            // outlines.
            using (DrawingForm form = Open("Render String | string DO | font DejaVu Sans | float 1 | int 0 | point 1,1"))
            {
                // Each letter's hole and outer outline, closed along its curves and straight sides (a side after a curve too).
                Group text = D(form).DrawingItems.OfType<Group>().Single();
                List<Entity> outlines = text.GetEditables().Cast<Entity>().ToList();
                // There are four outlines: a hole and an outer outline for each of the two
                // letters.
                Assert.Equal(4, outlines.Count);
                // An outline has as many segments as vertices only when its last vertex joins back
                // to its first.
                Assert.All(outlines, e => Assert.True(e.IsClosed() && e.GetSegments().Count() == e.VertexCount));
                // Each letter's hole comes before its outer outline, so index 1 is the D's outline
                // and index 3 is the O's.
                RectangleF d = outlines[1].GetBoundingRectangle(), o = outlines[3].GetBoundingRectangle();
                // The text starts right of x = 1, the letters do not overlap, and each hole lies
                // inside its own letter.
                Assert.True(d.Left > 1 && d.Right < o.Left && d.Contains(outlines[0].GetBoundingRectangle()) && o.Contains(outlines[2].GetBoundingRectangle()));
                // The D is 0.91 high, checked to two decimal places.
                Assert.Equal(0.91f, d.Height, 2);
            }

            // Vertical text bent on an arc or ellipse stays upright: the foot of an L stays at the bottom, as on straight text.
            float Foot(TextPathShape shape)
            {
                // Each path shape gets its own empty form, so the three renderings never share a
                // drawing.
                using (DrawingForm form = Open())
                {
                    // Runs the job with a parameter object rather than a script line; with
                    // 100-inch radii the arc and the ellipse curve only gently across one letter.
                    form.GetDesignControl().Execute("Render String", new TextRenderParameters { Text = "L", FontFamily = new FontFamily("DejaVu Sans"), VerticalText = true, PathShape = shape, ArcRadiusInches = 100, EllipseRadiusXInches = 100, EllipseRadiusYInches = 100 });
                    Entity l = Entities(form).Single();
                    RectangleF b = l.GetBoundingRectangle();
                    // Takes the vertex with the largest X, at the end of the L's foot, and gives
                    // its height above the bounds' smallest Y as a fraction of the letter's
                    // height; among equal X values, Last takes the last one.
                    return (l.myVerticies.OrderBy(v => v.Position.X).Last().Position.Y - b.Top) / b.Height;
                }
            }
            // On the arc and on the ellipse, the foot's relative height may differ from straight
            // text by at most 0.2 of the letter's height.
            Assert.InRange(Foot(TextPathShape.Arc) - Foot(TextPathShape.None), -0.2f, 0.2f);
            Assert.InRange(Foot(TextPathShape.Ellipse) - Foot(TextPathShape.None), -0.2f, 0.2f);
        }

        [Fact]
        public void DeleteSelectionCutAndHideTakeTheSelection()
        {
            // Deleting the whole selection leaves no entities, and undo brings both back.
            using (DrawingForm form = Open(ControlTests.Rectangle, Ellipse, "Select All", "Delete Selection"))
            {
                Assert.Empty(Entities(form));
                Run(form, "undo");
                Assert.Equal(2, Entities(form).Count);
                List<Entity> shapes = Entities(form);
                // Selects only vertex 1 of the rectangle, so the next delete works on one vertex
                // rather than on a whole shape.
                D(form).GetSelection().Add(shapes[0].GetVertexAtPosition(1).GetSelectionItem(), true);
                // After delete, undo, redo and undo again, the drawing holds the same two entities
                // as at the start.
                Run(form, "Delete Selection", "undo", "redo", "undo");
                Assert.Equal(shapes, Entities(form));
                // Cut takes both shapes out of the drawing.
                Run(form, "Select All", "Cut");
                Assert.Empty(Entities(form));
                // Paste puts the cut shapes back as two entities.
                Run(form, "Paste");
                Assert.Equal(2, Entities(form).Count);
                // The two undos reverse the paste and then the cut, so two entities remain.
                Run(form, "undo", "undo");
                Assert.Equal(2, Entities(form).Count);
                // Hide empties the selection but keeps both shapes in the drawing.
                Run(form, "Select All", "Hide");
                Assert.Empty(Selected(form));
                Assert.Equal(2, Entities(form).Count);
                // After Clear All, undo brings nothing back, and the drawing stays without items.
                Run(form, "Clear All", "undo");
                Assert.Empty(D(form).DrawingItems);
            }
        }

        [Fact]
        public void GroupJoinsTheSelectionAndUndoSplitsIt()
        {
            using (DrawingForm form = Open(ControlTests.Rectangle, Ellipse, "Select All", "Group"))
            {
                Group g = D(form).DrawingItems.OfType<Group>().Single();
                // Editables keep drawing order, so index 1 is the ellipse.
                Entity ellipse = (Entity)g.GetEditables()[1];
                Assert.Equal(2, g.GetEditables().Count);
                // The helper maps the ellipse back to the group that holds it.
                Assert.Same(g, GroupHelper.GetGroupContainingEntity(D(form), ellipse));
                // A hit at the ellipse's centre (5, 3) returns the group as a whole, not the
                // ellipse.
                Assert.Same(g.GetSelectionItem(), g.HitTest(5, 3));
                // Undo removes the group and returns both shapes to the top level.
                Run(form, "undo");
                Assert.Empty(D(form).DrawingItems.OfType<Group>());
                Assert.Equal(2, Entities(form).Count);
                // Once the shapes are ungrouped, no group holds the ellipse, and the helper
                // returns null.
                Assert.Null(GroupHelper.GetGroupContainingEntity(D(form), ellipse));
            }
        }

        [Fact]
        public void GroupOptimallyRegroupsHolesWithTheirBumper()
        {
            // Draws the rectangle, the ellipse and the 1 x 1 square, in that order.
            using (DrawingForm form = Open(ControlTests.Rectangle, Ellipse, Square))
            {
                // Registers two coverages by id; the rectangle gets bumper (1) and the ellipse
                // gets fog hole (2), while the square keeps no coverage.
                form.GetDesignControl().SetCoverages(new[] { new Coverage(1, "Bumper", "B"), new Coverage(2, "Fog Hole", "H") });
                List<Entity> shapes = Entities(form);
                shapes[0].CoverageId = 1;
                shapes[1].CoverageId = 2;
                // Group first puts all three shapes into one group, and Group Optimally then
                // regroups it.
                Run(form, "Select All", "Group", "Group Optimally");
                // Only the bumper and its hole stay together in a group.
                Assert.Equal(new[] { shapes[0], shapes[1] }, D(form).DrawingItems.OfType<Group>().Single().GetEditables());
                // The square comes out of the group on its own; guide entities are filtered out of
                // the top-level list.
                Assert.Equal(new[] { shapes[2] }, Entities(form).Where(e => !e.GuideEntity));
                // One undo restores the single group of all three shapes, so no entity stands at
                // the top level.
                Run(form, "undo");
                Assert.Equal(shapes, D(form).DrawingItems.OfType<Group>().Single().GetEditables());
                Assert.Empty(Entities(form));
            }
        }

        /// <summary>The rectangle (1, 1, 2, 1), the ellipse (4, 2, 2, 2) and the square (9, 5, 1, 1) selected: where the job puts their corners.</summary>
        [Theory]
        [InlineData("Align Selection Left", 1, 1, 1, 2, 1, 5)]
        [InlineData("Align Selection Right", 8, 1, 8, 2, 9, 5)]
        [InlineData("Align Selection Top", 1, 5, 4, 4, 9, 5)]
        [InlineData("Align Selection Bottom", 1, 1, 4, 1, 9, 1)]
        [InlineData("Align Selection Middle", 1, 3, 4, 2.5f, 9, 3)]
        [InlineData("Align Selection Horizontal Center", 4.5f, 1, 4.5f, 2, 5, 5)]
        [InlineData("Distribute Horizontal", 1, 1, 5, 2, 9, 5)]
        [InlineData("Distribute Vertical", 1, 1, 4, 2.5f, 9, 5)]
        [InlineData("Flip Horizontal", 8, 1, 5, 2, 1, 5)]
        [InlineData("Flip Vertical", 1, 5, 4, 3, 9, 1)]
        public void ArrangingJobsMoveEachSelectedShapeAndUndo(string job, float rx, float ry, float ex, float ey, float sx, float sy)
        {
            // The three shapes span x 1 to 10 and y 1 to 6. For example, Align Right moves the
            // right edges to 10, giving x 8, 8 and 9. Distribute Horizontal leaves 9 - 3 - 2 = 4
            // free between the rectangle's right side and the square's left side, so the ellipse
            // starts at 3 + 2 = 5. Flip Vertical mirrors about y 3.5, so the ellipse's span 2 to 4
            // becomes 3 to 5.
            using (DrawingForm form = Open(ControlTests.Rectangle, Ellipse, Square, "Select All", job))
            {
                List<Entity> shapes = Entities(form);
                // Corners come in drawing order: rectangle, ellipse, square.
                Assert.Equal(new[] { new PointF(rx, ry), new PointF(ex, ey), new PointF(sx, sy) }, shapes.Select(Corner));
                // The sizes stay 2 x 1, 2 x 2 and 1 x 1, since every job here only moves or
                // mirrors shapes.
                Assert.Equal(new[] { new SizeF(2, 1), new SizeF(2, 2), new SizeF(1, 1) }, shapes.Select(e => new SizeF(Round((PointF)e.GetBoundingRectangle().Size))));
                // A single undo puts all three shapes back.
                Run(form, "undo");
                Assert.Equal(new[] { new PointF(1, 1), new PointF(4, 2), new PointF(9, 5) }, shapes.Select(Corner));
            }
        }

        [Fact]
        public void DeleteOpenEntityTakesTheSelectedSegmentOut()
        {
            // This is the rectangle from (1, 1) to (3, 2), with its right side clicked at (3, 1.5)
            // and deleted.
            using (DrawingForm form = Open(ControlTests.Rectangle, OpenRightSide))
            {
                Entity open = Entities(form).Single();
                Assert.False(open.IsClosed());
                // The open outline starts at the top right (3, 2), runs left, down and right, and
                // ends at the bottom right (3, 1), so the side at x = 3 is gone.
                Assert.Equal(new[] { new PointF(3, 2), new PointF(1, 2), new PointF(1, 1), new PointF(3, 1) }, open.myVerticies.Select(v => Round(v.Position)));
                Run(form, "undo");
                Assert.True(Entities(form).Single().IsClosed());
                // Adds a two-vertex vertical line at x = 5, away from the rectangle, so the next
                // Select All includes it.
                Entity line = new Entity(form.GetDesignControl());
                line.AddVertex(new Vertex(line, 5, 1));
                line.AddVertex(new Vertex(line, 5, 2));
                D(form).Add(line);
                D(form).AddEditable(line);
                // Opening the rectangle again must leave the line alone.
                Run(form, OpenRightSide);
                Assert.Contains(line, Entities(form));
                // Two corners deleted leave two points: the outline goes, comes back on undo and goes again on redo.
                Entity opened = Entities(form).Single(e => e != line);
                D(form).GetSelection().Add(opened.GetVertexAtPosition(0).GetSelectionItem(), true);
                D(form).GetSelection().Add(opened.GetVertexAtPosition(1).GetSelectionItem(), true);
                Run(form, "Delete Open Entity");
                Assert.Equal(new[] { line }, Entities(form));
                Run(form, "undo");
                Assert.Contains(opened, Entities(form));
                Run(form, "redo");
                Assert.Equal(new[] { line }, Entities(form));
            }
        }

        [Fact]
        public void RemoveSinglePointEntityTakesOutEntitiesWithoutAPosition()
        {
            using (DrawingForm form = Open(ControlTests.Rectangle))
            {
                // An entity with no vertices whose position is NaN on both axes.
                Entity stray = new Entity(form.GetDesignControl());
                stray.EntityPosition = new PointF(float.NaN, float.NaN);
                D(form).Add(stray);
                // The job removes this stray entity and leaves the rectangle.
                Run(form, "Remove Single Point Entity");
                Assert.DoesNotContain(stray, Entities(form));
                Assert.Single(Entities(form));
            }
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void CopyAndFlipRightClosesAnOpenOutlineWithItsMirrorImage(bool grouped)
        {
            // Opens the rectangle's right side as OpenRightSide does, then switches edit mode off.
            using (DrawingForm form = Open(ControlTests.Rectangle, OpenRightSide, "Set Drawing Mode | DrawingModes EditMode | bool false"))
            {
                // In the grouped case the open outline is moved into a group of its own, which
                // replaces it at the top level.
                if (grouped)
                {
                    Entity open = Entities(form).Single();
                    Selection member = new Selection();
                    member.Add(open.GetSelectionItem(), true);
                    D(form).Remove(open);
                    D(form).Add(new Group(member));
                }
                // When grouped, a click at (1, 1.5) on the left side picks the outline instead of
                // Select All.
                Run(form, grouped ? "tool New Pointer\nmouse down 1 1.5\nmouse up 1 1.5" : "Select All", "Copy And Flip Right");
                // SelectMany over each item's editables finds the one entity, whether it stands at
                // the top level or inside the group.
                Entity closed = D(form).DrawingItems.SelectMany(i => i.GetEditables()).OfType<Entity>().Single();
                Assert.True(closed.IsClosed());
                // Mirroring across the open side at x = 3 adds the span 3 to 5, so the closed
                // outline runs from 1 to 5: 4 wide and 1 high.
                AssertBounds(1, 1, 4, 1, closed.GetBoundingRectangle());
            }
        }

        [Fact]
        public void CopyAndArrangeMirrorsTheSelectionAboutTheClickedShape()
        {
            // Selects the rectangle with a click at (2, 1.5), then clicks the ellipse's centre (5,
            // 3) with Copy And Arrange.
            using (DrawingForm form = Open(ControlTests.Rectangle, Ellipse, "tool New Pointer", "mouse down 2 1.5", "mouse up 2 1.5", "tool Copy And Arrange", "mouse down 5 3", "mouse up 5 3"))
            {
                // The rectangle's span 1 to 3 is mirrored about x = 5 into a copy from 7 to 9,
                // with corner (7, 1); sorting by X keeps the check independent of where the copy
                // lands in drawing order.
                Assert.Equal(new[] { new PointF(1, 1), new PointF(4, 2), new PointF(7, 1) }, Entities(form).Select(Corner).OrderBy(p => p.X));
                // The tool hands back to New Pointer after one placement.
                Assert.Equal("New Pointer", form.GetDesignControl().GetCurrentTool());
                // Undo removes the copy.
                Run(form, "undo");
                Assert.Equal(2, Entities(form).Count);
            }
        }

        [Fact]
        public void MovePreciseIncrementalMoveAndArrowKeysMoveTheSelection()
        {
            using (DrawingForm form = Open(ControlTests.Rectangle, "Select All"))
            {
                Entity e = Entities(form).Single();
                // Moves the selection so that its top-right corner lands on (5, 5), which puts the
                // 2 x 1 rectangle's corner at (3, 4).
                form.GetDesignControl().Execute("Move Precise", new MoveProperties(SelectionMovePoint.TopRight, SelectionMoveType.Absolute, 5, 5));
                Assert.Equal(new PointF(3, 4), Corner(e));
                // This incremental move shifts the rectangle 1 to the left, to (2, 4).
                Run(form, "Incremental Move | float 0.5 | int 2 | string Left");
                Assert.Equal(new PointF(2, 4), Corner(e));
                // The arrow-key step is read from the control rather than assumed.
                float step = form.GetDesignControl().GetNudgeIncrement();
                // Shift+Up moves the selection 10 steps up, and Right moves it one step right.
                Run(form, "key Up Shift", "key Right");
                Assert.Equal(Round(new PointF(2 + step, 4 + 10 * step)), Corner(e));
                // Each of the four moves is its own undo step, so four undos return the corner to
                // (1, 1).
                Run(form, "undo", "undo", "undo", "undo");
                Assert.Equal(new PointF(1, 1), Corner(e));
            }
        }

        [Fact]
        public void RotateToolTurnsTheSelectionAsDraggedAroundItsCentre()
        {
            // The rectangle's centre is (2, 1.5). The press at (4, 1.5) lies straight right of it
            // and the release at (2, 3.5) straight above it, which makes a 90 degree turn; the
            // move through (4, 2) does not count.
            using (DrawingForm form = Open(ControlTests.Rectangle, "Select All", "tool Rotate", "mouse down 4 1.5", "mouse move 4 2", "mouse move 2 3.5", "mouse up 2 3.5"))
            {
                // Turned a quarter, the 2 x 1 rectangle becomes 1 x 2 about the same centre, so
                // its corner is (1.5, 0.5).
                AssertBounds(1.5f, 0.5f, 1, 2, Entities(form).Single().GetBoundingRectangle());
                Run(form, "undo");
                AssertBounds(1, 1, 2, 1, Entities(form).Single().GetBoundingRectangle());
            }
        }

        [Fact]
        public void ScalingSelectionSelectsOnlyTheClickedShape()
        {
            // After Select All, a click on the ellipse's centre with Scaling Selection leaves only
            // the ellipse selected.
            using (DrawingForm form = Open(ControlTests.Rectangle, Ellipse, "Select All", "tool Scaling Selection", "mouse down 5 3", "mouse up 5 3"))
            {
                Assert.Equal(new[] { Entities(form)[1] }, Selected(form));
                // A click on empty ground at (8, 1) clears the selection.
                Run(form, "mouse down 8 1", "mouse up 8 1");
                Assert.Empty(Selected(form));
            }
        }

        [Fact]
        public void AutoZOrderPutsSmallerShapesInFront()
        {
            // The bounding areas are: square 1, rectangle 2, ellipse 4.
            using (DrawingForm form = Open(ControlTests.Rectangle, Ellipse, Square))
            {
                List<Entity> shapes = Entities(form);
                Run(form, "Auto ZOrder");
                // Auto ZOrder orders the shapes square, rectangle, ellipse, smallest first.
                Assert.Equal(new[] { shapes[2], shapes[0], shapes[1] }, Entities(form));
                Run(form, "undo");
                Assert.Equal(shapes, Entities(form));
            }
        }
    }
}
