using System.Drawing;

namespace PartsDesignControl.DrawingPathLib.Intersection
{
	/// <summary>
	/// A bounding rectangle for the quick overlap test before two curves are intersected.
	/// Edges that only touch count as overlapping, so flat (zero height or width) boxes of lines work.
	/// </summary>
	public class IntersectRectangle
	{
		private RectangleF mRect;

		public IntersectRectangle(RectangleF rect)
		{
			mRect = rect;
		}

		public bool Overlap(IntersectRectangle other)
		{
			// Uses <= so touching edges overlap, and a line's zero-height box still meets others.
			return mRect.Left <= other.mRect.Right && other.mRect.Left <= mRect.Right
				&& mRect.Top <= other.mRect.Bottom && other.mRect.Top <= mRect.Bottom;
		}
	}
}
