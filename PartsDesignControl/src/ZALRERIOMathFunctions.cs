using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using PartsDesignControl.MathLib;

namespace PartsDesignControl
{
    /// <summary>
    /// Polygon helpers: convex hull and winding direction.
    /// </summary>
    public static class ZALRERIOMathFunctions
    {
        /// <summary>
        /// The convex hull of the points (monotone chain), as its edges (LineD) in counterclockwise order.
        /// </summary>
        public static ArrayList GetConvexHull(PointD[] points)
        {
            // Monotone chain relies on this X-then-Y order. Pass 0 walks it left to right for the
            // lower hull, and pass 1 walks it reversed for the upper hull.
            List<PointD> sorted = points.OrderBy(p => p.X).ThenBy(p => p.Y).ToList();
            List<PointD> hull = new List<PointD>();
            for (int pass = 0; pass < 2; pass++)
            {
                int start = hull.Count;
                foreach (PointD p in sorted)
                {
                    // The test uses <= 0, so collinear and repeated points are dropped and only
                    // corners remain.
                    while (hull.Count >= start + 2 && Cross(hull[hull.Count - 2], hull[hull.Count - 1], p) <= 0.0)
                    {
                        hull.RemoveAt(hull.Count - 1);
                    }
                    hull.Add(p);
                }
                // Each pass ends on the point where the next pass starts, so that point is dropped
                // here to avoid listing it twice.
                hull.RemoveAt(hull.Count - 1);
                sorted.Reverse();
            }
            // A single point leaves both passes empty, so it returns one zero-length edge. An
            // empty array throws here.
            if (hull.Count == 0)
            {
                hull.Add(points[0]);
            }
            ArrayList edges = new ArrayList();
            for (int i = 0; i < hull.Count; i++)
            {
                edges.Add(new LineD(hull[i], hull[(i + 1) % hull.Count]));
            }
            return edges;
        }

        /// <summary>
        /// 1 when the polygon through the points (PointF) runs counterclockwise, -1 when clockwise, 0 when it encloses no area.
        /// </summary>
        public static float isCCW(ArrayList points)
        {
            // This is twice the signed shoelace area, with products taken in double. For
            // (0,0),(1,0),(0,1) the sum is 1, so the result is 1. Lists with fewer than three
            // points give 0.
            double area = 0.0;
            for (int i = 0; i < points.Count; i++)
            {
                PointF a = (PointF)points[i];
                PointF b = (PointF)points[(i + 1) % points.Count];
                area += (double)a.X * b.Y - (double)b.X * a.Y;
            }
            return Math.Sign(area);
        }

        /// <summary>
        /// Positive for a left (counterclockwise) turn o→a→b, negative for a right turn, and zero
        /// when collinear.
        /// </summary>
        private static double Cross(PointD o, PointD a, PointD b)
        {
            return (a.X - o.X) * (b.Y - o.Y) - (a.Y - o.Y) * (b.X - o.X);
        }
    }
}
