/*
 * Orders edges that meet at a shared vertex by the angle of the direction each one takes at that
 * vertex, through the non-generic IComparer so it can drive an ArrayList or Array sort. Each item
 * is a TestEdge that pairs an edge with the intersection vertex. Compare takes a reference
 * direction from the first edge and a comparison point from the second, using Bezier control
 * points as tangent directions. It then compares the two Atan2 angles measured from the reference
 * direction's start point.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace PartsDesignControl.DrawingPathLib.Boolean
{
    public class ClockwiseEdgeSorter : IComparer
     {
        /// <summary>
        /// Sort item; Compare reads the intersection vertex only from its first argument, never
        /// from the second.
        /// </summary>
        public struct TestEdge
        {
            public Edge edge;
            public ContourVertex intPt;
           
            public TestEdge(Edge e, ContourVertex v)
            {
                edge = e;
                intPt = v;
            }
        }
        

        public int Compare(object x, object y)
        {
            Edge testEdge;
            Edge edge1 = ((TestEdge) x).edge;
            Edge edge2 = ((TestEdge) y).edge;
            ContourVertex intPt = ((TestEdge)x).intPt;

            if(edge1.Equals(edge2)) return 0;


            MathLib.PointD cmpVert;

            // The second edge arrives at the first edge's start, which is the intersection; the
            // first edge leaves forward, and the second edge's CP2 (or its start) gives the side
            // it arrives from.
            if (edge2.EndVertex.Equals(edge1.StartVertex) && edge1.StartVertex == intPt)
            { 
               
                if(edge1 is BezierEdge)
                    testEdge = new Edge(new ContourVertex(edge1.Start), new ContourVertex(((BezierEdge)edge1).ControlPoint1));
                else
                    testEdge = edge1;

                if(edge2 is BezierEdge)
                    cmpVert = ((BezierEdge)edge2).ControlPoint2;
                else
                    cmpVert = edge2.Start;
            }
            else if (edge2.EndVertex.Equals(edge1.EndVertex) && edge1.EndVertex == intPt)
            {

                // Both edges end at the intersection; the first edge is reversed so that its
                // reference direction points away from the shared end, toward CP2 or its start.
                if(edge1 is BezierEdge)
                    testEdge = new Edge(new ContourVertex(edge1.End), new ContourVertex(((BezierEdge)edge1).ControlPoint2));
                else
                    testEdge = new Edge(new ContourVertex(edge1.EndVertex.Location), new ContourVertex(edge1.StartVertex.Location));

                if(edge2 is BezierEdge)
                    cmpVert = ((BezierEdge)edge2).ControlPoint2;
                else
                    cmpVert = edge2.Start;
            }
            else if (edge2.StartVertex.Equals(edge1.EndVertex) && edge1.EndVertex == intPt)
            {

                // The second edge leaves the first edge's end, so its CP1 (or its end) is the
                // point compared.
                if(edge1 is BezierEdge)
                    testEdge = new Edge(new ContourVertex(edge1.End), new ContourVertex(((BezierEdge)edge1).ControlPoint2));
                else
                    testEdge = new Edge(new ContourVertex(edge1.EndVertex.Location), new ContourVertex(edge1.StartVertex.Location));
                if(edge2 is BezierEdge)
                    cmpVert = ((BezierEdge)edge2).ControlPoint1;
                else
                    cmpVert = edge2.End;
            }
            else
            {

                // Any other arrangement treats both edges as leaving from their starts.
                if(edge1 is BezierEdge)
                    testEdge = new Edge(new ContourVertex(edge1.Start), new ContourVertex(((BezierEdge)edge1).ControlPoint1));
                else
                    testEdge = edge1;

                if(edge2 is BezierEdge)
                    cmpVert = ((BezierEdge)edge2).ControlPoint1;
                else
                    cmpVert = edge2.End;
            }


            MathLib.PointD origin = testEdge.Start;
            // Atan2 gives angles in (-π, π]; for example a reference toward (1,0) has angle 0, a
            // comparison point at (0,1) has π/2, and the result is -1.
            double angle1 = Math.Atan2(testEdge.End.Y - origin.Y, testEdge.End.X - origin.X);
            double angle2 = Math.Atan2(cmpVert.Y - origin.Y, cmpVert.X - origin.X);
            if (angle1 < angle2) return -1;
            else if (angle1 > angle2) return 1;
            else return 0;
        }
    }
}
