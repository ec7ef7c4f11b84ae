/*
 * Grows or shrinks an entity's outline by a fixed distance given in millimetres or inches, and
 * puts a rebuilt copy of the entity in its place. Each entity's vertices become one Skia path of
 * lines and cubics. That path is enlarged eight times and stroked with a band whose edges lie one
 * offset from the outline. For an outward offset the band's largest contour is kept; for an inward
 * one the band is cut out of the outline. The result is simplified, scaled back and reduced to its
 * largest contour. The nested SKPathProcessor then walks that path's verbs in order and appends
 * new vertices to a clone of the original, tracking the first, last and previous points of the
 * contour as it goes. Empty results along the way return the entity unchanged, a failed stroke or
 * boolean step carries the unscaled outline forward, and errors other than argument errors are
 * wrapped in InvalidOperationException.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using SkiaSharp;

namespace PartsDesignControl.Command.VariableGeometry
{
    /// <summary>
    /// All per-entity work starts in the overridden ProcessEntity. The instance itself keeps only
    /// the validated value and the upper-cased unit.
    /// </summary>
    public class PreciseScaleCommand : AbstractEntityReplacementCommand
    {
        /// <summary>
        /// Points nearer than this are merged when vertices are rebuilt. A line or conic piece
        /// shorter than 0.005 adds no segment, and a closing gap at or below it counts as already
        /// closed.
        /// </summary>
        private const double POINT_TOLERANCE = 0.005d;
        /// <summary>
        /// Smallest converted offset that changes anything; smaller offsets return the entity
        /// untouched, e.g. 0.002 MM converts to about 0.0000787 and is skipped even though it
        /// passed validation.
        /// </summary>
        private const double MIN_OFFSET_THRESHOLD = 0.0001d;
        /// <summary>
        /// Millimetres-to-inches factor (1/25.4), applied only when the unit is MM.
        /// </summary>
        private const float MM_TO_INCHES = 0.03937008f;
        /// <summary>
        /// The outline is enlarged by this factor before stroking and shrunk by its inverse
        /// afterwards, so Skia builds the stroke on larger coordinates.
        /// </summary>
        private const float SCALE_FACTOR = 8f;
        /// <summary>
        /// Used twice: it doubles the stroke width so each side of the stroke band lies exactly one
        /// offset from the outline, and it is the resolution scale passed to GetFillPath.
        /// </summary>
        private const float HIGH_PRECISION_RES_SCALE = 2f;
        /// <summary>
        /// Passed as the power of two to ConvertConicToQuads, so each conic becomes 2^2 = 4
        /// quadratic pieces.
        /// </summary>
        private const int CONIC_SUBDIVISION_LEVEL = 2;
        /// <summary>
        /// Lower bound on samples per contour when estimating area; the upper bound is the literal
        /// 128 in SampleContourOptimized.
        /// </summary>
        private const int MIN_CONTOUR_SAMPLE_COUNT = 32;
        /// <summary>
        /// Contours no longer than this are skipped, and in the processor direction vectors shorter
        /// than this count as having no direction.
        /// </summary>
        private const float MIN_CONTOUR_LENGTH = 0.001f;
        /// <summary>
        /// Smallest accepted magnitude of the raw value, and the offset below which
        /// ComputeOffsetPath just copies its input.
        /// </summary>
        private const float MIN_PATH_PRECISION = 0.000001f;
        /// <summary>
        /// Miter limit for outlines that contain straight segments; Skia bevels any corner whose
        /// miter would exceed it.
        /// </summary>
        private const float DEFAULT_MITER_LIMIT = 16f;
        /// <summary>
        /// Miter limit set on the round-join paint; Skia applies a miter limit only to miter joins.
        /// </summary>
        private const float ROUND_JOIN_MITER_LIMIT = 2.0f;
        private const int MAX_RETRY_ATTEMPTS = 3;

        /// <summary>
        /// Signed offset in the user's unit; a negative value shrinks the outline.
        /// </summary>
        private readonly float mValue;
        /// <summary>
        /// Stored in upper case, so CalculateOffsetDistance can compare it with "MM" exactly.
        /// </summary>
        private readonly string mUnit;
        /// <summary>
        /// Accepted units, matched ignoring case. IN and INCHES behave the same.
        /// </summary>
        private static readonly string[] VALID_UNITS = { "MM", "INCHES", "IN" };

        /// <summary>
        /// The body validates before storing anything, so an invalid value or unit throws
        /// ArgumentException and no command is produced.
        /// </summary>
        public PreciseScaleCommand(
            Drawing d,
            DrawingSettings settings,
            Selection s,
            float value,
            string unit)
            : base(d, settings, s, false)
        {
            ValidateInputParameters(value, unit);

            mValue = value;
            mUnit = unit.ToUpperInvariant();
        }

        /// <summary>
        /// Rejects NaN, infinities, magnitudes below 0.000001 and unsupported units. Negative
        /// values pass and mean an inward offset.
        /// </summary>
        private static void ValidateInputParameters(float value, string unit)
        {
            if (float.IsNaN(value) || float.IsInfinity(value))
            {
                throw new ArgumentException($"Scale value must be a valid number, got: {value}");
            }

            if (Math.Abs(value) < MIN_PATH_PRECISION)
            {
                throw new ArgumentException($"Scale value too small to be meaningful: {value}");
            }

            if (!IsValidUnit(unit))
            {
                throw new ArgumentException($"Invalid unit: {unit}. Supported units: {string.Join(", ", VALID_UNITS)}");
            }
        }

        /// <summary>
        /// Null, empty or whitespace units fail; otherwise the unit must equal one VALID_UNITS
        /// entry ignoring case, so "mm" and "In" are accepted.
        /// </summary>
        private static bool IsValidUnit(string unit)
        {
            if (string.IsNullOrWhiteSpace(unit))
                return false;

            return Array.Exists(VALID_UNITS, u =>
                string.Equals(u, unit, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// Two decimals and the upper-cased unit, e.g. value 2.5 with unit "mm" gives "Scale 2.50
        /// MM".
        /// </summary>
        public override string GetDescription()
        {
            return $"Scale {mValue:F2} {mUnit}";
        }

        /// <summary>
        /// Runs the whole pipeline for one entity: convert the offset, build a Skia path, offset
        /// it, keep its largest contour, rebuild the vertices on a clone and copy the group
        /// membership. Each using block disposes its native path before the rebuilt entity is
        /// returned.
        /// </summary>
        protected override Entity ProcessEntity(Entity existing, DrawingSettings settings)
        {
            // An entity with no vertices has no outline to offset, so it is returned as it is.
            if (existing?.VertexCount == 0)
            {
                return existing;
            }

            Stopwatch stopwatch = Stopwatch.StartNew();

            try
            {
                // The threshold check uses the converted value, so tiny offsets leave before any
                // Skia work.
                double offsetDistance = CalculateOffsetDistance();
                if (Math.Abs(offsetDistance) < MIN_OFFSET_THRESHOLD)
                {
                    return existing;
                }

                using (SKPath originalPath = BuildSkiaPathFromEntity(existing))
                {
                    // An empty path means the vertices produced no drawing, so the entity is kept.
                    if (originalPath.IsEmpty)
                    {
                        return existing;
                    }

                    // Entities where every vertex leaves as a curve are offset with round joins
                    // and caps; any straight segment switches to miter joins and butt caps.
                    using (SKPath offsetPath = ComputeOffsetPath(originalPath, (float)offsetDistance, IsAllCurves(existing)))
                    {
                        if (offsetPath?.IsEmpty ?? true)
                        {
                            return existing;
                        }

                        // Offsetting can leave several separate contours; only the one with the
                        // largest bounding-box area becomes the new outline.
                        using (SKPath contourPath = ExtractLargestContour(offsetPath))
                        {
                            if (contourPath?.IsEmpty ?? true)
                            {
                                return existing;
                            }

                            Entity resultEntity = RebuildEntityFromSkPath(contourPath, existing);
                            // The replacement is added to the same group as the entity it
                            // replaces.
                            PreserveGroupMembership(existing, resultEntity);
                            return resultEntity;
                        }
                    }
                }
            }
            catch (ArgumentException)
            {
                // Argument errors are rethrown as they are. Every other failure, including the
                // InvalidOperationExceptions raised by the helpers, is wrapped again below with an
                // entity-level message.
                throw;
            }
            catch (OutOfMemoryException e)
            {
                // The vertex count is put in the message so the size of the failing entity is
                // visible.
                throw new InvalidOperationException(
                    $"Insufficient memory to process entity with {existing.VertexCount} vertices", e);
            }
            catch (Exception e)
            {
                throw new InvalidOperationException($"Failed to scale entity: {e.Message}", e);
            }
            finally
            {
                stopwatch.Stop();
            }
        }

        /// <summary>
        /// Builds one contour with nonzero winding fill. A closed entity gets one segment per
        /// vertex plus Close; an open one gets one fewer segment, so the path ends at the vertex
        /// before its gap.
        /// </summary>
        private SKPath BuildSkiaPathFromEntity(Entity entity)
        {
            SKPath path = new SKPath
            {
                FillType = SKPathFillType.Winding
            };

            // Returns an empty path, which ProcessEntity treats as nothing to offset.
            if (entity.VertexCount == 0)
            {
                return path;
            }

            try
            {
                // An open outline starts after its gap, so the gap is the segment left out
                int first = 0;
                // Every vertex is scanned, so if several have no egress the last one wins, and
                // with none found the start stays at 0. Example: four vertices where only vertex 2
                // has no egress start at 3, and an open outline draws 3→0, 0→1, 1→2.
                for (int i = 0; i < entity.VertexCount; i++)
                {
                    if (entity.GetVertexAtPosition(i).EgressType == VertexType.None)
                        first = (i + 1) % entity.VertexCount;
                }

                Vertex firstVertex = entity.GetVertexAtPosition(first);
                path.MoveTo(firstVertex.Position.X, firstVertex.Position.Y);

                // Closed outlines include the wrap-around segment back to the start vertex; open
                // ones stop one short.
                int segmentCount = entity.IsClosed() ? entity.VertexCount : entity.VertexCount - 1;
                for (int i = 0; i < segmentCount; i++)
                {
                    // The modulo wraps the index, so a start in the middle still visits every
                    // vertex in order.
                    AddSegmentToPath(path, entity, (first + i) % entity.VertexCount);
                }

                if (entity.IsClosed())
                {
                    path.Close();
                }
            }
            catch (Exception e)
            {
                // The native path is disposed here because the caller never receives it on
                // failure.
                path.Dispose();
                throw new InvalidOperationException($"Failed to build path from entity: {e.Message}", e);
            }

            return path;
        }

        /// <summary>
        /// Emits the segment from a vertex to the next one, wrapping to vertex 0 after the last. It
        /// becomes a cubic only when the vertex leaves as a curve and both its egress handle and
        /// the next vertex's ingress handle exist; otherwise a straight line is drawn and any lone
        /// handle is ignored.
        /// </summary>
        private void AddSegmentToPath(SKPath path, Entity entity, int vertexIndex)
        {
            Vertex currentVertex = entity.GetVertexAtPosition(vertexIndex);
            Vertex nextVertex = entity.GetVertexAtPosition((vertexIndex + 1) % entity.VertexCount);

            if (currentVertex.EgressType.IsCurve &&
                currentVertex.EgressControlPoint != null &&
                nextVertex.IngressControlPoint != null)
            {
                PointF cp1 = currentVertex.EgressControlPoint.Position;
                PointF cp2 = nextVertex.IngressControlPoint.Position;
                path.CubicTo(cp1.X, cp1.Y, cp2.X, cp2.Y,
                             nextVertex.Position.X, nextVertex.Position.Y);
            }
            else
            {
                path.LineTo(nextVertex.Position.X, nextVertex.Position.Y);
            }
        }

        /// <summary>
        /// Offsets the outline with a stroke band. Positive offsets keep the band's contour with
        /// the largest sampled area, which is its outer edge; negative offsets subtract the band
        /// from the filled outline, leaving the part that lies inside by at least the offset. A
        /// failed stroke, a failed subtraction or an empty extraction returns a copy of the
        /// unscaled source instead of throwing.
        /// </summary>
        private SKPath ComputeOffsetPath(SKPath source, float offset, bool useRoundJoin)
        {
            // Offsets this small return an independent copy, so the caller can dispose it like any
            // other result.
            if (Math.Abs(offset) < MIN_PATH_PRECISION)
            {
                return new SKPath(source);
            }

            // Both matrices use the same factor, so the result is scaled back by exactly 1/8 and
            // leaves in the entity's own units.
            SKMatrix toHighRes = SKMatrix.CreateScale(SCALE_FACTOR, SCALE_FACTOR);
            SKMatrix toOriginalScale = SKMatrix.CreateScale(1f / SCALE_FACTOR, 1f / SCALE_FACTOR);

            try
            {
                using (SKPaint offsetPaint = CreateOffsetPaint(offset, useRoundJoin))
                using (SKPath highResPath = new SKPath())
                {
                    // Transform writes the scaled copy into highResPath and leaves source
                    // untouched, so source is still valid for the fallbacks below.
                    source.Transform(ref toHighRes, highResPath);

                    using (SKPath strokeOutline = new SKPath())
                    {
                        // GetFillPath turns the stroke into a fill outline. Example: 2 MM becomes
                        // 0.07874, the stroke width 0.07874 × 8 × 2 = 1.2598, each side 0.6299
                        // high-res units, which is 0.07874 again after scaling back.
                        if (!offsetPaint.GetFillPath(highResPath, strokeOutline, HIGH_PRECISION_RES_SCALE))
                        {
                            return new SKPath(source);
                        }

                        // Zero never reaches this choice because of the early return, so the sign
                        // alone picks the outer edge of the band or the outline with the band cut
                        // away.
                        SKPath extractedPath = offset >= 0
                            ? ExtractOuterContour(strokeOutline)
                            : ComputeInnerOffset(highResPath, strokeOutline);

                        // using accepts a null reference, so a failed subtraction still reaches
                        // the fallback below.
                        using (extractedPath)
                        {
                            if (extractedPath?.IsEmpty ?? true)
                            {
                                return new SKPath(source);
                            }

                            // Simplify merges the overlapping pieces left by the stroke into
                            // non-overlapping contours before the result is scaled back.
                            using (SKPath simplifiedPath = SimplifyPath(extractedPath))
                            {
                                // The returned path is new and owned by the caller; every
                                // intermediate path is disposed by the enclosing using blocks.
                                SKPath resultPath = new SKPath();
                                simplifiedPath.Transform(ref toOriginalScale, resultPath);
                                return resultPath;
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                throw new InvalidOperationException($"Failed to compute offset path: {e.Message}", e);
            }
        }

        /// <summary>
        /// The stroke width is twice the offset in high-res units, so each half of the band is one
        /// offset wide. Round joins and caps keep corners arc-shaped around all-curve outlines;
        /// other outlines get pointed miter corners and flat ends on open paths.
        /// </summary>
        private SKPaint CreateOffsetPaint(float offset, bool useRoundJoin)
        {
            return new SKPaint
            {
                IsAntialias = true,
                Style = SKPaintStyle.Stroke,
                StrokeWidth = Math.Abs(offset) * SCALE_FACTOR * HIGH_PRECISION_RES_SCALE,
                StrokeJoin = useRoundJoin ? SKStrokeJoin.Round : SKStrokeJoin.Miter,
                StrokeMiter = useRoundJoin ? ROUND_JOIN_MITER_LIMIT : DEFAULT_MITER_LIMIT,
                StrokeCap = useRoundJoin ? SKStrokeCap.Round : SKStrokeCap.Butt
            };
        }

        /// <summary>
        /// Boolean difference of the scaled outline minus the stroke band. Returns null when Skia
        /// cannot compute the operation, which the caller treats as having no inner result.
        /// </summary>
        private SKPath ComputeInnerOffset(SKPath source, SKPath strokeOutline)
        {
            SKPath innerOffsetPath = new SKPath();

            if (!source.Op(strokeOutline, SKPathOp.Difference, innerOffsetPath))
            {
                return null;
            }

            return innerOffsetPath;
        }

        /// <summary>
        /// Returns a new winding-filled path that the caller disposes. When Simplify fails or
        /// throws, the input is appended unchanged, so the pipeline continues with the unsimplified
        /// geometry.
        /// </summary>
        private SKPath SimplifyPath(SKPath path)
        {
            SKPath simplifiedPath = new SKPath
            {
                FillType = SKPathFillType.Winding
            };

            try
            {
                if (path.Simplify(simplifiedPath))
                {
                    return simplifiedPath;
                }
            }
            catch (Exception)
            {
            }

            simplifiedPath.AddPath(path, SKPathAddMode.Append);
            return simplifiedPath;
        }

        /// <summary>
        /// Recursive polyline reduction. The interior point farthest from the segment joining the
        /// first and last points is kept if it lies beyond the tolerance, and the two halves, which
        /// share that point, are reduced again. Example: (0,0),(1,1),(2,0) with tolerance 0.5 keeps
        /// all three points since (1,1) is 1 away; with tolerance 2 only the ends remain.
        /// </summary>
        private List<SKPoint> DouglasPeuckerReduce(List<SKPoint> points, float tolerance)
        {
            // Two or fewer points cannot be reduced, and the same list instance is returned.
            if (points.Count < 3)
            {
                return points;
            }

            float maxDistance = 0;
            int maxIndex = 0;

            for (int i = 1; i < points.Count - 1; i++)
            {
                float distance = PerpendicularDistance(points[i], points[0], points[points.Count - 1]);
                if (distance > maxDistance)
                {
                    maxDistance = distance;
                    maxIndex = i;
                }
            }

            // The split point must be an interior index. Both ranges include it, so each half
            // keeps the chosen point as an end.
            if (maxDistance > tolerance && maxIndex > 0)
            {
                List<SKPoint> firstSegment = points.GetRange(0, maxIndex + 1);
                List<SKPoint> secondSegment = points.GetRange(maxIndex, points.Count - maxIndex);

                List<SKPoint> firstReduced = DouglasPeuckerReduce(firstSegment, tolerance);
                List<SKPoint> secondReduced = DouglasPeuckerReduce(secondSegment, tolerance);

                List<SKPoint> result = new List<SKPoint>(firstReduced);
                // Skip(1) drops the second half's first point, which is the split point already
                // ending the first half.
                result.AddRange(secondReduced.Skip(1));
                return result;
            }

            return new List<SKPoint> { points[0], points[points.Count - 1] };
        }

        /// <summary>
        /// Distance to the segment, not the infinite line: t is clamped, so points beyond either
        /// end measure to that end. Example: for the segment (0,0)-(2,0), point (1,1) gives t 0.5
        /// and distance 1, and point (3,1) gives t 1.5 and distance √2 to (2,0).
        /// </summary>
        private float PerpendicularDistance(SKPoint point, SKPoint lineStart, SKPoint lineEnd)
        {
            float dx = lineEnd.X - lineStart.X;
            float dy = lineEnd.Y - lineStart.Y;
            float lineLength = (float)Math.Sqrt(dx * dx + dy * dy);

            // A segment shorter than 0.00001 would divide t by nearly zero, so the distance to its
            // start is used.
            if (lineLength < 1e-5f)
            {
                return Distance(point, lineStart);
            }

            float t = ((point.X - lineStart.X) * dx + (point.Y - lineStart.Y) * dy) / (lineLength * lineLength);

            if (t < 0)
            {
                return Distance(point, lineStart);
            }

            if (t > 1)
            {
                return Distance(point, lineEnd);
            }

            float projX = lineStart.X + t * dx;
            float projY = lineStart.Y + t * dy;
            return Distance(point, new SKPoint(projX, projY));
        }

        private float Distance(SKPoint p1, SKPoint p2)
        {
            float dx = p2.X - p1.X;
            float dy = p2.Y - p1.Y;
            return (float)Math.Sqrt(dx * dx + dy * dy);
        }

        /// <summary>
        /// True only when there are at least two vertices and every one of them, the last included,
        /// leaves as a curve; this selects round joins in ComputeOffsetPath.
        /// </summary>
        private bool IsAllCurves(Entity entity)
        {
            if (entity.VertexCount <= 1)
            {
                return false;
            }

            for (int i = 0; i < entity.VertexCount; i++)
            {
                Vertex vertex = entity.GetVertexAtPosition(i);
                if (!vertex.EgressType.IsCurve)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Walks each contour and returns a closed copy of the one with the largest estimate from
        /// CalculateContourAreaOptimized, which is its bounding-box area unless that is zero. If no
        /// contour qualifies, a copy of the whole path is returned, so the caller always owns a
        /// non-null path.
        /// </summary>
        private SKPath ExtractLargestContour(SKPath path)
        {
            // With forceClosed false, an open contour's length does not include a return to its
            // start; GetSegment below rebuilds each contour from start to end.
            using (SKPathMeasure measure = new SKPathMeasure(path, false, 1f))
            {
                // Starting at -1 means the first usable contour is kept even when its area is 0.
                double largestArea = -1;
                SKPath bestContour = null;

                try
                {
                    do
                    {
                        float contourLength = measure.Length;
                        // continue inside a do-while jumps to NextContour, so skipped contours
                        // still advance the measure.
                        if (contourLength <= MIN_CONTOUR_LENGTH)
                        {
                            continue;
                        }

                        using (SKPath tempContour = new SKPath())
                        {
                            if (!measure.GetSegment(0f, contourLength, tempContour, true))
                            {
                                continue;
                            }

                            // Closing makes the extracted copy a filled contour even when the
                            // measured segment ends short of its start.
                            tempContour.Close();
                            double area = CalculateContourAreaOptimized(tempContour, contourLength);

                            if (area > largestArea)
                            {
                                largestArea = area;
                                // The previous best is disposed before it is replaced, so only one
                                // kept copy is alive at a time.
                                bestContour?.Dispose();
                                bestContour = new SKPath(tempContour);
                            }
                        }
                    }
                    while (measure.NextContour());
                }
                catch (Exception e)
                {
                    // The partial result is disposed before rethrowing so it does not outlive the
                    // failure.
                    bestContour?.Dispose();
                    throw new InvalidOperationException($"Failed to extract contour: {e.Message}", e);
                }

                return bestContour ?? new SKPath(path);
            }
        }

        /// <summary>
        /// Uses the tight bounding-box area as the ranking measure. Only a box with zero width or
        /// height, such as a horizontal line, or an exception switches to the sampled shoelace
        /// area.
        /// </summary>
        private double CalculateContourAreaOptimized(SKPath contour, float length)
        {
            try
            {
                SKRect bounds = contour.ComputeTightBounds();
                double bboxArea = Math.Abs((double)bounds.Width * bounds.Height);

                return bboxArea > 0 ? bboxArea : CalculateContourAreaBySampling(contour, length);
            }
            catch (Exception)
            {
                return CalculateContourAreaBySampling(contour, length);
            }
        }

        /// <summary>
        /// Samples a fresh measure of the single contour and returns the absolute shoelace area, so
        /// winding direction does not matter.
        /// </summary>
        private double CalculateContourAreaBySampling(SKPath contour, float length)
        {
            using (SKPathMeasure measure = new SKPathMeasure(contour, false, 1f))
            {
                List<SKPoint> samples = SampleContourOptimized(measure, length);
                return Math.Abs(ComputeSignedArea(samples));
            }
        }

        /// <summary>
        /// length/4 is clamped to 32..128 samples, e.g. length 100 gives 25 and so 32, length 1000
        /// gives 250 and so 128. Positions from 0 to length inclusive give sampleCount + 1 points;
        /// on a closed contour the last repeats the first and adds nothing to the area sum.
        /// Distances the measure cannot resolve are skipped.
        /// </summary>
        private List<SKPoint> SampleContourOptimized(SKPathMeasure measure, float length)
        {
            int sampleCount = Math.Max(MIN_CONTOUR_SAMPLE_COUNT, Math.Min((int)(length / 4), 128));
            List<SKPoint> samples = new List<SKPoint>(sampleCount + 1);

            float step = length / sampleCount;
            for (int i = 0; i <= sampleCount; i++)
            {
                float distance = Math.Min(i * step, length);
                if (measure.GetPosition(distance, out SKPoint point))
                {
                    samples.Add(point);
                }
            }

            return samples;
        }

        /// <summary>
        /// Same walk as ExtractLargestContour, but contours are ranked by the absolute area of a
        /// polygon sampled along them, and the whole stroke outline is copied when none qualifies.
        /// </summary>
        private SKPath ExtractOuterContour(SKPath strokeOutline)
        {
            using (SKPathMeasure measure = new SKPathMeasure(strokeOutline, false, 1f))
            {
                double maxArea = -1;
                SKPath bestContour = null;

                try
                {
                    do
                    {
                        float len = measure.Length;
                        // Contours shorter than 0.001 are skipped; unlike ExtractLargestContour, a
                        // length exactly equal to the limit is kept.
                        if (len < MIN_CONTOUR_LENGTH)
                        {
                            continue;
                        }

                        using (SKPath tempContour = new SKPath())
                        {
                            if (!measure.GetSegment(0f, len, tempContour, true))
                            {
                                continue;
                            }

                            tempContour.Close();

                            // Samples the contour the measure is on now, so this must run before
                            // NextContour advances it.
                            List<SKPoint> polygon = SampleContourOptimized(measure, len);
                            double signedArea = ComputeSignedArea(polygon);
                            double absArea = Math.Abs(signedArea);

                            if (absArea > maxArea)
                            {
                                maxArea = absArea;
                                bestContour?.Dispose();
                                bestContour = new SKPath(tempContour);
                            }
                        }
                    }
                    while (measure.NextContour());
                }
                catch (Exception e)
                {
                    bestContour?.Dispose();
                    throw new InvalidOperationException($"Failed to extract outer contour: {e.Message}", e);
                }

                return bestContour ?? new SKPath(strokeOutline);
            }
        }

        /// <summary>
        /// Shoelace formula over the closed polygon, wrapping the last point back to the first; the
        /// sign follows the point order. Example: (0,0),(1,0),(1,1),(0,1) sums 0 + 1 + 1 + 0 = 2,
        /// giving 1. Fewer than three points give 0.
        /// </summary>
        private static double ComputeSignedArea(List<SKPoint> polygon)
        {
            if (polygon?.Count < 3)
            {
                return 0;
            }

            double area = 0;
            for (int i = 0; i < polygon.Count; i++)
            {
                SKPoint p1 = polygon[i];
                SKPoint p2 = polygon[(i + 1) % polygon.Count];
                // The products are formed in double, so large coordinates keep more precision than
                // float arithmetic would.
                area += (double)p1.X * p2.Y - (double)p2.X * p1.Y;
            }

            return 0.5 * area;
        }

        /// <summary>
        /// Clones the original, removes all its vertices and lets SKPathProcessor append new ones
        /// from the path. The processor compares the mode only with AllSmooth and Symmetric, so
        /// AutoDetect takes its straight-handle branches: lines become straight cubics with handles
        /// at 40% and 60%, quads and conics are elevated exactly, and cubics keep their handles.
        /// </summary>
        private Entity RebuildEntityFromSkPath(SKPath skPath, Entity originalEntity)
        {
            try
            {
                Entity cloned = (Entity)originalEntity.Clone(mSettings);
                ClearAllVertices(cloned);

                PreciseScaleCommand.SKPathProcessor processor = new PreciseScaleCommand.SKPathProcessor(
                    cloned,
                    pointTolerance: POINT_TOLERANCE,
                    conicSubdivisionLevel: CONIC_SUBDIVISION_LEVEL,
                    controlPointRatio: 0.33,
                    smoothnessFactor: 0.5,
                    vertexMode: VertexContinuityMode.AutoDetect,
                    cornerAngleThreshold: 120.0
                );

                processor.ProcessPath(skPath);
                // Z-order is copied from the original after the vertices are rebuilt.
                cloned.Zorder = originalEntity.Zorder;

                return cloned;
            }
            catch (Exception e)
            {
                throw new InvalidOperationException($"Failed to rebuild entity from path: {e.Message}", e);
            }
        }

        /// <summary>
        /// Deletes the vertex at position 0 repeatedly until the count reaches zero, leaving the
        /// clone with an empty outline.
        /// </summary>
        private static void ClearAllVertices(Entity entity)
        {
            while (entity.VertexCount > 0)
            {
                entity.DeleteVertex(entity.GetVertexAtPosition(0));
            }
        }

        /// <summary>
        /// Finds the group holding the original and adds the new entity's selection item to it; an
        /// original in no group leaves the new entity ungrouped. Exceptions are swallowed, so a
        /// grouping failure leaves the entity outside the group without failing the scale.
        /// </summary>
        private void PreserveGroupMembership(Entity originalEntity, Entity newEntity)
        {
            try
            {
                Group currentGroup = GroupHelper.GetGroupContainingEntity(mDrawing, originalEntity);
                currentGroup?.Add(newEntity.GetSelectionItem());
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Only MM is converted: 5 MM gives 5 × 0.03937008 ≈ 0.19685, while 0.25 with IN or INCHES
        /// stays 0.25. The sign is kept, so negative values offset inward.
        /// </summary>
        private double CalculateOffsetDistance()
        {
            return mUnit == "MM" ? mValue * MM_TO_INCHES : mValue;
        }

        /// <summary>
        /// Appends vertices to an entity while walking a Skia path's verbs in order. Every segment
        /// is added through AddCurve as a cubic, so straight lines become curves whose handles lie
        /// on the line unless a smoothing mode moves them.
        /// </summary>
        internal class SKPathProcessor
        {
            private readonly Entity _entity;
            /// <summary>
            /// A new end point closer than this to the last point is dropped.
            /// </summary>
            private readonly double _pointTolerance;
            private readonly int _conicSubdivisionLevel;
            /// <summary>
            /// Ratio and smoothness are multiplied together: 5 × smoothness × ratio sets smooth
            /// handle lengths, and ratio × smoothness sets replacement handles in ProcessCubic.
            /// </summary>
            private readonly double _controlPointRatio;
            private readonly double _smoothnessFactor;
            /// <summary>
            /// Only AllSmooth and Symmetric are tested; any other mode uses the straight-handle
            /// branches.
            /// </summary>
            private readonly VertexContinuityMode _vertexMode;
            /// <summary>
            /// Interior angle in degrees below which a joint between two lines counts as sharp; 180
            /// means going straight through.
            /// </summary>
            private readonly double _cornerAngleThreshold;

            /// <summary>
            /// End of the last emitted segment, where the next segment starts. Skipped tiny pieces
            /// do not move it, which keeps the chain of segments connected.
            /// </summary>
            private PointF _lastPoint;
            /// <summary>
            /// Start of the current contour, used by ProcessClose to measure the closing gap.
            /// </summary>
            private PointF _firstPoint;
            /// <summary>
            /// Start of the previous line; only ProcessLine updates it. A default PointF is Empty,
            /// and a real point at (0,0) also reads as Empty, so such a point is treated as having
            /// no previous line.
            /// </summary>
            private PointF _prevPoint;
            /// <summary>
            /// _hasLast and _started are set together by ProcessMove; segment verbs before any move
            /// are ignored.
            /// </summary>
            private bool _hasLast = false;
            private bool _started = false;

            /// <summary>
            /// The subdivision level is raised to at least 1, so every conic is split into at least
            /// two quads; a null entity throws ArgumentNullException.
            /// </summary>
            public SKPathProcessor(
                Entity entity,
                double pointTolerance,
                int conicSubdivisionLevel,
                double controlPointRatio,
                double smoothnessFactor,
                VertexContinuityMode vertexMode,
                double cornerAngleThreshold = 45.0)
            {
                _entity = entity ?? throw new ArgumentNullException(nameof(entity));
                _pointTolerance = pointTolerance;
                _conicSubdivisionLevel = Math.Max(1, conicSubdivisionLevel);
                _controlPointRatio = controlPointRatio;
                _smoothnessFactor = smoothnessFactor;
                _vertexMode = vertexMode;
                _cornerAngleThreshold = cornerAngleThreshold;
            }

            /// <summary>
            /// Measures the turn angle between the incoming and outgoing unit vectors; 180 minus
            /// that is the interior angle at current. Example with threshold 120: a 90° turn gives
            /// 90 &lt; 120, so the joint is sharp; a 30° turn gives 150, so it is not. Segments
            /// shorter than 0.001 never form a sharp corner.
            /// </summary>
            private bool IsSharpCorner(PointF prev, PointF current, PointF next)
            {
                float dx1 = current.X - prev.X;
                float dy1 = current.Y - prev.Y;
                float dx2 = next.X - current.X;
                float dy2 = next.Y - current.Y;

                float len1 = (float)Math.Sqrt(dx1 * dx1 + dy1 * dy1);
                float len2 = (float)Math.Sqrt(dx2 * dx2 + dy2 * dy2);

                if (len1 < MIN_CONTOUR_LENGTH || len2 < MIN_CONTOUR_LENGTH)
                {
                    return false;
                }

                dx1 /= len1;
                dy1 /= len1;
                dx2 /= len2;
                dy2 /= len2;

                float dotProduct = dx1 * dx2 + dy1 * dy2;
                // Rounding can push the dot product of unit vectors slightly past ±1, where Acos
                // would return NaN.
                dotProduct = Math.Max(-1.0f, Math.Min(1.0f, dotProduct));

                float angleRad = (float)Math.Acos(dotProduct);
                float angleDeg = angleRad * 180f / (float)Math.PI;

                return (180f - angleDeg) < _cornerAngleThreshold;
            }

            /// <summary>
            /// Computes the two handles of the cubic from p1 to p2 using centripetal Catmull-Rom
            /// tangents, with knot gaps equal to the square root of each chord length. Only the
            /// tangents' directions survive: both handles get length d2 × 5 × smoothness × ratio,
            /// shortened for chords under 1, then scaled together so neither exceeds 0.4 × d2. With
            /// ratio 0.33 and smoothness 0.5, 0.825 × d2 is over the cap, so both end at 0.4 × d2.
            /// </summary>
            private (PointF controlOut, PointF controlIn) CalculateCentripetalCatmullRom(
                PointF p0, PointF p1, PointF p2, PointF p3,
                float controlRatio, float smoothnessFactor)
            {
                float d1 = (float)Math.Sqrt((p1.X - p0.X) * (p1.X - p0.X) + (p1.Y - p0.Y) * (p1.Y - p0.Y));
                float d2 = (float)Math.Sqrt((p2.X - p1.X) * (p2.X - p1.X) + (p2.Y - p1.Y) * (p2.Y - p1.Y));
                float d3 = (float)Math.Sqrt((p3.X - p2.X) * (p3.X - p2.X) + (p3.Y - p2.Y) * (p3.Y - p2.Y));

                // Flooring the distances keeps every knot gap positive, so the tangent divisions
                // below cannot divide by zero.
                if (d1 < 0.0001f) d1 = 0.0001f;
                if (d2 < 0.0001f) d2 = 0.0001f;
                if (d3 < 0.0001f) d3 = 0.0001f;

                float t0 = 0;
                float t1 = t0 + (float)Math.Pow(d1, 0.5);
                float t2 = t1 + (float)Math.Pow(d2, 0.5);
                float t3 = t2 + (float)Math.Pow(d3, 0.5);

                float m1x = (p2.X - p0.X) / (t2 - t0);
                float m1y = (p2.Y - p0.Y) / (t2 - t0);
                float m2x = (p3.X - p1.X) / (t3 - t1);
                float m2y = (p3.Y - p1.Y) / (t3 - t1);

                m1x = m1x * (t2 - t1);
                m1y = m1y * (t2 - t1);
                m2x = m2x * (t2 - t1);
                m2y = m2y * (t2 - t1);

                float baseRatio = 5.0f * smoothnessFactor * controlRatio;

                float m1Length = (float)Math.Sqrt(m1x * m1x + m1y * m1y);
                float m2Length = (float)Math.Sqrt(m2x * m2x + m2y * m2y);

                float finalRatio = baseRatio;

                // Chords shorter than 1 get the factor max(0.65, 0.85 × d2 + 0.15), e.g. d2 0.5
                // gives 0.575 and so 0.65, and d2 0.9 gives 0.915.
                if (d2 < 1.0f)
                {
                    float shortSegmentFactor = Math.Max(0.65f, 0.85f * d2 + 0.15f);
                    finalRatio *= shortSegmentFactor;
                }

                float adjustedLength1 = d2 * finalRatio;
                float adjustedLength2 = d2 * finalRatio;

                // A near-zero tangent, e.g. when p0 and p2 coincide, falls back to the direction
                // of the p1-to-p2 chord; the same holds for the second tangent when p1 and p3
                // coincide.
                if (m1Length > 0.0001f)
                {
                    m1x = m1x / m1Length * adjustedLength1;
                    m1y = m1y / m1Length * adjustedLength1;
                }
                else
                {
                    m1x = (p2.X - p1.X) / d2 * adjustedLength1;
                    m1y = (p2.Y - p1.Y) / d2 * adjustedLength1;
                }
                if (m2Length > 0.0001f)
                {
                    m2x = m2x / m2Length * adjustedLength2;
                    m2y = m2y / m2Length * adjustedLength2;
                }
                else
                {
                    m2x = (p2.X - p1.X) / d2 * adjustedLength2;
                    m2y = (p2.Y - p1.Y) / d2 * adjustedLength2;
                }

                PointF controlOut = new PointF(p1.X + m1x, p1.Y + m1y);
                PointF controlIn = new PointF(p2.X - m2x, p2.Y - m2y);

                float maxControlDistanceRatio = 0.4f;
                float outControlLength = (float)Math.Sqrt((controlOut.X - p1.X) * (controlOut.X - p1.X) + (controlOut.Y - p1.Y) * (controlOut.Y - p1.Y));
                float inControlLength = (float)Math.Sqrt((controlIn.X - p2.X) * (controlIn.X - p2.X) + (controlIn.Y - p2.Y) * (controlIn.Y - p2.Y));
                float outRatio = outControlLength / d2;
                float inRatio = inControlLength / d2;

                // Both handles are scaled by the same factor, 0.4 divided by the larger ratio, so
                // their proportion is kept while the longer one is capped at 0.4 × d2.
                if (outRatio > maxControlDistanceRatio || inRatio > maxControlDistanceRatio)
                {
                    float scaleFactor = Math.Max(outRatio, inRatio);
                    float targetLength = maxControlDistanceRatio / scaleFactor;

                    float adjustedOutLength = outControlLength * targetLength;
                    float adjustedInLength = inControlLength * targetLength;

                    if (outControlLength > 0.0001f)
                    {
                        float dirOutX = (controlOut.X - p1.X) / outControlLength;
                        float dirOutY = (controlOut.Y - p1.Y) / outControlLength;
                        controlOut = new PointF(p1.X + dirOutX * adjustedOutLength, p1.Y + dirOutY * adjustedOutLength);
                    }
                    if (inControlLength > 0.0001f)
                    {
                        float dirInX = (controlIn.X - p2.X) / inControlLength;
                        float dirInY = (controlIn.Y - p2.Y) / inControlLength;
                        controlIn = new PointF(p2.X + dirInX * adjustedInLength, p2.Y + dirInY * adjustedInLength);
                    }
                }

                return (controlOut, controlIn);
            }

            /// <summary>
            /// Walks the path with a raw iterator, which reports each verb with its stored points
            /// and adds no implicit closing lines, and hands each verb to ProcessVerb in order. Any
            /// failure is wrapped in InvalidOperationException; a null or empty path adds nothing.
            /// </summary>
            public void ProcessPath(SKPath skPath)
            {
                if (skPath?.IsEmpty ?? true)
                {
                    return;
                }

                using (SKPath.RawIterator iterator = skPath.CreateRawIterator())
                {
                    // Four points is the most any verb returns (a cubic), and the array is reused
                    // for every verb.
                    SKPoint[] pts = new SKPoint[4];

                    try
                    {
                        SKPathVerb verb;
                        while ((verb = iterator.Next(pts)) != SKPathVerb.Done)
                        {
                            ProcessVerb(verb, pts, iterator);
                        }
                    }
                    catch (Exception e)
                    {
                        throw new InvalidOperationException($"Failed to process path: {e.Message}", e);
                    }
                }
            }

            /// <summary>
            /// Points follow Skia's layout, where pts[0] is the previous end point for segment
            /// verbs: lines read pts[1], quads and conics pts[0] to pts[2], and cubics pts[0] to
            /// pts[3]. Close uses no points, and verbs not listed here are ignored.
            /// </summary>
            private void ProcessVerb(SKPathVerb verb, SKPoint[] pts, SKPath.RawIterator iterator)
            {
                switch (verb)
                {
                    case SKPathVerb.Move:
                        ProcessMove(pts[0]);
                        break;
                    case SKPathVerb.Line:
                        ProcessLine(pts[1]);
                        break;
                    case SKPathVerb.Quad:
                        ProcessQuad(pts);
                        break;
                    case SKPathVerb.Conic:
                        ProcessConic(pts, iterator.ConicWeight());
                        break;
                    case SKPathVerb.Cubic:
                        ProcessCubic(pts);
                        break;
                    case SKPathVerb.Close:
                        ProcessClose();
                        break;
                }
            }

            /// <summary>
            /// Starts a contour: records its first point and appends a vertex with no ingress and a
            /// curve egress. _prevPoint is not reset, so the first line of a later contour still
            /// sees the previous contour's point.
            /// </summary>
            private void ProcessMove(SKPoint point)
            {
                PointF currentPoint = new PointF(point.X, point.Y);
                _firstPoint = currentPoint;

                Vertex vertex = new Vertex(_entity, currentPoint.X, currentPoint.Y)
                {
                    IngressType = VertexType.None,
                    EgressType = VertexType.Curve
                };

                _entity.AddVertex(vertex);
                _lastPoint = currentPoint;
                _hasLast = true;
                _started = true;
            }

            /// <summary>
            /// Appends one cubic for a straight line from _lastPoint. A line ending within the
            /// point tolerance of _lastPoint is dropped without moving _lastPoint. In the smoothing
            /// modes the handles come from corner detection or Catmull-Rom; otherwise they lie on
            /// the line.
            /// </summary>
            private void ProcessLine(SKPoint point)
            {
                if (!_started)
                {
                    return;
                }

                PointF currentPoint = new PointF(point.X, point.Y);

                if (_hasLast && CalculateDistance(_lastPoint, currentPoint) < _pointTolerance)
                {
                    return;
                }

                PointF cp1, cp2;

                PointF startPt = _lastPoint;
                PointF endPt = currentPoint;
                bool hasSharpCorner = false;

                // The sharp-corner test needs the start of the previous line; without one, the
                // first line counts as smooth.
                if (!_prevPoint.IsEmpty)
                {
                    hasSharpCorner = IsSharpCorner(_prevPoint, startPt, endPt);
                }

                if (_vertexMode == VertexContinuityMode.AllSmooth || _vertexMode == VertexContinuityMode.Symmetric)
                {
                    // At a sharp corner both handles stay on the segment at cornerRatio of its
                    // length, clamped to 0.18–0.45. With ratio 0.33 that is 0.297, so a line from
                    // (0,0) to (10,0) gets handles at (2.97,0) and (7.03,0), and the corner stays
                    // pointed.
                    if (hasSharpCorner && !_prevPoint.IsEmpty)
                    {
                        float segmentLength = (float)Math.Sqrt((endPt.X - startPt.X) * (endPt.X - startPt.X) + (endPt.Y - startPt.Y) * (endPt.Y - startPt.Y));

                        float cornerRatio = (float)_controlPointRatio * 0.9f;
                        cornerRatio = Math.Max(0.18f, cornerRatio);
                        cornerRatio = Math.Min(0.45f, cornerRatio);

                        float dirPrevX = startPt.X - _prevPoint.X;
                        float dirPrevY = startPt.Y - _prevPoint.Y;
                        float dirPrevLen = (float)Math.Sqrt(dirPrevX * dirPrevX + dirPrevY * dirPrevY);

                        float dirNextX = endPt.X - startPt.X;
                        float dirNextY = endPt.Y - startPt.Y;
                        float dirNextLen = (float)Math.Sqrt(dirNextX * dirNextX + dirNextY * dirNextY);

                        if (dirPrevLen > MIN_CONTOUR_LENGTH && dirNextLen > MIN_CONTOUR_LENGTH)
                        {
                            dirPrevX /= dirPrevLen;
                            dirPrevY /= dirPrevLen;
                            dirNextX /= dirNextLen;
                            dirNextY /= dirNextLen;

                            float ctrlLength = segmentLength * cornerRatio;
                            cp1 = new PointF(startPt.X + dirNextX * ctrlLength, startPt.Y + dirNextY * ctrlLength);

                            float ctrlLengthNext = segmentLength * cornerRatio;
                            cp2 = new PointF(endPt.X - dirNextX * ctrlLengthNext, endPt.Y - dirNextY * ctrlLengthNext);
                        }
                        else
                        {
                            float dx = (endPt.X - startPt.X) / segmentLength;
                            float dy = (endPt.Y - startPt.Y) / segmentLength;

                            float ctrlLength1 = segmentLength * cornerRatio;
                            float ctrlLength2 = segmentLength * cornerRatio;

                            cp1 = new PointF(startPt.X + dx * ctrlLength1, startPt.Y + dy * ctrlLength1);
                            cp2 = new PointF(endPt.X - dx * ctrlLength2, endPt.Y - dy * ctrlLength2);
                        }
                    }
                    else if (_prevPoint.IsEmpty)
                    {
                        // With no previous line, extra points half a segment before the start and
                        // after the end make the Catmull-Rom tangents follow the segment itself.
                        PointF prevPoint = new PointF(startPt.X - (endPt.X - startPt.X) * 0.5f, startPt.Y - (endPt.Y - startPt.Y) * 0.5f);
                        PointF currPoint = startPt;
                        PointF nextPoint = endPt;
                        PointF nextNextPoint = new PointF(endPt.X + (endPt.X - startPt.X) * 0.5f, endPt.Y + (endPt.Y - startPt.Y) * 0.5f);

                        (PointF controlOut, PointF controlIn) = CalculateCentripetalCatmullRom(prevPoint, currPoint, nextPoint, nextNextPoint, (float)_controlPointRatio, (float)_smoothnessFactor);

                        cp1 = controlOut;
                        cp2 = controlIn;
                    }
                    else
                    {
                        // Between two lines, the previous start and the end pushed half a segment
                        // further feed Catmull-Rom. Afterwards, the entity's current last vertex
                        // has its ingress handle re-aimed along the chord from the previous start
                        // to the new end, so the joint's tangent follows its neighbours.
                        PointF prevPoint = _prevPoint;
                        PointF currPoint = startPt;
                        PointF nextPoint = endPt;

                        float nextSegmentDx = nextPoint.X - currPoint.X;
                        float nextSegmentDy = nextPoint.Y - currPoint.Y;
                        float nextSegmentLength = (float)Math.Sqrt(nextSegmentDx * nextSegmentDx + nextSegmentDy * nextSegmentDy);

                        PointF nextNextPoint;
                        if (nextSegmentLength > MIN_CONTOUR_LENGTH)
                        {
                            nextNextPoint = new PointF(
                                nextPoint.X + (nextSegmentDx / nextSegmentLength) * nextSegmentLength * 0.5f,
                                nextPoint.Y + (nextSegmentDy / nextSegmentLength) * nextSegmentLength * 0.5f);
                        }
                        else
                        {
                            // A near-zero segment gets a point 0.1 to the right as its fourth
                            // Catmull-Rom input.
                            nextNextPoint = new PointF(nextPoint.X + 0.1f, nextPoint.Y);
                        }

                        (PointF controlOut, PointF controlIn) = CalculateCentripetalCatmullRom(prevPoint, currPoint, nextPoint, nextNextPoint, (float)_controlPointRatio, (float)_smoothnessFactor);

                        cp1 = controlOut;
                        cp2 = controlIn;

                        float dirNextX = nextPoint.X - prevPoint.X;
                        float dirNextY = nextPoint.Y - prevPoint.Y;
                        float dirNextLen = (float)Math.Sqrt(dirNextX * dirNextX + dirNextY * dirNextY);
                        // When the previous start and the new end nearly coincide, the direction
                        // falls back to the current segment.
                        float normalizedDirX = dirNextLen > MIN_CONTOUR_LENGTH ? dirNextX / dirNextLen : (nextPoint.X - currPoint.X) / nextSegmentLength;
                        float normalizedDirY = dirNextLen > MIN_CONTOUR_LENGTH ? dirNextY / dirNextLen : (nextPoint.Y - currPoint.Y) / nextSegmentLength;

                        float cp1DistToStart = (float)Math.Sqrt((cp1.X - currPoint.X) * (cp1.X - currPoint.X) + (cp1.Y - currPoint.Y) * (cp1.Y - currPoint.Y));
                        float cp1DistRatio = cp1DistToStart / nextSegmentLength;

                        if (_entity.VertexCount > 0)
                        {
                            Vertex prevVertex = _entity.GetVertexAtPosition(_entity.VertexCount - 1);
                            if (prevVertex != null && prevVertex.IngressControlPoint != null)
                            {
                                float newIngressLength;
                                // Symmetric mode averages the two handle lengths and caps the
                                // result at 0.45 of the shorter neighbouring segment. Example:
                                // previous 10, next 4, cp1 at 1.6 (share 0.4) gives (4 + 1.6) / 2
                                // = 2.8, capped to 1.8. That length is also reused for cp1 below.
                                if (_vertexMode == VertexContinuityMode.Symmetric)
                                {
                                    float prevSegmentDx = currPoint.X - prevPoint.X;
                                    float prevSegmentDy = currPoint.Y - prevPoint.Y;
                                    float prevSegmentLength = (float)Math.Sqrt(prevSegmentDx * prevSegmentDx + prevSegmentDy * prevSegmentDy);
                                    float symmetricCtrlLength = (prevSegmentLength * cp1DistRatio + cp1DistToStart) / 2;
                                    float maxAllowedLength1 = prevSegmentLength * 0.45f;
                                    float maxAllowedLength2 = nextSegmentLength * 0.45f;
                                    float actualMaxAllowedLength = Math.Min(maxAllowedLength1, maxAllowedLength2);
                                    if (symmetricCtrlLength > actualMaxAllowedLength)
                                    {
                                        symmetricCtrlLength = actualMaxAllowedLength;
                                    }
                                    newIngressLength = symmetricCtrlLength;
                                    cp1DistToStart = symmetricCtrlLength;
                                }
                                else
                                {
                                    // Otherwise the ingress length applies the outgoing handle's
                                    // share of its segment to the previous segment, capped at 0.45
                                    // of it, and cp1 keeps its Catmull-Rom position.
                                    float prevSegmentDx = currPoint.X - prevPoint.X;
                                    float prevSegmentDy = currPoint.Y - prevPoint.Y;
                                    float prevSegmentLength = (float)Math.Sqrt(prevSegmentDx * prevSegmentDx + prevSegmentDy * prevSegmentDy);
                                    newIngressLength = prevSegmentLength * cp1DistRatio;
                                    float maxAllowedLength = prevSegmentLength * 0.45f;
                                    if (newIngressLength > maxAllowedLength)
                                    {
                                        newIngressLength = maxAllowedLength;
                                    }
                                }

                                prevVertex.IngressControlPoint.Position = new PointF(
                                    currPoint.X - normalizedDirX * newIngressLength,
                                    currPoint.Y - normalizedDirY * newIngressLength);
                            }
                        }

                        // Putting cp1 on the same direction and at the same length as the re-aimed
                        // ingress handle makes the two handles at the joint collinear and equally
                        // long.
                        if (_vertexMode == VertexContinuityMode.Symmetric)
                        {
                            if (_entity.VertexCount > 0)
                            {
                                cp1 = new PointF(
                                    currPoint.X + normalizedDirX * cp1DistToStart,
                                    currPoint.Y + normalizedDirY * cp1DistToStart);
                            }
                        }
                    }
                }
                else
                {
                    // Outside the smoothing modes the line stays straight: the handles sit on it
                    // at ratio and 1 - ratio, with ratio at least 0.4. With 0.33, a line from
                    // (0,0) to (10,0) gets (4,0) and (6,0).
                    float ratio = Math.Max(0.4f, (float)_controlPointRatio);
                    cp1 = new PointF(startPt.X + (endPt.X - startPt.X) * ratio, startPt.Y + (endPt.Y - startPt.Y) * ratio);
                    cp2 = new PointF(startPt.X + (endPt.X - startPt.X) * (1 - ratio), startPt.Y + (endPt.Y - startPt.Y) * (1 - ratio));
                }

                // The start passed is _lastPoint, so the segment joins the previous end even when
                // a skipped tiny piece lay between them.
                _entity.AddCurve(startPt, cp1, cp2, endPt);

                // In the smoothing modes, the last vertex is marked with curve ingress and the one
                // before it with curve egress.
                if (_vertexMode == VertexContinuityMode.AllSmooth || _vertexMode == VertexContinuityMode.Symmetric)
                {
                    if (_entity.VertexCount > 0)
                    {
                        Vertex endVertex = _entity.GetVertexAtPosition(_entity.VertexCount - 1);
                        if (endVertex != null)
                        {
                            endVertex.IngressType = VertexType.Curve;
                        }
                    }

                    if (_entity.VertexCount > 1)
                    {
                        Vertex startVertex = _entity.GetVertexAtPosition(_entity.VertexCount - 2);
                        if (startVertex != null)
                        {
                            startVertex.EgressType = VertexType.Curve;
                        }
                    }
                }

                // _prevPoint moves only here, so quads, conics and cubics do not update it, and a
                // later line's corner test uses the start of the last line.
                _prevPoint = _lastPoint;
                _lastPoint = currentPoint;
                _hasLast = true;
            }

            /// <summary>
            /// Converts the quadratic to the equal cubic by degree elevation, with handles two
            /// thirds of the way from each end toward the control point. Example: (0,0),(3,3),(6,0)
            /// gives handles (2,2) and (4,2). The curve is added from _lastPoint, which differs
            /// from pts[0] only after a skipped tiny line.
            /// </summary>
            private void ProcessQuad(SKPoint[] pts)
            {
                if (!_started || !_hasLast)
                {
                    return;
                }

                PointF startPt = new PointF(pts[0].X, pts[0].Y);
                PointF controlPt = new PointF(pts[1].X, pts[1].Y);
                PointF endPt = new PointF(pts[2].X, pts[2].Y);

                PointF cp1 = new PointF(startPt.X + ((2f / 3f) * (controlPt.X - startPt.X)), startPt.Y + ((2f / 3f) * (controlPt.Y - startPt.Y)));
                PointF cp2 = new PointF(endPt.X + ((2f / 3f) * (controlPt.X - endPt.X)), endPt.Y + ((2f / 3f) * (controlPt.Y - endPt.Y)));

                _entity.AddCurve(_lastPoint, cp1, cp2, endPt);
                _lastPoint = endPt;
                _hasLast = true;
            }

            /// <summary>
            /// Splits the weighted conic into 2^level quadratics, 4 with level 2, giving 9 points
            /// where neighbours share ends, and elevates each quadratic to a cubic as ProcessQuad
            /// does. Pieces shorter than the tolerance are skipped without moving _lastPoint. If
            /// the split throws, the conic becomes one straight line to its end point.
            /// </summary>
            private void ProcessConic(SKPoint[] pts, float weight)
            {
                if (!_started || !_hasLast)
                {
                    return;
                }

                try
                {
                    SKPath.ConvertConicToQuads(pts[0], pts[1], pts[2], weight, out SKPoint[] quads, _conicSubdivisionLevel);

                    // Each quad uses points i, i+1 and i+2, and the next one starts at i+2, so the
                    // loop steps by two.
                    for (int i = 0; i + 2 < quads.Length; i += 2)
                    {
                        PointF startPt = new PointF(quads[i].X, quads[i].Y);
                        PointF controlPt = new PointF(quads[i + 1].X, quads[i + 1].Y);
                        PointF endPt = new PointF(quads[i + 2].X, quads[i + 2].Y);

                        if (CalculateDistance(startPt, endPt) < _pointTolerance)
                        {
                            continue;
                        }

                        PointF cp1 = new PointF(startPt.X + ((2f / 3f) * (controlPt.X - startPt.X)), startPt.Y + ((2f / 3f) * (controlPt.Y - startPt.Y)));
                        PointF cp2 = new PointF(endPt.X + ((2f / 3f) * (controlPt.X - endPt.X)), endPt.Y + ((2f / 3f) * (controlPt.Y - endPt.Y)));

                        _entity.AddCurve(_lastPoint, cp1, cp2, endPt);
                        _lastPoint = endPt;
                    }
                }
                catch (Exception)
                {
                    // ProcessLine updates the point state itself, so the method returns before the
                    // _hasLast assignment below.
                    ProcessLine(pts[2]);
                    return;
                }

                _hasLast = true;
            }

            /// <summary>
            /// Adds the cubic from _lastPoint and keeps Skia's handles, since a ratio of 1 leaves
            /// each handle where it is. If either handle is shorter than 0.01, both are replaced by
            /// points on the chord at ratio × smoothness and its complement, 0.165 and 0.835 with
            /// ratio 0.33 and smoothness 0.5.
            /// </summary>
            private void ProcessCubic(SKPoint[] pts)
            {
                if (!_started || !_hasLast)
                {
                    return;
                }

                PointF startPt = _lastPoint;
                PointF c1Pt = new PointF(pts[1].X, pts[1].Y);
                PointF c2Pt = new PointF(pts[2].X, pts[2].Y);
                PointF endPt = new PointF(pts[3].X, pts[3].Y);

                float tangentStart1X = c1Pt.X - startPt.X;
                float tangentStart1Y = c1Pt.Y - startPt.Y;
                float tangentEnd2X = c2Pt.X - endPt.X;
                float tangentEnd2Y = c2Pt.Y - endPt.Y;

                float tangentStart1Length = (float)Math.Sqrt(tangentStart1X * tangentStart1X + tangentStart1Y * tangentStart1Y);
                float tangentEnd2Length = (float)Math.Sqrt(tangentEnd2X * tangentEnd2X + tangentEnd2Y * tangentEnd2Y);

                if (tangentStart1Length < 0.01f || tangentEnd2Length < 0.01f)
                {
                    float autoLength = (float)_controlPointRatio * (float)_smoothnessFactor;
                    c1Pt = new PointF(startPt.X + (endPt.X - startPt.X) * autoLength, startPt.Y + (endPt.Y - startPt.Y) * autoLength);
                    c2Pt = new PointF(startPt.X + (endPt.X - startPt.X) * (1 - autoLength), startPt.Y + (endPt.Y - startPt.Y) * (1 - autoLength));
                }
                else
                {
                    float ratio = 1f;
                    c1Pt = new PointF(startPt.X + tangentStart1X * ratio, startPt.Y + tangentStart1Y * ratio);
                    c2Pt = new PointF(endPt.X + tangentEnd2X * ratio, endPt.Y + tangentEnd2Y * ratio);
                }

                _entity.AddCurve(startPt, c1Pt, c2Pt, endPt);
                _lastPoint = endPt;
                _hasLast = true;
            }

            /// <summary>
            /// Finishes the contour. With a gap above the tolerance, closing handles are computed
            /// and stored before closing. Without one, the smoothing modes try to line up the
            /// handles at the joint between the last and first vertex, and any other mode just
            /// closes. Exceptions from Close are swallowed.
            /// </summary>
            private void ProcessClose()
            {
                // With no last point the gap counts as 0, and the no-gap branch runs.
                float closingDistance = _hasLast ? CalculateDistance(_lastPoint, _firstPoint) : 0f;
                if (_hasLast && closingDistance > _pointTolerance)
                {
                    PointF startPt = _lastPoint;
                    PointF endPt = _firstPoint;
                    PointF closeCp1, closeCp2;

                    if (_vertexMode == VertexContinuityMode.AllSmooth || _vertexMode == VertexContinuityMode.Symmetric)
                    {
                        // Handles point from the previous line start, or the last point, toward
                        // the second vertex. Their lengths are 5 × smoothness × ratio (0.825 with
                        // 0.5 and 0.33) times that distance and times the gap.
                        if (_entity.VertexCount > 1)
                        {
                            Vertex firstVertex = _entity.GetVertexAtPosition(1);
                            PointF secondVertexPosition = firstVertex.Position;
                            PointF lastVertexPosition = _prevPoint.IsEmpty ? startPt : _prevPoint;

                            float smoothingFactor = 5.0f * (float)_smoothnessFactor * (float)_controlPointRatio;

                            float directionX = secondVertexPosition.X - lastVertexPosition.X;
                            float directionY = secondVertexPosition.Y - lastVertexPosition.Y;
                            float directionLength = (float)Math.Sqrt(directionX * directionX + directionY * directionY);

                            float segmentLength = (float)Math.Sqrt((endPt.X - startPt.X) * (endPt.X - startPt.X) + (endPt.Y - startPt.Y) * (endPt.Y - startPt.Y));

                            float normalizedDirX = directionLength > MIN_CONTOUR_LENGTH ? directionX / directionLength : (endPt.X - startPt.X) / segmentLength;
                            float normalizedDirY = directionLength > MIN_CONTOUR_LENGTH ? directionY / directionLength : (endPt.Y - startPt.Y) / segmentLength;

                            float controlLength1 = directionLength * smoothingFactor;
                            float controlLength2 = segmentLength * smoothingFactor;

                            closeCp1 = new PointF(startPt.X + normalizedDirX * controlLength1, startPt.Y + normalizedDirY * controlLength1);
                            closeCp2 = new PointF(endPt.X - normalizedDirX * controlLength2, endPt.Y - normalizedDirY * controlLength2);
                        }
                        else
                        {
                            // A single vertex has no neighbour to aim at, so the handles sit on
                            // the closing chord at ratio and 1 - ratio.
                            float defaultRatio = (float)_controlPointRatio;
                            closeCp1 = new PointF(startPt.X + (endPt.X - startPt.X) * defaultRatio, startPt.Y + (endPt.Y - startPt.Y) * defaultRatio);
                            closeCp2 = new PointF(startPt.X + (endPt.X - startPt.X) * (1 - defaultRatio), startPt.Y + (endPt.Y - startPt.Y) * (1 - defaultRatio));
                        }
                    }
                    else
                    {
                        // Outside the smoothing modes the handles stay on the closing chord, at
                        // ratio and 1 - ratio with ratio at least 0.3; last (10,0) to first (0,0)
                        // with 0.33 gives (6.7,0) and (3.3,0).
                        float ratio = Math.Max(0.3f, (float)_controlPointRatio);
                        closeCp1 = new PointF(startPt.X + (endPt.X - startPt.X) * ratio, startPt.Y + (endPt.Y - startPt.Y) * ratio);
                        closeCp2 = new PointF(startPt.X + (endPt.X - startPt.X) * (1 - ratio), startPt.Y + (endPt.Y - startPt.Y) * (1 - ratio));
                    }

                    // closeCp2 becomes the last vertex's ingress handle and closeCp1 the egress
                    // handle of the vertex at the last position after Close. This branch returns
                    // even if Close throws.
                    if (_entity.VertexCount > 0)
                    {
                        Vertex lastVertex = _entity.GetVertexAtPosition(_entity.VertexCount - 1);
                        lastVertex.EgressType = VertexType.None;
                        lastVertex.EgressControlPoint = null;
                        lastVertex.IngressType = VertexType.Curve;
                        if (lastVertex.IngressControlPoint == null)
                        {
                            lastVertex.IngressControlPoint = new ControlVertex(lastVertex, closeCp2.X, closeCp2.Y);
                        }
                        else
                        {
                            lastVertex.IngressControlPoint.Position = closeCp2;
                        }
                        try
                        {
                            _entity.Close();
                            Vertex firstVertex = _entity.GetVertexAtPosition(_entity.VertexCount - 1);
                            firstVertex.EgressType = VertexType.Curve;
                            if (firstVertex.EgressControlPoint == null)
                            {
                                firstVertex.EgressControlPoint = new ControlVertex(firstVertex, closeCp1.X, closeCp1.Y);
                            }
                            else
                            {
                                firstVertex.EgressControlPoint.Position = closeCp1;
                            }
                        }
                        catch (Exception)
                        {
                        }
                        return;
                    }
                }

                // With no gap, the handles around the joint are re-aimed along the average of the
                // last vertex's ingress direction and the first vertex's egress direction.
                if (_vertexMode == VertexContinuityMode.AllSmooth || _vertexMode == VertexContinuityMode.Symmetric)
                {
                    if (_entity.VertexCount > 1)
                    {
                        try
                        {
                            Vertex lastVertex = _entity.GetVertexAtPosition(_entity.VertexCount - 1);
                            Vertex firstVertex = _entity.GetVertexAtPosition(0);

                            if (lastVertex != null && firstVertex != null &&
                                lastVertex.IngressControlPoint != null &&
                                firstVertex.EgressControlPoint != null)
                            {
                                PointF lastVertexPosition = lastVertex.Position;
                                PointF firstVertexPosition = firstVertex.Position;
                                PointF lastIngressControl = lastVertex.IngressControlPoint.Position;
                                PointF firstEgressControl = firstVertex.EgressControlPoint.Position;

                                float ingressDeltaX = lastVertexPosition.X - lastIngressControl.X;
                                float ingressDeltaY = lastVertexPosition.Y - lastIngressControl.Y;
                                float ingressLength = (float)Math.Sqrt(ingressDeltaX * ingressDeltaX + ingressDeltaY * ingressDeltaY);

                                float egressDeltaX = firstEgressControl.X - firstVertexPosition.X;
                                float egressDeltaY = firstEgressControl.Y - firstVertexPosition.Y;
                                float egressLength = (float)Math.Sqrt(egressDeltaX * egressDeltaX + egressDeltaY * egressDeltaY);

                                // Both handles need length before their directions can be
                                // normalised; directions that cancel to nearly zero when averaged
                                // also skip this smoothing.
                                if (ingressLength > MIN_CONTOUR_LENGTH && egressLength > MIN_CONTOUR_LENGTH)
                                {
                                    ingressDeltaX /= ingressLength;
                                    ingressDeltaY /= ingressLength;
                                    egressDeltaX /= egressLength;
                                    egressDeltaY /= egressLength;

                                    float dirX = (ingressDeltaX + egressDeltaX) / 2;
                                    float dirY = (ingressDeltaY + egressDeltaY) / 2;
                                    float dirLength = (float)Math.Sqrt(dirX * dirX + dirY * dirY);

                                    if (dirLength > MIN_CONTOUR_LENGTH)
                                    {
                                        dirX /= dirLength;
                                        dirY /= dirLength;

                                        Vertex lastLastVertex = _entity.GetVertexAtPosition(_entity.VertexCount - 2);
                                        float lengthForIngress, lengthForEgress;

                                        if (lastLastVertex != null)
                                        {
                                            float prevSegmentDirX = lastVertexPosition.X - lastLastVertex.Position.X;
                                            float prevSegmentDirY = lastVertexPosition.Y - lastLastVertex.Position.Y;
                                            float prevSegmentLength = (float)Math.Sqrt(prevSegmentDirX * prevSegmentDirX + prevSegmentDirY * prevSegmentDirY);

                                            // Both new lengths are the last segment's chord times
                                            // 5 × smoothness × ratio, e.g. a chord of 4 with 0.5
                                            // and 0.33 gives 3.3 each.
                                            float smoothingFactor = 5.0f * (float)_smoothnessFactor * (float)_controlPointRatio;

                                            float baseLengthIngress = prevSegmentLength * smoothingFactor;
                                            float baseLengthEgress = prevSegmentLength * smoothingFactor;

                                            if (_vertexMode == VertexContinuityMode.Symmetric)
                                            {
                                                baseLengthIngress = baseLengthEgress = (baseLengthIngress + baseLengthEgress) / 2;
                                            }

                                            lengthForIngress = baseLengthIngress;
                                            lengthForEgress = baseLengthEgress;
                                        }
                                        else
                                        {
                                            lengthForIngress = ingressLength;
                                            lengthForEgress = egressLength;
                                        }

                                        firstVertex.IngressType = VertexType.None;
                                        lastVertex.IngressType = VertexType.Curve;

                                        if (lastVertex.IngressControlPoint == null)
                                        {
                                            lastVertex.IngressControlPoint = new ControlVertex(lastVertex);
                                        }

                                        lastVertex.IngressControlPoint.Position = new PointF(
                                            lastVertexPosition.X - dirX * lengthForIngress,
                                            lastVertexPosition.Y - dirY * lengthForIngress);

                                        PointF lastEgressControlPoint = new PointF(
                                            lastVertexPosition.X + dirX * lengthForEgress,
                                            lastVertexPosition.Y + dirY * lengthForEgress);

                                        lastVertex.EgressType = VertexType.None;

                                        // Close runs after the ingress handle is set and the
                                        // egress cleared; the egress handle is then put on
                                        // whichever vertex is last after closing.
                                        _entity.Close();

                                        Vertex newLastVertex = _entity.GetVertexAtPosition(_entity.VertexCount - 1);
                                        if (newLastVertex != null)
                                        {
                                            newLastVertex.EgressType = VertexType.Curve;
                                            if (newLastVertex.EgressControlPoint == null)
                                            {
                                                newLastVertex.EgressControlPoint = new ControlVertex(newLastVertex);
                                            }
                                            newLastVertex.EgressControlPoint.Position = lastEgressControlPoint;
                                            return;
                                        }
                                    }
                                }
                            }
                        }
                        catch (Exception)
                        {
                        }
                    }
                }

                // Plain close for every case the branches above did not finish; failures are
                // ignored.
                try
                {
                    _entity.Close();
                }
                catch (Exception)
                {
                }
            }

            private static float CalculateDistance(PointF p1, PointF p2)
            {
                float dx = p2.X - p1.X;
                float dy = p2.Y - p1.Y;
                return (float)Math.Sqrt(dx * dx + dy * dy);
            }
        }
    }
}
