/*
 * Draws a square handle for a curve control point and lets it be dragged. The box size is divided
 * by zoom, so it keeps the same size on screen. While mDragging is set, the box follows
 * mDragLocation and Transform ignores matrices, so outside transforms do not fight the mouse.
 * Drag, UpdateDrag and EndDrag each snap mLocation to the mouse and return how far it moved.
 * StartDrag only records the press point.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using System;
/***************************************************************
 * ControlHandle                                               
 * Draggable controlpoint of curves.                                   
 **************************************************************/
namespace PartsDesignControl.DrawingItems
{
    public class ControlHandle : SinglePointDrawingItem
    {
        protected PointF mLocation;
        protected SelectionItem mSelectionItem;
        protected DrawingSettings mDrawingSettings;
        protected PointF mStartPos;
        protected bool mDragging;
        protected PointF mDragLocation;
        public ControlHandle(DrawingSettings d, float x, float y)
        {
            mLocation = new PointF(x, y);
            mDrawingSettings = d;
            mSelectionItem = new SinglePointSelectionItem(this);
            mDragging = false;
            mDragLocation = new PointF(x, y);
        }

        public override void Draw(DrawingSettings d, Graphics g, DrawMode m)
        {
            using (Pen p = new Pen(d.GetColorizer()?.GetControlHandleColor() ?? System.Drawing.Color.Blue, d.GetLineWidth()))
            {
                RectangleF f = GetBoundingRectangle(false);
                g.DrawRectangle(p, f.X, f.Y, f.Width, f.Height);
            }
            base.Draw(d, g, m);
        }

        public virtual void CalculatePosition()
        {
            RectangleF r = GetBoundingRectangle(false);
            // Recentres on the box, then adds half the border to undo the box's offset. At zoom 1
            // with location x=1, the box runs from 0.957 over a width of 0.068, so its center is
            // 0.991. Adding 0.009 gives back 1.0, so a handle that is not dragging keeps its
            // location.
            float boxW = 0.018f / mDrawingSettings.GetZoom();
            mLocation = new PointF(r.X + (r.Width / 2) + (boxW / 2), r.Y + (r.Height / 2) + (boxW / 2));
        }

        public override RectangleF GetBoundingRectangle(bool ultraPrecise)
        {
            // Both sizes scale as 1/zoom: at zoom 2, boxSz is 0.025 and boxW is 0.009. The box is
            // shifted by boxW/2 toward the minimum corner. For location (1,1) at zoom 1 it spans
            // 0.957 to 1.025 on each axis.
            float boxSz = 0.05f / mDrawingSettings.GetZoom();
            float boxW = 0.018f / mDrawingSettings.GetZoom();
            // While dragging, the box is built around the drag location instead of mLocation.
            if (mDragging)
            {
                return new RectangleF(
                                        new PointF(mDragLocation.X - (boxSz / 2) - boxW, 
                                                   mDragLocation.Y - (boxSz / 2) - boxW),
                                        new SizeF(boxSz + boxW, boxSz + boxW)
                                     );              
            }

            return new RectangleF(
                                    new PointF(mLocation.X - (boxSz / 2) - boxW,
                                               mLocation.Y - (boxSz / 2) - boxW),
                                    new SizeF(boxSz + boxW, boxSz + boxW)
                                 );
        }

        public override PointF GetCenterPosition()
        {
            return mLocation;
        }

        public override void Transform(Matrix m, TransformType t)
        {
            // Matrices are skipped during a drag so the mouse alone sets the position.
            if (!mDragging)
            {
                mLocation = PointTransformer.Transform(m, mLocation);
            }
        }

        public void Dragging(bool dragState)
        {
            mDragging = dragState;
        }

        public override SelectionItem HitTest(float x, float y)
        {
            // Returns the single selection item created in the constructor, or null on a miss.
            if (GetBoundingRectangle().Contains(x, y)) return mSelectionItem;
            return null;
        }

        public SelectionItem HitTestZoom(float x, float y)
        {
            // Grows the box by 1/(2·zoom) on each side. At zoom 4, each side grows 0.125, so
            // clicks just outside the drawn square still hit.
            float f = 1 / mDrawingSettings.GetZoom();
            RectangleF r = GetBoundingRectangle();
            r.Inflate(f / 2, f / 2);
            if (r.Contains(x, y)) return mSelectionItem;
            return null;
        }

        public virtual PointF Drag(PointF mousePos)
        {
            // The offset is measured from the current location, not from mStartPos. The location
            // then equals the mouse position exactly.
            PointF d = new PointF(mousePos.X - mLocation.X, mousePos.Y - mLocation.Y);
            mLocation.X = mLocation.X + d.X;
            mLocation.Y = mLocation.Y + d.Y;
            // Keeps the drag location equal to mLocation so the drawn box follows the mouse.
            mDragLocation = mLocation;
            return d;
        }

        public virtual void StartDrag(PointF mousePos)
        {
            // Only stores the press point; the location does not change until a drag update
            // arrives.
            mStartPos = mousePos;
        }

        public virtual PointF UpdateDrag(PointF mousePos)
        {
            // Same snapping as Drag: moves to the mouse and returns the step taken.
            PointF d = new PointF(mousePos.X - mLocation.X, mousePos.Y - mLocation.Y);
            mLocation.X = mLocation.X + d.X;
            mLocation.Y = mLocation.Y + d.Y;
            mDragLocation = mLocation;
            return d;
        }

        public virtual PointF EndDrag(PointF mousePos)
        {
            // The final step is applied the same way. Dragging(false) must still be called to
            // leave drag mode.
            PointF d = new PointF(mousePos.X - mLocation.X, mousePos.Y - mLocation.Y);
            mLocation.X = mLocation.X + d.X;
            mLocation.Y = mLocation.Y + d.Y;
            mDragLocation = mLocation;
            return d;
        }

        /// <summary>
        /// Returns the current location of this control handle in world coordinates (inches).
        /// </summary>
        public PointF GetLocation()
        {
            // After any drag call this equals mDragLocation.
            return mLocation;
        }

    }
}
