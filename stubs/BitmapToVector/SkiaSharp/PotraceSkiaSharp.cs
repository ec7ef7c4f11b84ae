// Stand-in for BitmapToVector.SkiaSharp (the Potrace port's SkiaSharp adapter, not served here):
// PotraceSkiaSharp.Trace as PartsDesignControl's ImageImporter calls it. A small tracer in
// Potrace's steps: the outlines of the dark pixels, a polygon within a pixel of each, then
// corners or curves at its vertices by Potrace's alpha rule, and optionally joined curves.
using System;
using System.Collections.Generic;
using SkiaSharp;

namespace BitmapToVector.SkiaSharp
{
    /// <summary>
    /// Traces the dark regions of a bitmap into closed outlines.
    /// </summary>
    public static class PotraceSkiaSharp
    {
        /// <summary>How far, in pixels, the polygon may stray from the pixel outline.</summary>
        private const float PolygonTolerance = 1f;

        private struct Segment
        {
            public bool Corner;
            public SKPoint C1;
            public SKPoint C2;
            public SKPoint End;
        }

        /// <summary>
        /// One closed path per outline (outer edges and holes alike) of the pixels darker than mid grey,
        /// in pixel coordinates of the bitmap (y down).
        /// </summary>
        public static IEnumerable<SKPath> Trace(PotraceParam param, SKBitmap bitmap)
        {
            var paths = new List<SKPath>();
            foreach (List<SKPoint> outline in TraceOutlines(bitmap))
            {
                if (Math.Abs(Area(outline)) <= param.TurdSize)
                    continue;
                List<SKPoint> polygon = Simplify(outline);
                List<Segment> segments = Smooth(polygon, param.AlphaMax);
                if (param.OptiCurve)
                    JoinCurves(segments, (float)param.OptTolerance);
                paths.Add(ToPath(segments));
            }
            return paths;
        }

        private static bool IsDark(SKBitmap bitmap, int x, int y)
        {
            if (x < 0 || y < 0 || x >= bitmap.Width || y >= bitmap.Height)
                return false;
            SKColor c = bitmap.GetPixel(x, y);
            return c.Alpha >= 128 && 0.299f * c.Red + 0.587f * c.Green + 0.114f * c.Blue < 128f;
        }

        /// <summary>
        /// The boundaries between dark and light pixels as closed loops of pixel corners, each running with
        /// the dark side on its right (clockwise on screen around a dark region). Where two dark pixels touch
        /// only at a corner the walk turns right, so they stay apart.
        /// </summary>
        private static List<List<SKPoint>> TraceOutlines(SKBitmap bitmap)
        {
            int w = bitmap.Width, h = bitmap.Height, stride = w + 1;
            var next = new int[2, stride * (h + 1)];
            var used = new bool[2, stride * (h + 1)];
            for (int i = 0; i < stride * (h + 1); i++)
                next[0, i] = next[1, i] = -1;

            void AddEdge(int x0, int y0, int x1, int y1)
            {
                int from = y0 * stride + x0;
                next[next[0, from] < 0 ? 0 : 1, from] = y1 * stride + x1;
            }

            for (int y = 0; y < h; y++)
            {
                for (int x = 0; x < w; x++)
                {
                    if (!IsDark(bitmap, x, y))
                        continue;
                    if (!IsDark(bitmap, x, y - 1)) AddEdge(x, y, x + 1, y);
                    if (!IsDark(bitmap, x + 1, y)) AddEdge(x + 1, y, x + 1, y + 1);
                    if (!IsDark(bitmap, x, y + 1)) AddEdge(x + 1, y + 1, x, y + 1);
                    if (!IsDark(bitmap, x - 1, y)) AddEdge(x, y + 1, x, y);
                }
            }

            var loops = new List<List<SKPoint>>();
            for (int start = 0; start < next.GetLength(1); start++)
            {
                for (int slot = 0; slot < 2; slot++)
                {
                    if (next[slot, start] < 0 || used[slot, start])
                        continue;
                    var loop = new List<SKPoint>();
                    int at = start, s = slot;
                    while (!used[s, at])
                    {
                        used[s, at] = true;
                        int to = next[s, at];
                        int dx = to % stride - at % stride, dy = to / stride - at / stride;
                        loop.Add(new SKPoint(at % stride, at / stride));
                        at = to;
                        s = 0;
                        if (next[1, at] >= 0)
                        {
                            // Two ways on: take the right turn (-dy, dx) on screen.
                            int right = at + dx * stride - dy;
                            s = next[0, at] == right ? 0 : 1;
                        }
                    }
                    loops.Add(DropStraightPoints(loop));
                }
            }
            return loops;
        }

        private static List<SKPoint> DropStraightPoints(List<SKPoint> loop)
        {
            var result = new List<SKPoint>();
            for (int i = 0; i < loop.Count; i++)
            {
                SKPoint a = loop[(i + loop.Count - 1) % loop.Count], b = loop[i], c = loop[(i + 1) % loop.Count];
                if (Cross(a, b, c) != 0)
                    result.Add(b);
            }
            return result;
        }

        private static float Cross(SKPoint a, SKPoint b, SKPoint c)
        {
            return (b.X - a.X) * (c.Y - a.Y) - (c.X - a.X) * (b.Y - a.Y);
        }

        private static float Area(List<SKPoint> loop)
        {
            float area = 0;
            for (int i = 0; i < loop.Count; i++)
            {
                SKPoint a = loop[i], b = loop[(i + 1) % loop.Count];
                area += a.X * b.Y - b.X * a.Y;
            }
            return area / 2;
        }

        /// <summary>
        /// A polygon on the outline's corners that keeps within <see cref="PolygonTolerance"/> of it
        /// (Douglas-Peucker, split at the corner farthest from the first).
        /// </summary>
        private static List<SKPoint> Simplify(List<SKPoint> outline)
        {
            int far = 0;
            for (int i = 1; i < outline.Count; i++)
            {
                if (SKPoint.Distance(outline[i], outline[0]) > SKPoint.Distance(outline[far], outline[0]))
                    far = i;
            }
            var keep = new bool[outline.Count + 1];
            keep[0] = keep[far] = keep[outline.Count] = true;
            SimplifySpan(outline, 0, far, keep);
            SimplifySpan(outline, far, outline.Count, keep);

            var polygon = new List<SKPoint>();
            for (int i = 0; i < outline.Count; i++)
            {
                if (keep[i])
                    polygon.Add(outline[i]);
            }
            return polygon.Count >= 3 ? polygon : outline;
        }

        private static void SimplifySpan(List<SKPoint> outline, int from, int to, bool[] keep)
        {
            SKPoint a = outline[from], b = outline[to % outline.Count];
            float length = SKPoint.Distance(a, b);
            int worst = -1;
            float worstDistance = PolygonTolerance;
            for (int i = from + 1; i < to; i++)
            {
                float d = length > 0 ? Math.Abs(Cross(a, b, outline[i])) / length : SKPoint.Distance(a, outline[i]);
                if (d > worstDistance)
                {
                    worst = i;
                    worstDistance = d;
                }
            }
            if (worst < 0)
                return;
            keep[worst] = true;
            SimplifySpan(outline, from, worst, keep);
            SimplifySpan(outline, worst, to, keep);
        }

        /// <summary>
        /// Potrace's smoothing: segment j runs from the middle of the edge before vertex j to the middle of
        /// the edge after it, as two lines through the vertex where its alpha reaches alphaMax, else as a curve.
        /// </summary>
        private static List<Segment> Smooth(List<SKPoint> polygon, double alphaMax)
        {
            int n = polygon.Count;
            var segments = new List<Segment>(n);
            for (int j = 0; j < n; j++)
            {
                SKPoint prev = polygon[(j + n - 1) % n], v = polygon[j], after = polygon[(j + 1) % n];
                double alpha = 4 / 3.0;
                double denom = Math.Sign(after.X - prev.X) * (after.X - prev.X) + Math.Sign(after.Y - prev.Y) * (after.Y - prev.Y);
                if (denom != 0)
                {
                    double dd = Math.Abs(Cross(prev, v, after) / denom);
                    alpha = (dd > 1 ? 1 - 1 / dd : 0) / 0.75;
                }

                var segment = new Segment { End = Between(after, v, 0.5f) };
                if (alpha >= alphaMax)
                {
                    segment.Corner = true;
                    segment.C1 = segment.C2 = v;
                }
                else
                {
                    float t = 0.5f + 0.5f * (float)Math.Min(1.0, Math.Max(0.55, alpha));
                    segment.C1 = Between(prev, v, t);
                    segment.C2 = Between(after, v, t);
                }
                segments.Add(segment);
            }
            return segments;
        }

        private static SKPoint Between(SKPoint a, SKPoint b, float t)
        {
            return new SKPoint(a.X + t * (b.X - a.X), a.Y + t * (b.Y - a.Y));
        }

        private static SKPoint OnCurve(SKPoint p0, SKPoint c1, SKPoint c2, SKPoint p3, float t)
        {
            float mt = 1 - t;
            return new SKPoint(
                mt * mt * mt * p0.X + 3 * mt * mt * t * c1.X + 3 * mt * t * t * c2.X + t * t * t * p3.X,
                mt * mt * mt * p0.Y + 3 * mt * mt * t * c1.Y + 3 * mt * t * t * c2.Y + t * t * t * p3.Y);
        }

        /// <summary>
        /// Joins two neighbouring curves into the one they would be the halves of, where that curve passes within
        /// <paramref name="tolerance"/> of their shared end and of their middles.
        /// </summary>
        private static void JoinCurves(List<Segment> segments, float tolerance)
        {
            for (int i = 0; segments.Count > 2 && i < segments.Count; )
            {
                int k = (i + 1) % segments.Count;
                Segment a = segments[i], b = segments[k];
                SKPoint start = segments[(i + segments.Count - 1) % segments.Count].End;
                if (a.Corner || b.Corner)
                {
                    i++;
                    continue;
                }
                var joined = new Segment
                {
                    C1 = new SKPoint(2 * a.C1.X - start.X, 2 * a.C1.Y - start.Y),
                    C2 = new SKPoint(2 * b.C2.X - b.End.X, 2 * b.C2.Y - b.End.Y),
                    End = b.End,
                };
                bool fits = SKPoint.Distance(OnCurve(start, joined.C1, joined.C2, joined.End, 0.5f), a.End) <= tolerance
                    && SKPoint.Distance(OnCurve(start, joined.C1, joined.C2, joined.End, 0.25f), OnCurve(start, a.C1, a.C2, a.End, 0.5f)) <= tolerance
                    && SKPoint.Distance(OnCurve(start, joined.C1, joined.C2, joined.End, 0.75f), OnCurve(a.End, b.C1, b.C2, b.End, 0.5f)) <= tolerance;
                if (!fits)
                {
                    i++;
                    continue;
                }
                segments[i] = joined;
                segments.RemoveAt(k);
                if (k < i)
                    i--;
            }
        }

        /// <summary>
        /// The closed path of the segments; the middle of an edge between two corners is left out.
        /// </summary>
        private static SKPath ToPath(List<Segment> segments)
        {
            var path = new SKPath();
            int n = segments.Count;
            int lastCurve = segments.FindLastIndex(s => !s.Corner);
            if (lastCurve < 0)
            {
                path.MoveTo(segments[0].C1);
                for (int i = 1; i < n; i++)
                    path.LineTo(segments[i].C1);
                path.Close();
                return path;
            }

            path.MoveTo(segments[lastCurve].End);
            for (int i = 1; i <= n; i++)
            {
                Segment s = segments[(lastCurve + i) % n];
                if (!s.Corner)
                {
                    path.CubicTo(s.C1, s.C2, s.End);
                    continue;
                }
                path.LineTo(s.C1);
                if (!segments[(lastCurve + i + 1) % n].Corner)
                    path.LineTo(s.End);
            }
            path.Close();
            return path;
        }
    }
}
