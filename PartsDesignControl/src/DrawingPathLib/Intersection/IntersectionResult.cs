using PartsDesignControl.MathLib;

namespace PartsDesignControl.DrawingPathLib.Intersection
{
	/// <summary>
	/// A point where two curves meet, with its parameter on the first curve (T) and on the second (U).
	/// </summary>
	public class IntersectionResult
	{
		private double mT;
		private double mU;
		private PointD mIntersectionPoint;

		public IntersectionResult(double t, double u, PointD intersectionPoint)
		{
			mT = t;
			mU = u;
			mIntersectionPoint = intersectionPoint;
		}

		public double T
		{
			get { return mT; }
			// The setters let callers swap T and U when the curves were intersected in the other
			// order.
			set { mT = value; }
		}

		public double U
		{
			get { return mU; }
			set { mU = value; }
		}

		public PointD intersectionPoint
		{
			get { return mIntersectionPoint; }
		}
	}
}
