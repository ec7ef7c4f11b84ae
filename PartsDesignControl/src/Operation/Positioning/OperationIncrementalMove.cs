/*
 * Nudges the current world selection by a fixed step in one of four directions as a one-shot
 * operation: a MoveCommand anchored at the selection's center is added to history, then moved to
 * the offset point.
 */
using PartsDesignControl.Command;
using System;
using System.Drawing;

namespace PartsDesignControl.Operation.Positioning
{
    public class OperationIncrementalMove : Operation
    {

        public OperationIncrementalMove() : base()
        {
        }

        public override OperationType Execute(params object[] args)
        {

            // args[0] must be a boxed float and args[1] a boxed int; any other boxed type makes
            // these unboxing casts throw InvalidCastException.
            float shiftCount = (float)args[0];
            int moveMultiplier = (int)args[1];
            string moveDirection = args[2].ToString();

            MoveCommand moveCommand = new MoveCommand(GetWorld().GetSelection(), GetWorld().GetSelection().GetCenterPoint());
            GetHistory().Add(moveCommand);

            // The step is shiftCount times moveMultiplier, e.g. 0.5 and 4 make "Left" subtract 2
            // from X; an unmatched direction leaves the command in history with no position
            // update.
            switch (moveDirection)
            {
                case "Left":
                    moveCommand.UpdatePosition(new PointF(moveCommand.LastPoint.X - shiftCount * moveMultiplier, moveCommand.LastPoint.Y)); break;
                case "Up":
                    // Up adds to Y and Down subtracts from it.
                    moveCommand.UpdatePosition(new PointF(moveCommand.LastPoint.X, moveCommand.LastPoint.Y + shiftCount * moveMultiplier)); break;
                case "Down":
                    moveCommand.UpdatePosition(new PointF(moveCommand.LastPoint.X, moveCommand.LastPoint.Y - shiftCount * moveMultiplier)); break;
                case "Right":
                    moveCommand.UpdatePosition(new PointF(moveCommand.LastPoint.X + shiftCount * moveMultiplier, moveCommand.LastPoint.Y)); break;
            }

            return OperationType.OneTimeOperation;
        }

        public override Operation NewInstance()
        {
            return new OperationIncrementalMove();
        }

        public override String GetName()
        {
            return "Incremental Move";
        }
    }
}
