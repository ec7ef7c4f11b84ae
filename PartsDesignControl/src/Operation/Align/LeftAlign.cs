/*
 * Horizontal-only shift that makes the item's Left equal the bounding Left: bounding 2 and item 7
 * give (-5, 0).
 */
namespace PartsDesignControl.Operation.Align;

using System.Drawing;

public class LeftAlign : AlignComparator
{
    protected override PointF CalculateDelta ()
    {
        PointF delta = new PointF ();

        delta = new PointF (getBRect ().Left - getSRect ().Left, 0);

        return delta;
    }
}
