using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace PartsDesignControl
{
    /// <summary>
    /// How the control paints: the items draw in world inches (page unit inch, scaled by the zoom, y upwards,
    /// the camera at the top left), the grid under them, the rulers along the top and left edges in pixels.
    /// </summary>
    public partial class PartsDesignControl
    {
        /// <summary>The rulers' width in pixels.</summary>
        private const int RulerSize = 20;

        /// <summary>Screen pixels per inch in x and y.</summary>
        private SizeF mDpi = new SizeF(ScreenToWorldFactor, ScreenToWorldFactor);

        /// <summary>
        /// The client height at the last resize, in pixels. It starts at 0.
        /// </summary>
        private int mHeight;

        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);
            using (Graphics g = CreateGraphics())
                mDpi = new SizeF(g.DpiX, g.DpiY);
            // Converts mouse pixels to inches with the real DPI, once the handle exists.
            mMouse.ScalingFactor = new PointF(1f / mDpi.Width, 1f / mDpi.Height);
        }

        /// <summary>The bottom edge stays where it is in the world when the control is resized (y goes upwards).</summary>
        protected override void OnResize(EventArgs e)
        {
            // Growing by h pixels raises the camera by h / (zoom × dpi) inches. At zoom 1 and 96
            // dpi, 96 pixels give 1 inch.
            mCameraPoint.Y += (ClientSize.Height - mHeight) / (mZoom * mDpi.Height);
            mHeight = ClientSize.Height;
            base.OnResize(e);
        }

        private PointF ScreenToWorld(Point p)
        {
            // Screen y points down and world y points up, hence the subtraction.
            return new PointF(mCameraPoint.X + p.X / (mZoom * mDpi.Width), mCameraPoint.Y - p.Y / (mZoom * mDpi.Height));
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            g.Clear(mColorizer.GetCanvasBackgroundColor());
            g.SmoothingMode = SmoothingMode.AntiAlias;
            bool rulers = IsDrawingMode(DrawingModes.DrawRulers);
            // Without RulersOnTop the rulers are drawn first, so the items paint over them.
            if (rulers && !IsDrawingMode(DrawingModes.RulersOnTop))
                DrawRulers(g);

            // The world transform is undone afterwards so the rulers after it draw in pixels.
            GraphicsState state = g.Save();
            g.PageUnit = GraphicsUnit.Inch;
            // The negative y scale flips the axis upwards. The translation is prepended, so it is
            // in world inches.
            g.ScaleTransform(mZoom, -mZoom);
            g.TranslateTransform(-mCameraPoint.X, -mCameraPoint.Y);
            if (IsDrawingMode(DrawingModes.SnapToGrid))
                DrawGrid(g);
            mDrawing.Draw(this, g);
            if (IsDrawingMode(DrawingModes.DisplayUnnestedIndicator) && !mUnnestedItemsBounds.IsEmpty)
            {
                using (Pen p = new Pen(mColorizer.GetVisualizationRedColor(), 2 * GetLineWidth()) { DashStyle = DashStyle.Dash })
                    g.DrawRectangle(p, mUnnestedItemsBounds.X, mUnnestedItemsBounds.Y, mUnnestedItemsBounds.Width, mUnnestedItemsBounds.Height);
            }
            g.Restore(state);

            if (rulers && IsDrawingMode(DrawingModes.RulersOnTop))
                DrawRulers(g);
            base.OnPaint(e);
        }

        /// <summary>Lines at the snap grid's spacing, unless they would lie closer than a few pixels.</summary>
        private void DrawGrid(Graphics g)
        {
            float spacing = GetGridSpacing();
            // Lines closer than 4 pixels are skipped. Spacing 0.1 inch at zoom 1 and 96 dpi gives
            // 9.6 pixels, which is drawn.
            if (spacing * mZoom * mDpi.Width < 4)
                return;
            RectangleF c = GetCanvas();
            using (Pen p = new Pen(Color.FromArgb(40, mColorizer.GetBasicColor()), GetLineWidth()))
            {
                // Starting at the floor keeps the lines on multiples of the spacing.
                for (float x = (float)Math.Floor(c.Left / spacing) * spacing; x <= c.Right; x += spacing)
                    g.DrawLine(p, x, c.Top, x, c.Bottom);
                for (float y = (float)Math.Floor(c.Top / spacing) * spacing; y <= c.Bottom; y += spacing)
                    g.DrawLine(p, c.Left, y, c.Right, y);
            }
        }

        private void DrawRulers(Graphics g)
        {
            // A centimetre is 1 / 2.54 inch.
            float unit = mRulerType == RulerType.Inches ? 1f : 1f / 2.54f;
            // numbered ticks 40 to 160 pixels apart, a power of two of the unit
            float step = 1f;
            // At zoom 1 and 96 dpi one inch spans 96 pixels, so the step stays 1. At zoom 0.25 it
            // spans 24 pixels and the step doubles to 2.
            while (step * unit * mZoom * mDpi.Width < 40)
                step *= 2;
            while (step * unit * mZoom * mDpi.Width > 160)
                step /= 2;
            using (SolidBrush back = new SolidBrush(SystemColors.Control))
            using (SolidBrush text = new SolidBrush(mColorizer.GetBasicColor()))
            using (Pen pen = new Pen(mColorizer.GetBasicColor()))
            using (System.Drawing.Font font = new System.Drawing.Font(FontFamily.GenericSansSerif, 7f))
            {
                g.FillRectangle(back, 0, 0, ClientSize.Width, RulerSize);
                g.FillRectangle(back, 0, 0, RulerSize, ClientSize.Height);
                DrawRulerTicks(g, pen, font, text, true, unit, step);
                DrawRulerTicks(g, pen, font, text, false, unit, step);
                // The corner square is repainted over the ends of both rulers' ticks.
                g.FillRectangle(back, 0, 0, RulerSize, RulerSize);
            }
        }

        /// <summary>Four ticks per step along one ruler, the first of each four long and numbered in ruler units.</summary>
        private void DrawRulerTicks(Graphics g, Pen pen, System.Drawing.Font font, Brush text, bool horizontal, float unit, float step)
        {
            float minor = step / 4;
            float origin = horizontal ? mCameraPoint.X : mCameraPoint.Y;
            // This is negative for the vertical ruler because world y falls going down the screen.
            // Pixel positions therefore still grow with n.
            float pixels = horizontal ? mZoom * mDpi.Width : -mZoom * mDpi.Height;
            float length = horizontal ? ClientSize.Width : ClientSize.Height;
            double first = origin / unit / minor;
            // Starts at the tick on or just outside the near edge. The vertical ruler counts k
            // downwards.
            int k0 = (int)(horizontal ? Math.Floor(first) : Math.Ceiling(first));
            for (int n = 0; ; n++)
            {
                int k = horizontal ? k0 + n : k0 - n;
                float p = (k * minor * unit - origin) * pixels;
                // The loop stops at the first tick past the far edge.
                if (p > length)
                    break;
                // Every fourth tick spans the full ruler width.
                float tick = k % 4 == 0 ? RulerSize : RulerSize / 3f;
                if (horizontal)
                    g.DrawLine(pen, p, RulerSize - tick, p, RulerSize);
                else
                    g.DrawLine(pen, RulerSize - tick, p, RulerSize, p);
                if (k % 4 == 0)
                    g.DrawString((k * minor).ToString("0.##"), font, text, horizontal ? p + 2 : 1, horizontal ? 1 : p + 2);
            }
        }
    }
}
