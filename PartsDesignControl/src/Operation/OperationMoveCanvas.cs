/*
 * Pans the view while the left or middle button drags. The first move of a drag records the camera
 * point and raw pointer position. Each later move sets the camera to that start, offset by the
 * pointer's travel, which is scaled to device units and divided by zoom. Mouse up clears the
 * capture flag so the next drag starts fresh, and releasing any key returns to the previous tool.
 */
using System.Drawing;
using System.Windows.Forms;

namespace PartsDesignControl.Operation
{
    public class OperationMoveCanvas : Operation
    {
        private PointF _startCam;
        private PointF _rawStart;
        /// <summary>
        /// Offsets are measured from the drag's start rather than the last frame, so rounding does
        /// not build up across moves.
        /// </summary>
        private bool _hasCaptured;

        public OperationMoveCanvas() : base() { }

        public override string GetName() => "Move Canvas";
        public override Operation NewInstance()
        {
            OperationMoveCanvas op = new OperationMoveCanvas();
            op.SetRecordableHistory(false);
            return op;
        }

        public override string GetMouseDownCursorName()
        {
            return "handclosed32.ICO";
        }

        public override string GetMouseUpCursorName()
        {
            return "hand32.ICO";
        }

        public override void MouseMove(DrawingSettings settings, Drawing m)
        {
            MouseDragInfo d = GetMouse();

            if (d.Button == MouseButtons.Left || d.Button == MouseButtons.Middle)
            {
                if (!_hasCaptured) // First frame of drag
                {
                    _startCam = settings.GetCameraPoint();
                    _rawStart = d.RawCurrentPoint;
                    _hasCaptured = true;
                }

                float currentZoom = settings.GetZoom();
                float diffX = d.RawCurrentPoint.X - _rawStart.X;
                float diffY = d.RawCurrentPoint.Y - _rawStart.Y;

                // Normalizing to physical device movement and current zoom
                float moveX = (diffX * d.ScalingFactor.X) / currentZoom;
                float moveY = (diffY * d.ScalingFactor.Y) / currentZoom;

                // Example: moving the pointer 100 raw units right at scaling 1 and zoom 2 shifts
                // the camera 50 units toward negative X. Y is added rather than subtracted, so it
                // moves the opposite way to X.
                settings.SetCameraPoint(new PointF(_startCam.X - moveX, _startCam.Y + moveY));
            }

            base.MouseMove(settings, m);
        }

        public override void MouseUp(DrawingSettings settings, Drawing m)
        {
            _hasCaptured = false;

            base.MouseUp(settings, m);
        }

        public override void KeyUp(DrawingSettings settings, Drawing m, Keys k)
        {
            // Return
            settings.SetToPreviousTool();
            settings.FireDrawingChanged();
        }
    }
}
