#nullable enable
using System;
using System.Drawing;
using System.Numerics;

namespace PartsDesignControl.Command.VariableGeometry.WrapEdge.Offset;

/// <summary>
/// Conversion of entity segments into cubic Beziers for the offset
/// transform, and the result type of a per-segment wall-top fit.
/// </summary>
public static class SourceSpanOffsetter
{
    /// <summary>
    /// Convert an <see cref="EntitySegment"/> into a <see cref="burningmime.curves.CubicBezier"/>
    /// for the offset transform. Line segments become degenerate cubics
    /// whose 4 points are collinear with the chord. For curves, the start
    /// vertex's <c>EgressControlPoint</c> and the end vertex's
    /// <c>IngressControlPoint</c> are used directly as the cubic handles.
    /// </summary>
    public static burningmime.curves.CubicBezier EntitySegmentToCubic(EntitySegment seg)
    {
        var p0 = ToV(seg.StartVertex.Position);
        var p3 = ToV(seg.EndVertex.Position);

        // The line test comes first, so control points are only read for curve segments.
        if (seg.IsLine())
            return CubicBezierExtensions.FromLine(p0, p3);

        // The start vertex's egress and the end vertex's ingress belong to this segment. The other
        // controls on those vertices belong to the neighbouring segments.
        var p1 = ToV(seg.StartVertex.EgressControlPoint.Position);
        var p2 = ToV(seg.EndVertex.IngressControlPoint.Position);
        return new burningmime.curves.CubicBezier(p0, p1, p2, p3);
    }

    private static Vector2 ToV(System.Drawing.PointF p) => new(p.X, p.Y);

    /// <summary>
    /// Result of a per-segment wall-top fit: the emitted cubics, how many
    /// cubics each source segment produced, the largest perpendicular
    /// error, whether the fit converged, and the index of the segment that
    /// failed when it did not.
    /// </summary>
    public readonly struct WallTopResult
    {
        /// <summary>
        /// A default value has null arrays and a FailingSegmentIndex of 0, which is also a valid
        /// segment index.
        /// </summary>
        public burningmime.curves.CubicBezier[] Cubics { get; init; }
        public int[] SegmentCubicCounts { get; init; }
        public float MaxPerpendicularError { get; init; }
        public bool Converged { get; init; }
        public int FailingSegmentIndex { get; init; }
    }
}
