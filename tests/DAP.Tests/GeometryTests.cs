/*
 * Checks the path booleans by building small closed paths from line and cubic transitions, running
 * them through PolygonComparison, and comparing the union, subtraction and intersection pieces by
 * their counts, parents and sorted start corners. Path, Rect and Circle build the inputs.
 * Transitions walks a path's forward iterator, and Corners turns that into a string that does not
 * depend on where a piece starts or which way it runs. The carving test calls ExcludeMixedEdges on
 * a fresh comparison before ProcessPaths, then passes one run's intersection contour to a second
 * comparison through AddContour. The last test calls BezierIntersector directly on a cubic edge
 * and a straight edge.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using PartsDesignControl;
using PartsDesignControl.DrawingPath.Transitions;
using PartsDesignControl.DrawingPathLib.Boolean;
using PartsDesignControl.DrawingPathLib.Intersection;
using PartsDesignControl.DrawingPathLib.Intersection.BezierClipping;
using PartsDesignControl.MathLib;
using Xunit;

namespace DAP.Tests
{
    /// <summary>The path booleans (drawing path merge, carving) and the bezier clipping they rest on.</summary>
    public class GeometryTests
    {
        /// <summary>A closed path through the points, as the path operations build one from transitions.</summary>
        private static DrawingPathObject Path(params PointF[] corners)
        {
            // The path starts at the first corner and is given the counterclockwise winding order,
            // whatever order the corners actually run in.
            DrawingPathObject path = new DrawingPathObject(corners[0].X, corners[0].Y, DrawingPathObject.WindingOrderEnum.Counterclockwise);
            // Each edge runs from corner i to the next, and the modulo sends the last one back to
            // corners[0], so n corners give n edges; three corners give 0→1, 1→2 and 2→0.
            for (int i = 0; i < corners.Length; i++)
                path.AppendTransition(new LineTransitionFactory().MakeTransition(corners[i], corners[(i + 1) % corners.Length]));
            path.ClosePath();
            return path;
        }

        /// <summary>
        /// The corners are (x, y), (x + w, y), (x + w, y + h) and (x, y + h); Rect(0, 0, 4, 4)
        /// gives (0,0), (4,0), (4,4) and (0,4).
        /// </summary>
        private static DrawingPathObject Rect(float x, float y, float w, float h) =>
            Path(new PointF(x, y), new PointF(x + w, y), new PointF(x + w, y + h), new PointF(x, y + h));

        /// <summary>A circle of four cubic quarter arcs.</summary>
        private static DrawingPathObject Circle(float r)
        {
            // k is the usual control-point distance for fitting a cubic to a quarter circle, about
            // 0.5523 of the radius, so for r = 2 it is about 1.105.
            float k = 0.5523f * r;
            DrawingPathObject path = new DrawingPathObject(r, 0, DrawingPathObject.WindingOrderEnum.Counterclockwise);
            var factory = new CubicBezierTransitionFactory();
            // The arguments are start, end and the two control points; each control point lies k
            // along the tangent at its end, so the arc (r,0)→(0,r) has controls (r,k) and (k,r).
            path.AppendTransition(factory.MakeTransition(new PointF(r, 0), new PointF(0, r), new PointF(r, k), new PointF(k, r)));
            path.AppendTransition(factory.MakeTransition(new PointF(0, r), new PointF(-r, 0), new PointF(-k, r), new PointF(-r, k)));
            path.AppendTransition(factory.MakeTransition(new PointF(-r, 0), new PointF(0, -r), new PointF(-r, -k), new PointF(-k, -r)));
            path.AppendTransition(factory.MakeTransition(new PointF(0, -r), new PointF(r, 0), new PointF(k, -r), new PointF(r, -k)));
            path.ClosePath();
            return path;
        }

        private static List<Transition> Transitions(DrawingPathObject path)
        {
            var result = new List<Transition>();
            var iterator = path.GetForwardTransitionIterator();
            // HasMore is checked before MoveNext, and Data is read only after the move, so every
            // transition is visited exactly once.
            while (iterator.HasMore())
            {
                iterator.MoveNext();
                result.Add((Transition)iterator.Data());
            }
            return result;
        }

        /// <summary>
        /// Only each transition's From point is used, written with up to three decimals (5/3
        /// becomes 1.667), and the strings are sorted ordinally, so two pieces with the same
        /// corners give the same text.
        /// </summary>
        private static string Corners(DrawingPathObject path) =>
            string.Join(" ", Transitions(path).Select(t => $"({t.From.X:0.###},{t.From.Y:0.###})").OrderBy(s => s, StringComparer.Ordinal));

        private static IEnumerable<PolygonMergeResult.ComparisonResult> Results(ArrayList list) =>
            list.Cast<PolygonMergeResult.ComparisonResult>();

        [Fact]
        public void OverlappingPathsSplitIntoUnionDifferencesAndIntersection()
        {
            // The squares overlap in 2..4 × 2..4, so the union has eight corners, each square
            // minus the overlap is one subtraction, and the overlap has both squares as parents.
            PolygonMergeResult squares = new PolygonComparison().ProcessPaths(new ArrayList { Rect(0, 0, 4, 4), Rect(2, 2, 4, 4) });
            Assert.Equal("(0,0) (0,4) (2,4) (2,6) (4,0) (4,2) (6,2) (6,6)", Corners((DrawingPathObject)Assert.Single(squares.Unions)));
            Assert.Equal(2, squares.Subtractions.Count);
            var overlap = Assert.Single(Results(squares.Intersections));
            Assert.Equal("(2,2) (2,4) (4,2) (4,4)", Corners(overlap.DrawingPath));
            Assert.Equal(2, overlap.Parents.Count);

            // The edges at a crossing are linked in turn around it, whatever order they meet it in.
            PolygonMergeResult spike = new PolygonComparison().ProcessPaths(new ArrayList { Rect(0, 0, 4, 4), Path(new PointF(5, 2), new PointF(5, 3), new PointF(2, 1)) });
            // The triangle edge (5,3)→(2,1) has slope 2/3 and meets x = 4 at y = 1 + 2·2/3 ≈
            // 2.333; the edge (2,1)→(5,2) has slope 1/3 and meets it at y ≈ 1.667.
            Assert.Equal("(0,0) (0,4) (4,0) (4,1.667) (4,2.333) (4,4) (5,2) (5,3)", Corners((DrawingPathObject)Assert.Single(spike.Unions)));
            Assert.Equal("(2,1) (4,1.667) (4,2.333)", Corners(Assert.Single(Results(spike.Intersections)).DrawingPath));

            // Curved edges are split where the line crosses them and stay curves.
            PolygonMergeResult lens = new PolygonComparison().ProcessPaths(new ArrayList { Circle(2), Rect(1, -1, 4, 2) });
            var inside = Assert.Single(Results(lens.Intersections)).DrawingPath;
            // (2,0) stays a corner because the circle's transitions start there, which splits the
            // arc inside the rectangle into two cubics.
            Assert.Equal("(1,-1) (1,1) (1.732,-1) (1.732,1) (2,0)", Corners(inside));
            Assert.Equal(2, Transitions(inside).Count(t => t is CubicBezierTransition));
            Assert.Equal(2, lens.Subtractions.Count);
        }

        [Fact]
        public void CarvingLeavesTheCuttersEdgesOutOfEveryPiece()
        {
            // First cut: the outline pieces outside the cutter come back open, without the cutter's edges.
            DrawingPathObject cutter = Rect(1, -1, 1, 6);
            PolygonComparison first = new PolygonComparison();
            first.ExcludeMixedEdges(true, cutter);
            PolygonMergeResult pieces = first.ProcessPaths(new ArrayList { Rect(0, 0, 4, 4), cutter });
            // Pieces whose first parent is the cutter are left out, so only the square's remains
            // are checked for vertical edges on the cut lines.
            var outside = Results(pieces.Subtractions).Where(r => r.Parents[0] != cutter).SelectMany(r => Transitions(r.DrawingPath)).ToList();
            Assert.NotEmpty(outside);
            Assert.DoesNotContain(outside, t => t.From.X == t.To.X && (t.From.X == 1 || t.From.X == 2));
            Assert.All(Results(pieces.Subtractions), r => Assert.False(r.DrawingPath.isClosed()));

            // Second cut of the strip that was inside the first cutter: its old cut line stays in its outline, the new one out.
            DrawingPathObject cutter2 = Rect(1.5f, -1, 1.5f, 6);
            PolygonComparison second = new PolygonComparison();
            second.ExcludeMixedEdges(true, cutter2);
            second.AddContour(Assert.Single(Results(pieces.Intersections)).AssociatedContour);
            PolygonMergeResult strip = second.ProcessPaths(new ArrayList { cutter2 });
            var left = Results(strip.Subtractions).Where(r => r.Parents[0] != cutter2).SelectMany(r => Transitions(r.DrawingPath)).ToList();
            // Three edges are expected: the old cut at x = 1 and the top and bottom edges from x =
            // 1 to 1.5, with no edge along the new cut at x = 1.5.
            Assert.Equal(3, left.Count);
            Assert.Single(left, t => t.From.X == 1 && t.To.X == 1);
            Assert.All(left.Where(t => t.From.X != t.To.X), t => Assert.True(t.From.Y == t.To.Y && Math.Min(t.From.X, t.To.X) == 1 && Math.Max(t.From.X, t.To.X) == 1.5f));
        }

        [Fact]
        public void BezierClippingFindsWhereACurveCrossesALine()
        {
            // y(t) = 9t(1 - t) meets y = 1 at t = (1 -+ sqrt(5)/3) / 2.
            ContourVertex V(double x, double y) => new ContourVertex(new PointD(x, y));
            // With control points (0,0), (1,3), (3,3) and (4,0), the Bernstein form gives y(t) =
            // 9t(1 − t), which is what the comment above uses.
            Edge arc = new BezierEdge(V(0, 0), V(4, 0), new PointD(1, 3), new PointD(3, 3));
            Edge line = new Edge(V(0, 1), V(4, 1));
            // The hits are sorted by T because the test does not rely on the order the intersector
            // returns them in.
            var hits = new BezierIntersector().GetIntersections(arc, line).Cast<IntersectionResult>().OrderBy(h => h.T).ToList();
            Assert.Equal(2, hits.Count);
            // √5/6 ≈ 0.3727, so the crossings are near t ≈ 0.127 and t ≈ 0.873.
            double root = Math.Sqrt(5) / 6;
            Assert.Equal(0.5 - root, hits[0].T, 4);
            Assert.Equal(0.5 + root, hits[1].T, 4);
            foreach (IntersectionResult h in hits)
            {
                Assert.Equal(1, h.intersectionPoint.Y, 4);
                // The line runs from x = 0 to x = 4 at y = 1, so its parameter U at a hit is x/4.
                Assert.Equal(h.intersectionPoint.X / 4, h.U, 4);
            }
        }
    }
}
