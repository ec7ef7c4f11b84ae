#nullable enable
using System;
using System.Collections.Generic;
using System.Numerics;

namespace PartsDesignControl.Command.VariableGeometry.WrapEdge.Offset;

/// <summary>
/// Offset approximation of a cubic Bezier after Yang and Huang: the offset cubic starts and ends at the
/// offset end points, keeps the source's end tangents, and its handles are the source's scaled by
/// (1 - d·κ) at each end, the exact end derivatives of the offset curve. Pieces whose perpendicular
/// error exceeds the tolerance are halved, up to a given depth.
/// </summary>
public static class YangHuangOffset
{
    /// <summary>
    /// Error is sampled at t = 1/8 … 7/8 only; the ends are skipped because the offset end points
    /// are placed exactly at distance d.
    /// </summary>
    private const int ERROR_SAMPLES = 8;

    /// <summary>
    /// Offsets the part tA..tB of the source by distance along its normal (the tangent turned 90° CCW,
    /// times signedSide).
    /// </summary>
    public static SourceSpanOffsetter.WallTopResult OffsetPartial(burningmime.curves.CubicBezier source, float tA, float tB,
        float signedSide, float distance, float tolerance, int maxDepth)
    {
        var cubics = new List<burningmime.curves.CubicBezier>();
        float maxError = 0f;
        bool converged = true;
        // The span is sliced first, so error checks and halving work in the slice's own 0..1
        // parameter rather than the source's.
        Offset(Slice(source, tA, tB), signedSide, distance, tolerance, maxDepth, cubics, ref maxError, ref converged);
        return new SourceSpanOffsetter.WallTopResult
        {
            Cubics = cubics.ToArray(),
            SegmentCubicCounts = new[] { cubics.Count },
            MaxPerpendicularError = maxError,
            Converged = converged,
            FailingSegmentIndex = converged ? -1 : 0,
        };
    }

    private static void Offset(burningmime.curves.CubicBezier piece, float side, float d, float tolerance, int depth,
        List<burningmime.curves.CubicBezier> cubics, ref float maxError, ref bool converged)
    {
        var candidate = OffsetCubic(piece, side, d);
        float error = 0f;
        // Each sample's error is how far its distance to the source differs from d, in either
        // direction.
        for (int k = 1; k < ERROR_SAMPLES; k++)
        {
            Vector2 p = candidate.Eval(k / (float)ERROR_SAMPLES);
            var (closest, _) = piece.ClosestPointTo(p);
            error = MathF.Max(error, MathF.Abs((p - closest).Length() - d));
        }
        // Reaching depth 0 still emits the candidate, but over tolerance it clears converged. This
        // yields at most 2^maxDepth cubics, e.g. maxDepth 3 gives up to 8.
        if (error <= tolerance || depth <= 0)
        {
            converged &= error <= tolerance;
            maxError = MathF.Max(maxError, error);
            cubics.Add(candidate);
            return;
        }
        // Left is recursed before right so the emitted cubics stay in source order.
        var (left, right) = piece.SubdivideAtT(0.5f);
        Offset(left, side, d, tolerance, depth - 1, cubics, ref maxError, ref converged);
        Offset(right, side, d, tolerance, depth - 1, cubics, ref maxError, ref converged);
    }

    private static burningmime.curves.CubicBezier OffsetCubic(burningmime.curves.CubicBezier c, float side, float d)
    {
        Vector2 startTangent = EndDirection(c.p0, c.p1, c.p2, c.p3);
        // Measured from p3 back towards the earlier points, then negated so it points forward
        // along the curve.
        Vector2 endTangent = EndDirection(c.p3, c.p2, c.p1, c.p0) * -1f;
        // The normal is the tangent turned 90° CCW, scaled by side·d.
        Vector2 start = c.p0 + d * side * new Vector2(-startTangent.Y, startTangent.X);
        Vector2 end = c.p3 + d * side * new Vector2(-endTangent.Y, endTangent.X);
        // Handle scale 1 − side·d·κ. For example side·d·κ = 0.2 leaves the offset handle at 0.8 of
        // the source handle.
        float startScale = 1f - side * d * c.SignedCurvatureAt(0f);
        float endScale = 1f - side * d * c.SignedCurvatureAt(1f);
        return new burningmime.curves.CubicBezier(start, start + (c.p1 - c.p0) * startScale, end - (c.p3 - c.p2) * endScale, end);
    }

    /// <summary>The unit direction leaving from, towards the first of the other points that differs from it.</summary>
    private static Vector2 EndDirection(Vector2 from, Vector2 a, Vector2 b, Vector2 c)
    {
        foreach (Vector2 to in new[] { a, b, c })
        {
            if ((to - from).Length() > 1e-6f)
            {
                return Vector2.Normalize(to - from);
            }
        }
        // Only reached when all four points lie within 1e-6 of each other.
        return new Vector2(1f, 0f);
    }

    private static burningmime.curves.CubicBezier Slice(burningmime.curves.CubicBezier c, float tA, float tB)
    {
        var upper = tA > 0f ? c.SubdivideAtT(tA).Right : c;
        // Remaps tB into the right part's parameter. For example tA 0.2 and tB 0.6 give (0.6 −
        // 0.2) / 0.8 = 0.5.
        float local = tA > 0f ? (tB - tA) / (1f - tA) : tB;
        // A local value of 1 or more keeps the whole right part.
        return local < 1f ? upper.SubdivideAtT(local).Left : upper;
    }
}
