/*
 * Draws another drawing item's bounds as a dotted rectangle, then runs the base drawing. The box
 * is captured once, either from the item's precise bounds or from a rectangle the caller gives. It
 * does not follow later changes to the item. Replacing the item with SetDrawingItem or
 * UpdateDrawingItem leaves the old box in place until RecalculateBox runs, and Transform leaves it
 * unchanged.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
/***************************************************************
 * BoundingBoxItem                                             
 * Draws a DrawingItem's bounding box.                                   
 **************************************************************/
namespace PartsDesignControl.DrawingItems
{
    public class BoundingBoxItem : DrawingItem , ITransformable
    {
        private RectangleF mBoundRect;
        private DrawingItem mDrawingItem;
        public BoundingBoxItem(DrawingItem di)
        {
            // Takes a snapshot of the item's precise bounds, so the item must not be null here.
            mBoundRect = di.GetBoundingRectangle(true);
            mDrawingItem = di;
        }

        /// <summary>
        /// The given box is stored as is and is not checked against di's real bounds.
        /// </summary>
        public BoundingBoxItem(RectangleF box, DrawingItem di)
        {
            mBoundRect = box;
            mDrawingItem = di;
        }

        public DrawingItem GetDrawingItem()
        {
            return mDrawingItem;
        }

        public void SetDrawingItem(DrawingItem di)
        {
            mDrawingItem = di;
        }

        public override SelectionItem GetSelectionItem()
        {
            // The bounding box is a visual aid, not a user-selectable object.
            // Clicking within it should select whatever is under the cursor,
            // so we return NonFunctionalSelectionItem to neutralize hit testing.
            return new NonFunctionalSelectionItem(this);
        }

        public override void Draw(DrawingSettings d, Graphics g, DrawMode m)
        {
            // Fall back to a thin pen when no colorizer supplies a width.
            float boxWidth = d.GetColorizer()?.GetBoundingBoxWidth() ?? 0.001f;
            // The color falls back to gray and the width to 0.001 when there is no colorizer.
            using (Pen p = new Pen(
                d.GetColorizer()?.GetBoundingBoxColor() ?? System.Drawing.Color.Gray,
                boxWidth))
            {
                p.DashStyle = DashStyle.Dot;
                // Draws the four edges one by one: top, right, bottom, then left, each ending
                // where the next begins.
                g.DrawLine(p, new PointF(mBoundRect.Left, mBoundRect.Top), new PointF(mBoundRect.Right, mBoundRect.Top));
                g.DrawLine(p, new PointF(mBoundRect.Right, mBoundRect.Top), new PointF(mBoundRect.Right, mBoundRect.Bottom));
                g.DrawLine(p, new PointF(mBoundRect.Right, mBoundRect.Bottom), new PointF(mBoundRect.Left, mBoundRect.Bottom));
                g.DrawLine(p, new PointF(mBoundRect.Left, mBoundRect.Bottom), new PointF(mBoundRect.Left, mBoundRect.Top));
            }

            // Still draw underlying item
            base.Draw(d, g, m);
        }

        /// <summary>
        /// Does nothing, so a transform never moves the box; only RecalculateBox changes it.
        /// </summary>
        public void Transform(Matrix m, TransformType t)
        {
        }

        public override RectangleF GetBoundingRectangle(bool ultraPrecise)
        {
            // Returns the stored snapshot whatever the flag is, so it can be stale if the item has
            // changed since it was taken.
            return mBoundRect;
        }

        public void RecalculateBox()
        {
            // Call this after swapping the item to bring the box back in step.
            mBoundRect = mDrawingItem.GetBoundingRectangle(true);
        }

        public void UpdateDrawingItem(DrawingItem newItem)
        {
            mDrawingItem = newItem;
        }

        public PointF GetCenterPosition()
        {
            // Always returns (0,0), not the box's center.
            return new PointF();
        }
    }
}
