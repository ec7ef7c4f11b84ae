/*
 * Keeps a ruler guide as one or two axis-aligned positions, where an infinite or NaN value stands
 * for an absent line. Snapping, hit testing, bounds and drawing all test the present axes against
 * a tolerance of a fixed number of screen pixels, converted to world units at the current zoom. A
 * missing axis spans the visible canvas in bounds and drawing. HitTest and GetSelectionItem return
 * the same NonFunctionalSelectionItem built once in the constructor.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace PartsDesignControl
{
    /// <summary>
    /// A guide line dragged from a ruler: a vertical line at x = HorizontalPos and/or a horizontal
    /// line at y = VerticalPos (infinity where there is none). Points near it snap onto it.
    /// </summary>
    public class RulerLine : DrawingItem, IInfluenceZone, ITransformable
    {
        /// <summary>
        /// At zoom 1 this is 5 / 96, about 0.052 world units; at zoom 2 it halves to about 0.026.
        /// </summary>
        private const float SnapDistancePixels = 5f;

        protected DrawingSettings mSettings;
        private float mHorizontalPos;
        private float mVerticalPos;
        private NonFunctionalSelectionItem mSelectionItem;

        public RulerLine(DrawingSettings settings, float horizontalPos, float verticalPos)
        {
            mSettings = settings;
            mHorizontalPos = horizontalPos;
            mVerticalPos = verticalPos;
            mSelectionItem = new NonFunctionalSelectionItem(this);
        }

        public float HorizontalPos => mHorizontalPos;

        public float VerticalPos => mVerticalPos;

        public bool ShowPositionLabel { get; set; }

        public PointF LabelMousePosition { get; set; }

        public override SelectionItem GetSelectionItem()
        {
            return mSelectionItem;
        }

        /// <summary>The snapping distance: a few screen pixels in world units.</summary>
        protected float GetTolerance()
        {
            // Without settings, or with a zoom of zero or less, zoom 1 is used, so the tolerance
            // stays finite and positive.
            float zoom = mSettings != null && mSettings.GetZoom() > 0 ? mSettings.GetZoom() : 1f;
            return SnapDistancePixels / (zoom * PartsDesignControl.ScreenToWorldFactor);
        }

        private bool HasVertical => !float.IsInfinity(mHorizontalPos) && !float.IsNaN(mHorizontalPos);

        private bool HasHorizontal => !float.IsInfinity(mVerticalPos) && !float.IsNaN(mVerticalPos);

        public virtual PointF InfluencePoint(float x, float y)
        {
            float tol = GetTolerance();
            // Each axis snaps on its own: with a vertical line at x = 2 and zoom 1, a point at
            // (2.03, 5) becomes (2, 5), and near a crossing both coordinates snap.
            if (HasVertical && Math.Abs(x - mHorizontalPos) <= tol)
                x = mHorizontalPos;
            if (HasHorizontal && Math.Abs(y - mVerticalPos) <= tol)
                y = mVerticalPos;
            return new PointF(x, y);
        }

        public override SelectionItem HitTest(float x, float y)
        {
            float tol = GetTolerance();
            bool hit = (HasVertical && Math.Abs(x - mHorizontalPos) <= tol) || (HasHorizontal && Math.Abs(y - mVerticalPos) <= tol);
            return hit ? mSelectionItem : null;
        }

        public override RectangleF GetBoundingRectangle(bool ultraPrecise)
        {
            // An axis with no line takes the canvas extent, so a vertical-only line at x = 3 gives
            // a zero-width rectangle from the canvas top to its bottom.
            RectangleF canvas = mSettings != null ? mSettings.GetCanvas() : RectangleF.Empty;
            float left = HasVertical ? mHorizontalPos : canvas.Left;
            float right = HasVertical ? mHorizontalPos : canvas.Right;
            float top = HasHorizontal ? mVerticalPos : canvas.Top;
            float bottom = HasHorizontal ? mVerticalPos : canvas.Bottom;
            return RectangleF.FromLTRB(left, top, right, bottom);
        }

        public virtual void Transform(Matrix m, TransformType t)
        {
            // An absent axis enters the matrix as 0 and its result is thrown away, so infinity
            // never passes through TransformPoints and the absent axis stays infinite.
            PointF[] pts = { new PointF(HasVertical ? mHorizontalPos : 0, HasHorizontal ? mVerticalPos : 0) };
            m.TransformPoints(pts);
            if (HasVertical)
                mHorizontalPos = pts[0].X;
            if (HasHorizontal)
                mVerticalPos = pts[0].Y;
        }

        public virtual PointF GetCenterPosition()
        {
            return new PointF(HasVertical ? mHorizontalPos : 0, HasHorizontal ? mVerticalPos : 0);
        }

        public override void Draw(DrawingSettings d, Graphics g)
        {
            RectangleF canvas = d.GetCanvas();
            using (Pen p = new Pen(d.GetColorizer()?.GetGuideEntityColor() ?? Color.Green, d.GetLineWidth()))
            {
                p.DashStyle = DashStyle.Dash;
                if (HasVertical)
                    g.DrawLine(p, mHorizontalPos, canvas.Top, mHorizontalPos, canvas.Bottom);
                if (HasHorizontal)
                    g.DrawLine(p, canvas.Left, mVerticalPos, canvas.Right, mVerticalPos);
            }
            if (ShowPositionLabel)
            {
                // For lines at x = 1.25 and y = 2 this reads X: 1.250" Y: 2.000"; Trim drops the
                // trailing space when only the vertical line exists.
                string label = (HasVertical ? $"X: {mHorizontalPos:F3}\" " : "") + (HasHorizontal ? $"Y: {mVerticalPos:F3}\"" : "");
                DrawLabel(d, g, label.Trim());
            }
        }

        /// <summary>Writes <paramref name="text"/> upright beside the mouse position.</summary>
        protected void DrawLabel(DrawingSettings d, Graphics g, string text)
        {
            float zoom = d.GetZoom() > 0 ? d.GetZoom() : 1f;
            // Two tolerances, so the label sits ten screen pixels from the mouse at any zoom.
            float offset = 2 * GetTolerance();
            // Dividing the size by zoom keeps the text the same size on screen.
            using (System.Drawing.Font font = new System.Drawing.Font("Arial", 10f / zoom))
            using (SolidBrush brush = new SolidBrush(d.GetColorizer()?.GetMeasureLineTextColor() ?? Color.Black))
            {
                GraphicsState state = g.Save();
                // World y runs upwards, so y is flipped here to keep the text from drawing upside
                // down.
                g.ScaleTransform(1, -1);
                // The y coordinate is negated to match the flipped axis; Restore then undoes the
                // flip for later drawing.
                g.DrawString(text, font, brush, LabelMousePosition.X + offset, -(LabelMousePosition.Y + offset));
                g.Restore(state);
            }
        }
    }
}
