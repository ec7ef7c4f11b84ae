/*
 * Builds an HPGL job string for a roll cutter, scaling shifted coordinates by 254 * 4 = 1016
 * device units per drawing unit. Each entity goes through EntitySegmentizer, and the returned
 * entity's segments are plotted. The first start point is reached with PU, Line segments become
 * PD, and any other segment type becomes PU. After all entities, an optional roll advance and
 * continue command are emitted, then SP0 and IN. Each command ends with the string from
 * GetTerminatorCharacter.
 */
using System;
using System.Drawing;
using System.Collections;
using System.Diagnostics;
using System.Xml.Serialization;
using System.Text;
using PartsDesignControl;

namespace PartsDesignControl.Plotter
{
    public class HPGLRollPlotter : HPGLPlotter
    {
        public HPGLRollPlotter() { }

        protected override string GetCommandString(IEnumerable drawItems, RectangleF br)
        {
            // IN; is hard-coded as the opening command, while every later command uses EOC.
            StringBuilder sb = new StringBuilder("IN;");
            Point leftPoint = new Point(0, 0);
            float xbase = -br.Left + 0.2f; // a little advance between rolls.
            // Shifting by -br.Top and adding 0.2 places the job's top edge 0.2 units in; the X
            // offset works the same way.
            float ybase = -br.Top;
            ybase += 0.2f;            
            float xyScale = 1;

            string EOC = GetTerminatorCharacter();

            foreach (DrawingItem globalObject in drawItems)
            {
                foreach (DrawingItem entityObject in globalObject.GetEditables())
                {
                    if (entityObject.IsEntity())
                    {
                        EntitySegmentizer segmentizer = new EntitySegmentizer();
                        // The plotted segments come from the entity that SegmentizeEntity returns
                        // for mDrawingSettings, not from the editable directly.
                        Entity segEntity = segmentizer.SegmentizeEntity(entityObject as Entity, mDrawingSettings);
                        // Each entity begins with a PU to its first start point, so separate
                        // entities are never joined by a cut.
                        bool isFirstSegment = true;
                        foreach (EntitySegment currentSegment in segEntity.GetSegments())
                        {
                            // For a shifted coordinate of 0.7, 0.7 * 1016 = 711.2 rounds to 711
                            // device units; Math.Round sends exact halves to the even neighbour.
                            Point startPoint = new Point((int)Math.Round((xbase + xyScale * currentSegment.GetStartVertex().Position.X) * 254 * 4, 0), (int)Math.Round((ybase + xyScale * currentSegment.GetStartVertex().Position.Y) * 254 * 4));

                            Point endPoint = new Point((int)Math.Round((xbase + xyScale * currentSegment.GetEndVertex().Position.X) * 254 * 4), (int)Math.Round((ybase + xyScale * currentSegment.GetEndVertex().Position.Y) * 254 * 4));
                            Point controlPt1 = new Point((int)Math.Round((xbase + xyScale * currentSegment.GetStartVertex().EgressControlPoint.Position.X) * 254 * 4), (int)Math.Round((ybase + xyScale * currentSegment.GetStartVertex().EgressControlPoint.Position.Y) * 254 * 4));
                            Point controlPt2 = new Point((int)Math.Round((xbase + xyScale * currentSegment.GetEndVertex().IngressControlPoint.Position.X) * 254 * 4), (int)Math.Round((ybase + xyScale * currentSegment.GetEndVertex().IngressControlPoint.Position.Y) * 254 * 4));

                            if (isFirstSegment)
                            {
                                sb.Append("PU");
                                sb.Append(startPoint.X).Append(',').Append(startPoint.Y);
                                sb.Append(EOC);
                                isFirstSegment = false;
                            }
                            // A type mismatch is only reported through Trace; the segment is still
                            // plotted using the start vertex's egress type.
                            Trace.Assert(currentSegment.GetStartVertex().EgressType == currentSegment.GetEndVertex().IngressType, "Ingress and Egress Types do not mach for plotting");
                            if (!mNoCut)
                            {
                                VertexType vertexType;
                                vertexType = currentSegment.GetStartVertex().EgressType;
                                // A segment whose egress type is not Line is crossed pen up, so
                                // that stretch is not cut.
                                if (vertexType == VertexType.Line)
                                {
                                    sb.Append("PD");
                                    sb.Append(endPoint.X).Append(',').Append(endPoint.Y);
                                    sb.Append(EOC);
                                }
                                else
                                {
                                    sb.Append("PU");
                                    sb.Append(endPoint.X).Append(',').Append(endPoint.Y);
                                    sb.Append(EOC);

                                }
                            }
                            else
                            {
                                sb.Append("PU");
                                sb.Append(endPoint.X).Append(',').Append(endPoint.Y);
                                sb.Append(EOC);
                            }
                        }
                    }
                }
            }

            if (AdvanceAfterPlot)
            {
                // The advance is an absolute PU to x = (br.Width + PostFeedAmount) * 1016,
                // rounded; width 3.0 and feed 0 give 3048.
                sb.Append("PU").Append((int)Math.Round((br.Width + PostFeedAmount) * 254 * 4)).Append(",0").Append(EOC);
            }
            else if (SetOrigin)
            {
                sb.Append("PU").Append((int)Math.Round(br.Width * 254 * 4)).Append(",0").Append(EOC);
            }

            if (ContinueFromLastCutPosition)
            {
                // !PG is emitted only when ContinueFromLastCutPosition is true, and it comes
                // before the closing SP0 and IN.
                sb.Append("!PG").Append(EOC);
            }

            sb.Append("SP0").Append(EOC).Append("IN").Append(EOC);

            return sb.ToString();
        }
    }
}
