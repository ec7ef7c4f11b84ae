/*
 * Finds where two cubic curves cross by recursive subdivision. Each node holds one parameter range
 * of its curve and the box of that piece's four control points, which the curve never leaves.
 * Intersect drops pairs whose boxes miss and halves the larger piece that is not yet flat. Once
 * both pieces are flat, it intersects their chords and maps the chord parameters back onto the
 * whole curves. Children are built on first need and kept, so later intersections against the same
 * tree reuse them.
 */
using System;
using System.Collections;
using PartsDesignControl.DrawingPathLib.Intersection;
using PartsDesignControl.MathLib;

namespace PartsDesignControl.DrawingPathLib.Boolean
{
	/// <summary>
	/// A binary tree of bounding boxes over a cubic Bezier: each node halves its parent's parameter range
	/// (de Casteljau), down to pieces flat enough to be taken as their chords.
	/// </summary>
	public class BoundingTree
	{
		private const double FLATNESS = 1e-7;
		/// <summary>
		/// Forty halvings leave a range of about 1e-12 of the curve. IsFlat then accepts the piece
		/// whatever its shape, so the recursion always ends.
		/// </summary>
		private const int MAX_DEPTH = 40;
		private const double SAME_POINT = 1e-6;

		private CubicBezier mCurve;
		private double mTMin;
		private double mTMax;
		private int mDepth;
		private double mMinX, mMinY, mMaxX, mMaxY;
		private BoundingTree mLeft;
		private BoundingTree mRight;

		public BoundingTree(CubicBezier curve)
			: this(curve, 0.0, 1.0, 0)
		{
		}

		private BoundingTree(CubicBezier curve, double tMin, double tMax, int depth)
		{
			mCurve = curve;
			mTMin = tMin;
			mTMax = tMax;
			mDepth = depth;
			PointD[] points = { curve.Start, curve.ControlPoint1, curve.ControlPoint2, curve.End };
			mMinX = mMaxX = points[0].X;
			mMinY = mMaxY = points[0].Y;
			foreach (PointD p in points)
			{
				mMinX = Math.Min(mMinX, p.X);
				mMaxX = Math.Max(mMaxX, p.X);
				mMinY = Math.Min(mMinY, p.Y);
				mMaxY = Math.Max(mMaxY, p.Y);
			}
		}

		/// <summary>
		/// The points where the two curves meet, as IntersectionResults: T the parameter on this curve,
		/// U on the other.
		/// </summary>
		public ArrayList Intersect(BoundingTree other)
		{
			ArrayList result = new ArrayList();
			Intersect(this, other, result);
			return result;
		}

		private static void Intersect(BoundingTree a, BoundingTree b, ArrayList result)
		{
			if (a.mMinX > b.mMaxX || b.mMinX > a.mMaxX || a.mMinY > b.mMaxY || b.mMinY > a.mMaxY)
			{
				return;
			}
			bool aFlat = a.IsFlat();
			bool bFlat = b.IsFlat();
			if (aFlat && bFlat)
			{
				ArrayList chords = new ArrayList();
				new LineD(a.mCurve.Start, a.mCurve.End).GetIntersections(new LineD(b.mCurve.Start, b.mCurve.End), chords);
				foreach (IntersectionResult r in chords)
				{
					PointD p = r.intersectionPoint;
					bool known = false;
					// Each new point is checked against all points found so far in the whole walk,
					// since neighbouring pieces can both report a crossing at their shared end.
					foreach (IntersectionResult k in result)
					{
						known |= Math.Abs(k.intersectionPoint.X - p.X) <= SAME_POINT && Math.Abs(k.intersectionPoint.Y - p.Y) <= SAME_POINT;
					}
					if (!known)
					{
						// Chord parameters are local: a piece covering 0.5..0.75 with T = 0.4
						// gives 0.5 + 0.4 * 0.25 = 0.6 on the whole curve.
						result.Add(new IntersectionResult(a.mTMin + r.T * (a.mTMax - a.mTMin), b.mTMin + r.U * (b.mTMax - b.mTMin), p));
					}
				}
			}
			else if (!aFlat && (bFlat || a.Size() >= b.Size()))
			{
				a.Subdivide();
				Intersect(a.mLeft, b, result);
				Intersect(a.mRight, b, result);
			}
			else
			{
				b.Subdivide();
				Intersect(a, b.mLeft, result);
				Intersect(a, b.mRight, result);
			}
		}

		private bool IsFlat()
		{
			if (mDepth >= MAX_DEPTH)
			{
				return true;
			}
			LineD chord = new LineD(mCurve.Start, mCurve.End);
			return Math.Abs(chord.GetSignedDistanceToLine(mCurve.ControlPoint1)) <= FLATNESS
				&& Math.Abs(chord.GetSignedDistanceToLine(mCurve.ControlPoint2)) <= FLATNESS;
		}

		private double Size()
		{
			return Math.Max(mMaxX - mMinX, mMaxY - mMinY);
		}

		private void Subdivide()
		{
			if (mLeft == null)
			{
				// Split runs on a fresh curve built from this node's points. That curve then holds
				// the first half, and Split returns the second.
				CubicBezier first = new CubicBezier(mCurve.Start, mCurve.End, mCurve.ControlPoint1, mCurve.ControlPoint2);
				CubicBezier second = first.Split(0.5);
				double mid = 0.5 * (mTMin + mTMax);
				mLeft = new BoundingTree(first, mTMin, mid, mDepth + 1);
				mRight = new BoundingTree(second, mid, mTMax, mDepth + 1);
			}
		}
	}
}
