namespace PartsDesignControl.MathLib;

/// <summary>
/// Builds polynomials for curves.
/// </summary>
public static class PolynomialHelper
{
	/// <summary>
	/// One coordinate of a cubic Bezier in power form in t, from that coordinate of its start point,
	/// control points and end point.
	/// </summary>
	public static Polynomial.Polynomial CubicBezierParametricForm(double p0, double p1, double p2, double p3)
	{
		Polynomial.Polynomial result = new Polynomial.Polynomial();
		// Coefficients come from expanding (1-t)^3 p0 + 3(1-t)^2 t p1 + 3(1-t) t^2 p2 + t^3 p3. At
		// t=0 only p0 remains, and at t=1 the four coefficients sum to p3.
		result.Register(-p0 + 3.0 * p1 - 3.0 * p2 + p3, "t", 3);
		result.Register(3.0 * p0 - 6.0 * p1 + 3.0 * p2, "t", 2);
		result.Register(3.0 * (p1 - p0), "t", 1);
		result.Register(p0, "t", 0);
		return result;
	}
}
