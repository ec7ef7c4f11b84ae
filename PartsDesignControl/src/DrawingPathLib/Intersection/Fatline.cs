using System.Collections;
using PartsDesignControl.MathLib;

namespace PartsDesignControl.DrawingPathLib.Intersection
{
	/// <summary>
	/// The band Min..Max of signed distances from a curve's baseline that holds the curve (bezier clipping).
	/// </summary>
	public class Fatline
	{
		private double mMin;
		private double mMax;

		public Fatline(double min, double max)
		{
			mMin = min;
			mMax = max;
		}

		public double Min
		{
			get { return mMin; }
		}

		public double Max
		{
			get { return mMax; }
		}

		/// <summary>
		/// Where the segment (x: parameter, y: distance) lies inside the band: the points where it enters
		/// and leaves it, and its end points that lie inside. T is the parameter along the segment,
		/// U the height of the point in the band (0 at Min, 1 at Max).
		/// </summary>
		public ICollection GetIntersections(LineD line)
		{
			ArrayList result = new ArrayList();
			double y0 = line.Start.Y;
			double y1 = line.End.Y;
			AddIfInside(result, line, 0.0, y0);
			AddIfInside(result, line, 1.0, y1);
			// Equal distances at both ends mean the segment cannot cross a bound, and the check
			// keeps the division below from being by zero.
			if (y0 != y1)
			{
				foreach (double bound in new double[] { mMin, mMax })
				{
					// Example: y0 = 0, y1 = 4 and bound 1 give s = 0.25.
					double s = (bound - y0) / (y1 - y0);
					// End points were already added above, so only crossings strictly inside the
					// segment count here.
					if (s > 0.0 && s < 1.0)
					{
						AddIfInside(result, line, s, bound);
					}
				}
			}
			return result;
		}

		private void AddIfInside(ArrayList result, LineD line, double s, double y)
		{
			if (y >= mMin && y <= mMax)
			{
				double x = line.Start.X + (line.End.X - line.Start.X) * s;
				// A band of zero width puts every point at height 0 rather than dividing by zero.
				double height = mMax > mMin ? (y - mMin) / (mMax - mMin) : 0.0;
				result.Add(new IntersectionResult(s, height, new PointD(x, y)));
			}
		}
	}
}
