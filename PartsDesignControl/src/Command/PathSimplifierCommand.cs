using System;
using System.Collections.Generic;
using System.Drawing;
using System.Diagnostics;

namespace PartsDesignControl.Command
{
    /// <summary>
    /// Path simplification using Ramer-Douglas-Peucker (RDP) algorithm.
    /// Preserves corner points while removing noise from pixel vectorization.
    /// </summary>
    public static class PathSimplifierCommand
    {
        /// <summary>
        /// Internal angle (degrees) at or below which a vertex is treated as a corner.
        /// </summary>
        public static double CornerAngleThresholdDegrees { get; set; } = 110.0;

        /// <summary>
        /// Tolerance is compared with squared distances, so 4 drops any point within 2 units of its
        /// chord. Null gives an empty list, and fewer than 3 points gives an unchanged copy.
        /// </summary>
        public static List<PointF> Simplify(List<PointF> points, float tolerance)
        {
            if (points == null || points.Count < 3)
                return points == null ? new List<PointF>() : new List<PointF>(points);

            // Mark the endpoints as kept
            bool[] keep = new bool[points.Count];
            // The endpoints are always kept, so the result starts and ends exactly where the input
            // does.
            keep[0] = true;
            keep[points.Count - 1] = true;

            SimplifySection(points, keep, tolerance, 0, points.Count - 1);

            // Extract kept points
            List<PointF> result = new List<PointF>();
            for (int i = 0; i < points.Count; i++)
            {
                if (keep[i])
                    result.Add(points[i]);
            }

            return result;
        }

        private static void SimplifySection(List<PointF> points, bool[] keep,
            float sqTolerance, int startIdx, int endIdx)
        {
            float maxSqDist = 0;
            int maxIdx = -1;

            // Get start and end points
            PointF start = points[startIdx];
            PointF end = points[endIdx];

            // Find point with maximum distance from line
            for (int i = startIdx + 1; i < endIdx; i++)
            {
                float sqDist = GetSquaredDistanceToSegment(points[i], start, end);
                // The strict comparison keeps the first of several equally distant points.
                if (sqDist > maxSqDist)
                {
                    maxIdx = i;
                    maxSqDist = sqDist;
                }
            }

            // If max distance is greater than tolerance, subdivide
            if (maxSqDist > sqTolerance)
            {
                keep[maxIdx] = true;
                // The split point ends one half and starts the other, so it is kept once and both
                // halves stay connected. Recursion depth can grow with the number of points.
                SimplifySection(points, keep, sqTolerance, startIdx, maxIdx);
                SimplifySection(points, keep, sqTolerance, maxIdx, endIdx);
            }
        }

        /// <summary>
        /// Calculate squared distance from point to line segment
        /// </summary>
        private static float GetSquaredDistanceToSegment(PointF point, PointF a, PointF b)
        {
            // Distance is measured to the segment, not the infinite line. A point beyond either
            // end is measured to the nearer endpoint.
            float dx = b.X - a.X;
            float dy = b.Y - a.Y;

            // Check for degenerate segment
            if (dx == 0 && dy == 0)
                return Square(point.X - a.X) + Square(point.Y - a.Y);

            // Project point onto line and get parameter t
            float t = ((point.X - a.X) * dx + (point.Y - a.Y) * dy) / (dx * dx + dy * dy);

            // Clamp t to [0, 1]
            t = Math.Max(0, Math.Min(1, t));

            // Find point on segment closest to our point
            float closestX = a.X + t * dx;
            float closestY = a.Y + t * dy;

            // Return squared distance
            return Square(point.X - closestX) + Square(point.Y - closestY);
        }

        private static float Square(float v) => v * v;

        /// <summary>
        /// Convert simplified path to straight cubic Bezier segments, then reduce them.
        /// Returns control points for cubic Bezier curves.
        /// </summary>
        public static List<(PointF p0, PointF p1, PointF p2, PointF p3)> ConvertToBezierSharp(
            List<PointF> simplifiedPath,
            float tolerance)
        {
            // A non-positive tolerance is replaced by a tiny one, so curves are merged only when
            // they agree almost exactly.
            if (tolerance <= 0) tolerance = 0.000001f;

            List<(PointF p0, PointF p1, PointF p2, PointF p3)> bezierCurves =
                new List<(PointF, PointF, PointF, PointF)>();

            // Create cubic Bezier segments between consecutive points
            for (int i = 0; i < simplifiedPath.Count - 1; i++)
            {
                PointF p0 = simplifiedPath[i];
                PointF p3 = simplifiedPath[i + 1];

                // Control points at 1/3 and 2/3 along the line
                PointF p1 = new PointF(
                    p0.X + (p3.X - p0.X) / 3.0f,
                    p0.Y + (p3.Y - p0.Y) / 3.0f);

                PointF p2 = new PointF(
                    p0.X + 2.0f * (p3.X - p0.X) / 3.0f,
                    p0.Y + 2.0f * (p3.Y - p0.Y) / 3.0f);

                bezierCurves.Add((p0, p1, p2, p3));
            }

            // Reduce curves using error metric
            return ReduceBezier(bezierCurves, tolerance);
        }

        /// <summary>
        /// Convert to smooth Bezier curves.
        /// Ensures CORNERS are defined by the path, not by cutter trajectory;
        /// applies curve smoothing for normal (non-corner) points.
        /// </summary>
        /// <param name="simplifiedPath">The simplified point path.</param>
        /// <param name="tolerance">RDP tolerance used for simplification.</param>
        /// <param name="enforcedCornerIndices">Points that must remain sharp corners.</param>
        /// <param name="enforcedSmoothIndices">Points that must remain smooth (overrides angle-based corner detection).</param>
        public static List<(PointF p0, PointF p1, PointF p2, PointF p3)> ConvertToBezierSmooth(
            List<PointF> simplifiedPath,
            float tolerance,
            ISet<int> enforcedCornerIndices = null,
            ISet<int> enforcedSmoothIndices = null)
        {
            if (tolerance <= 0) tolerance = 0.000001f;

            List<(PointF p0, PointF p1, PointF p2, PointF p3)> bezierCurves =
                new List<(PointF, PointF, PointF, PointF)>();

            // cornerAngleThreshold: Threshold for detecting a "corner" vertex,
            // clamped to [30, 180] degrees.
            // A "TRANSITION ZONE" of 25 degrees above it smoothly reduces the handle length
            // as the turn becomes sharper.
            double cornerAngleThreshold = Math.Max(30.0, Math.Min(180.0, PathSimplifierCommand.CornerAngleThresholdDegrees));
            // With the default threshold of 110, the transition zone ends at 135. A threshold of
            // 180 leaves a zone of width 0.
            double transitionZone = Math.Min(180.0, cornerAngleThreshold + 25.0);

            // Closed means the first and last points are within 0.01 units. The last point then
            // repeats the first, so neighbours wrap to Count-2 and index 1 and skip that
            // duplicate.
            bool isClosed = simplifiedPath.Count > 2 &&
                            Distance(simplifiedPath[0], simplifiedPath[simplifiedPath.Count - 1]) < 1e-2;

            for (int i = 0; i < simplifiedPath.Count - 1; i++)
            {
                // Get points of current and neighbors
                PointF p0 = simplifiedPath[i];
                PointF p3 = simplifiedPath[i + 1];


                PointF p_prev;
                if (i > 0) p_prev = simplifiedPath[i - 1];
                else if (isClosed) p_prev = simplifiedPath[simplifiedPath.Count - 2];
                else p_prev = p0;

                PointF p_next;
                if (i < simplifiedPath.Count - 2) p_next = simplifiedPath[i + 2];
                else if (isClosed) p_next = simplifiedPath[1];
                else p_next = p3;

                // --- 1. CORNER DETECTION ---

                // Calculate vectors from segment perspective (p0->p3)
                PointF vecIncoming = Normalize(new PointF(p0.X - p_prev.X, p0.Y - p_prev.Y));
                PointF vecOutgoing = Normalize(new PointF(p3.X - p0.X, p3.Y - p0.Y));

                // Calculate Deflection Angle (Geometric turn, 0 = straight, 180 = U-turn)
                double angleBetween = AngleBetween(vecIncoming, vecOutgoing);

                // Calculate Internal Angle (Geometric angle between segments, 180 = straight, 0 = U-turn)
                double internalAngle = 180.0 - angleBetween;

                // Internal angle at the segment's end vertex (p3); an open path's last point is no corner
                PointF vecAfter = Normalize(new PointF(p_next.X - p3.X, p_next.Y - p3.Y));
                // Checking the end vertex as well means a segment is straight if either of its
                // ends is sharp.
                double internalAngleEnd = (i < simplifiedPath.Count - 2 || isClosed) ? 180.0 - AngleBetween(vecOutgoing, vecAfter) : 180.0;


                // A segment is forced when either of its end indices is listed. A forced corner
                // wins over a forced smooth point.
                bool isForcedCorner = (enforcedCornerIndices != null && enforcedCornerIndices.Contains(i)) || (enforcedCornerIndices != null && enforcedCornerIndices.Contains(i + 1));
                bool isForcedSmooth = (enforcedSmoothIndices != null && enforcedSmoothIndices.Contains(i)) || (enforcedSmoothIndices != null && enforcedSmoothIndices.Contains(i + 1));

                // Corner if FORCED corner OR (NOT Forced Smooth AND internal angle is sharp (internalAngle <= threshold))
                bool isCorner = isForcedCorner || (!isForcedSmooth && (internalAngle <= cornerAngleThreshold || internalAngleEnd <= cornerAngleThreshold));

                Trace.WriteLine($"[Bezier] Pt {i}: Deflect={angleBetween:F1}, Internal={internalAngle:F1}, Threshold={cornerAngleThreshold:F1}, Forced={isForcedCorner}, ForcedSmooth={isForcedSmooth} -> IsCorner={isCorner}");

                if (isCorner)
                {
                    // Force zero-length handles (sharp cut)
                    bezierCurves.Add((p0, p0, p3, p3));
                    continue;
                }

                // --- 2. STANDARD BEZIER CALCULATION ---

                // Ensure valid vectors
                PointF vIn = Normalize(new PointF(p3.X - p_prev.X, p3.Y - p_prev.Y));
                PointF vOut = Normalize(new PointF(p_next.X - p0.X, p_next.Y - p0.Y));

                // A chord collapses when the path doubles back onto the same point. The segment's
                // own direction is used instead.
                if (IsZeroVector(vIn)) vIn = Normalize(new PointF(p3.X - p0.X, p3.Y - p0.Y));
                if (IsZeroVector(vOut)) vOut = Normalize(new PointF(p3.X - p0.X, p3.Y - p0.Y));

                float segLen = (float)Distance(p0, p3);
                float anchorFactor = 1.0f;

                // Reduce handle length if the vertex turn is sharp, to prevent a "bump" at the vertex.
                // Use 'internalAngle' (180 - deflection) because handle proximity depends on the SHARPNESS of the bend.

                if (internalAngle <= transitionZone)
                {
                    double range = transitionZone - cornerAngleThreshold;
                    double ratio = range > 0 ? (internalAngle - cornerAngleThreshold) / range : 0.0;
                    // Schedule: 20% length at threshold, 100% length at transitionZone
                    anchorFactor = 0.2f + 0.8f * (float)Math.Max(0.0, Math.Min(1.0, ratio));
                }

                // Handles are derived from the actual deflection
                double quarterAngleCos = Math.Cos(angleBetween / 4.0 * (Math.PI / 180.0));
                double handleMultiplier = 1.0 / (3.0 * quarterAngleCos * quarterAngleCos);

                float adjustedLengthPixels = segLen * (float)handleMultiplier * anchorFactor;

                // Ensure non-zero for smoothness
                adjustedLengthPixels = Math.Max(adjustedLengthPixels, 0.000001f);

                Trace.WriteLine($"[Bezier] Pt {i}: SegLen={segLen:F3}, AngleFactor={anchorFactor:F2}, Handle={adjustedLengthPixels:F3}");

                // Calculate final control points
                PointF p1 = new PointF(
                    p0.X + adjustedLengthPixels * vIn.X,
                    p0.Y + adjustedLengthPixels * vIn.Y);

                PointF p2 = new PointF(
                    p3.X - adjustedLengthPixels * vOut.X,
                    p3.Y - adjustedLengthPixels * vOut.Y);

                bezierCurves.Add((p0, p1, p2, p3)); // Keeps logical anchor points p0/p3
            }

            return bezierCurves;
        }

        /// <summary>
        /// Post-processing to enforce G1 continuity.
        /// Only modifies joints where neighboring curves are "smooth" (not sharp corners).
        /// </summary>
        public static void EnforceSmoothTangentialControlPoints(List<(PointF p0, PointF p1, PointF p2, PointF p3)> bezierCurves, double cornerAngleThreshold = 120.0)
        {
            // For each pair of consecutive curves, enforce smooth joint
            for (int i = 0; i < bezierCurves.Count - 1; i++)
            {
                var current = bezierCurves[i];
                var next = bezierCurves[i + 1];

                SmoothJoint(bezierCurves, i, i + 1, current, next, cornerAngleThreshold);
            }

            // Also close the loop if applicable
            if (bezierCurves.Count > 1)
            {
                var first = bezierCurves[0];
                var last = bezierCurves[bezierCurves.Count - 1];

                float dx = first.p0.X - last.p3.X;
                float dy = first.p0.Y - last.p3.Y;
                // A squared distance below 0.01 means the ends are within 0.1 units of each other.
                if (dx * dx + dy * dy < 0.01f)
                {
                    SmoothJoint(bezierCurves, bezierCurves.Count - 1, 0, last, first, cornerAngleThreshold);
                }
            }
        }


        /// <summary>
        /// Enforce smooth joint between two Bezier curves.
        /// Aligns both handles on a shared tangent when the junction turns only slightly.
        /// </summary>
        private static void SmoothJoint(
            List<(PointF p0, PointF p1, PointF p2, PointF p3)> bezierCurves,
            int currentIdx,
            int nextIdx,
            (PointF p0, PointF p1, PointF p2, PointF p3) current,
            (PointF p0, PointF p1, PointF p2, PointF p3) next,
            double cornerAngleThreshold)
        {
            PointF junctionPoint = current.p3;

            // Verify this is actually a smooth junction
            if (ControlPointDistance(current.p3, next.p0) > 0.01f)
                return;

            // Calculate lengths of approaching handles
            float lenPrev = ControlPointDistance(current.p2, junctionPoint);
            float lenNext = ControlPointDistance(next.p1, junctionPoint);

            // Safety check
            if (lenPrev < 0.0001f || lenNext < 0.0001f)
                return;

            // Direction vectors
            // IN vector (direction into junction)
            PointF vecPrev = new PointF(current.p2.X - junctionPoint.X, current.p2.Y - junctionPoint.Y);
            // OUT vector (direction out of junction)
            PointF vecNext = new PointF(next.p1.X - junctionPoint.X, next.p1.Y - junctionPoint.Y);

            // Normalize direction vectors
            PointF dirPrev = Normalize(vecPrev);
            PointF dirNext = Normalize(vecNext);

            // Dot product for angle
            // cos_angle = dot(-dirPrev, dirNext)
            float cosAngle = (-dirPrev.X * dirNext.X + -dirPrev.Y * dirNext.Y);
            double angleDegrees = (Math.Acos(Math.Max(-1.0f, Math.Min(1.0f, cosAngle))) * 180.0 / Math.PI);

            // Deflection at the junction (0 = straight); leave corners untouched
            double maxDeflection = 180.0 - cornerAngleThreshold;
            // The default threshold of 120 allows up to 60 degrees here. The 20-degree check below
            // is stricter, so the effective limit is the smaller of 20 and 180 minus the
            // threshold.
            if (angleDegrees > maxDeflection)
                return;

            // Weighted average of directions (weighted by handle lengths)
            float totalLen = lenPrev + lenNext;
            float weightPrev = lenPrev / totalLen;
            float weightNext = lenNext / totalLen;

            // The tangent line direction
            // tanX = -dirPrev.X * weightPrev + dirNext.X * weightNext
            PointF tangentDir = new PointF(
                -dirPrev.X * weightPrev + dirNext.X * weightNext,
                -dirPrev.Y * weightPrev + dirNext.Y * weightNext);

            // Normalize tangent direction
            float tangentMag = (float)Math.Sqrt(tangentDir.X * tangentDir.X + tangentDir.Y * tangentDir.Y);
            // Used when the weighted directions cancel out.
            if (tangentMag < 0.0001f)
                tangentDir = dirNext; // Fallback
            else
                tangentDir = new PointF(tangentDir.X / tangentMag, tangentDir.Y / tangentMag);

            // Only nearly straight junctions are smoothed
            if (angleDegrees > 20.0)
                return;

            // Set junction point precisely (fixes floating point gaps if any)
            PointF exactJunction = junctionPoint;

            // Use the tangent direction for BOTH control points, keeping the handle lengths.
            // This ensures exact tangential continuity at junction.
            // Current Curve Out-Handle: Index 2 (p2) becomes Junction - (TangentDir * lenPrev)
            bezierCurves[currentIdx] = (
                current.p0,
                current.p1,
                new PointF(exactJunction.X - tangentDir.X * lenPrev, exactJunction.Y - tangentDir.Y * lenPrev),
                exactJunction
            );

            // Next Curve In-Handle: Index 1 (p1) becomes Junction + (TangentDir * lenNext)
            bezierCurves[nextIdx] = (
                exactJunction,
                new PointF(exactJunction.X + tangentDir.X * lenNext, exactJunction.Y + tangentDir.Y * lenNext),
                next.p2,
                next.p3
            );
        }

        /// <summary>
        /// LEGACY: Enforce smooth tangential control points at junctions (for reference)
        /// </summary>
        public static void EnforceSmoothTangentialControlPointsLegacy(
            List<(PointF p0, PointF p1, PointF p2, PointF p3)> bezierCurves)
        {
            // Same as calling the main method with its default threshold of 120.
            EnforceSmoothTangentialControlPoints(bezierCurves, 120.0);
        }

        /// <summary>
        /// Normalize vector to unit length
        /// </summary>
        private static PointF Normalize(PointF vector)
        {
            float mag = (float)Math.Sqrt(vector.X * vector.X + vector.Y * vector.Y);
            // A zero vector stays (0,0). Callers detect it with IsZeroVector.
            if (mag > 0)
                return new PointF(vector.X / mag, vector.Y / mag);
            else
                return new PointF(0, 0);
        }

        /// <summary>
        /// Check if vector is zero
        /// </summary>
        private static bool IsZeroVector(PointF vector)
        {
            return Math.Abs(vector.X) < 1e-6f && Math.Abs(vector.Y) < 1e-6f;
        }

        /// <summary>
        /// Bezier path reduction: merge consecutive curves if error is below threshold
        /// </summary>
        public static List<(PointF p0, PointF p1, PointF p2, PointF p3)> ReduceBezier(
            List<(PointF p0, PointF p1, PointF p2, PointF p3)> bezierCurves,
            double tolerance)
        {
            // A single greedy pass, so a merged curve is not merged again. Five curves reduce to
            // at least three.
            List<(PointF p0, PointF p1, PointF p2, PointF p3)> reduced = new List<(PointF, PointF, PointF, PointF)>();

            int i = 0;
            while (i < bezierCurves.Count - 1)
            {
                var curve1 = bezierCurves[i];
                var curve2 = bezierCurves[i + 1];

                // Try to merge curve1 and curve2
                var merged = MergeBezierSegments(curve1, curve2);
                double error = ComputeMergeError(curve1, curve2, merged);

                // Unlike Simplify, this tolerance is in plain distance units, not squared.
                if (error < tolerance)
                {
                    // Safe to merge
                    reduced.Add(merged);
                    i += 2;
                }
                else
                {
                    reduced.Add(curve1);
                    i++;
                }
            }

            // Add remainder
            if (i == bezierCurves.Count - 1)
                reduced.Add(bezierCurves[bezierCurves.Count - 1]);

            return reduced;
        }

        /// <summary>
        /// Merge two consecutive Bezier segments by fusing control points
        /// </summary>
        private static (PointF p0, PointF p1, PointF p2, PointF p3) MergeBezierSegments(
            (PointF p0, PointF p1, PointF p2, PointF p3) curve1,
            (PointF p0, PointF p1, PointF p2, PointF p3) curve2)
        {
            PointF p0 = curve1.p0;
            PointF p3 = curve2.p3;
            // Only the outer handles are kept, stretched by 1.5 from their anchors; the shared
            // joint and inner handles are dropped. A handle at (1,0) from (0,0) moves to (1.5,0).
            PointF p1 = new PointF(
                p0.X + (curve1.p1.X - p0.X) * 1.5f,
                p0.Y + (curve1.p1.Y - p0.Y) * 1.5f);
            PointF p2 = new PointF(
                p3.X + (curve2.p2.X - p3.X) * 1.5f,
                p3.Y + (curve2.p2.Y - p3.Y) * 1.5f);

            return (p0, p1, p2, p3);
        }

        /// <summary>
        /// Compute error metric between original and merged curves
        /// </summary>
        private static double ComputeMergeError(
            (PointF p0, PointF p1, PointF p2, PointF p3) curve1,
            (PointF p0, PointF p1, PointF p2, PointF p3) curve2,
            (PointF p0, PointF p1, PointF p2, PointF p3) merged)
        {
            double error = 0;

            // Sample points along original curves and compare with merged curve
            PointF samplePt1 = GetBezierPoint(curve1, 0.5f);
            PointF samplePt2 = GetBezierPoint(curve2, 0.5f);
            PointF samplePtMerged = GetBezierPoint(merged, 0.25f);
            PointF samplePtMerged2 = GetBezierPoint(merged, 0.75f);

            error = Math.Max(error, Distance(samplePt1, samplePtMerged));
            error = Math.Max(error, Distance(samplePt2, samplePtMerged2));

            return error;
        }

        /// <summary>
        /// Get point on cubic Bezier curve at parameter t
        /// </summary>
        private static PointF GetBezierPoint(
            (PointF p0, PointF p1, PointF p2, PointF p3) curve, float t)
        {
            float oneMinusT = 1 - t;
            float t2 = t * t;
            float oneMinusT2 = oneMinusT * oneMinusT;
            float oneMinusT3 = oneMinusT2 * oneMinusT;
            float t3 = t2 * t;

            return new PointF(
                oneMinusT3 * curve.p0.X +
                3 * oneMinusT2 * t * curve.p1.X +
                3 * oneMinusT * t2 * curve.p2.X +
                t3 * curve.p3.X,
                oneMinusT3 * curve.p0.Y +
                3 * oneMinusT2 * t * curve.p1.Y +
                3 * oneMinusT * t2 * curve.p2.Y +
                t3 * curve.p3.Y);
        }

        /// <summary>
        /// Distance between control points (for distance checking)
        /// </summary>
        private static float ControlPointDistance(PointF p1, PointF p2)
        {
            return (float)Math.Sqrt(
                Math.Pow(p1.X - p2.X, 2) +
                Math.Pow(p1.Y - p2.Y, 2));
        }

        /// <summary>
        /// Angle between two direction vectors (in degrees)
        /// </summary>
        private static double AngleBetween(PointF v1, PointF v2)
        {
            // A zero vector counts as a full U-turn, so an undefined direction is treated as
            // sharp.
            if (IsZeroVector(v1) || IsZeroVector(v2))
                return 180.0; // Treat zero vector as sharp turn

            double dotProduct = v1.X * v2.X + v1.Y * v2.Y;
            double magnitude1 = Math.Sqrt(v1.X * v1.X + v1.Y * v1.Y);
            double magnitude2 = Math.Sqrt(v2.X * v2.X + v2.Y * v2.Y);

            if (magnitude1 * magnitude2 < 1e-9)
                return 180.0;

            double cosAngle = dotProduct / (magnitude1 * magnitude2);
            // The clamp keeps rounding from pushing the value outside the domain of Acos.
            cosAngle = Math.Max(-1.0, Math.Min(1.0, cosAngle));

            return Math.Acos(cosAngle) * (180.0 / Math.PI);
        }

        /// <summary>
        /// Euclidean distance between two points
        /// </summary>
        private static double Distance(PointF p1, PointF p2)
        {
            return Math.Sqrt(Math.Pow(p1.X - p2.X, 2) + Math.Pow(p1.Y - p2.Y, 2));
        }
    }
}
