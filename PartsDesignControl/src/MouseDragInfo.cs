using System;
using System.Drawing;
using System.Windows.Forms;

namespace PartsDesignControl
{
    /// <summary>
    /// The state of the mouse as the control hands it to the current tool: where a press started
    /// and where the mouse is now, in world units and in screen pixels, which button is down and
    /// what was clicked.
    /// </summary>
    public class MouseDragInfo
    {
        public PointF StartPoint { get; set; }

        public PointF CurrentPoint { get; set; }

        public PointF RawStartPoint { get; set; }

        public PointF RawCurrentPoint { get; set; }

        public MouseButtons Button { get; set; }

        /// <summary>World units per screen pixel in x and y at zoom 1.</summary>
        public PointF ScalingFactor { get; set; } = new PointF(1, 1);

        public DrawingItem ItemClicked { get; set; }

        public bool ClickedInsideEntity { get; set; }

        public bool ClickedItemIsSelected { get; set; }

        /// <summary>True once the mouse has moved, with a button down, further than the system's drag distance.</summary>
        public bool IsDrag()
        {
            // With no button down, a move never counts as a drag, however far the mouse went.
            if (Button == MouseButtons.None)
                return false;
            Size drag = SystemInformation.DragSize;
            // Half of DragSize on either axis is enough. For a 4x4 drag size, a move of more than
            // 2 pixels in x or y counts. Raw pixel points are used, so zoom does not change the
            // threshold.
            return Math.Abs(RawCurrentPoint.X - RawStartPoint.X) > drag.Width / 2f
                || Math.Abs(RawCurrentPoint.Y - RawStartPoint.Y) > drag.Height / 2f;
        }
    }
}
