using System;
using System.Drawing;
using System.Text;

namespace PartsDesignControl.Plotter
{
    /// <summary>
    /// A Graphtec plotter: GP-GL commands (M move, D draw, BZ Bezier, J pen, H home) at 254 units
    /// to the inch, each ended by ETX.
    /// </summary>
    public abstract class GPGLPlotter : AbstractWindowsRAWPlotter
    {
        protected override string GetTerminatorCharacter()
        {
            // ETX (0x03) ends every GP-GL command. AppendOutline appends it after each M, D and BZ
            // command.
            return "\x03";
        }

        /// <summary>
        /// Appends the commands that trace the outline of <paramref name="e"/>, moved by (xbase, ybase):
        /// a move to its first vertex, then a draw along each line and a Bezier along each curve, or only
        /// moves when nothing is to be cut.
        /// </summary>
        protected void AppendOutline(StringBuilder sb, Entity e, float xbase, float ybase)
        {
            string EOC = GetTerminatorCharacter();
            bool isFirstSegment = true;
            foreach (EntitySegment segment in e.GetSegments())
            {
                Vertex start = segment.GetStartVertex();
                Vertex end = segment.GetEndVertex();
                // Only the first segment gets a move to its start. Each later segment continues
                // from where the previous one ended, so the segments must follow on from each
                // other.
                if (isFirstSegment)
                {
                    sb.Append('M').Append(ToUnits(start.Position, xbase, ybase)).Append(EOC);
                    isFirstSegment = false;
                }

                if (mNoCut)
                {
                    sb.Append('M').Append(ToUnits(end.Position, xbase, ybase)).Append(EOC);
                }
                else if (start.EgressType.IsCurve)
                {
                    // BZ1 takes four points: the start, the start's egress control point, the
                    // end's ingress control point, and the end.
                    sb.Append("BZ1,").Append(ToUnits(start.Position, xbase, ybase))
                      .Append(',').Append(ToUnits(start.EgressControlPointPosition, xbase, ybase))
                      .Append(',').Append(ToUnits(end.IngressControlPointPosition, xbase, ybase))
                      .Append(',').Append(ToUnits(end.Position, xbase, ybase)).Append(EOC);
                }
                else
                {
                    sb.Append('D').Append(ToUnits(end.Position, xbase, ybase)).Append(EOC);
                }
            }
        }

        private static string ToUnits(PointF p, float xbase, float ybase)
        {
            // Inches are turned into 254 units each and rounded to the nearest unit. For example,
            // xbase 0.5 plus X 1.0 gives 1.5 × 254 = 381.
            return (int)Math.Round((xbase + p.X) * 254) + "," + (int)Math.Round((ybase + p.Y) * 254);
        }
    }
}
