/*
 * Horizontal-only shift that matches centres: bounding 0..10 (centre 5) and item 2..4 (centre 3)
 * give (2, 0).
 */
namespace PartsDesignControl.Operation.Align;

using System.Drawing;

public class HorizontalCenterAlign : AlignComparator
{
    protected override PointF CalculateDelta ()
    {
        PointF delta = new PointF (getBRect ().Left + getBRect ().Width / 2.0f - (getSRect ().Left + getSRect ().Width / 2.0f), 0);

        return delta;
    }
}
