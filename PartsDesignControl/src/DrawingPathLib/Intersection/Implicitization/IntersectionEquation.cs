/*
 * Builds the polynomial whose roots are the parameters of curve Q where it crosses curve P, and
 * maps a point back to its parameter on P. The resultant is the determinant of a Sylvester matrix
 * whose entries are polynomials, kept as coefficient arrays with the lowest power first. Small
 * helpers add, scale and multiply these arrays, and Determinant expands row by row.
 * GetParameterValue reads the coefficients stored by GenerateIntersectionEquationFromCubics, so
 * that method must run first.
 */
using System;
using System.Collections;
using System.Linq;
using PartsDesignControl.MathLib.Polynomial;
using PartsDesignControl.MathLib.Polynomial.RootFinder;

namespace PartsDesignControl.DrawingPathLib.Intersection.Implicitization
{
	/// <summary>
	/// The equation whose roots are the parameters of curve Q where it meets curve P. P, given as
	/// x-form Px(t) - x and y-form Py(t) - y, is implicitized by eliminating t (the resultant of its two
	/// forms); Q's parametric forms are then put in for x and y.
	/// </summary>
	public class IntersectionEquation
	{
		private Polynomial mEquation = new Polynomial();
		private string mVar;
		private double[] mPx;
		private double[] mPy;

		public Polynomial Equation()
		{
			return mEquation;
		}

		public void GenerateIntersectionEquationFromCubics(string var, string x, string y,
			Polynomial px, Polynomial py, Polynomial qx, Polynomial qy)
		{
			mVar = var;
			mPx = px.GetCoefficients(var);
			mPy = py.GetCoefficients(var);
			// Trim drops vanishing top coefficients. A straight edge given as a cubic with control
			// points at its thirds becomes linear, and the matrix against a cubic shrinks from 6x6
			// to 4x4.
			double[] a = Trim(mPx);
			double[] b = Trim(mPy);
			// Px(t) + cx * x = 0 with x = Qx(s): the constant coefficient becomes a polynomial in s.
			double[] a0 = Add(new double[] { a[0] }, Scale(qx.GetCoefficients(var), XCoefficient(px, x)));
			double[] b0 = Add(new double[] { b[0] }, Scale(qy.GetCoefficients(var), XCoefficient(py, y)));
			int m = a.Length - 1;
			int n = b.Length - 1;
			double[][][] matrix = new double[m + n][][];
			for (int row = 0; row < m + n; row++)
			{
				matrix[row] = new double[m + n][];
				for (int col = 0; col < m + n; col++)
				{
					// Rows 0..n-1 hold a, shifted one column per row with the highest power first,
					// and the rows after them hold b. For m = n = 3, row 1 has a[3] at column 1
					// down to a[0] at column 4. Only that constant slot takes the s polynomial a0
					// or b0.
					int power = row < n ? m - (col - row) : n - (col - (row - n));
					bool inRow = row < n ? col - row >= 0 && col - row <= m : col - (row - n) >= 0 && col - (row - n) <= n;
					double[] source = row < n ? a : b;
					matrix[row][col] = !inRow ? new double[] { 0.0 } : power == 0 ? (row < n ? a0 : b0) : new double[] { source[power] };
				}
			}
			double[] resultant = Determinant(matrix, 0, Enumerable.Range(0, m + n).ToArray());
			mEquation = new Polynomial();
			for (int k = 0; k < resultant.Length; k++)
			{
				mEquation.Register(resultant[k], var, k);
			}
		}

		/// <summary>
		/// The parameter on P of the point (X, Y), or -1 if P does not pass through it.
		/// </summary>
		public double GetParameterValue(double X, double Y)
		{
			// The tolerance grows with the largest coefficient: with extent 10, a point counts as
			// on P within 1.1e-4. Roots of both coordinates are tried and each is checked against
			// both. The slightly widened range keeps roots at the ends, and the chosen one is
			// clamped into 0..1.
			double extent = mPx.Concat(mPy).Max(c => Math.Abs(c));
			BisectionRootFinder finder = new BisectionRootFinder();
			ArrayList candidates = new ArrayList();
			candidates.AddRange(finder.FindRoots(mVar, Shifted(mPx, X), -1e-9, 1.0 + 1e-9));
			candidates.AddRange(finder.FindRoots(mVar, Shifted(mPy, Y), -1e-9, 1.0 + 1e-9));
			double best = -1.0;
			double bestDistance = 1e-5 * (1.0 + extent);
			foreach (double s in candidates)
			{
				double distance = Math.Sqrt(Math.Pow(Evaluate(mPx, s) - X, 2.0) + Math.Pow(Evaluate(mPy, s) - Y, 2.0));
				if (distance <= bestDistance)
				{
					bestDistance = distance;
					best = Math.Min(1.0, Math.Max(0.0, s));
				}
			}
			return best;
		}

		private Polynomial Shifted(double[] coefficients, double value)
		{
			Polynomial p = new Polynomial();
			for (int k = 0; k < coefficients.Length; k++)
			{
				p.Register(k == 0 ? coefficients[0] - value : coefficients[k], mVar, k);
			}
			return p;
		}

		private static double XCoefficient(Polynomial p, string x)
		{
			double[] c = p.GetCoefficients(x);
			// A missing or zero x term is taken as -1, the form Px(t) - x.
			return c.Length > 1 && c[1] != 0.0 ? c[1] : -1.0;
		}

		private static double Evaluate(double[] c, double t)
		{
			double result = 0.0;
			for (int i = c.Length - 1; i >= 0; i--)
			{
				result = result * t + c[i];
			}
			return result;
		}

		private static double[] Trim(double[] c)
		{
			double scale = c.Max(v => Math.Abs(v));
			int n = c.Length - 1;
			while (n > 0 && Math.Abs(c[n]) <= 1e-12 * scale)
			{
				n--;
			}
			return c.Take(n + 1).ToArray();
		}

		private static double[] Determinant(double[][][] matrix, int row, int[] columns)
		{
			// An empty minor has determinant 1, and zero entries are skipped since they add
			// nothing. The sign follows the column's place among those left.
			if (columns.Length == 0)
			{
				return new double[] { 1.0 };
			}
			double[] result = new double[] { 0.0 };
			for (int i = 0; i < columns.Length; i++)
			{
				double[] entry = matrix[row][columns[i]];
				if (entry.All(v => v == 0.0))
				{
					continue;
				}
				double[] minor = Determinant(matrix, row + 1, columns.Where((c, k) => k != i).ToArray());
				result = Add(result, Scale(Multiply(entry, minor), i % 2 == 0 ? 1.0 : -1.0));
			}
			return result;
		}

		private static double[] Add(double[] a, double[] b)
		{
			double[] sum = new double[Math.Max(a.Length, b.Length)];
			for (int i = 0; i < sum.Length; i++)
			{
				sum[i] = (i < a.Length ? a[i] : 0.0) + (i < b.Length ? b[i] : 0.0);
			}
			return sum;
		}

		private static double[] Scale(double[] a, double factor)
		{
			return a.Select(v => v * factor).ToArray();
		}

		private static double[] Multiply(double[] a, double[] b)
		{
			// This is a convolution: (1 + 2s)(3 + s) gives 3 + 7s + 2s^2.
			double[] product = new double[a.Length + b.Length - 1];
			for (int i = 0; i < a.Length; i++)
			{
				for (int j = 0; j < b.Length; j++)
				{
					product[i + j] += a[i] * b[j];
				}
			}
			return product;
		}
	}
}
