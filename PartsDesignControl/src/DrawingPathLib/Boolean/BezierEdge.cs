using System;
using System.Drawing;
using System.Numerics;
using PartsDesignControl.MathLib;



namespace PartsDesignControl.DrawingPathLib.Boolean
{
	/// <summary>
	/// Represents a cubic bezier segement within a contour.
	/// </summary>
	public class BezierEdge : Edge
	{
		
        private PointD mControlPoint1;  //First control point. Note : Has a spatial relationship with the start point.
        private PointD mControlPoint2;	//Second control point. 

		/// <summary>
		/// Constructor for BezierEdge class
		/// </summary>
		/// <param name="start">The start vertex of the edge</param>
		/// <param name="end">The end vertex of the edge</param>
		/// <param name="cp1">The first control point of the bezier curve.</param>
		/// <param name="cp2">The second control point of the bezier curve.</param>
		public BezierEdge(ContourVertex start, ContourVertex end, PointD cp1, PointD cp2)
			: base(start, end)
		{
			mControlPoint1 = cp1;
			mControlPoint2 = cp2;
		}

		/// <summary>
		/// Returns the bounding rectangle of the BezierEdge segment
		/// </summary>
		public override RectangleF GetBoundingRectangle()
		{
			// The box spans both end points and both control points. A cubic lies inside the hull
			// of its four points, so the box encloses the curve but can be looser than its tight
			// bounds.
			if (!mRectBuilt)
			{	
				// Coordinates are narrowed to float, so the box can differ slightly from the
				// double-precision points.
				float minX = (float)Math.Min(mStart.X, mEnd.X);
				minX = (float)Math.Min(minX, mControlPoint1.X);
				minX = (float)Math.Min(minX, mControlPoint2.X);
				
				float maxX = (float)Math.Max(mStart.X, mEnd.X);
				maxX = (float)Math.Max(maxX, mControlPoint1.X);
				maxX = (float)Math.Max(maxX, mControlPoint2.X);
				
				float minY = (float)Math.Min(mStart.Y, mEnd.Y);
				minY = (float)Math.Min(minY, mControlPoint1.Y);
				minY = (float)Math.Min(minY, mControlPoint2.Y);
				
				float maxY = (float)Math.Max(mStart.Y, mEnd.Y);
				maxY = (float)Math.Max(maxY, mControlPoint1.Y);
				maxY = (float)Math.Max(maxY, mControlPoint2.Y);

				// Width and height are never negative, because each max starts from the same pair
				// of values as its min.
				mBoundingRect = new RectangleF(minX,minY, maxX-minX, maxY-minY);
			}
			return mBoundingRect;
		}

		/// <summary>
		/// The first control point of the Bezier
		/// </summary>
		public PointD ControlPoint1
		{
			set
			{
				mControlPoint1 = value;
			}
			get
			{
				return mControlPoint1;
			}
		}

        /// <summary>
        /// Creates a binary bounding box tree of the cubic bezier.
        /// </summary>
        /// <returns></returns>
        /// 
        public override BoundingTree GetTree()
        {
            // Built once on the first call and reused after that, so it reflects the end and
            // control points as they were at that moment.
            if (mBoundingTree == null)
            {
                mBoundingTree = new BoundingTree(new CubicBezier(this.Start, this.End, this.ControlPoint1, this.ControlPoint2));
            }
            return mBoundingTree;
        }



        /// <summary>
        /// Provides a string describing the properties of the BezierEdge.
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            return base.ToString() + "CP1: " + mControlPoint1.ToString() + " CP2: " + mControlPoint2.ToString();
        }

        /// <summary>
        /// The second control point of the Bezier
        /// </summary>
        public PointD ControlPoint2
        {
            set
            {
                mControlPoint2 = value;
            }
            get
            {
                return mControlPoint2;
            }
        }
		
	}
}
