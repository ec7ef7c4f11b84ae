/*
 * Lets the user preview and adjust a cut-down line across one selected entity before cutting it.
 * "Initialize" snapshots the selection, and each parameter message then rebuilds a preview curve
 * that spans the first selected entity's bounding box at Bottom minus _cutdownsize, with small
 * marker entities at its ends and control point. Dragging the preview moves the whole line or
 * changes its drop. "Accept" hands the entity and the line to a WindshieldVisorCutdownCommand
 * recorded in history, and "Cancel" only removes the preview.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using PartsDesignControl.Command;
using PartsDesignControl.Command.VariableGeometry;
using PartsDesignControl.Command.VariableGeometry.WrapEdge;
using PartsDesignControl.Command.VariableGeometry.TrailingEdge;
using PartsDesignControl.Operation;
using PartsDesignControl.Operation.VariableGeometry;
using System.Drawing.Printing;
using System.Net.Http;
using System.Net.NetworkInformation;
using Microsoft.ApplicationInsights;
using System.Runtime.CompilerServices;
using UglyToad.PdfPig.Tokenization;

// ReSharper disable LocalizableElement
namespace PartsDesignControl.Operation.VariableGeometry
{
    public class OperationWindshieldVIsorCutDown: Operation
    {
        /// <summary>
        /// This is the distance of the cut line from the bounding-box Bottom, so line Y = Bottom -
        /// _cutdownsize; segment drags change it by the same amount the line moves.
        /// </summary>
        private float _cutdownsize;
        /// <summary>
        /// isCurved false flattens the line, reverseCurve negates the drop, and curveDrop (default
        /// 3) is how far the midpoint control point sits from the line's Y.
        /// </summary>
        private bool isCurved = true;
        private bool reverseCurve = false;
        private float curveDrop = 3.0f;
        private Entity newCutLineEnt;
        /// <summary>
        /// These are small closed marker entities at the line's two end vertices and its first
        /// control point, recreated on every rebuild.
        /// </summary>
        private Entity startPoint;
        private Entity endPoint;
        private Entity cutlineControlPoint;
        /// <summary>
        /// MouseDown sets the drag mode and MouseUp resets it; in MouseMove a segment drag takes
        /// precedence.
        /// </summary>
        private bool SegmentSelected;
        private bool ControlPointSelected;
        /// <summary>
        /// This is the last mouse point. It is updated on every move, so each MouseMove applies
        /// only the change since the previous event.
        /// </summary>
        private PointF MouseStartPoint;
        private Entity mainEntity;
        /// <summary>
        /// The copy made at Initialize keeps the target, because DrawIntersectionArc clears the
        /// live selection.
        /// </summary>
        private Selection mSelection;

        public override string GetName()
        {
            return "Visor Cut Down";
        }

        public override Operation NewInstance()
        {
            return new OperationWindshieldVIsorCutDown();
        }

        public override object AdditionalInput(params object[] args)
        {
            // Initialize, Accept and Cancel return directly. Every other message, unknown ones
            // included, falls through to DrawIntersectionArc, so each parameter change redraws the
            // preview at once.
            switch((string)args[0])
            {
                case "Initialize":
                    mSelection = GetSettings().GetDrawing().GetSelection().Clone();
                    return null;
                case "SetCutDownSize":
                    _cutdownsize = (float)args[1];
                    break;
                case "IsCurved":
                    isCurved = (bool)args[1];
                    break;
                case "ReverseCurve":
                    reverseCurve = (bool)args[1];
                    break;
                case "SetCurveDrop":
                    curveDrop = (float)args[1];
                    break;
                case "Accept":
                    FinalizeCut();
                    return null;
                case "Cancel":
                    ClearLine();
                    return null;
                default:
                    break;
            }
            DrawIntersectionArc();
            return null;
        }

        public override void MouseDown(DrawingSettings settings, Drawing m)
        {
            MouseDragInfo mouse = this.GetMouse();
            MouseStartPoint = mouse.CurrentPoint;
            // Only presses on the preview line are handled. With no line or no hit, the press is
            // ignored and never reaches the base handler.
            SelectionItem selection = newCutLineEnt?.HitTest(mouse?.CurrentPoint.X ?? 0, mouse?.CurrentPoint.Y ?? 0);
            if (selection == null) return;
            if (selection is EntitySegmentSelectionItem)
            {
                SegmentSelected = true;
                return;
            }
            if (selection is VertexSelectionItem vsi)
            {
                Vertex vertex = (Vertex)vsi.GetItem();
                // A hit vertex without control points starts a curve-drop drag; a vertex that has
                // them moves the whole line, like a segment hit.
                if (vertex.EgressControlPoint == null && vertex.IngressControlPoint == null)
                {
                    ControlPointSelected = true; return;
                }
                SegmentSelected = true;
                return;
            }
            base.MouseDown(settings, m);
        }

        public override void MouseMove(DrawingSettings settings, Drawing m)
        {
            MouseDragInfo mouse = this.GetMouse();
            if (mouse.IsDrag())
            {
                if (SegmentSelected || ControlPointSelected)
                {
                    if (SegmentSelected)
                    {
                        MoveSegment(mouse);
                    }
                    else
                    {
                        MoveControlPoint(mouse);
                    }
                }
            }
            MouseStartPoint = mouse.CurrentPoint;
            base.MouseMove(settings, m);
        }
        public override void MouseUp(DrawingSettings settings, Drawing m)
        {
            MouseStartPoint = GetMouse().CurrentPoint;
            SegmentSelected = ControlPointSelected = false;
            base.MouseUp(settings, m);
        }
        private void MoveControlPoint(MouseDragInfo mouse)
        {
            // Moving the mouse up (Y decreasing) gives a positive distY and deepens the drop.
            // Example: start Y 50 and current Y 46 give distY 4, so curveDrop goes from 3 to 7.
            float distY = MouseStartPoint.Y - mouse.CurrentPoint.Y;
            PointF lPoint = newCutLineEnt.GetVertexAtPosition(0).Position;
            PointF rPoint = newCutLineEnt.GetVertexAtPosition(1).Position;
            curveDrop += distY;

            // The end positions are read before ClearLine because it nulls the line entity; the
            // line is rebuilt with the same X values at the left vertex's Y.
            ClearLine();
            CreateCutdownLine(GetSettings().GetDrawing(), lPoint.X, rPoint.X, lPoint.Y, curveDrop);
        }
        private void MoveSegment(MouseDragInfo mouse)
        {
            // Shifts the line by the mouse delta and changes _cutdownsize to match. Example: Y
            // going from 100 to 104 gives distY -4, so the line's Y becomes old Y + 4 and
            // _cutdownsize drops by 4, which keeps Y = Bottom - _cutdownsize.
            float distY = MouseStartPoint.Y - mouse.CurrentPoint.Y;
            PointF lPoint = newCutLineEnt.GetVertexAtPosition(0).Position;
            PointF rPoint = newCutLineEnt.GetVertexAtPosition(1).Position;
            _cutdownsize += distY;

            ClearLine();
            CreateCutdownLine(GetSettings().GetDrawing(), lPoint.X, rPoint.X, lPoint.Y - distY, curveDrop);
        }

        private void DrawIntersectionArc()
        {

            // Does nothing until Initialize has stored a selection whose first item is an Entity.
            Selection selection = this.mSelection;
            if (selection == null) return;
            Entity e = (selection.GetFirstSelectionItem()?.GetItem() as Entity);
            if (e == null) return;
            var drawing = GetSettings().GetDrawing();
            drawing.GetSelection().RemoveAll(true);
            ClearLine();
            mainEntity = e;
            RectangleF eBox = mainEntity.GetBoundingRectangle(true);
            
            // Example: a box with Left 0, Right 10 and Bottom 40, with size 5, gives a line from
            // (0,35) to (10,35).
            CreateCutdownLine(drawing, eBox.Left, eBox.Right, (eBox.Bottom-_cutdownsize), curveDrop);
        }
        private void InterpolateCutCurve(Drawing drawing, Entity e)
        {
            var v = GetIntersectionPoints(drawing, e, 0);
            RectangleF eBox = e.GetBoundingRectangle(true);
            var eBottom = eBox.Bottom;
            var eLeft = eBox.Left;
            var eRight = eBox.Right;
            var points = e.GetPoints();
        }
        /// <summary>
        /// Finds four corner points of e, returned as L1, L2, R1, R2, and logs each step to the
        /// console. The two points with the largest Y start as L1 and R2, swapped so that L1 has
        /// the smaller X. Each search then walks the vertex order and stops at the first vertex
        /// whose Angle is below 140: forward from L1 for L2, backward from L1 to move L1 just after
        /// such a vertex, backward from R2 for R1, and forward from R2 to move R2 just before one.
        /// </summary>
        private PointF[] GetIntersectionPoints(Drawing drawing, Entity e, float drop)
        {
            
            RectangleF eBox = e.GetBoundingRectangle(true);
            var eBottom = eBox.Bottom;
            var eLeft = eBox.Left;
            var eRight = eBox.Right;

            List<PointF> e_points = e.GetPoints().ToList();

            Console.WriteLine(e.IsClockwise()? "This Entity is Clockwise":"This Entity is counterClockwise");

            for (int i = 0; i < e_points.Count; i++)
            {
                var ppoint = e.GetVertexAtPosition(i);
                Console.WriteLine($"Vertex {i} > {ppoint.Position} with Angle: {ppoint.Angle}");
            }

            var SortedYPoints = e_points.OrderByDescending(p => p.Y);
            var L1 = SortedYPoints.First();
            var L2 = new PointF();
            var R1 = new PointF();
            var R2 = SortedYPoints.ElementAtOrDefault(1);

            Console.WriteLine("Process Start");
            Console.WriteLine($"L1 {L1}");
            Console.WriteLine($"R2 {R2}");

            if (L1.X > R2.X)
            {
                L1 = SortedYPoints.ElementAtOrDefault(1);
                R2 = SortedYPoints.First();
                Console.WriteLine($"Flip L1 and L2");
                Console.WriteLine($"L1 {L1}");
                Console.WriteLine($"R2 {R2}");
            }

            int L1Index = e_points.IndexOf(L1);
            int R2Index = e_points.IndexOf(R2);

            Console.WriteLine($"Index OF L1: {L1Index}");
            Console.WriteLine($"index Of R2: {R2Index}");
          
            
            for (int i = L1Index + 1; i < e_points.Count; i++) //Searching For L2
            {
                int searchIndex = i >= e_points.Count ? e_points.Count - i : i;
                Console.WriteLine($"Index for L2 Search: {searchIndex}");
                var vertex = e.GetVertexAtPosition(searchIndex);
                if (vertex.Angle < 140)
                {
                    Console.WriteLine($"Angle of Index is : {vertex.Angle}");
                    L2 = vertex.Position;
                    break;
                }
            }

            for (int i = L1Index - 1; i > 0; i--) //a lower angle was found zero in on the point
            {
                var vertex = e.GetVertexAtPosition(i);     
                if (vertex.Angle < 140)
                {
                    L1Index = i + 1;
                    L1 = e.GetVertexAtPosition(L1Index).Position;
                    break;
                }
            }

            for (int i = R2Index; i < e_points.Count; i--) //Searching For R1
            {
                int searchIndex = i <= 0 ? e_points.Count - i : i;
                var vertex = e.GetVertexAtPosition(searchIndex);
                if (vertex.Angle < 140)
                {
                    R1 = vertex.Position;
                    break;
                }
            }

            int k = 0;
            while (e_points.Count > 0) //Searching For R2
            {
                int searchIndex = R2Index + 1 + k >= e_points.Count ? e_points.Count + 1 - k : R2Index + 1 + k;
                var vertex = e.GetVertexAtPosition(searchIndex);
                if (vertex.Angle < 140)
                {
                    R2Index = searchIndex - 1;
                    R2 = e.GetVertexAtPosition(R2Index).Position;
                    break;
                }
                k++;
            }
        

            Console.WriteLine($" ");
            Console.WriteLine($"L1: {L1} ");
            Console.WriteLine($"L2: {L2} ");
            Console.WriteLine($"R1: {R1} ");
            Console.WriteLine($"R2: {R2}");


            return new PointF[] { L1, L2, R1, R2 };

        }

        /// <summary>
        /// Builds the preview as one cubic curve from (x1,y) to (x2,y) with both control points at
        /// the midpoint m. m.Y is y - drop, y + drop when reverseCurve is set, or y when isCurved
        /// is false. Example: x1 0, x2 10, y 35 and drop 3 give m = (5,32).
        /// </summary>
        private void CreateCutdownLine(Drawing drawing, float x1, float x2, float y, float drop)
        {
            if (newCutLineEnt == null) newCutLineEnt = new Entity(GetSettings());
            PointF a = new PointF(x1, y);
            PointF b = new PointF(x2, y);

            float actualDrop = isCurved ? drop : 0;
            actualDrop = reverseCurve ? actualDrop * -1f : actualDrop;

            var m = new PointF((a.X + b.X) / 2, (a.Y + b.Y) / 2 - actualDrop);
            drawing.Add(newCutLineEnt);
            newCutLineEnt.AddCurve(a, m, m, b);
            // The markers are built from the line's vertices, so they follow each rebuild. Only
            // vertex 0's egress control point gets a marker, since both control points sit at m.
            DrawEndPoints(drawing, newCutLineEnt.GetVertexAtPosition(0), newCutLineEnt.GetVertexAtPosition(1));
            DrawControlPoint(drawing, newCutLineEnt.GetVertexAtPosition(0).EgressControlPoint);
        }
        /// <summary>
        /// Deselects and removes the preview line, then its three markers, if each is in the
        /// drawing. It then drops the line reference so the next build starts a new entity.
        /// </summary>
        private void ClearLine()
        {
            var drawing = GetSettings().GetDrawing();
            if (drawing.DrawingItemsList.Contains(newCutLineEnt))
            {
                drawing.GetSelection().Remove(newCutLineEnt.GetSelectionItem(), true);
                drawing.Remove(newCutLineEnt);
            }
            if (drawing.DrawingItemsList.Contains(startPoint))
            {
                drawing.Remove(startPoint);
            }
            if (drawing.DrawingItemsList.Contains(endPoint))
            {
                drawing.Remove(endPoint);
            }
            if (drawing.DrawingItemsList.Contains(cutlineControlPoint))
            {
                drawing.Remove(cutlineControlPoint);
            }
            newCutLineEnt = null;
        }
        private void DrawEndPoints(Drawing d, Vertex start, Vertex end)
        {
            startPoint = CreateEntity(
                         start.GetBoundingRectangle()
                         );
            d.Add(startPoint);

            endPoint = CreateEntity(
                                     end.GetBoundingRectangle()
                                    );

            d.Add(endPoint);
        }
        private void DrawControlPoint(Drawing d, Vertex cp)
        {
            cutlineControlPoint = CreateEntity(
                         cp.GetBoundingRectangle()
                         );
            d.Add(cutlineControlPoint);
        }
        private void FinalizeCut()
        {
            // The command gets the entity and the cut line while the line is still in the drawing.
            // ClearLine runs only afterwards, and then the tool switches back to the pointer.
            Command.ICommand command = new WindshieldVisorCutdownCommand(
                    GetSettings(), GetSettings().GetDrawing(), mainEntity, newCutLineEnt
            );
            command.Execute();
            GetHistory().Add(command);
            ClearLine();
            GetSettings().Execute("New Pointer");
            GetSettings().SetCurrentTool(@"New Pointer");
        }
        /// <summary>
        /// Makes a small closed marker from four cubic curves that join the midpoints of rect's
        /// left, bottom, right and top sides in turn. Each control point is offset from its
        /// endpoint along the side by c times the width or height.
        /// </summary>
        protected Entity CreateEntity(RectangleF rect)
        {
            float c = 0.27610016f;
            Entity e = new Entity(this.GetSettings());
            e.AddCurve(new PointF(rect.Left, rect.Bottom - rect.Height / 2), new PointF(rect.Left, rect.Bottom - rect.Height / 2 + rect.Height * c), new PointF(rect.Left + rect.Width / 2 - rect.Width * c, rect.Bottom), new PointF(rect.Left + rect.Width / 2, rect.Bottom));
            e.AddCurve(new PointF(rect.Left + rect.Width / 2, rect.Bottom), new PointF(rect.Left + rect.Width / 2 + rect.Width * c, rect.Bottom), new PointF(rect.Right, rect.Bottom - rect.Height / 2 + rect.Height * c), new PointF(rect.Right, rect.Bottom - rect.Height / 2));
            e.AddCurve(new PointF(rect.Right, rect.Bottom - rect.Height / 2), new PointF(rect.Right, rect.Bottom - rect.Height / 2 - rect.Height * c), new PointF(rect.Left + rect.Width / 2 + rect.Width * c, rect.Top), new PointF(rect.Left + rect.Width / 2, rect.Top));
            e.AddCurve(new PointF(rect.Left + rect.Width / 2, rect.Top), new PointF(rect.Left + rect.Width / 2 - rect.Width * c, rect.Top), new PointF(rect.Left, rect.Bottom - rect.Height / 2 - rect.Height * c), new PointF(rect.Left, rect.Top + rect.Height / 2));
            e.Close();
            return e;
        }
    }
}
