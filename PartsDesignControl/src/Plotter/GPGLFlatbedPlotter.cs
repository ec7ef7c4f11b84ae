using System;
using System.Drawing;
using System.Collections;
using System.Text;

namespace PartsDesignControl.Plotter
{
    /// <summary>
    /// A Graphtec flatbed plotter: the sheet lies still, so each entity is plotted where it lies in
    /// the drawing, measured from the top left of the bounds given, and the head goes home at the end.
    /// With <see cref="AbstractWindowsRAWPlotter.UsePenOnly"/> the pen (J1) draws instead of the cutter.
    /// </summary>
    public class GPGLFlatbedPlotter : GPGLPlotter
    {
        public GPGLFlatbedPlotter() { }

        protected override string GetCommandString(IEnumerable drawItems, RectangleF br)
        {
            StringBuilder sb = new StringBuilder();
            string EOC = GetTerminatorCharacter();

            if (UsePenOnly)
            {
                // The pen is chosen once, before any outline.
                sb.Append("J1").Append(EOC);
            }

            foreach (DrawingItem globalObject in drawItems)
            {
                foreach (DrawingItem entityObject in globalObject.GetEditables())
                {
                    if (entityObject.IsEntity())
                    {
                        // Shifting by the bounds' top left makes that corner the origin. For
                        // example, an entity at x 3 within bounds starting at x 1 is plotted at x
                        // 2.
                        AppendOutline(sb, (Entity)entityObject, -br.Left, -br.Top);
                    }
                }
            }

            // The head goes home only after the last outline.
            sb.Append('H').Append(EOC);
            return sb.ToString();
        }
    }
}
