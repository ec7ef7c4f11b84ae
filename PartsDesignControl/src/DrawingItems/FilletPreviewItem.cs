using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace PartsDesignControl.DrawingItems
{
    public class FilletPreviewItem : DrawingItem
    {
        public bool Display { get; set; }
        public PointF ArcCenter { get; set; }
        public float Radius { get; set; }
        public bool HasArc { get; set; }

        public PointF TrimPointIn { get; set; }
        public PointF TrimPointOut { get; set; }
        public int VertexIndex { get; set; }
        public Entity ParentEntity { get; set; }

        public List<(PointF s, PointF c1, PointF c2, PointF e)> ArcSegments { get; set; }
        public List<(PointF s, PointF c1, PointF c2, PointF e)> AltArcSegments { get; set; }
        public List<PointF> CrossingPoints { get; set; }
        public List<(double, double, bool, bool)> ArcZones { get; set; }
        public List<(int fromVi, int toVi, bool viaArc, int arcType)> ArcRemovalPaths { get; set; }
        public PointF? MagnetVertex1 { get; set; }
        public PointF? MagnetVertex2 { get; set; }
        /// <summary>
        /// True when the preview should draw the two magnet endpoint
        /// markers (<see cref="MagnetVertex1"/> and
        /// <see cref="MagnetVertex2"/>).
        /// </summary>
        public bool MagnetMode { get; set; }

        /// <summary>
        /// True when corner-arc mode is active. In this mode the radius
        /// handle is not drawn; the box-select marquee, corner anchors
        /// and corner segments are drawn instead, and the main arc uses
        /// the preview color unless the radius is at its maximum.
        /// </summary>
        public bool CornerMode { get; set; }
        public bool AtMaxRadius { get; set; }

        /// <summary>
        /// Corner anchors, rendered in corner mode as small filled
        /// diamonds at their position.
        /// </summary>
        public List<PointF> CornerVertices { get; set; }

        /// <summary>
        /// Corner arc previews, rendered in corner mode as cubic Bezier
        /// strokes in the preview color.
        /// </summary>
        /// <remarks>
        /// Each tuple holds (P0, C1, C2, P3) for one cubic Bezier.
        /// Drawn regardless of <see cref="MagnetMode"/>.
        /// </remarks>
        public List<(PointF p0, PointF c1, PointF c2, PointF p3)> CornerSegments { get; set; }

        /// <summary>
        /// Entity that <see cref="CornerVertices"/> and
        /// <see cref="CornerSegments"/> belong to.
        /// </summary>
        public Entity CornerHitmapEntity { get; set; }

        /// <summary>
        /// In-progress box-select rectangle in world coordinates, drawn
        /// as a marquee in corner mode. <c>RectangleF.Empty</c> when
        /// there is none.
        /// </summary>
        public RectangleF BoxSelectRect { get; set; }

        public FilletPreviewItem()
        {
            Zorder = -99;
            // AltArcSegments, CornerVertices and CornerSegments stay null here, which is why Draw
            // null-checks each list before using it.
            ArcSegments = new List<(PointF, PointF, PointF, PointF)>();
            CrossingPoints = new List<PointF>();
            ArcZones = new List<(double, double, bool, bool)>();
            ArcRemovalPaths = new List<(int, int, bool, int)>();
        }

        public override SelectionItem GetSelectionItem()
        {
            return new NonFunctionalSelectionItem(this);
        }

        public override void Draw(DrawingSettings d, Graphics g)
        {
            // A radius of 0.001 or less hides everything, including the corner-mode marquee,
            // anchors and segments.
            if (!Display || Radius <= 0.001f) return;

            g.SmoothingMode = SmoothingMode.AntiAlias;

            float dia = Radius * 2;
            float zoom = d.GetZoom();
            // aa is the world length of one screen pixel. For example, if zoom times
            // ScreenToWorldFactor is 200, aa is 0.005 and wide is 0.0075.
            float aa = 1f / (zoom * PartsDesignControl.ScreenToWorldFactor);
            // The 0.0005 floor keeps strokes visible when aa becomes tiny at high zoom.
            float wide = Math.Max(1.5f * aa, 0.0005f);

            Color previewCol = d.GetColorizer()?.GetRadiusPreviewColor() ?? Color.Red;

            // ---- Radius handle ----
            // Skipped in corner mode.
            if (!CornerMode)
            {
                // The arm is 30% of the radius, capped at 14 px and floored at 5 px; the floor
                // wins on conflict. With aa 0.01 and radius 0.1: min(0.14, 0.03) = 0.03, then
                // max(0.03, 0.05) = 0.05.
                float crossR = Math.Max(Math.Min(14f * aa, Radius * 0.30f), 5f * aa);
                float ringR = Math.Max(Math.Min(7f * aa, Radius * 0.15f), 3.5f * aa);
                float penW = Math.Max(1.8f * aa, 0.0005f);
                // The text height is 14 px, but never less than 0.02 world units.
                float fontSz = Math.Max(14f * aa, 0.02f);

                // Tether circle — faint visual indicator of the radius being previewed.
                using (Pen circlePen = new Pen(Color.FromArgb(200, Color.Red), wide))
                    g.DrawEllipse(circlePen, ArcCenter.X - Radius, ArcCenter.Y - Radius, dia, dia);

                using (Pen crossPen = new Pen(Color.Red, wide))
                {
                    g.DrawLine(crossPen, ArcCenter.X - crossR, ArcCenter.Y,
                                         ArcCenter.X + crossR, ArcCenter.Y);
                    g.DrawLine(crossPen, ArcCenter.X, ArcCenter.Y - crossR,
                                         ArcCenter.X, ArcCenter.Y + crossR);
                }

                // The handle sits on the circle at angle zero, directly right of the centre.
                float hx = ArcCenter.X + Radius;
                float hy = ArcCenter.Y;
                using (Brush fillBrush = new SolidBrush(Color.FromArgb(220, Color.White)))
                using (Pen ringPen = new Pen(Color.Red, penW))
                {
                    g.FillEllipse(fillBrush, hx - ringR, hy - ringR, ringR * 2, ringR * 2);
                    g.DrawEllipse(ringPen, hx - ringR, hy - ringR, ringR * 2, ringR * 2);
                }
                // Dashed leader from center to handle.
                using (Pen leaderPen = new Pen(Color.FromArgb(120, Color.Red), wide * 0.7f))
                {
                    leaderPen.DashStyle = DashStyle.Dash;
                    g.DrawLine(leaderPen, ArcCenter.X, ArcCenter.Y, hx, hy);
                }

                // The radius is shown with three decimals and an inch mark, e.g. 0.250".
                string label = $"{Radius:F3}\"";
                using (Font font = new Font("Segoe UI", fontSz, GraphicsUnit.World))
                using (Brush textBrush = new SolidBrush(Color.FromArgb(200, Color.Red)))
                {
                    // Clone returns a separate matrix, so the saved copy survives the translate
                    // and scale and must be disposed after restoring.
                    var savedTransform = g.Transform.Clone();
                    g.TranslateTransform(hx + ringR * 1.5f, hy);
                    // Y is flipped locally so the text is not mirrored under the world transform.
                    // The -fontSz/2 offset roughly centres the text on hy.
                    g.ScaleTransform(1, -1);
                    g.DrawString(label, font, textBrush, 0, -fontSz * 0.5f);
                    // Restoring matters because the sections below draw in plain world
                    // coordinates.
                    g.Transform = savedTransform;
                    savedTransform.Dispose();
                }
            }

            // ---- Box-select marquee (drawn first so the corner vertices
            //       and arc previews paint on top). ----
            if (CornerMode && BoxSelectRect.Width > 0.001f && BoxSelectRect.Height > 0.001f)
            {
                using (Brush fillBrush = new SolidBrush(Color.FromArgb(30, 100, 150, 255)))
                using (Pen borderPen = new Pen(Color.FromArgb(150, 50, 100, 200), wide))
                {
                    borderPen.DashStyle = DashStyle.Dash;
                    g.FillRectangle(fillBrush, BoxSelectRect);
                    g.DrawRectangle(borderPen, BoxSelectRect.X, BoxSelectRect.Y,
                        BoxSelectRect.Width, BoxSelectRect.Height);
                }
            }

            // ---- Per-corner vertex anchors ----
            // Small filled diamonds at every corner vertex. Drawn before
            // the arc preview so the arcs overlap the anchors.
            if (CornerMode && CornerVertices != null && CornerVertices.Count > 0)
            {
                float anchorR = Math.Max(6f * aa, 0.003f);
                // Only previewCol's RGB is used; its alpha is replaced by 220 for the fill and 255
                // for the outline.
                using (Brush fillBrush = new SolidBrush(Color.FromArgb(220, previewCol.R, previewCol.G, previewCol.B)))
                using (Pen strokePen = new Pen(Color.FromArgb(255, previewCol.R, previewCol.G, previewCol.B), wide))
                {
                    foreach (var v in CornerVertices)
                    {
                        // The points are top, right, bottom and left, each anchorR from v.
                        PointF[] diamond = new PointF[]
                        {
                            new PointF(v.X,            v.Y + anchorR),
                            new PointF(v.X + anchorR,  v.Y),
                            new PointF(v.X,            v.Y - anchorR),
                            new PointF(v.X - anchorR,  v.Y)
                        };
                        g.FillPolygon(fillBrush, diamond);
                        g.DrawPolygon(strokePen, diamond);
                    }
                }
            }

            // ---- Corner segment preview ----
            // Drawn regardless of MagnetMode.
            if (CornerMode && CornerSegments != null && CornerSegments.Count > 0)
            {
                using (Pen fwdPen = new Pen(Color.FromArgb(180, previewCol.R, previewCol.G, previewCol.B), wide * 2f))
                {
                    foreach (var (p0, c1, c2, p3) in CornerSegments)
                        g.DrawBezier(fwdPen, p0, c1, c2, p3);
                }
            }

            // ---- Magnet indicator dots ----
            if (MagnetMode)
            {
                float ds = Math.Max(6f * aa, 0.003f);
                using (Brush fillBrush = new SolidBrush(Color.FromArgb(220, previewCol.R, previewCol.G, previewCol.B)))
                using (Pen strokePen = new Pen(Color.FromArgb(255, previewCol.R, previewCol.G, previewCol.B), wide))
                {
                    if (MagnetVertex1.HasValue)
                    {
                        PointF p = MagnetVertex1.Value;
                        g.FillEllipse(fillBrush, p.X - ds, p.Y - ds, ds * 2, ds * 2);
                        g.DrawEllipse(strokePen, p.X - ds, p.Y - ds, ds * 2, ds * 2);
                    }
                    if (MagnetVertex2.HasValue)
                    {
                        PointF p = MagnetVertex2.Value;
                        g.FillEllipse(fillBrush, p.X - ds, p.Y - ds, ds * 2, ds * 2);
                        g.DrawEllipse(strokePen, p.X - ds, p.Y - ds, ds * 2, ds * 2);
                    }
                }
            }

            // ---- Alt arc (drawn dashed for reference) ----
            if (!CornerMode && HasArc && AltArcSegments != null && AltArcSegments.Count > 0)
            {
                using (Pen altPen = new Pen(Color.FromArgb(120, Color.Red), wide))
                {
                    altPen.DashStyle = DashStyle.Dash;
                    foreach (var (s, c1, c2, e) in AltArcSegments)
                        g.DrawBezier(altPen, s.X, s.Y, c1.X, c1.Y, c2.X, c2.Y, e.X, e.Y);
                }
            }

            // ---- Main fillet arc ----
            if (HasArc && ArcSegments != null && ArcSegments.Count > 0)
            {
                // In corner mode the colour matches the anchors / dots
                // unless the radius is at its maximum.
                using (Pen arcPen = new Pen(CornerMode && !AtMaxRadius ? previewCol : Color.Red, wide * 2f))
                {
                    foreach (var (s, c1, c2, e) in ArcSegments)
                        g.DrawBezier(arcPen, s.X, s.Y, c1.X, c1.Y, c2.X, c2.Y, e.X, e.Y);
                }

                // Crossing point markers.
                if (!CornerMode && CrossingPoints != null && CrossingPoints.Count > 0)
                {
                    // This uses the same clamp as the handle. With aa 0.01 and radius 1: min(0.03,
                    // 0.1) = 0.03, then max(0.03, 0.015) = 0.03.
                    float mr = Math.Max(Math.Min(3f * aa, Radius * 0.10f), 1.5f * aa);
                    using (Brush dotBrush = new SolidBrush(Color.FromArgb(200, Color.OrangeRed)))
                    {
                        foreach (PointF cp in CrossingPoints)
                            g.FillEllipse(dotBrush, cp.X - mr, cp.Y - mr, mr * 2, mr * 2);
                    }
                }
            }
        }

        public override RectangleF GetBoundingRectangle(bool ultraPrecise)
        {
            // Unlike Draw's 0.001 cutoff, only a non-positive radius gives the zero-size rectangle
            // at the centre.
            if (!Display || Radius <= 0) return new RectangleF(ArcCenter.X, ArcCenter.Y, 0, 0);
            // The bounds cover the circle plus a 10% margin. Radius 1 at (0,0) gives (-1.1, -1.1,
            // 2.2, 2.2).
            float pad = Radius * 0.1f;
            float x = ArcCenter.X - Radius - pad;
            float y = ArcCenter.Y - Radius - pad;
            float sz = (Radius + pad) * 2;
            return new RectangleF(x, y, sz, sz);
        }
    }
}
