/*
 * Vertical-only shift that makes the item's Top equal the bounding Top: bounding Top 10 and item
 * Top 4 give (0, 6).
 */
namespace PartsDesignControl.Operation.Align;

using System.Drawing;

public class BottomAlign : AlignComparator
{
    protected override PointF CalculateDelta ()
    {
        PointF delta = new PointF ();

        delta = new PointF (0, getBRect ().Top - getSRect ().Top);

        return delta;
    }
}
