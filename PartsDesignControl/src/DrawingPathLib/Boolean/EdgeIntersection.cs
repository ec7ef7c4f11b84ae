using PartsDesignControl.MathLib;

namespace PartsDesignControl.DrawingPathLib.Boolean
{
	/// <summary>
	/// A point where an edge of a contour meets another contour: the contour, its edge, the parameter of
	/// the point on that edge, and the split point that the vertices of all contours at this point share.
	/// </summary>
	public class EdgeIntersection
	{
		private Contour mIntersectedContour;
		private Edge mEdge;
		private double mParam;
		private PointD mPoint;
		private ContourSplitPoint mContourSplitPoint;

		public EdgeIntersection(Contour contour, Edge edge, double param, PointD point, ContourSplitPoint splitPoint)
		{
			mIntersectedContour = contour;
			mEdge = edge;
			mParam = param;
			mPoint = point;
			mContourSplitPoint = splitPoint;
		}

		public Contour IntersectedContour
		{
			get { return mIntersectedContour; }
		}

		public Edge Edge
		{
			get { return mEdge; }
		}

		public double Param
		{
			get { return mParam; }
		}

		public PointD Point
		{
			get { return mPoint; }
		}

		public ContourSplitPoint ContourSplitPoint
		{
			get { return mContourSplitPoint; }
		}
	}
}
