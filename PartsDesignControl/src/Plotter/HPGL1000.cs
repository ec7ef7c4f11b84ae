/*
 * Builds an HPGL job string that starts with IN, and scales coordinates by 1000 device units per
 * drawing unit rather than the 1016 used by HPGLRollPlotter. Each entity is first passed through
 * EntitySegmentizer, and the returned entity's segments are plotted. The first start point is
 * reached pen up, each Line segment becomes a PD move, and any other segment becomes a PU move.
 * The job ends with an optional roll advance, an optional continue command, then SP0 and IN. The
 * terminator is written as a literal semicolon rather than through GetTerminatorCharacter.
 */
using System;
using System.Drawing;
using System.Collections;
using System.Diagnostics;
using System.Xml.Serialization;
using System.Text;

namespace PartsDesignControl.Plotter
{
    public class HPGL1000 : HPGLRollPlotter
    {
        public HPGL1000() { }

        protected override string GetCommandString(IEnumerable drawItems, RectangleF br)
        {
            // The job opens with IN so that the device starts from its initialised state before
            // the first move.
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
                    if (entityObject.IsEntity())
                    {
                        // Only the entity returned by SegmentizeEntity, built with the current
                        // drawing settings, is plotted, not the editable itself.
                        EntitySegmentizer segmentizer = new EntitySegmentizer();
                        Entity segEntity = segmentizer.SegmentizeEntity(entityObject as Entity, mDrawingSettings);
                        bool isFirstSegment = true;
                        foreach (EntitySegment currentSegment in segEntity.GetSegments())
                        {
                            // With the shifted coordinate 0.7 from br.Left = 1.5 and a vertex X of
                            // 2.0, the result is 0.7 * 1000 = 700 device units.
                            Point startPoint = new Point((int)Math.Round((xbase + xyScale * currentSegment.GetStartVertex().Position.X) * 1000, 0), (int)Math.Round((ybase + xyScale * currentSegment.GetStartVertex().Position.Y) * 1000));

                            Point endPoint = new Point((int)Math.Round((xbase + xyScale * currentSegment.GetEndVertex().Position.X) * 1000), (int)Math.Round((ybase + xyScale * currentSegment.GetEndVertex().Position.Y) * 1000));
                            Point controlPt1 = new Point((int)Math.Round((xbase + xyScale * currentSegment.GetStartVertex().EgressControlPoint.Position.X) * 1000), (int)Math.Round((ybase + xyScale * currentSegment.GetStartVertex().EgressControlPoint.Position.Y) * 1000));
                            Point controlPt2 = new Point((int)Math.Round((xbase + xyScale * currentSegment.GetEndVertex().IngressControlPoint.Position.X) * 1000), (int)Math.Round((ybase + xyScale * currentSegment.GetEndVertex().IngressControlPoint.Position.Y) * 1000));

                            if (isFirstSegment)
                            {
                                sb.Append("PU");
                                sb.Append(startPoint.X).Append(',').Append(startPoint.Y);
                                sb.Append(';');
                                isFirstSegment = false;
                            }
                            Trace.Assert(currentSegment.GetStartVertex().EgressType == currentSegment.GetEndVertex().IngressType, "Ingress and Egress Types do not mach for plotting");
                            // With mNoCut set, every segment end is a PU move, so nothing is cut.
                            if (!mNoCut)
                            {
                                VertexType vertexType;
                                vertexType = currentSegment.GetStartVertex().EgressType;
                                // Only Line segments cut; any other type is reached with the pen
                                // up, leaving that stretch uncut.
                                if (vertexType == VertexType.Line)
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
            
            // Unlike the GP-GL roll plotters, the advance here is rounded, not truncated; width
            // 3.0 and feed 0.5 give 3500.
            if (AdvanceAfterPlot)
            {
                sb.Append("PU").Append((int)Math.Round((br.Width + PostFeedAmount) * 1000)).Append(",0").Append(';');
            }
            else if (SetOrigin)
            {
                sb.Append("PU").Append((int)Math.Round(br.Width * 1000)).Append(",0").Append(';');
            }

            // The !PG command is emitted before the closing pen and initialise commands whenever
            // ContinueFromLastCutPosition is true.
            if (ContinueFromLastCutPosition)
            {
                sb.Append("!PG;");
            }

            // SP0 then IN always close the job, after any advance or continue command.
            sb.Append("SP0").Append(';').Append("IN").Append(';');

            return sb.ToString();
        }
    }
}
