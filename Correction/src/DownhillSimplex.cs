/*
 * Minimizes a caller-supplied function of n parameters with the downhill simplex method. The
 * constructor stores the function, n and an (n+1)×n array of starting vertices. Minimize copies
 * those vertices and evaluates each one. It then repeatedly replaces the worst vertex by
 * reflection, expansion or contraction, or shrinks the whole simplex toward the best vertex. The
 * loop ends when the vertex values spread less than a fixed threshold, when the highest and lowest
 * vertices cannot be told apart, or after the iteration cap. Results and error information are
 * left in public fields, to be read after Minimize returns.
 */
using System;

namespace Correction
{
    /// <summary>
    /// Object to evaluate the downhill simplex method.
    /// </summary>
    public class DownhillSimplex
    {
        private const double Alpha = 1.0;   //!< Reflection coefficient 
        private const double Beta = 0.5;    //!< Contraction coefficient
        private const double Gamma = 2.0;   //!< Expansion coefficient
        /// <summary>
        /// Convergence is declared when the population standard deviation of the n+1 vertex values
        /// falls below this. It measures the spread of function values, not the distance between
        /// parameter positions.
        /// </summary>
        private const double convergeThreshold = 1.0e-3;
        private int numberOfParameters;
        private FunctionToBeMinimized functionToBeMinimized;
        /// <summary>
        /// Row i holds vertex i. Minimize copies (n+1)*n values from it in row-major order, so it
        /// must hold at least that many elements or Array.Copy throws.
        /// </summary>
        private double[,] initialParameters;


        /// <summary>
        /// Delegate for calling a specific method that needs to find the minimum of the function.
        /// </summary>
        /// <param name="parameter">The array with the parameters needed to evaluate the function </param>
        public delegate double FunctionToBeMinimized(double[] parameter);

        /// <summary>
        /// The loop stops once the completed iteration count exceeds this value. With the default
        /// 1000, the loop ends after iteration 1001 and errorCode becomes 1.
        /// </summary>
        public int MaximumNumberOfInterations = 1000;
        /// <summary>
        /// After Minimize, finalParameters refers to the working vertex array itself.
        /// finalParameter is the lowest vertex, and functionValueAtFinalParameter is the function
        /// evaluated there. errorCode is set to 1 for the iteration cap and to 2 when the vertices
        /// cannot be ranked.
        /// </summary>
        public double[,] finalParameters;
        public double[] finalParameter;
        public int numberOfIterations;
        public double functionValueAtFinalParameter;
        public string errorString;
        public int errorCode;

        /// <summary>
        /// Constructor of the downhill simplex object.
        /// </summary>
        /// <param name="functionToBeMinimized">The function that will be minimized</param>
        /// <param name="numberOfParameters">The number of parameters that will be minimized</param>
        /// <param name="initialParameters">An array with the arrays of the initial parameters</param>
        public DownhillSimplex(FunctionToBeMinimized functionToBeMinimized, int numberOfParameters, double[,] initialParameters)
        {
            this.numberOfParameters = numberOfParameters;
            this.functionToBeMinimized = functionToBeMinimized;
            this.initialParameters = initialParameters;
        }

        /// <summary>
        /// Function to check whether a minimum is reached or not
        /// </summary>
        private bool checkMinimumIsReached(double[,] Pars, double[] Y)
        {
            // Takes the mean of the n+1 values, then the population variance (dividing by n+1) and
            // its square root. Example with n=1 and values 2.0 and 2.001: the mean is 2.0005, the
            // deviations are ±0.0005 and std is 0.0005 < 0.001, so convergence is reported.
            double sum = 0;
            double mean = 0;
            for (int i = 0; i < numberOfParameters + 1; i++)
            { sum += Y[i]; }
            mean = sum / (numberOfParameters + 1);
            sum = 0;
            for (int i = 0; i < numberOfParameters + 1; i++)
            { sum += (Y[i] - mean) * (Y[i] - mean); }
            sum /= (numberOfParameters + 1);
            double std = Math.Sqrt(sum);
            if (std < convergeThreshold)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// The function that does actual minimizing of the supplied function
        /// </summary>
        public double[] Minimize()
        {
            #region Initialize Variables
            // The counter is reset, and the working array is a fresh copy of initialParameters.
            // Each call therefore starts both the count and the search from scratch.
            numberOfIterations = 0;
            double[,] Pars = new double[numberOfParameters + 1, numberOfParameters];
            // Array.Copy treats both two-dimensional arrays as one row-major sequence, so vertex
            // rows carry over unchanged. The search then changes only this copy, not the caller's
            // array.
            Array.Copy(initialParameters, Pars, (numberOfParameters + 1) * numberOfParameters);
            double[] Phi = new double[numberOfParameters];
            double[] Plow = new double[numberOfParameters];
            double[] Y = new double[numberOfParameters + 1];
            double Yhi = double.MinValue;
            double Ylow = double.MaxValue;
            int indexHi = -1;
            int indexLo = -1;
            bool isMinimumReached = false;
            double[] Pstar = new double[numberOfParameters];
            double Phireflect = 0;
            double[] Pstarw = new double[numberOfParameters];
            double Phiw = 0;
            double[] cp = new double[numberOfParameters];
            #endregion

            #region before do-while loop
            // Sets Y[i] to the function value at row i of Pars. cp is only a scratch buffer that
            // passes one row at a time.
            calculateInitialValues(Pars, Y, cp);
            #endregion
            GC.Collect();

            #region do-while loop
            while (!isMinimumReached)
            {
                // The highest and lowest vertices are found again on every iteration with strict
                // comparisons, so on ties the earliest vertex wins. Phi and Plow receive copies of
                // those rows.
                Yhi = double.MinValue;
                Ylow = double.MaxValue;
                for (int i = 0; i < numberOfParameters + 1; i++)
                {
                    for (int j = 0; j < numberOfParameters; j++)
                    {
                        cp[j] = Pars[i, j];
                    }
                    if (Y[i] > Yhi)
                    {
                        Yhi = Y[i];
                        indexHi = i;
                        Array.Copy(cp, Phi, numberOfParameters);
                    }
                    if (Y[i] < Ylow)
                    {
                        Ylow = Y[i];
                        indexLo = i;
                        Array.Copy(cp, Plow, numberOfParameters);
                    }
                }
                // If every value is equal, vertex 0 is both highest and lowest and no reflection
                // is possible, so the run stops with code 2. The result is still taken from the
                // current simplex afterwards. An index stays -1 only if no comparison succeeded on
                // the first pass, for example with NaN values.
                if (indexHi < 0 || indexLo < 0 || indexHi == indexLo)
                {
                    errorString = "Inappropriate parameter sets"; errorCode = 2; break;
                }
                // Pbar must start at zero on every iteration because calculatePbar adds into it.
                double[] Pbar = new double[numberOfParameters];
                Pbar.Initialize();

                // Fills Pbar with the centroid of every vertex except the highest, and Pstar with
                // the highest vertex reflected through that centroid.
                calculatePbar(Pars, Phi, indexHi, Pstar, Pbar);

                Phireflect = functionToBeMinimized(Pstar);
                // The reflection beats the current best, so an expansion twice as far from the
                // centroid is tried: Pstarw = 2*Pstar - Pbar. With Pbar=0 and Pstar=-2, it gives
                // -4.
                if (Phireflect < Ylow)
                {
                    for (int i = 0; i < numberOfParameters; i++)
                    {
                        Pstarw[i] = Gamma * Pstar[i] + (1 - Gamma) * Pbar[i];
                    }
                    Phiw = functionToBeMinimized(Pstarw);
                    // The expansion is kept only if it also beats the best value; otherwise the
                    // reflected point is used. Either way the highest row is overwritten and its
                    // value is evaluated again at the new point.
                    if (Phiw < Ylow)
                    {
                        for (int i = 0; i < numberOfParameters; i++)
                        {
                            Phi[i] = Pstarw[i];
                            Pars[indexHi, i] = Pstarw[i];
                        }
                        Y[indexHi] = functionToBeMinimized(Phi);
                    }
                    else
                    {
                        for (int i = 0; i < numberOfParameters; i++)
                        {
                            Phi[i] = Pstar[i];
                            Pars[indexHi, i] = Pstar[i];
                        }
                        Y[indexHi] = functionToBeMinimized(Phi);
                    }
                    isMinimumReached = checkMinimumIsReached(Pars, Y);
                }
                else
                {
                    // Checks whether the reflected value lies above every vertex except the worst.
                    // If any other vertex is at least as high, the reflection is simply accepted.
                    bool isHigherThanAll = true;
                    for (int i = 0; i < numberOfParameters + 1; i++)
                    {
                        if (i != indexHi)
                        {
                            if (Phireflect <= Y[i])
                            {
                                isHigherThanAll = false;
                                break;
                            }
                        }
                    }
                    if (!isHigherThanAll)
                    {
                        for (int i = 0; i < numberOfParameters; i++)
                        {
                            Phi[i] = Pstar[i];
                            Pars[indexHi, i] = Pstar[i];
                        }
                        Y[indexHi] = functionToBeMinimized(Phi);
                        isMinimumReached = checkMinimumIsReached(Pars, Y);
                    }
                    else
                    {
                        // When the reflection is no worse than the worst vertex, it replaces that
                        // vertex first. The contraction below is then taken between the centroid
                        // and the better of the two points.
                        if (Phireflect <= Yhi)
                        {
                            for (int i = 0; i < numberOfParameters; i++)
                            {
                                Phi[i] = Pstar[i];
                                Pars[indexHi, i] = Pstar[i];
                            }
                            Y[indexHi] = functionToBeMinimized(Phi);
                        }
                        for (int i = 0; i < numberOfParameters; i++)
                        {
                            // Contracts halfway (Beta=0.5) between the current worst point and the
                            // centroid. For example, Phi=4 and Pbar=0 give 2.
                            Pstarw[i] = Beta * Phi[i] + (1 - Beta) * Pbar[i];
                        }
                        Phiw = functionToBeMinimized(Pstarw);
                        // Yhi still holds the highest value from the start of this iteration. If
                        // even the contraction is worse, every vertex moves halfway toward Plow,
                        // the best vertex found at the start, and all n+1 values are evaluated
                        // again. The best vertex itself stays put, since (p+p)/2 = p.
                        if (Phiw > Yhi)
                        {
                            for (int i = 0; i < numberOfParameters + 1; i++)
                            {
                                for (int j = 0; j < numberOfParameters; j++)
                                {
                                    Pars[i, j] = (Pars[i, j] + Plow[j]) / 2;
                                    cp[j] = Pars[i, j];
                                }
                                Y[i] = functionToBeMinimized(cp);
                            }
                        }
                        else
                        {
                            for (int i = 0; i < numberOfParameters; i++)
                            {
                                Phi[i] = Pstarw[i];
                                Pars[indexHi, i] = Pstarw[i];
                            }
                            Y[indexHi] = functionToBeMinimized(Phi);
                        }
                        isMinimumReached = checkMinimumIsReached(Pars, Y);
                    }
                }
                numberOfIterations++;
                // numberOfIterations cannot go above maximum number of iterations
                isMinimumReached = checkIterationNumber(Pars, isMinimumReached);
                GC.Collect();
            }
            #endregion
            finalParameters = Pars;
            // Values may have changed since indexLo was found, so the lowest vertex is searched
            // again starting from indexLo. Ties keep the current indexLo.
            for (int i = 0; i < numberOfParameters + 1; i++)
                if (Y[i] < Y[indexLo]) indexLo = i;
            finalParameter = new double[numberOfParameters];
            for (int i = 0; i < numberOfParameters; i++)
                finalParameter[i] = Pars[indexLo, i];
            // The function is evaluated once more at the returned vertex instead of reading Y.
            functionValueAtFinalParameter = functionToBeMinimized(finalParameter);
            return finalParameter;
        }

        /// <summary>
        /// function to calculate the new parameter set
        /// </summary>
        private void calculatePbar(double[,] Pars, double[] Phi, int indexHi, double[] Pstar, double[] Pbar)
        {
            #region Calculate Pbar

            // For each coordinate, sums the n vertices other than the highest and divides by n to
            // get the centroid, then reflects: Pstar = (1+Alpha)*Pbar - Alpha*Phi = 2*Pbar - Phi.
            // Example with n=1, vertices 0 and 2, and 2 highest: Pbar = 0 and Pstar = -2.
            for (int j = 0; j < numberOfParameters; j++)
            {
                for (int i = 0; i < numberOfParameters + 1; i++)
                {
                    if (i != indexHi)
                    {
                        Pbar[j] += Pars[i, j];
                    }
                }
                Pbar[j] /= numberOfParameters;
                Pstar[j] = (1 + Alpha) * Pbar[j] - Alpha * Phi[j];
            }
            #endregion
        }

        /// <summary>
        /// Calculates the initial values
        /// </summary>
        private void calculateInitialValues(double[,] Pars, double[] Y, double[] currentParameter)
        {
            for (int i = 0; i < numberOfParameters + 1; i++)
            {
                for (int j = 0; j < numberOfParameters; j++)
                {
                    currentParameter[j] = Pars[i, j];
                }
                Y[i] = functionToBeMinimized(currentParameter);
            }
        }

        /// <summary>
        /// Checks whether the minimum is reached, using a max number of iterations.
        /// </summary>
        private bool checkIterationNumber(double[,] Pars, bool isMinimumReached)
        {
            // Because the test is strict, the flag is raised only after the count passes the
            // maximum. The error fields are set even if this same iteration also converged.
            if (numberOfIterations > MaximumNumberOfInterations)
            {
                errorString = "Maximum Number of Iterations Exceeded.";
                errorCode = 1;
                isMinimumReached = true;
            }
            return isMinimumReached;
        }
    }
}
