/*
 * Keeps the two bound points in p, q, xmax and ymax, and every setter recomputes the base a. CalcY
 * raises a to x - p and shifts by q - 1, and CalcX undoes that with a logarithm to base a.
 */
using System;

namespace Welbetor.LS.ICM.Util
{
  /// <summary>
  /// べき乗による近似の補正関数です。
  /// 点P(最小値)と点Q(最大値)を通るように、
  /// y = a^(x - p) + q - 1 の底 a を求めます。
  /// </summary>
  public class PowerFunction : IFunction
  {
    // 最小値のX値
    private double p;
    // 最小値のY値
    private double q;
    // 最大値のY値
    private double ymax;
    // 最大値のX値
    private double xmax;

    private double a; // Base

    /// <inheritdoc />
    public string Caption => "Power";


    public PowerFunction(double xmin, double xmax, double ymin, double ymax)
    {
      this.p = xmin;
      this.xmax = xmax;
      this.q = ymin;
      this.ymax = ymax;

      UpdateSlopeIntercept();
    }

    public double XMin
    {
      get => p;
      set
      {
        p = value;
        UpdateSlopeIntercept();
      }
    }

    public double XMax
    {
      get => xmax;
      set
      {
        xmax = value;
        UpdateSlopeIntercept();
      }
    }

    public double YMin
    {
      get => q;
      set
      {
        q = value;
        UpdateSlopeIntercept();
      }
    }

    public double YMax
    {
      get => ymax;
      set
      {
        ymax = value;
        UpdateSlopeIntercept();
      }
    }

    private void UpdateSlopeIntercept()
    {
      // The base is chosen so that a^(xmax - p) = ymax - q + 1, which makes CalcY(xmax) = ymax
      // while CalcY(p) = 1 + q - 1 = q. Example: p=0, q=0, xmax=2 and ymax=8 give a = 9^(1/2) = 3,
      // and CalcY(1) = 2. A negative ymax - q + 1 with a fractional exponent gives NaN.
      a =Math.Pow(ymax - q + 1.0, 1.0 / (xmax - p));
    }

    /// <inheritdoc />
    public double CalcY(double x)
    {
      return Math.Pow(a, x - p) + q - 1.0;
    }

    /// <inheritdoc />
    public double CalcX(double y)
    {
      // Continuing the example, CalcX(8) = log3(9) + 0 = 2. When a is not positive, including NaN,
      // XMin is returned.
      double val = p;

      if (a > 0.0)
      {
        val = (Math.Log(y - q + 1.0, a) + p);
      }

      return val;
    }
  }
}
