using PartsDesignControl.DrawingItems;

namespace PartsDesignControl.Operation
{
    /// <summary>
    /// Operation for drawing instruction arrows.
    /// This operation allows the user to create directional arrows for instructions.
    /// </summary>
    public class OperationDrawInstructionArrow : OperationSelectionLine
    {
        /// <summary>
        /// True from a MouseDown until a left-button MouseUp; only that MouseUp clears it.
        /// </summary>
        private bool mDown;
        
        public OperationDrawInstructionArrow() : base()
        {
            mDown = false;
        }

        /// <summary>
        /// Return the cursor to by used during the operation
        /// </summary>
        /// <returns>Cursor</returns>
        public System.Windows.Forms.Cursor GetCursor()
        {
            // An odd size puts the crosshair lines on pixel 8, leaving 8 pixels on each side.
            const int Dimension = 17;
            const int HalfDimension = Dimension / 2;
            using (var bitmap = new System.Drawing.Bitmap(Dimension, Dimension))
            {
                using (var graphics = System.Drawing.Graphics.FromImage(bitmap))
                {
                    graphics.Clear(System.Drawing.Color.Transparent);
                    graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
                    using (var crosshair = new System.Drawing.Pen(GetSettings()?.GetColorizer()?.GetDrawingToolCrosshairColor() ?? System.Drawing.Color.Blue, 2))
                    {
                        graphics.DrawLine(crosshair, HalfDimension, 0, HalfDimension, Dimension - 1);
                        graphics.DrawLine(crosshair, 0, HalfDimension, Dimension - 1, HalfDimension);
                    }
                    // The cursor is built from an icon handle taken while the bitmap is still
                    // alive; the bitmap is disposed after return.
                    return new System.Windows.Forms.Cursor(bitmap.GetHicon());
                }
            }
        }

        /// <summary>
        /// Return a new instance of this operation.
        /// </summary>
        /// <returns> new instance </returns>
        public override Operation NewInstance()
        {
            return new OperationDrawInstructionArrow();
        }

        /// <summary>
        /// Return the name.
        /// </summary>
        /// <returns> name </returns>
        public override string GetName()
        {
            return "Draw Instruction Arrow";
        }

        /// <summary>
        /// Receives the MouseDown message.
        /// </summary>
        /// <param name="settings"> drawing settings</param>
        /// <param name="m"> message </param>
        public override void MouseDown(DrawingSettings settings, Drawing m)
        {
            // A repeated MouseDown during a drag changes nothing, so the drag already started
            // carries on.
            if (mDown)
            {
                return;
            }

            mDown = true;
            mLine.DisplayLine = true;
        }

        /// <summary>
        /// Receives the MouseUp message.
        /// </summary>
        /// <param name="settings"> drawingsettings</param>
        /// <param name="m"> message </param>
        public override void MouseUp(DrawingSettings settings, Drawing m)
        {
            var mouseInfo = GetMouse();
            if (mDown && mouseInfo.Button == System.Windows.Forms.MouseButtons.Left)
            {
                // Create a direction arrow with start and end points
                var distanceSquared = (mouseInfo.CurrentPoint.X - mouseInfo.StartPoint.X) * (mouseInfo.CurrentPoint.X - mouseInfo.StartPoint.X) +
                                      (mouseInfo.CurrentPoint.Y - mouseInfo.StartPoint.Y) * (mouseInfo.CurrentPoint.Y - mouseInfo.StartPoint.Y);
                
                // The squared distance is compared to avoid a square root. A one-pixel straight
                // move (1 + 0 = 1) makes no arrow; a one-pixel diagonal (1 + 1 = 2) does.
                if (distanceSquared > 1) // Only create if there's actual movement
                {
                    var arrow = new DirectionArrow(GetSettings(), mouseInfo.StartPoint, mouseInfo.CurrentPoint);
                    GetWorld().Add(arrow);
                }
                mDown = false;
            }
            // The preview line is hidden on any button's release, but mDown stays set unless the
            // left button was released.
            mLine.DisplayLine = false;
        }
    }
}
