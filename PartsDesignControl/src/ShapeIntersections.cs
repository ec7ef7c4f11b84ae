using System;
using System.Collections.Generic;
using System.Drawing;

namespace PartsDesignControl
{
    /// <summary>
    /// Which side of a chord a shape lies on: the z component of the cross product of the offset from the
    /// chord's start with the chord.
    /// </summary>
    public static class ShapeIntersections
    {
        /// <summary>The z cross product of (p - chordStart) with the chord (chordX, chordY).</summary>
        public static double ZCrossProduct(PointF p, PointF chordStart, float chordX, float chordY)
        {
            // The sign gives the side of the chord. With p (0, 1), start (0, 0) and chord (1, 0),
            // the result is 0 × 0 - 1 × 1 = -1. Doubles keep the products from losing float
            // precision.
            return (double)(p.X - chordStart.X) * chordY - (double)(p.Y - chordStart.Y) * chordX;
        }

        /// <summary>
        /// The z cross product, farthest from the chord, over the points that make up the inside of the arc
        /// (its control points and the end points of its inner pieces).
        /// </summary>
        public static double ZArcInsidePart(List<(PointF Start, PointF Control1, PointF Control2, PointF End)> arc, PointF chordStart, float chordX, float chordY)
        {
            // Starts at 0, so an empty arc returns 0. The sign is kept while points are compared
            // by magnitude, and ties keep the earlier point.
            double best = 0.0;
            for (int i = 0; i < arc.Count; i++)
            {
                List<PointF> inside = new List<PointF> { arc[i].Control1, arc[i].Control2 };
                // The end of the last piece is the arc's end point, so it is not counted as
                // inside.
                if (i < arc.Count - 1)
                {
                    inside.Add(arc[i].End);
                }
                foreach (PointF p in inside)
                {
                    double z = ZCrossProduct(p, chordStart, chordX, chordY);
                    if (Math.Abs(z) > Math.Abs(best))
                    {
                        best = z;
                    }
                }
            }
            return best;
        }
    }
}
