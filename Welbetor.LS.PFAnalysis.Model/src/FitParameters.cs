using System.Windows;

namespace Welbetor.LS.PFAnalysis.Model
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// Describe a linear quation. y = ax +b
    /// </summary>
    public class LinearFitParameter : IFitParameter
    {
        private float a;
        private float b;

        /// <summary>
        /// Construct a new linear func
        /// </summary>
        /// <param name="a"></param>
        /// <param name="b"></param>
        public LinearFitParameter(float a, float b)
        {
            A = a;
            B = b;
        }

        /// <summary>
        /// Get operator for A
        /// </summary>
        public float A { get => a; set => a = value; }

        /// <summary>
        /// Get operator for B
        /// </summary>
        public float B { get => b; set => b = value; }

        /// <summary>
        /// Show the linear formula
        /// </summary>
        public static string Formula { get => "y = a*x + b"; }

        /// <summary>
        /// Output a parameter string (with log x, log y)
        /// </summary>
        /// <param name="isLogX">x as log value</param>
        /// <param name="isLogY">y as log value</param>
        /// <returns></returns>
        public string GetParameterString(bool isLogX, bool isLogY)
        {
            string result = "a=";
            if (isLogX && isLogY)
            {
                result = "a(logx,logy)=";
            }
            else if (isLogX)
            {
                result = "a(logx)=";
            }
            else if (isLogY)
            {
                result = "a(logy)=";
            }
            return result + a.ToString("F4") + ", b=" + b.ToString("F4");
        }

        /// <summary>
        /// Output a parameter dictionary (<ParameterName, ParameterValue>);
        /// </summary>
        /// <returns></returns>
        public Dictionary<string, string> GetParameterDictionary()
        {
            return new Dictionary<string, string>() {
                { "a", a.ToString("F4")},
                {"b", b.ToString("F4") }
            };
        }

        /// <summary>
        /// Get a ne fit value
        /// </summary>
        /// <param name="x">new x value</param>
        /// <returns></returns>
        public double GetValue(double x)
        {
            // Works in the space the fit used: with log axes, x is the log10 of the data value and
            // the result is the log10 of y.
            return this.A * x + this.B;
        }

        /// <summary>
        ///  Set data from original file to new linear fit collection
        /// </summary>
        /// <param name="x">original data x</param>
        /// <param name="y">original data y</param>
        /// <param name="isLogX">x as log value</param>
        /// <param name="isLogY">y as log value</param>
        /// <param name="xvals">target x</param>
        /// <param name="yvals">target y</param>
        public static void SetFittingData(float x, float y, bool isLogX, bool isLogY, List<float> xvals, List<float> yvals)
        {
            // A point with a non-positive value on a log axis is dropped from both lists, which
            // keeps xvals and yvals paired. For example, x = 100 with isLogX is stored as 2, and x
            // = 0 is skipped.
            var zeroInLog = x <= 0 && isLogX;
            zeroInLog = zeroInLog || (y <= 0 && isLogY);
            if (!zeroInLog)
            {
                xvals.Add(isLogX ? (float)Math.Log10(x) : x);
                yvals.Add(isLogY ? (float)Math.Log10(y) : y);
            }
        }

        /// <summary>
        /// Get fitting line point collection.
        /// </summary>
        /// <param name="xMin">range begin</param>
        /// <param name="xMax">range end</param>
        /// <param name="isLogX">x as log value</param>
        /// <param name="isLogY">y as log value</param>
        /// <param name="totalBin"> sampling point count </param>
        /// <returns></returns>
        public List<Point> GetFitLineData(double xMin, double xMax, bool isLogX, bool isLogY, int totalBin = 500)
        {
            var result = new List<Point>();
            // With isLogX, xMin and xMax must be positive, because Log10 gives -infinity for 0 and
            // NaN for negatives.
            xMin = isLogX ? Math.Log10(xMin) : xMin;
            xMax = isLogX ? Math.Log10(xMax) : xMax;


            // Only totalBin points are taken and xMax itself is never sampled: 0 to 10 with 500
            // bins gives span 0.02 and a last x of 9.98.
            var span = (xMax - xMin) / totalBin;

            for (int i = 0; i < totalBin; i++)
            {
                var newX = xMin + span * i;

                // The line is evaluated on log10 x before converting back, because it was fitted
                // against log10 x.
                var y = GetValue(newX);
                if (isLogX)
                {
                    newX = Math.Pow(10, newX);
                }
                if (isLogY)
                {
                    y = Math.Pow(10, y);
                }

                result.Add(new Point(newX, y));
            }

            if (isLogY)
            {
                // Stores B as 10^B (B = 2 becomes 100). The change persists, so later GetValue
                // calls and each further call with isLogY use the new B.
                this.B = (float)Math.Pow(10, this.B);

            }

            return result;
        }

    }

    /// <summary>
    /// LogisticsRegression fit paramters
    /// </summary>
    public class LogisticsRegressionFitParameter : IFitParameter
    {
        private float yMin;
        private float yMax;
        private float x50;
        private float hill;
        private float y50;

        /// <summary>
        /// Construct a new logistics regression fit parameter
        /// </summary>
        /// <param name="yMin"></param>
        /// <param name="yMax"></param>
        /// <param name="x50"></param>
        /// <param name="hill"></param>
        public LogisticsRegressionFitParameter(float yMin, float yMax, float x50, float hill)
        {
            // Keeps YMin below YMax. Swapping the bounds and negating hill gives the same curve,
            // so a reversed fit is only re-expressed. Equal bounds also take the swapping branch.
            if (yMin < yMax)
            {
                this.YMin = yMin;
                this.YMax = yMax;
                this.X50 = x50;
                this.Hill = hill;
            }
            else
            {
                this.YMin = yMax;
                this.YMax = yMin;
                this.X50 = x50;
                this.Hill = -hill;
            }
        }

        public float YMin { get => yMin; set => yMin = value; }


        public float YMax { get => yMax; set => yMax = value; }


        public float X50 { get => x50; set => x50 = value; }
        public float Hill { get => hill; set => hill = value; }

        public float Y50 { get => y50; set => y50 = value; }

        /// <summary>
        /// Show the logistics regression formula
        /// </summary>
        public static string Formula { get => "y = y_min + (y_max - y_min) * ( 1 + (x50/ x )^hill)"; }

        /// <summary>
        /// Output a parameter string (with log x, log y)
        /// </summary>
        /// <param name="isLogX">x as log value</param>
        /// <param name="isLogY">y as log value</param>
        /// <returns></returns>
        public string GetParameterString(bool isLogX, bool isLogY)
        {
            // isLogX does not change the text; only the hill label marks a log y fit.
            string logYtag = ", hill=";
            if (isLogY)
            {
                logYtag = ", hill(logy)=";
            }
            return "x50=" + x50.ToString("F4") + logYtag + hill.ToString("F4") + ", y_min=" + yMin.ToString("F4") + ", y_max=" + YMax.ToString("F4");
        }

        /// <summary>
        /// Output a parameter dictionary (<ParameterName, ParameterValue>);
        /// </summary>
        /// <returns></returns>
        public Dictionary<string, string> GetParameterDictionary()
        {
            return new Dictionary<string, string>() {
                { "x50", x50.ToString("F4")},
                {"hill", hill.ToString("F4") },
                {"y_min", yMin.ToString("F4") },
                {"y_max", YMax.ToString("F4") },
            };
        }

        /// <summary>
        /// Get a ne fit value
        /// </summary>
        /// <param name="x">new x value</param>
        /// <returns></returns>
        public double GetValue(double x)
        {

            // At x = x50 the power is 1, so y is the midpoint: yMin 0 and yMax 100 give 50. x must
            // be non-zero, and a negative x50/x ratio with a non-integer hill gives NaN.
            return this.yMin + (this.yMax - this.yMin) / (1 + Math.Pow(this.x50 / x, this.hill));

        }

        /// <summary>
        ///  Set data from original file to new logistics collection
        /// </summary>
        /// <param name="x">original data x</param>
        /// <param name="y">original data y</param>
        /// <param name="isLogX">x as log value</param>
        /// <param name="isLogY">y as log value</param>
        /// <param name="xvals">target x</param>
        /// <param name="yvals">target y</param>
        public static void SetFittingData(float x, float y, bool isLogX, bool isLogY, List<float> xvals, List<float> yvals)
        {
            // x <= 0 is dropped even without a log x axis, because GetValue divides x50 by x. x is
            // kept linear; only y is converted to log10.
            var zeroInLog = x <= 0;
            zeroInLog = zeroInLog || (y <= 0 && isLogY);
            if (!zeroInLog)
            {
                xvals.Add(x);
                yvals.Add(isLogY ? (float)Math.Log10(y) : y);
            }
        }

        /// <summary>
        /// Get fitting line point collection.
        /// </summary>
        /// <param name="xMin">range begin</param>
        /// <param name="xMax">range end</param>
        /// <param name="isLogX">x as log value</param>
        /// <param name="isLogY">y as log value</param>
        /// <param name="totalBin"> sampling point count </param>
        /// <returns></returns>
        public List<Point> GetFitLineData(double xMin, double xMax, bool isLogX, bool isLogY, int totalBin = 500)
        {
            var result = new List<Point>();
            xMin = isLogX ? Math.Log10(xMin) : xMin;
            xMax = isLogX ? Math.Log10(xMax) : xMax;


            var span = (xMax - xMin) / totalBin;

            for (int i = 0; i < totalBin; i++)
            {
                var newX = xMin + span * i;
                // Samples are spaced evenly in log10 x but converted back before GetValue, because
                // this curve takes linear x.
                if (isLogX)
                {
                    newX = Math.Pow(10, newX);
                }
                var y = GetValue(newX);

                if (isLogY)
                {
                    y = Math.Pow(10, y);
                }

                result.Add(new Point(newX, y));
            }
            // Y50 is set only here, so it stays 0 until this runs. It equals the midpoint of yMin
            // and yMax in fit space; with isLogY, yMin 1 and yMax 3 give 10^2 = 100.
            this.Y50 = (float)GetValue(X50);
            if (isLogY)
            {
                this.Y50 = (float)Math.Pow(10, Y50);
            }
            return result;
        }


    }
}
