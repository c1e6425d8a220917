// Stand-in for OpenCvSharp 2.x written for this project: the support vector machine of
// OpenCvSharp.CPlusPlus as the callers use it, a C-SVC with an RBF kernel trained by SMO
// (one machine per pair of classes, prediction by vote), in managed code.
using System;
using System.Collections.Generic;
using System.Linq;

namespace OpenCvSharp
{
    [Flags]
    public enum CriteriaType { Iteration = 1, Epsilon = 2 }

    public struct CvTermCriteria
    {
        public CriteriaType Type;
        public int MaxIter;
        public double Epsilon;
        public CvTermCriteria(CriteriaType type, int maxIter, double epsilon) { Type = type; MaxIter = maxIter; Epsilon = epsilon; }
    }
}

namespace OpenCvSharp.CPlusPlus
{
    public enum SVMType { CSvc = 100 }
    public enum SVMKernelType { Rbf = 2 }

    public class CvSVMParams
    {
        public SVMType SVMType { get; set; }
        public SVMKernelType KernelType { get; set; }
        /// <summary>Not used by the RBF kernel.</summary>
        public double Degree { get; set; }
        public double Gamma { get; set; }
        /// <summary>Not used by the RBF kernel.</summary>
        public double Coef0 { get; set; }
        public double C { get; set; }
        public CvTermCriteria TermCrit { get; set; }
    }

    public class CvSVM : IDisposable
    {
        /// <summary>One two-class machine: decision = sum(coef * K(sv, x)) - rho; positive means classA.</summary>
        class Machine
        {
            public int ClassA, ClassB;
            public List<double[]> Vectors = new List<double[]>();
            public List<double> Coefs = new List<double>();
            public double Rho;
        }

        readonly List<Machine> machines = new List<Machine>();
        double gamma;

        double Kernel(double[] a, double[] b)
        {
            double d = 0;
            for (var i = 0; i < a.Length; i++) d += (a[i] - b[i]) * (a[i] - b[i]);
            return Math.Exp(-gamma * d);
        }

        static double[] Row(CvArr m, int row)
        {
            var v = new double[m.w];
            for (var i = 0; i < m.w; i++) v[i] = m.Get(row, i, 0);
            return v;
        }

        /// <summary>One sample per row of trainData, its class in responses; varIdx and sampleIdx must be null.</summary>
        public bool Train(CvMat trainData, CvMat responses, CvMat varIdx, CvMat sampleIdx, CvSVMParams param)
        {
            if (varIdx != null || sampleIdx != null || param.SVMType != SVMType.CSvc || param.KernelType != SVMKernelType.Rbf)
            {
                throw new NotSupportedException("Only C-SVC with an RBF kernel on all samples and variables is available");
            }
            machines.Clear();
            gamma = param.Gamma;
            var x = Enumerable.Range(0, trainData.h).Select(r => Row(trainData, r)).ToList();
            var y = Enumerable.Range(0, trainData.h).Select(r => (int)Math.Round(responses.Get(r, 0, 0))).ToList();
            var classes = y.Distinct().OrderBy(c => c).ToList();
            for (var a = 0; a < classes.Count; a++)
                for (var b = a + 1; b < classes.Count; b++)
                {
                    var idx = Enumerable.Range(0, y.Count).Where(i => y[i] == classes[a] || y[i] == classes[b]).ToList();
                    machines.Add(Solve(idx.Select(i => x[i]).ToList(), idx.Select(i => y[i] == classes[a] ? 1 : -1).ToArray(), param, classes[a], classes[b]));
                }
            if (classes.Count == 1)
            {
                machines.Add(new Machine { ClassA = classes[0], ClassB = classes[0] });
            }
            return true;
        }

        /// <summary>
        /// SMO on the dual: each step takes the most violating pair, until the violation falls below
        /// the epsilon or the iteration count is reached (as the criteria's flags say).
        /// </summary>
        Machine Solve(List<double[]> x, int[] y, CvSVMParams param, int classA, int classB)
        {
            int n = x.Count;
            double c = param.C;
            var q = new double[n, n];
            for (var i = 0; i < n; i++) for (var j = 0; j < n; j++) q[i, j] = y[i] * y[j] * Kernel(x[i], x[j]);
            var alpha = new double[n];
            var g = Enumerable.Repeat(-1.0, n).ToArray();
            var tc = param.TermCrit;
            var eps = (tc.Type & CriteriaType.Epsilon) != 0 ? tc.Epsilon : 1e-3;
            var maxIter = (tc.Type & CriteriaType.Iteration) != 0 ? tc.MaxIter : int.MaxValue;
            double up = 0, low = 0;
            for (var iter = 0; ; iter++)
            {
                int bi = -1, bj = -1;
                up = double.MinValue; low = double.MaxValue;
                for (var t = 0; t < n; t++)
                {
                    var v = -y[t] * g[t];
                    if ((y[t] > 0 ? alpha[t] < c : alpha[t] > 0) && v > up) { up = v; bi = t; }
                    if ((y[t] > 0 ? alpha[t] > 0 : alpha[t] < c) && v < low) { low = v; bj = t; }
                }
                if (bi < 0 || bj < 0 || up - low < eps || iter >= maxIter) break;
                // Move along alpha_i += y_i * s, alpha_j -= y_j * s, which keeps sum(y * alpha).
                var quad = Math.Max(q[bi, bi] + q[bj, bj] - 2 * y[bi] * y[bj] * q[bi, bj], 1e-12);
                var s = (up - low) / quad;
                s = Math.Min(s, y[bi] > 0 ? c - alpha[bi] : alpha[bi]);
                s = Math.Min(s, y[bj] > 0 ? alpha[bj] : c - alpha[bj]);
                double di = y[bi] * s, dj = -y[bj] * s;
                alpha[bi] += di; alpha[bj] += dj;
                for (var t = 0; t < n; t++) g[t] += q[t, bi] * di + q[t, bj] * dj;
            }
            var m = new Machine { ClassA = classA, ClassB = classB };
            // rho = y * gradient on the free vectors, else the middle of the violation bounds.
            var free = Enumerable.Range(0, n).Where(t => alpha[t] > 0 && alpha[t] < c).ToList();
            m.Rho = free.Count > 0 ? free.Average(t => y[t] * g[t]) : -(up + low) / 2;
            for (var t = 0; t < n; t++)
            {
                if (alpha[t] <= 0) continue;
                m.Vectors.Add(x[t]);
                m.Coefs.Add(alpha[t] * y[t]);
            }
            return m;
        }

        double Decision(Machine m, double[] s)
        {
            double f = -m.Rho;
            for (var i = 0; i < m.Vectors.Count; i++) f += m.Coefs[i] * Kernel(m.Vectors[i], s);
            return f;
        }

        /// <summary>The class with the most pairwise votes (ties to the smaller class); with returnDFVal
        /// and two classes, the decision value instead.</summary>
        public float Predict(CvMat sample, bool returnDFVal = false)
        {
            var s = Row(sample, 0);
            if (returnDFVal && machines.Count == 1) return (float)Decision(machines[0], s);
            var votes = new SortedDictionary<int, int>();
            foreach (var m in machines)
            {
                var winner = Decision(m, s) > 0 ? m.ClassA : m.ClassB;
                votes[winner] = (votes.ContainsKey(winner) ? votes[winner] : 0) + 1;
            }
            return votes.OrderByDescending(v => v.Value).ThenBy(v => v.Key).First().Key;
        }

        /// <summary>Predicts each row of samples into the same row of results.</summary>
        public void Predict(CvMat samples, CvMat results)
        {
            for (var r = 0; r < samples.h; r++)
            {
                var row = new CvMat();
                row.View(samples, new CvRect(0, r, samples.w, 1));
                results.Set(r, 0, 0, Predict(row));
            }
        }

        public void Dispose() { machines.Clear(); }
    }
}
