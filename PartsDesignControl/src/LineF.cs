/*
 * Intersects two segments by writing each as its start plus a parameter times its direction, then
 * solving for both parameters.
 */
using System.Drawing;

namespace PartsDesignControl
{
    /// <summary>
    /// A straight line segment between two points.
    /// </summary>
    public class LineF
    {
        private PointF mStart;
        private PointF mEnd;

        public LineF(PointF start, PointF end)
        {
            mStart = start;
            mEnd = end;
        }

        /// <summary>Where this segment crosses the other one (ends included).</summary>
        public IntersectionPointF Intersect(LineF other)
        {
            double dx1 = mEnd.X - mStart.X, dy1 = mEnd.Y - mStart.Y;
            double dx2 = other.mEnd.X - other.mStart.X, dy2 = other.mEnd.Y - other.mStart.Y;
            // This is zero for parallel, collinear or zero-length segments, and all of those
            // report no intersection, even when they overlap.
            double denominator = dx1 * dy2 - dy1 * dx2;
            if (denominator == 0)
            {
                return new IntersectionPointF();
            }
            double ox = other.mStart.X - mStart.X, oy = other.mStart.Y - mStart.Y;
            // t runs along this segment and u along the other, and both must lie in 0..1. For
            // example, (0,0)-(2,0) with (1,-1)-(1,1) gives denominator 4, t=u=0.5 and point (1,0).
            double t = (ox * dy2 - oy * dx2) / denominator;
            double u = (ox * dy1 - oy * dx1) / denominator;
            if (t < 0 || t > 1 || u < 0 || u > 1)
            {
                return new IntersectionPointF();
            }
            return new IntersectionPointF(new PointF((float)(mStart.X + t * dx1), (float)(mStart.Y + t * dy1)));
        }
    }
}
