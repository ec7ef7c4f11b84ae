using System;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace PartsDesignControl.DrawingItems
{
    /// <summary>
    /// Wrap-edge ghost preview. A simple non-functional drawing item that
    /// owns a single <see cref="GraphicsPath"/> and renders it as a thin
    /// solid outline whenever <see cref="Display"/> is set.
    ///
    /// Selection participation is intentionally disabled via
    /// <see cref="GetSelectionItem"/> returning a
    /// <see cref="NonFunctionalSelectionItem"/> so the preview cannot be
    /// clicked, dragged, deleted, or otherwise treated as user data.
    /// </summary>
    public class WrapEdgePreviewItem : DrawingItem
    {
        private const string TracePrefix = "[WrapEdge][Preview]";

        /// <summary>
        /// True when this item should be drawn.
        /// </summary>
        public bool Display { get; set; }

        /// <summary>
        /// Ghost path to draw. Must be non-null and have at least two
        /// points to render anything.
        /// </summary>
        private GraphicsPath mGhostPath;
        public GraphicsPath GhostPath
        {
            get { return mGhostPath; }
            set
            {
                // Assigning the same path again must return here, or it would be disposed and then
                // kept as the current path.
                if (mGhostPath == value) return;
                // The item is the sole owner of the ghost path once it's
                // been handed to us. Dispose any previous path here so the
                // GDI handle isn't leaked by repeated handoffs. A caller
                // that wants to retain the old path should capture it
                // before assigning the new one.
                mGhostPath?.Dispose();
                mGhostPath = value;
            }
        }

        /// <summary>
        /// Color used to draw the ghost outline when the colorizer does
        /// not supply one. Defaults to a translucent dark gray.
        /// </summary>
        public Color GhostOutlineColor { get; set; } = Color.FromArgb(160, 40, 40, 40);

        /// <summary>
        /// Stroke width in inches. Default 0.03".
        /// </summary>
        public float StrokeWidth { get; set; } = 0.03f;

        public WrapEdgePreviewItem()
        {
            Zorder = -50;
        }

        public override SelectionItem GetSelectionItem()
        {
            return new NonFunctionalSelectionItem(this);
        }

        public override RectangleF GetBoundingRectangle(bool ultraPrecise)
        {
            // A hidden preview reports no extent, whatever path it holds.
            if (!Display) return RectangleF.Empty;
            // With no points, the min and max below would stay at float.MaxValue and
            // float.MinValue, so the empty case returns early.
            if (GhostPath == null || GhostPath.PointCount == 0) return RectangleF.Empty;

            // Compute the axis-aligned bounds by scanning the path points.
            float minX = float.MaxValue, minY = float.MaxValue;
            float maxX = float.MinValue, maxY = float.MinValue;
            // PathPoints includes Bezier control points, so the box encloses the control polygon
            // and can exceed the drawn curve. Stroke width is not added.
            foreach (PointF p in GhostPath.PathPoints)
            {
                if (p.X < minX) minX = p.X;
                if (p.X > maxX) maxX = p.X;
                if (p.Y < minY) minY = p.Y;
                if (p.Y > maxY) maxY = p.Y;
            }
            return new RectangleF(minX, minY, maxX - minX, maxY - minY);
        }

        public override void Draw(DrawingSettings d, Graphics g)
        {
            if (!Display) return;
            // A single-point path draws nothing, even though GetBoundingRectangle still reports
            // its point.
            if (GhostPath == null || GhostPath.PointCount < 2) return;

            g.SmoothingMode = SmoothingMode.AntiAlias;

            // Null settings count as zoom 1. The 0.01 floor keeps the width finite.
            float zoom = Math.Max(d?.GetZoom() ?? 1.0f, 0.01f);
            // The stroke is one screen pixel wide at any zoom.
            float effectiveWidth = 1.0f / (zoom * PartsDesignControl.ScreenToWorldFactor);

            using (Pen pen = new Pen(
                d?.GetColorizer()?.GetWrapEdgePreviewColor() ?? GhostOutlineColor,
                effectiveWidth)
            {
                DashStyle = DashStyle.Solid,
                StartCap = LineCap.Round,
                EndCap = LineCap.Round
            })
            {
                g.DrawPath(pen, GhostPath);
            }
        }

        /// <summary>
        /// Clears (and disposes) the ghost path.
        /// </summary>
        public void Clear()
        {
            // This goes through the setter, which disposes the old path.
            GhostPath = null;
        }
    }
}
