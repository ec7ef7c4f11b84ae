/*
 * Exercises the drawing model directly, without showing a window: command history, selection,
 * z-order, hit testing and vertex types. xUnit builds a new instance for each test, so every test
 * gets its own control and drawing. Rectangle adds closed four-vertex entities to that drawing,
 * and Select wraps items in a new Selection for the commands. Commands are executed by the test
 * and only then added to history, so the history records them and later undoes and redoes them.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using PartsDesignControl;
using PartsDesignControl.Command;
using Xunit;

namespace DAP.Tests
{
    [Collection(ControlTests.Window)]
    public class DocumentModelTests
    {
        /// <summary>
        /// The control is passed wherever entities and commands take one; its drawing is read in
        /// the constructor.
        /// </summary>
        private readonly PartsDesignControl.PartsDesignControl mSettings = new PartsDesignControl.PartsDesignControl();
        private readonly Drawing mDrawing;

        public DocumentModelTests()
        {
            mDrawing = mSettings.GetDrawing();
        }

        /// <summary>A w x h rectangle with its lower left corner at (x, y), built as "Show Sheet Size" builds one.</summary>
        private Entity Rectangle(float x, float y, float w, float h)
        {
            Entity e = new Entity(mSettings);
            // The vertices go lower left, upper left, upper right, lower right. Index 0 is the (x,
            // y) corner the tests track, and index 2 is the far corner that the hit test finds.
            e.AddVertex(new Vertex(e, x, y));
            e.AddVertex(new Vertex(e, x, y + h));
            e.AddVertex(new Vertex(e, x + w, y + h));
            e.AddVertex(new Vertex(e, x + w, y));
            e.Loop();
            mDrawing.Add(e);
            return e;
        }

        private static Selection Select(params DrawingItem[] items)
        {
            Selection s = new Selection();
            foreach (DrawingItem i in items)
                s.Add(i.GetSelectionItem(), false);
            return s;
        }

        [Fact]
        public void HistoryUndoesLastFirstRedoesInOrderAndBatchesAsOne()
        {
            Entity e = Rectangle(0, 0, 2, 1);
            CommandHistory history = mDrawing.CommandStack;
            // The offset is the second point minus the first. From PointF.Empty to (1, 0) moves
            // right by 1; the next command moves up by 3.
            MoveCommand right = new MoveCommand(Select(e), PointF.Empty, new PointF(1, 0));
            MoveCommand up = new MoveCommand(Select(e), PointF.Empty, new PointF(0, 3));
            // Add only records, so each command is executed before it is added.
            right.Execute();
            history.Add(right);
            up.Execute();
            history.Add(up);

            // The last command is undone first. Undoing up leaves vertex 0 at (1, 0), undoing
            // right returns it to (0, 0), and a third undo on an empty stack returns false.
            history.Undo();
            Assert.Equal(new PointF(1, 0), e.GetVertexAtPosition(0).Position);
            history.Undo();
            Assert.Equal(new PointF(0, 0), e.GetVertexAtPosition(0).Position);
            Assert.False(history.Undo());
            // Two redos replay both moves in order: (0, 0) + (1, 0) + (0, 3) = (1, 3).
            history.Redo();
            history.Redo();
            Assert.Equal(new PointF(1, 3), e.GetVertexAtPosition(0).Position);

            // The batch wraps both flips. The rectangle spans (1, 3) to (3, 4), and flipping it
            // across both axes within its bounds takes the lower left vertex to the upper right,
            // (3, 4).
            history.startBatch();
            foreach (FlipCommand.FlipType t in new[] { FlipCommand.FlipType.FlipHorizontal, FlipCommand.FlipType.FlipVertical })
            {
                FlipCommand flip = new FlipCommand(mDrawing, mSettings, Select(e), t);
                flip.Execute();
                history.Add(flip);
            }
            history.endBatch();
            Assert.Equal(new PointF(3, 4), e.GetVertexAtPosition(0).Position);
            // One undo reverses the whole batch, putting vertex 0 back at (1, 3).
            history.Undo();
            Assert.Equal(new PointF(1, 3), e.GetVertexAtPosition(0).Position);
            // Adding a new command after an undo drops the redo entries, so Redo returns false.
            history.Add(new MoveCommand(Select(e), PointF.Empty));
            Assert.False(history.Redo());
        }

        [Fact]
        public void SelectionAddsOnceTransformsItsItemsAndCopies()
        {
            Entity a = Rectangle(0, 0, 1, 1);
            Entity b = Rectangle(5, 0, 1, 1);
            Selection s = new Selection();
            int changes = 0;
            s.SelectionChanged += (o, args) => changes++;
            // Four adds are made, but the test expects SelectionChanged only once and the
            // duplicate add of a to be ignored. The count of 3 is a, b and one vertex of a.
            s.Add(a.GetSelectionItem(), true);
            s.Add(a.GetSelectionItem(), true);
            s.Add(b.GetSelectionItem(), false);
            // The bounds are the union of (0, 0, 1, 1) and (5, 0, 1, 1), which is (0, 0, 6, 1).
            Assert.Equal(new RectangleF(0, 0, 6, 1), s.GetBoundingRectangle());
            s.Add(a.GetVertexAtPosition(0).GetSelectionItem(), false);
            Assert.Equal(3, s.Count());
            Assert.Equal(1, changes);

            // Vertex 0 of a is selected both on its own and through a, yet it moves once: from (0,
            // 0) to (1, 2), not to (2, 4). EntityPosition follows to the centre (1.5, 2.5), while
            // ArtworkPosition stays (0.5, 0.5).
            s.Translate(1, 2);
            Assert.Equal(new PointF(1, 2), a.GetVertexAtPosition(0).Position);
            Assert.Equal(new PointF(1.5f, 2.5f), a.EntityPosition);
            Assert.Equal(new PointF(0.5f, 0.5f), a.ArtworkPosition);

            s.Remove(b.GetSelectionItem());
            // The clone refers to the same items. Translating it by -1 moves a back to (0, 2),
            // while b, no longer selected, stays at (6, 2), where the first translate put it.
            Selection clone = s.Clone();
            clone.Translate(-1, 0);
            Assert.Equal(new PointF(0, 2), a.GetVertexAtPosition(0).Position);
            Assert.Equal(new PointF(6, 2), b.GetVertexAtPosition(0).Position);

            // CopyAll creates new entities. Moving the copies by 10 leaves a's vertex at (0, 2).
            Selection copies = s.CopyAll(mSettings);
            Entity copy = (Entity)Assert.Single(copies).GetItem();
            copies.Translate(10, 0);
            Assert.Equal(new PointF(10, 2), copy.GetVertexAtPosition(0).Position);
            Assert.Equal(new PointF(0, 2), a.GetVertexAtPosition(0).Position);
            s.RemoveAll();
            Assert.Empty(s);
        }

        [Fact]
        public void ZorderMovesKeepOrderAndUndoPutsItemBack()
        {
            Entity a = Rectangle(0, 0, 1, 1);
            Entity b = Rectangle(0, 0, 1, 1);
            Entity c = Rectangle(0, 0, 1, 1);
            // DrawingItemsList keeps the order in which the items were added.
            Assert.Equal(new[] { a, b, c }, mDrawing.DrawingItemsList);

            // SendToFront puts c first in the list and gives it the lowest Zorder. Unexecute
            // restores the order before the command.
            ZorderArrangeCommand front = new ZorderArrangeCommand(mDrawing, ZorderArrangeCommand.ZorderArrangeType.SendToFront, c);
            front.Execute();
            Assert.Equal(new DrawingItem[] { c, a, b }, mDrawing.DrawingItemsList);
            Assert.True(c.Zorder < a.Zorder && a.Zorder < b.Zorder);
            front.Unexecute();
            Assert.Equal(new[] { a, b, c }, mDrawing.DrawingItemsList);

            // SendBackwards moves a one place toward the end of the list, swapping it with b.
            mDrawing.SendBackwards(a);
            Assert.Equal(new[] { b, a, c }, mDrawing.DrawingItemsList);
            // Setting a Zorder past c re-sorts the list so that a is last, and BackZorder then
            // equals a's value.
            a.setZorder((short)(c.Zorder + 1));
            Assert.Equal(new[] { b, c, a }, mDrawing.DrawingItemsList);
            Assert.Equal(a.Zorder, mDrawing.BackZorder);
        }

        [Fact]
        public void HitTestsFindVertexSegmentAndInsideAndBoundsFollowTheOutline()
        {
            Entity e = Rectangle(0, 0, 4, 2);
            Assert.True(e.IsClosed());
            Assert.Equal(4, e.GetSegments().Count());
            // The bounds match the 4 x 2 outline, since all four sides are straight.
            Assert.Equal(new RectangleF(0, 0, 4, 2), e.GetBoundingRectangle(true));

            // (4.02, 2) is within the hit tolerance of the upper right corner, vertex 2.
            SelectionItem vertex = e.HitTest(4.02f, 2f);
            Assert.True(vertex.IsVertex());
            Assert.Same(e.GetVertexAtPosition(2), vertex.GetItem());
            // (2, 1.97) is just below the top side, which runs from vertex 1 at (0, 2) to vertex
            // 2.
            SelectionItem segment = e.HitTest(2f, 1.97f);
            Assert.True(segment.IsSegment());
            Assert.Equal(new PointF(0, 2), ((EntitySegmentSelectionItem)segment).StartVertex.Position);
            // An inside point returns the entity's own selection item, and a point outside returns
            // null.
            Assert.Same(e.GetSelectionItem(), e.HitTest(1f, 1f));
            Assert.Null(e.HitTest(6f, 1f));

            // This turns the top side into a curve from (0, 2) to (4, 2) with control points at
            // height 4. A cubic through those points peaks at t = 0.5 at 0.125·2 + 0.375·4 +
            // 0.375·4 + 0.125·2 = 3.5, which is the expected Bottom and the point hit below.
            e.GetVertexAtPosition(1).EgressType = VertexType.Curve;
            e.GetVertexAtPosition(2).IngressType = VertexType.Curve;
            e.GetVertexAtPosition(1).EgressControlPoint.Position = new PointF(0, 4);
            e.GetVertexAtPosition(2).IngressControlPoint.Position = new PointF(4, 4);
            Assert.Equal(3.5f, e.GetBoundingRectangle(true).Bottom, 2);
            Assert.True(e.HitTest(2f, 3.5f).IsSegment());
        }

        [Fact]
        public void VertexTypesRoundTripThroughTheirFileValues()
        {
            VertexType[] all = { VertexType.None, VertexType.Line, VertexType.Curve, VertexType.CurveHood, VertexType.CurveWrapOutward,
                VertexType.CurveWrapInward, VertexType.PreWrappedCurvedEdge, VertexType.LineOutward, VertexType.LineInward, VertexType.ButtSeam };
            foreach (VertexType t in all)
                Assert.Same(t, VertexType.FromInt(t.Value));
            // All ten values are distinct, so each type round-trips without ambiguity.
            Assert.Equal(all.Length, all.Select(t => t.Value).Distinct().Count());
            // Exactly six types report IsCurve, listed in the order of the array above.
            Assert.Equal(new[] { "Curve", "CurveHood", "CurveWrapOutward", "CurveWrapInward", "PreWrappedCurvedEdge", "ButtSeam" },
                all.Where(t => t.IsCurve).Select(t => t.ToString()));
            // A value that matches no type throws instead of returning a default.
            Assert.Throws<ArgumentOutOfRangeException>(() => VertexType.FromInt(42));
        }
    }
}
