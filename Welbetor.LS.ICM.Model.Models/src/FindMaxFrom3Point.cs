/*
 * Fits a parabola through three points in Lagrange form and returns its vertex, plus the width
 * over which it stays above level e.
 */
using System;
using System.Windows;

namespace Welbetor.LS.ICM.Model.Models
{
    public class FindMaxFrom3Point
    {
        public static Point GetMaxpoint(Point p0,Point p1 ,Point p2,double e,out double range)
        {
            double x0, x1, x2, y0, y1, y2;
            x0 = p0.X;x1 = p1.X;x2 = p2.X;
            y0 = p0.Y;y1 = p1.Y;y2 = p2.Y;

            double a = y2 / ((x2 - x0) * (x2 - x1));
            double b = y1 / ((x1 - x2) * (x1 - x0));
            double c = y0 / ((x0 - x2) * (x0 - x1));
            double x = ((a * (x0 + x1)) + (b * (x0 + x2)) + (c * (x1 + x2))) / (2 * (a + b + c));
            double y = (a * (x - x0) * (x - x1)) + (b * (x - x2) * (x - x0)) + (c * (x - x2) * (x - x1));

            var m = new Point
            {
                X = x,
                Y = y
            };

            // This is the spacing of the roots of parabola = e, divided by the x² coefficient
            // a+b+c, so it is positive for a downward parabola; (-1,0),(0,1),(1,0) with e=0 gives
            // vertex (0,1) and range 2.
            range = -Math.Sqrt(Math.Pow((a*(x0+x1)) + (b*(x0+x2)) +(c*(x1+x2)),2) - 4*(a+b+c)*((a*x0*x1) + (b*x0*x2) + (c*x1*x2)-e)) / (a+b+c);
            return m;
        }
    }
}
