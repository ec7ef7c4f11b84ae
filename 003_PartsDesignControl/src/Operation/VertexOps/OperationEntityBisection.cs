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
            if (args.Length == 0)
            {
                throw new InvalidOperationParametersException();
            }
            OperationEntityBisection.BisectionType bisectionType = (OperationEntityBisection.BisectionType)args[0];
            float num2;
            if (args.Length > 1)
            {
                num2 = (float)args[1];
            }
            else
            {
                num2 = 0f;
            }

            NestedCommandCommand nestedCommandCommand = new NestedCommandCommand();
            RectangleF overlay2 = GetWorld().GetSelection().GetBoundingRectangle(true);
            PointF boundsCenter = new PointF((overlay2.Right + overlay2.Left) / 2f, (overlay2.Top + overlay2.Bottom) / 2f);
            if (overlay2.Width > 0f && overlay2.Height > 0f)
            {
                Entity rectangle;
                switch (bisectionType)
                {
                    case OperationEntityBisection.BisectionType.Horizontal:
                        {
                            overlay2.Inflate(10f, 0f);
                            rectangle = CreateRectangle(new PointF(overlay2.Left, boundsCenter.Y + num2), overlay2.Size);
                            break;
                        }
                    default:
                        {
                            overlay2.Inflate(0f, 10f);
                            rectangle = CreateRectangle(new PointF(boundsCenter.X + num2, overlay2.Bottom), overlay2.Size);
                            break;
                        }
                }
                ArrayList arrayList = new ArrayList();
                foreach (SelectionItem selectedItem in GetWorld().GetSelection())
                {
                    if (selectedItem is EntitySelectionItem)
                    {
                        Entity entity = (Entity)selectedItem.GetItem();
                        arrayList.Add(entity);
                    }
                    else if (selectedItem is GroupSelectionItem)
                    {
                        foreach (Entity editable in ((Group)selectedItem.GetItem()).GetEditables())
                        {
                            arrayList.Add(editable);
                        }
                    }
                }
                ArrayList arrayList2 = new ArrayList();
                foreach (Entity item in arrayList)
                {
                    foreach (Entity item2 in global::PartsDesignControl.DrawingPathLib.Boolean.SkiaPathHelper.Difference(item, rectangle, GetSettings()))
                    {
                        item2.EntityPosition = item.EntityPosition;
                        item2.EntityVector = item.EntityVector;
                        item2.ArtworkPosition = item.ArtworkPosition;
                        item2.ArtworkVector = item.ArtworkVector;
                        item2.CoverageId = item.CoverageId;
                        arrayList2.Add(item2);
                    }
                    foreach (Entity item3 in global::PartsDesignControl.DrawingPathLib.Boolean.SkiaPathHelper.Intersection(item, rectangle, GetSettings()))
                    {
                        item3.EntityPosition = item.EntityPosition;
                        item3.EntityVector = item.EntityVector;
                        item3.ArtworkPosition = item.ArtworkPosition;
                        item3.ArtworkVector = item.ArtworkVector;
                        item3.CoverageId = item.CoverageId;
                        arrayList2.Add(item3);
                    }
                }
                DeleteSelectionCommand deleteSelectionCommand = new DeleteSelectionCommand(GetWorld(), GetWorld().DrawingSettings, GetWorld().GetSelection());
                deleteSelectionCommand.Execute();
                nestedCommandCommand.AddCommand(deleteSelectionCommand);
                Selection selection = new Selection();
                Selection selection2 = new Selection();
                foreach (Entity item4 in arrayList2)
                {
                    System.Drawing.RectangleF rectangleF = item4.GetBoundingRectangle(true);
                    if (bisectionType == OperationEntityBisection.BisectionType.Horizontal)
                    {
                        float num3 = System.Math.Abs(boundsCenter.Y + num2 - rectangleF.Bottom);
                        float num4 = System.Math.Abs(boundsCenter.Y + num2 - rectangleF.Top);
                        if (num3 > num4)
                        {
                            selection.Add(item4.GetSelectionItem(), true);
                        }
                        else
                        {
                            selection2.Add(item4.GetSelectionItem(), true);
                        }
                    }
                    else
                    {
                        float num5 = System.Math.Abs(boundsCenter.X + num2 - rectangleF.Left);
                        float num6 = System.Math.Abs(boundsCenter.X + num2 - rectangleF.Right);
                        if (num5 > num6)
                        {
                            selection.Add(item4.GetSelectionItem(), true);
                        }
                        else
                        {
                            selection2.Add(item4.GetSelectionItem(), true);
                        }
                    }


                    AddDrawingItemToDrawingCommand command = new AddDrawingItemToDrawingCommand(GetWorld(), item4);
                    nestedCommandCommand.AddCommand(command);
                    command.Execute();
                }
                PointF basePoint;
                PointF destinationPoint;
                PointF basePoint2;
                PointF destinationPoint2;
                if (bisectionType == OperationEntityBisection.BisectionType.Horizontal)
                {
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
