using System.Drawing;
using System.Windows.Forms;

namespace PartsDesignControl.Operation
{
    /// <summary>
    /// Base of the tools that act on a box dragged with the left button, or on the point clicked when the
    /// mouse did not move far enough to drag.
    /// </summary>
    public abstract class OperationSelectionRectangleSelector : OperationSelectionEntity
    {
        /// <summary>
        /// True only from a left-button down until the next mouse up.
        /// </summary>
        private bool mDown;

        public OperationSelectionRectangleSelector()
            : base(SelectionEntityDisplayTypes.Rectangle)
        {
        }

        /// <summary>Called when a box was dragged; <paramref name="selectionRectangle"/> is in world units.</summary>
        public abstract void OnDragBoxDone(DrawingSettings settings, Drawing world, RectangleF selectionRectangle);

        /// <summary>Called on a click; the point is the mouse's start point.</summary>
        public abstract void OnSingleClick(DrawingSettings settings, Drawing world);

        public override void MouseDown(DrawingSettings settings, Drawing m)
        {
            // Another button clears the flag, so its move and release do nothing.
            mDown = GetMouse().Button == MouseButtons.Left;
        }

        public override void MouseMove(DrawingSettings settings, Drawing m)
        {
            // The band first shows once the mouse counts as dragging. After that this check is
            // skipped, because the band is already shown.
            if (mDown && !GetRectangleDisplay() && GetMouse().IsDrag())
                SetDisplaySelectionEntity(true);
        }

        public override void MouseUp(DrawingSettings settings, Drawing m)
        {
            if (!mDown)
                return;
            // The flag is cleared before the callbacks, so a later release without a new down is
            // ignored.
            mDown = false;
            // Whether the band was shown is read before hiding it, since hiding clears the flag
            // that tells a drag from a click.
            bool dragged = GetRectangleDisplay();
            SetDisplaySelectionEntity(false);
            if (dragged)
                OnDragBoxDone(settings, m, GetSelectionRectangle());
            else
                OnSingleClick(settings, m);
            settings.FireDrawingChanged();
        }
    }
}
