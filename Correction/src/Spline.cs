/*
 * Builds a natural cubic spline through the points (x[i], y[i]): the constructor solves a
 * tridiagonal system for one coefficient per point in z, with both end values fixed at zero, by a
 * forward sweep and back-substitution, and interpolate evaluates the cubic of the segment
 * containing t. x must be strictly increasing and hold at least three points.
 */
namespace Correction
{
	/// <summary>
	/// スプライン計算クラス
	/// </summary>
	public class Spline
	{
		private double[] x;
		private double[] y;
		private double[] z;
		/// <summary>
		///  Spline 補間で元点の座標リストから得られる関数式の a, b, c, d 係数。(iGraphEx.NET 参照)
		/// </summary>
		public Spline(double[] x, double[] y)
		{
			int n = x.Length;
			this.x = x;
			this.y = y;
			z = new double[n];
			double[] h = new double[n];
			double[] v = new double[n];

			z[0] = z[n - 1] = 0;

			for (int i = 0; i < n - 1; i++)
			{
				h[i] = x[i + 1] - x[i];
				v[i + 1] = (y[i + 1] - y[i]) / h[i];
			}

			z[1] = v[2] - v[1] - h[0] * z[0];
			v[1] = 2 * (x[2] - x[0]);

			for (int i = 1; i < n - 2; i++)
			{
				double t = h[i] / v[i];
				z[i + 1] = v[i + 2] - v[i + 1] - z[i] * t;
				v[i + 1] = 2 * (x[i + 2] - x[i]) - h[i] * t;
			}

			z[n - 2] -= h[n - 2] * z[n - 1];

			for (int i = n - 2; i > 0; i--)
			{
				z[i] = (z[i] - h[i] * z[i + 1]) / v[i];
			}
		}

		public double interpolate(double t)
		{
			int l = 0;
			int r = x.Length - 1;

			// Binary search for the first x not less than t, then one step back gives the segment
			// start l; t below x[0] or above the last x is extrapolated from the first or last
			// segment.
			while (l < r)
			{
				int c = (l + r) / 2;
				if (x[c] < t)
					l = c + 1;
				else
					r = c;
			}
			if (l > 0)
				l--;

			double h = x[l + 1] - x[l];
			double g = t - x[l];

			return (((z[l + 1] - z[l]) * g / h + z[l] * 3) * g + ((y[l + 1] - y[l]) / h - (z[l] * 2 + z[l + 1]) * h)) * g + y[l];
		}
	}
}
