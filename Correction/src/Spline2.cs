/*
 * Fits a smooth curve through 2-D points by giving each point a parameter p equal to its
 * cumulative straight-line distance divided by the total length, so p runs from 0 to 1, and
 * fitting separate Spline objects for x and y against p; interpolate(t) returns {x, y} at
 * parameter t.
 */
using System;

namespace Correction
{
	public class Spline2
	{
		public double[] p;
		private Spline sx;
		private Spline sy;

		public Spline2(double[] x, double[] y)
		{
			int n = x.Length;
			p = new double[n];
			p[0] = 0;

			for (int i = 1; i < n; i++)
			{
				double dx = x[i] - x[i - 1];
				double dy = y[i] - y[i - 1];
				p[i] = p[i - 1] + Math.Sqrt(dx * dx + dy * dy);
			}
			for (int i = 1; i < n; i++)
				p[i] /= p[n - 1];
			sx = new Spline(p, x);
			sy = new Spline(p, y);
		}

		/// <summary>入力x座標の１次元配列から求めたパラメータを元に Spline 補間した座標を計算する</summary>
		/// <returns>x と y の Spline 補間の結果</returns>
		public double[] interpolate(double t)
		{
			return new double[]{sx.interpolate(t), sy.interpolate(t)};
		}

	}
}
