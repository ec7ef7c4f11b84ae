/*
 * Wraps another operation and turns arrow key presses into nudges of the current selection. Each
 * nudge is recorded in the command history as its own MoveCommand. Up and Down go to the base
 * class instead when the wrapped operation reports that it wants arrow keys for rotation. Every
 * non-arrow key also goes to the base class.
 */
using PartsDesignControl;
using PartsDesignControl.Command;
using System.Drawing;
using System.Windows.Forms;

namespace PartsDesignControl.Operation
{
    public class KeyboardMovementOperationWrapper : GenericOperationWrapper
    {
        
        /// <summary>
        /// Wraps a fresh copy of the inner operation rather than sharing it, so each new wrapper
        /// drives its own inner instance.
        /// </summary>
        override public Operation NewInstance()
        {
            return new KeyboardMovementOperationWrapper(GetUnderlyingOperation().NewInstance());
        }

        /// <summary>
        /// Move command for the key press being handled. It is reset to null at the end of every
        /// KeyPress, so no two presses share one command.
        /// </summary>
        private MoveCommand? mCmd = null;

        public KeyboardMovementOperationWrapper(Operation baseOp) : base(baseOp)
        {

        }

        public override void OnInitialize(MouseDragInfo m, DrawingSettings s, Drawing w)
        {
            base.OnInitialize(m, s, w);
        }

        public override void KeyPress(DrawingSettings settings, Drawing m, Keys k, Keys modifierKey)
        {
            // Masks off the modifier bits so that Shift+Up compares equal to Up; the modifiers are
            // read from modifierKey below.
            Keys key = k & Keys.KeyCode;

            Operation? activeOp = GetUnderlyingOperation();
            if (activeOp != null && activeOp.WantsArrowKeysForRotation() && (key == Keys.Up || key == Keys.Down))
            {
                base.KeyPress(settings, m, k, modifierKey);
                return;
            }

            // Start command if needed
            if (mCmd == null && (key == Keys.Up || key == Keys.Down ||
                               key == Keys.Left || key == Keys.Right))
            {
                // The command starts at the selection's center point and is added to the history
                // before it is moved, so UpdatePosition below offsets from that center.
                mCmd = new MoveCommand(m.GetSelection(), m.GetSelection().CenterPoint);
                GetHistory().Add(mCmd);
            }

            // Determine nudge distance
            // Support Shift+arrow for 10x movement
            float nudgeMultiplier = (modifierKey & Keys.Shift) == Keys.Shift ? 10.0f : 1.0f;

            // Apply movement
            switch (key)
            {
                // Up adds to Y and Down subtracts from it; Left and Right change X in the same
                // way.
                case Keys.Up:
                    if (mCmd != null)
                        mCmd.UpdatePosition(new PointF(
                            mCmd.LastPoint.X,
                            mCmd.LastPoint.Y + settings.GetNudgeIncrement() * nudgeMultiplier));
                    break;

                case Keys.Down:
                    if (mCmd != null)
                        mCmd.UpdatePosition(new PointF(
                            mCmd.LastPoint.X,
                            mCmd.LastPoint.Y - settings.GetNudgeIncrement() * nudgeMultiplier));
                    break;

                case Keys.Left:
                    if (mCmd != null)
                        mCmd.UpdatePosition(new PointF(
                            mCmd.LastPoint.X - settings.GetNudgeIncrement() * nudgeMultiplier,
                            mCmd.LastPoint.Y));
                    break;

                case Keys.Right:
                    if (mCmd != null)
                        mCmd.UpdatePosition(new PointF(
                            mCmd.LastPoint.X + settings.GetNudgeIncrement() * nudgeMultiplier,
                            mCmd.LastPoint.Y));
                    break;

                // Any other key is handed to the base class unchanged, including its modifier
                // bits.
                default:
                    base.KeyPress(settings, m, k, modifierKey);
                    break;
            }

            mCmd = null;
        }
    }

}
