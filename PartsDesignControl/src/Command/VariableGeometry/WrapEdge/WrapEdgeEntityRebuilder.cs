using System;
using System.Collections;
using PartsDesignControl.Command.VariableGeometry.WrapEdge.Offset;
using PartsDesignControl.DrawingPathLib.Boolean;
using PartsDesignControl.Tessellation;
using SkiaSharp;

namespace PartsDesignControl.Command.VariableGeometry.WrapEdge
{
    /// <summary>
    /// Convert a patched <see cref="SKPath"/> back into a WrapEdge output <see cref="Entity"/>.
    ///
    /// <para>
    /// The path is converted through <see cref="SkiaPathHelper.SkPathToEntities"/>; the contour
    /// with the most vertices is kept, and curve edges that are practically straight are
    /// turned back into <see cref="VertexType.Line"/> edges.
    /// </para>
    /// </summary>
    internal static class WrapEdgeEntityRebuilder
    {
        /// <summary>
        /// Reconstruct a closed entity with Line plus Curve vertices from the patched SKPath.
        /// Returns null if the SKPath is empty or the round-trip fails.
        /// Inherits Zorder from the original entity so downstream rendering layering is preserved.
        ///
        /// <para>
        /// The optional <paramref name="map"/> argument is reserved; the current rebuild output
        /// passes through <see cref="SkiaPathHelper.SkPathToEntities"/> and the map is only
        /// reported in the trace.
        /// </para>
        /// </summary>
        /// <param name="cleaned">Patched SKPath whose tip sequence reproduces the original stop sequence plus bezier bulges between consecutive stops.</param>
        /// <param name="originalEntity">Source pattern entity; the rebuilt result inherits its Zorder.</param>
        /// <param name="settings">DrawingSettings from a surrounding service.</param>
        /// <param name="map">Optional per-segment Line/Curve map. Currently unused.</param>
        /// <returns>A closed Entity with Line and/or Curve vertices, or null when SKPath is empty / the round-trip failed.</returns>
        public static Entity Rebuild(SKPath cleaned, Entity originalEntity, DrawingSettings settings, SpanSegmentMap map = null)
        {
            // Each guard logs and returns null rather than throwing. Callers treat null as "no
            // rebuilt entity".
            if (cleaned is null || cleaned.IsEmpty)
            {
                WrapEdgeTrace.Log("07 Rebuild",
                    "skipped — empty/null SKPath");
                return null;
            }

            if (originalEntity is null)
            {
                WrapEdgeTrace.Log("07 Rebuild",
                    "skipped — null original entity");
                return null;
            }

            if (settings is null)
            {
                WrapEdgeTrace.Log("07 Rebuild",
                    "skipped — null DrawingSettings");
                return null;
            }

            // SkPathToEntities returns one or more closed contours in an ArrayList.
            // Select the contour with the most vertices and discard smaller contours.
            ArrayList contours;
            // Any exception from the conversion is logged and mapped to the same null result as
            // the guards above.
            try
            {
                contours = SkiaPathHelper.SkPathToEntities(cleaned, settings, originalEntity, 3);
            }
            catch (Exception ex)
            {
                WrapEdgeTrace.Log("07 Rebuild",
                    $"SkPathToEntities threw: {ex.GetType().Name}: {ex.Message}");
                return null;
            }

            if (contours is null || contours.Count == 0)
            {
                WrapEdgeTrace.Log("07 Rebuild",
                    "SkPathToEntities returned no usable contour");
                return null;
            }

            // Only a strictly larger vertex count replaces best, so on a tie the earlier contour
            // wins.
            Entity best = (Entity)contours[0];
            for (int k = 1; k < contours.Count; k++)
            {
                var candidate = (Entity)contours[k];
                if (candidate.VertexCount > best.VertexCount) best = candidate;
            }
            // Zorder is copied before flattening. Flattening changes only vertex types, so it
            // cannot disturb this.
            best.Zorder = originalEntity.Zorder;

            // Collapse Curve-tagged edges back to Line when their cubic
            // reduces to a near-straight Bezier (control points within ε of the chord).
            int flattenCount = FlattenNearStraightCubics(best);

            // Counts are taken after flattening, so they show the final types. A null vertex or a
            // null EgressType is counted as a line egress.
            if (WrapEdgeTrace.IsEnabled)
            {
                int lineEgressVerts = 0, curveEgressVerts = 0;
                for (int i = 0; i < best.VertexCount; i++)
                {
                    Vertex v = best.GetVertexAtPosition(i);
                    if (v?.EgressType != null && v.EgressType.IsCurve) curveEgressVerts++;
                    else lineEgressVerts++;
                }
                WrapEdgeTrace.Log("07 Rebuild",
                    $"verts={best.VertexCount} lineEgressVerts={lineEgressVerts} "
                    + $"curveEgressVerts={curveEgressVerts} flattenedNearStraight={flattenCount} "
                    + $"zorder={best.Zorder} mapPresent={(map != null)} (map reserved)");

                // One-line dump per vertex for trace inspection / diagnostics.
                for (int i = 0; i < best.VertexCount; i++)
                {
                    Vertex v = best.GetVertexAtPosition(i);
                    if (v is null) continue;
                    WrapEdgeTrace.Log("07 Rebuild",
                        $"  v[{i}] pos=({v.Position.X:F4},{v.Position.Y:F4}) "
                        + $"ingress={v.IngressType} egress={v.EgressType}");
                }
            }

            return best;
        }

        /// <summary>
        /// Degenerate-cubic detector. Walks the rebuilt entity; for each Curve-tagged
        /// egress whose two control points both lie within 1.5% of the chord length of the
        /// (p0→p3) line — i.e. the cubic collapses to a straight segment — flips the egress
        /// to <c>Line</c> and the paired <c>IngressType</c> on the next vertex too, unless a
        /// neighbouring edge is a genuine (non-flat) curve.
        /// </summary>
        /// <returns>Count of egresses flipped from Curve to Line.</returns>
        private static int FlattenNearStraightCubics(Entity entity)
        {
            // With fewer than two vertices there is no edge to test.
            if (entity is null || entity.VertexCount < 2) return 0;

            int n = entity.VertexCount;
            bool[] flat = new bool[n];
            bool[] isCurveEgress = new bool[n];
            int curveDegenerateCount = 0;
            int curveCandidateCount = 0;
            int curveEdgeAlreadyLineCount = 0;
            int stubbyCurveEgressCount = 0;
            for (int i = 0; i < n; i++)
            {
                Vertex v = entity.GetVertexAtPosition(i);
                // The modulo makes the last vertex pair with vertex 0, which is the closing edge.
                Vertex n_v = entity.GetVertexAtPosition((i + 1) % n);
                if (v is null || n_v is null) continue;
                // An open entity has no edge out of its last vertex.
                if (i == n - 1 && !entity.IsClosed()) break;
                if (v.EgressType is null) continue;
                // Line edges are counted because any line edge rules out the early exit below.
                if (!v.EgressType.IsCurve)
                {
                    curveEdgeAlreadyLineCount++;
                    continue;
                }
                // A curve edge missing a control point is not marked in isCurveEgress. It
                // therefore neither counts as a candidate nor protects its neighbours.
                if (v.EgressControlPoint is null || n_v.IngressControlPoint is null) continue;

                isCurveEgress[i] = true;
                var p0  = v.Position;
                var cp0 = v.EgressControlPoint.Position;
                var cp3 = n_v.IngressControlPoint.Position;
                var p3  = n_v.Position;

                float chordDx = p3.X - p0.X;
                float chordDy = p3.Y - p0.Y;
                float chordSq = chordDx * chordDx + chordDy * chordDy;
                // For a near-zero chord (length under 1e-6) the perpendicular distance is
                // undefined. The edge stays curve-marked but not flat, so it still blocks
                // neighbours from flipping.
                if (chordSq < 1e-12f) continue;
                float chordLen = (float)Math.Sqrt(chordSq);
                // The tolerance scales with the chord. For a chord of 200, both control points
                // must lie within 3 units of the p0→p3 line.
                float epsChord = chordLen * 0.015f;

                float distCp0 = CubicBezierExtensions.PerpDistanceToChord(cp0, p0, p3, chordLen);
                float distCp3 = CubicBezierExtensions.PerpDistanceToChord(cp3, p0, p3, chordLen);
                if (distCp0 <= epsChord && distCp3 <= epsChord) { flat[i] = true; curveDegenerateCount++; }
                // Control points lying practically on the chord are counted separately. Any such
                // edge rules out the early exit below.
                if (distCp0 < 1e-6f    && distCp3 < 1e-6f)    stubbyCurveEgressCount++;
                curveCandidateCount++;
            }

            // No testable curve edge means there is nothing to flip.
            if (curveCandidateCount == 0) return 0;

            // Count sharp corners between two curved edges: the direction into the vertex
            // and the direction out of it turn by more than 60 degrees (cos < 0.5).
            int cornerCount = 0;
            for (int i = 0; i < n; i++)
            {
                // For i = 0 this wraps to n-1, the incoming closing edge.
                int im1 = (i - 1 + n) % n;
                if (!isCurveEgress[i] || !isCurveEgress[im1]) continue;
                // On an open entity, vertex 0 has no incoming edge.
                if (i == 0 && !entity.IsClosed()) continue;

                Vertex v = entity.GetVertexAtPosition(i);
                if (v?.EgressControlPoint is null || v.IngressControlPoint is null) continue;

                // The incoming direction runs from the ingress control point to the vertex. The
                // outgoing direction runs from the vertex to the egress control point.
                float inDx  = v.Position.X - v.IngressControlPoint.Position.X;
                float inDy  = v.Position.Y - v.IngressControlPoint.Position.Y;
                float outDx = v.EgressControlPoint.Position.X - v.Position.X;
                float outDy = v.EgressControlPoint.Position.Y - v.Position.Y;

                float inLen  = (float)Math.Sqrt(inDx * inDx + inDy * inDy);
                float outLen = (float)Math.Sqrt(outDx * outDx + outDy * outDy);
                if (inLen < 1e-9f || outLen < 1e-9f) continue;

                // For example, a 90° turn gives cos 0 and is counted as a corner, while a 30° turn
                // (cos ≈ 0.87) is not.
                if ((inDx * outDx + inDy * outDy) / (inLen * outLen) < 0.5f) cornerCount++;
            }

            // When every edge is a tested curve, all are flat, none is stubby and no sharp curve
            // joins exist, every curve is kept unchanged.
            if (curveEdgeAlreadyLineCount == 0 && stubbyCurveEgressCount == 0
                && curveCandidateCount == curveDegenerateCount && cornerCount == 0) return 0;

            int flippedCount = 0;
            for (int i = 0; i < n; i++)
            {
                if (!flat[i]) continue;
                if (i == n - 1 && !entity.IsClosed()) break;

                int Em1 = (i - 1 + n) % n;
                int Ep1 = (i + 1) % n;
                // Only a genuine, non-flat curve neighbour prevents flipping. Flat neighbours do
                // not, so a run of consecutive flat edges flips entirely.
                bool prevCurve = isCurveEgress[Em1] && !flat[Em1];
                bool nextCurve = isCurveEgress[Ep1] && !flat[Ep1];
                // On an open entity the ends have no wrapped neighbour.
                if (!entity.IsClosed())
                {
                    if (i == 0) prevCurve = false;
                    if (Ep1 == 0) nextCurve = false;
                }

                if (prevCurve || nextCurve) continue;

                Vertex v  = entity.GetVertexAtPosition(i);
                Vertex v1 = entity.GetVertexAtPosition((i + 1) % n);
                // Both ends of the edge are changed together so v's egress and v1's ingress agree.
                // Control points are not touched here.
                v.EgressType  = VertexType.Line;
                v1.IngressType = VertexType.Line;
                flippedCount++;
            }
            return flippedCount;
        }
    }
}
