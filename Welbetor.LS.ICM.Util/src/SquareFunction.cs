/*
 * Keeps a parabola y = a(x - p)^2 + q with its vertex at (XMin, YMin) that passes through (XMax,
 * YMax). Every bound setter recomputes a, CalcY evaluates the parabola, and CalcX returns the root
 * at or right of XMin.
 */
using System;

namespace Welbetor.LS.ICM.Util
{
  public class SquareFunction : IFunction
  {
    // 最小値のX値
    private double p;
    // 最小値のY値
    private double q;
    // 最大値のY値
    private double ymax;
    // 最大値のX値
    private double xmax;

    private double a; // 傾き

    /// <inheritdoc />
    public string Caption => "Square";


    public SquareFunction(double xmin, double xmax, double ymin, double ymax)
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
      // Example: p=0, q=0, xmax=10 and ymax=100 give a = 100/100 = 1, so CalcY(5) = 25. XMax equal
      // to XMin divides by zero.
      a = (ymax - q) / ((xmax - p) * (xmax - p));
    }

    /// <inheritdoc />
    public double CalcY(double x)
    {
      return a * Sqr(x - p) + q;
    }

    /// <inheritdoc />
    public double CalcX(double y)
    {
      // Only the branch x ≥ XMin is returned; with the example, CalcX(25) = 5. A y below YMin
      // takes the square root of a negative value and gives NaN, and a non-positive a gives XMin.
      double val = p;

      if (a > 0.0)
      {
        val = (Math.Sqrt((y - q) / a) + p);
      }

      return val;
    }

    private double Sqr(double val)
    {
      return val * val;
    }
  }
}
