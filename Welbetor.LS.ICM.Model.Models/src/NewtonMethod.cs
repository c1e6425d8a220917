/*
 * Finds a stationary point of a sixth-degree polynomial with coefficients a[0]..a[6] (a[k]
 * multiplies x^k) by Newton's method on its derivative. It then returns that x with the
 * polynomial's value there. Func, DFunc and DDFunc give the polynomial and its first and second
 * derivatives.
 */
using System;
using System.Linq;
using System.Windows;

namespace Welbetor.LS.ICM.Model.Models
{
    public class NewtonMethod
    {
        public static Point SixPolynomialApproximation(double[] a, double initialValue, double X_min, double X_max)
        {
            // Exactly seven coefficients are required; any other count throws.
            if (a.Count() != 7)
            {
                throw new Exception();
            }

            double x0, x;
            int max_iter = 100;
            int n_iter = 0;
            double eps = 1.0e-6;

            x0 = initialValue;
            while (true)
            {
                ++n_iter;
                x = x0 - (DFunc(a, x0) / DDFunc(a, x0));
                // On convergence the previous iterate x0 is returned, which lies within 1e-6 of x.
                if (Math.Abs(x - x0) < eps)
                {
                    break;
                }

                x0 = x;

                // Leaving [X_min, X_max] stops the search at that bound instead of continuing.
                if (x0 < X_min)
                {
                    x0 = X_min;
                    break;
                }
                else if (x0 > X_max)
                {
                    x0 = X_max;
                    break;
                }
                else if (n_iter > max_iter)
                {
                    // After 101 steps without converging, the result falls back to the starting
                    // guess.
                    x0 = initialValue;
                    break;
                }
            }

            return new Point
            {
                X = x0,
                Y = Func(a, x0),
            };
        }

        public static double Func(double[] a, double x)
        {
            return a[0] + a[1] * x + a[2] * Math.Pow(x, 2) + a[3] * Math.Pow(x, 3) + a[4] * Math.Pow(x, 4) + a[5] * Math.Pow(x, 5) + a[6] * Math.Pow(x, 6);            
        }

        public static double DFunc(double[] a, double x)
        {
            return a[1] + 2 * a[2] * Math.Pow(x, 1) + 3 * a[3] * Math.Pow(x, 2) + 4 * a[4] * Math.Pow(x, 3) + 5 * a[5] * Math.Pow(x, 4) + 6 * a[6] * Math.Pow(x, 5);
        }

        public static double DDFunc(double[] a, double x)
        {
            return 2 * a[2] + 6 * a[3] * Math.Pow(x, 1) + 12 * a[4] * Math.Pow(x, 2) + 20 * a[5] * Math.Pow(x, 3) + 30 * a[6] * Math.Pow(x, 4);
        }
    }
}
