/*
 * Solves A·x = B for an N×N system by Doolittle LU decomposition (L has a unit diagonal), then
 * forward and backward substitution, and also builds a text dump of A, L, U and the answer. No
 * rows are swapped, so a zero diagonal entry U[i,i] yields infinite or NaN results.
 */
using System;

namespace Welbetor.LS.ICM.Model.Models
{
    public class LUSolve
    {
        public static double[] GetAnswer(double[,] A, double[] B, int N, out string s)
        {
            double[,] L = new double[N, N];
            double[,] U = new double[N, N];
            double[] y = new double[N];
            double[] x = new double[N];

            for (int row = 0; row < N; row++)
            {
                for (int col = 0; col < N; col++)
                {
                    U[row, col] = 0.0;
                    if (row == col)
                    {
                        L[row, col] = 1.0;//対角行列
                    }
                    else
                    {
                        L[row, col] = 0.0;
                    }
                }
            }

            // For each i, row i of U is built before column i of L, because L[j,i] divides by
            // U[i,i]; both read only L and U entries from earlier steps. For example,
            // A=[[4,3],[6,3]] gives U row 4,3, then L[1,0]=1.5 and U[1,1]=3-3·1.5=-1.5.
            for (int i = 0; i < N; i++)
            {
                for (int j = i; j < N; j++)
                {
                    U[i, j] = A[i, j];
                    for (int k = 0; k < i; k++)
                    {
                        U[i, j] = U[i, j] - U[k, j] * L[i, k];
                    }
                }
                for (int j = i + 1; j < N; j++)
                {
                    L[j, i] = A[j, i];
                    for (int k = 0; k < i; k++)
                    {
                        L[j, i] = L[j, i] - U[k, i] * L[j, k];
                    }
                    L[j, i] = L[j, i] / U[i, i];
                }
            }

            // Forward substitution  Ly = B
            for (int i = 0; i < N; i++)
            {
                // L has ones on its diagonal, so y needs no division.
                y[i] = B[i];
                for (int j = 0; j < i; j++)
                {
                    y[i] = y[i] - L[i, j] * y[j];
                }
            }
            // Backward substitution Ux = y
            for (int i = N - 1; i >= 0; i--)
            {
                // This runs from the last row upward, so every x[j] with j>i is already known.
                x[i] = y[i];
                for (int j = N - 1; j > i; j--)
                {
                    x[i] = x[i] - U[i, j] * x[j];
                }
                x[i] = x[i] / U[i, i];
            }

            // Each matrix row prints as F5 values, each followed by a comma, then a newline; the
            // answer is one such line. Number formatting follows the current culture.
            s = "A Matrix";
            s += Environment.NewLine;
            for (int row = 0; row < N; row++)
            {
                for (int col = 0; col < N; col++)
                {
                    s += A[row, col].ToString("F5") + ",";
                }

                s += Environment.NewLine;
            }

            s += "L Matrix";
            s += Environment.NewLine;
            for (int row = 0; row < N; row++)
            {
                for (int col = 0; col < N; col++)
                {
                    s += L[row, col].ToString("F5") + ",";
                }

                s += Environment.NewLine;
            }

            s += "U Matrix";
            s += Environment.NewLine;
            for (int row = 0; row < N; row++)
            {
                for (int col = 0; col < N; col++)
                {
                    s += U[row, col].ToString("F5") + ",";
                }

                s += Environment.NewLine;
            }

            s += "ANSWER";
            s += Environment.NewLine;
            for (int row = 0; row < N; row++)
            {
                s += x[row].ToString("F5") + ",";
            }
            s += Environment.NewLine;

            return x;
        }
    }
}
