using SkiaSharp;
using System;
using System.Collections.Generic;
using System.Drawing;

namespace PartsDesignControl.Command.VariableGeometry.WrapEdge;

/// <summary>
/// Computes the minimum Euclidean distance between a point and an <see cref="SKPath"/>.
/// </summary>
/// <remarks>
/// Flattens curve verbs into a polyline (16 subdivisions for quadratics and cubics) and measures
/// the distance to each segment. The flattening is done once, in the constructor.
/// </remarks>
internal sealed class WrapEdgePathDistance
{
    /// <summary>
    /// Number of subdivisions used to flatten curve verbs.
    /// </summary>
    private const int CubicSubdivisions = 16;

    /// <summary>
    /// Filled only by the constructor: one segment per Line or Close verb, and CubicSubdivisions
    /// segments per Quad, Conic or Cubic verb.
    /// </summary>
    private readonly List<(PointF P0, PointF P1)> mSegments;

    /// <summary>
    /// Builds the flattened segment list once. The caller's path is not retained — the flattened
    /// representation stands alone.
    /// </summary>
    /// <param name="path">Path to flatten. Null or empty yields a permanent <see cref="float.MaxValue"/> answer.</param>
    public WrapEdgePathDistance(SKPath path)
    {
        mSegments = new List<(PointF, PointF)>();

        if (path == null || path.IsEmpty)
        {
            return;
        }

        // With forceClose false, open contours get no closing segment; only an explicit Close verb
        // adds one.
        using (SKPath.Iterator iterator = path.CreateIterator(false))
        {
            // Four slots cover the largest verb, a cubic; for curves, points[0] holds the start
            // point.
            SKPoint[] points = new SKPoint[4];
            SKPathVerb verb;
            PointF closeTarget = PointF.Empty;
            PointF current = PointF.Empty;
            // A Close seen before any Move adds no segment.
            bool hasMoveTo = false;

            while ((verb = iterator.Next(points)) != SKPathVerb.Done)
            {
                switch (verb)
                {
                    case SKPathVerb.Move:
                        PointF moveTo = new PointF(points[0].X, points[0].Y);
                        closeTarget = moveTo;
                        current = moveTo;
                        hasMoveTo = true;
                        break;

                    case SKPathVerb.Line:
                        PointF lineEnd = new PointF(points[1].X, points[1].Y);
                        mSegments.Add((current, lineEnd));
                        current = lineEnd;
                        break;

                    case SKPathVerb.Quad:
                        FlattenQuad(points[0], points[1], points[2], mSegments);
                        current = new PointF(points[2].X, points[2].Y);
                        break;

                    case SKPathVerb.Conic:
                        // Conics are flattened as quads.
                        FlattenQuad(points[0], points[1], points[2], mSegments);
                        current = new PointF(points[2].X, points[2].Y);
                        break;

                    case SKPathVerb.Cubic:
                        FlattenCubic(points[0], points[1], points[2], points[3], mSegments);
                        current = new PointF(points[3].X, points[3].Y);
                        break;

                    case SKPathVerb.Close:
                        if (hasMoveTo)
                        {
                            mSegments.Add((current, closeTarget));
                            current = closeTarget;
                        }
                        break;
                }
            }
        }
    }

    /// <summary>True if the path produced no segments — distance queries will return <see cref="float.MaxValue"/>.</summary>
    public bool IsEmpty => mSegments.Count == 0;

    /// <summary>
    /// Returns the smallest Euclidean distance from <paramref name="p"/> to any flattened segment of
    /// the source path. Returns <see cref="float.MaxValue"/> when the path is empty.
    /// </summary>
    public float MinDistance(PointF p)
    {
        // Holds unsquared distances from DistanceToSegment; stays float.MaxValue when there are no
        // segments.
        float minSq = float.MaxValue;
        for (int i = 0; i < mSegments.Count; i++)
        {
            float distance = DistanceToSegment(p, mSegments[i].P0, mSegments[i].P1);
            if (distance < minSq)
            {
                minSq = distance;
            }
        }
        return minSq;
    }

    /// <summary>
    /// Flatten a cubic Bezier into <see cref="CubicSubdivisions"/> segments. Parameters sampled
    /// uniformly in t, computed via the explicit Bernstein basis (no recursion).
    /// </summary>
    private static void FlattenCubic(SKPoint p0, SKPoint p1, SKPoint p2, SKPoint p3, List<(PointF, PointF)> output)
    {
        PointF previous = new PointF(p0.X, p0.Y);
        for (int i = 1; i <= CubicSubdivisions; i++)
        {
            // t runs from 1/16 up to exactly 1, so the last point equals p3; t = 0 is covered by
            // previous starting at p0. At i = 8, t = 0.5 gives weights 0.125, 0.375, 0.375, 0.125.
            float t = (float)i / CubicSubdivisions;
            float u = 1f - t;
            float b0 = u * u * u;
            float b1 = 3f * u * u * t;
            float b2 = 3f * u * t * t;
            float b3 = t * t * t;

            float x = (b0 * p0.X) + (b1 * p1.X) + (b2 * p2.X) + (b3 * p3.X);
            float y = (b0 * p0.Y) + (b1 * p1.Y) + (b2 * p2.Y) + (b3 * p3.Y);

            PointF current = new PointF(x, y);
            output.Add((previous, current));
            previous = current;
        }
    }

    /// <summary>
    /// Flatten a quadratic Bezier into <see cref="CubicSubdivisions"/> segments.
    /// </summary>
    private static void FlattenQuad(SKPoint p0, SKPoint p1, SKPoint p2, List<(PointF, PointF)> output)
    {
        PointF previous = new PointF(p0.X, p0.Y);
        for (int i = 1; i <= CubicSubdivisions; i++)
        {
            // Same sampling as FlattenCubic; at t = 0.5 the weights are 0.25, 0.5, 0.25.
            float t = (float)i / CubicSubdivisions;
            float u = 1f - t;
            float b0 = u * u;
            float b1 = 2f * u * t;
            float b2 = t * t;

            float x = (b0 * p0.X) + (b1 * p1.X) + (b2 * p2.X);
            float y = (b0 * p0.Y) + (b1 * p1.Y) + (b2 * p2.Y);

            PointF current = new PointF(x, y);
            output.Add((previous, current));
            previous = current;
        }
    }

    private static float DistanceToSegment(PointF p, PointF a, PointF b)
    {
        float dx = b.X - a.X;
        float dy = b.Y - a.Y;
        float lengthSquared = (dx * dx) + (dy * dy);

        // A near-zero length would make the projection divide by almost nothing, so the segment is
        // treated as the point a.
        if (lengthSquared < 1e-12f)
        {
            float pdx = p.X - a.X;
            float pdy = p.Y - a.Y;
            return (float)Math.Sqrt((pdx * pdx) + (pdy * pdy));
        }

        // Projection of p onto the line, clamped to [0, 1] so the nearest point stays on the
        // segment. For a = (0,0), b = (10,0), p = (15,3): t = 1.5 clamps to 1, and the distance is
        // sqrt(25 + 9) ≈ 5.83.
        float t = (((p.X - a.X) * dx) + ((p.Y - a.Y) * dy)) / lengthSquared;
        if (t < 0f) t = 0f;
        else if (t > 1f) t = 1f;

        float nearestX = a.X + (t * dx);
        float nearestY = a.Y + (t * dy);
        float offsetX = p.X - nearestX;
        float offsetY = p.Y - nearestY;
        return (float)Math.Sqrt((offsetX * offsetX) + (offsetY * offsetY));
    }
}
