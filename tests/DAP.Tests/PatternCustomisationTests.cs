/*
 * Tests pattern customisation jobs and the ribbon's edit commands on a drawing window's control.
 * Shapes go straight into the drawing through Rect, whose edges can carry the VertexType marks the
 * jobs look for. Results are read back as compact text from Shapes and Shape, so a single string
 * comparison covers vertex counts, curves, openness and bounds. Jobs run as script lines, as the
 * current operation's AdditionalInput calls, or as command objects passed to "Execute Command".
 * Most tests then undo and compare against the text taken before the job; RibbonCommands yields
 * factories that build each command only once the theory has opened a form.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using PartsDesignControl;
using PartsDesignControl.Command;
using PartsDesignControl.Command.VariableGeometry;
using PartsDesignControl.Command.VariableGeometry.WrapEdge;
using PartsDesignControl.Operation.VertexOps;
using Xunit;
using static DAP.Tests.ControlTests;

namespace DAP.Tests
{
    /// <summary>
    /// Pattern customisation (cut-down, hood arc, visor, bumper, wrap edge, carving, precise scale) and the edit commands
    /// DAP's ribbon runs through "Execute Command", on a drawing window's control as the example drives it.
    /// </summary>
    [Collection(Window)]
    public class PatternCustomisationTests
    {
        /// <summary>A w x h rectangle from (x, y), in the drawing as an opened pattern brings it: edges left, top, right, bottom marked by <paramref name="marks"/> (null: a line).</summary>
        private static Entity Rect(DrawingForm form, float x, float y, float w, float h, params VertexType[] marks)
        {
            PartsDesignControl.PartsDesignControl control = form.GetDesignControl();
            Entity e = new Entity(control);
            // Vertices go bottom left, top left, top right, bottom right, so the edge from vertex
            // i to vertex i + 1 is the left, top, right and then bottom side, matching the order
            // of the marks.
            foreach (PointF p in new[] { new PointF(x, y), new PointF(x, y + h), new PointF(x + w, y + h), new PointF(x + w, y) })
                e.AddVertex(new Vertex(e, p.X, p.Y));
            // Joins the last vertex back to the first, which makes the bottom edge.
            e.Loop();
            for (int i = 0; i < marks.Length; i++)
                if (marks[i] != null)
                    (e.GetVertexAtPosition(i).EgressType, e.GetVertexAtPosition((i + 1) % 4).IngressType) = (marks[i], marks[i]);
            control.GetDrawing().Add(e);
            control.GetDrawing().AddEditable(e);
            return e;
        }

        /// <summary>The drawing's items front to back: vertex and curve counts ("g" a guide, "o" open) and bounds, groups in brackets.</summary>
        private static string Shapes(DrawingForm form) => string.Join(" ", form.GetDesignControl().GetDrawing().DrawingItems.Select(Shape));

        private static string Shape(DrawingItem di)
        {
            // Groups are written as their members' text in brackets, recursing into nested groups.
            if (di is Group g)
                return "[" + string.Join(" ", g.GetEditables().Select(Shape)) + "]";
            // Items other than entities, such as markers, show as their type name.
            if (!(di is Entity e))
                return di.GetType().Name;
            RectangleF r = e.GetBoundingRectangle(true);
            // A vertex counts as a curve when its egress type is a curve, so a rectangle with one
            // curved mark reads 1c.
            int curves = Enumerable.Range(0, e.VertexCount).Count(i => e.GetVertexAtPosition(i).EgressType.IsCurve);
            // Invariant formatting keeps "." as the decimal point under any culture, and 0.##
            // drops trailing zeros; for example, a 20 x 10 guide with one curve reads
            // g4v1c(0,0,20,10).
            return FormattableString.Invariant($"{(e.GuideEntity ? "g" : "")}{e.VertexCount}v{curves}c{(e.IsClosed() ? "" : "o")}({r.X:0.##},{r.Y:0.##},{r.Width:0.##},{r.Height:0.##})");
        }

        /// <summary>
        /// Returns the control's current operation, through which tests send a tool its extra
        /// inputs.
        /// </summary>
        private static global::PartsDesignControl.Operation.Operation Tool(DrawingForm form) => form.GetDesignControl().GetCurrentOperation();

        [Fact]
        public void CustomizePatternCutsArcsRoundsAndWrapsAsOneUndo()
        {
            using (DrawingForm form = Open())
            {
                // A 20 x 10 rectangle whose top is marked as a hood edge and whose right side is
                // marked as an outward line; the other edges are plain.
                Rect(form, 0, 0, 20, 10, null, VertexType.CurveHood, VertexType.LineOutward);
                string before = Shapes(form);
                // Runs every customisation in one job; the whole change must come back out with a
                // single undo.
                Run(form, "Customize Pattern | float 1 | float 2 | float 0.5 | int 0 | bool true | float 0.25");
                Entity part = Entities(form).Single(e => !e.GuideEntity);
                // The untouched outline stays as a guide, still with its one curved hood edge.
                Assert.Equal("g4v1c(0,0,20,10)", Shape(Entities(form).Single(e => e.GuideEntity)));
                // Cut 1.02 below the hood mark, then an arc 2.02 deep under that, the corners rounded, the right edge wrapped 0.5 out.
                Assert.Equal(new[] { false, false, true, true, false }, new[] { new PointF(10, 9.2f), new PointF(10, 7.1f), new PointF(10, 6.8f), new PointF(20.4f, 5), new PointF(0.03f, 8.95f) }.Select(part.IsInComplexPolygon));
                Run(form, "undo");
                Assert.Equal(before, Shapes(form));
            }
        }

        [Theory]
        [InlineData("Cut Down | float 2", 8.1f, 7.9f)]
        [InlineData("Arc Trailing Edge", 5.1f, 4.9f)]
        public void TrailingEdgeIsCutUnderTheHoodMark(string line, float cut, float kept)
        {
            using (DrawingForm form = Open())
            {
                // The 20 x 10 rectangle with its top, at y = 10, marked as a hood edge.
                Rect(form, 0, 0, 20, 10, null, VertexType.CurveHood);
                string before = Shapes(form);
                Run(form, line);
                // At x = 10 the point just above the cut must be outside and the point just below
                // it inside: Cut Down 2 cuts near y = 10 - 2 = 8, and the arc trailing edge cuts
                // near y = 5.
                Assert.False(Entities(form).Single().IsInComplexPolygon(new PointF(10, cut)));
                Assert.True(Entities(form).Single().IsInComplexPolygon(new PointF(10, kept)));
                Run(form, "undo");
                Assert.Equal(before, Shapes(form));
            }
        }

        [Fact]
        public void TrailingEdgeCutKeepsAPieceLyingOnTheHood()
        {
            using (DrawingForm form = Open())
            {
                Rect(form, 0, 0, 20, 10, null, VertexType.CurveHood);
                // A 4 x 3 piece from (5, 6) to (9, 9), which crosses the cut line at y = 8.
                Rect(form, 5, 6, 4, 3);
                Run(form, "Cut Down | float 2");
                // The piece keeps its part below the cut at 8, and the hood is notched around it.
                Assert.Equal("8v5c(0,0,20,8) 4v1c(5,6,4,2)", Shapes(form));
            }
        }

        [Fact]
        public void VisorCutDownFollowsItsInputsAndDrags()
        {
            using (DrawingForm form = Open())
            {
                // A plain 10 x 4 rectangle, selected before the tool starts.
                Rect(form, 0, 0, 10, 4);
                Run(form, "Select All", "tool Visor Cut Down");
                Tool(form).AdditionalInput("Initialize");
                Tool(form).AdditionalInput("SetCutDownSize", 1f);
                // The cut line 1 below the top (curved 3 by default, drawn 3/4 of that), its end and control point markers.
                Assert.StartsWith("4v0c(0,0,10,4) 2v1co(0,0.75,10,2.25) 4v4c", Shapes(form));
                // Cancel removes the preview shapes and leaves the rectangle as it was.
                Tool(form).AdditionalInput("Cancel");
                Assert.Equal("4v0c(0,0,10,4)", Shapes(form));
                // The tool still takes inputs after Cancel: a drop of 2, reversed, bows the line
                // above y = 3 by 3/4 of 2, so it spans y 3 to 4.5.
                Tool(form).AdditionalInput("SetCurveDrop", 2f);
                Tool(form).AdditionalInput("ReverseCurve", true);
                Assert.Equal("2v1co(0,3,10,1.5)", Shapes(form).Split(' ')[1]);
                // Made straight and then dragged from (5, 3) to (5, 2.5), the line lies flat at y
                // = 2.5.
                Tool(form).AdditionalInput("IsCurved", false);
                Run(form, "mouse down 5 3", "mouse move 5 2.5", "mouse up 5 2.5");
                Assert.Equal("2v1co(0,2.5,10,0)", Shapes(form).Split(' ')[1]);
                // Accept trims the rectangle to 2.5 high and leaves no preview shapes behind.
                Tool(form).AdditionalInput("Accept");
                Assert.Equal("4v1c(0,0,10,2.5)", Shapes(form));
                // After Accept the tool hands back to New Pointer.
                Assert.Equal("New Pointer", form.GetDesignControl().GetCurrentTool());
                // One undo restores the full 10 x 4 rectangle.
                Run(form, "undo");
                Assert.Equal("4v0c(0,0,10,4)", Shapes(form));
            }
        }

        [Fact]
        public void BumperCutterTrimsTheClickedBumperToItsCutLines()
        {
            using (DrawingForm form = Open())
            {
                // Coverage 7 marks the rectangle as a front bumper before the cutter is used on
                // it.
                form.GetDesignControl().SetCoverages(new[] { new Coverage(7, "Front Bumper", "FB") });
                Rect(form, 0, 0, 10, 4).CoverageId = 7;
                // The first click at (5, 2) picks the bumper, the click at (2, 2) sets the cut
                // line, and the click at 2.5 sets its bow.
                Run(form, "tool Bumper Cutter", "mouse down 5 2", "mouse up 5 2", "mouse move 2 2", "mouse down 2 2", "mouse up 2 2", "mouse move 2.5 2", "mouse down 2.5 2", "mouse up 2.5 2");
                // The two mirrored cut lines at x = 2 and 8, bowed in 0.5 by the last move: what lies outside them is cut away.
                Assert.Equal("6v6c(2.09,0,5.82,4)", Shapes(form));
                Run(form, "undo");
                Assert.Equal("4v0c(0,0,10,4)", Shapes(form));
            }
        }

        [Fact]
        public void WrapEdgeWrapsTheMarkedSegmentsWithAPreview()
        {
            using (DrawingForm form = Open())
            {
                PartsDesignControl.PartsDesignControl control = form.GetDesignControl();
                // The left rectangle's top is marked to wrap outward, and the right rectangle's
                // top is a hood edge.
                Rect(form, 0, 0, 10, 4, null, VertexType.LineOutward);
                Entity hood = Rect(form, 20, 0, 10, 4, null, VertexType.CurveHood);
                // Selects the hood's top segment before the tool starts.
                control.GetDrawing().GetSelection().Add(Segment(hood, 1).GetSelectionItem(), true);
                Run(form, "tool Wrap Edge");
                // Starting the Wrap Edge tool clears the selection.
                Assert.Equal(0, control.GetDrawing().GetSelection().Count());
                // Scanning the drawing for marked segments and grouping them into runs yields
                // exactly one run, which the command below wraps.
                OutlineSpan run = WrapEdgeSelectionGrouper.GroupIntoRuns(WrapEdgeMarkedSegmentScanner.FindMarkedSegments(control.GetDrawing())).Single();
                WrapEdgeCommand wrap = new WrapEdgeCommand(control.GetDrawing(), control, run, new WrapEdgeParams { Extension = 1, FilletRadius = 0.25f });
                // The preview is built before the command runs, and its bounds (0, 0, 10, 5) match
                // the rectangle after wrapping.
                RectangleF preview = wrap.BuildPreviewTabPath().GetBounds();
                control.Execute("Execute Command", wrap);
                // Only the outward-marked rectangle changes: its top rises by the extension 1 to y
                // = 5 and it gains vertices and curves, while the hood rectangle stays as drawn.
                Assert.Equal("10v7c(0,0,10,5) 4v1c(20,0,10,4)", Shapes(form));
                AssertBounds(0, 0, 10, 5, preview);
                Run(form, "undo");
                Assert.Equal("4v0c(0,0,10,4) 4v1c(20,0,10,4)", Shapes(form));
            }
        }

        [Fact]
        public void WrapEdgeFreePointsWrapsBetweenTwoPicks()
        {
            using (DrawingForm form = Open())
            {
                Rect(form, 0, 0, 10, 4);
                Run(form, "tool Wrap Edge Free Points");
                OutlineSpan span = null;
                ((OperationWrapEdgeFreePoints)Tool(form)).OnSpanReady = s => span = s;
                // Two picks on the top edge, at x = 2 and x = 8.
                Run(form, "mouse down 2 4", "mouse up 2 4", "mouse down 8 4", "mouse up 8 4");
                WrapEdgeCommand wrap = new WrapEdgeCommand(form.GetDesignControl().GetDrawing(), form.GetDesignControl(), span, new WrapEdgeParams { Extension = 1, FilletRadius = 0.25f }, allowCurveEndpoints: true);
                Assert.NotNull(wrap.BuildPreviewTabPath());
                form.GetDesignControl().Execute("Execute Command", wrap);
                // The picks leave a marker item in front of the wrapped 12-vertex outline, which
                // now reaches y = 5.
                Assert.Equal("WrapEdgeFreePointMarkerItem 12v7c(0,0,10,5)", Shapes(form));
                // Above the old top edge, x = 5 lies between the picks and is inside the tab; x =
                // 1 lies left of the first pick and is not.
                Assert.True(Entities(form).Single().IsInComplexPolygon(new PointF(5, 4.5f)));
                Assert.False(Entities(form).Single().IsInComplexPolygon(new PointF(1, 4.5f)));
            }
        }

        [Fact]
        public void SpansThatCannotBeWrappedAreReportedWithTheirReason()
        {
            using (DrawingForm form = Open())
            {
                PartsDesignControl.PartsDesignControl control = form.GetDesignControl();
                Entity hood = Rect(form, 0, 0, 10, 4, null, VertexType.CurveHood);
                Entity open = Rect(form, 20, 0, 10, 4);
                // Clearing vertex 3's egress and vertex 0's ingress removes the bottom edge, so
                // this outline is open.
                open.GetVertexAtPosition(0).IngressType = open.GetVertexAtPosition(3).EgressType = VertexType.None;
                List<WrapEdgeSkipReason> picks = new List<WrapEdgeSkipReason>();
                Run(form, "tool Wrap Edge Free Points");
                ((OperationWrapEdgeFreePoints)Tool(form)).OnPickRejected = picks.Add;
                // A pick on the hood's top and then one on the open rectangle's top are each
                // rejected, in that order.
                Run(form, "mouse down 5 4", "mouse up 5 4", "mouse down 25 4", "mouse up 25 4");
                Assert.Equal(new[] { WrapEdgeSkipReason.SpanTouchesWrapTag, WrapEdgeSkipReason.OutlineNotClosed }, picks.ToArray());

                // Builds a command over the top edge, from vertex 1 to vertex 2, with the given
                // extension.
                WrapEdgeCommand Wrap(Entity e, float extension) => new WrapEdgeCommand(control.GetDrawing(), control,
                    new OutlineSpan(e, new SpanEndpoint(1, 0, e.GetVertexAtPosition(1).Position), new SpanEndpoint(2, 0, e.GetVertexAtPosition(2).Position)), new WrapEdgeParams { Extension = extension });
                Assert.Equal(new[] { WrapEdgeSkipReason.SpanTouchesWrapTag }, Wrap(hood, 1).SkipReasons);
                // An open outline with extension 0 gets both reasons, in this order, and no
                // preview.
                Assert.Equal(new[] { WrapEdgeSkipReason.OutlineNotClosed, WrapEdgeSkipReason.ZeroOrNegativeExtension }, Wrap(open, 0).SkipReasons);
                Assert.Null(Wrap(open, 0).BuildPreviewTabPath());
                // A span lying inside the hood segment, and an inward span round the long way of a circle smaller than the extension.
                Assert.Equal(new[] { WrapEdgeSkipReason.SpanTouchesWrapTag }, new WrapEdgeCommand(control.GetDrawing(), control,
                    new OutlineSpan(hood, new SpanEndpoint(1, 0.25f, new PointF(2.5f, 4)), new SpanEndpoint(1, 0.75f, new PointF(7.5f, 4))), new WrapEdgeParams { Extension = 1 }, allowCurveEndpoints: true).SkipReasons);
                // A circle from (40, 0) to (42, 2): its radius of 1 is smaller than the inward
                // extension of 1.5 used below.
                Run(form, "tool Draw Ellipse", "mouse down 40 0", "mouse move 42 2", "mouse up 42 2");
                Entity circle = Entities(form).Last();
                PointF p = circle.GetVertexAtPosition(0).Position;
                Assert.Equal(new[] { WrapEdgeSkipReason.InwardOffsetFolds }, new WrapEdgeCommand(control.GetDrawing(), control,
                    new OutlineSpan(circle, new SpanEndpoint(0, 0.7f, p), new SpanEndpoint(0, 0.3f, p)), new WrapEdgeParams { Extension = 1.5f, Inward = true }, allowCurveEndpoints: true).SkipReasons);
            }
        }

        /// <summary>
        /// The 7-wide rectangle from x 1 to 8 splits as 0.5 + 3 + 3 + 0.5, and the strips are
        /// listed left to right.
        /// </summary>
        [Fact]
        public void CarveDrawingCutsTheSelectionIntoStrips()
        {
            // Each piece follows the rectangle's outline and the cut lines, 0.5 in from its left side and then every 3 in.
            using (DrawingForm form = Open("tool Draw Rectangle", "mouse down 1 1", "mouse move 8 4", "mouse up 8 4", "Select All", "Carve Drawing"))
                Assert.Equal("4v0c(1,1,0.5,3) 4v0c(1.5,1,3,3) 4v0c(4.5,1,3,3) 4v0c(7.5,1,0.5,3)", Shapes(form));
        }

        [Fact]
        public void SubtractorTakesTheSecondClickedEntityOutOfTheFirst()
        {
            using (DrawingForm form = Open())
            {
                Rect(form, 0, 0, 10, 4);
                // A 4 x 2 rectangle from (8, 1) to (12, 3), overlapping the right end of the first
                // one.
                Rect(form, 8, 1, 4, 2);
                // Clicks the first rectangle and then the second, which is cut out of the first.
                Run(form, "tool Subtractor", "mouse down 1 2", "mouse up 1 2", "mouse down 11 2", "mouse up 11 2");
                // The notch adds four vertices to the first outline, and the second rectangle is
                // gone.
                Assert.Equal("8v0c(0,0,10,4)", Shapes(form));
                Assert.False(Entities(form).Single().IsInComplexPolygon(new PointF(9, 2)));
                // A further click on empty ground at (5, 6) changes nothing.
                Run(form, "mouse down 5 6", "mouse up 5 6");
                Assert.Equal("8v0c(0,0,10,4)", Shapes(form));
            }
        }

        [Fact]
        public void PreciseScaleGrowsTheSelectionAndKeepsAGuide()
        {
            using (DrawingForm form = Open())
            {
                Rect(form, 0, 0, 10, 4);
                // Each side moves out by 1, so the 10 x 4 rectangle becomes 12 x 6 about the same
                // centre, starting at (-1, -1), and the original stays in front of it as a guide.
                Run(form, "Select All", "Scale | double 1 | string IN | bool false");
                Assert.Equal("g4v0c(0,0,10,4) 4v4c(-1,-1,12,6)", Shapes(form));
                // Undo restores the rectangle's size, but the guide stays.
                Run(form, "undo");
                Assert.Equal("g4v0c(0,0,10,4) 4v0c(0,0,10,4)", Shapes(form));
            }
            using (DrawingForm form = Open())
            {
                // Two 4 x 4 squares, at x 0 and x 6, are grouped, and the group is selected.
                Group group = GroupOf(form, Rect(form, 0, 0, 4, 4), Rect(form, 6, 0, 4, 4));
                D(form).GetSelection().Add(group.GetSelectionItem(), true);
                // Each square grows by 1 on every side about itself and gets its own guide; the
                // group no longer appears.
                Run(form, "Scale | double 1 | string IN | bool false");
                Assert.Equal("g4v0c(0,0,4,4) 4v4c(-1,-1,6,6) g4v0c(6,0,4,4) 4v4c(5,-1,6,6)", Shapes(form));
                // Two undos bring back the original group of the two squares.
                Run(form, "undo", "undo");
                Assert.Equal("[4v0c(0,0,4,4) 4v0c(6,0,4,4)]", Shapes(form));
            }
        }

        private static PartsDesignControl.PartsDesignControl C(DrawingForm f) => f.GetDesignControl();

        private static Drawing D(DrawingForm f) => C(f).GetDrawing();

        /// <summary>
        /// Returns the i-th segment of the entity's outline, in segment order.
        /// </summary>
        private static EntitySegment Segment(Entity e, int i) => e.GetSegments().Cast<EntitySegment>().ElementAt(i);

        /// <summary>
        /// Selection items for all of the entity's segments, as an ArrayList for the curve command.
        /// </summary>
        private static ArrayList Segments(Entity e) => new ArrayList(e.GetSegments().Cast<EntitySegment>().Select(s => s.GetSelectionItem()).ToList());

        private static Selection Select(params DrawingItem[] items)
        {
            // A new Selection holding the given items, apart from the drawing's own selection.
            Selection s = new Selection();
            foreach (DrawingItem i in items)
                s.Add(i.GetSelectionItem(), true);
            return s;
        }

        private static Group GroupOf(DrawingForm f, params Entity[] entities)
        {
            // Builds the group from the entities, then takes them off the top level so only the
            // group stands there.
            Group g = new Group(Select(entities));
            foreach (Entity e in entities)
                D(f).Remove(e);
            D(f).Add(g);
            return g;
        }

        private static Entity Designer(DrawingForm f, Entity e)
        {
            // Switches the whole control into designer mode, then returns e so a data row can use
            // it inline; in the delete rows this leaves the outline open, as the 3v0co and 4v0co
            // results show.
            C(f).SetDrawingMode(DrawingModes.IsDesigner);
            return e;
        }

        /// <summary>The ribbon's commands without an operation of their own, each on a 10 x 4 rectangle unless it says otherwise, and what they leave.</summary>
        public static IEnumerable<object[]> RibbonCommands() => new (Func<DrawingForm, ICommand>, string)[]
        {
            (f => new SplitEntityCommand(D(f), C(f), Rect(f, 0, 0, 10, 4), new PointF(5, -1), new PointF(5, 5)), "4v0c(-0.4,0,5,4) 4v0c(5.4,0,5,4)"),
            (f => new SplitEntityCommand(D(f), C(f), Rect(f, 0, 0, 10, 4), new PointF(5, 5), new PointF(5, 9)), "4v0c(0,0,10,4)"),
            (f => new SplitEntityCommand(D(f), C(f), Rect(f, 0, 0, 10, 4), new PointF(-1, 2), new PointF(11, 2), true, 1, 0.3f), "6v6c(0,-0.4,10,2.5) 6v6c(0,2.59,10,1.81)"),
            (f => new FilletCornerCommand(D(f), Select(Rect(f, 0, 0, 10, 4)), C(f), 0.5f, new List<int> { 1 }), "5v3c(0,0,10,4)"),
            (f => new FilletSegmentCommand(D(f), Rect(f, 0, 0, 10, 4), C(f), 1, new PointF(9, 3)), "5v3c(0,0,10,4)"),
            (f => new FilletSegmentCommand(D(f), Rect(f, 0, 0, 10, 4), C(f), 1, new PointF(9, 3), 1, 0.9f, new PointF(9, 4), 2, 0.25f, new PointF(10, 3)), "5v3c(0,0,10,4)"),
            (f => { Entity e = Rect(f, 0, 0, 10, 4); SmartCurveV2Command curves = new SmartCurveV2Command(Segments(e), Select(e), D(f), C(f)); curves.Execute(); return new RadiusSelectionEdgesCommand(D(f), Select(curves.GetNewEntity()), C(f)); }, "8v8c(0,0,10,4)"),
            (f => { Entity e = Rect(f, 0, 0, 10, 4); Rect(f, 1, 1, 2, 2); return new ZorderArrangeCommand(D(f), ZorderArrangeCommand.ZorderArrangeType.SendToBack, e); }, "4v0c(1,1,2,2) 4v0c(0,0,10,4)"),
            (f => new TransformMatrixCommand(Select(Rect(f, 0, 0, 10, 4)), 2, 3, 90), "4v0c(-2,3,4,10)"),
            (f => new DeleteVertexCommand(D(f), C(f), new ArrayList { Rect(f, 0, 0, 10, 4).GetVertexAtPosition(1) }, false), "3v0c(0,0,10,4)"),
            (f => new DeleteVertexCommand(D(f), C(f), new ArrayList { Designer(f, Rect(f, 0, 0, 10, 4)).GetVertexAtPosition(1) }, false), "3v0co(0,0,10,4)"),
            (f => new DeleteSelectionCommand(D(f), C(f), Select(Rect(f, 0, 0, 10, 4).GetVertexAtPosition(1))), "3v0c(0,0,10,4)"),
            (f => new DeleteSegmentCommand(D(f), C(f), Segment(Rect(f, 0, 0, 10, 4), 1)), "2v0c(0,0,10,0)"),
            (f => new DeleteSegmentCommand(D(f), C(f), Segment(Designer(f, Rect(f, 0, 0, 10, 4)), 1)), "4v0co(0,0,10,4)"),
            (f => new SmartCurveV2Command(Segments(Rect(f, 0, 0, 10, 4)), Select(Entities(f)[0]), D(f), C(f)), "4v4c(0,0,10,4)"),
            (f => new RegroupSplitSidesCommand(D(f), GroupOf(f, Rect(f, 0, 0, 4, 4), Rect(f, 6, 0, 4, 4), Rect(f, 0, 6, 4, 4)), new PointF(5, 5), new PointF(1, 0)), "[4v0c(0,0,4,4) 4v0c(0,6,4,4)] 4v0c(6,0,4,4)"),
            (f => { UnGroupCommand c = new UnGroupCommand(D(f), C(f)); c.AddGrouping(GroupOf(f, Rect(f, 0, 0, 4, 4), Rect(f, 6, 0, 4, 4))); return c; }, "4v0c(0,0,4,4) g4v0c(0,0,4,4) 4v0c(6,0,4,4) g4v0c(6,0,4,4)"),
            (f => new TranslateEntityCommand(Rect(f, 0, 0, 10, 4), new PointF(1, 2)), "4v0c(1,2,10,4)"),
            (f => { D(f).GetSelection().Add(Rect(f, 0, 0, 10, 4).GetSelectionItem(), true); return new CutSelectionCommand(D(f), C(f)); }, ""),
            (f => { Entity e = Rect(f, 0, 0, 3, 4); e.GetVertexAtPosition(3).EgressType = e.GetVertexAtPosition(0).IngressType = VertexType.None; return new CopyAndFlipCommand(D(f), C(f), Select(e), 0); }, "4v0co(0,0,3,4) 4v0co(-3,0,3,4)"),
        }.Select(c => new object[] { c.Item1, c.Item2 });

        /// <summary>
        /// For example, splitting the 10 x 4 rectangle along x = 5 leaves two 5-wide halves, moved
        /// 0.4 apart on either side, while a split line from (5, 5) to (5, 9) misses the rectangle
        /// and leaves it whole.
        /// </summary>
        [Theory]
        [MemberData(nameof(RibbonCommands))]
        public void RibbonCommandsChangeTheGeometryAsComputedAndUndo(Func<DrawingForm, ICommand> make, string after)
        {
            using (DrawingForm form = Open())
            {
                // The factory runs first, so the shapes it adds, and anything it executes itself,
                // are part of the before text.
                ICommand command = make(form);
                string before = Shapes(form);
                // Runs the command as the ribbon does; an empty after text means the drawing ended
                // up with no items.
                form.GetDesignControl().Execute("Execute Command", command);
                Assert.Equal(after, Shapes(form));
                // One undo must restore the before text exactly.
                Run(form, "undo");
                Assert.Equal(before, Shapes(form));
            }
        }
    }
}
