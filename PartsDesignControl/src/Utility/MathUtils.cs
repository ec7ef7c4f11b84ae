/*
 * Averages the x and y coordinates of two points separately to get their midpoint: (0,0) and (2,4)
 * give (1,2).
 */
using System.Drawing;

namespace PartsDesignControl.Utility
{
    /// <summary>
    /// Small point arithmetic.
    /// </summary>
    public static class MathUtils
    {
        public static PointF CalcMidPoint(PointF p1, PointF p2)
        {
            return new PointF((p1.X + p2.X) / 2f, (p1.Y + p2.Y) / 2f);
        }
    }
}
