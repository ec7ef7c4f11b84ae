using System.Drawing;
using System.Drawing.Drawing2D;

namespace PartsDesignControl
{
    /// <summary>
    /// Applies a transformation matrix to a single point.
    /// </summary>
    public static class PointTransformer
    {
        public static PointF Transform(Matrix m, PointF p)
        {
            // Matrix.TransformPoints works in place on an array, so the point is wrapped in a
            // one-element array and read back.
            PointF[] points = { p };
            m.TransformPoints(points);
            return points[0];
        }
    }
}
