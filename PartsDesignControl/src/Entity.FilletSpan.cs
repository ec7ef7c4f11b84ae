using PartsDesignControl.IO;
using System;
using System.Collections.Generic;
using System.Drawing;

namespace PartsDesignControl
{
    public partial class Entity : DrawingItem, VertexParent, System.ICloneable
    {
        /// <summary>
        /// Build core for FilletSpanAtCenter. Replaces the span between the entry
        /// point (on edge entrySeg) and the exit point (on edge exitSeg) with the
        /// given arc bezier segments. Vertices between the two edges are removed.
        /// An entry or exit point that coincides with its edge vertex within
        /// MERGE_TOLERANCE reuses that vertex instead of inserting a new one.
        /// </summary>
        private void FilletSpanAtCenterCore(
            int entrySeg,
            float entryT,
            PointF entryPt,
            int exitSeg,
            float exitT,
            PointF exitPt,
            PointF center,
            float radius,
            List<(PointF a, PointF h1, PointF h2, PointF b)> arcSegments,
            bool keepArcOnCircle = false)
        {
            // arcSegments must hold at least one segment, because its first and last entries are
            // read below without a check. Out-of-range edge indices or fewer than two vertices
            // leave the shape untouched.
            int V = myVerticies.Count;
            if (V < 2 || entrySeg < 0 || entrySeg >= V || exitSeg < 0 || exitSeg >= V) return;

            var firstArc = arcSegments[0];
            var lastArc = arcSegments[arcSegments.Count - 1];

            // This counts the slots after entrySeg up to and including exitSeg, modulo V. Example:
            // V = 8, entrySeg = 6, exitSeg = 1 gives (1 - 6 + 8) % 8 = 3, which is slots 7, 0 and
            // 1. It is zero when both points lie on the same edge.
            int exitPosAdjSteps0 = (exitSeg - entrySeg + V) % V;
            bool closedEntry0 = IsClosed();
            bool wrapPath0 = closedEntry0 && exitSeg < entrySeg;

            // Grab existing topological verts before any modifications so we can
            // still test "entryPt coincides with source edge endpoint" after
            // the bridging run may have deleted the original pivot.
            Vertex entryVert0 = myVerticies[entrySeg];
            // Edge exitSeg ends at the next vertex, so the exit point is compared with vertex
            // exitSeg + 1. On the last edge this wraps to 0.
            int exitPosWrap0 = (exitSeg + 1) % V;
            Vertex exitVert0 = myVerticies[exitPosWrap0];

            // Both merge tests use the positions from before the bridge, since the exit-side
            // vertex moves to another index afterwards.
            bool collapsedEntryFlag0 = PointDistance(entryPt, entryVert0.Position) < MERGE_TOLERANCE;
            bool collapsedExitFlag0 = PointDistance(exitPt, exitVert0.Position) < MERGE_TOLERANCE;

            // Snapshot the entry edge before bridging so the split below reads
            // the ORIGINAL source-edge shape.
            int flankRightIdx0 = (entrySeg + 1) % V;
            Vertex flankRightVert0 = myVerticies[flankRightIdx0];
            // An edge counts as curved only when its type says so and both handles exist. Any
            // other edge takes the straight-chord path below.
            bool entryEdgeIsCurveFlag0 = entryVert0.EgressType != null
                && entryVert0.EgressType.IsCurve
                && entryVert0.EgressControlPoint != null
                && flankRightVert0.IngressControlPoint != null;
            // The fallback value is never read when the edge is straight.
            PointF entryEdgeC2Initial0 = entryEdgeIsCurveFlag0
                ? entryVert0.EgressControlPoint.Position : PointF.Empty;
            PointF entryEdgeC1Initial0 = entryEdgeIsCurveFlag0
                ? flankRightVert0.IngressControlPoint.Position : PointF.Empty;
            // Vertex entrySeg + 1 is the first slot the bridge removes whenever exitSeg differs
            // from entrySeg, so its position has to be captured here.
            PointF entryEdgeChordEndInitial0 = flankRightVert0.Position;

            // Similarly pre-compute the exit-edge snapshot before the bridge.
            Vertex exitOriginalVert0 = myVerticies[exitSeg];
            bool exitEdgeIsCurveFlag0 = exitOriginalVert0.EgressType != null
                && exitOriginalVert0.EgressType.IsCurve
                && exitOriginalVert0.EgressControlPoint != null
                && exitVert0.IngressControlPoint != null;
            PointF exitEdgeC1Initial0 = exitEdgeIsCurveFlag0
                ? exitOriginalVert0.EgressControlPoint.Position : PointF.Empty;
            PointF exitEdgeC2Initial0 = exitEdgeIsCurveFlag0
                ? exitVert0.IngressControlPoint.Position : PointF.Empty;
            // This start vertex is the last slot the bridge removes, so the exit split reads this
            // copy instead of the list.
            PointF exitEdgeChordStartInitial0 = exitOriginalVert0.Position;

            // When exitSeg == entrySeg both points lie on one edge. No vertex is removed, and the
            // pivot's successor stays the edge end.
            if (exitPosAdjSteps0 > 0)
            {
                if (!wrapPath0)
                {
                    // Non-wrap forward bridge: remove slots entrySeg+1..exitSeg from
                    // the flat list.
                    int bridgeStart = entrySeg + 1;
                    for (int k = 0; k < exitPosAdjSteps0; k++)
                    {
                        // This stops early if the list is shorter than the count implies, so
                        // RemoveAt never runs past the end.
                        if (bridgeStart >= myVerticies.Count) break;
                        myVerticies.RemoveAt(bridgeStart);
                    }
                }
                else
                {
                    // Wrap path (end -> start): the bridged slots run from
                    // entrySeg+1 past the end of the list round to exitSeg.
                    // Remove them in descending order so the indices stay valid,
                    // then shift entrySeg by the slots removed in front of it.
                    int bridgeStart = (entrySeg + 1) % V;
                    var bridgedSlots = new System.Collections.Generic.List<int>(exitPosAdjSteps0);
                    for (int k = 0; k < exitPosAdjSteps0; k++) bridgedSlots.Add((bridgeStart + k) % V);
                    bridgedSlots.Sort((a, b) => b.CompareTo(a)); // descending
                    foreach (int s in bridgedSlots)
                    {
                        myVerticies.RemoveAt(s);
                    }
                    // Slots 0..exitSeg all lay before the entry pivot, so its index drops by
                    // exitSeg + 1. Example: V = 8, entrySeg = 6, exitSeg = 1 removes 7, 1 and 0,
                    // and the pivot ends at index 4 of 5.
                    entrySeg -= exitSeg + 1;
                }
            }

            // Re-resolve the entry pivot and its successor, which after the
            // bridge pass is the exit-side vertex.
            int posEntry = entrySeg;
            // After either bridge, the old vertex exitSeg + 1 directly follows the pivot. In the
            // example above it was index 2 and is now (4 + 1) % 5 = 0.
            int nextAfter = (posEntry + 1) % myVerticies.Count;
            Vertex entryVert = myVerticies[posEntry];
            Vertex exitVert = myVerticies[nextAfter];

            bool collapsedEntry = collapsedEntryFlag0;
            bool collapsedExit = collapsedExitFlag0;

            // `entryEdgeIsCurve`, `entryEdgeC1/2`, `entryEdgeChordEnd` were
            // pre-snapshotted BEFORE the bridge pass mutated the list.
            bool entryEdgeIsCurve = entryEdgeIsCurveFlag0;
            PointF entryEdgeC2Initial = entryEdgeC2Initial0;
            PointF entryEdgeC1Initial = entryEdgeC1Initial0;
            PointF entryEdgeChordEndInitial = entryEdgeChordEndInitial0;

            // Exit-edge initial snapshot: chord V_exit -> exit-side vertex.
            bool exitEdgeIsCurve = exitEdgeIsCurveFlag0;
            PointF exitEdgeC1Initial = exitEdgeC1Initial0;
            PointF exitEdgeC2Initial = exitEdgeC2Initial0;
            PointF exitEdgeChordStartInitial = exitEdgeChordStartInitial0;

            // Build flat insertion list [vSpan1, ..., vSpanN] replacing the arc.
            var newSpans = new List<Vertex>();

            // This is the length of the first arc handle. Handles realigned on the entry side keep
            // this length.
            float firstSpanLen = PointDistance(arcSegments[0].a, arcSegments[0].h1);

            if (collapsedEntry)
            {
                // The pivot is moved onto entryPt only when the two differ by more than 1e-4.
                // Smaller offsets that are still inside MERGE_TOLERANCE are left as they are.
                if (PointDistance(entryPt, entryVert.Position) > 1e-4f)
                    entryVert.Position = entryPt;

                // Keep entry pivot on its existing ingress state. Force Curve
                // egress onto the first arc handle.
                entryVert.EgressType = VertexType.Curve;
                // The pivot must own an egress control point here, even if its egress was a Line.
                entryVert.EgressControlPoint.Position = firstArc.h1;

                // Tangent direction, taken from the incoming control handle if
                // curved, else the chord from the predecessor.
                double tx0 = 0, ty0 = 0;
                // If the ingress is neither a curve with a handle nor a Line, both components stay
                // zero. The realign call then returns early and the handle stays on firstArc.h1.
                if (entryVert.IngressType != null && entryVert.IngressType.IsCurve
                    && entryVert.IngressControlPoint != null)
                {
                    tx0 = entryVert.Position.X - entryVert.IngressControlPoint.Position.X;
                    ty0 = entryVert.Position.Y - entryVert.IngressControlPoint.Position.Y;
                }
                else if (entryVert.IngressType == VertexType.Line)
                {
                    // The incoming Line is modelled as a chord from entryVert to
                    // its predecessor.
                    Vertex predV0 = myVerticies[(entrySeg - 1 + myVerticies.Count) % myVerticies.Count];
                    // entrySeg has already been shifted for the wrap case, so predV0 is the
                    // pivot's predecessor in the current list.
                    tx0 = (entryVert.Position.X - predV0.Position.X);
                    ty0 = (entryVert.Position.Y - predV0.Position.Y);
                }
                // With keepArcOnCircle the handle stays exactly on the arc's own h1, so the arc
                // stays on the circle. Otherwise the handle is turned onto the incoming tangent
                // for a smooth join, and the arc is no longer exactly circular.
                if (!keepArcOnCircle)
                    RealignHandleAlongTangent(entryVert.EgressControlPoint, entryVert.Position, tx0, ty0, firstSpanLen);
            }
            else
            {
                // Entry leaves the source edge at an arbitrary T. A new vertex is
                // inserted at entryPt.
                //
                // Case (a) entryEdgeIsCurve — split the source Bezier at
                //   parameter entryT via De Casteljau (preserves C¹ at the cut).
                //
                // Case (b) otherwise — Line-split branch. Both the pivot's egress
                //   and the new vertex's ingress become Curve handles at a third
                //   of the chord, so the edge stays straight.
                Vertex entryNew = new Vertex(this, entryPt.X, entryPt.Y);
                double lineDxTemp, lineDyTemp;

                // A T within 0.001 of either end is not split. Even a curved edge then takes the
                // straight-thirds branch.
                if (entryEdgeIsCurve && entryT > 0.001f && entryT < 0.999f)
                {
                    // The pivot has not moved in this branch, so the split runs on the source
                    // curve as it was: pivot, its old egress handle, the successor's old ingress
                    // handle, the successor's old position.
                    SplitBezierAt(
                        entryVert.Position,
                        entryEdgeC2Initial,
                        entryEdgeC1Initial,
                        entryEdgeChordEndInitial,
                        entryT,
                        out PointF c2NewAtEntry,
                        out PointF c1AtNewPoint,
                        out _,
                        out _,
                        out _);

                    // Update the pivot's outgoing handle to the entry half.
                    // The pivot's anchor stays at V_entry.
                    entryVert.EgressControlPoint.Position = c2NewAtEntry;

                    // entryNew incoming = curve handle c1AtNewPoint (entry side).
                    entryNew.IngressType = VertexType.Curve;
                    entryNew.IngressControlPoint.Position = c1AtNewPoint;

                    // This is the direction of travel into entryPt, from its new ingress handle
                    // toward the point. It orients the egress handle below.
                    lineDxTemp = entryPt.X - c1AtNewPoint.X;
                    lineDyTemp = entryPt.Y - c1AtNewPoint.Y;
                }
                else
                {
                    float lineDx = entryPt.X - entryVert.Position.X;
                    float lineDy = entryPt.Y - entryVert.Position.Y;
                    lineDxTemp = lineDx;
                    lineDyTemp = lineDy;
                    // Below DegenerateHandleEpsilon both sides stay Line, and the pivot's egress
                    // type is left as it was.
                    if (PointDistance(entryPt, entryVert.Position) > DegenerateHandleEpsilon)
                    {
                        entryVert.EgressType = VertexType.Curve;
                        // Handles at one and two thirds of the chord keep the cubic a straight
                        // line. Example: pivot (0,0) and entryPt (9,0) give handles (3,0) and
                        // (6,0).
                        entryVert.EgressControlPoint.Position = new PointF(
                            (float)(entryVert.Position.X + lineDx / 3.0),
                            (float)(entryVert.Position.Y + lineDy / 3.0));

                        entryNew.IngressType = VertexType.Curve;
                        entryNew.IngressControlPoint.Position = new PointF(
                            (float)(entryPt.X - lineDx / 3.0),
                            (float)(entryPt.Y - lineDy / 3.0));
                    }
                    else
                    {
                        // Coincident — leave Line flags on entryNew.
                        entryNew.IngressType = VertexType.Line;
                    }
                }

                // entryNew egress handle: first arc handle, realigned along the
                // incoming tangent with firstSpanLen magnitude.
                entryNew.EgressType = VertexType.Curve;
                entryNew.EgressControlPoint.Position = firstArc.h1;
                if (!keepArcOnCircle)
                    RealignHandleAlongTangent(entryNew.EgressControlPoint, entryNew.Position, lineDxTemp, lineDyTemp, firstSpanLen);

                newSpans.Add(entryNew);
            }

            // Inner arc joints — incoming handle from the previous arc segment,
            // outgoing handle from the next one.
            for (int k = 0; k < arcSegments.Count - 1; k++)
            {
                // N arc segments yield N - 1 interior joints, so a single segment adds none. Their
                // handles are copied from the arc segments unchanged.
                var prevArc = arcSegments[k];
                var nextArc = arcSegments[k + 1];
                Vertex interiorVert = new Vertex(this, prevArc.b.X, prevArc.b.Y);
                interiorVert.IngressType = VertexType.Curve;
                interiorVert.IngressControlPoint.Position = prevArc.h2;

                interiorVert.EgressType = VertexType.Curve;
                interiorVert.EgressControlPoint.Position = nextArc.h1;
                newSpans.Add(interiorVert);
            }

            // --- Post-pivot vertex.
            float lastSpanLen = PointDistance(lastArc.b, lastArc.h2);

            // exitVert is the old vertex exitSeg + 1, now directly after the pivot. lastSpanLen
            // above is the length that its realigned ingress handle keeps.
            if (collapsedExit)
            {
                // Push the exit pivot onto the last arc tangent point.
                if (PointDistance(exitPt, exitVert.Position) > 1e-4f)
                    exitVert.Position = exitPt;

                exitVert.IngressType = VertexType.Curve;
                exitVert.IngressControlPoint.Position = lastArc.h2;

                {
                    double tx1 = 0, ty1 = 0;
                    if (exitVert.EgressType != null && exitVert.EgressType.IsCurve
                        && exitVert.EgressControlPoint != null)
                    {
                        tx1 = exitVert.EgressControlPoint.Position.X - exitVert.Position.X;
                        ty1 = exitVert.EgressControlPoint.Position.Y - exitVert.Position.Y;
                    }
                    else if (exitVert.EgressType == VertexType.Line)
                    {
                        // The new spans have not been inserted yet, so nextAfter + 1 is still the
                        // exit vertex's original successor.
                        Vertex rightV = myVerticies[(nextAfter + 1) % myVerticies.Count];
                        tx1 = rightV.Position.X - exitVert.Position.X;
                        ty1 = rightV.Position.Y - exitVert.Position.Y;
                    }
                        // The tangent points forward along the exit edge. It is negated because an
                        // ingress handle lies behind its vertex.
                        if (!keepArcOnCircle)
                            RealignHandleAlongTangent(exitVert.IngressControlPoint, exitVert.Position, -tx1, -ty1, lastSpanLen);
                }
            }
            else
            {
                // The exit post-vertex lands EXACTLY on `exitPt` with its ingress
                // handle on the last arc segment. Its egress either comes from a
                // De Casteljau split of the curved exit edge or, for a Line edge,
                // a third of the chord towards the exit-side vertex.
                Vertex exitPost = new Vertex(this, exitPt.X, exitPt.Y);
                exitPost.IngressType = VertexType.Curve;
                exitPost.IngressControlPoint.Position = lastArc.h2;

                double exitTx, exitTy;
                // The same 0.001..0.999 band applies as on the entry side, and outside it the exit
                // edge is treated as straight. exitVert has not moved in this branch, so its
                // position is still the end of the snapshotted curve.
                if (exitEdgeIsCurve && exitT > 0.001f && exitT < 0.999f)
                {
                    // Physical split using pre-snapshotted exit-edge original
                    // C1 (exit-pivot egress) and C2 (next-vertex ingress).
                    SplitBezierAt(
                        exitEdgeChordStartInitial,
                        exitEdgeC1Initial,
                        exitEdgeC2Initial,
                        exitVert.Position,
                        exitT,
                        out _,
                        out _,
                        out _,
                        out PointF newExitEgress,
                        out PointF exitNewIngress);

                    exitPost.EgressType = VertexType.Curve;
                    exitPost.EgressControlPoint.Position = newExitEgress;

                    // Update exit-side vertex ingress handle to the post-cut
                    // half's C2', preserving C¹ at its position.
                    exitVert.IngressControlPoint.Position = exitNewIngress;

                    // This is the tangent leaving exitPost along the second half of the split.
                    exitTx = newExitEgress.X - exitPt.X;
                    exitTy = newExitEgress.Y - exitPt.Y;
                }
                else
                {
                    // This is the chord from exitPt forward to the exit-side vertex. Handles at
                    // its thirds keep it straight, as on the entry side.
                    float lineDx = exitVert.Position.X - exitPt.X;
                    float lineDy = exitVert.Position.Y - exitPt.Y;
                    exitTx = lineDx;
                    exitTy = lineDy;
                    if (PointDistance(exitPt, exitVert.Position) > DegenerateHandleEpsilon)
                    {
                        exitPost.EgressType = VertexType.Curve;
                        exitPost.EgressControlPoint.Position = new PointF(
                            (float)(exitPt.X + lineDx / 3.0),
                            (float)(exitPt.Y + lineDy / 3.0));

                        exitVert.IngressType = VertexType.Curve;
                        exitVert.IngressControlPoint.Position = new PointF(
                            (float)(exitVert.Position.X - lineDx / 3.0),
                            (float)(exitVert.Position.Y - lineDy / 3.0));
                    }
                    else
                    {
                        // The exit-side vertex keeps its current ingress in this case.
                        exitPost.EgressType = VertexType.Line;
                    }
                }

                // The ingress handle is placed behind exitPost, opposite the outgoing direction.
                if (!keepArcOnCircle)
                    RealignHandleAlongTangent(exitPost.IngressControlPoint, exitPost.Position, -exitTx, -exitTy, lastSpanLen);

                newSpans.Add(exitPost);
            }

            // Insert the new spans right after entrySeg.
            int insertAt = entrySeg + 1;
            // The inserted order is: the new entry vertex if the entry did not merge, then the
            // interior joints, then the new exit vertex if the exit did not merge. If both ends
            // merged and the arc has one segment, nothing is inserted and the two pivots are
            // joined by their handles alone.
            foreach (var nv in newSpans)
            {
                myVerticies.InsertAndPreserve(insertAt, nv);
                insertAt++;
            }

            // Trace the curve handles around the inserted span.
            if (FILLET_TRACE)
            {
                int globalStart = Math.Max(0, entrySeg - 1);
                int globalEnd = Math.Min(myVerticies.Count - 1, entrySeg + newSpans.Count + 1);
                for (int wi = globalStart; wi <= globalEnd; wi++)
                {
                    Vertex wv = myVerticies[wi];
                    if (wv.IngressType != null && wv.IngressType.IsCurve && wv.IngressControlPoint != null) { _ = $"({wv.IngressControlPoint.Position.X:F3},{wv.IngressControlPoint.Position.Y:F3})"; }
                    if (wv.EgressType != null && wv.EgressType.IsCurve && wv.EgressControlPoint != null) { _ = $"({wv.EgressControlPoint.Position.X:F3},{wv.EgressControlPoint.Position.Y:F3})"; }
                }
            }
        }

        /// <summary>
        /// Realign a tangent handle to be collinear with a given tangent
        /// direction at the given length. Used to ensure the fillet region
        /// pivots' handles follow the adjoining edge direction so the
        /// bridging curve is genuinely G1.
        /// </summary>
        private static void RealignHandleAlongTangent(ControlVertex handle, PointF vertexPos,
            double tangentX, double tangentY, float handleLen)
        {
            // A handle length below DegenerateHandleEpsilon or a near-zero tangent leaves the
            // handle where it is. Example: vertex (10,10), tangent (3,4) and length 5 give
            // (13,14).
            if (handle == null || handleLen < DegenerateHandleEpsilon) return;
            double tlen = Math.Sqrt(tangentX * tangentX + tangentY * tangentY);
            if (tlen < 1e-9) return;
            handle.Position = new PointF(
                (float)(vertexPos.X + tangentX / tlen * handleLen),
                (float)(vertexPos.Y + tangentY / tlen * handleLen));
        }

        /// <summary>
        /// Computes the two points where the tangents from the given point
        /// touch the circle. Fails when the point lies on or inside the circle.
        /// </summary>
        private static (bool success, PointF tangent1, PointF tangent2) ComputeTangentPoints(
            PointF point, PointF center, float radius)
        {
            float dx = point.X - center.X;
            float dy = point.Y - center.Y;
            float distSq = dx * dx + dy * dy;
            float r2 = radius * radius;
            // The 1.001 factor applies to squared lengths, so points closer than about 1.0005
            // times the radius are rejected. This also keeps the square root below away from zero
            // and negative arguments.
            if (distSq <= r2 * 1.001f) return (false, PointF.Empty, PointF.Empty);
            // The tangent points lie r²/d² of the way along the centre line, offset by
            // r·√(d²−r²)/d² along its perpendicular. Example: centre (0,0), radius 3, point (5,0)
            // give along = 0.36 and across = 0.48, so the points are (1.8, 2.4) and (1.8, −2.4).
            float along = r2 / distSq;
            float across = radius * (float)Math.Sqrt(distSq - r2) / distSq;
            PointF tangent1 = new PointF(center.X + along * dx - across * dy, center.Y + along * dy + across * dx);
            PointF tangent2 = new PointF(center.X + along * dx + across * dy, center.Y + along * dy - across * dx);
            return (true, tangent1, tangent2);
        }

        /// <summary>
        /// Picks the tangent pair for two vertices whose arc midpoint lies
        /// closest to the centroid of the vertices between them, and returns
        /// the arc bezier segments joining the two tangent points.
        /// </summary>
        private (bool success, PointF tangentP1, PointF tangentP2,
                 List<(PointF a, PointF h1, PointF h2, PointF b)> segments)
            FindBestTangentPair(int vertIdx1, int vertIdx2,
                PointF center, float radius)
        {
            // Both indices must already be valid, because they are used unchecked.
            PointF pos1 = myVerticies[vertIdx1].Position;
            PointF pos2 = myVerticies[vertIdx2].Position;

            var tp1 = ComputeTangentPoints(pos1, center, radius);
            var tp2 = ComputeTangentPoints(pos2, center, radius);
            if (!tp1.success || !tp2.success) return (false, PointF.Empty, PointF.Empty, null);

            // Count arc segments in both directions to find the short way
            int n = myVerticies.Count;
            // Only the vertices strictly between the two are counted. Example: n = 6, vertIdx1 =
            // 0, vertIdx2 = 2 gives 1 forward (vertex 1) and 3 backward (5, 4, 3).
            int arcSegsForward = 0;
            // Forward: from vertIdx1 going forward (index increasing) to vertIdx2
            int fwdIdx = (vertIdx1 + 1) % n;
            while (fwdIdx != vertIdx2)
            {
                arcSegsForward++;
                // The cap limits each walk to n steps.
                if (arcSegsForward >= n) break;
                fwdIdx = (fwdIdx + 1) % n;
            }

            int arcSegsBackward = 0;
            // Backward: from vertIdx1 going backward (index decreasing) to vertIdx2
            int backIdx = (vertIdx1 - 1 + n) % n;
            while (backIdx != vertIdx2)
            {
                arcSegsBackward++;
                if (arcSegsBackward >= n) break;
                backIdx = (backIdx - 1 + n) % n;
            }

            // Use the shorter direction for wrap path centroid
            bool useForward = arcSegsForward <= arcSegsBackward;
            // On a tie the forward side is used.
            int arcSegsToUse = useForward ? arcSegsForward : arcSegsBackward;

            // Compute centroid from the vertices between the two vertices
            float cx = 0, cy = 0;
            int count = 0;
            int ci = useForward ? (vertIdx1 + 1) % n : (vertIdx1 - 1 + n) % n;
            for (int i = 0; i < arcSegsToUse; i++)
            {
                cx += myVerticies[ci].Position.X;
                cy += myVerticies[ci].Position.Y;
                count++;
                ci = useForward ? (ci + 1) % n : (ci - 1 + n) % n;
            }
            PointF midRef;
            // Adjacent vertices have nothing between them, so the reference point falls back to
            // the midpoint of the two.
            if (count > 0)
                midRef = new PointF(cx / count, cy / count);
            else
                midRef = new PointF((pos1.X + pos2.X) / 2f, (pos1.Y + pos2.Y) / 2f);

            // Compute arc wrap path for all four combos
            var combos = new[]
            {
                (tp1.tangent1, tp2.tangent1),
                (tp1.tangent1, tp2.tangent2),
                (tp1.tangent2, tp2.tangent1),
                (tp1.tangent2, tp2.tangent2)
            };

            // Each pairing is scored, and the one whose arc midpoint lies closest to midRef wins.
            PointF bestT1 = PointF.Empty, bestT2 = PointF.Empty;
            List<(PointF a, PointF h1, PointF h2, PointF b)> bestSegs = null;
            float bestDist = float.MaxValue;

            foreach (var (t1, t2) in combos)
            {
                // Angles are measured from the centre and passed to ArcToBezier in degrees.
                float a1 = (float)(Math.Atan2(t1.Y - center.Y, t1.X - center.X) * 180.0 / Math.PI);
                float a2 = (float)(Math.Atan2(t2.Y - center.Y, t2.X - center.X) * 180.0 / Math.PI);

                // Build both the shorter and the longer arc.
                List<(PointF a, PointF h1, PointF h2, PointF b)> shortSegs = IO.GeometryConversion.ArcToBezier(center.X, center.Y, radius, a1, a2, true);
                List<(PointF a, PointF h1, PointF h2, PointF b)> longSegs = IO.GeometryConversion.ArcToBezier(center.X, center.Y, radius, a1, a2, false);

                // Skip when neither arc could be built.
                if (shortSegs.Count == 0 && longSegs.Count == 0) continue;

                List<(PointF a, PointF h1, PointF h2, PointF b)> arcWrapSegs;

                if (shortSegs.Count == 0)
                {
                    arcWrapSegs = longSegs;
                }
                else if (longSegs.Count == 0)
                {
                    arcWrapSegs = shortSegs;
                }
                else if (shortSegs.Count < longSegs.Count)
                {
                    arcWrapSegs = shortSegs;
                }
                else if (longSegs.Count < shortSegs.Count)
                {
                    arcWrapSegs = longSegs;
                }
                else
                {
                    // Tie-break: the smaller sum of segment chords wins.
                    float shortPathError = 0;
                    foreach (var seg in shortSegs)
                        shortPathError += PointDistance(seg.a, seg.b);
                    float longPathError = 0;
                    foreach (var seg in longSegs)
                        longPathError += PointDistance(seg.a, seg.b);

                    if (shortPathError <= longPathError)
                        arcWrapSegs = shortSegs;
                    else
                        arcWrapSegs = longSegs;
                }
                // Candidates needing more than two Bezier segments are dropped. This also limits
                // the midpoint logic below to one or two segments.
                if (arcWrapSegs.Count > 2) continue;

                // Verify tangent alignment — arc direction must have non-negative
                // dot product with the relevant edge chord.
                var firstArc = arcWrapSegs[0];
                // The chord pos1→t1 lies on the tangent line, so it is either parallel or opposite
                // to the arc's start direction. A negative dot product means the arc would set off
                // backwards into a cusp.
                PointF arcPos1 = new PointF(t1.X - pos1.X, t1.Y - pos1.Y);
                PointF arcHandle1 = new PointF(firstArc.h1.X - t1.X, firstArc.h1.Y - t1.Y);
                float dotT1 = arcPos1.X * arcHandle1.X + arcPos1.Y * arcHandle1.Y;
                if (dotT1 < 0) continue;

                var lastArc = arcWrapSegs[arcWrapSegs.Count - 1];
                // The same test applies at the far end, where the arc's end direction must
                // continue toward pos2.
                PointF lastArcBackR1 = new PointF(t2.X - lastArc.h2.X, t2.Y - lastArc.h2.Y);
                PointF sourceChord = new PointF(pos2.X - t2.X, pos2.Y - t2.Y);
                float dotT2 = lastArcBackR1.X * sourceChord.X + lastArcBackR1.Y * sourceChord.Y;
                if (dotT2 < 0) continue;

                // Score the candidate by the distance of its arc midpoint to
                // the reference point.
                var midSeg = arcWrapSegs[0];
                if (arcWrapSegs.Count > 1) midSeg = arcWrapSegs[arcWrapSegs.Count / 2];
                PointF midPt;
                // For one segment the midpoint is the cubic at t = 0.5, with weights 1/8, 3/8, 3/8
                // and 1/8. With two segments it is the joint between them.
                if (arcWrapSegs.Count == 1)
                    midPt = new PointF(
                        0.125f * midSeg.a.X + 0.375f * midSeg.h1.X + 0.375f * midSeg.h2.X + 0.125f * midSeg.b.X,
                        0.125f * midSeg.a.Y + 0.375f * midSeg.h1.Y + 0.375f * midSeg.h2.Y + 0.125f * midSeg.b.Y);
                else
                    midPt = arcWrapSegs[arcWrapSegs.Count / 2].a;
                float arcMidDist = PointDistance(midPt, midRef);

                // The strict comparison keeps the earliest pairing when distances are equal.
                if (arcMidDist < bestDist)
                {
                    bestDist = arcMidDist;
                    bestT1 = t1;
                    bestT2 = t2;
                    bestSegs = arcWrapSegs;
                }
            }

            // This is reached when no pairing passed the segment-count and direction tests.
            if (bestSegs == null) return (false, PointF.Empty, PointF.Empty, null);

            return (true, bestT1, bestT2, bestSegs);
        }

        /// <summary>
        /// Computes the fillet wrap preview for two vertices and a
        /// center/radius: a segment from the first vertex to its tangent
        /// point, the arc segments, and a segment from the second tangent
        /// point to the second vertex.
        /// </summary>
        public (bool success, string errorMessage,
                List<(PointF a, PointF h1, PointF h2, PointF b)> segments)
            ComputeMagnetWrapPreview(
                int vertIdx1, int vertIdx2,
                PointF center, float radius)
        {
            // On success errorMessage is null. The segments run from vertex 1 to vertex 2: a
            // straight lead-in, the arc segments, then a straight lead-out.
            if (vertIdx1 < 0 || vertIdx2 < 0 || vertIdx1 >= myVerticies.Count || vertIdx2 >= myVerticies.Count)
                return (false, "Invalid vertex indices.", null);
            if (vertIdx1 == vertIdx2) return (false, "Select two different vertices.", null);
            if (radius <= 0.001f) return (false, "Radius too small.", null);

            // The 1.001 times radius margin used below is wider than the squared-length margin in
            // ComputeTangentPoints. Any vertex that test would reject gets one of these specific
            // messages first.
            PointF pos1 = myVerticies[vertIdx1].Position;
            PointF pos2 = myVerticies[vertIdx2].Position;

            // Early-exit: reject vertices that lie inside the circle.
            if (PointDistance(pos1, center) <= radius * 1.001f)
                return (false, "First vertex is inside the circle. Move the circle.", null);
            if (PointDistance(pos2, center) <= radius * 1.001f)
                return (false, "Second vertex is inside the circle. Move the circle.", null);

            var tangentResult = FindBestTangentPair(vertIdx1, vertIdx2, center, radius);
            if (!tangentResult.success)
                return (false, "Cannot compute wrap path. Try repositioning the circle.", null);

            PointF tangentP1 = tangentResult.tangentP1;
            PointF tangentP2 = tangentResult.tangentP2;
            var arcMagSegs = tangentResult.segments;

            var segments = new List<(PointF a, PointF h1, PointF h2, PointF b)>();

            // First segment: from vertex 1 to first tangent point
            var firstArc = arcMagSegs[0];
            // After the direction test, the arc's start direction matches pos1→t1, so handles at
            // one and two thirds along it keep the lead-in straight. Example: pos1 (0,0) and t1
            // (6,0) give handles (2,0) and (4,0).
            PointF t1ToArc1 = Normalize(new PointF(tangentP1.X - pos1.X, tangentP1.Y - pos1.Y));
            PointF arc1FromT1 = Normalize(new PointF(firstArc.h1.X - tangentP1.X, firstArc.h1.Y - tangentP1.Y));
            float seg1Len = PointDistance(pos1, tangentP1) / 3f;
            PointF tangent1Handle = new PointF(pos1.X + t1ToArc1.X * seg1Len, pos1.Y + t1ToArc1.Y * seg1Len);
            PointF arc1StartHandle = new PointF(tangentP1.X - arc1FromT1.X * seg1Len, tangentP1.Y - arc1FromT1.Y * seg1Len);
            segments.Add((pos1, tangent1Handle, arc1StartHandle, tangentP1));

            // Arc segments as computed.
            segments.AddRange(arcMagSegs);

            // Last segment: from last tangent point to vertex 2
            var lastArc = arcMagSegs[arcMagSegs.Count - 1];
            // The lead-out is built the same way. Its first handle continues the arc's end
            // direction, and its second sits a third of the length short of pos2.
            PointF lastArcBack = Normalize(new PointF(tangentP2.X - lastArc.h2.X, tangentP2.Y - lastArc.h2.Y));
            PointF arcEndFromT2 = Normalize(new PointF(pos2.X - tangentP2.X, pos2.Y - tangentP2.Y));
            float seg3Len = PointDistance(tangentP2, pos2) / 3f;
            PointF lastArcBackHandle = new PointF(tangentP2.X + lastArcBack.X * seg3Len, tangentP2.Y + lastArcBack.Y * seg3Len);
            PointF tangent2Handle = new PointF(pos2.X - arcEndFromT2.X * seg3Len, pos2.Y - arcEndFromT2.Y * seg3Len);
            segments.Add((tangentP2, lastArcBackHandle, tangent2Handle, pos2));

            // The result holds the arc segments plus two.
            return (true, null, segments);
        }
    }
}
