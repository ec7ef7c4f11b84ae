/*
 * Builds a two-vertex entity that draws as a straight arrow. Both curve control points are placed
 * at the midpoint, so the cubic segment stays on the line. The end vertex is an ArrowEndVertex,
 * which adds two barbs when drawn, and the entity reports its structure as not modifiable.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
/***************************************************************
 * DirectionArrow                                             
 **************************************************************/
namespace PartsDesignControl.DrawingItems
{
    public class DirectionArrow : Entity
    {
        public DirectionArrow(DrawingSettings settings, PointF startPoint, PointF endPoint)
            : base(settings)
        {
            Vertex p1 = new Vertex(this, startPoint);
            Vertex p2 = new ArrowEndVertex(this, endPoint);
            // Unit vector from end to start. Start and end must differ, since lm divides.
            PointF l = new PointF(p1.Position.X - p2.Position.X, p1.Position.Y - p2.Position.Y);
            float lm = (float)Math.Sqrt((l.X * l.X) + (l.Y * l.Y));
            l = new PointF(l.X / lm, l.Y / lm);
            ControlVertex c1;
            ControlVertex c2;
            c1 = p1.EgressControlPoint;
            c2 = p2.IngressControlPoint;
            // Midpoint of the segment: start (0,0), end (4,0) gives l=(-1,0), lm=4,
            // v=(4-2,0)=(2,0).
            PointF v = new PointF(p2.Position.X + ((lm / 2) * l.X), p2.Position.Y + ((lm / 2) * l.Y));
            c2.Position = v;
            c1.Position = v;
            // Only the link between the two vertices is a curve; the start has no ingress and the
            // end has no egress.
            p1.IngressType = VertexType.None;
            p1.EgressType = VertexType.Curve;
            p2.IngressType = VertexType.Curve;
            p2.EgressType = VertexType.None;
            AddVertexAndPreserve(p1);
            AddVertexAndPreserve(p2);
            AppByte1 = 1;
        }

        public override bool IsEntityStrucutureModifyable()
        {
            return false;
        }

        public class ArrowEndVertex : Vertex
        {
            public ArrowEndVertex(Entity parent, PointF p)
                : base(parent, p)
            {
            }

            public override void DrawConnectingLines(Graphics g)
            {
                base.DrawConnectingLines(g);
            }

            public override void Draw(DrawingSettings ds, Graphics g, Pen p)
            {
                // The barb direction comes from the ingress control point toward the vertex, so
                // the arrowhead lines up with the incoming segment.
                PointF l = new PointF(Position.X - IngressControlPoint.Position.X,
                                      Position.Y - IngressControlPoint.Position.Y);
                float lm = (float)Math.Sqrt((l.X * l.X) + (l.Y * l.Y));
                l = new PointF(l.X / lm, l.Y / lm);
                PointF b = new PointF(-l.Y, l.X);
                // Barbs start 0.5 units back and 0.5 units out on each side. A vertex at (4,0)
                // with its control at (2,0) gives lines from (3.5,0.5) and (3.5,-0.5) to the tip.
                PointF ap = new PointF(Position.X - (l.X * 0.5f), Position.Y - (l.Y * 0.5f));
                g.DrawLine(p,
                    new PointF(ap.X + (b.X * 0.5f), ap.Y + (b.Y * 0.5f)),
                    Position);
                g.DrawLine(p,
                    new PointF(ap.X - (b.X * 0.5f), ap.Y - (b.Y * 0.5f)),
                    Position);
                base.Draw(ds, g, p);
            }

            public override object Clone(Entity p)
            {
                // Clones as ArrowEndVertex so the arrowhead is kept in the copy, then passes it to
                // CloneSet.
                ArrowEndVertex v = new ArrowEndVertex(p, myPoint);
                CloneSet(v, p);
                return v;
            }
        }
    }
}
