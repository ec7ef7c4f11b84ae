/*
 * Fits circular fillet arcs onto segments of the entity's vertex chain (myVerticies) and finds
 * where a circle crosses those segments. FindCircleSegmentIntersections chooses per segment
 * between an exact line–circle quadratic and a sampled, bisected search on the cubic Bézier, then
 * sorts the hits by parameter t. ComputeSegmentFilletAtCenter builds the arc between the first two
 * hits without touching any vertex, while FilletSegmentAtCenter builds the same arc and splices it
 * into the chain through ApplyArcToCurveSegment or ApplyArcToLineSegment.
 * RefineCurveFilletTangentPoints separately iterates tangent points and a center for a fillet
 * against curved sides. The remaining helpers do vector math and de Casteljau splits.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using PartsDesignControl.IO;

namespace PartsDesignControl
{
    public partial class Entity : DrawingItem, VertexParent, ICloneable
    {
        /// <summary>
        /// Adjusts a fillet's trim points and center when at least one side is a cubic curve. Each
        /// pass rebuilds the tangent lines at the current trim points, intersects them into a
        /// virtual corner, places tangent points and a center for the given radius, and snaps
        /// curve-side points back onto the curve. trimIn, trimOut and center are overwritten only
        /// if the loop converges, every result is finite, and the center lies within tolerance of
        /// the radius from both trim points. Otherwise the caller's values stay as they were. For
        /// line sides, (v1x,v1y) and (v2x,v2y) serve as fixed directions.
        /// </summary>
        private static void RefineCurveFilletTangentPoints(bool ingressIsLine, Tessellation.Curve inCurve,
            bool egressIsLine, Tessellation.Curve outCurve,
            double v1x, double v1y, double v2x, double v2y,
            float radius,
            ref PointF trimIn, ref PointF trimOut, ref PointF center)
        {
            // With both sides straight, the tangent directions never change, so the inputs are
            // returned unchanged.
            if (ingressIsLine && egressIsLine)
                return;
            if (radius <= 0)
                return;

            // Without convergence within 16 passes, the method leaves the ref values untouched.
            const int maxIter = 16;
            var trimInCurr = trimIn;
            var trimOutCurr = trimOut;
            var centerIICurr = center;
            bool converged = false;

            for (int iter = 0; iter < maxIter; iter++)
            {
                // On a curve side, the tangent is taken at the curve parameter closest to the
                // current trim point, so it follows the trim point as that point moves.
                PointF tin = ingressIsLine
                    ? new PointF((float)v1x, (float)v1y)
                    : FilletOutwardTangent(inCurve, trimInCurr, towardStart: true);
                PointF tout = egressIsLine
                    ? new PointF((float)v2x, (float)v2y)
                    : FilletOutwardTangent(outCurve, trimOutCurr, towardStart: false);

                if (IsZero(tin) || IsZero(tout))
                    break;
                // Parallel tangent lines have no corner point, so refinement stops and the inputs
                // are kept.
                if (!IntersectLines(trimInCurr, tin, trimOutCurr, tout, out var I_II))
                    break;

                // u2 and u3 are unit vectors pointing from the virtual corner toward each trim
                // point. Their sum bisects the corner angle.
                var u2 = NormalizeOrZero(trimInCurr.X - I_II.X, trimInCurr.Y - I_II.Y);
                var u3 = NormalizeOrZero(trimOutCurr.X - I_II.X, trimOutCurr.Y - I_II.Y);
                if (IsZero(u2) || IsZero(u3))
                    break;

                // The dot product is clamped to [-1, 1] because float rounding can push it
                // slightly past 1, and Math.Acos would then return NaN.
                double cosPhi = Math.Max(-1.0, Math.Min(1.0, (double)u2.X * u3.X + (double)u2.Y * u3.Y));
                // Half of the angle between the two directions from the tangent intersection.
                double halfAngle = Math.Acos(cosPhi) * 0.5;
                double sinHalf = Math.Sin(halfAngle);
                double tanHalf = Math.Tan(halfAngle);
                // A nearly zero half-angle means both directions almost coincide, which would make
                // radius/tanHalf and radius/sinHalf explode.
                if (halfAngle < 1e-4 || sinHalf < 1e-6 || tanHalf < 1e-6)
                    break;

                // Tangent points lie radius/tan(half) from the corner. At a right angle, half is
                // 45°, so radius 5 puts them 5 from the corner, and the center lies 5/sin45° ≈
                // 7.07 along the bisector.
                double tanLen = radius / tanHalf;
                var tpIn = new PointF((float)(I_II.X + u2.X * tanLen), (float)(I_II.Y + u2.Y * tanLen));
                var tpOut = new PointF((float)(I_II.X + u3.X * tanLen), (float)(I_II.Y + u3.Y * tanLen));

                // A straight side keeps the computed tangent point. A curved side projects it onto
                // the curve, so the next pass measures its tangent at a point that really lies on
                // the curve.
                var trimCandidateIn = ingressIsLine ? tpIn : FilletProjectOntoCurve(inCurve, tpIn);
                var trimCandidateOut = egressIsLine ? tpOut : FilletProjectOntoCurve(outCurve, tpOut);

                // Arc center lies on the bisector of the two directions.
                var bisector = NormalizeOrZero(u2.X + u3.X, u2.Y + u3.Y);
                if (IsZero(bisector))
                    break;

                centerIICurr = new PointF(
                    (float)(I_II.X + bisector.X * (radius / sinHalf)),
                    (float)(I_II.Y + bisector.Y * (radius / sinHalf)));

                // Convergence uses the combined movement of both trim points in this pass. The
                // loop succeeds once that sum drops below 1e-4.
                float maxTrimDelta = Distance(trimCandidateIn, trimInCurr) + Distance(trimCandidateOut, trimOutCurr);
                trimInCurr = trimCandidateIn;
                trimOutCurr = trimCandidateOut;

                if (maxTrimDelta < 1e-4f)
                {
                    converged = true;
                    break;
                }
            }

            if (!converged)
                return;
            // Rejects any NaN or infinite result produced by a degenerate projection or
            // intersection.
            if (!IsFinite(trimInCurr) || !IsFinite(trimOutCurr) || !IsFinite(centerIICurr))
                return;

            // Because the curve-side points were snapped after the center was placed, both
            // distances are rechecked. Radius 10 allows up to 0.01·10 + 0.001 = 0.101 of error.
            float errIn = Math.Abs(Distance(centerIICurr, trimInCurr) - radius);
            float errOut = Math.Abs(Distance(centerIICurr, trimOutCurr) - radius);
            if (errIn > 0.01f * radius + 0.001f || errOut > 0.01f * radius + 0.001f)
                return;

            trimIn = trimInCurr;
            trimOut = trimOutCurr;
            center = centerIICurr;
        }

        /// <summary>
        /// Returns the unit tangent of the cubic at the parameter nearest near. It uses the
        /// derivative 3u²(P2−P1) + 6ut(P3−P2) + 3t²(P4−P3) with the curve's four points
        /// X1..X4/Y1..Y4. The result is zero when that derivative vanishes, for example when a
        /// handle coincides with its endpoint at t = 0 or t = 1.
        /// </summary>
        private static PointF FilletOutwardTangent(Tessellation.Curve c, PointF near, bool towardStart)
        {
            // towardStart = true -> direction of decreasing t (toward the curve start).
            // towardStart = false -> direction of increasing t (toward the curve end).
            float t = FilletFindClosestParameter(c, near);
            float u = 1 - t;

            float dx = 3 * u * u * (c.X2 - c.X1)
                     + 6 * u * t * (c.X3 - c.X2)
                     + 3 * t * t * (c.X4 - c.X3);
            float dy = 3 * u * u * (c.Y2 - c.Y1)
                     + 6 * u * t * (c.Y3 - c.Y2)
                     + 3 * t * t * (c.Y4 - c.Y3);

            if (towardStart)
            {
                dx = -dx;
                dy = -dy;
            }

            return NormalizeOrZero(dx, dy);
        }

        /// <summary>Closest point to <paramref name="target"/> on the cubic.</summary>
        private static PointF FilletProjectOntoCurve(Tessellation.Curve c, PointF target)
            => FilletEvalBezier(c, FilletFindClosestParameter(c, target));

        /// <summary>
        /// Intersects the infinite lines p1 + t·d1 and p2 + s·d2 by Cramer's rule. denom is the
        /// negated cross product of d1 and d2, so a value near zero means the lines are parallel.
        /// The hit is evaluated on the first line, and t is not limited to any range.
        /// </summary>
        private static bool IntersectLines(PointF p1, PointF d1, PointF p2, PointF d2, out PointF hit)
        {
            double denom = (double)d1.X * (-d2.Y) - (-d2.X) * (double)d1.Y;
            if (Math.Abs(denom) < 1e-9)
            {
                hit = PointF.Empty;
                return false;
            }

            double dx = p2.X - p1.X;
            double dy = p2.Y - p1.Y;
            double t = (dx * -d2.Y - -d2.X * dy) / denom;
            hit = new PointF(
                (float)(p1.X + t * d1.X),
                (float)(p1.Y + t * d1.Y));
            return true;
        }

        /// <summary>
        /// Returns (0,0) for vectors shorter than 1e-9. Callers treat that exact zero, tested with
        /// IsZero, as the failure signal.
        /// </summary>
        private static PointF NormalizeOrZero(double x, double y)
        {
            double len = Math.Sqrt(x * x + y * y);
            if (len < 1e-9)
                return PointF.Empty;
            return new PointF((float)(x / len), (float)(y / len));
        }

        /// <summary>
        /// The exact comparison is sound here because NormalizeOrZero returns literal zeros for a
        /// degenerate vector, and a real unit vector can never be (0,0).
        /// </summary>
        private static bool IsZero(PointF p) => p.X == 0 && p.Y == 0;

        private static bool IsFinite(PointF p) => float.IsFinite(p.X) && float.IsFinite(p.Y);

        /// <summary>
        /// Builds the arc both directly and wrapped and returns the one with fewer segments,
        /// preferring the direct arc.
        /// </summary>
        private static List<(PointF, PointF, PointF, PointF)> PickShorterArc(float cx, float cy, float radius, float startAngle, float endAngle)
        {
            var direct = GeometryConversion.ArcToBezier(cx, cy, radius, startAngle, endAngle, false);
            var wrapped = GeometryConversion.ArcToBezier(cx, cy, radius, startAngle, endAngle, true);

            // On a tie in piece count the direct arc wins. If both lists are empty, the empty
            // direct list is returned, which callers treat as failure.
            if (direct.Count > 0)
            {
                if (wrapped.Count == 0 || direct.Count < wrapped.Count) return direct;
            }
            if (wrapped.Count > 0)
            {
                if (direct.Count == 0 || wrapped.Count < direct.Count) return wrapped;
            }

            return direct;
        }

        /// <summary>
        /// Compares squared distances to avoid a square root. The test is strict, so a point
        /// exactly on the circle counts as outside.
        /// </summary>
        private static bool IsPointInsideCircle(PointF pt, PointF center, float radius)
        {
            float dx = pt.X - center.X;
            float dy = pt.Y - center.Y;
            return dx * dx + dy * dy < radius * radius;
        }

        /// <summary>
        /// Pulls a control point along the line to its vertex so it is at most maxDist away. For
        /// example, d = 20 and maxDist = 5 give f = 0.25, leaving the point 5 units out in the same
        /// direction. The d &gt; 0.001 check avoids scaling by a near-zero distance.
        /// </summary>
        private static void ConstrainControlPointDistance(ControlVertex cp, PointF vertex, float maxDist)
        {
            float d = Distance(cp.Position, vertex);
            if (d > maxDist && d > 0.001f)
            {
                float f = maxDist / d;
                cp.Position = new PointF(
                    vertex.X + (cp.Position.X - vertex.X) * f,
                    vertex.Y + (cp.Position.Y - vertex.Y) * f);
            }
        }

        /// <summary>
        /// Intersects the circle with the segment from startIdx to endIdx. The segment is treated
        /// as a cubic only when v1's egress is a curve and both the v1 egress and v2 ingress
        /// handles exist; otherwise it is the straight chord. The result is empty for out-of-range
        /// indices or a non-positive radius.
        /// </summary>
        public List<(float t, PointF point)> FindCircleSegmentIntersections(int startIdx, int endIdx, PointF center, float radius)
        {
            var results = new List<(float t, PointF point)>();
            if (startIdx < 0 || startIdx >= myVerticies.Count || endIdx < 0 || endIdx >= myVerticies.Count || radius <= 0)
                return results;

            var v1 = myVerticies[startIdx];
            var v2 = myVerticies[endIdx];

            // The tolerance is 2% of the radius, for example 0.2 for radius 10. A segment whose
            // two endpoints both lie that close to the circle reports no intersections at all.
            float tolerance = radius * 0.02f;
            if (Math.Abs(PointDistance(v1.Position, center) - radius) < tolerance &&
                Math.Abs(PointDistance(v2.Position, center) - radius) < tolerance)
            {
                return results;
            }

            if (v1.EgressType != null && v1.EgressType.IsCurve && v1.EgressControlPoint != null && v2.IngressControlPoint != null)
            {
                PointF P0 = v1.Position;
                PointF P1 = v1.EgressControlPoint.Position;
                PointF P2 = v2.IngressControlPoint.Position;
                PointF P3 = v2.Position;
                results = FindCircleBezierIntersections(P0, P1, P2, P3, center, radius);
            }
            else
            {
                results = FindCircleLineIntersections(v1.Position, v2.Position, center, radius);
            }

            // Sorting by t puts the hit nearest v1 first, which the fillet builders read as the
            // arc start.
            results.Sort((a, b) => a.t.CompareTo(b.t));
            return results;
        }

        /// <summary>
        /// Substitutes a + t(b−a) into the circle equation, giving the quadratic At² + Bt + C = 0.
        /// For a=(0,0), b=(10,0), center (5,0) and r=3: A=100, B=−100, C=16, disc=3600, so t1=0.2
        /// and t2=0.8, giving the points (2,0) and (8,0).
        /// </summary>
        private static List<(float t, PointF point)> FindCircleLineIntersections(PointF a, PointF b, PointF center, float radius)
        {
            var results = new List<(float t, PointF point)>();

            float dx = b.X - a.X;
            float dy = b.Y - a.Y;
            float fx = a.X - center.X;
            float fy = a.Y - center.Y;

            double A = dx * dx + dy * dy;
            double B = 2.0 * (fx * dx + fy * dy);
            double C = fx * fx + fy * fy - radius * (double)radius;
            double disc = B * B - 4.0 * A * C;

            // A < 1e-12 means a zero-length segment, whose quadratic would divide by zero.
            if (disc < 0 || A < 1e-12)
                return results;

            double sqrtDisc = Math.Sqrt(disc);
            double t1 = (-B - sqrtDisc) / (2.0 * A);
            double t2 = (-B + sqrtDisc) / (2.0 * A);

            // Roots up to 0.001 outside [0,1] are accepted and clamped onto the segment's end, so
            // a crossing exactly at a vertex survives rounding.
            if (t1 > -0.001 && t1 < 1.001)
            {
                float t = (float)Math.Max(0, Math.Min(1, t1));
                results.Add((t, new PointF(a.X + t * dx, a.Y + t * dy)));
            }
            // A tangent touch gives t1 ≈ t2, and only one point is kept for it.
            if (t2 > -0.001 && t2 < 1.001 && Math.Abs(t2 - t1) > 0.001)
            {
                float t = (float)Math.Max(0, Math.Min(1, t2));
                results.Add((t, new PointF(a.X + t * dx, a.Y + t * dy)));
            }

            return results;
        }

        /// <summary>
        /// Samples f(t) = |B(t) − c|² − r² at 301 evenly spaced t values. Each sign change brackets
        /// a crossing, which 30 bisection steps then narrow. A touch where f does not change sign
        /// between neighbouring samples produces no entry.
        /// </summary>
        private static List<(float t, PointF point)> FindCircleBezierIntersections(PointF p0, PointF p1, PointF p2, PointF p3,
                                                                                     PointF center, float radius)
        {
            var results = new List<(float t, PointF point)>();
            const int numSamples = 300;
            var signed = new double[numSamples + 1];
            var samplePoints = new PointF[numSamples + 1];
            double rr = radius * (double)radius;

            for (int i = 0; i <= numSamples; i++)
            {
                float t = i / (float)numSamples;
                samplePoints[i] = EvalBezier(p0, p1, p2, p3, t);
                double dx = samplePoints[i].X - center.X;
                double dy = samplePoints[i].Y - center.Y;
                signed[i] = dx * dx + dy * dy - rr;
            }

            for (int i = 0; i < numSamples; i++)
            {
                // The ≤ test also fires when a sample lands exactly on the circle. Both
                // neighbouring intervals then bracket the same root, and the duplicate check below
                // removes the second hit.
                if (signed[i] * signed[i + 1] <= 0)
                {
                    float tLo = i / (float)numSamples;
                    float tHi = (i + 1) / (float)numSamples;

                    for (int iter = 0; iter < 30; iter++)
                    {
                        float tMid = (tLo + tHi) * 0.5f;
                        var pMid = EvalBezier(p0, p1, p2, p3, tMid);
                        double dx = pMid.X - center.X;
                        double dy = pMid.Y - center.Y;
                        double sMid = dx * dx + dy * dy - rr;

                        // The lower bracket end is re-evaluated on every step, since tLo moves
                        // whenever the root lies in the upper half.
                        var pLo = EvalBezier(p0, p1, p2, p3, tLo);
                        double dLo = pLo.X - center.X;
                        double dLoY = pLo.Y - center.Y;
                        double sLo = dLo * dLo + dLoY * dLoY - rr;

                        if (sLo * sMid <= 0)
                            tHi = tMid;
                        else
                            tLo = tMid;
                    }

                    float tFinal = (tLo + tHi) * 0.5f;
                    var pt = EvalBezier(p0, p1, p2, p3, tFinal);

                    // Hits closer than 0.03 in t to an accepted one are treated as the same
                    // crossing and dropped.
                    bool isDuplicate = false;
                    foreach (var existing in results)
                    {
                        if (Math.Abs(existing.t - tFinal) < 0.03f)
                        {
                            isDuplicate = true;
                            break;
                        }
                    }

                    if (!isDuplicate)
                        results.Add((tFinal, pt));
                }
            }

            return results;
        }

        /// <summary>
        /// Computes the arc between the first two circle hits on one segment without changing any
        /// vertex. On failure it returns valid = false with zeroed values and an empty list. The
        /// angles come from Atan2 in degrees, within [−180, 180], and PickShorterArc decides which
        /// way around the circle the arc goes.
        /// </summary>
        public (bool valid, PointF center, float radius,
                PointF intersection1, PointF intersection2,
                List<(PointF cp0, PointF cp1, PointF cp2, PointF cp3)> arcSegments)
            ComputeSegmentFilletAtCenter(int startIdx, int endIdx, PointF center, float radius)
        {
            var fail = (false, PointF.Empty, 0f, PointF.Empty, PointF.Empty,
                        new List<(PointF, PointF, PointF, PointF)>());

            var intersections = FindCircleSegmentIntersections(startIdx, endIdx, center, radius);
            if (intersections.Count < 2)
                return fail;

            var p1 = intersections[0].point;
            var p2 = intersections[1].point;

            float startAngle = (float)(Math.Atan2(p1.Y - center.Y, p1.X - center.X) * 180.0 / Math.PI);
            float endAngle = (float)(Math.Atan2(p2.Y - center.Y, p2.X - center.X) * 180.0 / Math.PI);

            var arcSegments = PickShorterArc(center.X, center.Y, radius, startAngle, endAngle);
            if (arcSegments.Count == 0)
                return fail;

            return (true, center, radius, p1, p2, arcSegments);
        }

        /// <summary>
        /// Suggests a fillet center half a radius off the segment's middle, measured perpendicular
        /// to the segment's direction there. On a curve, the middle is the Bézier at t = 0.5 and
        /// the direction is the chord from t = 0.49 to t = 0.51. For the line (0,0)–(10,0) with
        /// radius 4, the midpoint is (5,0) and the perpendicular is (0,1), giving (5,2) unless the
        /// neighbour test flips it to (5,−2).
        /// </summary>
        public PointF ComputeDefaultFilletCenter(int startIdx, int endIdx, float radius)
        {
            if (startIdx < 0 || startIdx >= myVerticies.Count || endIdx < 0 || endIdx >= myVerticies.Count)
                return PointF.Empty;

            var v1 = myVerticies[startIdx];
            var v2 = myVerticies[endIdx];

            PointF miniMid;
            float dirX, dirY;

            if (v1.EgressType != null && v1.EgressType.IsCurve)
            {
                // The null-forgiving operators assume a curved egress always carries both handles.
                miniMid = EvalBezier(v1.Position, v1.EgressControlPoint!.Position, v2.IngressControlPoint!.Position, v2.Position, 0.5f);
                var pA = EvalBezier(v1.Position, v1.EgressControlPoint.Position, v2.IngressControlPoint.Position, v2.Position, 0.49f);
                var pB = EvalBezier(v1.Position, v1.EgressControlPoint.Position, v2.IngressControlPoint.Position, v2.Position, 0.51f);
                dirX = pB.X - pA.X;
                dirY = pB.Y - pA.Y;
            }
            else
            {
                miniMid = new PointF((v1.Position.X + v2.Position.X) * 0.5f, (v1.Position.Y + v2.Position.Y) * 0.5f);
                dirX = v2.Position.X - v1.Position.X;
                dirY = v2.Position.Y - v1.Position.Y;
            }

            float len = (float)Math.Sqrt(dirX * dirX + dirY * dirY);
            // For a degenerate direction, the midpoint itself is returned as the center.
            if (len < 0.0001f)
                return miniMid;

            // (−dirY, dirX) is the direction rotated 90° counterclockwise.
            float perpX = -dirY / len;
            float perpY = dirX / len;

            var prev = GetPreviousVertex(v1);
            var next = GetNextVertex(v2);
            if (prev != null && next != null)
            {
                // The reference point is the midpoint between the vertex before v1 and the vertex
                // after v2. The perpendicular is flipped so it points toward that point.
                float prevMidX = (prev.Position.X + next.Position.X) * 0.5f;
                float prevMidY = (prev.Position.Y + next.Position.Y) * 0.5f;
                float toPrev_X = prevMidX - miniMid.X;
                float toPrev_Y = prevMidY - miniMid.Y;
                if (perpX * toPrev_X + perpY * toPrev_Y < 0)
                {
                    perpX = -perpX;
                    perpY = -perpY;
                }
            }

            float centerOffset = radius * 0.5f;
            return new PointF(miniMid.X + perpX * centerOffset, miniMid.Y + perpY * centerOffset);
        }

        /// <summary>
        /// Splices the arc through the first two circle hits into the chain. It returns silently
        /// when there are fewer than two hits or the arc has no pieces. Only v1's egress type
        /// decides between the curve and line splicers.
        /// </summary>
        public void FilletSegmentAtCenter(int startIdx, int endIdx, PointF center, float radius)
        {
            var intersections = FindCircleSegmentIntersections(startIdx, endIdx, center, radius);
            if (intersections.Count < 2) return;

            var v1 = myVerticies[startIdx];

            bool v1IsCurve = v1.EgressType != null && v1.EgressType.IsCurve;

            var (t1, p1) = intersections[0];
            var (t2, p2) = intersections[1];

            float startAngle = (float)(Math.Atan2(p1.Y - center.Y, p1.X - center.X) * 180.0 / Math.PI);
            float endAngle = (float)(Math.Atan2(p2.Y - center.Y, p2.X - center.X) * 180.0 / Math.PI);

            var arcSegments = PickShorterArc(center.X, center.Y, radius, startAngle, endAngle);
            if (arcSegments.Count == 0) return;

            if (v1IsCurve)
            {
                ApplyArcToCurveSegment(startIdx, endIdx, t1, t2, p1, p2, arcSegments);
            }
            else
            {
                ApplyArcToLineSegment(startIdx, endIdx, t1, t2, p1, p2, arcSegments);
            }
        }

        /// <summary>
        /// Replaces the part of the cubic between t1 and t2 with the arc's Bézier pieces. The curve
        /// is split at t1, and the right part is split again at t2, so the head from v1 to pIn and
        /// the tail from pOut to v2 keep their original shapes. New vertices are inserted right
        /// after startIdx.
        /// </summary>
        private void ApplyArcToCurveSegment(int startIdx, int endIdx, float t1, float t2, PointF pIn, PointF pOut,
                                            List<(PointF cp0, PointF cp1, PointF cp2, PointF cp3)> arcSegments)
        {
            var v1 = myVerticies[startIdx];
            var v2 = myVerticies[endIdx];

            PointF P0 = v1.Position;
            PointF C1 = v1.EgressControlPoint!.Position;
            PointF C2 = v2.IngressControlPoint!.Position;
            PointF P3 = v2.Position;

            var lastArc = arcSegments[arcSegments.Count - 1];
            // A hit within MERGE_TOLERANCE of an endpoint reuses that vertex instead of inserting
            // a new one.
            bool isFirstPt = PointDistance(pIn, v1.Position) < MERGE_TOLERANCE;
            bool isLastPt = PointDistance(pOut, v2.Position) < MERGE_TOLERANCE;

            // Split the curve at t1 using standard bezier split
            var (leftC1, leftC2, leftMid, rightC1, rightC2, rightMid) = SplitBezierAt(P0, C1, C2, P3, t1);

            // Split the right portion at t2
            float rangeDenom = 1f - t1;
            if (rangeDenom < DegenerateHandleEpsilon) rangeDenom = DegenerateHandleEpsilon;
            // t2 is remapped into the right piece's own 0..1 range. For t1 = 0.2 and t2 = 0.6 this
            // gives 0.4/0.8 = 0.5. The clamp to [0.001, 0.999] keeps the second split strictly
            // inside that piece.
            float normalizedT2 = (t2 - t1) / rangeDenom;
            normalizedT2 = Math.Max(0.001f, Math.Min(0.999f, normalizedT2));

            var (rightSegC1, rightSegC2, rightSegMid, outerC1, outerC2, outerMid) = SplitBezierAt(pIn, rightC1, rightC2, rightMid, normalizedT2);

            var newVertices = new List<Vertex>();

            // First vertex after split point: P_1 at (pIn.x, pIn.y)
            if (isFirstPt)
            {
                v1.EgressType = VertexType.Curve;
                v1.EgressControlPoint!.Position = arcSegments[0].cp1;
            }
            else
            {
                // v1's outgoing handle is shortened to the head piece's handle, so v1 to pIn
                // follows the original curve.
                v1.EgressControlPoint!.Position = leftC1;

                var P1 = new Vertex(this, pIn.X, pIn.Y);
                P1.IngressType = VertexType.Curve;
                P1.IngressControlPoint!.Position = leftC2;
                P1.EgressType = VertexType.Curve;
                P1.EgressControlPoint!.Position = arcSegments[0].cp1;
                newVertices.Add(P1);
            }

            // Intermediate arc vertices
            for (int i = 0; i < arcSegments.Count - 1; i++)
            {
                // Each joint between consecutive arc pieces becomes a vertex at seg.cp3, with the
                // incoming handle from that piece and the outgoing handle from the next. n pieces
                // therefore give n − 1 interior vertices.
                var seg = arcSegments[i];
                var nextSeg = arcSegments[i + 1];

                var Pi = new Vertex(this, seg.cp3.X, seg.cp3.Y);
                Pi.IngressType = VertexType.Curve;
                Pi.IngressControlPoint!.Position = seg.cp2;
                Pi.EgressType = VertexType.Curve;
                Pi.EgressControlPoint!.Position = nextSeg.cp1;
                newVertices.Add(Pi);
            }

            // Last arc vertex: P_last at (pOut.x, pOut.y) = arcSegments[last].cp3
            if (isLastPt)
            {
                v2.IngressType = VertexType.Curve;
                v2.IngressControlPoint!.Position = lastArc.cp2;
            }
            else
            {
                var P_last = new Vertex(this, pOut.X, pOut.Y);
                P_last.IngressType = VertexType.Curve;
                P_last.IngressControlPoint!.Position = lastArc.cp2;
                P_last.EgressType = VertexType.Curve;
                P_last.EgressControlPoint!.Position = outerC1;
                newVertices.Add(P_last);

                // v2's incoming handle is set to the tail piece's handle, so P_last to v2 traces
                // the rest of the original curve.
                v2.IngressControlPoint!.Position = outerC2;
            }

            // Vertices are inserted in order after startIdx, which shifts every later index.
            // Indices such as endIdx no longer refer to the same vertices after this loop.
            int insertPos = startIdx + 1;
            foreach (var vertex in newVertices)
            {
                myVerticies.InsertAndPreserve(insertPos, vertex);
                insertPos++;
            }
        }

        /// <summary>
        /// Plain Euclidean distance between two points, computed in float.
        /// </summary>
        private static float PointDistance(PointF a, PointF b)
        {
            float dx = a.X - b.X;
            float dy = a.Y - b.Y;
            return (float)Math.Sqrt(dx * dx + dy * dy);
        }

        /// <summary>
        /// One de Casteljau split at t. It returns the left half's two handles, the split point,
        /// and the right half's two handles; the outer endpoints are unchanged and not returned.
        /// </summary>
        private static void SplitBezierAt(PointF p0, PointF cp0, PointF cp1, PointF p1, float t,
                                          out PointF leftCP0, out PointF leftCP1, out PointF mid,
                                          out PointF rightCP0, out PointF rightCP1)
        {
            float s = 1f - t;
            float ax = s * p0.X + t * cp0.X; float ay = s * p0.Y + t * cp0.Y;
            float bx = s * cp0.X + t * cp1.X; float by = s * cp0.Y + t * cp1.Y;
            float cx = s * cp1.X + t * p1.X; float cy = s * cp1.Y + t * p1.Y;
            float dx = s * ax + t * bx; float dy = s * ay + t * by;
            float ex = s * bx + t * cx; float ey = s * by + t * cy;
            float mx = s * dx + t * ex; float my = s * dy + t * ey;
            leftCP0 = new PointF(ax, ay);
            leftCP1 = new PointF(dx, dy);
            mid = new PointF(mx, my);
            rightCP0 = new PointF(ex, ey);
            rightCP1 = new PointF(cx, cy);
        }

        /// <summary>
        /// Does the same splice for a straight segment. The pieces before pIn and after pOut stay
        /// straight, so only the arc vertices carry handles, and v2 is left unchanged unless pOut
        /// merges into it.
        /// </summary>
        private void ApplyArcToLineSegment(int startIdx, int endIdx, float t1, float t2, PointF pIn, PointF pOut,
                                           List<(PointF cp0, PointF cp1, PointF cp2, PointF cp3)> arcSegments)
        {
            var v1 = myVerticies[startIdx];
            var v2 = myVerticies[endIdx];

            var lastArc = arcSegments[arcSegments.Count - 1];
            bool isFirstPt = PointDistance(pIn, v1.Position) < MERGE_TOLERANCE;
            bool isLastPt = PointDistance(pOut, v2.Position) < MERGE_TOLERANCE;

            var newVertices = new List<Vertex>();

            if (isFirstPt)
            {
                v1.EgressType = VertexType.Curve;
                v1.EgressControlPoint!.Position = arcSegments[0].cp1;
            }
            else
            {
                var P1 = new Vertex(this, pIn.X, pIn.Y);
                P1.IngressType = VertexType.Line;
                P1.EgressType = VertexType.Curve;
                P1.EgressControlPoint!.Position = arcSegments[0].cp1;
                newVertices.Add(P1);
            }

            for (int i = 0; i < arcSegments.Count - 1; i++)
            {
                var seg = arcSegments[i];
                var nextSeg = arcSegments[i + 1];

                var Pi = new Vertex(this, seg.cp3.X, seg.cp3.Y);
                Pi.IngressType = VertexType.Curve;
                Pi.IngressControlPoint!.Position = seg.cp2;
                Pi.EgressType = VertexType.Curve;
                Pi.EgressControlPoint!.Position = nextSeg.cp1;
                newVertices.Add(Pi);
            }

            if (isLastPt)
            {
                v2.IngressType = VertexType.Curve;
                v2.IngressControlPoint!.Position = lastArc.cp2;
            }
            else
            {
                var P_last = new Vertex(this, pOut.X, pOut.Y);
                P_last.IngressType = VertexType.Curve;
                P_last.IngressControlPoint!.Position = lastArc.cp2;
                P_last.EgressType = VertexType.Line;
                newVertices.Add(P_last);
            }

            int insertPos = startIdx + 1;
            foreach (var vertex in newVertices)
            {
                myVerticies.InsertAndPreserve(insertPos, vertex);
                insertPos++;
            }
        }

        /// <summary>
        /// De Casteljau split returning the left handles (p01, p012), the split point p0123, the
        /// right handles (p123, p23) and the end point p3. At t = 0.5 every lerp is a plain
        /// midpoint.
        /// </summary>
        private static (PointF left0, PointF left1, PointF mid, PointF right0, PointF right1, PointF p3) SplitBezierAt(
            PointF p0, PointF p1, PointF p2, PointF p3, float t)
        {
            var p01 = Lerp(p0, p1, t);
            var p12 = Lerp(p1, p2, t);
            var p23 = Lerp(p2, p3, t);
            var p012 = Lerp(p01, p12, t);
            var p123 = Lerp(p12, p23, t);
            var p0123 = Lerp(p012, p123, t);
            return (p01, p012, p0123, p123, p23, p3);
        }

        /// <summary>
        /// Gives unit incoming and outgoing directions at a vertex. A curved side uses its handle
        /// vector and falls back to the chord when the handle sits on the vertex. The method
        /// returns false for the ends of an open chain and for zero-length directions.
        /// </summary>
        private bool GetCornerTangents(int vertexIndex, out double dirInX, out double dirInY, out double dirOutX, out double dirOutY)
        {
            dirInX = dirInY = dirOutX = dirOutY = 0;
            if (vertexIndex < 0 || vertexIndex >= myVerticies.Count) return false;

            var v = myVerticies[vertexIndex];
            int count = myVerticies.Count;
            // The modulo wraps the neighbours for closed shapes. For example, with 5 vertices,
            // index 0 has previous vertex 4 and index 4 has next vertex 0.
            int prevIdx = (vertexIndex - 1 + count) % count;
            int nextIdx = (vertexIndex + 1) % count;

            if (!IsClosed())
            {
                if (vertexIndex == 0 || vertexIndex == count - 1)
                    return false;
            }

            var prevV = myVerticies[prevIdx];
            var nextV = myVerticies[nextIdx];

            if (v.IngressType == null || !v.IngressType.IsCurve)
            {
                double ix = v.Position.X - prevV.Position.X;
                double iy = v.Position.Y - prevV.Position.Y;
                double il = Math.Sqrt(ix * ix + iy * iy);
                if (il < 1e-9) return false;
                dirInX = ix / il;
                dirInY = iy / il;
            }
            else
            {
                double ix = v.Position.X - v.IngressControlPoint!.Position.X;
                double iy = v.Position.Y - v.IngressControlPoint.Position.Y;
                double il = Math.Sqrt(ix * ix + iy * iy);
                if (il < 1e-9)
                {
                    ix = v.Position.X - prevV.Position.X;
                    iy = v.Position.Y - prevV.Position.Y;
                    il = Math.Sqrt(ix * ix + iy * iy);
                    if (il < 1e-9) return false;
                }
                dirInX = ix / il;
                dirInY = iy / il;
            }

            if (v.EgressType == null || !v.EgressType.IsCurve)
            {
                double ex = nextV.Position.X - v.Position.X;
                double ey = nextV.Position.Y - v.Position.Y;
                double el = Math.Sqrt(ex * ex + ey * ey);
                if (el < 1e-9) return false;
                dirOutX = ex / el;
                dirOutY = ey / el;
            }
            else
            {
                double ex = v.EgressControlPoint!.Position.X - v.Position.X;
                double ey = v.EgressControlPoint.Position.Y - v.Position.Y;
                double el = Math.Sqrt(ex * ex + ey * ey);
                if (el < 1e-9)
                {
                    ex = nextV.Position.X - v.Position.X;
                    ey = nextV.Position.Y - v.Position.Y;
                    el = Math.Sqrt(ex * ex + ey * ey);
                    if (el < 1e-9) return false;
                }
                dirOutX = ex / el;
                dirOutY = ey / el;
            }

            return true;
        }

        /// <summary>
        /// Checks every edge i→i+1, plus the closing edge last→0 when the shape is closed. Only
        /// edges with at least two hits are reported, since a fillet arc needs both an entry and an
        /// exit point.
        /// </summary>
        public List<(int startIdx, int endIdx, List<(float t, PointF point)> intersections)> FindAllCircleIntersections(PointF center, float radius)
        {
            var results = new List<(int startIdx, int endIdx, List<(float t, PointF point)> intersections)>();
            if (myVerticies.Count < 2 || radius <= 0) return results;

            int edgeCount = IsClosed() ? myVerticies.Count : myVerticies.Count - 1;

            for (int i = 0; i < edgeCount; i++)
            {
                int nextIdx = (i + 1) % myVerticies.Count;

                var segIntersections = FindCircleSegmentIntersections(i, nextIdx, center, radius);
                if (segIntersections.Count >= 2)
                {
                    results.Add((i, nextIdx, segIntersections));
                }
            }

            return results;
        }
    }
}
