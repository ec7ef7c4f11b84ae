/*
 * Works out one piece of an entity's outline from its two vertices: a straight line when the start
 * vertex does not leave on a curve, otherwise a cubic Bezier that PointAt evaluates. Bounding
 * boxes, nearest points, length and curve crossings sample PointAt at even parameter steps rather
 * than solving the curve exactly, while drawing hands the four points to GDI+. Positions and
 * control points are read from the vertices on each call, so the segment follows later vertex
 * moves without being rebuilt. Its selection item is made once in the constructor and handed out
 * by every GetSelectionItem call.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace PartsDesignControl
{
    /// <summary>
    /// The piece of an entity's outline from one vertex to the next: a line, or a cubic Bezier
    /// through the start vertex's egress and the end vertex's ingress control points when the
    /// start vertex leaves on a curve.
    /// </summary>
    public class EntitySegment : DrawingItem
    {
        /// <summary>Where a line crosses a segment: the point and its parameter (0 at the start, 1 at the end).</summary>
        public class SegmentHitLocation
        {
            public SegmentHitLocation(PointF position, float relativeT)
            {
                Position = position;
                RelativeT = relativeT;
            }

            public PointF Position { get; }

            public float RelativeT { get; }
        }

        /// <summary>
        /// Number of even parameter steps for sampling a curve: bounding boxes use it, or four
        /// times it (256) when ultra-precise, length always uses 256, and crossings use at least
        /// this many.
        /// </summary>
        private const int SampleCount = 64;

        private Entity mEntity;
        private Vertex mStart;
        private Vertex mEnd;
        private EntitySegmentSelectionItem mSelectionItem;

        public EntitySegment(Entity entity, Vertex start, Vertex end)
        {
            mEntity = entity;
            mStart = start;
            mEnd = end;
            mSelectionItem = new EntitySegmentSelectionItem(this);
        }

        public Vertex StartVertex => mStart;

        public Vertex EndVertex => mEnd;

        public Vertex GetStartVertex()
        {
            return mStart;
        }

        public Vertex GetEndVertex()
        {
            return mEnd;
        }

        public Entity GetEntity()
        {
            return mEntity;
        }

        public int GetStartVertexPosition()
        {
            return mEntity.myVerticies.IndexOf(mStart);
        }

        public int GetEndVertexPosition()
        {
            return mEntity.myVerticies.IndexOf(mEnd);
        }

        public bool IsLine()
        {
            // Only the start vertex's egress type decides the kind, and the end vertex's ingress
            // type is not looked at, so a segment is a curve whenever its start leaves on a curve.
            return !mStart.EgressType.IsCurve;
        }

        public override SelectionItem GetSelectionItem()
        {
            return mSelectionItem;
        }

        /// <summary>The point of the segment at parameter <paramref name="t"/>.</summary>
        private PointF PointAt(float t)
        {
            PointF p0 = mStart.Position, p3 = mEnd.Position;
            if (IsLine())
                return new PointF(p0.X + (p3.X - p0.X) * t, p0.Y + (p3.Y - p0.Y) * t);
            PointF p1 = mStart.EgressControlPoint.Position, p2 = mEnd.IngressControlPoint.Position;
            float mt = 1 - t;
            // Bernstein weights that sum to 1 for every t; at t = 0.5 they are 0.125, 0.375, 0.375
            // and 0.125, and t = 0 gives p0 while t = 1 gives p3.
            float a = mt * mt * mt, b = 3 * mt * mt * t, c = 3 * mt * t * t, d = t * t * t;
            return new PointF(a * p0.X + b * p1.X + c * p2.X + d * p3.X, a * p0.Y + b * p1.Y + c * p2.Y + d * p3.Y);
        }

        public void Draw(Graphics g, Pen p)
        {
            if (IsLine())
                g.DrawLine(p, mStart.Position, mEnd.Position);
            else
                g.DrawBezier(p, mStart.Position, mStart.EgressControlPoint.Position, mEnd.IngressControlPoint.Position, mEnd.Position);
        }

        public void Draw(GraphicsPath path)
        {
            if (IsLine())
                path.AddLine(mStart.Position, mEnd.Position);
            else
                path.AddBezier(mStart.Position, mStart.EgressControlPoint.Position, mEnd.IngressControlPoint.Position, mEnd.Position);
        }

        public override void Draw(DrawingSettings d, Graphics g)
        {
            // The pen is black when there is no colorizer, and it is disposed once the segment is
            // drawn.
            using (Pen p = new Pen(d.GetColorizer()?.GetColor(mSelectionItem) ?? Color.Black, d.GetLineWidth()))
            {
                Draw(g, p);
            }
        }

        public override RectangleF GetBoundingRectangle(bool ultraPrecise)
        {
            // A line's extremes are its two ends, so one step (t = 0 and t = 1) is exact; a curve
            // is sampled at steps + 1 even parameters, so a bulge that peaks between samples can
            // reach slightly past the box.
            int steps = IsLine() ? 1 : (ultraPrecise ? SampleCount * 4 : SampleCount);
            PointF p = PointAt(0);
            float minX = p.X, maxX = p.X, minY = p.Y, maxY = p.Y;
            for (int i = 1; i <= steps; i++)
            {
                p = PointAt(i / (float)steps);
                minX = Math.Min(minX, p.X);
                maxX = Math.Max(maxX, p.X);
                minY = Math.Min(minY, p.Y);
                maxY = Math.Max(maxY, p.Y);
            }
            return RectangleF.FromLTRB(minX, minY, maxX, maxY);
        }

        /// <summary>The point of the segment nearest to (x, y) and its parameter.</summary>
        public (PointF closest, float t) ClosestPointOnSegment(DrawingSettings settings, float x, float y)
        {
            if (IsLine())
            {
                PointF a = mStart.Position, b = mEnd.Position;
                float dx = b.X - a.X, dy = b.Y - a.Y;
                float lenSq = dx * dx + dy * dy;
                // Projects (x, y) onto the line and clamps to 0..1: from (0,0) to (10,0), the
                // point (4,3) gives 40 / 100 = 0.4, and (15,0) clamps to 1. A segment shorter than
                // about 1e-6 gives t = 0, so there is no division by zero.
                float t = lenSq < 1e-12f ? 0 : Math.Max(0, Math.Min(1, ((x - a.X) * dx + (y - a.Y) * dy) / lenSq));
                return (PointAt(t), t);
            }
            // Coarse pass over 65 samples, t = 0, 1/64, ..., 1, keeping the nearest.
            float bestT = 0;
            float best = float.MaxValue;
            for (int i = 0; i <= SampleCount; i++)
            {
                float t = i / (float)SampleCount;
                float d = DistanceSquared(PointAt(t), x, y);
                if (d < best)
                {
                    best = d;
                    bestT = t;
                }
            }
            // Narrow down around the best sample.
            float step = 1f / SampleCount;
            // Twenty halvings shrink the step from 1/128 to 1/(64 * 2^20), moving only when a
            // neighbour is nearer and skipping candidates outside 0..1; the search refines only
            // around the best coarse sample.
            for (int k = 0; k < 20; k++)
            {
                step /= 2;
                foreach (float t in new[] { bestT - step, bestT + step })
                {
                    if (t < 0 || t > 1)
                        continue;
                    float d = DistanceSquared(PointAt(t), x, y);
                    if (d < best)
                    {
                        best = d;
                        bestT = t;
                    }
                }
            }
            return (PointAt(bestT), bestT);
        }

        public float GetDistanceSquaredToPoint(float x, float y, DrawingSettings settings)
        {
            // Squared distance avoids a square root; HitTest compares it with the squared
            // tolerance.
            return DistanceSquared(ClosestPointOnSegment(settings, x, y).closest, x, y);
        }

        /// <summary>The segment when (x, y) lies within a vertex size of it.</summary>
        public SelectionItem HitTest(DrawingSettings settings, float x, float y)
        {
            // The vertex size sets the reach, or 0.05 when there are no settings or the size is
            // not positive; a size of 0.1 hits within 0.1, compared as 0.01 against the squared
            // distance.
            float tolerance = settings != null && settings.GetVertexSize() > 0 ? settings.GetVertexSize() : 0.05f;
            return GetDistanceSquaredToPoint(x, y, settings) <= tolerance * tolerance ? mSelectionItem : null;
        }

        public override SelectionItem HitTest(float x, float y)
        {
            return HitTest(mEntity.GetDrawingSettings(), x, y);
        }

        public decimal GetSegmentLength()
        {
            // A line's length is exact, while a curve's is the sum of 256 chords, which can only
            // fall short of the true arc length.
            if (IsLine())
                return (decimal)Distance(mStart.Position, mEnd.Position);
            double length = 0;
            PointF prev = PointAt(0);
            for (int i = 1; i <= SampleCount * 4; i++)
            {
                PointF p = PointAt(i / (float)(SampleCount * 4));
                length += Distance(prev, p);
                prev = p;
            }
            return (decimal)length;
        }

        /// <summary>The first place where <paramref name="line"/> crosses the segment; curves are followed in steps of about <paramref name="tolerance"/>.</summary>
        public SegmentHitLocation GetHitLocation(LineF line, float tolerance)
        {
            if (IsLine())
            {
                IntersectionPointF hit = new LineF(mStart.Position, mEnd.Position).Intersect(line);
                if (!hit.Exists)
                    return null;
                float len = (float)Distance(mStart.Position, mEnd.Position);
                // RelativeT is the distance from the start to the hit over the length, so a hit 3
                // from the start of a 12-long line gives 0.25; a zero-length line gives 0.
                float t = len > 0 ? (float)Distance(mStart.Position, hit.PointF) / len : 0;
                return new SegmentHitLocation(hit.PointF, t);
            }
            // A Bezier is never longer than its control polygon, so the polygon length divided by
            // the tolerance gives pieces of at most about tolerance length: a polygon of 10 with
            // tolerance 0.05 gives 200 steps. The count stays between 64 and 4096, and the
            // tolerance is floored at 1e-4.
            float chord = (float)(Distance(mStart.Position, mStart.EgressControlPoint.Position)
                + Distance(mStart.EgressControlPoint.Position, mEnd.IngressControlPoint.Position)
                + Distance(mEnd.IngressControlPoint.Position, mEnd.Position));
            int steps = (int)Math.Max(SampleCount, Math.Min(4096, chord / Math.Max(tolerance, 1e-4f)));
            PointF prev = PointAt(0);
            // Pieces are tried in order from the start, so the crossing with the smallest
            // parameter wins.
            for (int i = 1; i <= steps; i++)
            {
                PointF p = PointAt(i / (float)steps);
                IntersectionPointF hit = new LineF(prev, p).Intersect(line);
                if (hit.Exists)
                {
                    float piece = (float)Distance(prev, p);
                    float f = piece > 0 ? (float)Distance(prev, hit.PointF) / piece : 0;
                    // Interpolates within the crossed piece: a hit a quarter of the way along
                    // piece i = 3 of 200 gives (2 + 0.25) / 200 = 0.01125.
                    return new SegmentHitLocation(hit.PointF, (i - 1 + f) / steps);
                }
                prev = p;
            }
            // Null when no piece crosses the line.
            return null;
        }

        private static float DistanceSquared(PointF p, float x, float y)
        {
            float dx = p.X - x, dy = p.Y - y;
            return dx * dx + dy * dy;
        }

        private static double Distance(PointF a, PointF b)
        {
            // Computed in double and returned as double; callers cast to float or decimal.
            double dx = b.X - a.X, dy = b.Y - a.Y;
            return Math.Sqrt(dx * dx + dy * dy);
        }
    }
}
