/*
 * Vertical-only shift that makes the item's Bottom equal the bounding Bottom: bounding 8 and item
 * 3 give (0, 5).
 */
namespace PartsDesignControl.Operation.Align;

using System.Drawing;

public class TopAlign : AlignComparator
{
    protected override PointF CalculateDelta ()
    {
        PointF delta = new PointF ();

        delta = new PointF (0, getBRect ().Bottom - getSRect ().Bottom);

        return delta;
    }
}
