namespace Welbetor.LS.ICM.Model.Models
{
    /// <summary>
    /// Jagged-array matrices for LaserPowerCalibrator's two-point thresholds, solved by LUSolve.
    /// Written for the build (no part holds it): only the members LaserPowerCalibrator calls.
    /// </summary>
    public static class MatrixDecompositionProgram
    {
        public static double[][] MatrixCreate(int rows, int cols)
        {
            var result = new double[rows][];
            for (int i = 0; i < rows; ++i)
            {
                result[i] = new double[cols];
            }
            return result;
        }

        /// <summary>
        /// Solves A x = b (A square, b.Length rows) with LUSolve.
        /// </summary>
        public static double[] SystemSolve(double[][] a, double[] b)
        {
            int n = b.Length;
            var a2 = new double[n, n];
            for (int i = 0; i < n; ++i)
            {
                for (int j = 0; j < n; ++j)
                {
                    a2[i, j] = a[i][j];
                }
            }
            return LUSolve.GetAnswer(a2, b, n, out _);
        }
    }
}
