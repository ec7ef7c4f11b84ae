/*
 * Vertical-only shift that matches centres: bounding Top 0, Height 10 and item Top 6, Height 2
 * give (0, -2).
 */
namespace PartsDesignControl.Operation.Align;

using System.Drawing;

public class MiddleAlign : AlignComparator
{
    protected override PointF CalculateDelta ()
    {
        PointF delta = new PointF ();

        delta = new PointF (0, getBRect ().Top + getBRect ().Height / 2.0f - (getSRect ().Top + getSRect ().Height / 2.0f));

        return delta;
    }
}
