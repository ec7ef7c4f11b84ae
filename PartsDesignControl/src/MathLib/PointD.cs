/*
 * Mutable double-precision point. Because it is a struct, a PointD read through a property is a
 * copy, so LineD edits its own fields directly.
 */
namespace PartsDesignControl.MathLib;

public struct PointD
{
	private double x;

	private double y;

	public double X
	{
		get
		{
			return x;
		}
		set
		{
            this.x = value;
		}
	}

	public double Y
	{
		get
		{
			return y;
		}
		set
		{
            this.y = value;
		}
	}

	public PointD(double x, double y)
	{

		this.x = x;
		this.y = y;
	}

	public PointD(System.Drawing.PointF p)
		: this(p.X, p.Y)
	{
	}
}
