// Stand-in for OpenCvSharp 2.x written for this project: arithmetic, logic, statistics, threshold,
// filters and morphology of the static Cv class, worked out in managed code.
using System;

namespace OpenCvSharp
{
    /// <summary>A structuring element: a mask of cols x rows with its anchor.</summary>
    public class IplConvKernel : IDisposable
    {
        internal bool[,] mask;
        internal int ax, ay;
        public IplConvKernel(int cols, int rows, int anchorX, int anchorY, ElementShape shape)
        {
            mask = new bool[rows, cols]; ax = anchorX; ay = anchorY;
            int r = rows / 2, c = cols / 2;
            for (var i = 0; i < rows; i++)
            {
                int j1 = 0, j2 = 0, dy = i - r;
                if (shape == ElementShape.Rect || (shape == ElementShape.Cross && i == anchorY)) j2 = cols;
                else if (shape == ElementShape.Cross) { j1 = anchorX; j2 = j1 + 1; }
                else if (Math.Abs(dy) <= r)
                {
                    var dx = r == 0 ? 0 : (int)Math.Round(c * Math.Sqrt((double)(r * r - dy * dy) / (r * r)));
                    j1 = Math.Max(c - dx, 0); j2 = Math.Min(c + dx + 1, cols);
                }
                for (var j = j1; j < j2; j++) mask[i, j] = true;
            }
        }
        public int NCols { get { return mask.GetLength(1); } }
        public int NRows { get { return mask.GetLength(0); } }

        IntPtr values;
        /// <summary>The mask as NRows x NCols ints (1 inside, 0 outside), row by row.</summary>
        public IntPtr Values
        {
            get
            {
                if (values == IntPtr.Zero)
                {
                    values = System.Runtime.InteropServices.Marshal.AllocHGlobal(4 * mask.Length);
                    var i = 0;
                    foreach (var m in mask) System.Runtime.InteropServices.Marshal.WriteInt32(values, 4 * i++, m ? 1 : 0);
                }
                return values;
            }
        }

        public void Dispose()
        {
            if (values != IntPtr.Zero) System.Runtime.InteropServices.Marshal.FreeHGlobal(values);
            values = IntPtr.Zero;
        }
    }

    public static partial class Cv
    {
        public static IplImage CloneImage(IplImage image) { return image.Clone(); }
        public static void Set(CvArr arr, CvScalar value) { Map(arr, (y, x, c) => value[c]); }
        public static void Abs(CvArr src, CvArr dst) { Map(dst, (y, x, c) => Math.Abs(src.Get(y, x, c)), src); }
        public static void Add(CvArr src1, CvArr src2, CvArr dst) { Map(dst, (y, x, c) => src1.Get(y, x, c) + src2.Get(y, x, c), src1, src2); }
        public static void Sub(CvArr src1, CvArr src2, CvArr dst) { Map(dst, (y, x, c) => src1.Get(y, x, c) - src2.Get(y, x, c), src1, src2); }
        public static void AddS(CvArr src, CvScalar value, CvArr dst) { Map(dst, (y, x, c) => src.Get(y, x, c) + value[c], src); }
        public static void SubS(CvArr src, CvScalar value, CvArr dst) { Map(dst, (y, x, c) => src.Get(y, x, c) - value[c], src); }
        public static void ConvertScale(CvArr src, CvArr dst, double scale = 1, double shift = 0) { Scale(src, dst, scale, shift); }
        public static void CvtScale(CvArr src, CvArr dst, double scale = 1, double shift = 0) { Scale(src, dst, scale, shift); }

        public static void AddWeighted(CvArr src1, double alpha, CvArr src2, double beta, double gamma, CvArr dst)
        {
            Map(dst, (y, x, c) => src1.Get(y, x, c) * alpha + src2.Get(y, x, c) * beta + gamma, src1, src2);
        }

        /// <summary>scale * src1 / src2 (scale / src2 with no src1), and 0 where src2 is 0.</summary>
        public static void Div(CvArr src1, CvArr src2, CvArr dst, double scale = 1)
        {
            Map(dst, (y, x, c) => { var d = src2.Get(y, x, c); return d == 0 ? 0 : scale * (src1 == null ? 1 : src1.Get(y, x, c)) / d; }, src1, src2);
        }

        /// <summary>Bitwise operations work on the stored bits, floats included.</summary>
        static unsafe long Bits(CvArr a, double v) { var f = (float)v; return a.depth == BitDepth.F32 ? *(int*)&f : (long)v; }
        static unsafe double FromBits(CvArr a, long b)
        {
            if (a.depth == BitDepth.F32) { var i = (int)b; return *(float*)&i; }
            var size = CvArr.DepthSize(a.depth) * 8;
            b &= size == 64 ? -1L : (1L << size) - 1;
            return a.depth == BitDepth.U8 || a.depth == BitDepth.U16 ? b : size < 64 && (b >> (size - 1)) != 0 ? b - (1L << size) : b;
        }
        static void Logic(CvArr src1, CvArr src2, CvArr dst, Func<long, long, long> op)
        {
            Map(dst, (y, x, c) => FromBits(dst, op(Bits(src1, src1.Get(y, x, c)), src2 == null ? 0 : Bits(src2, src2.Get(y, x, c)))), src1, src2);
        }
        public static void And(CvArr src1, CvArr src2, CvArr dst) { Logic(src1, src2, dst, (a, b) => a & b); }
        public static void Or(CvArr src1, CvArr src2, CvArr dst) { Logic(src1, src2, dst, (a, b) => a | b); }
        public static void Xor(CvArr src1, CvArr src2, CvArr dst) { Logic(src1, src2, dst, (a, b) => a ^ b); }
        public static void Not(CvArr src, CvArr dst) { Logic(src, null, dst, (a, b) => ~a); }

        public static CvScalar Get2D(CvArr arr, int idx0, int idx1)
        {
            var s = new CvScalar();
            for (var c = 0; c < arr.cn; c++) s[c] = arr.Get(idx0, idx1, c);
            return s;
        }

        public static CvScalar Sum(CvArr arr)
        {
            var s = new CvScalar();
            for (var y = 0; y < arr.h; y++)
                for (var x = 0; x < arr.w; x++)
                    for (var c = 0; c < arr.cn; c++) s[c] += arr.Get(y, x, c);
            return s;
        }

        /// <summary>Single-channel minimum and maximum with their first positions.</summary>
        public static void MinMaxLoc(CvArr arr, out double minVal, out double maxVal, out CvPoint minLoc, out CvPoint maxLoc)
        {
            minVal = double.MaxValue; maxVal = double.MinValue; minLoc = maxLoc = new CvPoint();
            for (var y = 0; y < arr.h; y++)
                for (var x = 0; x < arr.w; x++)
                {
                    var v = arr.Get(y, x, 0);
                    if (v < minVal) { minVal = v; minLoc = new CvPoint(x, y); }
                    if (v > maxVal) { maxVal = v; maxLoc = new CvPoint(x, y); }
                }
        }

        public static void MinMaxLoc(CvArr arr, out CvPoint minLoc, out CvPoint maxLoc)
        {
            MinMaxLoc(arr, out double min, out double max, out minLoc, out maxLoc);
        }

        public static double Threshold(CvArr src, CvArr dst, double threshold, double maxValue, ThresholdType type)
        {
            Map(dst, (y, x, c) =>
            {
                var v = src.Get(y, x, c);
                var over = v > threshold;
                switch (type)
                {
                    case ThresholdType.Binary: return over ? maxValue : 0;
                    case ThresholdType.BinaryInv: return over ? 0 : maxValue;
                    case ThresholdType.Truncate: return over ? threshold : v;
                    case ThresholdType.ToZero: return over ? v : 0;
                    default: return over ? 0 : v;
                }
            }, src);
            return threshold;
        }

        /// <summary>Index of a position outside [0, n) reflected without repeating the edge (BORDER_REFLECT_101).</summary>
        static int Reflect(int i, int n)
        {
            if (n == 1) return 0;
            while (i < 0 || i >= n) i = i < 0 ? -i : 2 * n - 2 - i;
            return i;
        }

        /// <summary>Correlation with a kernel anchored at (ax, ay); the source is read before dst is written.</summary>
        static void Correlate(CvArr src, CvArr dst, double[,] k, int ax, int ay)
        {
            int kh = k.GetLength(0), kw = k.GetLength(1);
            var res = new double[src.h, src.w, src.cn];
            for (var y = 0; y < src.h; y++)
                for (var x = 0; x < src.w; x++)
                    for (var c = 0; c < src.cn; c++)
                    {
                        double s = 0;
                        for (var i = 0; i < kh; i++)
                            for (var j = 0; j < kw; j++)
                                if (k[i, j] != 0) s += k[i, j] * src.Get(Reflect(y + i - ay, src.h), Reflect(x + j - ax, src.w), c);
                        res[y, x, c] = s;
                    }
            Map(dst, (y, x, c) => res[y, x, c], src);
        }

        public static void Filter2D(CvArr src, CvArr dst, CvMat kernel, CvPoint anchor)
        {
            var k = new double[kernel.h, kernel.w];
            for (var i = 0; i < kernel.h; i++) for (var j = 0; j < kernel.w; j++) k[i, j] = kernel.Get(i, j, 0);
            Correlate(src, dst, k, anchor.X < 0 ? kernel.w / 2 : anchor.X, anchor.Y < 0 ? kernel.h / 2 : anchor.Y);
        }

        /// <summary>Blur: normalized size1 x size2 box (size2 0 means size1). Gaussian: sigma from the size when 0.</summary>
        public static void Smooth(CvArr src, CvArr dst, SmoothType type, int size1 = 3, int size2 = 0, double sigma1 = 0, double sigma2 = 0)
        {
            if (size2 == 0) size2 = size1;
            var k = new double[size2, size1];
            double[] gx = Gauss(size1, sigma1), gy = Gauss(size2, sigma2 == 0 ? sigma1 : sigma2);
            for (var i = 0; i < size2; i++)
                for (var j = 0; j < size1; j++)
                    k[i, j] = type == SmoothType.Blur ? 1.0 / (size1 * size2) : gx[j] * gy[i];
            Correlate(src, dst, k, size1 / 2, size2 / 2);
        }

        static double[] Gauss(int n, double sigma)
        {
            if (sigma <= 0) sigma = 0.3 * ((n - 1) * 0.5 - 1) + 0.8;
            var g = new double[n]; double sum = 0;
            for (var i = 0; i < n; i++) sum += g[i] = Math.Exp(-Math.Pow(i - (n - 1) / 2.0, 2) / (2 * sigma * sigma));
            for (var i = 0; i < n; i++) g[i] /= sum;
            return g;
        }

        /// <summary>Derivative kernel of the given order and size: [1,1] smoothing then [-1,1] differences.</summary>
        static double[] Deriv(int order, int size)
        {
            var k = new double[] { 1 };
            for (var n = 0; n < size - 1; n++)
            {
                var next = new double[k.Length + 1];
                var diff = n >= size - 1 - order;
                for (var i = 0; i < k.Length; i++) { next[i] += diff ? -k[i] : k[i]; next[i + 1] += k[i]; }
                k = next;
            }
            return k;
        }

        public static void Sobel(CvArr src, CvArr dst, int xorder, int yorder, int apertureSize = 3)
        {
            double[] kx = Deriv(xorder, apertureSize), ky = Deriv(yorder, apertureSize);
            var k = new double[apertureSize, apertureSize];
            for (var i = 0; i < apertureSize; i++) for (var j = 0; j < apertureSize; j++) k[i, j] = ky[i] * kx[j];
            Correlate(src, dst, k, apertureSize / 2, apertureSize / 2);
        }

        /// <summary>Aperture 1 uses the 3 x 3 four-neighbour kernel; larger ones sum the second derivatives.</summary>
        public static void Sobel(CvArr src, CvArr dst, int xorder, int yorder, ApertureSize apertureSize) { Sobel(src, dst, xorder, yorder, (int)apertureSize); }
        public static void Laplace(CvArr src, CvArr dst, ApertureSize apertureSize) { Laplace(src, dst, (int)apertureSize); }

        public static void Laplace(CvArr src, CvArr dst, int apertureSize = 3)
        {
            if (apertureSize == 1) { Correlate(src, dst, new double[,] { { 0, 1, 0 }, { 1, -4, 1 }, { 0, 1, 0 } }, 1, 1); return; }
            double[] d2 = Deriv(2, apertureSize), s = Deriv(0, apertureSize);
            var k = new double[apertureSize, apertureSize];
            for (var i = 0; i < apertureSize; i++) for (var j = 0; j < apertureSize; j++) k[i, j] = s[i] * d2[j] + d2[i] * s[j];
            Correlate(src, dst, k, apertureSize / 2, apertureSize / 2);
        }

        public static IplConvKernel CreateStructuringElementEx(int cols, int rows, int anchorX, int anchorY, ElementShape shape)
        {
            return new IplConvKernel(cols, rows, anchorX, anchorY, shape);
        }

        public static void ReleaseStructuringElement(IplConvKernel element) { if (element != null) element.Dispose(); }

        /// <summary>Minimum (erode) or maximum (dilate) over the element; pixels outside the image are ignored.</summary>
        static void Morph(CvArr src, CvArr dst, IplConvKernel element, int iterations, bool dilate)
        {
            var m = element == null ? new IplConvKernel(3, 3, 1, 1, ElementShape.Rect) : element;
            for (var it = 0; it < iterations; it++)
            {
                var from = it == 0 ? src : dst;
                var res = new double[from.h, from.w, from.cn];
                for (var y = 0; y < from.h; y++)
                    for (var x = 0; x < from.w; x++)
                        for (var c = 0; c < from.cn; c++)
                        {
                            var best = dilate ? double.MinValue : double.MaxValue;
                            for (var i = 0; i < m.mask.GetLength(0); i++)
                                for (var j = 0; j < m.mask.GetLength(1); j++)
                                {
                                    int yy = y + i - m.ay, xx = x + j - m.ax;
                                    if (!m.mask[i, j] || yy < 0 || xx < 0 || yy >= from.h || xx >= from.w) continue;
                                    var v = from.Get(yy, xx, c);
                                    best = dilate ? Math.Max(best, v) : Math.Min(best, v);
                                }
                            res[y, x, c] = best;
                        }
                Map(dst, (y, x, c) => res[y, x, c], from);
            }
        }

        public static void Erode(CvArr src, CvArr dst, IplConvKernel element = null, int iterations = 1) { Morph(src, dst, element, iterations, false); }
        public static void Dilate(CvArr src, CvArr dst, IplConvKernel element = null, int iterations = 1) { Morph(src, dst, element, iterations, true); }

        public static void MorphologyEx(CvArr src, CvArr dst, CvArr temp, IplConvKernel element, MorphologyOperation operation, int iterations = 1)
        {
            var open = operation == MorphologyOperation.Open;
            for (var i = 0; i < iterations; i++) Morph(i == 0 ? src : dst, dst, element, 1, !open);
            for (var i = 0; i < iterations; i++) Morph(dst, dst, element, 1, open);
        }

        /// <summary>
        /// Distance of each nonzero pixel to the nearest zero pixel. L2 is computed exactly; the
        /// mask size only chose an approximation in OpenCV.
        /// </summary>
        public static void DistTransform(CvArr src, CvArr dst, DistanceType distanceType = DistanceType.L2, int maskSize = 3)
        {
            var zeros = new System.Collections.Generic.List<CvPoint>();
            for (var y = 0; y < src.h; y++) for (var x = 0; x < src.w; x++) if (src.Get(y, x, 0) == 0) zeros.Add(new CvPoint(x, y));
            Map(dst, (y, x, c) =>
            {
                if (src.Get(y, x, 0) == 0) return 0;
                var best = double.MaxValue;
                foreach (var p in zeros)
                {
                    double dx = Math.Abs(p.X - x), dy = Math.Abs(p.Y - y);
                    best = Math.Min(best, distanceType == DistanceType.L1 ? dx + dy : distanceType == DistanceType.C ? Math.Max(dx, dy) : Math.Sqrt(dx * dx + dy * dy));
                }
                return best == double.MaxValue ? float.MaxValue : best;
            });
        }

        public static void MatMul(CvArr src1, CvArr src2, CvArr dst)
        {
            Map(dst, (y, x, c) => { double s = 0; for (var k = 0; k < src1.w; k++) s += src1.Get(y, k, 0) * src2.Get(k, x, 0); return s; });
        }

        /// <summary>Element-wise product of two spectra (complex pairs, or CCS pairs for one channel), conjugating the second with Conj.</summary>
        public static void MulSpectrums(CvArr src1, CvArr src2, CvArr dst, MulSpectrumsFlag flags)
        {
            var conj = (flags & MulSpectrumsFlag.Conj) != 0 ? -1 : 1;
            int M = src1.h, N = src1.w;
            var res = new double[M, N, src1.cn];
            for (var y = 0; y < M; y++)
                for (var x = 0; x < N; x++)
                {
                    if (src1.cn == 2)
                    {
                        double ar = src1.Get(y, x, 0), ai = src1.Get(y, x, 1), br = src2.Get(y, x, 0), bi = conj * src2.Get(y, x, 1);
                        res[y, x, 0] = ar * br - ai * bi; res[y, x, 1] = ar * bi + ai * br;
                        continue;
                    }
                    // Position of this element's partner in the CCS layout, and whether it is the imaginary part.
                    int py = y, px = x; bool isIm, alone = false;
                    if (x == 0 || (N % 2 == 0 && x == N - 1))
                    {
                        alone = y == 0 || (M % 2 == 0 && y == M - 1);
                        isIm = !alone && y % 2 == 0; py = isIm ? y - 1 : y + 1;
                    }
                    else { isIm = x % 2 == 0; px = isIm ? x - 1 : x + 1; }
                    if (alone) { res[y, x, 0] = src1.Get(y, x, 0) * src2.Get(y, x, 0); continue; }
                    double r1 = src1.Get(isIm ? py : y, isIm ? px : x, 0), i1 = src1.Get(isIm ? y : py, isIm ? x : px, 0);
                    double r2 = src2.Get(isIm ? py : y, isIm ? px : x, 0), i2 = conj * src2.Get(isIm ? y : py, isIm ? x : px, 0);
                    res[y, x, 0] = isIm ? r1 * i2 + i1 * r2 : r1 * r2 - i1 * i2;
                }
            Map(dst, (y, x, c) => res[y, x, c], src1);
        }
    }
}
