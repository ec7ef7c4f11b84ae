using System;
using System.Collections.Generic;
using System.Drawing;
using PartsDesignControl.Tessellation;

namespace PartsDesignControl
{
    public partial class Entity : DrawingItem, VertexParent, ICloneable
    {
        /// <summary>
        /// Computes fillet preview geometry at a hover vertex with a given radius.
        /// Returns (isValid, arcCenter, arcRadius, tangentPt1, tangentPt2, bezierSegments).
        /// </summary>
        public (bool, PointF, float, PointF, PointF, List<(PointF,PointF,PointF,PointF)>) ComputeFilletPreview(int vertexIndex, float radiusInches, bool isAuto = false)
        {
            var fail = (false, PointF.Empty, 0f, PointF.Empty, PointF.Empty, new List<(PointF,PointF,PointF,PointF)>());
            if (vertexIndex < 0 || vertexIndex >= myVerticies.Count) return fail;

            var v1 = myVerticies[vertexIndex];
            // On an open entity the end vertices have no ingress or egress and so form no corner.
            // Closed entities skip this test.
            if (!IsClosed() && (v1.IngressType == VertexType.None || v1.EgressType == VertexType.None)) return fail;
            var v0 = GetPreviousVertex(v1);
            var v2 = GetNextVertex(v1);
            if (v0 == null || v2 == null) return fail;

            // Compute incoming direction (same vector Fillet uses for curve tangents)
            double ivx, ivy;
            if (!v1.IngressType.IsCurve) {
                ivx = v1.Position.X - v0.Position.X;
                ivy = v1.Position.Y - v0.Position.Y;
                double il = Math.Sqrt(ivx * ivx + ivy * ivy);
                if (il < 1e-6) return fail;
                ivx /= il; ivy /= il;
            } else {
                // The tangent at the end of a cubic runs from its last control point to the
                // vertex. When that handle sits on the vertex, the chord from v0 is used instead.
                ivx = v1.Position.X - v1.IngressControlPoint.Position.X;
                ivy = v1.Position.Y - v1.IngressControlPoint.Position.Y;
                double il = Math.Sqrt(ivx * ivx + ivy * ivy);
                if (il < 1e-6) { ivx = v1.Position.X - v0.Position.X; ivy = v1.Position.Y - v0.Position.Y; il = Math.Sqrt(ivx * ivx + ivy * ivy); if (il < 1e-6) return fail; }
                ivx /= il; ivy /= il;
            }

            // Compute outgoing direction (same vector Fillet uses for curve tangents)
            double ovx, ovy;
            if (!v1.EgressType.IsCurve) {
                ovx = v2.Position.X - v1.Position.X;
                ovy = v2.Position.Y - v1.Position.Y;
                double ol = Math.Sqrt(ovx * ovx + ovy * ovy);
                if (ol < 1e-6) return fail;
                ovx /= ol; ovy /= ol;
            } else {
                ovx = v1.EgressControlPoint.Position.X - v1.Position.X;
                ovy = v1.EgressControlPoint.Position.Y - v1.Position.Y;
                double ol = Math.Sqrt(ovx * ovx + ovy * ovy);
                if (ol < 1e-6) { ovx = v2.Position.X - v1.Position.X; ovy = v2.Position.Y - v1.Position.Y; ol = Math.Sqrt(ovx * ovx + ovy * ovy); if (ol < 1e-6) return fail; }
                ovx /= ol; ovy /= ol;
            }

            double m1x = -ivx, m1y = -ivy;      // negated incoming direction
            double m2x = ovx, m2y = ovy;         // outgoing direction (NOT negated)
            double dot = m1x * m2x + m1y * m2y;
            // Rounding can push the dot product of unit vectors just past ±1, where Math.Acos
            // returns NaN.
            dot = Math.Max(-1.0, Math.Min(1.0, dot));
            // With m1 pointing back toward v0 and m2 toward v2, this is the interior corner angle:
            // 90° for a square corner and 180° for a straight run.
            double angleBetween = Math.Acos(dot);
            // Only corners strictly between 5° and 170° get an arc here; exactly 170° is still
            // accepted. Near-straight corners between two curves go through
            // ComputeFilletPreviewCurveSplit instead.
            if (angleBetween < 5.0 * Math.PI / 180.0 || angleBetween > 170.0 * Math.PI / 180.0) return fail;

            double halfAngle = angleBetween / 2.0;

            float teFilletLength1 = Distance(v1.Position, v0.Position);
            float teFilletLength2 = Distance(v1.Position, v2.Position);
            float teRadius = radiusInches;
            // Auto mode (or a negative radius) derives the radius from the shorter adjacent edge.
            if (isAuto || radiusInches < 0)
            {
                // Example: adjacent edges 4 and 10 give 0.6; edges 20 and 30 give 3, capped to 2.
                // Lengths are straight chords even when an edge is curved.
                teRadius = Math.Min(teFilletLength1, teFilletLength2) * 0.15f;
                teRadius = Math.Min(teRadius, 2f);
            }
            // Also rejects an explicit radius of zero, and an auto radius that collapses to zero.
            if (teRadius <= 0) return fail;

            // Tangent distance from the vertex to each tangent point
            double opp = teRadius / Math.Tan(halfAngle);
            // Tangent points must stay within 90% of each adjacent edge, so the arc never reaches
            // a neighbouring vertex.
            if (opp > 0.9f * teFilletLength1) return fail;
            if (opp > 0.9f * teFilletLength2) return fail;
            PointF D1 = new PointF((float)(v1.Position.X + m1x * opp), (float)(v1.Position.Y + m1y * opp));
            PointF D2 = new PointF((float)(v1.Position.X + m2x * opp), (float)(v1.Position.Y + m2y * opp));

            // The center lies on the angle bisector at radius / sin(halfAngle) from the vertex.
            double abx = m1x + m2x, aby = m1y + m2y;
            double abl = Math.Sqrt(abx * abx + aby * aby);
            // The bisector only vanishes when the two directions are opposite, a case the angle
            // test above already rejects.
            if (abl < 1e-6) return fail;
            abx /= abl; aby /= abl;
            // Example: a 90° corner with radius 1 puts the center 1/sin 45° ≈ 1.414 from the
            // vertex.
            double apexOffset = teRadius / Math.Sin(halfAngle);
            PointF centerF = new PointF((float)(v1.Position.X + abx * apexOffset), (float)(v1.Position.Y + aby * apexOffset));

            // Curved edges: move the tangent points and center onto the actual curves.
            bool ingressStraight = !v1.IngressType.IsCurve;
            bool egressStraight = !v1.EgressType.IsCurve;
            if (!ingressStraight || !egressStraight)
            {
                RefineCurveFilletTangentPoints(
                    ingressStraight,
                    ingressStraight ? null : new global::PartsDesignControl.Tessellation.Curve(v0.Position, v0.EgressControlPoint.Position, v1.IngressControlPoint.Position, v1.Position),
                    egressStraight,
                    egressStraight ? null : new global::PartsDesignControl.Tessellation.Curve(v1.Position, v1.EgressControlPoint.Position, v2.IngressControlPoint.Position, v2.Position),
                    m1x, m1y, m2x, m2y, teRadius,
                    ref D1, ref D2, ref centerF);
            }

            // Read after the refinement, because D1, D2 and the center may have been moved onto
            // the curves.
            float centerX = centerF.X, centerY = centerF.Y;

            // Angles are in degrees from the +X axis, in the range (-180, 180].
            float startAngle = (float)(Math.Atan2(D1.Y - centerY, D1.X - centerX) * 180f / Math.PI);
            float endAngle = (float)(Math.Atan2(D2.Y - centerY, D2.X - centerX) * 180f / Math.PI);

            double sa = startAngle * Math.PI / 180.0;
            // (-sin, cos) at the start angle is the counter-clockwise tangent of the circle at D1,
            // so a positive product means the incoming direction runs counter-clockwise there;
            // that sign is what is passed to ArcToBezier as inward.
            double computedCp = -Math.Sin(sa) * ivx + Math.Cos(sa) * ivy;
            bool inward = computedCp > 0;

            // Generate arc as Bezier segments so the preview matches the final committed arc.
            var arcBeziers = IO.GeometryConversion.ArcToBezier(centerX, centerY, teRadius, startAngle, endAngle, inward);

            // An empty segment list counts as failure, so a true result always carries at least
            // one segment.
            if (arcBeziers.Count == 0) return fail;

            return (true, new PointF(centerX, centerY), teRadius, D1, D2, arcBeziers);
        }

        /// <summary>
        /// Curve↔Curve fillet preview for near-straight corners between two curves:
        /// the existing cubic is split instead of inserting a circular arc, so the
        /// preview agrees with what the commit will produce.
        /// Returns (valid, cornerPoint, effectiveRadius, tangent1, tangent2, segments).
        /// </summary>
        public (bool, PointF, float, PointF, PointF, List<(PointF, PointF, PointF, PointF)>)
            ComputeFilletPreviewCurveSplit(int vertexIndex, float radiusInches)
        {
            var fail = (false, PointF.Empty, 0f, PointF.Empty, PointF.Empty,
                        new List<(PointF, PointF, PointF, PointF)>());
            if (vertexIndex < 0 || vertexIndex >= myVerticies.Count) return fail;
            var v1 = myVerticies[vertexIndex];
            if (!IsClosed() && (v1.IngressType == VertexType.None || v1.EgressType == VertexType.None)) return fail;

            // A null type counts as not a curve; both sides must be curves for the split path.
            if (v1.IngressType?.IsCurve != true || v1.EgressType?.IsCurve != true) return fail;
            var v0 = GetPreviousVertex(v1);
            var v2 = GetNextVertex(v1);
            if (v0 == null || v2 == null || v1.IngressControlPoint == null || v1.EgressControlPoint == null)
                return fail;

            // Incoming ray: tangent direction at the vertex (mirrors Fillet's curve-case)
            double ivx = v1.Position.X - v1.IngressControlPoint.Position.X;
            double ivy = v1.Position.Y - v1.IngressControlPoint.Position.Y;
            double il = Math.Sqrt(ivx * ivx + ivy * ivy);
            if (il < 1e-6)
            {
                ivx = v1.Position.X - v0.Position.X; ivy = v1.Position.Y - v0.Position.Y;
                il = Math.Sqrt(ivx * ivx + ivy * ivy);
                if (il < 1e-6) return fail;
            }
            // Outgoing ray
            double ovx = v1.EgressControlPoint.Position.X - v1.Position.X;
            double ovy = v1.EgressControlPoint.Position.Y - v1.Position.Y;
            double ol = Math.Sqrt(ovx * ovx + ovy * ovy);
            if (ol < 1e-6)
            {
                ovx = v2.Position.X - v1.Position.X; ovy = v2.Position.Y - v1.Position.Y;
                ol = Math.Sqrt(ovx * ovx + ovy * ovy);
                if (ol < 1e-6) return fail;
            }
            double unitDot = -ivx / il * (ovx / ol) + -ivy / il * (ovy / ol);
            unitDot = Math.Max(-1.0, Math.Min(1.0, unitDot));
            // Only near-straight corners (angle above ~170°) take the curve-split path
            if (Math.Acos(unitDot) <= 170.0 * Math.PI / 180.0)
                return fail;

            if (!TryComputeCurveSplitFilletGeometry(v1, v0, v2, radiusInches, false,
                out var geo)) return fail;

            // Corner-of-intent = intersection of the two drawn control legs
            // (PIn→CpIn and POut→CpOut). Fall back to the halfway midpoint when
            // the legs are parallel (degenerate).
            PointF corner = new PointF((geo.PIn.X + geo.POut.X) / 2f, (geo.PIn.Y + geo.POut.Y) / 2f);
            float ax = geo.CpIn.X - geo.PIn.X, ay = geo.CpIn.Y - geo.PIn.Y;
            float cx = geo.CpOut.X - geo.POut.X, cy = geo.CpOut.Y - geo.POut.Y;
            float det = -ay * cx - ax * -cy;
            // When the legs are parallel or nearly so, the midpoint set above is kept.
            if (Math.Abs(det) > DegenerateHandleEpsilon)
            {
                float bx = geo.POut.X - geo.PIn.X, by = geo.POut.Y - geo.PIn.Y;
                float t = (bx * cx - by * -cy) / det;
                corner = new PointF(geo.PIn.X + t * -ay, geo.PIn.Y + t * ax);
            }

            // The preview shows the radius that was actually built.
            var segments = new List<(PointF, PointF, PointF, PointF)>
            {
                (geo.PIn, geo.CpIn, geo.CpOut, geo.POut)
            };
            // EffectiveRadius can differ from radiusInches, so callers should display this value.
            return (true, corner, geo.EffectiveRadius, geo.PIn, geo.POut, segments);
        }

        /// <summary>
        /// Normalizes a vertex-index pair into a forward span for closed entities.
        /// The pair is swapped when the forward distance (increasing index,
        /// wrapping at end) from startIdx to endIdx is longer than the backward
        /// distance; otherwise the original pair is kept.
        /// Returns the possibly-swapped (startIdx, endIdx).
        /// </summary>
        public static (int, int) NormalizeFilletSpan(int startIdx, int endIdx, int vertexCount, bool isClosed)
        {
            // Open entities and those with two or fewer vertices are returned unchanged.
            if (!isClosed || vertexCount <= 2) return (startIdx, endIdx);
            // The double modulo keeps the result in 0..vertexCount-1 even when endIdx < startIdx.
            // Example: 6 vertices, (1, 5) gives forward 4 and backward 2, so it returns (5, 1); a
            // tie such as (0, 3) keeps the original order.
            int forwardDist = ((endIdx - startIdx) % vertexCount + vertexCount) % vertexCount;
            int backwardDist = vertexCount - forwardDist;
            if (forwardDist > backwardDist)
            {
                return (endIdx, startIdx);
            }
            return (startIdx, endIdx);
        }

        /// <summary>
        /// Given a set of (startIndex, endIndex) vertex-pair segments that participate
        /// in fillets, returns the union of all vertex indices visited when walking
        /// forward (wrapping at the end) from each start index to its end index,
        /// both inclusive. Pairs with an out-of-range index are skipped.
        ///
        /// Callers typically pass normalized (start,end) pairs for closed entities
        /// (via NormalizeFilletSpan) so that the span runs the shorter way.
        /// </summary>
        public static HashSet<int> ComputeSpannedVertices(IEnumerable<(int, int)> segmentPairs, int vertexCount)
        {
            var spanned = new HashSet<int>();
            if (segmentPairs == null || vertexCount <= 0) return spanned;

            foreach (var (startIdx, endIdx) in segmentPairs)
            {
                if (startIdx < 0 || startIdx >= vertexCount) continue;
                if (endIdx < 0 || endIdx >= vertexCount) continue;

                int cur = startIdx;
                // The loop always ends because endIdx is in range; equal start and end add just
                // that vertex. Example: 6 vertices, (4, 1) adds {4, 5, 0, 1}. Overlapping spans
                // collapse in the set.
                while (true)
                {
                    spanned.Add(cur);
                    if (cur == endIdx) break;
                    cur = (cur + 1) % vertexCount;
                }
            }

            return spanned;
        }

        /// <summary>
        /// Groups a set of edge indices into contiguous (startVertex, endVertex) spans.
        /// Edge i connects vertex i to vertex i + 1; when isClosed is true, edge
        /// EdgeCount-1 connects vertex EdgeCount-1 back to vertex 0.
        /// Returns an empty list when no valid edges are given or when every edge
        /// of a closed entity is included.
        /// </summary>
        public static List<(int, int)> MergeEdgesToSpans(IEnumerable<int> edgeIndices, int vertexCount, bool isClosed)
        {
            var segments = new List<(int, int)>();
            if (edgeIndices == null || vertexCount < 2) return segments;

            int edgeCount = isClosed ? vertexCount : vertexCount - 1;
            var edgeSet = new HashSet<int>();
            foreach (var ei in edgeIndices)
            {
                // Out-of-range indices are dropped and duplicates collapse.
                if (ei >= 0 && ei < edgeCount) edgeSet.Add(ei);
            }
            if (edgeSet.Count == 0) return segments;

            // For a closed entity where every edge is in the set, there's no single anchor.
            // No span is returned; callers highlight the whole shape instead.
            if (isClosed && edgeSet.Count == edgeCount)
            {
                return segments;
            }

            // For non-closed entities, each contiguous run of edges becomes one span.
            if (!isClosed)
            {
                int i = 0;
                while (i < edgeCount)
                {
                    // Example: 5 vertices, open, edges {0,1,3} give spans (0,2) and (3,4).
                    if (!edgeSet.Contains(i)) { i++; continue; }
                    int runStart = i;
                    while (i < edgeCount && edgeSet.Contains(i)) i++;
                    // Edge runStart..i-1 corresponds to vertices runStart..i
                    segments.Add((runStart, i));
                }
                return segments;
            }

            // Closed entity: mark boxed edges, take the first unboxed edge as anchor,
            // then walk circularly from the anchor and group contiguous runs. A run of
            // edges a..b covers vertices a..(b + 1) % vertexCount.
            bool[] edgeBoxed = new bool[edgeCount];
            int anchorEdge = -1;
            foreach (var ei in edgeSet)
            {
                edgeBoxed[ei] = true;
            }
            // An unboxed edge always exists here because the all-edges case returned above.
            // Starting the walk from it keeps a run that wraps past the last edge from being split
            // in two. Example: 5 vertices, edges {4,0,1} gives anchor 2, and the walk yields one
            // span (4, 2).
            for (int k = 0; k < edgeCount; k++)
            {
                if (!edgeSet.Contains(k))
                {
                    anchorEdge = k;
                    break;
                }
            }

            int processed = 0;
            int pos = anchorEdge;
            while (processed < edgeCount)
            {
                if (!edgeBoxed[pos])
                {
                    pos = (pos + 1) % edgeCount;
                    processed++;
                    continue;
                }
                int runStart = pos;
                int runEnd = pos;
                // The processed guard stops the inner walk after one full lap.
                while (edgeBoxed[pos] && processed < edgeCount)
                {
                    runEnd = pos;
                    pos = (pos + 1) % edgeCount;
                    processed++;
                }
                // Edge indices runStart..runEnd map to vertices runStart..(runEnd+1) % vertexCount
                segments.Add((runStart, (runEnd + 1) % vertexCount));
            }

            return segments;
        }

        /// <summary>
        /// Convenience overload: given a set of boxed vertex indices, returns the
        /// merged edge spans where the edges connect two boxed vertices.
        ///
        /// For a closed entity, if every edge has both endpoints in the set, returns
        /// an empty list (the handler should highlight the whole shape instead of
        /// a span).
        /// </summary>
        public static List<(int, int)> BoxedVerticesToSpans(IEnumerable<int> boxedVertexIndices, int vertexCount, bool isClosed)
        {
            var segments = new List<(int, int)>();
            if (boxedVertexIndices == null || vertexCount < 2) return segments;

            var vertexSet = new HashSet<int>();
            foreach (var vi in boxedVertexIndices)
            {
                if (vi >= 0 && vi < vertexCount) vertexSet.Add(vi);
            }
            // Fewer than two boxed vertices cannot bound an edge.
            if (vertexSet.Count < 2) return segments;

            int edgeCount = isClosed ? vertexCount : vertexCount - 1;
            var edgeBoxed = new List<int>();
            for (int ei = 0; ei < edgeCount; ei++)
            {
                // Only the closed case reaches ei = vertexCount - 1, where next wraps to 0.
                // Example: closed with 4 vertices and boxed {0,1,3} gives edges {0,3} and the span
                // (3,1).
                int next = (ei + 1) % vertexCount;
                if (vertexSet.Contains(ei) && vertexSet.Contains(next))
                {
                    edgeBoxed.Add(ei);
                }
            }

            return MergeEdgesToSpans(edgeBoxed, vertexCount, isClosed);
        }

        /// <summary>
        /// Computes fillet preview for a selected segment's endpoints. Works
        /// for both closed entities (segments between any arbitrary vertices)
        /// and open entities. The arc is tangent to the lines of the edges
        /// leading into the span's start and out of the span's end, centered
        /// on the bisector through their intersection.
        /// Returns (isValid, arcCenter, arcRadius, tangentPt1, tangentPt2,
        /// bezierSegments as (p0, p1, p2, p3) control points).
        /// </summary>
        public (bool, PointF, float, PointF, PointF, List<(PointF,PointF,PointF,PointF)>) ComputeFilletPreviewForSegment(int startIdx, int endIdx, float radiusInches)
        {
            var fail = (false, PointF.Empty, 0f, PointF.Empty, PointF.Empty, new List<(PointF,PointF,PointF,PointF)>());
            if (startIdx < 0 || startIdx >= myVerticies.Count || endIdx < 0 || endIdx >= myVerticies.Count) return fail;
            // There is no auto radius here; a non-positive radius simply fails.
            if (radiusInches <= 0) return fail;

            // For closed entities, route the selected span forward (the shorter
            // direction), since the caller's pair may arrive unsorted.
            // Non-closed entities are unaffected.
            if (IsClosed())
            {
                var ns = Entity.NormalizeFilletSpan(startIdx, endIdx, myVerticies.Count, true);
                if (ns.Item1 != startIdx || ns.Item2 != endIdx)
                {
                    startIdx = ns.Item1;
                    endIdx = ns.Item2;
                }
            }

            Vertex start = myVerticies[startIdx];
            Vertex end = myVerticies[endIdx];
            Vertex startPrev = GetPreviousVertex(start);
            Vertex endNext = GetNextVertex(end);
            // On an open entity an endpoint with no neighbour beyond the span cannot be filleted.
            if (startPrev == null || endNext == null) return fail;

            // ---- Tangent direction at each vertex (outward, away from the corner) ----
            // For a non-curve segment at a vertex, the tangent is the
            // straight line to the next/previous vertex.
            // For a curve segment, the tangent at the vertex is the direction
            // from the vertex to the curve control point.
            ControlVertex startCP = start.IngressType?.IsCurve == true ? start.IngressControlPoint : null;
            ControlVertex endCP = end.EgressType?.IsCurve == true ? end.EgressControlPoint : null;

            PointF tA = ComputeOutwardTangentDir(start, startPrev, startCP);
            PointF tB = ComputeOutwardTangentDir(end, endNext, endCP);

            // Incoming directions (negated outward tangents)
            float inXA = -tA.X, inYA = -tA.Y;
            float inXB = -tB.X, inYB = -tB.Y;

            // Straight-line intersection of the two edge tangent lines
            float rdenom = inXA * inYB - inYA * inXB;
            // The cross product of the two directions is zero when the tangent lines are parallel
            // and have no intersection.
            if (Math.Abs(rdenom) <= DegenerateHandleEpsilon) return fail;

            float rx = end.Position.X - start.Position.X;
            float ry = end.Position.Y - start.Position.Y;
            // Solves start + rt*inA = end + s*inB for rt with 2D cross products, so rpx is where
            // the two tangent lines meet. It need not be a vertex of the entity.
            float ra = rx * inYB - ry * inXB;
            float rt = ra / rdenom;
            PointF rpx = new PointF(start.Position.X + rt * inXA, start.Position.Y + rt * inYA);

            float r0 = tA.X * tB.X + tA.Y * tB.Y;
            r0 = Math.Max(-1, Math.Min(1, r0));
            float r1 = (float)Math.Acos(r0);
            // The limits are in radians, roughly 2.9° and 177°.
            if (r1 < 0.05f || r1 > 3.09f) return fail;
            float halfAngle = r1 / 2f;
            float gtR = (float)Math.Tan(halfAngle);
            if (Math.Abs(gtR) < DegenerateHandleEpsilon) return fail;

            // OutLength = radius / tan(halfAngle) (Fillet's formula).
            float outLength = radiusInches / gtR;
            float d0 = Distance(rpx, start.Position);
            float d1 = Distance(rpx, end.Position);
            float d2 = Distance(startPrev.Position, start.Position);
            float d3 = Distance(endNext.Position, end.Position);
            // Each tangent point may sit no farther from the virtual corner than the span endpoint
            // plus 90% of the edge beyond it. When outLength exceeds that, it is clamped and the
            // radius shrinks to match, e.g. a 90° corner with radius 2 needs outLength 2; if gm is
            // 1.5 the preview uses radius 1.5.
            float gm = Math.Min(d0 + d2 * 0.9f, d1 + d3 * 0.9f);
            float lRadius = radiusInches;
            if (outLength > gm)
            {
                outLength = gm;
                lRadius = outLength * gtR;
            }

            // Angle bisector of the two outward tangents.
            float bx = tA.X + tB.X, by = tA.Y + tB.Y;
            float bl = (float)Math.Sqrt(bx * bx + by * by);
            if (bl < DegenerateHandleEpsilon) return fail;
            bx /= bl; by /= bl;

            // Arc center = rpx + radius / sin(halfAngle) * bisector.
            float dsin = lRadius / (float)Math.Sin(halfAngle);
            PointF arcCenter = new PointF(rpx.X + bx * dsin, rpx.Y + by * dsin);

            // Tangent points are measured from the virtual corner rpx, not from the span's end
            // vertices.
            PointF p01 = new PointF(rpx.X + tA.X * outLength, rpx.Y + tA.Y * outLength);
            PointF p02 = new PointF(rpx.X + tB.X * outLength, rpx.Y + tB.Y * outLength);

            float apr1 = (float)(Math.Atan2(p01.Y - arcCenter.Y, p01.X - arcCenter.X) * 180.0 / Math.PI);
            float apr2 = (float)(Math.Atan2(p02.Y - arcCenter.Y, p02.X - arcCenter.X) * 180.0 / Math.PI);

            var bezArcBs = PickShorterArc(arcCenter.X, arcCenter.Y, lRadius, apr1, apr2);

            if (bezArcBs.Count == 0) return fail;

            return (true, arcCenter, lRadius, p01, p02, bezArcBs);
        }

        private static PointF Lerp(PointF a, PointF b, float t)
        {
            return new PointF(a.X + (b.X - a.X) * t, a.Y + (b.Y - a.Y) * t);
        }

        private static PointF Normalize(PointF v)
        {
            float len = (float)Math.Sqrt(v.X * v.X + v.Y * v.Y);
            // A near-zero vector yields (0,0). A coincident neighbour therefore gives a zero
            // tangent, which the rdenom test rejects.
            if (len < 0.0001f) return new PointF(0, 0);
            return new PointF(v.X / len, v.Y / len);
        }

        /// <summary>
        /// Outward tangent direction (away from the corner) at a vertex.
        /// - Curve vertex: the direction from the vertex to its control point,
        ///   unless the handle is degenerate.
        /// - Otherwise: the direction straight to the neighbor.
        /// </summary>
        private static PointF ComputeOutwardTangentDir(Vertex vertex, Vertex neighbor, ControlVertex controlPoint)
        {
            if (controlPoint != null)
            {
                float dx = controlPoint.Position.X - vertex.Position.X;
                float dy = controlPoint.Position.Y - vertex.Position.Y;
                // Comparing squared length with 1e-8 corresponds to a handle length of 1e-4.
                if (dx * dx + dy * dy >= 1e-08f)
                {
                    float len = (float)Math.Sqrt(dx * dx + dy * dy);
                    return new PointF(dx / len, dy / len);
                }
            }
            return Normalize(new PointF(neighbor.Position.X - vertex.Position.X,
                                        neighbor.Position.Y - vertex.Position.Y));
        }

        /// <summary>
        /// Parameter t (0..1) along a cubic bezier where the distance from
        /// t to the END point equals targetDist.
        /// </summary>
        private static float FindParameterAtDistanceFromEnd(PointF p0, PointF p1, PointF p2, PointF p3, float targetDist)
        {
            // Bisection assumes the distance to p3 shrinks as t grows. After 30 halvings the
            // interval is below float resolution; a targetDist beyond every distance converges to
            // t = 0.
            float lo = 0f, hi = 1f;
            for (int i = 0; i < 30; i++)
            {
                float mid = (lo + hi) * 0.5f;
                PointF pt = EvalBezier(p0, p1, p2, p3, mid);
                float d = Distance(pt, p3);
                if (d > targetDist) lo = mid; else hi = mid;
            }
            return (lo + hi) * 0.5f;
        }

        /// <summary>
        /// Parameter t (0..1) along a cubic bezier where the distance from
        /// t to the START point equals targetDist.
        /// </summary>
        private static float FindParameterAtDistanceFromStart(PointF p0, PointF p1, PointF p2, PointF p3, float targetDist)
        {
            // Assumes the distance from p0 grows with t. A targetDist beyond every distance
            // converges to t = 1.
            float lo = 0f, hi = 1f;
            for (int i = 0; i < 30; i++)
            {
                float mid = (lo + hi) * 0.5f;
                PointF pt = EvalBezier(p0, p1, p2, p3, mid);
                float d = Distance(pt, p0);
                if (d < targetDist) lo = mid; else hi = mid;
            }
            return (lo + hi) * 0.5f;
        }

        private static PointF EvalBezier(PointF p0, PointF p1, PointF p2, PointF p3, float t)
        {
            // De Casteljau evaluation by repeated linear interpolation.
            PointF q0 = Lerp(p0, p1, t);
            PointF q1 = Lerp(p1, p2, t);
            PointF q2 = Lerp(p2, p3, t);
            PointF r0 = Lerp(q0, q1, t);
            PointF r1 = Lerp(q1, q2, t);
            return Lerp(r0, r1, t);
        }
        public bool IsFilletableVertex(int vertexIndex, float radiusInches, bool isAuto = false)
        {
            // Builds the whole preview just to get the flag. Curve-split corners above 170° report
            // false here even though the bulk list includes them.
            return ComputeFilletPreview(vertexIndex, radiusInches, isAuto).Item1;
        }

        /// <summary>
        /// Returns all vertices on this entity that are fillet-eligible: the
        /// angle between the incoming and outgoing edges is within (5,170) degrees,
        /// or at least 170 degrees where both adjacent edges are curves.
        /// For bulk "Fillet All" corners applying to every eligible corner.
        /// </summary>
        private List<Vertex> GetVerticiesToFilletBulk()
        {
            var result = new List<Vertex>();
            bool closed = IsClosed();
            foreach (var v1 in myVerticies)
            {
                if (!closed && (v1.IngressType == VertexType.None || v1.EgressType == VertexType.None))
                    continue;
                var v0 = GetPreviousVertex(v1);
                var v2 = GetNextVertex(v1);
                if (v0 == null || v2 == null) continue;

                // Compute incoming direction (same vector Fillet uses for curve tangents)
                double ivx, ivy;
                if (!v1.IngressType.IsCurve)
                {
                    ivx = v1.Position.X - v0.Position.X; ivy = v1.Position.Y - v0.Position.Y;
                    double il = Math.Sqrt(ivx * ivx + ivy * ivy);
                    if (il < 1e-6) continue;
                    ivx /= il; ivy /= il;
                }
                else
                {
                    ivx = v1.Position.X - v1.IngressControlPoint.Position.X;
                    ivy = v1.Position.Y - v1.IngressControlPoint.Position.Y;
                    double il = Math.Sqrt(ivx * ivx + ivy * ivy);
                    if (il < 1e-6) { ivx = v1.Position.X - v0.Position.X; ivy = v1.Position.Y - v0.Position.Y; il = Math.Sqrt(ivx * ivx + ivy * ivy); if (il < 1e-6) continue; }
                    ivx /= il; ivy /= il;
                }

                // Compute outgoing direction (same vector Fillet uses for curve tangents)
                double ovx, ovy;
                if (!v1.EgressType.IsCurve)
                {
                    ovx = v2.Position.X - v1.Position.X; ovy = v2.Position.Y - v1.Position.Y;
                    double ol = Math.Sqrt(ovx * ovx + ovy * ovy);
                    if (ol < 1e-6) continue;
                    ovx /= ol; ovy /= ol;
                }
                else
                {
                    ovx = v1.EgressControlPoint.Position.X - v1.Position.X;
                    ovy = v1.EgressControlPoint.Position.Y - v1.Position.Y;
                    double ol = Math.Sqrt(ovx * ovx + ovy * ovy);
                    if (ol < 1e-6) { ovx = v2.Position.X - v1.Position.X; ovy = v2.Position.Y - v1.Position.Y; ol = Math.Sqrt(ovx * ovx + ovy * ovy); if (ol < 1e-6) continue; }
                    ovx /= ol; ovy /= ol;
                }

                double m1x = -ivx, m1y = -ivy, m2x = ovx, m2y = ovy;
                double dot = m1x * m2x + m1y * m2y;
                dot = Math.Max(-1.0, Math.Min(1.0, dot));
                double angleDeg = Math.Acos(dot) * 180.0 / Math.PI;
                // Open interval (5°, 170°) here, while ComputeFilletPreview accepts exactly 170°.
                // Exactly 170° therefore falls to the curve branch below.
                if (angleDeg > 5.0 && angleDeg < 170.0)
                {
                    result.Add(v1);
                }
                // Near-straight corners between two curves are also eligible.
                else if (angleDeg >= 170.0 && v1.IngressType.IsCurve && v1.EgressType.IsCurve)
                {
                    result.Add(v1);
                }
            }
            return result;
        }

        /// <summary>
        /// Finds the nearest vertex on this entity whose angle is within the
        /// fillet-eligible range [5, 170] degrees (i.e. sharp corners suitable for fillets).
        /// Returns (vertexIndex, distance, found).
        /// </summary>
        public (int, float, bool) FindNearestSharpCorner(PointF point)
        {
            int bestIdx = -1;
            float bestDist = float.MaxValue;
            bool closed = IsClosed();
            for (int i = 0; i < myVerticies.Count; i++)
            {
                var v1 = myVerticies[i];
                if (!closed && (v1.IngressType == VertexType.None || v1.EgressType == VertexType.None))
                    continue;
                var v0 = GetPreviousVertex(v1);
                var v2 = GetNextVertex(v1);
                if (v0 == null || v2 == null) continue;

                double ivx, ivy;
                if (!v1.IngressType.IsCurve)
                {
                    ivx = v1.Position.X - v0.Position.X; ivy = v1.Position.Y - v0.Position.Y;
                    double il = Math.Sqrt(ivx * ivx + ivy * ivy);
                    if (il < 1e-6) continue;
                    ivx /= il; ivy /= il;
                }
                else
                {
                    ivx = v1.Position.X - v1.IngressControlPoint.Position.X;
                    ivy = v1.Position.Y - v1.IngressControlPoint.Position.Y;
                    double il = Math.Sqrt(ivx * ivx + ivy * ivy);
                    if (il < 1e-6) { ivx = v1.Position.X - v0.Position.X; ivy = v1.Position.Y - v0.Position.Y; il = Math.Sqrt(ivx * ivx + ivy * ivy); if (il < 1e-6) continue; }
                    ivx /= il; ivy /= il;
                }

                double ovx, ovy;
                if (!v1.EgressType.IsCurve)
                {
                    ovx = v2.Position.X - v1.Position.X; ovy = v2.Position.Y - v1.Position.Y;
                    double ol = Math.Sqrt(ovx * ovx + ovy * ovy);
                    if (ol < 1e-6) continue;
                    ovx /= ol; ovy /= ol;
                }
                else
                {
                    ovx = v1.EgressControlPoint.Position.X - v1.Position.X;
                    ovy = v1.EgressControlPoint.Position.Y - v1.Position.Y;
                    double ol = Math.Sqrt(ovx * ovx + ovy * ovy);
                    if (ol < 1e-6) { ovx = v2.Position.X - v1.Position.X; ovy = v2.Position.Y - v1.Position.Y; ol = Math.Sqrt(ovx * ovx + ovy * ovy); if (ol < 1e-6) continue; }
                    ovx /= ol; ovy /= ol;
                }

                double m1x = -ivx, m1y = -ivy, m2x = ovx, m2y = ovy;
                double dot = m1x * m2x + m1y * m2y;
                dot = Math.Max(-1.0, Math.Min(1.0, dot));
                double angleRad = Math.Acos(dot);
                // Only arc-eligible corners count; near-straight curve corners are skipped.
                if (angleRad < 5.0 * Math.PI / 180.0 || angleRad > 170.0 * Math.PI / 180.0) continue;

                float dist = Distance(point, v1.Position);
                // A strict comparison keeps the lower index on ties. When nothing qualifies, the
                // result is (-1, float.MaxValue, false).
                if (dist < bestDist)
                {
                    bestDist = dist;
                    bestIdx = i;
                }
            }

            return (bestIdx, bestDist, bestIdx >= 0);
        }

        // ---------------------------------------------------------------------
        // Curve-fitting helpers
        // ---------------------------------------------------------------------

        /// <summary>Given a target point, find parameter t in [0,1] on a cubic bezier curve that maps closest to the target.</summary>
        private static float FilletFindClosestParameter(Tessellation.Curve curve, PointF target)
        {
            float bestT = 0.5f;
            double bestDist = double.MaxValue;

            // Coarse sample
            for (int i = 0; i <= 100; i++)
            {
                float t = i / 100f;
                PointF pt = FilletEvalBezier(curve, t);
                double dx = pt.X - target.X, dy = pt.Y - target.Y;
                double d = dx * dx + dy * dy;
                if (d < bestDist) { bestDist = d; bestT = t; }
            }

            // Hill-climb around best
            float step = 0.01f;
            // Each pass checks 21 samples within ±step of the current best, clamped to [0,1], then
            // halves step. After 15 passes the window is about 0.01/2^14 wide. Ties keep the
            // earlier sample.
            for (int iter = 0; iter < 15; iter++)
            {
                float lo = Math.Max(0, bestT - step);
                float hi = Math.Min(1, bestT + step);
                for (int k = 0; k <= 20; k++)
                {
                    float t = lo + (hi - lo) * k / 20f;
                    PointF pt = FilletEvalBezier(curve, t);
                    double dx = pt.X - target.X, dy = pt.Y - target.Y;
                    double d = dx * dx + dy * dy;
                    if (d < bestDist) { bestDist = d; bestT = t; }
                }
                step *= 0.5f;
            }

            return bestT;
        }

        /// <summary>Evaluates a cubic bezier at parameter t (0..1).</summary>
        private static PointF FilletEvalBezier(Tessellation.Curve c, float t)
        {
            float mt = 1 - t, mt2 = mt * mt, mt3 = mt2 * mt, t2 = t * t, t3 = t2 * t;
            // Bernstein form: X1/Y1 and X4/Y4 are the curve's endpoints and X2..X3 the inner
            // control points, in the constructor's argument order.
            float x = mt3 * c.X1 + 3 * mt2 * t * c.X2 + 3 * mt * t2 * c.X3 + t3 * c.X4;
            float y = mt3 * c.Y1 + 3 * mt2 * t * c.Y2 + 3 * mt * t2 * c.Y3 + t3 * c.Y4;
            return new PointF(x, y);
        }

        /// <summary>Euclidean distance between two points.</summary>
        private static float Distance(PointF a, PointF b)
        {
            float dx = a.X - b.X;
            float dy = a.Y - b.Y;
            return (float)Math.Sqrt(dx * dx + dy * dy);
        }
    }
}
