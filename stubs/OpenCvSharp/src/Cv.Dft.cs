// Stand-in for OpenCvSharp 2.x written for this project: the discrete Fourier transform (mixed-radix
// FFT in managed code), with OpenCV's packed CCS layout for real single-channel arrays.
using System;

namespace OpenCvSharp
{
    public static partial class Cv
    {
        /// <summary>Smallest size of the form 2^a 3^b 5^c that is not below n.</summary>
        public static int GetOptimalDFTSize(int size0)
        {
            for (var n = Math.Max(1, size0); ; n++)
            {
                var m = n;
                foreach (var p in new[] { 2, 3, 5 }) while (m % p == 0) m /= p;
                if (m == 1) return n;
            }
        }

        /// <summary>
        /// Two-channel arrays are complex to complex. A one-channel forward transform gives the
        /// packed CCS spectrum, and a one-channel inverse takes one and gives a real array. For a
        /// forward transform, rows from nonzeroRows on are taken as zero.
        /// </summary>
        public static void DFT(CvArr src, CvArr dst, DFTFlag flags, int nonzeroRows = 0)
        {
            int M = src.h, N = src.w;
            var inverse = (flags & DFTFlag.Inverse) != 0;
            var re = new double[M, N];
            var im = new double[M, N];
            var rows = !inverse && nonzeroRows > 0 ? Math.Min(nonzeroRows, M) : M;
            for (var i = 0; i < rows; i++)
                for (var k = 0; k < N; k++)
                {
                    if (src.cn == 2) { re[i, k] = src.Get(i, k, 0); im[i, k] = src.Get(i, k, 1); }
                    else if (!inverse) re[i, k] = src.Get(i, k, 0);
                }
            if (src.cn == 1 && inverse) Unpack(src, re, im);

            Transform(re, im, inverse);
            var s = (flags & DFTFlag.Scale) != 0 ? 1.0 / (M * N) : 1.0;

            if (dst.cn == 2 || (src.cn == 1 && inverse))
            {
                Map(dst, (y, x, c) => (c == 0 ? re[y, x] : im[y, x]) * s);
            }
            else
            {
                Map(dst, (y, x, c) => Packed(re, im, y, x) * s);
            }
        }

        /// <summary>The CCS element at (y, x) of a spectrum of a real array.</summary>
        static double Packed(double[,] re, double[,] im, int y, int x)
        {
            int M = re.GetLength(0), N = re.GetLength(1);
            if (x == 0 || (N % 2 == 0 && x == N - 1))
            {
                var k = x == 0 ? 0 : N / 2;
                if (y == 0) return re[0, k];
                if (M % 2 == 0 && y == M - 1) return re[M / 2, k];
                return y % 2 == 1 ? re[(y + 1) / 2, k] : im[y / 2, k];
            }
            var kk = (x + 1) / 2;
            return x % 2 == 1 ? re[y, kk] : im[y, kk];
        }

        /// <summary>Rebuilds the full spectrum from CCS, using Y(i, k) = conj(Y(-i, -k)).</summary>
        static void Unpack(CvArr src, double[,] re, double[,] im)
        {
            int M = src.h, N = src.w;
            for (var i = 0; i < M; i++)
                for (var k = 0; k <= N / 2; k++)
                {
                    if (k == 0 || (N % 2 == 0 && k == N / 2))
                    {
                        var x = k == 0 ? 0 : N - 1;
                        var j = i <= M / 2 ? i : M - i;
                        double r, m = 0;
                        if (j == 0) r = src.Get(0, x, 0);
                        else if (M % 2 == 0 && j == M / 2) r = src.Get(M - 1, x, 0);
                        else { r = src.Get(2 * j - 1, x, 0); m = src.Get(2 * j, x, 0); }
                        re[i, k] = r; im[i, k] = i <= M / 2 ? m : -m;
                    }
                    else
                    {
                        re[i, k] = src.Get(i, 2 * k - 1, 0); im[i, k] = src.Get(i, 2 * k, 0);
                    }
                }
            for (var i = 0; i < M; i++)
                for (var k = N / 2 + 1; k < N; k++)
                {
                    re[i, k] = re[(M - i) % M, N - k]; im[i, k] = -im[(M - i) % M, N - k];
                }
        }

        static void Transform(double[,] re, double[,] im, bool inverse)
        {
            int M = re.GetLength(0), N = re.GetLength(1);
            var r = new double[N]; var m = new double[N];
            for (var i = 0; i < M; i++)
            {
                for (var k = 0; k < N; k++) { r[k] = re[i, k]; m[k] = im[i, k]; }
                Fft(r, m, inverse);
                for (var k = 0; k < N; k++) { re[i, k] = r[k]; im[i, k] = m[k]; }
            }
            r = new double[M]; m = new double[M];
            for (var k = 0; k < N; k++)
            {
                for (var i = 0; i < M; i++) { r[i] = re[i, k]; m[i] = im[i, k]; }
                Fft(r, m, inverse);
                for (var i = 0; i < M; i++) { re[i, k] = r[i]; im[i, k] = m[i]; }
            }
        }

        /// <summary>Unscaled 1D transform: splits by the smallest prime factor, direct sum for a prime.</summary>
        internal static void Fft(double[] re, double[] im, bool inverse)
        {
            var n = re.Length;
            if (n < 2) return;
            var p = 2;
            while (n % p != 0 && p * p <= n) p++;
            if (n % p != 0) p = n;
            var m = n / p;
            var sr = new double[p][]; var si = new double[p][];
            for (var q = 0; q < p; q++)
            {
                sr[q] = new double[m]; si[q] = new double[m];
                for (var k = 0; k < m; k++) { sr[q][k] = re[k * p + q]; si[q][k] = im[k * p + q]; }
                if (m > 1) Fft(sr[q], si[q], inverse);
            }
            var sign = inverse ? 1.0 : -1.0;
            for (var k = 0; k < n; k++)
            {
                double a = 0, b = 0;
                for (var q = 0; q < p; q++)
                {
                    var t = sign * 2 * Math.PI * ((long)q * k % n) / n;
                    double c = Math.Cos(t), s = Math.Sin(t), x = sr[q][k % m], y = si[q][k % m];
                    a += x * c - y * s; b += x * s + y * c;
                }
                re[k] = a; im[k] = b;
            }
        }
    }
}
