using System;
using System.Collections;
using System.Drawing;
using PartsDesignControl.DrawingPath.Transitions;
using PartsDesignControl.MathLib;

namespace PartsDesignControl.DrawingPathLib.Boolean
{
	/// <summary>
	/// A straight segment of a contour between two vertices, with its two sides.
	/// </summary>
	public class Edge
	{
		protected PointD mStart;
		protected PointD mEnd;
		protected bool mRectBuilt;
		protected RectangleF mBoundingRect;
		protected BoundingTree mBoundingTree;

		private ContourVertex mStartVertex;
		private ContourVertex mEndVertex;
		private EdgeSide mInside;
		private EdgeSide mOutside;
		private Transition.TransitionTypeEnum mTransitionType;

		public Edge(ContourVertex start, ContourVertex end)
		{
			mInside = new EdgeSide(this, true);
			mOutside = new EdgeSide(this, false);
			StartVertex = start;
			EndVertex = end;
		}

		public ContourVertex StartVertex
		{
			get { return mStartVertex; }
			set
			{
				mStartVertex = value;
				mStartVertex.AddEdge(this);
				mStart = value.Location;
				mRectBuilt = false;
				mBoundingTree = null;
			}
		}

		public ContourVertex EndVertex
		{
			get { return mEndVertex; }
			set
			{
				mEndVertex = value;
				mEndVertex.AddEdge(this);
				mEnd = value.Location;
				mRectBuilt = false;
				mBoundingTree = null;
			}
		}

		public PointD Start
		{
			get { return mStart; }
		}

		public PointD End
		{
			get { return mEnd; }
		}

		/// <summary>The side that runs from start to end.</summary>
		public EdgeSide Inside
		{
			get { return mInside; }
		}

		/// <summary>The side that runs from end to start.</summary>
		public EdgeSide Outside
		{
			get { return mOutside; }
		}

		/// <summary>The marking of the path transition the edge came from.</summary>
		public Transition.TransitionTypeEnum TransitionType
		{
			get { return mTransitionType; }
			set { mTransitionType = value; }
		}

		public virtual RectangleF GetBoundingRectangle()
		{
			if (!mRectBuilt)
			{
				float minX = (float)Math.Min(mStart.X, mEnd.X);
				float minY = (float)Math.Min(mStart.Y, mEnd.Y);
				mBoundingRect = new RectangleF(minX, minY, (float)Math.Max(mStart.X, mEnd.X) - minX, (float)Math.Max(mStart.Y, mEnd.Y) - minY);
				mRectBuilt = true;
			}
			return mBoundingRect;
		}

		/// <summary>
		/// The bounding box tree of the edge, as a cubic whose control points lie at the thirds of the line.
		/// </summary>
		public virtual BoundingTree GetTree()
		{
			if (mBoundingTree == null)
			{
				PointD third = new PointD(mStart.X + (mEnd.X - mStart.X) / 3.0, mStart.Y + (mEnd.Y - mStart.Y) / 3.0);
				PointD twoThirds = new PointD(mStart.X + (mEnd.X - mStart.X) * 2.0 / 3.0, mStart.Y + (mEnd.Y - mStart.Y) * 2.0 / 3.0);
				mBoundingTree = new BoundingTree(new CubicBezier(mStart, mEnd, third, twoThirds));
			}
			return mBoundingTree;
		}

		/// <summary>The points where this edge meets e, as IntersectionResults (T on this edge, U on e).</summary>
		public ICollection GetIntersections(Edge e)
		{
			return GetTree().Intersect(e.GetTree());
		}

		/// <summary>Positive when p lies left of the line start to end, negative when right, 0 on it.</summary>
		public double IsLeft(PointD p)
		{
			return (mEnd.X - mStart.X) * (p.Y - mStart.Y) - (p.X - mStart.X) * (mEnd.Y - mStart.Y);
		}

		/// <summary>
		/// Splits the edge at parameter t through the vertex v: this edge ends at v, and the returned new edge
		/// runs from v to the old end, bounding the same contours.
		/// </summary>
		public Edge Split(double t, ContourVertex v)
		{
			ContourVertex oldEnd = mEndVertex;
			Edge second;
			if (this is BezierEdge be)
			{
				CubicBezier first = new CubicBezier(mStart, mEnd, be.ControlPoint1, be.ControlPoint2);
				CubicBezier rest = first.Split(t);
				second = new BezierEdge(v, oldEnd, rest.ControlPoint1, rest.ControlPoint2);
				be.ControlPoint1 = first.ControlPoint1;
				be.ControlPoint2 = first.ControlPoint2;
			}
			else
			{
				second = new Edge(v, oldEnd);
			}
			oldEnd.RemoveEdge(this);
			EndVertex = v;
			second.TransitionType = mTransitionType;
			second.Inside.BoundedContours.AddRange(mInside.BoundedContours);
			second.Outside.BoundedContours.AddRange(mOutside.BoundedContours);
			return second;
		}

		public override string ToString()
		{
			return "Start: (" + mStart.X + ", " + mStart.Y + ") End: (" + mEnd.X + ", " + mEnd.Y + ") ";
		}
	}
}
