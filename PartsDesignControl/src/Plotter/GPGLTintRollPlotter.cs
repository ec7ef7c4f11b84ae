/*
 * Emits the same M/D/BZ1 command language as GPGLRollPlotter, but cuts each entity's outline as
 * two open chains rather than one closed path. BuildDualPassVertexLists finds the leftmost and
 * rightmost vertices with the two index helpers. It treats the vertex list as a ring and splits it
 * between those two vertices. One chain walks forward over the original vertices, and the other
 * walks backward over new vertices whose ingress and egress data are swapped. GetCommandString
 * then plots each chain pair by pair, and ends with the roll-advance and set-origin commands
 * inherited in form from the base roll plotter.
 */
using System;
using System.Drawing;
using System.Collections;
using System.Xml.Serialization;
using System.Text;

namespace PartsDesignControl.Plotter
{
    public class GPGLTintRollPlotter : GPGLRollPlotter
    {
        public GPGLTintRollPlotter() { }

        /// <summary>
        /// Picks the least X, with ties broken by the least Y; on exact equality the earlier index
        /// is kept. Index 0 is read unconditionally, so an empty vertex list throws, which is why
        /// the caller skips entities with no vertices.
        /// </summary>
        private static int IndexOfLeftmostVertex(Entity e)
        {
            int indexOfLowerLeft = 0;
            Vertex llVert = e.myVerticies[0];
            for (int i = 1; i < e.myVerticies.Count; ++i)
            {
                Vertex currentVert = e.myVerticies[i];
                if ((currentVert.Position.X < llVert.Position.X) || 
                    ((currentVert.Position.X == llVert.Position.X) && (currentVert.Position.Y < llVert.Position.Y)))
                {
                    llVert = currentVert;
                    indexOfLowerLeft = i;
                }
            }
            return indexOfLowerLeft;
        }

        /// <summary>
        /// Picks the greatest X, with ties broken by the greatest Y, keeping the earlier index on
        /// exact equality; like the leftmost search, it needs at least one vertex.
        /// </summary>
        private static int IndexOfRightmostVertex(Entity e)
        {
            int indexOfUpperRight = 0;
            Vertex urVert = e.myVerticies[0];
            for (int i = 1; i < e.myVerticies.Count; ++i)
            {
                Vertex currentVert = e.myVerticies[i];
                if ((currentVert.Position.X > urVert.Position.X) ||
                    ((currentVert.Position.X == urVert.Position.X) && (currentVert.Position.Y > urVert.Position.Y)))
                {
                    urVert = currentVert;
                    indexOfUpperRight = i;
                }
            }
            return indexOfUpperRight;
        }

        /// <summary>
        /// For a square with vertices (0,0), (1,0), (1,1), (0,1) at indices 0 to 3, the leftmost
        /// vertex is index 0 and the rightmost is index 2, so vertSet1 gets [0,1,2] and vertSet2
        /// gets copies of [0,3,2]. Both chains start at the leftmost vertex and end at the
        /// rightmost one. When the two indices coincide, as with a single vertex, each walk goes
        /// once round the whole ring and ends back at its start.
        /// </summary>
        private void BuildDualPassVertexLists(Entity currentEntity, ArrayList vertSet1, ArrayList vertSet2)
        {
            int indexOfLowerLC = IndexOfLeftmostVertex(currentEntity);
            int indexOfUpperRC = IndexOfRightmostVertex(currentEntity);
            int index = indexOfLowerLC;
            // The do-while adds the start vertex before the first test, and the index wraps from
            // Count back to 0 so the walk can pass the end of the list.
            do
            {
                vertSet1.Add(currentEntity.myVerticies[index]);
                ++index;
                if (index == currentEntity.myVerticies.Count)
                {
                    index = 0;
                }
            } while (index != indexOfUpperRC);
            // The loop stops before adding the rightmost vertex, so it is appended here to close
            // the chain.
            vertSet1.Add(currentEntity.myVerticies[indexOfUpperRC]);
            // make a temp entity to create the new vertices
            Entity parentEntity = new Entity(mDrawingSettings);
            index = indexOfLowerLC;
            do
            {
                // Walking backward reverses each segment. The ingress control point becomes the
                // egress one and the reverse, and the ingress type becomes the egress type that
                // GetCommandString tests with IsCurve. For each reversed pair, the current
                // vertex's egress control point and the next vertex's ingress control point are
                // then the same two points the original segment used.
                Vertex newVertex = new Vertex(parentEntity, currentEntity.myVerticies[index].Position)
                {
                    EgressType = currentEntity.myVerticies[index].IngressType,
                    EgressControlPoint = currentEntity.myVerticies[index].IngressControlPoint,
                    IngressControlPoint = currentEntity.myVerticies[index].EgressControlPoint
                };
                vertSet2.Add(newVertex);
                --index;
                if (index == -1)
                {
                    index = currentEntity.myVerticies.Count - 1;
                }
            } while (index != indexOfUpperRC);
            Vertex lastVertex
                = new Vertex(parentEntity, currentEntity.myVerticies[indexOfUpperRC].Position)
                {
                    EgressType = currentEntity.myVerticies[indexOfUpperRC].IngressType,
                    EgressControlPoint = currentEntity.myVerticies[indexOfUpperRC].IngressControlPoint,
                    IngressControlPoint = currentEntity.myVerticies[indexOfUpperRC].EgressControlPoint
                };
            vertSet2.Add(lastVertex);
        }

        /// <summary>
        /// Uses the same offsets, 254 scale and Math.Round conversion as GPGLRollPlotter. A curve
        /// is decided by the current vertex of each consecutive pair, not by a segment object.
        /// </summary>
        protected override string GetCommandString(IEnumerable drawItems, RectangleF br)
        {
            StringBuilder sb = new StringBuilder();
            float xbase = -br.Left + 0.2f; // a little advance between rolls.
            float ybase = -br.Top + 0.2f;
            float xyScale = 1;


            string EOC = GetTerminatorCharacter();

            foreach (DrawingItem globalObject in drawItems)
            {
                foreach (DrawingItem entityObject in globalObject.GetEditables())
                {
                    // Entities with no vertices are skipped here, because the index helpers read
                    // vertex 0.
                    if (entityObject.IsEntity() && (entityObject as Entity).myVerticies.Count > 0)
                    {
                        ArrayList vertexList1 = new ArrayList();
                        ArrayList vertexList2 = new ArrayList();
                        BuildDualPassVertexLists(entityObject as Entity, vertexList1, vertexList2);
                        ArrayList vertexListList = new ArrayList();
                        vertexListList.Add(vertexList1);
                        vertexListList.Add(vertexList2);
                        foreach (ArrayList vertexList in vertexListList)
                        {
                            // This is set per chain, so the backward chain also begins with its
                            // own M move to the shared leftmost vertex.
                            bool isFirstVertex = true;
                            // Each chain holds at least two entries, so this loop yields Count - 1
                            // segments, and at least one.
                            for (int i = 0; i < (vertexList.Count - 1); ++i)
                            {
                                Vertex currentVertex = (Vertex)vertexList[i];
                                Vertex nextVertex = (Vertex)vertexList[i + 1];
                                Point startPoint = new Point((int)Math.Round((xbase + xyScale * currentVertex.Position.X) * 254, 0), (int)Math.Round((ybase + xyScale * currentVertex.Position.Y) * 254));
                                Point endPoint = new Point((int)Math.Round((xbase + xyScale * nextVertex.Position.X) * 254), (int)Math.Round((ybase + xyScale * nextVertex.Position.Y) * 254));

                                if (isFirstVertex)
                                {
                                    sb.Append('M');
                                    sb.Append(startPoint.X).Append(',').Append(startPoint.Y);
                                    sb.Append(EOC);
                                    isFirstVertex = false;
                                }

                                if (!mNoCut)
                                {
                                    // Any vertex whose egress type is not a curve is drawn as a
                                    // straight D line; there is no separate Line test here.
                                    if (currentVertex.EgressType.IsCurve)
                                    {
                                        Point controlPt1 = new Point((int)Math.Round((xbase + xyScale * currentVertex.EgressControlPoint.Position.X) * 254), (int)Math.Round((ybase + xyScale * currentVertex.EgressControlPoint.Position.Y) * 254));
                                        Point controlPt2 = new Point((int)Math.Round((xbase + xyScale * nextVertex.IngressControlPoint.Position.X) * 254), (int)Math.Round((ybase + xyScale * nextVertex.IngressControlPoint.Position.Y) * 254));
                                        sb.Append("BZ1,");
                                        sb.Append(startPoint.X).Append(',').Append(startPoint.Y);
                                        sb.Append(',');
                                        sb.Append(controlPt1.X).Append(',').Append(controlPt1.Y);
                                        sb.Append(',');
                                        sb.Append(controlPt2.X).Append(',').Append(controlPt2.Y);
                                        sb.Append(',');
                                        sb.Append(endPoint.X).Append(',').Append(endPoint.Y);
                                        sb.Append(EOC);
                                    }
                                    else
                                    {
                                        sb.Append('D');
                                        sb.Append(endPoint.X).Append(',').Append(endPoint.Y);
                                        sb.Append(EOC);
                                    }
                                }
                                else
                                {
                                    sb.Append('M');
                                    sb.Append(endPoint.X).Append(',').Append(endPoint.Y);
                                    sb.Append(EOC);
                                }
                            }
                        }
                    }
                }
            }

            // This matches the base roll plotter's tail: the advance move is truncated by the int
            // cast, and SO 1 follows whenever SetOrigin is true.
            if (AdvanceAfterPlot)
            {
                int xposition = (int)((br.Width + PostFeedAmount) * 254);
                sb.Append('M').Append(xposition).Append(",0").Append(EOC);
            }
            else if (SetOrigin)
            {
                int xposition = (int)(br.Width * 254);
                sb.Append('M').Append(xposition).Append(",0").Append(EOC);
            }

            if (SetOrigin)
            {
                sb.Append("SO 1").Append(EOC);
            }

            return sb.ToString();
        }
    }
}
