using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Collections;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using PartsDesignControl.Command;

namespace PartsDesignControl.Plotter
{
    /// <summary>
    /// Plots the production parts of a drawing on the flatbed. A part's plot status is kept in the
    /// two low bits of AppByte3 (0 not plotted, 1 defective, 2 plotted, 3 the sheet), its order id in
    /// AppByte1..3 above them.
    /// </summary>
    public class GPGLPlotByOrderID : GPGLFlatbedPlotter
    {
        public GPGLPlotByOrderID() { }

        /// <summary>
        /// Plots the parts not plotted yet, and the plotted ones whose order id is in <paramref name="retroPlot"/>
        /// (of the selected items only when <paramref name="plotSelected"/>), then marks them plotted in one
        /// step of the drawing's history. Defects and the sheet are never plotted. With
        /// <paramref name="rebuildMirror"/> their mirror images, made as "Mirror Selection" makes them, are
        /// plotted beside them.
        /// </summary>
        public async Task PlotAsync(string printerName, DrawingSettings s, Drawing world, RectangleF br,
            ArrayList retroPlot, bool plotSelected, bool rebuildMirror, CancellationToken cancellationToken = default)
        {
            Selection parts = new Selection();
            // With plotSelected, only the editables of selected items are considered; otherwise
            // every item in the drawing is.
            foreach (DrawingItem item in plotSelected ? world.GetSelection().Select(i => i.GetItem()) : world)
            {
                foreach (DrawingItem di in item.GetEditables())
                {
                    if (di.IsEntity() && IsToBePlotted((Entity)di, retroPlot))
                    {
                        parts.Add(di.GetSelectionItem(), false);
                    }
                }
            }
            // With nothing to plot, no job is sent and no history step is added.
            if (!parts.Any())
            {
                return;
            }

            ArrayList items = new ArrayList(parts.Select(i => i.GetItem()).ToList());
            if (rebuildMirror)
            {
                RectangleF bounds = parts.GetBoundingRectangle(true);
                float axis = bounds.Left + bounds.Width / 2;
                Selection mirror = parts.CopyAll(s);
                using (Matrix m = new Matrix())
                {
                    // Matrix calls prepend by default, so points are first mirrored about the
                    // axis, then moved right by 1.5 widths. For bounds from 0 to 4 (axis 2), x 0
                    // goes to 10 and x 4 goes to 6, leaving a gap of half a width.
                    m.Translate(bounds.Width + bounds.Width / 2.0f, 0);
                    m.Translate(axis, 0);
                    m.Scale(-1, 1);
                    m.Translate(-axis, 0);
                    mirror.Transform(m);
                }
                items.AddRange(mirror.Select(i => i.GetItem()).ToList());
            }

            // Parts are marked only after the job was sent without an exception; a failure leaves
            // them unplotted.
            await PlotAsync(printerName, s, items, br, cancellationToken);

            NestedCommandCommand markPlotted = new NestedCommandCommand();
            foreach (SelectionItem part in parts)
            {
                Entity e = (Entity)part.GetItem();
                // The six high bits (part of the order id) are kept and the status is set to 2.
                // For example, 0x28 becomes 0x2A.
                ICommand command = new CommandApplicationSpecificByteModifier(e, e.AppByte1, e.AppByte2, (byte)((e.AppByte3 & 0xFC) | 0x02));
                markPlotted.AddCommand(command);
                // Each mark is applied here, and all of them go into history as one step, so a
                // single undo takes back every mark.
                command.Execute();
            }
            world.CommandStack.Add(markPlotted);
        }

        private static bool IsToBePlotted(Entity e, ArrayList retroPlot)
        {
            switch (e.AppByte3 & 0x03)
            {
                case 0x00:
                    return true;
                case 0x02:
                    // The order id has 22 bits: AppByte1, AppByte2, then the top six bits of
                    // AppByte3. For example, bytes 1, 2 and 0x0E give 16384 + 128 + 3 = 16515,
                    // with status 2.
                    uint orderId = (uint)((e.AppByte1 << 14) | (e.AppByte2 << 6) | ((e.AppByte3 & 0xFC) >> 2));
                    // ArrayList.Contains compares with Equals, so only boxed uint values match; an
                    // int holding the same number does not.
                    return retroPlot != null && retroPlot.Contains(orderId);
                default:
                    // Status 1 (defective) and status 3 (the sheet) are never plotted.
                    return false;
            }
        }
    }
}
