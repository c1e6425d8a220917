/*
 * Fits a least-squares line y = ax + b to paired samples. Slope derives a from the sums of x, y,
 * xy and x squared, Intercept uses that slope to pass the line through the means, and
 * CalcSlopeAndIntercept returns both as (slope, intercept).
 */
using System;
using System.Linq;

namespace Welbetor.LS.ICM.Util
{
  /// <summary>
  /// 単回帰による近似直線求めるクラスです。
  /// </summary>
  public class LinearRegression
  {
    /// <summary>
    /// 傾きと切片を求める
    /// </summary>
    /// <param name="xa"></param>
    /// <param name="ya"></param>
    /// <returns></returns>
    public static Tuple<double, double> CalcSlopeAndIntercept(double[] xa, double[] ya)
    {
      // 傾きを求める
      double a = Slope(xa, ya);

      // 切片を求める
      double b = Intercept(xa, ya, a);

      return new Tuple<double, double>(a, b);
    }

    /// <summary>
    /// 切片を求める
    /// </summary>
    public static double Intercept(double[] xa, double[] ya, double slope)
    {
      // The fitted line passes through (mean x, mean y); for the points (1,2) and (3,6), 4 - 2*2
      // gives an intercept of 0. Empty arrays make Average throw.
      double xavg = xa.Average();
      return ya.Average() - ((double) xavg * (double)slope);
    }

    /// <summary>
    /// 傾きを求める
    /// </summary>
    public static double Slope(double[] xa, double[] ya)
    {
      // xa and ya are paired by index and must be the same length. Example: points (1,2) and (3,6)
      // give n=2, sum xy=20, sum x=4, sum y=8 and sum xx=10, so the slope is
      // (2*20-4*8)/(2*10-4*4)=2. When all x values are equal the denominator is zero and the
      // double result is NaN or infinity.
      int n = xa.Length;
      double[] xy = new double[n];
      double[] xx = new double[n];
      for (int i = 0; i < n; ++i)
      {
        xy[i] = xa[i] * ya[i];
        xx[i] = xa[i] * xa[i];
      }
      return (double)(n * xy.Sum() - xa.Sum() * (double)ya.Sum()) / 
        (double)(n * xx.Sum() - xa.Sum() * xa.Sum());
    }
  }
}
