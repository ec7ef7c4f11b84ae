// Stand-in for burningmime.curves (the curve-fitting library, not served here): only its
// CubicBezier struct, with the members PartsDesignControl uses (the four control points,
// Sample and Derivative).
using System.Numerics;

namespace burningmime.curves
{
    /// <summary>
    /// A cubic Bezier curve given by its four control points.
    /// </summary>
    public struct CubicBezier
    {
        public readonly Vector2 p0;
        public readonly Vector2 p1;
        public readonly Vector2 p2;
        public readonly Vector2 p3;

        public CubicBezier(Vector2 p0, Vector2 p1, Vector2 p2, Vector2 p3)
        {
            this.p0 = p0;
            this.p1 = p1;
            this.p2 = p2;
            this.p3 = p3;
        }

        /// <summary>The point of the curve at parameter t (0..1).</summary>
        public Vector2 Sample(float t)
        {
            float mt = 1 - t;
            return (mt * mt * mt) * p0 + (3 * mt * mt * t) * p1 + (3 * mt * t * t) * p2 + (t * t * t) * p3;
        }

        /// <summary>The first derivative of the curve at parameter t.</summary>
        public Vector2 Derivative(float t)
        {
            float mt = 1 - t;
            return (3 * mt * mt) * (p1 - p0) + (6 * mt * t) * (p2 - p1) + (3 * t * t) * (p3 - p2);
        }
    }
}
