/*
 * Double-precision line segment from Start to End, used for length, slope, side-of-line and
 * distance tests and for finding where two segments cross. GetIntersections reports a crossing as
 * two 0..1 parameters plus the point.
 */
using System;
using System.Collections;
using System.Drawing;

namespace PartsDesignControl.MathLib;

public class LineD:Intersectable
{
	private PointD mStart;
	private PointD mEnd;

	public PointD Start
	{
		get
		{
            return this.mStart;
		}
		set
		{
            this.mStart = value;
		}
	}

	public PointD End
	{
		get
		{
            return this.mEnd;
		}
		set
		{
            this.mEnd = value;
		}
	}

	public LineD()
	{
		this.mStart = default(PointD);
		this.mEnd = default(PointD);
        this.mStart.X = 0.0;
        this.mStart.Y = 0.0;
        this.mEnd.X = 0.0;
        this.mEnd.Y = 0.0;
	}

	public LineD(PointD start, PointD end)
	{
        this.mStart.X = start.X;
        this.mStart.Y = start.Y;
        this.mEnd.X = end.X;
        this.mEnd.Y = end.Y;
	}

	public LineD(double sx, double sy, double ex, double ey)
	{
        this.mStart.X = sx;
        this.mStart.Y = sy;
        this.mEnd.X = ex;
        this.mEnd.Y = ey;
	}

	/// <summary>The part of the line start..end between the parameters minParam and maxParam (0..1 is the whole line).</summary>
	public LineD(PointD start, PointD end, double minParam, double maxParam)
		: this(start.X + (end.X - start.X) * minParam, start.Y + (end.Y - start.Y) * minParam,
			start.X + (end.X - start.X) * maxParam, start.Y + (end.Y - start.Y) * maxParam)
	{
	}

	public double Length()
	{
		return Math.Sqrt(Math.Pow(this.mStart.X - this.mEnd.X, 2.0) + Math.Pow(this.mStart.Y - this.mEnd.Y, 2.0));
	}

	public double DeltaY()
	{
		return this.mEnd.Y - this.mStart.Y;
	}

	public double DeltaX()
	{
		return this.mEnd.X - this.mStart.X;
	}

	public double Slope()
	{
		// A vertical line divides by zero and gives an infinity; a single-point segment gives NaN.
		return this.DeltaY() / this.DeltaX();
	}

	/// <summary>
	/// The numerator is IsLeft with its sign flipped, so the result is positive where IsLeft is
	/// negative; for (0,0)-(1,0), p (0,1) gives -1. A zero-length segment instead returns the
	/// distance to its point, negative if p lies left of or below it on either axis.
	/// </summary>
	public double GetSignedDistanceToLine(PointD p)
	{
		double length;
		if (this.mStart.X == this.mEnd.X && this.mStart.Y == this.mEnd.Y)
		{
			double sign = 1.0;
			if (p.X - this.mStart.X < 0.0 || p.Y - this.mStart.Y < 0.0)
			{
				sign = -1.0;
			}
			return sign * Math.Sqrt(Math.Pow(p.X - this.mStart.X, 2.0) + Math.Pow(p.Y - this.mStart.Y, 2.0));
		}
		length = Math.Sqrt(Math.Pow(this.mEnd.X - this.mStart.X, 2.0) + Math.Pow(this.mEnd.Y - this.mStart.Y, 2.0));
		// Squares of tiny differences can underflow to zero even when the endpoints differ, so the
		// length is checked before dividing.
		if (length == 0.0)
		{
			return 0.0;
		}
		return (double)((this.mEnd.X - this.mStart.X) * (this.mStart.Y - p.Y) - (this.mStart.X - p.X) * (this.mEnd.Y - this.mStart.Y)) / length;
	}

	/// <summary>
	/// Cross product, twice the signed area of start, end and p: positive when p lies
	/// counterclockwise of start-to-end and zero when collinear. For example, (0,0)-(1,0) with p
	/// (0,1) gives 1.
	/// </summary>
	public double IsLeft(PointD p)
	{
		return (this.mEnd.X - this.mStart.X) * (p.Y - this.mStart.Y) - (p.X - this.mStart.X) * (this.mEnd.Y - this.mStart.Y);
	}

	public override RectangleF GetBoundingBox()
	{
		double x = Math.Min(this.mStart.X, this.mEnd.X);
		double x2 = Math.Max(this.mStart.X, this.mEnd.X);
		double y = Math.Min(this.mStart.Y, this.mEnd.Y);
		double y2 = Math.Max(this.mStart.Y, this.mEnd.Y);
		return new RectangleF((float)x, (float)y, (float)(x2 - x), (float)(y2 - y));
	}

	public bool GetIntersections(LineD l, ArrayList intersectionPoints)
	{
		// y3 holds this line's End.Y, while y4 and y2 hold l's Start.Y and End.Y.
		double x1 = this.Start.X;
        double y1 = this.Start.Y;
        double x2 = this.End.X;
        double y3 = this.End.Y;
        double x3 = l.Start.X;
        double y4 = l.Start.Y;
        double x4 = l.End.X;
        double y2 = l.End.Y;
        double dx1 = x2 - x1;
        double dx2 = x4 - x3;
        double dy1 = y3 - y1;
        double dy2 = y2 - y4;
        double px = x1;
        double pdx = dx1;
        double qx = x3;
        double qdx = dx2;
        double py = y1;
        double pdy = dy1;
        double qy = y4;
        double qdy = dy2;
        double denominator = 0.0;
        // t is the position along l and u the position along this line, each found from 2D cross
        // products over the denominator pdx*qdy - qdx*pdy. For parallel lines this denominator is
        // zero, so t and u become infinite or NaN and fail the range test.
        double tNumerator = -(qy * pdx - py * pdx + px * pdy - qx * pdy);
        denominator = pdx * qdy - qdx * pdy;
        double t = tNumerator / denominator;
        double uNumerator = -(-(qy * qdx) + py * qdx - px * qdy + qx * qdy);
        denominator = qdx * pdy - pdx * qdy;
        double u = uNumerator / denominator;
		// Both ends are inclusive, so segments that only touch at an endpoint count. Example:
		// (0,0)-(2,2) against (0,2)-(2,0) gives u = t = 0.5 and the point (1,1).
		if (t >= 0.0 && t <= 1.0 && u >= 0.0 && u <= 1.0)
		{
			double ix = x1 + u * dx1;
			double iy = y1 + u * dy1;
			intersectionPoints.Add(new DrawingPathLib.Intersection.IntersectionResult(u, t, new PointD(ix, iy)));
			return true;
		}
		return false;
	}
}
