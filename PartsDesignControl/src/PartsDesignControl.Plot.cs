using System;
using System.Collections;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace PartsDesignControl
{
    /// <summary>
    /// The control's plotting: "Plot All" and "Plot Selected" of DAP's ribbon.
    /// </summary>
    public partial class PartsDesignControl
    {
        /// <summary>
        /// Plots the drawing's items, or only the selected ones, from left to right, with the plotter class that
        /// the plotter settings name (HPGLRollPlotter, HPGL1000, HPGLTintRollPlotter, GPGLRollPlotter,
        /// GPGLTintRollPlotter, MGLPlotter) on the printer named <paramref name="printerName"/>.
        /// </summary>
        public Task PlotAsync(string plotter, string printerName, bool selectedOnly, CancellationToken cancellationToken = default)
        {
            // The name is looked up as a type in the namespace and assembly of Plotter.Plotter,
            // with exact case. It must be a concrete subclass.
            Type type = typeof(Plotter.Plotter).Assembly.GetType(typeof(Plotter.Plotter).Namespace + "." + plotter);
            if (type == null || type.IsAbstract || !type.IsSubclassOf(typeof(Plotter.Plotter)))
                throw new ArgumentException("No plotter is named \"" + plotter + "\".", nameof(plotter));

            // The selection is mapped to its items, so the plotter receives drawing items either
            // way.
            ArrayList items = new ArrayList(selectedOnly ? mDrawing.GetSelection().Select(s => s.GetItem()).ToList() : mDrawing.ToList());
            // The items are sorted leftmost first for the plotter.
            items.Sort(new Plotter.LeftmostEntityComparer());
            // The bounds come from the same set that is plotted.
            RectangleF bounds = selectedOnly ? mDrawing.GetSelection().GetBoundingRectangle(true) : mDrawing.GetBoundingRectangle(true);
            // A new plotter is made on each call. Activator needs a public parameterless
            // constructor and throws otherwise.
            return ((Plotter.Plotter)Activator.CreateInstance(type)).PlotAsync(printerName, this, items, bounds, cancellationToken);
        }
    }
}
