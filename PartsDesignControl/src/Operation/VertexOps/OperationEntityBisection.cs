/*
 * Splits the selected shapes in two along a horizontal or vertical line through the selection's
 * center, shifted by an optional offset. A cutting rectangle that covers one side of that line is
 * built. Each selected entity, including the entities inside selected groups, is split into its
 * difference with that rectangle and its intersection with it. The originals are deleted, the
 * pieces are added, and the two sides are moved one unit apart in opposite directions; the
 * deletion and the additions are recorded as one nested history command.
 */
using PartsDesignControl.Command;
using System;
using System.Collections;
using System.Drawing;

namespace PartsDesignControl.Operation.VertexOps
{
    public class OperationEntityBisection : Operation
    {
        public enum BisectionType
        {
            Horizontal,
            Vertical
        }

        public OperationEntityBisection()
        {
        }

        public override OperationType Execute(params object[] args)
        {
            // args[0] is the BisectionType; args[1], when present, must be a boxed float because
            // the unboxing cast rejects other numeric types.
            if (args.Length == 0)
            {
                throw new InvalidOperationParametersException();
            }
            OperationEntityBisection.BisectionType bisectionType = (OperationEntityBisection.BisectionType)args[0];
            float offset;
            if (args.Length > 1)
            {
                offset = (float)args[1];
            }
            else
            {
                offset = 0f;
            }

            NestedCommandCommand nestedCommandCommand = new NestedCommandCommand();
            RectangleF bounds = GetWorld().GetSelection().GetBoundingRectangle(true);
            PointF boundsCenter = new PointF((bounds.Right + bounds.Left) / 2f, (bounds.Top + bounds.Bottom) / 2f);
            // A selection with zero width or height, including an empty one, leaves the drawing
            // unchanged.
            if (bounds.Width > 0f && bounds.Height > 0f)
            {
                Entity rectangle;
                switch (bisectionType)
                {
                    case OperationEntityBisection.BisectionType.Horizontal:
                        {
                            // Inflate(10, 0) widens the bounds by 10 on each side so the rectangle
                            // reaches past every shape. Example: bounds X 0..100, Y 0..50 give a
                            // center Y of 25; with offset 0 the rectangle spans X -10..110 and Y
                            // -25..25, covering everything below Y 25.
                            bounds.Inflate(10f, 0f);
                            rectangle = CreateRectangle(new PointF(bounds.Left, boundsCenter.Y + offset), bounds.Size);
                            break;
                        }
                    default:
                        {
                            // Any value other than Horizontal gives a vertical cut, which widens
                            // the bounds by 10 above and below instead. The rectangle starts at
                            // the cut X and extends right by the full width, from bounds.Bottom
                            // down to bounds.Top. Example: bounds X 0..100, Y 0..50 become Y
                            // -10..60, giving a rectangle X 50..150, Y -10..60.
                            bounds.Inflate(0f, 10f);
                            rectangle = CreateRectangle(new PointF(boundsCenter.X + offset, bounds.Bottom), bounds.Size);
                            break;
                        }
                }
                ArrayList entities = new ArrayList();
                foreach (SelectionItem selectedItem in GetWorld().GetSelection())
                {
                    if (selectedItem is EntitySelectionItem)
                    {
                        Entity entity = (Entity)selectedItem.GetItem();
                        entities.Add(entity);
                    }
                    else if (selectedItem is GroupSelectionItem)
                    {
                        foreach (Entity editable in ((Group)selectedItem.GetItem()).GetEditables())
                        {
                            entities.Add(editable);
                        }
                    }
                }
                ArrayList pieces = new ArrayList();
                foreach (Entity source in entities)
                {
                    // The difference keeps the part of the source outside the rectangle and the
                    // intersection keeps the part inside; each piece inherits the source's
                    // position, vector, artwork and coverage values.
                    foreach (Entity piece in global::PartsDesignControl.DrawingPathLib.Boolean.SkiaPathHelper.Difference(source, rectangle, GetSettings()))
                    {
                        piece.EntityPosition = source.EntityPosition;
                        piece.EntityVector = source.EntityVector;
                        piece.ArtworkPosition = source.ArtworkPosition;
                        piece.ArtworkVector = source.ArtworkVector;
                        piece.CoverageId = source.CoverageId;
                        pieces.Add(piece);
                    }
                    foreach (Entity piece in global::PartsDesignControl.DrawingPathLib.Boolean.SkiaPathHelper.Intersection(source, rectangle, GetSettings()))
                    {
                        piece.EntityPosition = source.EntityPosition;
                        piece.EntityVector = source.EntityVector;
                        piece.ArtworkPosition = source.ArtworkPosition;
                        piece.ArtworkVector = source.ArtworkVector;
                        piece.CoverageId = source.CoverageId;
                        pieces.Add(piece);
                    }
                }
                DeleteSelectionCommand deleteSelectionCommand = new DeleteSelectionCommand(GetWorld(), GetWorld().DrawingSettings, GetWorld().GetSelection());
                deleteSelectionCommand.Execute();
                nestedCommandCommand.AddCommand(deleteSelectionCommand);
                Selection selection = new Selection();
                Selection selection2 = new Selection();
                foreach (Entity piece in pieces)
                {
                    System.Drawing.RectangleF pieceBounds = piece.GetBoundingRectangle(true);
                    if (bisectionType == OperationEntityBisection.BisectionType.Horizontal)
                    {
                        // For a horizontal cut, a piece whose Bottom is farther from the cut than
                        // its Top lies on the larger-Y side and joins selection. Example: with the
                        // cut at 25, a piece at Y 25..50 is 25 from its Bottom and 0 from its Top,
                        // so it joins selection.
                        float distanceToBottom = System.Math.Abs(boundsCenter.Y + offset - pieceBounds.Bottom);
                        float distanceToTop = System.Math.Abs(boundsCenter.Y + offset - pieceBounds.Top);
                        if (distanceToBottom > distanceToTop)
                        {
                            selection.Add(piece.GetSelectionItem(), true);
                        }
                        else
                        {
                            selection2.Add(piece.GetSelectionItem(), true);
                        }
                    }
                    else
                    {
                        // Likewise, a piece whose Left edge is farther from the cut than its Right
                        // edge lies left of the cut and joins selection.
                        float distanceToLeft = System.Math.Abs(boundsCenter.X + offset - pieceBounds.Left);
                        float distanceToRight = System.Math.Abs(boundsCenter.X + offset - pieceBounds.Right);
                        if (distanceToLeft > distanceToRight)
                        {
                            selection.Add(piece.GetSelectionItem(), true);
                        }
                        else
                        {
                            selection2.Add(piece.GetSelectionItem(), true);
                        }
                    }


                    // Each piece is added through a command appended to the nested command after
                    // the delete, so undoing the entry reverses both.
                    AddDrawingItemToDrawingCommand command = new AddDrawingItemToDrawingCommand(GetWorld(), piece);
                    nestedCommandCommand.AddCommand(command);
                    command.Execute();
                }
                PointF basePoint;
                PointF destinationPoint;
                PointF basePoint2;
                PointF destinationPoint2;
                if (bisectionType == OperationEntityBisection.BisectionType.Horizontal)
                {
                    // selection moves +1 in Y and selection2 -1 in Y, pushing the halves 2 units
                    // apart; the vertical case moves the left side -1 in X and the right side +1.
                    basePoint = selection.GetCenterPoint();
                    basePoint2 = selection2.GetCenterPoint();
                    destinationPoint = new PointF(basePoint.X, basePoint.Y + 1f);
                    destinationPoint2 = new PointF(basePoint2.X, basePoint2.Y - 1f);
                }
                else
                {
                    basePoint = selection.GetCenterPoint();
                    basePoint2 = selection2.GetCenterPoint();
                    destinationPoint = new PointF(basePoint.X - 1f, basePoint.Y);
                    destinationPoint2 = new PointF(basePoint2.X + 1f, basePoint2.Y);
                }
                MoveCommand moveCommand = new MoveCommand(selection, basePoint, destinationPoint);
                MoveCommand moveCommand2 = new MoveCommand(selection2, basePoint2, destinationPoint2);
                moveCommand.Execute();
                moveCommand2.Execute();
                GetHistory().Add(nestedCommandCommand);
            }
            return OperationType.OneTimeOperation;
        }

        public override String GetName()
        {
            return "Bisect Selection";
        }

        public override Operation NewInstance()
        {
            return new OperationEntityBisection();
        }

        /// <summary>
        /// Builds a closed rectangle of four line corners whose first corner is loc and which
        /// extends right by size.Width and toward smaller Y by size.Height.
        /// </summary>
        private Entity CreateRectangle(PointF loc, SizeF size)
        {
            Entity entity = new Entity(GetSettings());
            Vertex vertex = new Vertex(entity, loc.X, loc.Y);
            Vertex vertex2 = new Vertex(entity, loc.X + size.Width, loc.Y);
            Vertex vertex3 = new Vertex(entity, loc.X + size.Width, loc.Y - size.Height);
            Vertex vertex4 = new Vertex(entity, loc.X, loc.Y - size.Height);

            vertex.EgressType = VertexType.Line;

            vertex2.IngressType = VertexType.Line;
            vertex2.EgressType = VertexType.Line;

            vertex3.IngressType = VertexType.Line;
            vertex3.EgressType = VertexType.Line;

            vertex4.IngressType = VertexType.Line;
            vertex4.EgressType = VertexType.Line;

            vertex.IngressType = VertexType.Line;

            entity.AddVertex(vertex);
            entity.AddVertex(vertex2);
            entity.AddVertex(vertex3);
            entity.AddVertex(vertex4);
            entity.Loop();
            return entity;
        }
    }
}
