using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using PartsDesignControl.MathLib.Polynomial.RootFinder;

namespace PartsDesignControl.MathLib.Polynomial;

/// <summary>
/// A polynomial in named variables, kept as a list of terms (a coefficient times powers of variables)
/// in the order they were registered.
/// </summary>
public class Polynomial
{
	private ArrayList mArguments = new ArrayList();

	private class Term
	{
		public double Coefficient;
		/// <summary>
		/// Sorted, so Key lists variables in one fixed order and x*y matches y*x.
		/// </summary>
		public SortedDictionary<string, int> Powers = new SortedDictionary<string, int>();

		public int PowerOf(string variable)
		{
			return Powers.TryGetValue(variable, out int p) ? p : 0;
		}

		public bool HoldsOnly(string variable)
		{
			// A power of 0 counts as absent, so a term whose power came to zero still counts as
			// constant.
			return Powers.All(kv => kv.Value == 0 || kv.Key == variable);
		}

		public string Key()
		{
			// Zero powers are skipped, so all constant terms share one key.
			return string.Join("*", Powers.Where(kv => kv.Value != 0).Select(kv => kv.Key + "^" + kv.Value));
		}
	}

	/// <summary>The terms, in the order they were registered.</summary>
	public ArrayList Arguments
	{
		get { return mArguments; }
	}

	/// <summary>Appends the term coefficient * variable^power.</summary>
	public void Register(double coefficient, string variable, int power)
	{
		Term term = new Term { Coefficient = coefficient };
		term.Powers[variable] = power;
		mArguments.Add(term);
	}

	/// <summary>Appends one term for each variable: coefficients[i] * variables[i]^powers[i].</summary>
	public void Register(double[] coefficients, string[] variables, int[] powers)
	{
		for (int i = 0; i < variables.Length; i++)
		{
			Register(coefficients[i], variables[i], powers[i]);
		}
	}

	/// <summary>Multiplies the term at index by coefficient * variable^power.</summary>
	public void MultiplyTermBy(int index, double coefficient, string variable, int power)
	{
		Term term = (Term)mArguments[index];
		term.Coefficient *= coefficient;
		// Powers add: x^2 times x^3 gives x^5.
		term.Powers[variable] = term.PowerOf(variable) + power;
	}

	/// <summary>Adds up like terms and drops the terms that come to zero.</summary>
	public void Simplify()
	{
		Dictionary<string, Term> byKey = new Dictionary<string, Term>();
		ArrayList simplified = new ArrayList();
		foreach (Term term in mArguments)
		{
			string key = term.Key();
			if (byKey.TryGetValue(key, out Term like))
			{
				// like is a copy, so the terms being read are not changed before mArguments is
				// replaced.
				like.Coefficient += term.Coefficient;
			}
			else
			{
				Term copy = Copy(term);
				byKey[key] = copy;
				simplified.Add(copy);
			}
		}
		// Only exact zeros go; a sum that cancels only up to rounding stays.
		mArguments = new ArrayList(simplified.Cast<Term>().Where(t => t.Coefficient != 0.0).ToArray());
	}

	public Polynomial Clone()
	{
		Polynomial clone = new Polynomial();
		foreach (Term term in mArguments)
		{
			// Each term is copied so changes to the clone do not reach this polynomial.
			clone.mArguments.Add(Copy(term));
		}
		return clone;
	}

	/// <summary>Puts value in for the variable.</summary>
	public void AssignVal(string variable, double value)
	{
		foreach (Term term in mArguments)
		{
			// This changes the polynomial in place. Math.Pow(v, 0) is 1, also for v = 0, so terms
			// without the variable keep their coefficient.
			term.Coefficient *= Math.Pow(value, term.PowerOf(variable));
			term.Powers.Remove(variable);
		}
	}

	/// <summary>The value with variable = value; terms that hold any other variable count as zero.</summary>
	public double EvaluateAt(string variable, double value)
	{
		double[] coefficients = GetCoefficients(variable);
		double result = 0.0;
		for (int i = coefficients.Length - 1; i >= 0; i--)
		{
			// Horner's scheme, from the highest power down.
			result = result * value + coefficients[i];
		}
		return result;
	}

	/// <summary>The real roots of the polynomial in the variable (the other variables counted as zero).</summary>
	public ICollection SolveFor(string variable)
	{
		double[] c = GetCoefficients(variable);
		int n = c.Length - 1;
		// Trailing zero coefficients are dropped so that c[n] is the leading one.
		while (n > 0 && c[n] == 0.0)
		{
			n--;
		}
		double bound = 1.0;
		for (int i = 0; i < n; i++)
		{
			// Every real root lies within 1 + max|c[i]/c[n]|. Example: x^2 - 4 gives bound 5,
			// holding the roots ±2.
			bound = Math.Max(bound, 1.0 + Math.Abs(c[i] / c[n]));
		}
		return new BisectionRootFinder().FindRoots(variable, this, -bound, bound);
	}

	/// <summary>
	/// The coefficients by power of the variable (index = power) of the terms that hold no other variable.
	/// </summary>
	public double[] GetCoefficients(string variable)
	{
		int degree = 0;
		foreach (Term term in mArguments)
		{
			if (term.HoldsOnly(variable))
			{
				// The degree comes only from terms without other variables.
				degree = Math.Max(degree, term.PowerOf(variable));
			}
		}
		double[] coefficients = new double[degree + 1];
		foreach (Term term in mArguments)
		{
			if (term.HoldsOnly(variable))
			{
				// Terms of the same power add up, even without Simplify.
				coefficients[term.PowerOf(variable)] += term.Coefficient;
			}
		}
		return coefficients;
	}

	private static Term Copy(Term term)
	{
		return new Term { Coefficient = term.Coefficient, Powers = new SortedDictionary<string, int>(term.Powers) };
	}
}
