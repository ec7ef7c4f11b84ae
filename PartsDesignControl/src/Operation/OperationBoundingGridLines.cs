/*
 * Adds four ruler lines along the edges of the selection's bounding rectangle. They go directly
 * into the drawing, without a history command.
 */
using PartsDesignControl;
using System.Drawing;

namespace PartsDesignControl.Operation
{
    public class OperationBoundingGridLines : Operation
    {
        public OperationBoundingGridLines()
        {

        }

        public override OperationType Execute(params object[] args)
        {
            Drawing world = GetWorld();
            RectangleF r = world.GetSelection().GetBoundingRectangle();
            DrawingSettings settings = GetSettings();
            // Top and bottom lines pass the edge as the second coordinate with PositiveInfinity as
            // the first; left and right lines do the reverse. Example: a box at X 2, Y 3, width 6,
            // height 4 gives second coordinates 3 and 7 and first coordinates 2 and 8.
            RulerLine t = new RulerLine(settings, float.PositiveInfinity, r.Top);
            RulerLine b = new RulerLine(settings, float.PositiveInfinity, r.Bottom);
            RulerLine left = new RulerLine(settings, r.Left, float.PositiveInfinity);
            RulerLine right = new RulerLine(settings, r.Right, float.PositiveInfinity);
            world.Add(t);
            world.Add(b);
            world.Add(left);
            world.Add(right);
            return OperationType.OneTimeOperation;
        }

        public override string GetName()
        {
            return "Bounding Grid Lines";
        }

        public override Operation NewInstance()
        {
            return new OperationBoundingGridLines();
        }
    }

}
