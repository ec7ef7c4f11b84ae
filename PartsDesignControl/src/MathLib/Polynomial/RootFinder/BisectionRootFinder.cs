/*
 * Recurses through ever lower derivatives, so each level gets its cut points in ascending order
 * and returns its own roots ascending, with near-equal roots merged.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace PartsDesignControl.MathLib.Polynomial.RootFinder;

/// <summary>
/// Finds the real roots of a polynomial in an interval: the roots of its derivative cut the interval into
/// pieces on which it is monotone, and each piece whose ends differ in sign is bisected.
/// </summary>
public class BisectionRootFinder : IRootFinder
{
	public ICollection FindRoots(string var, Polynomial p, double min, double max)
	{
		return new ArrayList(Roots(p.GetCoefficients(var), min, max).ToArray());
	}

	private static List<double> Roots(double[] c, double min, double max)
	{
		List<double> roots = new List<double>();
		double scale = c.Length == 0 ? 0.0 : c.Max(x => Math.Abs(x));
		int n = c.Length - 1;
		// Leading coefficients below 1e-14 of the largest are dropped, so a constant or all-zero
		// polynomial then has no roots.
		while (n >= 0 && Math.Abs(c[n]) <= 1e-14 * scale)
		{
			n--;
		}
		if (n < 1)
		{
			return roots;
		}
		double[] derivative = new double[n];
		for (int i = 1; i <= n; i++)
		{
			derivative[i - 1] = i * c[i];
		}
		List<double> cuts = new List<double> { min };
		cuts.AddRange(Roots(derivative, min, max));
		cuts.Add(max);
		for (int i = 0; i < cuts.Count; i++)
		{
			double a = cuts[i];
			double fa = Evaluate(c, n, a);
			// A near-zero value at a cut counts as a root, which catches roots without a sign
			// change. For x^2, derivative root 0 becomes cut 0, giving root 0.
			if (Math.Abs(fa) <= 1e-12 * scale)
			{
				AddRoot(roots, a);
			}
			else if (i + 1 < cuts.Count && fa * Evaluate(c, n, cuts[i + 1]) < 0.0)
			{
				double b = cuts[i + 1];
				// Halves at most 200 times, or until the bracket is about machine-precision wide.
				// An exact zero at the midpoint closes the bracket at once.
				for (int k = 0; k < 200 && b - a > 1e-15 * (1.0 + Math.Abs(a)); k++)
				{
					double m = 0.5 * (a + b);
					double fm = Evaluate(c, n, m);
					if (fm == 0.0)
					{
						a = b = m;
					}
					else if (fa * fm < 0.0)
					{
						b = m;
					}
					else
					{
						a = m;
						fa = fm;
					}
				}
				AddRoot(roots, 0.5 * (a + b));
			}
		}
		return roots;
	}

	private static double Evaluate(double[] c, int n, double x)
	{
		double result = 0.0;
		for (int i = n; i >= 0; i--)
		{
			result = result * x + c[i];
		}
		return result;
	}

	private static void AddRoot(List<double> roots, double root)
	{
		// Roots within 1e-10 of one already found are dropped.
		if (!roots.Any(r => Math.Abs(r - root) <= 1e-10))
		{
			roots.Add(root);
		}
	}
}
