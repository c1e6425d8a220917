/*
 * Maps values along the straight line through (XMin, YMin) and (XMax, YMax) for IFunction. Every
 * bound setter recomputes the slope a and intercept b from those two points through
 * LinearRegression. CalcY evaluates ax + b, and CalcX inverts that only for a rising line.
 */
namespace Welbetor.LS.ICM.Util
{
  public class LinerFunction : IFunction
  {
    private double xmin;
    private double xmax;
    private double ymin;
    private double ymax;

    private double a; // slope
    private double b; // intercept


    #region Calc Slope and Intercept
    /// <summary>
    /// Leaves bounds, slope and intercept at zero, so CalcY returns 0 until a bound is set or Slope
    /// and Intercept are assigned.
    /// </summary>
    public LinerFunction()
    {
    }

    public LinerFunction(double xmin, double xmax, double ymin, double ymax)
    {
      this.xmin = xmin;
      this.xmax = xmax;
      this.ymin = ymin;
      this.ymax = ymax;

      UpdateSlopeIntercept();
    }

    public double XMin
    {
      get => xmin;
      set
      {
        xmin = value;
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
      get => ymin;
      set
      {
        ymin = value;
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

    /// <summary>
    /// A least-squares fit of two points is exactly the line through both. Example: (0,0) and
    /// (10,100) give a=10 and b=0. Equal XMin and XMax make the denominator zero. Values assigned
    /// through Slope or Intercept last only until a bound changes.
    /// </summary>
    private void UpdateSlopeIntercept()
    {
      this.a = LinearRegression.Slope(new double[]
      {
        xmin,
        xmax
      }, new double[]
      {
        ymin,
        ymax
      });
      this.b = LinearRegression.Intercept(new double[]
      {
        xmin,
        xmax
      }, new double[]
      {
        ymin,
        ymax
      }, this.a);
    }

    /// <inheritdoc />
    public string Caption => "Liner";


    /// <summary>
    /// 傾き (y = ax + b)
    /// </summary>
    public double Slope { get => a; set => a = value; }

    /// <summary>
    /// 切片 (y = ax + b)
    /// </summary>
    public double Intercept { get => b; set => b = value; }

    #endregion

    /// <inheritdoc />
    public double CalcY(double x)
    {
      return (a * x) + b;
    }

    /// <inheritdoc />
    public double CalcX(double y)
    {
      // Only a rising line is inverted; with a slope of zero or below, XMin is returned. Example:
      // with a=10 and b=0, CalcX(50) gives 5.
      double val = xmin;

      if (a > 0.0)
      {
        val = (y - b) / a;
      }

      return val;
    }
  }
}
