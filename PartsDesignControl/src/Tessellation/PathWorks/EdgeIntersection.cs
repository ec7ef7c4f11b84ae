using System.Drawing;

namespace PartsDesignControl.Tessellation.PathWorks
{
	/// <summary>
	/// The point where two path edges cross, with the parameter of that point on each of them.
	/// </summary>
	public class EdgeIntersection
	{
		private PointF mPoint;
		private float mMyParameter;
		private float mEdgeParameter;

		/// <summary>
		/// Set only here, since the type has no setters, so an intersection never changes once
		/// made.
		/// </summary>
		public EdgeIntersection(PointF point, float myParameter, float edgeParameter)
		{
			mPoint = point;
			mMyParameter = myParameter;
			mEdgeParameter = edgeParameter;
		}

		public PointF Point
		{
			get { return mPoint; }
		}

		public float MyParameter
		{
			get { return mMyParameter; }
		}

		public float EdgeParameter
		{
			get { return mEdgeParameter; }
		}
	}
}
