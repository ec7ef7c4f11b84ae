/*
 * Math contracts: a segmentable piece that splits at a parameter, reports bounds and parameter
 * range, approximates as a Polyline and clones, plus a polynomial root finder over a range.
 */
using System.Collections;
using System.Drawing;

namespace PartsDesignControl.MathLib
{
    public interface ISegmentable
    {
        ISegmentable Split(double paramT);
        RectangleF GetBoundingBox();
        double MinParam();
        double MaxParam();
        void SetMinParam(double v);
        void SetMaxParam(double v);
        Polyline Approximation();
        ISegmentable Clone();
    }
}

namespace PartsDesignControl.MathLib.Polynomial.RootFinder
{
    public interface IRootFinder
    {
        ICollection FindRoots(string @var, Polynomial p, double min, double max);
    }
}
