using System;
using System.Collections.Generic;
using System.Drawing;
using PartsDesignControl.IO;

namespace PartsDesignControl {
public partial class Entity : DrawingItem, VertexParent, ICloneable {

    /// <summary>
    /// Find all spans (entry-to-exit intervals) of the shape that lie inside a circle.
    /// Returns one tuple per contiguous run of inside vertices, so shapes that
    /// re-enter after passing outside (L-shaped, notched, collapsing to a line)
    /// produce one fillet per crossing.
    ///
    /// When mergeAdjacentSpans is true, two spans separated only by outside
    /// vertices that never reach the circle (within 15% of its radius) are
    /// treated as one run spanning between the entry and exit crossings, so
    /// rapid back-and-forth oscillation doesn't sprout many small fillets.
    /// </summary>
    /// <param name="center">Center of the circle in inches</param>
    /// <param name="radius">Radius of the circle in inches</param>
    /// <param name="mergeAdjacentSpans">If true, merge spans separated by outside vertices that don't reach the circle</param>
    /// <returns>
    /// List of (entrySegIdx, entryT, entryPt, exitSegIdx, exitT, exitPt) tuples
    /// </returns>
    public List<(int entrySegIdx, float entryT, PointF entryPt, int exitSegIdx, float exitT, PointF exitPt)> FindCircleSpans(PointF center, float radius, bool mergeAdjacentSpans = true) {
        var spans = new List<(int, float, PointF, int, float, PointF)>();
        // Fewer than two vertices or a non-positive radius gives an empty list, not an error.
        if (myVerticies.Count < 2 || radius <= 0) return spans;

        // Segment tuple: (segIdx, arcLengthParamT, intersectionPoint)
        var allCrossings = new List<(int segIdx, float t, PointF pt)>();

        // An open outline has Count-1 segments. A closed one adds the segment from the last vertex
        // back to vertex 0, which the modulo on the next index supplies.
        int segmentCount = IsClosed() ? myVerticies.Count : myVerticies.Count - 1;
        for (int i = 0; i < segmentCount; i++) {
            int nextIndex = (i + 1) % myVerticies.Count;
            var intersections = FindCircleSegmentIntersections(i, nextIndex, center, radius);
            foreach (var (t, pt) in intersections) {
                allCrossings.Add((i, t, pt));
            }
        }

        // At least two crossings are needed to bracket any span, so one tangent touch or a single
        // crossing yields nothing.
        if (allCrossings.Count < 2) return spans;

        // Sort: by segment index, then by t.
        allCrossings.Sort((a, b) => {
            // Ordering by segment, then by parameter, puts crossings in walk order along the
            // outline. The pairing below relies on that order.
            int c = a.segIdx.CompareTo(b.segIdx);
            return c != 0 ? c : a.t.CompareTo(b.t);
        });

        // Inside test uses a slightly reduced radius, so midpoints sitting
        // on the drawn circle don't count as inside.
        float insideRadius = radius * 0.995f;

        // For closed shapes, iterate through all crossings including wrap-around
        int crossingCount = IsClosed() ? allCrossings.Count : allCrossings.Count - 1;
        
        // Each span candidate is a pair of consecutive crossings. On a closed outline the last
        // crossing pairs with the first through the modulo, so the stretch across the seam is also
        // tested.
        for (int i = 0; i < crossingCount; i++) {
            var entry = allCrossings[i];
            var exit = allCrossings[(i + 1) % allCrossings.Count];

            PointF midPoint;
            // When both crossings lie on one segment, the point halfway between their parameters
            // is tested. Otherwise the vertex ending the entry segment is the first point reached
            // after entering, and that vertex is tested instead.
            if (entry.segIdx == exit.segIdx && exit.t > entry.t) {
                float midT = (entry.t + exit.t) * 0.5f;
                int nextVert = (entry.segIdx + 1) % myVerticies.Count;
                var v0 = myVerticies[entry.segIdx];
                var v1 = myVerticies[nextVert];

                // The Bezier is evaluated only when the segment is a curve and both control points
                // exist. Anything else is interpolated as a straight line.
                if (v0.EgressType != null && v0.EgressType.IsCurve &&
                    v0.EgressControlPoint != null && v1.IngressControlPoint != null) {
                    midPoint = EvalBezier(v0.Position, v0.EgressControlPoint.Position, v1.IngressControlPoint.Position, v1.Position, midT);
                } else {
                    midPoint = new PointF(
                        v0.Position.X + midT * (v1.Position.X - v0.Position.X),
                        v0.Position.Y + midT * (v1.Position.Y - v0.Position.Y)
                    );
                }
            } else {
                midPoint = myVerticies[(entry.segIdx + 1) % myVerticies.Count].Position;
            }

            // With radius 2 the test radius is 1.99, so a midpoint lying on the circle within
            // rounding counts as outside.
            if (PointDistance(midPoint, center) < insideRadius) {
                spans.Add((entry.segIdx, entry.t, entry.pt, exit.segIdx, exit.t, exit.pt));
            }
        }

        // Merge spans separated by runs of outside vertices that stay within
        // 115% of the radius. Escapes past 115% keep the spans separate.
        if (mergeAdjacentSpans) {
            // Comparing squared distances avoids a square root. With radius 2 the limit is 2.3, or
            // 5.29 squared.
            float radiusSq115 = (radius * 1.15f) * (radius * 1.15f);
            bool merged = true;
            // After each merge the indices shift, so the scan restarts from the first span. It
            // stops when a full pass merges nothing or only one span is left.
            while (merged && spans.Count > 1) {
                merged = false;
                for (int j = 0; j < spans.Count - 1; j++) {
                    var s0 = spans[j];
                    var s1 = spans[j + 1];
                    // The gap runs from the vertex ending s0's exit segment through the vertex
                    // starting s1's entry segment, inclusive, wrapping past the last vertex.
                    int gapStart = (s0.Item4 + 1) % myVerticies.Count;
                    int gapEnd = s1.Item1;
                    bool withinCircleRadius = true;
                    float maxDistSq = 0f;
                    int gapVerts = 0;
                    int idx = gapStart;
                    // The guard caps the walk at one lap. A walk that uses up every step, even one
                    // that visits each vertex exactly once, is never merged.
                    int guard = myVerticies.Count;
                    while (idx != (gapEnd + 1) % myVerticies.Count && guard-- > 0) {
                        var p = myVerticies[idx].Position;
                        float dx = p.X - center.X;
                        float dy = p.Y - center.Y;
                        float distSq = dx * dx + dy * dy;
                        if (distSq > maxDistSq) maxDistSq = distSq;
                        if (distSq > radiusSq115) {
                            withinCircleRadius = false;
                            break;
                        }
                        gapVerts++;
                        idx = (idx + 1) % myVerticies.Count;
                    }
                    if (guard <= 0) withinCircleRadius = false;
                    // A gap with no vertices, where s1 enters on the segment right after s0 exits,
                    // is left unmerged.
                    if (withinCircleRadius && gapVerts > 0) {
                        // The merged span keeps s0's entry and takes s1's exit.
                        spans[j] = (s0.Item1, s0.Item2, s0.Item3, s1.Item4, s1.Item5, s1.Item6);
                        spans.RemoveAt(j + 1);
                        merged = true;
                        break;
                    }
                }
            }
        }

        return spans;
    }

    /// <summary>
    /// Find each contiguous run of inside-circle vertices and return one span
    /// per such run with that run's own entry/exit crossings.
    ///
    /// Differs from FindCircleSpans(mergeAdjacentSpans:false) in one crucial way:
    /// a span never spans vertices that lie outside the circle. So a U-shaped
    /// indent whose notch is mostly outside the circle produces two corner spans
    /// (one per arm), not one giant span from arm tip to arm tip that would sweep
    /// across the inside vertices in between.
    ///
    /// When no vertex is inside, each segment that crosses the circle twice
    /// yields its own span. Runs of length 1 are valid as well.
    /// </summary>
    public List<(int entrySegIdx, float entryT, PointF entryPt, int exitSegIdx, float exitT, PointF exitPt)> FindCornerSpans(PointF center, float radius) {
        var spans = new List<(int, float, PointF, int, float, PointF)>();
        if (myVerticies.Count < 2 || radius <= 0) return spans;

        int n = myVerticies.Count;
        bool closed = IsClosed();
        int segmentCount = closed ? n : n - 1;

        var inside = new bool[n];
        int insideCount = 0;
        for (int i = 0; i < n; i++) {
            inside[i] = IsPointInsideCircle(myVerticies[i].Position, center, radius);
            if (inside[i]) insideCount++;
        }

        // With every vertex inside there is no run boundary to bracket, so the result is empty.
        if (insideCount == n) return spans;

        if (insideCount == 0) {
            // No vertex is inside: a segment can still pass through the circle,
            // so each segment crossing it twice gives its own span.
            for (int i = 0; i < segmentCount; i++) {
                int nextIndex = (i + 1) % n;
                List<(float t, PointF pt)> crossings = FindCircleSegmentIntersections(i, nextIndex, center, radius);
                if (crossings.Count >= 2) {
                    // Only the first two crossings returned for the segment form the span. Any
                    // further crossings on the same segment are ignored.
                    spans.Add((i, crossings[0].t, crossings[0].pt, i, crossings[1].t, crossings[1].pt));
                }
            }
            return spans;
        }

        // Bracket each contiguous inside run with the first / last circle
        // crossing on its boundary segments. Scanning runs only over vertices
        // keeps a span from bridging an inside group on either side of an
        // outside vertex.
        var runs = new List<(int startVert, int endVert)>();
        int runStart = -1;
        for (int i = 0; i < n; i++) {
            if (inside[i]) {
                if (runStart == -1) runStart = i;
            } else if (runStart != -1) {
                // A run ends at the vertex before the first outside vertex that follows it.
                runs.Add((runStart, i - 1));
                runStart = -1;
            }
        }
        if (runStart != -1) {
            // Wraparound: on a closed shape the last run and a first run that
            // starts at index 0 are one run across the seam.
            if (closed && runs.Count > 0 && runs[0].startVert == 0) {
                runs[0] = (runStart, runs[0].endVert);
            } else {
                runs.Add((runStart, n - 1));
            }
        }

        foreach (var run in runs) {
            int startV = run.startVert;
            int endV = run.endVert;

            int entrySeg;
            bool entryOnCircle;
            if (closed) {
                // On a closed shape the entry segment is the one ending at startV, wrapping
                // around. For example, with n = 6 and startV = 0 it is segment 5.
                entrySeg = (startV - 1 + n) % n;
                entryOnCircle = true;
            } else {
                // On an open shape a run starting at vertex 0 has no incoming segment. It is
                // entered at vertex 0 itself, with t = 0 on segment 0.
                entrySeg = startV - 1;
                entryOnCircle = entrySeg >= 0;
            }

            int exitSeg;
            bool exitOnCircle;
            if (closed) {
                // This is the index of the vertex after endV. The exit is searched on segment
                // endV, from endV to that vertex.
                exitSeg = (endV + 1) % n;
                exitOnCircle = true;
            } else {
                // A run ending at the last vertex of an open shape exits at that vertex, with t =
                // 1 on segment n-2.
                exitSeg = endV + 1;
                exitOnCircle = exitSeg < n;
            }

            int eIn = -1;
            float eT = 0f;
            PointF eP = PointF.Empty;
            if (entryOnCircle) {
                // The last crossing returned on the incoming segment is the entry. On the outgoing
                // segment, the first crossing returned is the exit.
                List<(float t, PointF pt)> crossings = FindCircleSegmentIntersections(entrySeg, startV, center, radius);
                if (crossings.Count > 0) {
                    var last = crossings[crossings.Count - 1];
                    eIn = entrySeg; eT = last.t; eP = last.pt;
                } else {
                    // No crossing found: use the inside vertex itself as a degenerate entry.
                    eIn = entrySeg; eT = 1f; eP = myVerticies[startV].Position;
                }
            } else {
                eIn = 0; eT = 0f; eP = myVerticies[0].Position;
            }

            int xOut = -1;
            float xT = 0f;
            PointF xP = PointF.Empty;
            if (exitOnCircle) {
                List<(float t, PointF pt)> crossings = FindCircleSegmentIntersections(endV, exitSeg, center, radius);
                if (crossings.Count > 0) {
                    var first = crossings[0];
                    xOut = endV; xT = first.t; xP = first.pt;
                } else {
                    xOut = endV; xT = 0f; xP = myVerticies[endV].Position;
                }
            } else {
                xOut = n - 2; xT = 1f; xP = myVerticies[n - 1].Position;
            }

            spans.Add((eIn, eT, eP, xOut, xT, xP));
        }

        return spans;
    }

    /// <summary>
    /// Compute the fillet preview for the given corner vertices without modifying the shape.
    /// </summary>
    public (bool valid, PointF entryPt, PointF exitPt, List<(PointF cp1, PointF cp2, PointF end1, PointF end2)> bezier) ComputeFilletPreview(List<int> vertexIndices, float radiusInches) {
        var bezier = new List<(PointF cp1, PointF cp2, PointF end1, PointF end2)>();
        PointF entryPt = PointF.Empty;
        PointF exitPt = PointF.Empty;
        bool havePts = false;

        foreach (var vertexIndex in vertexIndices) {
            // Out-of-range indices are skipped silently rather than failing the whole preview.
            if (vertexIndex < 0 || vertexIndex >= myVerticies.Count) continue;

            var V = myVerticies[vertexIndex];
            // Open shapes need both an incoming and an outgoing segment;
            // GetPreviousVertex/GetNextVertex handle the closed-shape wraparound.
            if (!IsClosed()) {
                if (V.IngressType == VertexType.None || V.EgressType == VertexType.None) continue;
            }

            var prevV = GetPreviousVertex(V);
            var nextV = GetNextVertex(V);
            if (prevV == null || nextV == null) continue;

            double uX, uY, vX, vY;
            // u is the unit direction arriving at V: from the ingress control point for a curve,
            // else from prevV. If the control point sits on V, the chord from prevV is used
            // instead. If that chord also has zero length, the vertex is skipped.
            if (V.IngressType.IsCurve) {
                double ux = V.Position.X - V.IngressControlPoint.Position.X;
                double uy = V.Position.Y - V.IngressControlPoint.Position.Y;
                double uLen = Math.Sqrt(ux * ux + uy * uy);
                if (uLen < 1e-6) {
                    ux = V.Position.X - prevV.Position.X;
                    uy = V.Position.Y - prevV.Position.Y;
                    uLen = Math.Sqrt(ux * ux + uy * uy);
                    if (uLen < 1e-6) continue;
                }
                uX = ux / uLen; uY = uy / uLen;
            } else {
                double ux = V.Position.X - prevV.Position.X;
                double uy = V.Position.Y - prevV.Position.Y;
                double uLen = Math.Sqrt(ux * ux + uy * uy);
                if (uLen < 1e-6) continue;
                uX = ux / uLen; uY = uy / uLen;
            }

            // v is the unit direction leaving V, built the same way from the egress control point
            // or from nextV.
            if (V.EgressType.IsCurve) {
                double vx = V.EgressControlPoint.Position.X - V.Position.X;
                double vy = V.EgressControlPoint.Position.Y - V.Position.Y;
                double vLen = Math.Sqrt(vx * vx + vy * vy);
                if (vLen < 1e-6) {
                    vx = nextV.Position.X - V.Position.X;
                    vy = nextV.Position.Y - V.Position.Y;
                    vLen = Math.Sqrt(vx * vx + vy * vy);
                    if (vLen < 1e-6) continue;
                }
                vX = vx / vLen; vY = vy / vLen;
            } else {
                double vx = nextV.Position.X - V.Position.X;
                double vy = nextV.Position.Y - V.Position.Y;
                double vLen = Math.Sqrt(vx * vx + vy * vy);
                if (vLen < 1e-6) continue;
                vX = vx / vLen; vY = vy / vLen;
            }

            // (c1, c2) points from V back along the incoming arm and (c3, c4) along the outgoing
            // arm. Clamping keeps Acos from returning NaN when rounding pushes the dot product
            // past ±1.
            double c1 = -uX, c2 = -uY, c3 = vX, c4 = vY;
            double alpha = Math.Acos(Math.Max(-1.0, Math.Min(1.0, c1 * c3 + c2 * c4)));
            // The bounds are 5° and 170° in radians. Corners that are nearly reversed or nearly
            // straight are skipped.
            if (alpha < 0.08726646259971647 || alpha > 2.9670597283903604) continue;

            double halfAlpha = alpha / 2.0;
            float distToPrev = Distance(V.Position, prevV.Position);
            float distToNext = Distance(V.Position, nextV.Position);
            // This is the tangent distance from V to each touch point, r / tan(alpha/2). With r =
            // 0.25 and a 90° corner it is 0.25.
            double tExit = radiusInches / Math.Tan(halfAlpha);
            // The touch points must fall within 90% of the straight distance to each neighbouring
            // vertex, or the vertex is skipped.
            if (tExit > 0.9f * distToPrev || tExit > 0.9f * distToNext) continue;

            // Both touch points lie on the arm direction lines through V, at tExit from V.
            var portEnd = new PointF((float)(V.Position.X + c1 * tExit), (float)(V.Position.Y + c2 * tExit));
            var starEnd = new PointF((float)(V.Position.X + c3 * tExit), (float)(V.Position.Y + c4 * tExit));

            double bisX = (c1 + c3), bisY = (c2 + c4);
            double bisLen = Math.Sqrt(bisX * bisX + bisY * bisY);
            if (bisLen < 1e-6) continue;
            bisX /= bisLen; bisY /= bisLen;

            // The centre lies on the bisector at r / sin(alpha/2) from V. With r = 0.25 and a 90°
            // corner that is about 0.354.
            double dCenter = radiusInches / Math.Sin(halfAlpha);
            var center = new PointF((float)(V.Position.X + bisX * dCenter), (float)(V.Position.Y + bisY * dCenter));

            float portStart = (float)(Math.Atan2(portEnd.Y - center.Y, portEnd.X - center.X) * 180 / Math.PI);
            float starStart = (float)(Math.Atan2(starEnd.Y - center.Y, starEnd.X - center.X) * 180 / Math.PI);

            double cArm1_y = -Math.Sin(portStart * Math.PI / 180.0);
            double cArm1_x = Math.Cos(portStart * Math.PI / 180.0);
            // Sweep is counterclockwise when the incoming direction agrees with the
            // counterclockwise tangent (-sin, cos) at the entry angle.
            bool ccw = (cArm1_y * uX + cArm1_x * uY) > 0.0;
            var bezierPrimary = GeometryConversion.ArcToBezier(center.X, center.Y, radiusInches, portStart, starStart, ccw);
            if (bezierPrimary.Count == 0) continue;

            // The entry point comes from the first vertex that fillets and the exit point from the
            // last. The Bezier pieces of all filleted vertices are concatenated in between. If
            // none succeeds, valid is false.
            if (!havePts) { entryPt = portEnd; havePts = true; }
            exitPt = starEnd;
            bezier.AddRange(bezierPrimary);
        }

        return (havePts, entryPt, exitPt, bezier);
    }

    /// <summary>
    /// Computation only: derives the corner-fillet preview (entry/exit points + bezier
    /// segments) for a span known by coordinates, without mutating the shape. Mirrors
    /// FilletSpanAtCenter's selection logic but stops before applying.
    ///
    /// Returns the arc chosen for the shape and the alternative arc in the other direction.
    /// </summary>
    public (bool valid, PointF entryPt, PointF exitPt, List<(PointF cp1, PointF cp2, PointF end1, PointF end2)> arcForEntry, List<(PointF cp1, PointF cp2, PointF end1, PointF end2)> arcForExit) ComputeSpanFilletPreview(int entrySeg, float entryT, PointF entryPt, int exitSeg, float exitT, PointF exitPt, PointF center, float radius, bool flipArc = false) {
        var empty = (
            valid: false,
            entryPt: PointF.Empty,
            exitPt: PointF.Empty,
            arcForEntry: new List<(PointF, PointF, PointF, PointF)>(),
            arcForExit: new List<(PointF, PointF, PointF, PointF)>()
        );
        // A non-positive radius, or entry and exit closer than 0.0001, gives an invalid preview
        // with empty arcs.
        if (radius <= 0f || Distance(entryPt, exitPt) < 0.0001f) return empty;

        float entryAngle = (float)(Math.Atan2(entryPt.Y - center.Y, entryPt.X - center.X) * 180.0 / Math.PI);
        float exitAngle = (float)(Math.Atan2(exitPt.Y - center.Y, exitPt.X - center.X) * 180.0 / Math.PI);

        int count = myVerticies.Count;
        int firstInsideIdx = (entrySeg + 1) % count;

        var arcAltCW = GeometryConversion.ArcToBezier(center.X, center.Y, radius, entryAngle, exitAngle, false);
        var arcAltCCW = GeometryConversion.ArcToBezier(center.X, center.Y, radius, entryAngle, exitAngle, true);

        float chordX = (float)(exitPt.X - entryPt.X);
        float chordY = (float)(exitPt.Y - entryPt.Y);
        double onePeriod = 0.0;
        double bestAbs = -1.0;
        // This walks vertices from the one after the entry segment up to exitSeg, used here as a
        // vertex index. It keeps the signed cross product of largest magnitude, which tells on
        // which side of the chord the replaced outline lies. exitSeg must be a valid vertex index,
        // or the walk never ends.
        int walkIdx = firstInsideIdx;
        while (true) {
            double z = ShapeIntersections.ZCrossProduct(myVerticies[walkIdx].Position, entryPt, chordX, chordY);
            if (Math.Abs(z) > bestAbs) { bestAbs = Math.Abs(z); onePeriod = z; }
            if (walkIdx == exitSeg) break;
            walkIdx = (walkIdx + 1) % count;
        }
        if (onePeriod == 0.0) {
            onePeriod = ShapeIntersections.ZCrossProduct(myVerticies[firstInsideIdx].Position, entryPt, chordX, chordY);
        }
        // An arc direction matches when its inside part lies on the same side of the chord as the
        // outline. A zero side value matches only an arc whose own value is zero.
        bool altCCWMatches = arcAltCCW.Count > 0 && Math.Sign(ShapeIntersections.ZArcInsidePart(arcAltCCW, entryPt, chordX, chordY)) == Math.Sign(onePeriod);
        bool altCWMatches = arcAltCW.Count > 0 && Math.Sign(ShapeIntersections.ZArcInsidePart(arcAltCW, entryPt, chordX, chordY)) == Math.Sign(onePeriod);
        List<(PointF cp1, PointF cp2, PointF end1, PointF end2)> arcForEntry;
        List<(PointF cp1, PointF cp2, PointF end1, PointF end2)> arcForExit;
        // flipArc swaps the chosen direction with its opposite, and arcForExit always holds the
        // other direction.
        if (altCCWMatches) {
            arcForEntry = flipArc ? arcAltCW : arcAltCCW;
            arcForExit = flipArc ? arcAltCCW : arcAltCW;
        } else if (altCWMatches) {
            arcForEntry = flipArc ? arcAltCCW : arcAltCW;
            arcForExit = flipArc ? arcAltCW : arcAltCCW;
        } else {
            // If neither direction matches, clockwise is used when it produced segments, and
            // arcForExit gets the opposite one.
            arcForEntry = arcAltCW.Count > 0 ? arcAltCW : arcAltCCW;
            arcForExit = arcAltCW.Count > 0 ? arcAltCCW : arcAltCW;
        }

        if (arcForEntry.Count == 0) return empty;
        return (true, entryPt, exitPt, arcForEntry, arcForExit);
    }

    /// <summary>
    /// Apply a fillet over a span using a known center and a precomputed arc.
    /// </summary>
    public void FilletSpanAtCenter(int entrySeg, float entryT, PointF entryPt, int exitSeg, float exitT, PointF exitPt, PointF center, float radius, List<(PointF cp1, PointF cp2, PointF end1, PointF end2)> precomputedArc, bool keepArcOnCircle = false) {
        // A null or empty arc leaves the shape unchanged.
        if (precomputedArc == null || precomputedArc.Count == 0) return;
        FilletSpanAtCenterCore(entrySeg, entryT, entryPt, exitSeg, exitT, exitPt, center, radius, precomputedArc, keepArcOnCircle);
    }

    /// <summary>
    /// The arc choice repeats ComputeSpanFilletPreview step for step. The two must stay identical,
    /// or the applied fillet will differ from its preview.
    /// </summary>
    public void FilletSpanAtCenter(int entrySeg, float entryT, PointF entryPt, int exitSeg, float exitT, PointF exitPt, PointF center, float radius, bool flipArc = false) {
        float entryAngle = (float)(Math.Atan2(entryPt.Y - center.Y, entryPt.X - center.X) * 180.0 / Math.PI);
        float exitAngle = (float)(Math.Atan2(exitPt.Y - center.Y, exitPt.X - center.X) * 180.0 / Math.PI);

        int count = myVerticies.Count;
        int firstInsideIdx = (entrySeg + 1) % count;

        var arcAltCW = GeometryConversion.ArcToBezier(center.X, center.Y, radius, entryAngle, exitAngle, false);
        var arcAltCCW = GeometryConversion.ArcToBezier(center.X, center.Y, radius, entryAngle, exitAngle, true);

        float chordX = (float)(exitPt.X - entryPt.X);
        float chordY = (float)(exitPt.Y - entryPt.Y);
        double onePeriod = 0.0;
        double bestAbs = -1.0;
        int walkIdx = firstInsideIdx;
        while (true) {
            double z = ShapeIntersections.ZCrossProduct(myVerticies[walkIdx].Position, entryPt, chordX, chordY);
            if (Math.Abs(z) > bestAbs) { bestAbs = Math.Abs(z); onePeriod = z; }
            if (walkIdx == exitSeg) break;
            walkIdx = (walkIdx + 1) % count;
        }
        if (onePeriod == 0.0) {
            onePeriod = ShapeIntersections.ZCrossProduct(myVerticies[firstInsideIdx].Position, entryPt, chordX, chordY);
        }
        bool altCCWMatches = arcAltCCW.Count > 0 && Math.Sign(ShapeIntersections.ZArcInsidePart(arcAltCCW, entryPt, chordX, chordY)) == Math.Sign(onePeriod);
        bool altCWMatches = arcAltCW.Count > 0 && Math.Sign(ShapeIntersections.ZArcInsidePart(arcAltCW, entryPt, chordX, chordY)) == Math.Sign(onePeriod);
        List<(PointF cp1, PointF cp2, PointF end1, PointF end2)> arcForShape;
        if (altCCWMatches) {
            arcForShape = flipArc ? arcAltCW : arcAltCCW;
        } else if (altCWMatches) {
            arcForShape = flipArc ? arcAltCCW : arcAltCW;
        } else {
            arcForShape = arcAltCW.Count > 0 ? arcAltCW : arcAltCCW;
        }

        if (arcForShape.Count == 0) return;

        FilletSpanAtCenterCore(entrySeg, entryT, entryPt, exitSeg, exitT, exitPt, center, radius, arcForShape, false);
    }
}
}
