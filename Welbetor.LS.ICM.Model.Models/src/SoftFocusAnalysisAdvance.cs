/*
 * Estimates a peak position by a least-squares sixth-degree polynomial fit. Points with positive Y
 * are kept, the normal equations are built and solved by LUSolve, and NewtonMethod seeks a
 * stationary point starting from the highest kept sample, bounded by the kept X range. The
 * coefficients, the solver dump and the start X are returned through out parameters.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace Welbetor.LS.ICM.Model.Models
{
    public class SoftFocusAnalysisAdvance : List<Point>
    {

        public SoftFocusAnalysisAdvance()
        {
            this.CutOFFData = new List<Point>();
        }

        public List<Point> CutOFFData { get; set; }

        public Point GetCenter(out double[] a, out string debugSolveString, out double iv)
        {
            int N = 7;
            // DoCutOff must run first, because MakeA, MakeB and the Max/Min calls all read
            // CutOFFData; an empty result makes Max throw.
            this.DoCutOff();
            double[,] AMatrix = this.MakeA();
            double[] BMatrix = this.MakeB();
            double[] line = LUSolve.GetAnswer(AMatrix, BMatrix, N, out debugSolveString);
            a = line;
            double maxv = this.CutOFFData.Max(item => item.Y);
            var i_value = this.CutOFFData.Find(item => item.Y == maxv).X;
            iv = i_value;

            double min = this.CutOFFData.Min(item => item.X);
            double max = this.CutOFFData.Max(item => item.X);

            return NewtonMethod.SixPolynomialApproximation(line, i_value , min, max);
        }

        private void DoCutOff()
        {
            this.CutOFFData.Clear();
            double max = this.Max(item => item.Y);
            double min = this.Min(item => item.Y);
            double th = ((max - min) * 0.30) + min;
            th = 0;
            foreach (var p in this)
            {
                if (p.Y > th)
                {
                    this.CutOFFData.Add(p);
                }
            }
        }

        private double[,] MakeA()
        {
            int N = 7;
            double[,] AMatrix = new double[N, N];
            // A[i,j] = Σ x^(i+j); solving needs at least seven distinct X values, otherwise the
            // matrix is singular.
            for (int i = 0; i < N; i++)
            {
                for (int j = 0; j < N; j++)
                {
                    int x = i + j;
                    AMatrix[i, j] = this.CutOFFData.Sum(item => Math.Pow(item.X, x));
                }
            }
            return AMatrix;
        }

        private double[] MakeB()
        {
            int N = 7;
            double[] B = new double[N];
            for (int i = 0; i < N; i++)
            {
                // B[i] = Σ x^i·y, so the solution's a[k] multiplies x^k, as NewtonMethod.Func
                // expects.
                B[i] = this.CutOFFData.Sum(item => Math.Pow(item.X, i) * item.Y);
            }
            return B;
        }
    }
}
