/*
 * Tests the base behaviour of the pointer, marking, measuring, path-conversion and ungroup jobs by
 * scripting a drawing window. Most tests open a form with the ControlTests rectangle and an
 * ellipse drawn by mouse, then run further script lines. They inspect the selection, the vertex
 * types of the entities, notification messages or the drawing items. Results are read directly
 * from the control's Drawing and from each entity's vertex list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DAP;
using PartsDesignControl;
using Xunit;

namespace DAP.Tests
{
    /// <summary>
    /// Rules of the operation bases that the pointer, drawing, marking, measuring, grouping and path jobs rest on,
    /// driven through the control as ControlTests drives it.
    /// </summary>
    [Collection(ControlTests.Window)]
    public class OperationBasesTests
    {
        /// <summary>The rectangle of ControlTests and an ellipse from (4, 1) to (6, 3), both drawn with the mouse.</summary>
        private static DrawingForm OpenTwoShapes(params string[] lines)
        {
            // The ellipse is drawn after the rectangle, and the tests take Entities(form)[1] as
            // the ellipse.
            DrawingForm form = ControlTests.Open(ControlTests.Rectangle, "tool Draw Ellipse", "mouse down 4 1", "mouse move 6 3", "mouse up 6 3");
            ControlTests.Run(form, lines);
            return form;
        }

        [Fact]
        public void DraggedBoxSelectsExactlyTheShapesItEncloses()
        {
            // The box from (0.5, 0.5) to (5, 2.5) is expected to enclose the rectangle, but it
            // reaches only halfway across the ellipse, which spans x 4 to 6 and y 1 to 3.
            using (DrawingForm form = OpenTwoShapes("tool New Pointer", "mouse down 0.5 0.5", "mouse move 5 2.5", "mouse up 5 2.5"))
            {
                Drawing drawing = form.GetDesignControl().GetDrawing();
                Assert.Equal(new[] { ControlTests.Entities(form)[0].GetSelectionItem() }, drawing.GetSelection().ToArray());
                // Selecting must neither add nor remove items.
                Assert.Equal(2, drawing.DrawingItems.Count);
            }
        }

        [Fact]
        public void MarkingBoxMarksTheSegmentsItEnclosesAndAClickUnmarksTheOneUnderIt()
        {
            // Around the ellipse's centre (5, 2) with radius 1, this box encloses only the quarter
            // arc between (5, 1) and (6, 2). So only the segment from vertex 2 to vertex 3 is
            // expected to be marked, at both of its ends.
            using (DrawingForm form = OpenTwoShapes("Select All", "tool Mark Hood", "mouse down 4.9 0.9", "mouse move 6.1 2.1", "mouse up 6.1 2.1"))
            {
                Entity ellipse = ControlTests.Entities(form)[1];
                Assert.Equal(new[] { VertexType.Curve, VertexType.Curve, VertexType.CurveHood, VertexType.Curve },
                    ellipse.myVerticies.Select(v => v.EgressType));
                Assert.Equal(VertexType.CurveHood, ellipse.myVerticies[3].IngressType);
                // (5.707, 1.293) is the centre offset by cos 45° and sin 45°, the middle of that
                // arc, so the click lands on the marked segment and unmarks it.
                ControlTests.Run(form, "mouse down 5.707 1.293", "mouse up 5.707 1.293");
                Assert.Equal(VertexType.Curve, ellipse.myVerticies[2].EgressType);
                // Run as a line, the job marks the segment under the last click with its own type.
                ControlTests.Run(form, "Mark Hood");
                Assert.Equal(VertexType.CurveHood, ellipse.myVerticies[2].EgressType);
            }
        }

        [Fact]
        public void MeasureLineReportsTheLengthDragged()
        {
            using (DrawingForm form = ControlTests.Open("tool Measure Line"))
            {
                List<string> messages = new List<string>();
                form.GetDesignControl().UserNotified += (sender, e) => messages.Add(e.Message);
                ControlTests.Run(form, "mouse down 1 1", "mouse move 4 5", "mouse up 4 5");
                // The drag from (1, 1) to (4, 5) is a 3-4-5 triangle, so the last message, with
                // its trailing double quote trimmed, must parse to 5.
                Assert.Equal(5, double.Parse(messages.Last().TrimEnd('"')), 2);
            }
        }

        [Fact]
        public void EntityToPathAndBackKeepsOutlineAndMarkings()
        {
            using (DrawingForm form = OpenTwoShapes())
            {
                List<Entity> shapes = ControlTests.Entities(form);
                // The ellipse's first segment is marked at both ends, so the round trip has a
                // non-default type to carry.
                shapes[1].myVerticies[0].EgressType = shapes[1].myVerticies[1].IngressType = VertexType.CurveWrapOutward;
                ArrayList paths = new ArrayList(), back = new ArrayList();
                form.GetDesignControl().Execute("Convert To Drawing Path", new ArrayList(shapes), paths);
                form.GetDesignControl().Execute("Convert Drawing Path To Entity", paths, back);

                Assert.Equal(2, back.Count);
                for (int i = 0; i < 2; i++)
                {
                    // Control points are compared only for segments whose egress type is a curve;
                    // for line segments the position and the two types are compared.
                    Func<Entity, IEnumerable<object>> outline = e => e.myVerticies.SelectMany(v => v.EgressType.IsCurve
                        ? new object[] { v.Position, v.IngressType, v.EgressType, v.EgressControlPoint.Position, v.IngressControlPoint.Position }
                        : new object[] { v.Position, v.IngressType, v.EgressType });
                    Assert.Equal(outline(shapes[i]), outline((Entity)back[i]));
                    // Each entity converted back must also be closed.
                    Assert.True(((Entity)back[i]).IsClosed());
                }
            }
        }

        [Fact]
        public void UnGroupIsUndone()
        {
            using (DrawingForm form = OpenTwoShapes("Select All", "Group", "UnGroup"))
            {
                Drawing drawing = form.GetDesignControl().GetDrawing();
                // After UnGroup, no group remains.
                Assert.Empty(drawing.DrawingItems.OfType<Group>());
                ControlTests.Run(form, "undo");
                // Undo must bring back one group holding both shapes, with no loose entity left
                // beside it.
                Group group = drawing.DrawingItems.OfType<Group>().Single();
                Assert.Equal(2, group.GetEditables().Count);
                Assert.Empty(drawing.DrawingItems.OfType<Entity>());
            }
        }
    }
}
