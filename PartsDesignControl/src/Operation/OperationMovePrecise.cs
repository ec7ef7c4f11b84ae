/*
 * Moves the whole selection by a MoveProperties value passed as the first argument. It picks an
 * anchor point on the selection's bounding rectangle. The destination is either the given
 * coordinates (absolute) or the anchor plus an offset (relative). A MoveCommand from anchor to
 * destination is then executed and recorded in history, and the tool finishes after this one call.
 */
using System.Drawing;
using PartsDesignControl.Command;

namespace PartsDesignControl.Operation
{
    /// <summary>
    /// Moves all the selected entities a set amount
    /// </summary>
    public class OperationMovePrecise : Operation
    {
        #region Methods - Public
        public override string GetName()
        {
            return "Move Precise";
        }

        public override Operation NewInstance()
        {
            return new OperationMovePrecise();
        }

        public override OperationType Execute(params object[] args)
        {
            // args[0] must be a MoveProperties; any other argument fails the cast.
            MoveProperties p = (MoveProperties)args[0];

            Selection selection = GetWorld().GetSelection();

            // Get the first selected entity's bounding rectangle
            RectangleF selBoundingRec = selection.GetBoundingRectangle(true);

            // Get the bound select point
            PointF boundPoint = PointF.Empty;
            PointF destPoint = PointF.Empty;

            // Top reads the rectangle's Bottom and bottom reads its Top, so Y is taken as
            // increasing upward. For a rectangle at (0,0) sized 10 by 4, TopRight is (10,4) and
            // BotLeft is (0,0). An unmatched MovePoint leaves the anchor at (0,0).
            switch (p.MovePoint)
            {
                case SelectionMovePoint.TopLeft:
                    boundPoint = new PointF(selBoundingRec.Left, selBoundingRec.Bottom);
                    break;
                case SelectionMovePoint.TopCenter:
                    boundPoint = new PointF(selBoundingRec.Left + (selBoundingRec.Width / 2), selBoundingRec.Bottom);
                    break;
                case SelectionMovePoint.TopRight:
                    boundPoint = new PointF(selBoundingRec.Right, selBoundingRec.Bottom);
                    break;
                case SelectionMovePoint.MidLeft:
                    boundPoint = new PointF(selBoundingRec.Left, selBoundingRec.Top + (selBoundingRec.Height / 2));
                    break;
                case SelectionMovePoint.MidCenter:
                    boundPoint = new PointF(selBoundingRec.Left + (selBoundingRec.Width / 2), selBoundingRec.Top + (selBoundingRec.Height / 2));
                    break;
                case SelectionMovePoint.MidRight:
                    boundPoint = new PointF(selBoundingRec.Right, selBoundingRec.Top + (selBoundingRec.Height / 2));
                    break;
                case SelectionMovePoint.BotLeft:
                    boundPoint = new PointF(selBoundingRec.Left, selBoundingRec.Top);
                    break;
                case SelectionMovePoint.BotCenter:
                    boundPoint = new PointF(selBoundingRec.Left + (selBoundingRec.Width / 2), selBoundingRec.Top);
                    break;
                case SelectionMovePoint.BotRight:
                    boundPoint = new PointF(selBoundingRec.Right, selBoundingRec.Top);
                    break;
            }


            // Relative example: anchor (10,4) with X 2 and Y -1 gives destination (12,3). Absolute
            // places the anchor exactly at (X,Y). An unmatched type leaves the destination at
            // (0,0).
            switch (p.MoveType)
            {
                case SelectionMoveType.Absolute:
                    {
                        destPoint = new PointF(p.X, p.Y);
                    }
                    break;
                case SelectionMoveType.Relative:
                    {
                        destPoint = new PointF(boundPoint.X + p.X, boundPoint.Y + p.Y);

                    }
                    break;
            }

            MoveCommand cmd = new MoveCommand(selection, boundPoint, destPoint);
            cmd.Execute();
            GetHistory().Add(cmd);

            return OperationType.OneTimeOperation;
        }
        #endregion
    }
}
