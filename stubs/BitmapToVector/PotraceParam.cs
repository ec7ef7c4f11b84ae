// Stand-in for BitmapToVector (the Potrace port, not served here): the tracing parameters that
// PartsDesignControl's ImageImporter sets.
namespace BitmapToVector
{
    /// <summary>
    /// Parameters of a trace, named and meant as Potrace's.
    /// </summary>
    public class PotraceParam
    {
        /// <summary>Outlines enclosing this many pixels or fewer are dropped as noise.</summary>
        public int TurdSize { get; set; } = 2;

        /// <summary>Corner threshold: a vertex whose Potrace alpha reaches this is a corner, below it a smooth curve
        /// (0 makes every vertex a corner, above 4/3 none).</summary>
        public double AlphaMax { get; set; } = 1.0;

        /// <summary>When true, neighbouring curves are joined into one where the joined curve keeps within
        /// <see cref="OptTolerance"/> of them.</summary>
        public bool OptiCurve { get; set; } = true;

        /// <summary>How far, in pixels, a joined curve may stray from the curves it replaces.</summary>
        public double OptTolerance { get; set; } = 0.2;
    }
}
