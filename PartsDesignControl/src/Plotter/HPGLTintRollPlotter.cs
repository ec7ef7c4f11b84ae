/*
 * Produces an HPGL job in which each entity's outline is cut as two open chains that share their
 * end vertices, with curves flattened into straight pen-down moves. GetSegmentLists treats the
 * vertex list as a ring and splits it between the vertex with the greatest X and the vertex with
 * the least X. One chain is walked forward over the original vertices, and one backward over
 * copies with swapped ingress and egress data. GetCommandString turns each chain into a list of
 * PointF, using MathLib.CubicBezier.SegmentizeF for curved spans. It then emits PU/PD moves scaled
 * by 1016, with IN first and the base roll plotter's optional advance, continue command and SP0/IN
 * trailer last.
 */
using System;
using System.Drawing;
using System.Collections;
using System.Xml.Serialization;
using System.Text;

namespace PartsDesignControl.Plotter
{
    public class HPGLTintRollPlotter : HPGLRollPlotter
    {
        public HPGLTintRollPlotter() { }

        /// <summary>
        /// Returns the index of the vertex with the greatest X, with ties broken by the greatest Y
        /// and the earliest index kept on exact equality. Index 0 is read unconditionally, so the
        /// caller must pass an entity with at least one vertex.
        /// </summary>
        private int GetLowerLeftmost(Entity e)
        {
            int indexOfLowerLeft = 0;
            Vertex llVert = e.myVerticies[0];
            for (int i = 1; i < e.myVerticies.Count; ++i)
            {
                Vertex currentVert = e.myVerticies[i];
                if (llVert.Position.X < currentVert.Position.X)
                {
                    llVert = currentVert;
                    indexOfLowerLeft = i;
                }
                else if (llVert.Position.X == currentVert.Position.X)
                {
                    if (llVert.Position.Y < currentVert.Position.Y)
                    {
                        llVert = currentVert;
                        indexOfLowerLeft = i;
                    }
                }
            }
            return indexOfLowerLeft;
        }

        /// <summary>
        /// Returns the index of the vertex with the least X, with ties broken by the least Y and
        /// the earliest index kept on exact equality.
        /// </summary>
        private int GetUpperRightmost(Entity e)
        {
            int indexOfUpperRight = 0;
            Vertex urVert = e.myVerticies[0];
            for (int i = 1; i < e.myVerticies.Count; ++i)
            {
                Vertex currentVert = e.myVerticies[i];
                if (urVert.Position.X > currentVert.Position.X)
                {
                    urVert = currentVert;
                    indexOfUpperRight = i;
                }
                else if (urVert.Position.X == currentVert.Position.X)
                {
                    if (urVert.Position.Y > currentVert.Position.Y)
                    {
                        urVert = currentVert;
                        indexOfUpperRight = i;
                    }
                }
            }
            return indexOfUpperRight;
        }

        /// <summary>
        /// For a square with vertices (0,0), (1,0), (1,1), (0,1) at indices 0 to 3, indexOfLowerLC
        /// is 2 and indexOfUpperRC is 0. vertSet1 then gets originals [2,3,0] and vertSet2 gets
        /// copies of [2,1,0]. Both chains run from the greatest-X vertex to the least-X vertex. If
        /// the two indices are equal, each walk circles the whole ring back to its start.
        /// </summary>
        private void GetSegmentLists(Entity currentEntity, ArrayList vertSet1, ArrayList vertSet2)
        {
            int indexOfLowerLC = GetLowerLeftmost(currentEntity);
            int indexOfUpperRC = GetUpperRightmost(currentEntity);
            int index = indexOfLowerLC;
            // The start vertex is added before the first test, and the index wraps from Count to 0
            // so the walk can pass the list's end.
            do
            {
                vertSet1.Add(currentEntity.myVerticies[index]);
                ++index;
                if (index == currentEntity.myVerticies.Count)
                {
                    index = 0;
                }
            } while (index != indexOfUpperRC);
            // The loop stops before the end vertex, so it is appended here to close the forward
            // chain.
            vertSet1.Add(currentEntity.myVerticies[indexOfUpperRC]);
            // make a temp entity to create the new vertices
            Entity parentEntity = new Entity(mDrawingSettings);
            index = indexOfLowerLC;
            do
            {
                // Reversing direction swaps the roles of the control points. The copy's egress
                // control point and type come from the original's ingress side, so the later
                // IsCurve test and Bezier use the same two control points as the original segment.
                Vertex newVertex = new Vertex(parentEntity, currentEntity.myVerticies[index].Position);
                newVertex.EgressType = currentEntity.myVerticies[index].IngressType;
                newVertex.EgressControlPoint = currentEntity.myVerticies[index].IngressControlPoint;
                newVertex.IngressControlPoint = currentEntity.myVerticies[index].EgressControlPoint;
                vertSet2.Add(newVertex);
                --index;
                if (index == -1)
                {
                    index = currentEntity.myVerticies.Count - 1;
                }
            } while (index != indexOfUpperRC);
            // The end vertex is copied with the same swap, so the backward chain finishes on it
            // like the forward one.
            Vertex lastVertex = new Vertex(parentEntity, currentEntity.myVerticies[indexOfUpperRC].Position);
            lastVertex.EgressType = currentEntity.myVerticies[indexOfUpperRC].IngressType;
            lastVertex.EgressControlPoint = currentEntity.myVerticies[indexOfUpperRC].IngressControlPoint;
            lastVertex.IngressControlPoint = currentEntity.myVerticies[indexOfUpperRC].EgressControlPoint;
            vertSet2.Add(lastVertex);
        }

        protected override string GetCommandString(IEnumerable drawItems, RectangleF br)
        {
            StringBuilder sb = new StringBuilder("IN;");
            Point leftPoint = new Point(0, 0);
            float xbase = -br.Left + 0.2f; // a little advance between rolls.
            float ybase = -br.Top;
            ybase += 0.2f;            
            float xyScale = 1;


            foreach (DrawingItem globalObject in drawItems)
            {
                foreach (DrawingItem entityObject in globalObject.GetEditables())
                {
                    // Entities with no vertices are skipped, because both index helpers read
                    // vertex 0.
                    if (entityObject.IsEntity() && (entityObject as Entity).myVerticies.Count > 0)
                    {
                        ArrayList vertexList1 = new ArrayList();
                        ArrayList vertexList2 = new ArrayList();
                        GetSegmentLists(entityObject as Entity, vertexList1, vertexList2);
                        ArrayList vertexListList = new ArrayList();
                        vertexListList.Add(vertexList1);
                        vertexListList.Add(vertexList2);
                        foreach (ArrayList vertexList in vertexListList)
                        {
                            bool isFirstVertex = true;
                            // Each chain is flattened into its own point list. The start position
                            // is added only while the list is empty, so consecutive spans share
                            // endpoints instead of repeating them.
                            ArrayList realVerts = new ArrayList();
                            for (int i = 0; i < (vertexList.Count - 1); ++i)
                            {

                                Vertex currentVertex = (Vertex)vertexList[i];
                                Vertex nextVertex = (Vertex)vertexList[i + 1];
                                // A curved span is built from start, end, the start vertex's
                                // egress control point and the next vertex's ingress control
                                // point, in that argument order. The points from SegmentizeF are
                                // then followed by the span's end position.
                                if (currentVertex.EgressType.IsCurve)
                                {
                                    MathLib.CubicBezier bez = null;

                                    bez = new MathLib.CubicBezier(new MathLib.PointD(currentVertex.Position), new MathLib.PointD(nextVertex.Position), new MathLib.PointD(currentVertex.EgressControlPoint.Position), new MathLib.PointD(nextVertex.IngressControlPoint.Position));
                                    if (realVerts.Count == 0) realVerts.Add(currentVertex.Position);
                                    realVerts.AddRange(bez.SegmentizeF());
                                    realVerts.Add(nextVertex.Position);
                                }
                                else
                                {
                                    if (realVerts.Count == 0) realVerts.Add(currentVertex.Position);
                                    realVerts.Add(nextVertex.Position);
                                }
                            }
                            // Consecutive points of the flattened list give Count - 1 straight
                            // moves; curves produce no curve command in this output.
                            for (int i = 0; i < realVerts.Count - 1; i++)
                            {
                                // Each stored item is unboxed to PointF, so both the Position
                                // values and the items returned by SegmentizeF must be PointF, or
                                // the cast throws InvalidCastException.
                                PointF currentVertex = (PointF)realVerts[i];
                                PointF nextVertex = (PointF)realVerts[i+1];
                                Point startPoint = new Point((int)Math.Round((xbase + xyScale * currentVertex.X) * 254 * 4, 0), (int)Math.Round((ybase + xyScale * currentVertex.Y) * 254 * 4));
                                Point endPoint = new Point((int)Math.Round((xbase + xyScale * nextVertex.X) * 254 * 4), (int)Math.Round((ybase + xyScale * nextVertex.Y) * 254 * 4));

                                // This is set once per chain, so each of the two chains starts
                                // with its own PU to the shared start point.
                                if (isFirstVertex)
                                {
                                    sb.Append("PU");
                                    sb.Append(startPoint.X).Append(',').Append(startPoint.Y);
                                    sb.Append(';');
                                    isFirstVertex = false;
                                }

                                // With mNoCut set, the same points are visited pen up, so nothing
                                // is cut.
                                if (!mNoCut)
                                {
                                    sb.Append("PD");
                                    sb.Append(endPoint.X).Append(',').Append(endPoint.Y);
                                    sb.Append(';');
                                }
                                else
                                {
                                    sb.Append("PU");
                                    sb.Append(endPoint.X).Append(',').Append(endPoint.Y);
                                    sb.Append(';');
                                }
                            }


                        }



                    }
                }
            }

            if (AdvanceAfterPlot)
            {
                // The rounded advance is (br.Width + PostFeedAmount) * 1016; width 2.5 and feed 0
                // give 2540.
                sb.Append("PU").Append((int)Math.Round((br.Width + PostFeedAmount) * 254 * 4)).Append(",0").Append(';');
            }
            else if (SetOrigin)
            {
                sb.Append("PU").Append((int)Math.Round(br.Width * 254 * 4)).Append(",0").Append(';');
            }

            if (ContinueFromLastCutPosition)
            {
                sb.Append("!PG;");
            }

            sb.Append("SP0").Append(';').Append("IN").Append(';');

            return sb.ToString();
        }
    }
}
