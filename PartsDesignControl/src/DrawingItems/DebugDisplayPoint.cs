/*
 * Draws a cross of fixed size in a fixed color at a point, for debugging. Subclasses built with
 * the color-only constructor can override GetPoint to supply a point worked out at draw time.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
/***************************************************************
 * DebugDisplayPoint                                               
 * Draws a colored cross at a set point.                                   
 **************************************************************/
namespace PartsDesignControl.DrawingItems
{
    public class DebugDisplayPoint : DrawingItem
    {
        private PointF mPoint;
        private Color mColor;
        public DebugDisplayPoint(PointF p, Color color)
        {
            mPoint = p;
            mColor = color;
        }

        /// <summary>
        /// mPoint stays at (0,0) here, so GetPoint should be overridden.
        /// </summary>
        protected DebugDisplayPoint(Color color)
        {
            mColor = color;
        }

        public override void Draw(DrawingSettings d, Graphics g)
        {
            PointF point = GetPoint();
            using (Pen p = new Pen(mColor, 0.001f))
            {
                // Each arm reaches 0.3 units out from the point: for (2,1), the horizontal line
                // runs from (1.7,1) to (2.3,1). The size does not depend on zoom.
                g.DrawLine(p, point.X - 0.3f, point.Y, point.X + 0.3f, point.Y);
                g.DrawLine(p, point.X, point.Y - 0.3f, point.X, point.Y + 0.3f);
            }
        }

        public override RectangleF GetBoundingRectangle()
        {
            return base.GetBoundingRectangle();
        }

        public override RectangleF GetBoundingRectangle(bool ultraPrecise)
        {
            // Zero-sized rectangle at the origin whatever the flag is.
            return new RectangleF();
        }

        protected virtual PointF GetPoint()
        {
            return mPoint;
        }

    }
}
