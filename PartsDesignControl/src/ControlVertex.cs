using System.Drawing;
using System.Drawing.Drawing2D;

namespace PartsDesignControl
{
    /// <summary>
    /// The control point of one curved side of a vertex (its anchor). It moves on its own and
    /// is drawn as a small circle joined to its anchor.
    /// </summary>
    public class ControlVertex : Vertex
    {
        private Vertex mAnchor;

        public ControlVertex(Vertex anchor)
            : this(anchor, anchor.Position.X, anchor.Position.Y)
        {
        }

        public ControlVertex(Vertex anchor, float x, float y)
            : base(anchor.GetParentEntity(), new PointF(x, y), false)
        {
            mAnchor = anchor;
        }

        public override object Clone(Entity p)
        {
            // The copy keeps the same anchor and position; its parent comes from the anchor, not
            // from p.
            return new ControlVertex(mAnchor, myPoint.X, myPoint.Y);
        }

        public override void Draw(DrawingSettings ds, Graphics g, Pen p)
        {
            // The connecting line is drawn first so the handle circle sits on top.
            DrawConnectingLines(g);
            RectangleF r = GetBoundingRectangle(false);
            g.DrawEllipse(p, r.X, r.Y, r.Width, r.Height);
        }

        public override void DrawConnectingLines(Graphics g)
        {
            DrawingSettings s = mAnchor.GetParentEntity()?.GetDrawingSettings();
            // With no parent entity or settings, the line falls back to blue at width 0.001.
            using (Pen p = new Pen(s?.GetColorizer()?.GetControlHandleColor() ?? Color.Blue, s != null ? s.GetLineWidth() : 0.001f))
            {
                g.DrawLine(p, mAnchor.Position, myPoint);
            }
        }

        public override void Transform(Matrix m, TransformType t)
        {
            // Only the control point moves; the anchor is transformed separately.
            myPoint = Transform(m, myPoint);
        }
    }
}
