using System.Collections;
using PartsDesignControl.MathLib;

namespace PartsDesignControl.DrawingPathLib.Boolean
{
	/// <summary>
	/// One side of an edge: the Inside side runs from the edge's start to its end, the Outside side back.
	/// Next links the sides around the region that the side bounds; BoundedContours are the contours
	/// whose inside lies on this side of the edge.
	/// </summary>
	public class EdgeSide
	{
		private Edge mParent;
		private bool mForward;
		private EdgeSide mNext;
		private EdgeSide mPrevious;
		private bool mWalked;
		private ArrayList mBoundedContours;

		public EdgeSide(Edge parent, bool forward)
		{
			mParent = parent;
			mForward = forward;
			mBoundedContours = new ArrayList();
		}

		public Edge Parent
		{
			get { return mParent; }
		}

		/// <summary>Where the side starts: the edge's start for the Inside side, its end for the Outside side.</summary>
		public PointD ParentStart
		{
			get { return mForward ? mParent.Start : mParent.End; }
		}

		public PointD ParentEnd
		{
			get { return mForward ? mParent.End : mParent.Start; }
		}

		public EdgeSide Next
		{
			get { return mNext; }
			set { mNext = value; }
		}

		public EdgeSide Previous
		{
			get { return mPrevious; }
			set { mPrevious = value; }
		}

		public bool Walked
		{
			get { return mWalked; }
			set { mWalked = value; }
		}

		public ArrayList BoundedContours
		{
			get { return mBoundedContours; }
		}
	}
}
