#nullable enable
using System;
using System.Numerics;

namespace PartsDesignControl.Command.VariableGeometry.WrapEdge.Offset;

/// <summary>
/// Pure-math Bezier helpers for the <c>WrapEdge.Offset</c> namespace. No
/// engine state: evaluation, derivatives, curvature, subdivision and
/// closest-point projection.
/// </summary>
public static class CubicBezierExtensions
{
    /// <summary>
    /// Alias for <c>CubicBezier.Sample(t)</c>.
    /// </summary>
    public static Vector2 Eval(this burningmime.curves.CubicBezier b, float t)
        => b.Sample(t);

    /// <summary>
    /// Plain 4-point cubic Bezier evaluator on PointF.
    /// </summary>
    public static System.Drawing.PointF Eval(
        System.Drawing.PointF p0, System.Drawing.PointF p1,
        System.Drawing.PointF p2, System.Drawing.PointF p3,
        float t)
    {
        // Bernstein form. t is not clamped, so values outside [0, 1] extrapolate. At t = 0.5 the
        // weights are 1/8, 3/8, 3/8, 1/8.
        float mt  = 1f - t;
        float mt2 = mt * mt;
        float mt3 = mt2 * mt;
        float t2  = t * t;
        float t3  = t2 * t;
        return new System.Drawing.PointF(
            mt3 * p0.X + 3f * mt2 * t * p1.X
          + 3f * mt * t2 * p2.X + t3 * p3.X,
            mt3 * p0.Y + 3f * mt2 * t * p1.Y
          + 3f * mt * t2 * p2.Y + t3 * p3.Y);
    }

    /// <summary>
    /// Turn the straight segment <c>a..b</c> into a CubicBezier with the
    /// middle control points placed on the chord at thirds.
    /// </summary>
    public static burningmime.curves.CubicBezier FromLine(Vector2 a, Vector2 b)
    {
        // With controls at exactly one and two thirds, B(t) = a + t·chord, so t is proportional to
        // distance along the segment. For a = (0,0) and b = (3,6) the controls are (1,2) and
        // (2,4). If a == b, all four points coincide and the derivative is zero everywhere.
        Vector2 chord = b - a;
        return new burningmime.curves.CubicBezier(a, a + (chord / 3f), a + (2f * chord / 3f), b);
    }

    /// <summary>
    /// Degree-raise a quadratic Bezier (one with a single middle control point)
    /// into a cubic Bezier of the same shape.
    /// </summary>
    public static burningmime.curves.CubicBezier QuadToCubic(Vector2 q0, Vector2 q1, Vector2 q2)
    {
        // Each cubic control sits two thirds of the way from its end point toward q1. Example: q0
        // = (0,0), q1 = (3,3), q2 = (6,0) gives p1 = (2,2) and p2 = (4,2).
        Vector2 p1 = q0 + (2f / 3f) * (q1 - q0);
        Vector2 p2 = q2 + (2f / 3f) * (q1 - q2);
        return new burningmime.curves.CubicBezier(q0, p1, p2, q2);
    }

    /// <summary>
    /// Perpendicular distance from <paramref name="p"/> to the line through
    /// <c>a..b</c>, given the chord length <paramref name="chordLen"/>
    /// (no clamping to the segment).
    /// </summary>
    public static float PerpDistanceToChord(
        System.Drawing.PointF p,
        System.Drawing.PointF a,
        System.Drawing.PointF b,
        float chordLen)
        => Math.Abs((p.X - a.X) * (b.Y - a.Y) - (p.Y - a.Y) * (b.X - a.X)) / chordLen;

    /// <summary>
    /// Derivative of the cubic at parameter <paramref name="t"/>, returned as
    /// a direction vector. Caller normalises if a unit tangent is needed.
    /// </summary>
    public static Vector2 EvalDerivative(this burningmime.curves.CubicBezier b, float t)
        => b.Derivative(t);

    /// <summary>
    /// Second derivative of the cubic at parameter <paramref name="t"/>.
    /// </summary>
    public static Vector2 SecondDerivative(this burningmime.curves.CubicBezier b, float t)
    {
        // B''(t) = 6(1-t)(P2 - 2P1 + P0) + 6t(P3 - 2P2 + P1)
        float mt  = 1f - t;

        // Each term is a second difference of three consecutive controls. A cubic built by
        // FromLine gives zero for both, so its curvature is 0.
        Vector2 term1 = 6f * mt * (b.p2 - 2f * b.p1 + b.p0);
        Vector2 term2 = 6f * t  * (b.p3 - 2f * b.p2 + b.p1);
        return term1 + term2;
    }

    /// <summary>
    /// Signed curvature at parameter <paramref name="t"/>. Sign is determined
    /// by the z-component of B'(t) x B''(t).
    /// </summary>
    public static float SignedCurvatureAt(this burningmime.curves.CubicBezier b, float t)
    {
        // A tangent shorter than 1e-9 would mean dividing by a near-zero cube, so 0 is returned.
        // The caller cannot tell this from a straight span by the value alone.
        Vector2 v = b.Derivative(t);
        float speed = v.Length();
        if (speed < 1e-9f) return 0f; // degenerate; caller decides fallback

        Vector2 a = SecondDerivative(b, t);
        // The result is positive when the curve turns counter-clockwise in a y-up frame. Dividing
        // by speed³ removes the parameter speed, so a circle of radius r traversed
        // counter-clockwise gives 1/r.
        float crossZ = (v.X * a.Y) - (v.Y * a.X);
        return crossZ / (speed * speed * speed);
    }

    /// <summary>
    /// Split a cubic into a left part <c>[0, t]</c> and a right part
    /// <c>[t, 1]</c> at parameter <paramref name="t"/>, de Casteljau-style.
    /// </summary>
    public static (burningmime.curves.CubicBezier Left, burningmime.curves.CubicBezier Right) SubdivideAtT(
        this burningmime.curves.CubicBezier b, float t)
    {
        // Three rounds of lerps at the same t. s equals Sample(t), and the two halves share it as
        // their common end point. t is not clamped, so t outside [0, 1] gives extrapolated halves.
        var q0 = Vector2.Lerp(b.p0, b.p1, t);
        var q1 = Vector2.Lerp(b.p1, b.p2, t);
        var q2 = Vector2.Lerp(b.p2, b.p3, t);
        var r0 = Vector2.Lerp(q0, q1, t);
        var r1 = Vector2.Lerp(q1, q2, t);
        var s  = Vector2.Lerp(r0, r1, t);
        return (
            new burningmime.curves.CubicBezier(b.p0, q0, r0, s),
            new burningmime.curves.CubicBezier(s,  r1, q2, b.p3));
    }

    /// <summary>
    /// Unit normal at <paramref name="t"/>, the tangent rotated 90° CCW and
    /// multiplied by <paramref name="signedSide"/>. Returns
    /// <see cref="Vector2.Zero"/> if the tangent is degenerate at
    /// <paramref name="t"/>.
    /// </summary>
    public static Vector2 UnitNormalAt(this burningmime.curves.CubicBezier b, float t, float signedSide)
    {
        // The 1e-9 cut-off matches SignedCurvatureAt. Vector2.Zero tells the caller that no
        // direction exists here.
        var v = EvalDerivative(b, t);
        var speed = v.Length();
        if (speed < 1e-9f) return Vector2.Zero;

        var unitTangent = v / speed;
        var rotated = new Vector2(-unitTangent.Y, unitTangent.X); // 90 degrees CCW
        // The result has length |signedSide|, so pass ±1 for a unit normal. A signedSide of 0
        // yields Vector2.Zero.
        return signedSide * rotated;                               // sign disambiguation
    }

    /// <summary>
    /// Closest-point projection of <paramref name="target"/> onto the curve
    /// <paramref name="b"/>: minimises <c>||B(t) − target||</c> over
    /// <c>t ∈ [0, 1]</c>. Two-stage: 65-sample uniform scan to bracket,
    /// then golden-section refinement over <c>±1/64</c> around the seed.
    /// Returns the closest point and the corresponding <c>t</c>.
    /// </summary>
    public static (Vector2 closestPoint, float closestT) ClosestPointTo(
        this burningmime.curves.CubicBezier b, Vector2 target)
    {
        float bestT = 0f;
        float bestD = float.MaxValue;

        // Stage 1: uniform scan to bracket the global minimum.
        const int SCAN = 64;
        // The scan takes 65 samples at t = 0, 1/64, …, 1, so both end points are included. Squared
        // distances keep the same ordering without a square root. Ties keep the earlier t.
        for (int i = 0; i <= SCAN; i++)
        {
            float t = (float)i / SCAN;
            var p = Eval(b, t);
            float dx = p.X - target.X, dy = p.Y - target.Y;
            float d = dx * dx + dy * dy;
            if (d < bestD)
            {
                bestD = d;
                bestT = t;
            }
        }

        // Stage 2: golden-section refinement, ±1/64 around the seed.
        const float HALFWINDOW = 1f / 64f;
        // The window reaches one scan step either side of the best sample and is clipped at the
        // curve ends; at bestT = 0 it is [0, 1/64]. A minimum farther away than that is not
        // reached.
        float lo = MathF.Max(0f, bestT - HALFWINDOW);
        float hi = MathF.Min(1f, bestT + HALFWINDOW);
        const float GR = 0.6180339887f; // (√5 − 1) / 2

        // Two interior probes sit at golden-ratio positions. Each iteration reuses one probe and
        // its distance, so only one new Eval is needed per step.
        var gA = hi - GR * (hi - lo);
        var gB = lo + GR * (hi - lo);
        var gAP = Eval(b, gA);
        var gBP = Eval(b, gB);
        var dA = (gAP - target).LengthSquared();
        var dB = (gBP - target).LengthSquared();

        // Each iteration shrinks the bracket by a factor of 0.618. After 30 iterations the
        // starting width of 1/32 is about 1.7e-8, below float resolution for t near 1.
        for (int it = 0; it < 30; it++)
        {
            // dA < dB puts the minimum in [lo, gB], so gB becomes the new upper bound and the old
            // gA becomes its inner probe.
            if (dA < dB)
            {
                hi = gB; gB = gA; dB = dA;
                gA = hi - GR * (hi - lo);
                gAP = Eval(b, gA);
                dA = (gAP - target).LengthSquared();
            }
            else
            {
                lo = gA; gA = gB; dA = dB;
                gB = lo + GR * (hi - lo);
                gBP = Eval(b, gB);
                dB = (gBP - target).LengthSquared();
            }
        }

        // The midpoint of the final bracket is returned, not the best probed point. The curve is
        // evaluated again there so the point and t agree.
        var refinedT = 0.5f * (lo + hi);
        return (Eval(b, refinedT), refinedT);
    }
}
