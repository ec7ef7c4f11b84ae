/*
 * Computes the boolean pieces formed by overlapping closed drawing paths. ProcessPaths wraps each
 * path in a Contour and calls Merge, which intersects every pair of contours, splits their edges
 * at the crossings, merges vertices that coincide, drops duplicate edges and then links the edge
 * sides around each vertex in clockwise order. Traverse follows those Next links from many
 * starting sides. It sorts each closed loop by how many distinct contours its sides report in
 * BoundedContours: none gives a union outline, one gives a subtraction and several give an
 * intersection. ToPath turns a chain of edge sides into a DrawingPathObject. Nothing here clears
 * the contour list or the Walked flags on edge sides.
 */
using System;
using System.Collections;
using PartsDesignControl.DrawingPath;
using PartsDesignControl.DrawingPath.Transitions;
using System.Drawing;

namespace PartsDesignControl.DrawingPathLib.Boolean
{
    using Vertex = DrawingPath.Vertex;

    public class PolygonComparison
    {
        #region Local Variables
        /// <summary>
        /// When true, Traverse splits single-contour loops at sides bound to mExcludedPath and
        /// ToPath leaves its paths open; set it through ExcludeMixedEdges before processing.
        /// </summary>
        private bool mExcludeMixedEdges;
        /// <summary>
        /// Compared by reference against each Contour.ParentPath in Traverse, and passed on to
        /// Contour.CloneFromEdgeList for intersections.
        /// </summary>
        private DrawingPathObject mExcludedPath;
        /// <summary>
        /// Holds contours from AddContour and from every ProcessPaths call; it is never cleared, so
        /// contours from earlier calls take part in later merges.
        /// </summary>
        private ArrayList mContourList;

        private const double VERTEX_DISTANCE_TOLERANCE = 5E-07;
        #endregion

        #region Constructor
        public PolygonComparison()
        {
            mContourList = new ArrayList();
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Only affects later ProcessPaths calls, through Traverse and ToPath.
        /// </summary>
        public void ExcludeMixedEdges(bool state, DrawingPathObject ex)
        {
            mExcludeMixedEdges = state;
            mExcludedPath = ex;
        }

        /// <summary>
        /// The contour joins the next merge alongside those built from the paths passed to
        /// ProcessPaths.
        /// </summary>
        public void AddContour(Contour c)
        {
            mContourList.Add(c);
        }

        /// <summary>
        /// Merge must run before Traverse, because Traverse walks the Next links that Merge sets
        /// through LinkEdges.
        /// </summary>
        public PolygonMergeResult ProcessPaths(ArrayList paths)
        {
            ArrayList newVertices;

            foreach (DrawingPathObject path in paths)
            {
                Contour c = new Contour(path);
                mContourList.Add(c);
            }
            newVertices = Merge();
            return Traverse(newVertices);
        }

        /// <summary>
        /// Each of these three calls runs ProcessPaths again, so the same paths are added to
        /// mContourList once more; ProcessPaths itself returns all three lists from one pass.
        /// </summary>
        public ArrayList GetUnions(ArrayList paths)
        {
            PolygonMergeResult pmr = ProcessPaths(paths);
            return pmr.Unions;
        }
        public ArrayList GetSubstractions(ArrayList paths)
        {
            PolygonMergeResult pmr = ProcessPaths(paths);
            return pmr.Subtractions;
        }
        public ArrayList GetIntersections(ArrayList paths)
        {
            PolygonMergeResult pmr = ProcessPaths(paths);
            return pmr.Intersections;
        }

        /// <summary>
        /// Builds a counterclockwise path from a chain of edge sides, each transition running from
        /// the previous side's end to this side's ParentEnd; an empty list returns null.
        /// </summary>
        public DrawingPathObject ToPath(ArrayList edgeSides)
        {
            DrawingPathObject dpo = null;

            if (edgeSides.Count > 0)
            {
                // Only this start point is rounded to 8 decimals; the vertices below take the
                // unrounded coordinates cast to float.
                PointF startPoint = new PointF((float)Math.Round(((EdgeSide)edgeSides[0]).ParentStart.X, 8), (float)Math.Round(((EdgeSide)edgeSides[0]).ParentStart.Y, 8));
                dpo = new DrawingPathObject(startPoint.X, startPoint.Y, DrawingPathObject.WindingOrderEnum.Counterclockwise);
                Vertex vertex1 = null;
                Vertex vertex2;
                foreach (EdgeSide es in edgeSides)
                {
                    // Consecutive transitions share one Vertex object, since vertex2 becomes the
                    // next vertex1.
                    vertex2 = new Vertex((float)es.ParentEnd.X, (float)es.ParentEnd.Y);
                    if (vertex1 == null)
                        vertex1 = new Vertex((float)es.ParentStart.X, (float)es.ParentStart.Y);
                    Transition t;
                    if (es.Parent is BezierEdge)
                    {
                        BezierEdge be = (BezierEdge)es.Parent;
                        // The Inside side runs the edge in its stored direction, so the control
                        // points keep their order; the other side runs it backwards, so the two
                        // control points are swapped.
                        if (es.Equals(es.Parent.Inside))
                        {
                            t = new CubicBezierTransition(vertex1, vertex2, new PointF((float)be.ControlPoint1.X,
                                (float)be.ControlPoint1.Y), new PointF((float)be.ControlPoint2.X, (float)be.ControlPoint2.Y));
                        }
                        else
                        {
                            t = new CubicBezierTransition(vertex1, vertex2, new PointF((float)be.ControlPoint2.X,
                                (float)be.ControlPoint2.Y), new PointF((float)be.ControlPoint1.X, (float)be.ControlPoint1.Y));
                        }
                        // Only Bezier transitions copy the edge's TransitionType.
                        t.TransitionType = es.Parent.TransitionType;
                        dpo.AppendTransition(t);
                    }
                    else
                    {
                        t = new LineTransition(vertex1, vertex2);
                        dpo.AppendTransition(t);
                    }
                    vertex1 = vertex2;
                }

                // With mixed edges excluded, the sides are runs cut out of a loop, so the path is
                // left open.
                if (!mExcludeMixedEdges)
                {
                    dpo.ClosePath();
                }
            }
            return dpo;
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Returns every vertex that remains after splitting and merging, each with its edges
        /// linked; Traverse uses their edges as starting points.
        /// </summary>
        private ArrayList Merge()
        {
            ArrayList intersections = new ArrayList();
            ArrayList edgeIntersectionArrays, splitContours, splitCPs;

            // Each unordered pair of contours is intersected once; with fewer than two contours no
            // intersections arise.
            for (int a = 0; a < mContourList.Count - 1; a++)
            {
                Contour ca = (Contour)mContourList[a];
                for (int b = a + 1; b < mContourList.Count; b++)
                {
                    Contour cb = (Contour)mContourList[b];
                    ArrayList list = ca.IntersectEdges(cb);
                    intersections.AddRange(list);
                }
            }

            edgeIntersectionArrays = new ArrayList();
            foreach (EdgeIntersection ei in intersections)
            {
                bool found = false;
                // An intersection is added to every array whose contour matches, not just the
                // first; a new array is made only when none matches.
                foreach (EdgeIntersectionArray eia in edgeIntersectionArrays)
                {
                    if (eia.MatchContour(ei.IntersectedContour))
                    {
                        eia.AddIntersection(ei);
                        found = true;
                    }
                }

                if (!found)
                {
                    EdgeIntersectionArray eia = new EdgeIntersectionArray();
                    eia.AddIntersection(ei);
                    edgeIntersectionArrays.Add(eia);
                }
            }

            splitContours = new ArrayList();
            // A contour matched by several arrays is split once per array, and all of the
            // resulting vertices are collected.
            foreach (Contour c in mContourList)
            {
                foreach (EdgeIntersectionArray eia in edgeIntersectionArrays)
                {
                    if (eia.MatchContour(c))
                    {
                        splitContours.AddRange(c.SplitEdges(eia));
                    }
                }
            }

            splitCPs = new ArrayList();
            foreach (EdgeIntersection ei in intersections)
            {
                // Several intersections can share one split point; each split point is merged only
                // once.
                if (!splitCPs.Contains(ei.ContourSplitPoint))
                {
                    splitCPs.Add(ei.ContourSplitPoint);
                }
            }

            foreach (ContourSplitPoint cp in splitCPs)
            {
                ContourVertex merged = cp.Merge();
                // The vertex that Merge returns is taken out of the list, so it is neither linked
                // nor used as a traversal start.
                splitContours.Remove(merged);
            }

            for (int a = 0; a < splitContours.Count - 1; a++)
            {
                ContourVertex va = (ContourVertex)splitContours[a];
                for (int b = a + 1; b < splitContours.Count; b++)
                {

                    ContourVertex vb = (ContourVertex)splitContours[b];
                    // Vertices with exactly equal coordinates, or equal by Equals, are merged the
                    // same way as split points; b-- makes the inner loop re-read the index that
                    // Remove just shifted into.
                    if ((vb.X == va.X && vb.Y == va.Y) || vb.Equals(va))
                    {
                        ContourSplitPoint csp = new ContourSplitPoint();
                        csp.AddVertex(va);
                        csp.AddVertex(vb);
                        splitContours.Remove(csp.Merge());
                        b--;
                    }
                }
            }

            for (int a = 0; a < splitContours.Count; a++)
            {
                ContourVertex cv = (ContourVertex)splitContours[a];
                // Two edges that join the same two vertices in either direction are duplicates,
                // and the earlier one, ec, is removed from both of its end vertices. For edges
                // [E0, E1, E2] where E2 duplicates E0: at b=2 and c=0 they match, E0 goes, the
                // list becomes [E1, E2], and b drops to 1 so it still points at E2.
                for (int b = cv.Edges.Count - 1; b > 0; b--)
                {
                    Edge ed = (Edge)cv.Edges[b];
                    for (int c = b - 1; c >= 0; c--)
                    {
                        Edge ec = (Edge)cv.Edges[c];
                        if ((ed.StartVertex == ec.StartVertex && ed.EndVertex == ec.EndVertex) || (ed.StartVertex == ec.EndVertex && ed.EndVertex == ec.StartVertex))
                        {
                            ec.StartVertex.RemoveEdge(ec);
                            ec.EndVertex.RemoveEdge(ec);
                            b--;
                        }
                    }
                }
            }

            // Linking runs only after all merging and duplicate removal, so each vertex's final
            // set of edges is what gets sorted.
            foreach (ContourVertex newVertex in splitContours)
            {
                LinkEdges(newVertex);
            }

            return splitContours;
        }

        /// <summary>
        /// Walks each loop of edge sides once and files it as a union, subtraction or intersection
        /// by the contours its sides bound.
        /// </summary>
        private PolygonMergeResult Traverse(ArrayList newVertices)
        {
            PolygonMergeResult results = new PolygonMergeResult();
            ArrayList edgeSideStartList = new ArrayList();
            foreach (ContourVertex cv in newVertices)
            {
                foreach (Edge e in cv.Edges)
                {
                    // Both sides of every edge at a merged vertex are candidate starts.
                    edgeSideStartList.Add(e.Inside);
                    edgeSideStartList.Add(e.Outside);
                }
            }

            foreach (Contour c in mContourList)
            {
                // Entry edges are added so that contours with no crossings are walked too.
                edgeSideStartList.Add(c.EntryEdge.Inside);
                edgeSideStartList.Add(c.EntryEdge.Outside);
            }

            // This list is shared by all starts and cleared after each one.
            ArrayList boundedEdgeSides = new ArrayList();
            foreach (EdgeSide esStart in edgeSideStartList)
            {
                ArrayList boundedContours = new ArrayList();
                EdgeSide es = esStart;
                EdgeSide esOrigin = esStart;
                do
                {
                    // A side already walked by an earlier loop is passed over when it is the
                    // origin; meeting one anywhere else abandons this walk.
                    if (!es.Walked)
                    {
                        boundedEdgeSides.Add(es);
                        foreach (Contour c in es.BoundedContours)
                        {
                            if (!boundedContours.Contains(c))
                            {
                                boundedContours.Add(c);
                            }
                        }
                    }
                    else if (es.Walked && es != esOrigin)
                    {
                        // The sides collected so far stay marked as walked, but nothing is emitted
                        // for this start.
                        boundedContours.Clear();
                        boundedEdgeSides.Clear();
                        break;
                    }
                    es.Walked = true;
                    es = es.Next;
                } while (es != esOrigin);

                if (boundedEdgeSides.Count > 0)
                {
                    // No side reports a bounded contour, so the loop becomes a union outline.
                    if (boundedContours.Count == 0)
                    {
                        DrawingPathObject dpo = ToPath(boundedEdgeSides);
                        results.Unions.Add(dpo);
                    }
                    else if (boundedContours.Count == 1)
                    {
                        // Sides bound to mExcludedPath are dropped and split the loop into open
                        // runs, each emitted as a subtraction credited to the first other contour
                        // seen; a side with no bounded contours also ends the current run. For
                        // sides A, X, B, C where only X is bound to the excluded path: A forms a
                        // run, X flushes it and is skipped, then B and C form a second run that is
                        // emitted after the loop.
                        if (mExcludeMixedEdges)
                        {
                            ArrayList previousContours = new ArrayList();
                            ArrayList boundedEdgeSidesForOuterContour = new ArrayList();
                            bool passedExcludedPath = false;
                            // Check to see if each EdgeSide is bound to the excluded parent.
                            for (int a = 0; a < boundedEdgeSides.Count; a++)
                            {
                                EdgeSide outsideEdge = (EdgeSide)boundedEdgeSides[a];
                                foreach (Contour c in outsideEdge.BoundedContours)
                                {
                                    if (c.ParentPath == mExcludedPath)
                                    {
                                        if (boundedEdgeSidesForOuterContour.Count > 0)
                                        {
                                            results.AddSubtraction(ToPath(boundedEdgeSidesForOuterContour), ((Contour)previousContours[0]).ParentPath);
                                            boundedEdgeSidesForOuterContour.Clear();
                                        }
                                        passedExcludedPath = true;
                                        break;
                                    }
                                    else if (!previousContours.Contains(c))
                                    {
                                        previousContours.Add(c);
                                    }
                                }

                                if (outsideEdge.BoundedContours.Count == 0)
                                {
                                    if (boundedEdgeSidesForOuterContour.Count > 0)
                                    {
                                        results.AddSubtraction(ToPath(boundedEdgeSidesForOuterContour), ((Contour)previousContours[0]).ParentPath);
                                        boundedEdgeSidesForOuterContour.Clear();
                                    }
                                }
                                else if (!passedExcludedPath)
                                {
                                    boundedEdgeSidesForOuterContour.Add(outsideEdge);
                                }
                                else
                                {
                                    // Resetting here leaves out only the excluded side itself; the
                                    // next side starts a new run.
                                    passedExcludedPath = false;
                                }
                            }
                            if (boundedEdgeSidesForOuterContour.Count > 0)
                            {
                                if (((Contour)previousContours[0]).ParentPath != mExcludedPath)
                                {
                                    results.AddSubtraction(ToPath(boundedEdgeSidesForOuterContour), ((Contour)previousContours[0]).ParentPath);
                                }
                                boundedEdgeSidesForOuterContour.Clear();
                            }
                        }
                        else
                        {
                            // The whole loop becomes one closed subtraction, credited to the
                            // parent path of the first contour met.
                            ArrayList previousContours = new ArrayList();
                            foreach (EdgeSide outsideEdge in boundedEdgeSides)
                            {
                                foreach (Contour c in outsideEdge.BoundedContours)
                                {
                                    if (!previousContours.Contains(c))
                                    {
                                        previousContours.Add(c);
                                    }
                                }
                            }
                            results.AddSubtraction(ToPath(boundedEdgeSides), ((Contour)previousContours[0]).ParentPath);
                        }
                    }
                    else
                    {
                        // With two or more contours, this list gathers distinct parent paths
                        // rather than contours, to serve as the intersection's parents.
                        ArrayList previousContours = new ArrayList();
                        ArrayList edgeParents = new ArrayList();
                        foreach (EdgeSide outsideEdge in boundedEdgeSides)
                        {
                            foreach (Contour c in outsideEdge.BoundedContours)
                            {
                                if (!previousContours.Contains(c.ParentPath))
                                {
                                    previousContours.Add(c.ParentPath);
                                }
                            }
                            edgeParents.Add(outsideEdge.Parent);
                        }
                        DrawingPathObject dpo = ToPath(boundedEdgeSides);
                        // A separate contour is rebuilt from the loop's parent edges and attached
                        // to the result, with the new path as its ParentPath.
                        Contour c1 = new Contour();
                        c1.CloneFromEdgeList(edgeParents, mExcludedPath);
                        c1.ParentPath = dpo;
                        results.AddIntersection(dpo, previousContours, c1);
                    }
                }
                boundedEdgeSides.Clear();
            }
            return results;
        }

        /// <summary>
        /// Joins e to test, its neighbour in the clockwise order around newVertex. Inside sides run
        /// from StartVertex to EndVertex and Outside sides run back, so the side of e that arrives
        /// at newVertex is linked to the side of test that leaves it. If neither edge meets
        /// newVertex in one of these four ways, nothing is linked.
        /// </summary>
        private void TestAndJoin(Edge e, Edge test, ContourVertex newVertex)
        {
            if (test.EndVertex.Equals(e.EndVertex) && e.EndVertex.Equals(newVertex))
            {
                e.Inside.Next = test.Outside;
                test.Outside.Previous = e.Inside;
            }
            else if (test.StartVertex.Equals(e.EndVertex) && e.EndVertex.Equals(newVertex))
            {
                e.Inside.Next = test.Inside;
                test.Inside.Previous = e.Inside;

                // If the two edges also meet at their other ends they form a two-edge loop, so the
                // link from test back to e is set as well.
                if (test.EndVertex.Equals(e.StartVertex))
                {
                    e.Inside.Previous = test.Inside;
                    test.Inside.Next = e.Inside;
                }
            }
            else if (test.StartVertex.Equals(e.StartVertex) && e.StartVertex.Equals(newVertex))
            {
                e.Outside.Next = test.Inside;
                test.Inside.Previous = e.Outside;
            }
            else if (test.EndVertex.Equals(e.StartVertex) && e.StartVertex.Equals(newVertex))
            {
                e.Outside.Next = test.Outside;
                test.Outside.Previous = e.Outside;
            }
        }

        /// <summary>
        /// Expects at least two edges at v, since NewSort1 removes one edge and then reads the
        /// first of the rest. The sorted list is treated as a ring, so the last edge is joined to
        /// the first.
        /// </summary>
        private void LinkEdges(ContourVertex v)
        {
            ArrayList testList = new ArrayList();
            foreach (Edge e in v.Edges)
            {
                testList.Add(new ClockwiseEdgeSorter.TestEdge(e, v));
            }

            testList = NewSort1(testList);
            // ArrayList.Sort then re-sorts the insertion order from NewSort1 with the same
            // comparer, and that sort decides the final order.
            testList.Sort(new ClockwiseEdgeSorter());

            for (int a = 0; a < testList.Count; a++)
            {
                int b = (a + 1) % testList.Count;

                Edge ea = ((ClockwiseEdgeSorter.TestEdge)testList[a]).edge;
                Edge eb = ((ClockwiseEdgeSorter.TestEdge)testList[b]).edge;

                TestAndJoin(ea, eb, v);
            }
        }

        /// <summary>
        /// Builds an ordered list and removes its first two picks from edgeList, so the caller's
        /// list is changed. The first pick comes from FindIndexOfLeftMostElement and the second is
        /// whichever edge is first among the rest. Each later edge goes before the first entry,
        /// from index 1, for which Compare(entry, edge) &lt; 0, after an entry that compares equal,
        /// or at the end. Index 0 is never compared, so the first pick stays first.
        /// </summary>
        private ArrayList NewSort1(ArrayList edgeList)
        {
            ArrayList sortedEdgeList = new ArrayList();

            //Find the left most edge and insert in sorted list
            int indexOfLowest = FindIndexOfLeftMostElement(edgeList);
            sortedEdgeList.Insert(0, edgeList[indexOfLowest]);
            edgeList.Remove(edgeList[indexOfLowest]);

            //start sort from the second item
            sortedEdgeList.Insert(1, edgeList[0]);
            edgeList.Remove(edgeList[0]);

            for (int i = 0; i < edgeList.Count; i++)
            {
                for (int j = 1; j < sortedEdgeList.Count; j++)
                {
                    ClockwiseEdgeSorter ces = new ClockwiseEdgeSorter();
                    int cenRet = ces.Compare(sortedEdgeList[j], edgeList[i]);
                    // if compare works then put the edge here
                    if (cenRet < 0)
                    {
                        sortedEdgeList.Insert(j, edgeList[i]);
                        break;
                    }
                    //If equal, put the edge after this one
                    else if (cenRet == 0)
                    {
                        sortedEdgeList.Insert(j+1, edgeList[i]);
                        break;
                    }
                    // this is where it belongs
                    else if (j == sortedEdgeList.Count - 1)
                    {
                        sortedEdgeList.Add(edgeList[i]);
                        break;
                    }
                }
            }
            return sortedEdgeList;
        }
        /// <summary>
        /// Writes one console line per edge with its start and end coordinates.
        /// </summary>
        private void WriteArrayList(ArrayList edgeList)
        {
            foreach (ClockwiseEdgeSorter.TestEdge a in edgeList)
            {
                Console.WriteLine("Edge: (" + a.edge.Start.X + ", " + a.edge.Start.Y + ") - (" + a.edge.End.X + ", " + a.edge.End.Y + ")");
            }
        }
        /// <summary>
        /// Keeps a best index and moves it to i whenever Compare(best, edgeList[i]) &lt; 0; ties
        /// keep the earlier index, and at i = 0 the first item is compared with itself.
        /// </summary>
        private int FindIndexOfLeftMostElement(ArrayList edgeList)
        {
            int indexOfLowest = 0;
            ClockwiseEdgeSorter ces = new ClockwiseEdgeSorter();
            for (int i = 0; i < edgeList.Count; i++)
            {

                if (ces.Compare(edgeList[indexOfLowest], edgeList[i]) < 0)
                {
                    indexOfLowest = i;
                }
            }
            return indexOfLowest;
        }
        #endregion
    }
}
