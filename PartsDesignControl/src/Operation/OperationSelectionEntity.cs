using System;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace PartsDesignControl.Operation
{
    /// <summary>
    /// Base of the tools that draw a rubber band (a rectangle or an ellipse) from the point where the
    /// mouse went down to the point where it is now. While it is displayed the band is an item of the
    /// drawing, so that the drawing paints it.
    /// </summary>
    public abstract class OperationSelectionEntity : Operation
    {
        public enum SelectionEntityDisplayTypes
        {
            Rectangle,
            Ellipse
        }

        private SelectionEntityDisplayTypes mDisplayType;
        /// <summary>
        /// One band item is created per tool and reused. Showing and hiding only add it to the
        /// drawing or take it out.
        /// </summary>
        private SelectionEntityItem mSelectionEntity;
        private bool mDisplaySelectionEntity;

        public OperationSelectionEntity(SelectionEntityDisplayTypes displayType)
        {
            mDisplayType = displayType;
            mSelectionEntity = new SelectionEntityItem(this);
        }

        /// <summary>Shows or hides the rubber band.</summary>
        public void SetDisplaySelectionEntity(bool display)
        {
            // The flag is set before the drawing check. With no drawing, GetRectangleDisplay still
            // reports the band as shown, even though nothing was added.
            mDisplaySelectionEntity = display;
            Drawing world = GetWorld();
            if (world == null)
                return;
            if (display)
                world.AddDrawingItem(mSelectionEntity);
            else
                world.RemoveDrawingItem(mSelectionEntity);
        }

        /// <summary>True while the rubber band is shown.</summary>
        public bool GetRectangleDisplay()
        {
            return mDisplaySelectionEntity;
        }

        /// <summary>The rectangle between the mouse-down point and the current mouse point, in world units.</summary>
        public RectangleF GetSelectionRectangle()
        {
            MouseDragInfo m = GetMouse();
            // Before the tool has mouse data, the band is an empty rectangle.
            if (m == null)
                return RectangleF.Empty;
            // Min/max makes the rectangle the same whatever way the mouse was dragged, and keeps
            // width and height never negative. Start (10,5) and current (4,8) give X 4, Y 5, width
            // 6, height 3.
            return RectangleF.FromLTRB(Math.Min(m.StartPoint.X, m.CurrentPoint.X), Math.Min(m.StartPoint.Y, m.CurrentPoint.Y),
                Math.Max(m.StartPoint.X, m.CurrentPoint.X), Math.Max(m.StartPoint.Y, m.CurrentPoint.Y));
        }

        public override void OnDeinitialize()
        {
            // The band is taken out of the drawing first, so it is not left painted after the tool
            // ends.
            SetDisplaySelectionEntity(false);
            base.OnDeinitialize();
        }

        private class SelectionEntityItem : DrawingItem
        {
            private OperationSelectionEntity mOperation;

            public SelectionEntityItem(OperationSelectionEntity operation)
            {
                mOperation = operation;
                Zorder = -100;
            }

            public override void Draw(DrawingSettings d, Graphics g)
            {
                RectangleF r = mOperation.GetSelectionRectangle();
                // With no colorizer, the band is blue. The pen is disposed after each paint.
                using (Pen p = new Pen(d.GetColorizer()?.GetDrawingToolCrosshairColor() ?? Color.Blue, d.GetLineWidth()))
                {
                    p.DashStyle = DashStyle.Dash;
                    // The ellipse is drawn inside the same rectangle as the band, so both shapes
                    // share bounds.
                    if (mOperation.mDisplayType == SelectionEntityDisplayTypes.Ellipse)
                        g.DrawEllipse(p, r);
                    else
                        g.DrawRectangle(p, r.X, r.Y, r.Width, r.Height);
                }
            }

            /// <summary>
            /// The bounds follow the mouse, so they change on every move while the band is shown.
            /// </summary>
            public override RectangleF GetBoundingRectangle(bool ultraPrecise)
            {
                return mOperation.GetSelectionRectangle();
            }
        }
    }
}
