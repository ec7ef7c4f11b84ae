/*
 * Collects the EdgeIntersections that lie on one contour. The first one added fixes that contour,
 * which MatchContour compares by reference.
 */
using System.Collections;

namespace PartsDesignControl.DrawingPathLib.Boolean
{
	/// <summary>
	/// The intersections that lie on one contour.
	/// </summary>
	public class EdgeIntersectionArray
	{
		private Contour mContour;
		private ArrayList mIntersections;

		public EdgeIntersectionArray()
		{
			mIntersections = new ArrayList();
		}

		public void AddIntersection(EdgeIntersection ei)
		{
			if (mContour == null)
			{
				mContour = ei.IntersectedContour;
			}
			mIntersections.Add(ei);
		}

		public bool MatchContour(Contour c)
		{
			return mContour == c;
		}

		public ArrayList Intersections
		{
			get { return mIntersections; }
		}
	}
}
