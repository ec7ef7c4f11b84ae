/*
 * Horizontal-only shift that makes the item's Right equal the bounding Right: bounding 20 and item
 * 15 give (5, 0).
 */
namespace PartsDesignControl.Operation.Align;

using System.Drawing;

public class RightAlign : AlignComparator
{
    protected override PointF CalculateDelta ()
    {
        PointF delta = new PointF ();

        delta = new PointF (getBRect ().Right - getSRect ().Right, 0);

        return delta;
    }
}
