/*
 * Orders drawing items by the smaller horizontal edge of each item's bounding rectangle, so
 * sorting with it places items from left to right.
 */
using System;
using System.Collections;

namespace PartsDesignControl.Plotter
{
    public class LeftmostEntityComparer : IComparer
	{
		public LeftmostEntityComparer()
		{
		}
    
        public int Compare(Object x, Object y)
        {
            DrawingItem xe = (DrawingItem)x;
            DrawingItem ye = (DrawingItem)y;
            System.Drawing.RectangleF brx = xe.GetBoundingRectangle(true);
            System.Drawing.RectangleF bry = ye.GetBoundingRectangle(true);
            // Math.Min of Left and Right gives the leftmost edge even when a rectangle's width is
            // negative. Equal edges return 0, which leaves tie order to the sort algorithm.
            float xposx = Math.Min(brx.Left, brx.Right);
            float xposy = Math.Min(bry.Left, bry.Right);

            if (xposx < xposy)
            {
                return -1;
            }
            else if (xposx > xposy)
            {
                return 1;
            }
            else
            {
                return 0;
            }

        }
	}
}
