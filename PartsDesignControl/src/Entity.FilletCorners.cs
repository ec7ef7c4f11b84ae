using System;
using System.Collections.Generic;
using System.Drawing;
using PartsDesignControl.IO;
using PartsDesignControl.Tessellation;

namespace PartsDesignControl
{
    public partial class Entity : DrawingItem, VertexParent, ICloneable
    {
        /// <summary>
        /// Core fillet implementation that processes a list of specific vertices.
        /// If vertexIndices is null or empty, processes all fillet candidate vertices.
        /// Returns list of (vertexIndex, reason) for vertices that were SKIPPED.
        /// Used for troubleshooting why corners weren't filleted.
        /// </summary>
        private List<(int idx, string reason)> FilletCornersCore(float radiusInches, List<int> vertexIndices, bool isAuto = false, Dictionary<Vertex, float>? radiusOverride = null)
        {
            var skipped = new List<(int idx, string reason)>();

            // Get list of vertices to fillet (all or specific indices)
            List<Vertex> vertsToFillet = new List<Vertex>();
            // A non-empty list whose indices are all out of range yields no vertices and returns
            // an empty result; it does not fall back to the bulk candidates.
            if (vertexIndices != null && vertexIndices.Count > 0)
            {
                // Only fillet specific vertices
                foreach (int idx in vertexIndices)
                {
                    // Out-of-range indices are dropped without being reported in skipped.
                    if (idx >= 0 && idx < myVerticies.Count)
                        vertsToFillet.Add(myVerticies[idx]);
                }
            }
            else
            {
                // Fillet all candidate vertices.
                vertsToFillet = GetVerticiesToFilletBulk();
            }

            if (vertsToFillet.Count == 0)
            {
                // Nothing was modified, so the empty skipped list means no corners were
                // considered, not that all succeeded.
                return skipped;
            }

            // Process from the highest index to the lowest so that inserting and
            // deleting vertices at one corner leaves the indices of the corners
            // still to come unchanged. The current index is resolved again at
            // processing time via myVerticies.IndexOf.
            vertsToFillet.Sort((a, b) =>
            {
                int idxA = myVerticies.IndexOf(a);
                int idxB = myVerticies.IndexOf(b);
                return idxB.CompareTo(idxA); // descending: highest index first
            });

            // BATCH COORDINATION: pre-compute each corner's planned tangent distance,
            // keyed by the vertex object, so that two adjacent corners in the batch
            // don't both claim the whole of their shared edge.
            var batchPlan = new Dictionary<Vertex, double>();
            // A corner skipped in this pass gets no entry in batchPlan. Its neighbors are then
            // budgeted by the 90% rule or the junction rule instead of the shared-edge rule.
            foreach (var v in vertsToFillet)
            {
                int vIdx = myVerticies.IndexOf(v);
                double cornerIn_vx, cornerIn_vy, cornerOut_vx, cornerOut_vy;
                if (vIdx < 0 || !GetCornerTangents(vIdx, out cornerIn_vx, out cornerIn_vy,
                                                  out cornerOut_vx, out cornerOut_vy))
                {
                    continue;
                }

                // Direction in = from prev to corner; direction out = corner to next.
                // The angle between (-dirIn) and dirOut is the interior angle.
                double negInX = -cornerIn_vx, negInY = -cornerIn_vy;
                // Rounding can push the dot product of two unit vectors slightly past ±1, and
                // Math.Acos returns NaN outside that range.
                double dotIO = Math.Max(-1, Math.Min(1, negInX * cornerOut_vx + negInY * cornerOut_vy));
                double innerAngle = Math.Acos(dotIO);

                // Sanity bounds — too sharp or nearly straight = skip
                if (innerAngle < 0.08726646259971647 /* 5 deg */ || innerAngle > 2.9670597283903604 /* 170 deg */)
                {
                    continue;
                }

                Vertex prev = GetPreviousVertex(v);
                Vertex next = GetNextVertex(v);
                if (prev == null || next == null)
                    continue;

                float effectiveRadius;
                // Per-junction radius override takes precedence over the global radius.
                if (radiusOverride != null && radiusOverride.TryGetValue(v, out float overrideRadius))
                {
                    effectiveRadius = overrideRadius;
                }
                else
                {
                    effectiveRadius = radiusInches;
                    if (isAuto || radiusInches < 0)
                    {
                        float minEdge = Math.Min(Distance(v.Position, prev.Position), Distance(v.Position, next.Position));
                        // The auto radius is 15% of the shorter adjacent edge, capped at 2.0.
                        // Edges of 4 and 10 give 0.6; the cap applies once the shorter edge
                        // exceeds about 13.33.
                        effectiveRadius = minEdge * 0.15f;
                        effectiveRadius = Math.Min(effectiveRadius, 2.0f);
                    }
                }
                // A NaN radius fails the > 0 test, so only positive finite radii are planned.
                if (effectiveRadius > 0 && !float.IsInfinity(effectiveRadius))
                {
                    // Tangent distance is r / tan(angle/2). With r = 0.5 at a 90 degree corner,
                    // tan(45 deg) = 1 gives 0.5. At 60 degrees, tan(30 deg) is about 0.577, which
                    // gives about 0.866.
                    double plannedTangentDist = effectiveRadius / Math.Tan(innerAngle / 2.0);
                    batchPlan[v] = plannedTangentDist;
                }
            }

            // Batch junction set: the arc end vertices of every fillet already applied
            // in this batch.
            var batchJunctions = new HashSet<Vertex>();

            foreach (var v in vertsToFillet)
            {
                int vIdx = myVerticies.IndexOf(v);
                // A vertex no longer in the list lands here, for example a duplicate entry whose
                // corner was already replaced earlier in this loop. It is not reported in skipped.
                if (vIdx == -1)
                {
                    continue;
                }

                // Only open entities have true endpoints. On a closed entity every vertex has both
                // neighbors.
                if (!IsClosed() && (v.IngressType == VertexType.None || v.EgressType == VertexType.None))
                {
                    skipped.Add((vIdx, "endpoint of open entity"));
                    continue;
                }

                Vertex prev = GetPreviousVertex(v);
                Vertex next = GetNextVertex(v);
                if (prev == null || next == null)
                {
                    skipped.Add((vIdx, "adjacent vertex missing"));
                    continue;
                }

                bool inIsLine = !v.IngressType.IsCurve;
                bool outIsLine = !v.EgressType.IsCurve;

                // Unit direction of travel arriving at the corner
                double inDirX = 0, inDirY = 0;
                bool inDegenerate = false;
                if (inIsLine)
                {
                    double dx = v.Position.X - prev.Position.X;
                    double dy = v.Position.Y - prev.Position.Y;
                    double len = Math.Sqrt(dx * dx + dy * dy);
                    if (len < 1e-6)
                    {
                        inDegenerate = true;
                    }
                    else
                    {
                        inDirX = dx / len;
                        inDirY = dy / len;
                    }
                }
                else
                {
                    // Curve: use the ingress handle, or the chord when the handle is collapsed
                    double dx = v.Position.X - v.IngressControlPoint.Position.X;
                    double dy = v.Position.Y - v.IngressControlPoint.Position.Y;
                    double len = Math.Sqrt(dx * dx + dy * dy);
                    if (len < 1e-6)
                    {
                        dx = v.Position.X - prev.Position.X;
                        dy = v.Position.Y - prev.Position.Y;
                        len = Math.Sqrt(dx * dx + dy * dy);
                        if (len < 1e-6)
                        {
                            inDegenerate = true;
                        }
                    }
                    if (!inDegenerate)
                    {
                        inDirX = dx / len;
                        inDirY = dy / len;
                    }
                }
                if (inDegenerate)
                {
                    skipped.Add((vIdx, "degenerate incoming edge"));
                    continue;
                }

                // Unit direction of travel leaving the corner
                double outDirX = 0, outDirY = 0;
                bool outDegenerate = false;
                if (outIsLine)
                {
                    double dx = next.Position.X - v.Position.X;
                    double dy = next.Position.Y - v.Position.Y;
                    double len = Math.Sqrt(dx * dx + dy * dy);
                    if (len < 1e-6)
                    {
                        outDegenerate = true;
                    }
                    else
                    {
                        outDirX = dx / len;
                        outDirY = dy / len;
                    }
                }
                else
                {
                    double dx = v.EgressControlPoint.Position.X - v.Position.X;
                    double dy = v.EgressControlPoint.Position.Y - v.Position.Y;
                    double len = Math.Sqrt(dx * dx + dy * dy);
                    if (len < 1e-6)
                    {
                        dx = next.Position.X - v.Position.X;
                        dy = next.Position.Y - v.Position.Y;
                        len = Math.Sqrt(dx * dx + dy * dy);
                        if (len < 1e-6)
                        {
                            outDegenerate = true;
                        }
                    }
                    if (!outDegenerate)
                    {
                        outDirX = dx / len;
                        outDirY = dy / len;
                    }
                }
                if (outDegenerate)
                {
                    skipped.Add((vIdx, "degenerate outgoing edge"));
                    continue;
                }

                double negInX = -inDirX, negInY = -inDirY;
                double dot = negInX * outDirX + negInY * outDirY;
                dot = Math.Max(-1, Math.Min(1, dot));
                double innerAngle = Math.Acos(dot);

                if (innerAngle < 0.08726646259971647 /* 5 deg */ || innerAngle > 2.9670597283903604 /* 170 deg */)
                {
                    // Only a near-straight junction between two curves is handled, by splitting
                    // the curves. That path is not added to skipped, its new vertices are not
                    // added to batchJunctions, and the batch budget is not checked for it. Auto
                    // radius is resolved inside the split geometry.
                    if (innerAngle > 2.9670597283903604 && !inIsLine && !outIsLine)
                    {
                        // Nearly straight junction between two curves: split the curves instead
                        float splitRadius = radiusInches;
                        if (radiusOverride != null && radiusOverride.TryGetValue(v, out float splitOverride))
                        {
                            splitRadius = splitOverride;
                        }
                        FilletCornerCurveSplit(v, prev, next, splitRadius, isAuto);
                    }
                    else
                    {
                        skipped.Add((vIdx, innerAngle < 0.08726646259971647 ? "corner too sharp (spike)" : "corner too flat (near straight)"));
                    }
                    continue;
                }

                double halfAngle = innerAngle / 2.0;
                float inLen = Distance(v.Position, prev.Position);
                float outLen = Distance(v.Position, next.Position);

                float effectiveRadius;
                if (radiusOverride != null && radiusOverride.TryGetValue(v, out float overrideRadius))
                {
                    effectiveRadius = overrideRadius;
                }
                else
                {
                    effectiveRadius = radiusInches;
                    if (isAuto || radiusInches < 0)
                    {
                        effectiveRadius = Math.Min(inLen, outLen) * 0.15f;
                        effectiveRadius = Math.Min(effectiveRadius, 2.0f);
                    }
                }
                if (effectiveRadius <= 0)
                {
                    skipped.Add((vIdx, "radius is zero or negative"));
                    continue;
                }
                if (float.IsNaN(effectiveRadius) || float.IsInfinity(effectiveRadius))
                {
                    skipped.Add((vIdx, "radius is not a finite number"));
                    continue;
                }

                // Distance from the corner to each tangent point
                double tangentDist = effectiveRadius / Math.Tan(halfAngle);

                // Both edge checks run before any vertex is created or moved, so a corner reported
                // in skipped leaves the entity unchanged.
                if (!ValidateFilletEdgeBudget(tangentDist, inLen, prev, batchPlan, batchJunctions, "incoming", out string inReason))
                {
                    skipped.Add((vIdx, inReason));
                    continue;
                }
                if (!ValidateFilletEdgeBudget(tangentDist, outLen, next, batchPlan, batchJunctions, "outgoing", out string outReason))
                {
                    skipped.Add((vIdx, outReason));
                    continue;
                }

                // When the arc reaches an earlier fillet's end vertex, that vertex is reused
                bool reuseIn = batchJunctions.Contains(prev) && tangentDist >= inLen - MERGE_TOLERANCE;
                // When the tangent point falls within MERGE_TOLERANCE of a vertex produced by an
                // earlier fillet in this batch, the arc starts or ends on that vertex rather than
                // inserting a near-coincident one.
                bool reuseOut = batchJunctions.Contains(next) && tangentDist >= outLen - MERGE_TOLERANCE;

                // pIn lies back along the incoming edge toward prev, and pOut lies forward along
                // the outgoing edge toward next, both tangentDist from the corner.
                PointF pIn = new PointF((float)(v.Position.X + negInX * tangentDist), (float)(v.Position.Y + negInY * tangentDist));
                PointF pOut = new PointF((float)(v.Position.X + outDirX * tangentDist), (float)(v.Position.Y + outDirY * tangentDist));

                // Arc center lies on the bisector at r / sin(α/2)
                double bisX = negInX + outDirX;
                double bisY = negInY + outDirY;
                double bisLen = Math.Sqrt(bisX * bisX + bisY * bisY);
                // A zero-length bisector means the edges are opposite, so the corner is straight.
                // The 170 degree bound above normally excludes this.
                if (bisLen < 1e-6)
                {
                    skipped.Add((vIdx, "degenerate bisector"));
                    continue;
                }
                bisX /= bisLen;
                bisY /= bisLen;
                // With r = 0.5 at 90 degrees, sin(45 deg) is about 0.707, which puts the center
                // about 0.707 from the corner along the bisector.
                double centerDist = effectiveRadius / Math.Sin(halfAngle);
                PointF center = new PointF((float)(v.Position.X + bisX * centerDist), (float)(v.Position.Y + bisY * centerDist));

                // For two straight edges the analytic tangent points and center are exact.
                // Refinement only adjusts them when a curve is involved and neither end is reused.
                if (!reuseIn && !reuseOut)
                {
                    if (!inIsLine || !outIsLine)
                    {
                        Tessellation.Curve inCurve = inIsLine ? null : new Tessellation.Curve(prev.Position, prev.EgressControlPoint.Position, v.IngressControlPoint.Position, v.Position);
                        Tessellation.Curve outCurve = outIsLine ? null : new Tessellation.Curve(v.Position, v.EgressControlPoint.Position, next.IngressControlPoint.Position, next.Position);
                        RefineCurveFilletTangentPoints(inIsLine, inCurve, outIsLine, outCurve, negInX, negInY, outDirX, outDirY, effectiveRadius, ref pIn, ref pOut, ref center);
                    }
                }

                // Arc start vertex on the incoming edge
                double startDirX = -inDirX, startDirY = -inDirY;
                Vertex arcStart;
                if (reuseIn)
                {
                    arcStart = prev;
                    double hx = 0;
                    double hy = 0;
                    // A reused vertex supplies the arc's start direction from its egress handle.
                    // Without a usable handle the incoming travel direction is used.
                    if (prev.EgressType != null && prev.EgressType.IsCurve && prev.EgressControlPoint != null)
                    {
                        hx = prev.EgressControlPoint.Position.X - prev.Position.X;
                        hy = prev.EgressControlPoint.Position.Y - prev.Position.Y;
                    }
                    double hLen = Math.Sqrt(hx * hx + hy * hy);
                    if (hLen > 1e-6)
                    {
                        startDirX = hx / hLen;
                        startDirY = hy / hLen;
                    }
                    else
                    {
                        startDirX = inDirX;
                        startDirY = inDirY;
                    }
                }
                else if (inIsLine)
                {
                    arcStart = new Vertex(this, pIn.X, pIn.Y);
                    arcStart.IngressType = VertexType.Line;
                    startDirX = inDirX;
                    startDirY = inDirY;
                }
                else
                {
                    Tessellation.Curve inCurve = new Tessellation.Curve(prev.Position, prev.EgressControlPoint.Position, v.IngressControlPoint.Position, v.Position);
                    float t = FilletFindClosestParameter(inCurve, pIn);
                    // halves[0] keeps the part from prev to the tangent point. Shortening prev's
                    // egress handle to halves[0] keeps that remaining part on the original curve.
                    // halves[1] goes away with the corner.
                    Tessellation.Curve[] halves = inCurve.Split(t);
                    arcStart = new Vertex(this, halves[0].X4, halves[0].Y4);
                    arcStart.IngressType = VertexType.Curve;
                    arcStart.IngressControlPoint.Position = new PointF(halves[0].X3, halves[0].Y3);
                    prev.EgressControlPoint.Position = new PointF(halves[0].X2, halves[0].Y2);
                    double hx = halves[0].X4 - halves[0].X3;
                    double hy = halves[0].Y4 - halves[0].Y3;
                    double hLen = Math.Sqrt(hx * hx + hy * hy);
                    if (hLen > 1e-6)
                    {
                        startDirX = hx / hLen;
                        startDirY = hy / hLen;
                    }
                }
                if (!reuseIn)
                {
                    // arcStart goes between prev and v, and arcEnd goes after v. Deleting v
                    // afterwards leaves prev, arcStart, arcEnd, next in order.
                    InsertVertexAndPreserve(prev, arcStart);
                }

                // Arc end vertex on the outgoing edge
                double endDirX = -outDirX, endDirY = -outDirY;
                Vertex arcEnd;
                if (reuseOut)
                {
                    arcEnd = next;
                    double hx = 0;
                    double hy = 0;
                    if (next.IngressType != null && next.IngressType.IsCurve && next.IngressControlPoint != null)
                    {
                        hx = next.IngressControlPoint.Position.X - next.Position.X;
                        hy = next.IngressControlPoint.Position.Y - next.Position.Y;
                    }
                    double hLen = Math.Sqrt(hx * hx + hy * hy);
                    if (hLen > 1e-6)
                    {
                        endDirX = hx / hLen;
                        endDirY = hy / hLen;
                    }
                    else
                    {
                        endDirX = -outDirX;
                        endDirY = -outDirY;
                    }
                }
                else if (outIsLine)
                {
                    arcEnd = new Vertex(this, pOut.X, pOut.Y);
                    arcEnd.EgressType = VertexType.Line;
                    endDirX = -outDirX;
                    endDirY = -outDirY;
                }
                else
                {
                    Tessellation.Curve outCurve = new Tessellation.Curve(v.Position, v.EgressControlPoint.Position, next.IngressControlPoint.Position, next.Position);
                    float t = FilletFindClosestParameter(outCurve, pOut);
                    Tessellation.Curve[] halves = outCurve.Split(t);
                    arcEnd = new Vertex(this, halves[1].X1, halves[1].Y1);
                    arcEnd.EgressType = VertexType.Curve;
                    arcEnd.EgressControlPoint.Position = new PointF(halves[1].X2, halves[1].Y2);
                    // The outgoing curve is split the same way. next's ingress handle takes
                    // halves[1]'s control so the remaining part keeps its shape.
                    next.IngressControlPoint.Position = new PointF(halves[1].X3, halves[1].Y3);
                    double hx = halves[1].X1 - halves[1].X2;
                    double hy = halves[1].Y1 - halves[1].Y2;
                    double hLen = Math.Sqrt(hx * hx + hy * hy);
                    if (hLen > 1e-6)
                    {
                        endDirX = hx / hLen;
                        endDirY = hy / hLen;
                    }
                }
                if (!reuseOut)
                {
                    InsertVertexAndPreserve(v, arcEnd);
                }

                // Build the arc as Bezier segments around the center
                float startAngle = (float)(Math.Atan2(arcStart.Position.Y - center.Y, arcStart.Position.X - center.X) * (180.0 / Math.PI));
                float endAngle = (float)(Math.Atan2(arcEnd.Position.Y - center.Y, arcEnd.Position.X - center.X) * (180.0 / Math.PI));
                double startRad = startAngle * Math.PI / 180.0;
                double ccwTanX = -Math.Sin(startRad);
                double ccwTanY = Math.Cos(startRad);
                // The arc runs counterclockwise when the counterclockwise tangent at its start
                // agrees with the direction of travel arriving at the corner.
                bool counterClockwise = ccwTanX * inDirX + ccwTanY * inDirY > 0;
                var arcSegments = GeometryConversion.ArcToBezier(center.X, center.Y, effectiveRadius, startAngle, endAngle, counterClockwise);

                // With no segments, the fillet degenerates to a straight chord between arcStart
                // and arcEnd.
                if (arcSegments.Count == 0)
                {
                    if (!reuseIn)
                    {
                        arcStart.EgressType = VertexType.Line;
                    }
                    if (!reuseOut)
                    {
                        arcEnd.IngressType = VertexType.Line;
                    }
                }
                else if (arcSegments.Count == 1)
                {
                    arcStart.EgressType = VertexType.Curve;
                    arcStart.EgressControlPoint.Position = arcSegments[0].Item2;
                    arcEnd.IngressType = VertexType.Curve;
                    arcEnd.IngressControlPoint.Position = arcSegments[0].Item3;
                }
                else
                {
                    arcStart.EgressType = VertexType.Curve;
                    arcStart.EgressControlPoint.Position = arcSegments[0].Item2;
                    Vertex lastVertex = arcStart;
                    // Each intermediate vertex is inserted after the one before it, so the segment
                    // ends stay in order between arcStart and arcEnd. Each takes its ingress
                    // handle from its own segment and its egress handle from the following
                    // segment.
                    for (int i = 0; i < arcSegments.Count - 1; i++)
                    {
                        var seg = arcSegments[i];
                        Vertex mid = new Vertex(this, seg.Item4.X, seg.Item4.Y);
                        mid.IngressType = VertexType.Curve;
                        mid.IngressControlPoint.Position = seg.Item3;
                        mid.EgressType = VertexType.Curve;
                        mid.EgressControlPoint.Position = arcSegments[i + 1].Item2;
                        InsertVertexAndPreserve(lastVertex, mid);
                        lastVertex = mid;
                    }
                    arcEnd.IngressType = VertexType.Curve;
                    arcEnd.IngressControlPoint.Position = arcSegments[arcSegments.Count - 1].Item3;
                }

                // Align the arc's end handles with the edge tangents
                if (arcSegments.Count > 0)
                {
                    // The handle length from ArcToBezier is kept, but its direction is turned to
                    // the adjacent curve's tangent. This way the arc leaves a split curve or a
                    // reused vertex smoothly.
                    if (!inIsLine || reuseIn)
                    {
                        var firstSeg = arcSegments[0];
                        float handle = Distance(firstSeg.Item1, firstSeg.Item2);
                        arcStart.EgressControlPoint.Position = new PointF((float)(arcStart.Position.X + startDirX * handle), (float)(arcStart.Position.Y + startDirY * handle));
                    }
                    if (!outIsLine || reuseOut)
                    {
                        var lastSeg = arcSegments[arcSegments.Count - 1];
                        float handle = Distance(lastSeg.Item4, lastSeg.Item3);
                        arcEnd.IngressControlPoint.Position = new PointF((float)(arcEnd.Position.X + endDirX * handle), (float)(arcEnd.Position.Y + endDirY * handle));
                    }
                }

                // Straight edges become straight cubic curves with handles at one third
                if (inIsLine && !reuseIn)
                {
                    // A straight edge becomes a cubic with handles at one third and two thirds
                    // along it, which keeps it straight. A remaining length of 3 puts each handle
                    // 1 from its end. Shorter than 1e-6 leaves the edge as a line.
                    float lineLen = Distance(prev.Position, arcStart.Position);
                    if (lineLen > 1e-6)
                    {
                        float third = lineLen / 3f;
                        prev.EgressType = VertexType.Curve;
                        prev.EgressControlPoint.Position = new PointF((float)(prev.Position.X + inDirX * third), (float)(prev.Position.Y + inDirY * third));
                        arcStart.IngressType = VertexType.Curve;
                        arcStart.IngressControlPoint.Position = new PointF((float)(arcStart.Position.X - inDirX * third), (float)(arcStart.Position.Y - inDirY * third));
                    }
                }
                if (outIsLine && !reuseOut)
                {
                    float lineLen = Distance(arcEnd.Position, next.Position);
                    if (lineLen > 1e-6)
                    {
                        float third = lineLen / 3f;
                        arcEnd.EgressType = VertexType.Curve;
                        arcEnd.EgressControlPoint.Position = new PointF((float)(arcEnd.Position.X + outDirX * third), (float)(arcEnd.Position.Y + outDirY * third));
                        next.IngressType = VertexType.Curve;
                        next.IngressControlPoint.Position = new PointF((float)(next.Position.X - outDirX * third), (float)(next.Position.Y - outDirY * third));
                    }
                }

                // Recording both arc ends matters because the corner processed next sits at a
                // lower index and now sees arcStart as its outgoing neighbor.
                // ValidateFilletEdgeBudget then lets that corner's tangent distance run up to the
                // full remaining edge, and reuseOut can join it onto arcStart instead of inserting
                // a second vertex beside it.
                batchJunctions.Add(arcStart);
                batchJunctions.Add(arcEnd);

                // The original corner is replaced by the arc
                DeleteVertexWithoutRecalculating(v);
            }

            return skipped;
        }

        /// <summary>
        /// Checks whether a planned tangent distance fits on the neighboring edge.
        /// When the neighbor is itself planned in the current batch, both planned
        /// distances together must fit within the edge length (plus tolerance).
        /// When the neighbor is the end vertex of a fillet already applied in this
        /// batch, the tangent distance alone must fit within the edge length.
        /// Otherwise the tangent distance may use at most 90% of the edge.
        /// </summary>
        private static bool ValidateFilletEdgeBudget(double tangentDist, float edgeLen,
            Vertex neighbor, Dictionary<Vertex, double> batchPlan,
            HashSet<Vertex> batchJunctions, string sideName, out string reason)
        {
            // reason stays null whenever the method returns true.
            reason = null;
            // If the two planned distances together exceed the edge, the check does not fail here
            // but falls through to the 90% rule. For example, on an edge of 1.0 with a tangent
            // distance of 0.5, a neighbor plan of 0.4 passes here (0.9 <= 1.0), and a neighbor
            // plan of 0.6 falls through and still passes because 0.5 <= 0.9.
            if (neighbor != null && batchPlan.TryGetValue(neighbor, out double neighborPlan))
            {
                if (tangentDist + neighborPlan <= edgeLen + MERGE_TOLERANCE)
                    return true;
            }
            else if (neighbor != null && batchJunctions.Contains(neighbor))
            {
                if (tangentDist <= edgeLen + MERGE_TOLERANCE)
                    return true;
                reason = "combined radius too large for shared edge with adjacent corner (" + sideName + ")";
                return false;
            }

            // Fall back to the 0.9 budget.
            if (tangentDist > 0.9f * edgeLen)
            {
                // On an edge of 2.0 the tangent distance may be at most 1.8.
                reason = "radius too large for " + sideName + " edge";
                return false;
            }
            return true;
        }

        /// <summary>
        /// Fillets a corner between two curves by splitting the incoming and outgoing
        /// Bezier edges at the tangent points and bridging them with a new curve.
        /// The original junction vertex is removed.
        /// </summary>
        private void FilletCornerCurveSplit(Vertex v, Vertex prev, Vertex next, float radiusInches, bool isAuto)
        {
            Entity.CurveSplitFilletGeometry g;
            // On failure nothing has been changed.
            if (!TryComputeCurveSplitFilletGeometry(v, prev, next, radiusInches, isAuto, out g))
            {
                return;
            }

            // Update prev's egress control point to the split incoming curve.
            prev.EgressControlPoint.Position = g.QIn0;

            // Insert the new incoming junction vertex (between prev and v)
            Vertex inserted = new Vertex(this, g.PIn.X, g.PIn.Y);
            inserted.IngressType = VertexType.Curve;
            inserted.IngressControlPoint.Position = g.DcIn0;
            inserted.EgressType = VertexType.Curve;
            inserted.EgressControlPoint.Position = g.CpIn; // fillet's Cp-in
            InsertVertexAndPreserve(prev, inserted);

            // Insert the new outgoing junction vertex (after v)
            Vertex outserted = new Vertex(this, g.POut.X, g.POut.Y);
            outserted.IngressType = VertexType.Curve;
            outserted.IngressControlPoint.Position = g.CpOut; // fillet's Cp-out
            outserted.EgressType = VertexType.Curve;
            outserted.EgressControlPoint.Position = g.DcOut1;
            InsertVertexAndPreserve(v, outserted);

            // Update next's ingress control point to the split outgoing curve
            next.IngressControlPoint.Position = g.QOut2;

            // Delete the original junction
            DeleteVertexWithoutRecalculating(v);
        }

        /// <summary>
        /// Computes the split points and control points for a curve-split fillet at v
        /// by De Casteljau subdivision of the incoming and outgoing Bezier edges at the
        /// parameters lying the fillet radius away from v.
        /// </summary>
        private bool TryComputeCurveSplitFilletGeometry(Vertex v, Vertex prev, Vertex next,
            float radiusInches, bool isAuto, out Entity.CurveSplitFilletGeometry g)
        {
            g = default(Entity.CurveSplitFilletGeometry);
            // Both curves need all four control points. Any missing handle ends the fillet without
            // changes.
            if (prev.EgressControlPoint == null || v.IngressControlPoint == null ||
                v.EgressControlPoint == null || next.IngressControlPoint == null)
            {
                return false;
            }

            PointF pA = prev.Position;
            PointF cA = prev.EgressControlPoint.Position;
            PointF cV_in = v.IngressControlPoint.Position;
            PointF pC = v.Position;

            PointF pC2 = v.Position;
            PointF cV_out = v.EgressControlPoint.Position;
            PointF cB = next.IngressControlPoint.Position;
            PointF pB = next.Position;

            float lenAC = Distance(pA, pC);
            float lenC2B = Distance(pC2, pB);

            float r = radiusInches;
            if (isAuto || r < 0)
            {
                r = Math.Min(lenAC, lenC2B) * 0.15f;
                r = Math.Min(r, 2.0f);
            }
            // r may not exceed 45% of either chord. A chord of 1.0 limits r to 0.45.
            r = Math.Min(r, Math.Min(lenAC * 0.45f, lenC2B * 0.45f));
            if (r < 0.001f) return false;

            float tIn = FindParameterAtDistanceFromEnd(pA, cA, cV_in, pC, r);
            // Clamping keeps the split strictly inside the curve, so neither half has zero length.
            tIn = Math.Max(0.001f, Math.Min(0.999f, tIn));
            float tOut = FindParameterAtDistanceFromStart(pC2, cV_out, cB, pB, r);
            tOut = Math.Max(0.001f, Math.Min(0.999f, tOut));

            // De Casteljau split of the incoming curve at tIn
            PointF Q0 = Lerp(pA, cA, tIn);
            PointF Q1 = Lerp(cA, cV_in, tIn);
            PointF Q2 = Lerp(cV_in, pC, tIn);
            PointF Q3 = Lerp(Q0, Q1, tIn);
            PointF Q4 = Lerp(Q1, Q2, tIn);
            PointF Qsplit = Lerp(Q3, Q4, tIn);

            // De Casteljau split of the outgoing curve at tOut
            PointF R0 = Lerp(pC2, cV_out, tOut);
            PointF R1 = Lerp(cV_out, cB, tOut);
            PointF R2 = Lerp(cB, pB, tOut);
            PointF R3 = Lerp(R0, R1, tOut);
            PointF R4 = Lerp(R1, R2, tOut);
            PointF Rsplit = Lerp(R3, R4, tOut);

            // Tangent directions at the split points, pointing toward the corner
            PointF dirIn = Normalize(new PointF(Q4.X - Qsplit.X, Q4.Y - Qsplit.Y));
            PointF dirOut = Normalize(new PointF(R3.X - Rsplit.X, R3.Y - Rsplit.Y));

            // Fillet handles are one third of the chord between the split points
            float handle = Distance(Qsplit, Rsplit) / 3f;
            if (handle < 0.0001f) return false;

            // QIn0 and QOut2 become the new handles of prev and next. DcIn0 and DcOut1 are the
            // handles kept on the outer halves of the split curves.
            g.QIn0 = Q0;
            g.DcIn0 = Q3;
            g.PIn = Qsplit;
            g.CpIn = new PointF(Qsplit.X + dirIn.X * handle, Qsplit.Y + dirIn.Y * handle);
            g.CpOut = new PointF(Rsplit.X + dirOut.X * handle, Rsplit.Y + dirOut.Y * handle);
            g.POut = Rsplit;
            g.DcOut1 = R4;
            g.QOut2 = R2;
            g.EffectiveRadius = r;
            return true;
        }

        /// <summary>
        /// Fillets a segment from startIdx to endIdx by:
        /// 1. Computing radius-based tangent points on both edges
        /// 2. Deleting all vertices from startIdx to endIdx
        /// 3. Inserting new vertices at the computed tangent points with proper bezier controls
        /// </summary>
        public void FilletSegment(int startIdx, int endIdx, float radiusInches)
        {
            // An index out of range or a radius of zero or less returns without changes.
            if (startIdx < 0 || startIdx >= myVerticies.Count ||
                endIdx < 0 || endIdx >= myVerticies.Count ||
                radiusInches <= 0)
            {
                return;
            }

            // Handle closed entity wrap: if span crosses index 0 on a closed path,
            // shift vertices so startIdx=0 — avoids negative indices.
            if (IsClosed())
            {
                (startIdx, endIdx) = NormalizeFilletSpan(startIdx, endIdx, myVerticies.Count, true);
            }

            Vertex vStrt = myVerticies[startIdx];
            Vertex vEnd = myVerticies[endIdx];

            // Get the vertices before and after the segment
            Vertex prevVert = GetPreviousVertex(vStrt);
            Vertex nextVert = GetNextVertex(vEnd);

            if (prevVert == null || nextVert == null)
            {
                return;
            }

            // Check if strt and end vertices have curve segments for bezier control points
            if (!vStrt.IngressType.IsCurve || !vEnd.EgressType.IsCurve)
            {
                return;
            }

            // Get the bezier curve control points for the segments
            PointF prevPoint = prevVert.Position;
            PointF prevControlToCurrent = prevVert.EgressControlPoint.Position;
            PointF currentControlFromPrev = vStrt.IngressControlPoint.Position;
            PointF currentPoint = vStrt.Position;

            PointF currentPointEnd = vEnd.Position;
            PointF currentControlToNext = vEnd.EgressControlPoint.Position;
            PointF nextControlFromCurrent = nextVert.IngressControlPoint.Position;
            PointF nextPoint = nextVert.Position;

            // Calculate total distances on each edge
            float distOnPrevEdge = Distance(prevPoint, currentPoint);
            float distOnNextEdge = Distance(currentPointEnd, nextPoint);

            // Limit radius to 45% of each edge length for safe tangent calculation
            float maxRadiusPrev = distOnPrevEdge * 0.45f;
            float maxRadiusNext = distOnNextEdge * 0.45f;
            // With edges of 2 and 10 and a requested radius of 1.5, the radius becomes min(1.5,
            // 0.9, 4.5) = 0.9.
            float effectiveRadius = Math.Min(radiusInches, Math.Min(maxRadiusPrev, maxRadiusNext));

            if (effectiveRadius < 0.001f)
            {
                return;
            }

            // Find the parameter (0-1) along the prev bezier edge at the given distance from its end
            float paramPrev = FindParameterAtDistanceFromEnd(prevPoint, prevControlToCurrent, currentControlFromPrev, currentPoint, effectiveRadius);
            // The clamp keeps each split strictly inside its curve.
            paramPrev = Math.Max(0.001f, Math.Min(0.999f, paramPrev));

            // Find the parameter (0-1) along the next bezier edge at the given distance from its start
            float paramNext = FindParameterAtDistanceFromStart(currentPointEnd, currentControlToNext, nextControlFromCurrent, nextPoint, effectiveRadius);
            paramNext = Math.Max(0.001f, Math.Min(0.999f, paramNext));

            // Use De Casteljau subdivision at the found parameters to get exact tangent points.

            // Split the prev edge bezier at paramPrev
            PointF q0 = Lerp(prevPoint, prevControlToCurrent, paramPrev);
            PointF q1 = Lerp(prevControlToCurrent, currentControlFromPrev, paramPrev);
            PointF q2 = Lerp(currentControlFromPrev, currentPoint, paramPrev);
            PointF r0 = Lerp(q0, q1, paramPrev);
            PointF r1 = Lerp(q1, q2, paramPrev);
            PointF tangentPointPrev = Lerp(r0, r1, paramPrev);

            // Split the next edge bezier at paramNext
            PointF s0 = Lerp(currentPointEnd, currentControlToNext, paramNext);
            PointF s1 = Lerp(currentControlToNext, nextControlFromCurrent, paramNext);
            PointF s2 = Lerp(nextControlFromCurrent, nextPoint, paramNext);
            PointF t0 = Lerp(s0, s1, paramNext);
            PointF t1 = Lerp(s1, s2, paramNext);
            PointF tangentPointNext = Lerp(t0, t1, paramNext);

            // Tangent directions at the tangent points, pointing toward the removed span
            PointF dirFromTangentPrev = Normalize(new PointF(r1.X - tangentPointPrev.X, r1.Y - tangentPointPrev.Y));
            PointF dirFromTangentNext = Normalize(new PointF(t0.X - tangentPointNext.X, t0.Y - tangentPointNext.Y));

            // Control point distance is one third of the chord between the tangent points
            float controlPointDistance = Distance(tangentPointPrev, tangentPointNext) / 3f;
            // Every early return happens before this point, so a rejected span leaves the entity
            // unchanged.
            if (controlPointDistance < 0.0001f)
            {
                return;
            }

            PointF tangentControlPrev = new PointF(
                tangentPointPrev.X + dirFromTangentPrev.X * controlPointDistance,
                tangentPointPrev.Y + dirFromTangentPrev.Y * controlPointDistance);
            PointF tangentControlNext = new PointF(
                tangentPointNext.X + dirFromTangentNext.X * controlPointDistance,
                tangentPointNext.Y + dirFromTangentNext.Y * controlPointDistance);

            // Shorten the previous vertex's egress control to the split curve
            prevVert.EgressControlPoint.Position = q0;

            // Create the new vertex for the first tangent point
            Vertex tangentVert1 = new Vertex(this, tangentPointPrev.X, tangentPointPrev.Y);
            tangentVert1.IngressType = VertexType.Curve;
            // r0 is the handle of the kept first half of the previous edge, so the edge into
            // tangentVert1 stays on the original curve.
            tangentVert1.IngressControlPoint.Position = r0;
            tangentVert1.EgressType = VertexType.Curve;
            tangentVert1.EgressControlPoint.Position = tangentControlPrev;

            // Create the new vertex for the second tangent point
            Vertex tangentVert2 = new Vertex(this, tangentPointNext.X, tangentPointNext.Y);
            tangentVert2.IngressType = VertexType.Curve;
            tangentVert2.IngressControlPoint.Position = tangentControlNext;
            tangentVert2.EgressType = VertexType.Curve;
            // t1 is the handle of the kept second half of the next edge, so the edge out of
            // tangentVert2 stays on the original curve.
            tangentVert2.EgressControlPoint.Position = t1;

            // Shorten the next vertex's ingress control to the split curve
            nextVert.IngressControlPoint.Position = s2;

            // Delete all vertices in the range from startIdx to endIdx
            for (int i = endIdx; i >= startIdx; i--)
            {
                // Deleting from endIdx down keeps the lower indices valid while the loop runs.
                myVerticies.RemoveWithoutRecalculating(myVerticies[i]);
            }

            // After deletion, startIdx is the slot just after prevVert, so the two tangent
            // vertices land in order between prevVert and nextVert.
            myVerticies.InsertAndPreserve(startIdx, tangentVert1);
            myVerticies.InsertAndPreserve(startIdx + 1, tangentVert2);
        }
    }
}
