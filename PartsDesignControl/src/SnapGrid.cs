using System;
using System.Drawing;

namespace PartsDesignControl
{
    /// <summary>The grid points are snapped to: spacing in x and y from an origin, in world units.</summary>
    public class SnapGrid
    {
        private float mSpacingX;
        private float mSpacingY;
        private PointF mOrigin;

        public SnapGrid(float spacingX, float spacingY, PointF origin)
        {
            mSpacingX = spacingX;
            mSpacingY = spacingY;
            mOrigin = origin;
        }

        /// <summary>The grid point nearest to <paramref name="p"/>.</summary>
        public PointF GridSnap(PointF p)
        {
            return new PointF(Snap(p.X, mOrigin.X, mSpacingX), Snap(p.Y, mOrigin.Y, mSpacingY));
        }

        private static float Snap(float v, float origin, float spacing)
        {
            // A zero or negative spacing leaves that axis unsnapped and keeps the division below
            // from dividing by zero.
            if (spacing <= 0)
                return v;
            // Example: origin 0.5, spacing 2, v 3.7 gives 0.5 + round(1.6) * 2 = 4.5. Exact halves
            // round to the even step.
            return origin + (float)Math.Round((v - origin) / spacing) * spacing;
        }
    }
}
