/*
 * Turns drawing items into one command string of M (move), D (draw) and BZ1 (Bezier) commands,
 * each ended by the inherited terminator string. Every item's editables that are entities are
 * walked segment by segment. The first start point gets a move, and each segment then becomes a
 * straight draw or a four-point curve, or only a move when mNoCut is set. Coordinates are shifted
 * so the bounding rectangle's top-left corner sits 0.2 units in from the origin, then scaled by
 * 254. Optional roll-advance and set-origin commands follow the last item.
 */
using System;
using System.Drawing;
using System.Collections;
using System.Diagnostics;
using System.Xml.Serialization;
using System.Text;

namespace PartsDesignControl.Plotter
{
    public class GPGLRollPlotter : GPGLPlotter
    {
        /// <summary>
        /// PostFeedAmount starts at zero, so the AdvanceAfterPlot move lands at br.Width alone
        /// until a feed amount is assigned.
        /// </summary>
        public GPGLRollPlotter()
        {
            PostFeedAmount = 0.0f;
        }
        /// <summary>
        /// The getter returns false, and any assignment throws, even an assignment of false.
        /// </summary>
        public override bool UsePenOnly
        {
            get
            {
                return false;
            }
            set
            {
                throw new Exception("UsePenOnly not supported for GPGLRollPlotter");
            }
        }
        protected override string GetCommandString(IEnumerable drawItems, RectangleF br)
        {
            StringBuilder sb = new StringBuilder();
            // For br.Left = 1.5, br.Top = 0.5 and a vertex at (2.0, 1.0), both shifted coordinates
            // come to 0.7, and 0.7 * 254 = 177.8 rounds to 178.
            float xbase = -br.Left + 0.2f; // a little advance between rolls.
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
                        // This is reset for each entity, so each entity opens with its own move
                        // and the paths of separate entities are not joined by a draw.
                        bool isFirstSegment = true;
                        foreach (EntitySegment currentSegment in (entityObject as Entity).GetSegments())
                        {
                            // Math.Round rounds exact halves to the nearest even integer, so 0.5
                            // device units becomes 0 and 1.5 becomes 2.
                            Point startPoint = new Point((int)Math.Round((xbase + xyScale * currentSegment.GetStartVertex().Position.X) * 254, 0), (int)Math.Round((ybase + xyScale * currentSegment.GetStartVertex().Position.Y) * 254));
                            Point endPoint = new Point((int)Math.Round((xbase + xyScale * currentSegment.GetEndVertex().Position.X) * 254), (int)Math.Round((ybase + xyScale * currentSegment.GetEndVertex().Position.Y) * 254));
                            Point controlPt1 = new Point((int)Math.Round((xbase + xyScale * currentSegment.GetStartVertex().EgressControlPoint.Position.X) * 254), (int)Math.Round((ybase + xyScale * currentSegment.GetStartVertex().EgressControlPoint.Position.Y) * 254));
                            Point controlPt2 = new Point((int)Math.Round((xbase + xyScale * currentSegment.GetEndVertex().IngressControlPoint.Position.X) * 254), (int)Math.Round((ybase + xyScale * currentSegment.GetEndVertex().IngressControlPoint.Position.Y) * 254));
                            
                            if (isFirstSegment)
                            {
                                sb.Append('M');
                                sb.Append(startPoint.X).Append(',').Append(startPoint.Y);
                                sb.Append(EOC);
                                isFirstSegment = false;
                            }

                            // A mismatch between the two vertices' types is only reported through
                            // Trace; the segment is still plotted using the start vertex's egress
                            // type.
                            Trace.Assert(currentSegment.GetStartVertex().EgressType == currentSegment.GetEndVertex().IngressType, "Ingress and Egress Types do not mach for plotting");
                            // With mNoCut set, each segment end is reached by an M move, so the
                            // head traces the outline without issuing D or BZ1.
                            if (!mNoCut)
                            {
                                VertexType vertexType;
                                vertexType = currentSegment.GetStartVertex().EgressType;
                                // A type that is neither Line nor IsCurve emits nothing for this
                                // segment, and the next D then starts from wherever the head was
                                // last left.
                                if (vertexType == VertexType.Line)
                                {
                                    sb.Append('D');
                                    sb.Append(endPoint.X).Append(',').Append(endPoint.Y);
                                    sb.Append(EOC);
                                }
                                else if (currentSegment.GetStartVertex().EgressType.IsCurve)
                                {
                                    // BZ1 carries eight comma-separated integers in this order:
                                    // start, the start vertex's egress control point, the end
                                    // vertex's ingress control point, then end.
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

            // This is an absolute move to x = (br.Width + PostFeedAmount) * 254, truncated by the
            // int cast; for example, width 3.0 and feed 0.5 give 889, at y 0.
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
                // This is emitted last, after either move, whenever SetOrigin is true.
                sb.Append("SO 1").Append(EOC);
            }

            return sb.ToString();
        }
    }
}
