using System.Collections;
using PartsDesignControl.MathLib;

namespace PartsDesignControl.DrawingPathLib.Boolean
{
	/// <summary>
	/// A point of a contour and the edges that meet there.
	/// </summary>
	public class ContourVertex
	{
		private PointD mLocation;
		private ArrayList mEdges;

		public ContourVertex(PointD location)
		{
			mLocation = location;
			mEdges = new ArrayList();
		}

		public PointD Location
		{
			get { return mLocation; }
		}

		public double X
		{
			get { return mLocation.X; }
		}

		public double Y
		{
			get { return mLocation.Y; }
		}

		/// <summary>The edges that start or end here.</summary>
		public ArrayList Edges
		{
			get { return mEdges; }
		}

		public void AddEdge(Edge e)
		{
			if (!mEdges.Contains(e))
			{
				mEdges.Add(e);
			}
		}

		public void RemoveEdge(Edge e)
		{
			mEdges.Remove(e);
		}
	}
}
