/*
 * Draws the markers of a free-point wrap pick: a filled dot at each of up to two picked points and
 * an outlined ring at the hover point. All of them use the colorizer's wrap-edge preview colour,
 * or orange without a colorizer. Nothing is drawn unless Display is set, and each position is
 * drawn only while it has a value. The radius follows the zoom, so the markers keep one screen
 * size.
 */
using System;
using System.Drawing;

/***************************************************************
 * WrapEdgeFreePointMarkerItem
 * Marks the points picked on an outline for a free-point wrap
 * span, and the point under the mouse.
 **************************************************************/
namespace PartsDesignControl.DrawingItems
{
    public class WrapEdgeFreePointMarkerItem : DrawingItem
    {
        private const float MarkerPixels = 6f;

        public bool Display { get; set; }

        public Drawing World { get; set; }

        public PointF? FirstPickPosition { get; set; }

        public PointF? SecondPickPosition { get; set; }

        public PointF? HoverPosition { get; set; }

        public WrapEdgeFreePointMarkerItem()
        {
            Zorder = -60;
        }

        public override SelectionItem GetSelectionItem()
        {
            return new NonFunctionalSelectionItem(this);
        }

        public override void Draw(DrawingSettings d, Graphics g)
        {
            if (!Display)
                return;
            float r = MarkerRadius(d);
            Color color = d.GetColorizer()?.GetWrapEdgePreviewColor() ?? Color.Orange;
            using (SolidBrush picked = new SolidBrush(color))
            using (Pen hover = new Pen(color, d.GetLineWidth()))
            {
                // The two picks share one filled brush; a pick with no value is skipped.
                foreach (PointF? p in new[] { FirstPickPosition, SecondPickPosition })
                    if (p.HasValue)
                        g.FillEllipse(picked, p.Value.X - r, p.Value.Y - r, 2 * r, 2 * r);
                if (HoverPosition.HasValue)
                    g.DrawEllipse(hover, HoverPosition.Value.X - r, HoverPosition.Value.Y - r, 2 * r, 2 * r);
            }
        }

        public override RectangleF GetBoundingRectangle(bool ultraPrecise)
        {
            RectangleF r = RectangleF.Empty;
            bool first = true;
            foreach (PointF? p in new[] { FirstPickPosition, SecondPickPosition, HoverPosition })
            {
                if (!p.HasValue)
                    continue;
                RectangleF b = new RectangleF(p.Value, SizeF.Empty);
                // This is the union of zero-size rectangles at the set points, without the marker
                // radius. First pick (0, 0) and hover (2, 1) give (0, 0, 2, 1); with no point set
                // the result stays RectangleF.Empty.
                r = first ? b : RectangleF.Union(r, b);
                first = false;
            }
            return r;
        }

        private float MarkerRadius(DrawingSettings d)
        {
            float zoom = d.GetZoom() > 0 ? d.GetZoom() : 1f;
            // The radius is 6 pixels divided by zoom times ScreenToWorldFactor, in world units. A
            // zoom of 0 or less counts as 1.
            return MarkerPixels / (zoom * global::PartsDesignControl.PartsDesignControl.ScreenToWorldFactor);
        }
    }
}
