using System;
using System.Collections;
using System.Drawing;
using PartsDesignControl.DrawingPathLib.Intersection;

namespace PartsDesignControl.MathLib;

/// <summary>
/// A cubic Bezier curve (start, end and two control points) as bezier clipping works on it:
/// the parameter range Min..Max still in play, the absolute range AbsMin..AbsMax on the curve it
/// was cut from, and the control points of its distance function (parameter, signed distance).
/// </summary>
public class CubicBezier
{
	/// <summary>
	/// The greatest distance of a control point from the chord for a piece to count as flat.
	/// </summary>
	private const double FLATNESS = 0.001;

	private PointD mStart;
	private PointD mEnd;
	private PointD mControlPoint1;
	private PointD mControlPoint2;
	private double mMin = 0.0;
	private double mMax = 1.0;
	private double mAbsMin = 0.0;
	private double mAbsMax = 1.0;
	private bool mIsNew = true;
	private bool mWasCut = false;
	private CubicBezier mOriginalCurve;
	private PointD[] mDistanceFunction;

	public CubicBezier()
		: this(default(PointD), default(PointD), default(PointD), default(PointD))
	{
	}

	public CubicBezier(PointD start, PointD end, PointD cp1, PointD cp2)
	{
		mStart = start;
		mEnd = end;
		mControlPoint1 = cp1;
		mControlPoint2 = cp2;
		// The distance parameters are evenly spaced at 0, 1/3, 2/3 and 1 for a cubic. The
		// distances start at zero.
		mDistanceFunction = new PointD[] { new PointD(0.0, 0.0), new PointD(1.0 / 3.0, 0.0), new PointD(2.0 / 3.0, 0.0), new PointD(1.0, 0.0) };
	}

	public PointD Start => mStart;
	public PointD End => mEnd;
	public PointD ControlPoint1 => mControlPoint1;
	public PointD ControlPoint2 => mControlPoint2;

	public double Min { get => mMin; set => mMin = value; }
	public double Max { get => mMax; set => mMax = value; }
	public double AbsMin { get => mAbsMin; set => mAbsMin = value; }
	public double AbsMax { get => mAbsMax; set => mAbsMax = value; }
	public bool IsNew { get => mIsNew; set => mIsNew = value; }
	public bool WasCut { get => mWasCut; set => mWasCut = value; }
	public CubicBezier OriginalCurve { get => mOriginalCurve; set => mOriginalCurve = value; }

	/// <summary>The control points of the distance function: x the parameter, y the signed distance.</summary>
	public PointD[] DistanceFunction => mDistanceFunction;

	/// <summary>The point of the curve at parameter t.</summary>
	public PointD PointAt(double t)
	{
		double mt = 1.0 - t;
		double a = mt * mt * mt, b = 3.0 * mt * mt * t, c = 3.0 * mt * t * t, d = t * t * t;
		return new PointD(a * mStart.X + b * mControlPoint1.X + c * mControlPoint2.X + d * mEnd.X,
			a * mStart.Y + b * mControlPoint1.Y + c * mControlPoint2.Y + d * mEnd.Y);
	}

	/// <summary>
	/// Splits the curve at t (de Casteljau): this curve becomes the part 0..t, the part t..1 is returned.
	/// </summary>
	public CubicBezier Split(double t)
	{
		// Curve points at t on each leg; mid is the curve point at t. The returned curve gets
		// default ranges and flags, not this curve's.
		PointD p01 = Lerp(mStart, mControlPoint1, t);
		PointD p12 = Lerp(mControlPoint1, mControlPoint2, t);
		PointD p23 = Lerp(mControlPoint2, mEnd, t);
		PointD p012 = Lerp(p01, p12, t);
		PointD p123 = Lerp(p12, p23, t);
		PointD mid = Lerp(p012, p123, t);
		CubicBezier second = new CubicBezier(mid, mEnd, p123, p23);
		mControlPoint1 = p01;
		mControlPoint2 = p012;
		mEnd = mid;
		return second;
	}

	/// <summary>
	/// The fat line of the curve: the band along its baseline (start to end) that holds the whole curve,
	/// as signed distances from the baseline (Sederberg and Nishita).
	/// </summary>
	public Fatline GenerateFatLine()
	{
		LineD baseline = new LineD(mStart, mEnd);
		double d1 = baseline.GetSignedDistanceToLine(mControlPoint1);
		double d2 = baseline.GetSignedDistanceToLine(mControlPoint2);
		// Uses 3/4 when both control points lie on one side of the baseline and 4/9 otherwise.
		// Example: d1=2, d2=4 give band 0..3; d1=-3, d2=6 give -4/3..8/3.
		double factor = d1 * d2 > 0.0 ? 3.0 / 4.0 : 4.0 / 9.0;
		// Comparing with 0 keeps the baseline itself inside the band.
		return new Fatline(factor * Math.Min(0.0, Math.Min(d1, d2)), factor * Math.Max(0.0, Math.Max(d1, d2)));
	}

	/// <summary>
	/// The points between start and end (both left out) of a polyline that follows the curve within FLATNESS.
	/// </summary>
	public ICollection SegmentizeF()
	{
		ArrayList points = new ArrayList();
		// This works on a copy because Segmentize splits curves in place, which would change this
		// curve.
		Segmentize(new CubicBezier(mStart, mEnd, mControlPoint1, mControlPoint2), points, 0);
		if (points.Count > 0)
		{
			// Each flat piece adds only its end point, so the start is never added and the last
			// point is the curve end, dropped here.
			points.RemoveAt(points.Count - 1);
		}
		return points;
	}

	private static void Segmentize(CubicBezier c, ArrayList points, int depth)
	{
		LineD chord = new LineD(c.mStart, c.mEnd);
		// The depth cap of 16 limits the output to 2^16 pieces when flatness is never reached.
		if (depth >= 16 || (Math.Abs(chord.GetSignedDistanceToLine(c.mControlPoint1)) <= FLATNESS
			&& Math.Abs(chord.GetSignedDistanceToLine(c.mControlPoint2)) <= FLATNESS))
		{
			points.Add(new PointF((float)c.mEnd.X, (float)c.mEnd.Y));
			return;
		}
		// The first half is handled before the second, so points come in parameter order.
		CubicBezier second = c.Split(0.5);
		Segmentize(c, points, depth + 1);
		Segmentize(second, points, depth + 1);
	}

	private static PointD Lerp(PointD a, PointD b, double t)
	{
		return new PointD(a.X + (b.X - a.X) * t, a.Y + (b.Y - a.Y) * t);
	}
}
