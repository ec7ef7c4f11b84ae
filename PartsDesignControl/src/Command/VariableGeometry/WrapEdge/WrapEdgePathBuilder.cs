using System;
using System.Collections.Generic;
using System.Drawing;
using PartsDesignControl.DrawingPathLib.Boolean;
using PartsDesignControl.Tessellation;
using SkiaSharp;

namespace PartsDesignControl.Command.VariableGeometry.WrapEdge
{
    /// <summary>
    /// Bridges <see cref="Entity"/> and <see cref="SKPath"/> for WrapEdge's Boolean-based pipeline.
    ///
    /// <para><b>BuildOutline</b>:</para>
    /// Converts the input pattern entity to an SKPath using the existing
    /// <see cref="SkiaPathHelper.EntityToSkPath"/>. Returns an empty SKPath for null / degenerate
    /// input so subsequent boolean ops produce empty output rather than crash.
    ///
    /// <para><b>BuildSpan</b>:</para>
    /// Walks consecutive stop pairs from the caller-ordered input
    /// (source-seg-major, t-asc within segment) and emits the source's bezier slice
    /// between each pair via <see cref="SKPath.CubicTo"/>. Curve source segs emit
    /// native cubic slices using the source's original control points (no Tessellator).
    /// Line source segs emit line-to the next stop directly.
    ///
    /// Pair classification:
    ///   - Both existing, forward-adjacent (sourceSeg = i, target = (i+1) % N):
    ///     emit segmap(i) from v_i to v_{i+1}.
    ///   - Both existing, != forward-adjacent (caller error or zero-length wrap):
    ///     <c>LineTo</c> target as escape.
    ///   - A existing, B != existing, B.SegmentIndex == A.SegmentIndex:
    ///     emit segmap(A.seg) from v_A to B.
    ///   - A != existing, B existing, B.SegmentIndex == (A.SegmentIndex + 1) % N:
    ///     emit segmap(A.seg) from A to v_{A.seg+1}.
    ///   - A != existing, B != existing, A.SegmentIndex == B.SegmentIndex:
    ///     emit segmap(A.seg) sub-slice [A.t ... B.t].
    ///   - Anything else (caller bug / wrap-around split): defensive <c>LineTo</c> target.
    /// </summary>
    internal static class WrapEdgePathBuilder
    {
        /// <summary>
        /// Build an SKPath from an Entity using the existing Skia conversion helper.
        /// </summary>
        /// <param name="entity">The pattern polygon to convert. Null or &lt;2 vertices returns an empty SKPath.</param>
        /// <returns>SKPath representing the entity's contour outline.</returns>
        public static SKPath BuildOutline(Entity entity)
        {
            // A null entity or one with under two vertices yields an empty path, so later boolean
            // operations produce empty output.
            if (entity == null || entity.VertexCount < 2)
            {
                WrapEdgeTrace.Log("02 Path",
                    $"BuildOutline: empty (entity={entity != null} verts={entity?.VertexCount ?? 0})");
                return new SKPath();
            }
            var path = SkiaPathHelper.EntityToSkPath(entity);
            // Winding fill keeps overlapping or self-intersecting regions filled rather than
            // alternating as even-odd would.
            path.FillType = SKPathFillType.Winding;

            if (WrapEdgeTrace.IsEnabled)
            {
                WrapEdgeTrace.Log("02 Path",
                    $"BuildOutline: verts={entity.VertexCount} closed={entity.IsClosed()} bounds={path.Bounds}");
            }
            return path;
        }

        /// <summary>
        /// Build the cleaned SKPath for a single patched span using stop-pair bezier-slice emission.
        /// For curve source segments, emits native cubic slices via SKPath.CubicTo (source's original
        /// control coords, no Tessellator). For line source segments, emits direct LineTo between
        /// consecutive stop positions (critical for sharp corners; bezier rendering would produce a
        /// rounded blob at concave boundary corners).
        /// </summary>
        /// <param name="entity">The pattern entity that the stops belong to (source's original control points).</param>
        /// <param name="stops">All stops on this span, ordered (source-seg-major, t-asc within segment).</param>
        /// <returns>
        /// Tuple: (SKPath, SpanSegmentMap reflecting per-emitted-segment kinds).
        /// </returns>
        public static (SKPath path, SpanSegmentMap map) BuildSpan(
            Entity entity,
            IReadOnlyList<SpanStop> stops)
        {
            // A null stop list is treated as zero stops.
            int n = stops is null ? 0 : stops.Count;
            SKPath path = new SKPath();
            // Capacity is one kind per consecutive stop pair.
            var kinds = new List<SpanSegmentKind>(n > 1 ? n - 1 : 0);

            // With no pair to emit, the path is returned without even a MoveTo, and the map has
            // Count 0.
            if (n < 2 || entity == null)
            {
                WrapEdgeTrace.Log("02 Path",
                    $"BuildSpan: empty (stops={n} entity={(entity != null)})");
                return (path, new SpanSegmentMap(kinds));
            }

            int vertexCount = entity.VertexCount;

            // Move to the first stop's position so the path starts at the first stop.
            path.MoveTo(stops[0].Position.X, stops[0].Position.Y);

            int curveEmitCount = 0;
            int lineEmitCount = 0;

            // Every pair appends exactly one kind, so the map lines up index for index with the
            // emitted segments, n-1 in total.
            for (int i = 0; i < n - 1; i++)
            {
                var A = stops[i];
                var B = stops[i + 1];

                if (TryClassifyPair(A, B, vertexCount,
                        out int sourceSegIdx, out float tA, out float tB))
                {
                    // Curvy source: emit bezier slice and record curve kind.
                    Vertex v0 = entity.myVerticies[sourceSegIdx];
                    // The modulo wraps the last source segment back to vertex 0.
                    Vertex v1 = entity.myVerticies[(sourceSegIdx + 1) % vertexCount];
                    // A segment is a curve only if both ends say so and both control points exist.
                    // Otherwise it falls back to a straight LineTo.
                    bool sourceIsCurve = v0.EgressType.IsCurve
                        && v1.IngressType.IsCurve
                        && v0.EgressControlPoint != null
                        && v1.IngressControlPoint != null;

                    if (sourceIsCurve)
                    {
                        // The computed slice end can differ from the stop by float error. Snapping
                        // to B makes the next pair start exactly where this one ends.
                        EmitCubicSlice(path,
                            p0:  v0.Position,
                            cp1: v0.EgressControlPoint.Position,
                            cp2: v1.IngressControlPoint.Position,
                            p3:  v1.Position,
                            tA:  tA,
                            tB:  tB,
                            snapEndpoint: B.Position);
                        kinds.Add(SpanSegmentKind.Curve);
                        curveEmitCount++;
                    }
                    else
                    {
                        // Line source: straight LineTo to the next stop.
                        path.LineTo(B.Position.X, B.Position.Y);
                        kinds.Add(SpanSegmentKind.Line);
                        lineEmitCount++;
                    }
                }
                else
                {
                    // Defensive fallback for pairs that cannot be classified (e.g. both
                    // stops are existing vertices but not forward-adjacent). Treated as
                    // Line kind for rebuild consistency.
                    path.LineTo(B.Position.X, B.Position.Y);
                    kinds.Add(SpanSegmentKind.Line);
                    lineEmitCount++;
                }
            }

            if (WrapEdgeTrace.IsEnabled)
            {
                WrapEdgeTrace.Log("02 Path",
                    $"BuildSpan: stops={n} segs={kinds.Count} (lines={lineEmitCount} curves={curveEmitCount}) "
                    + $"bounds={path.Bounds}");
            }

            return (path, new SpanSegmentMap(kinds));
        }

        // --------------------------------------------------------------
        // Stop-pair classification + bezier slicing helpers
        // --------------------------------------------------------------

        /// <summary>
        /// Determine which source segment to slice and which (tA, tB) sub-interval to emit
        /// for a given consecutive (A, B) pair. Returns true if a slice should be emitted; false
        /// if the pair matches none of the valid classifications (caller's LineTo branch handles it).
        /// </summary>
        private static bool TryClassifyPair(
            SpanStop a, SpanStop b, int vertexCount,
            out int sourceSegIdx, out float tA, out float tB)
        {
            // The out values are set before any return. -1 marks "no segment".
            sourceSegIdx = -1;
            tA = 0f;
            tB = 0f;
            // An entity with no vertices makes every modulo below meaningless.
            if (vertexCount <= 0) return false;

            if (a.IsExistingVertex && b.IsExistingVertex)
            {
                // Both stops on existing vertices: only forward-adjacent pairs span a source segment.
                if (IsForwardAdjacent(a.SegmentIndex, b.SegmentIndex, vertexCount))
                {
                    // Vertex i to vertex i+1 is the whole segment i, so t runs from 0 to 1.
                    sourceSegIdx = a.SegmentIndex;
                    tA = 0f;
                    tB = 1f;  // full source seg
                    return true;
                }
                return false;
            }

            if (a.IsExistingVertex && !b.IsExistingVertex)
            {
                // A sits on the start vertex of its own segment and B lies inside that segment,
                // giving the slice [0, B.T].
                if (b.SegmentIndex == a.SegmentIndex)
                {
                    sourceSegIdx = a.SegmentIndex;
                    tA = 0f;
                    tB = b.T;
                    return true;
                }
                return false;
            }

            if (!a.IsExistingVertex && b.IsExistingVertex)
            {
                // B is the vertex that ends A's segment, with wrap-around, giving the slice [A.T,
                // 1].
                if (b.SegmentIndex == (a.SegmentIndex + 1) % vertexCount)
                {
                    sourceSegIdx = a.SegmentIndex;
                    tA = a.T;
                    tB = 1f;
                    return true;
                }
                return false;
            }

            // Neither endpoint is an existing vertex.
            if (a.SegmentIndex == b.SegmentIndex)
            {
                // Both stops lie inside one segment. The caller's t-ascending order gives A.T ≤
                // B.T.
                sourceSegIdx = a.SegmentIndex;
                tA = a.T;
                tB = b.T;
                return true;
            }
            // Pairs spanning different segments, including a jump across a vertex with no stop on
            // it, fall back to a LineTo.
            return false;
        }

        /// <summary>
        /// Emit a native cubic Bezier sub-slice on path between tA and tB of the source bezier
        /// (P0=<paramref name="p0"/>, cp1=<paramref name="cp1"/>, cp2=<paramref name="cp2"/>, P3=<paramref name="p3"/>).
        /// The slice uses the source's original control points via De Casteljau split (no
        /// Tessellator). Endpoint is snapped to <paramref name="snapEndpoint"/> to guarantee
        /// continuity at the path's emission boundary.
        /// </summary>
        private static void EmitCubicSlice(
            SKPath path,
            PointF p0, PointF cp1, PointF cp2, PointF p3,
            float tA, float tB,
            PointF snapEndpoint)
        {
            // Build source bezier wrapper for clean De Casteljau splitting via Curve.Split.
            var src = new Curve(p0, cp1, cp2, p3);
            // The slice's own start point is never emitted. CubicTo starts from the current path
            // tip, which is the previous stop.
            Curve slice;
            // t values within 0.0001 of an end count as that end, so no split is made at a
            // near-zero or near-one parameter.
            if ((tA <= 0.0001f) && (tB >= 0.9999f))
            {
                slice = src;  // full seg
            }
            else if (tA <= 0.0001f)
            {
                // Index 0 of Split is taken as the [0, t] part and index 1 as the [t, 1] part.
                slice = src.Split(tB)[0];
            }
            else if (tB >= 0.9999f)
            {
                slice = src.Split(tA)[1];
            }
            else
            {
                var upper = src.Split(tA)[1];
                // The upper piece re-maps [tA, 1] onto [0, 1], so tB becomes (tB − tA) / (1 − tA).
                // For tA = 0.2 and tB = 0.6 that is 0.4 / 0.8 = 0.5. This branch guarantees 1 − tA
                // exceeds 0.0001.
                slice = upper.Split((tB - tA) / (1f - tA))[0];
            }

            // CubicTo is defined from current path tip (P0 of slice = existing tip from MoveTo)
            // through (cp1, cp2, p3 = snapEndpoint to guarantee continuity at the boundary).
            path.CubicTo(
                slice.P2.X, slice.P2.Y,
                slice.P3.X, slice.P3.Y,
                snapEndpoint.X, snapEndpoint.Y);
        }

        private static bool IsForwardAdjacent(int aIdx, int bIdx, int vertexCount)
        {
            if (vertexCount <= 0) return false;
            // The modulo makes the last vertex adjacent to vertex 0. With 5 vertices, 4 → 0 counts
            // as forward-adjacent but 0 → 4 does not.
            return ((aIdx + 1) % vertexCount) == bIdx;
        }
    }
}
