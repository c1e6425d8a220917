// Stand-in for OpenCvSharp 2.x written for this project: the members that the ICM image processing
// (Welbetor.LS.ICM.Analysis.ImageProcessing) calls beyond the rest of the stand-in, worked out in
// managed code from those calls.
using System;
using System.Collections;
using System.Collections.Generic;

namespace OpenCvSharp
{
    public enum DCTFlag { Forward = 0, Inverse = 1 }
    public enum MatchTemplateMethod { SqDiff = 0, SqDiffNormed = 1, CCorr = 2, CCorrNormed = 3, CCoeff = 4, CCoeffNormed = 5 }
    public enum HoughCirclesMethod { Gradient = 3 }

    public struct CvPoint2D32f
    {
        public float X, Y;
        public CvPoint2D32f(float x, float y) { X = x; Y = y; }
    }

    public struct CvCircleSegment
    {
        public CvPoint2D32f Center;
        public float Radius;
        public CvCircleSegment(CvPoint2D32f center, float radius) { Center = center; Radius = radius; }
    }

    /// <summary>Storage of sequences; here the sequences hold their own elements.</summary>
    public class CvMemStorage : IDisposable
    {
        public void Dispose() { }
    }

    /// <summary>A sequence of results; an index outside it gives null.</summary>
    public class CvSeq<T> : IDisposable where T : struct
    {
        readonly List<T> items;
        internal CvSeq(List<T> items) { this.items = items; }
        public int Total { get { return items.Count; } }
        /// <summary>
        /// A negative index gives null here, whereas OpenCV's cvGetSeqElem counts a negative index
        /// from the end, so -1 gives the last element.
        /// </summary>
        public T? this[int index] { get { return index >= 0 && index < items.Count ? items[index] : (T?)null; } }
        public void Dispose() { }
    }

    public struct CvHuMoments
    {
        public double Hu1, Hu2, Hu3, Hu4, Hu5, Hu6, Hu7;
    }

    /// <summary>Spatial moments up to order 3 of a one-channel array (of its nonzero pixels as 1 when binary).</summary>
    public class CvMoments
    {
        readonly double[,] m = new double[4, 4];
        internal CvMoments(CvArr arr, bool binary)
        {
            for (var y = 0; y < arr.h; y++)
                for (var x = 0; x < arr.w; x++)
                {
                    var v = arr.Get(y, x, 0);
                    if (binary) v = v != 0 ? 1 : 0;
                    if (v == 0) continue;
                    for (var p = 0; p < 4; p++)
                        for (var q = 0; p + q < 4; q++) m[p, q] += v * Math.Pow(x, p) * Math.Pow(y, q);
                }
        }

        /// <summary>The normalised central moment nu(p, q).</summary>
        double Nu(int p, int q)
        {
            double m00 = m[0, 0], cx = m[1, 0] / m00, cy = m[0, 1] / m00, mu = 0;
            // Central moment from the raw moments by the binomial expansion.
            for (var i = 0; i <= p; i++)
                for (var j = 0; j <= q; j++)
                    mu += Binomial(p, i) * Binomial(q, j) * Math.Pow(-cx, p - i) * Math.Pow(-cy, q - j) * m[i, j];
            return mu / Math.Pow(m00, 1 + (p + q) / 2.0);
        }

        static double Binomial(int n, int k) { return n == 3 && (k == 1 || k == 2) ? 3 : n == 2 && k == 1 ? 2 : 1; }

        public void GetHuMoments(out CvHuMoments hu)
        {
            hu = new CvHuMoments();
            if (m[0, 0] == 0) return;
            double n20 = Nu(2, 0), n02 = Nu(0, 2), n11 = Nu(1, 1), n30 = Nu(3, 0), n03 = Nu(0, 3), n21 = Nu(2, 1), n12 = Nu(1, 2);
            double a = n30 + n12, b = n21 + n03;
            hu.Hu1 = n20 + n02;
            hu.Hu2 = (n20 - n02) * (n20 - n02) + 4 * n11 * n11;
            hu.Hu3 = (n30 - 3 * n12) * (n30 - 3 * n12) + (3 * n21 - n03) * (3 * n21 - n03);
            hu.Hu4 = a * a + b * b;
            hu.Hu5 = (n30 - 3 * n12) * a * (a * a - 3 * b * b) + (3 * n21 - n03) * b * (3 * a * a - b * b);
            hu.Hu6 = (n20 - n02) * (a * a - b * b) + 4 * n11 * a * b;
            hu.Hu7 = (3 * n21 - n03) * a * (a * a - 3 * b * b) - (n30 - 3 * n12) * b * (3 * a * a - b * b);
        }
    }

    public abstract partial class CvArr
    {
        /// <summary>Element i counted row by row.</summary>
        public CvScalar this[int i]
        {
            get { return Cv.Get2D(this, i / w, i % w); }
            set { for (var c = 0; c < cn; c++) Set(i / w, i % w, c, value[c]); }
        }
    }

    public partial class IplImage
    {
        public CvScalar this[int row, int col]
        {
            get { return Cv.Get2D(this, row, col); }
            set { for (var c = 0; c < cn; c++) Set(row, col, c, value[c]); }
        }

        public void SetROI(CvRect rect) { SetROI(rect.X, rect.Y, rect.Width, rect.Height); }
        public void SubS(CvScalar value, CvArr dst) { Cv.SubS(this, value, dst); }
        public void MinMaxLoc(out double minVal, out double maxVal) { Cv.MinMaxLoc(this, out minVal, out maxVal); }
        public CvMoments Moments(bool binary) { return new CvMoments(this, binary); }

        /// <summary>Mean and (population) standard deviation of each channel.</summary>
        public void AvgSdv(out CvScalar mean, out CvScalar stdDev)
        {
            mean = new CvScalar(); stdDev = new CvScalar();
            double n = (double)w * h;
            for (var c = 0; c < cn; c++)
            {
                double s = 0, s2 = 0;
                for (var y = 0; y < h; y++)
                    for (var x = 0; x < w; x++) { var v = Get(y, x, c); s += v; s2 += v * v; }
                mean[c] = s / n;
                stdDev[c] = Math.Sqrt(Math.Max(0, s2 / n - mean[c] * mean[c]));
            }
        }

        public static IplImage operator -(IplImage a, IplImage b)
        {
            var r = new IplImage(a.w, a.h, a.depth, a.cn);
            Cv.Sub(a, b, r);
            return r;
        }
    }

    public partial class CvMat : IEnumerable<CvScalar>
    {
        public void CvtScale(CvArr dst, double scale) { Cv.CvtScale(this, dst, scale); }

        /// <summary>The elements row by row.</summary>
        public IEnumerator<CvScalar> GetEnumerator()
        {
            for (var y = 0; y < h; y++)
                for (var x = 0; x < w; x++) yield return Cv.Get2D(this, y, x);
        }

        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }

    public static partial class Cv
    {
        public static void MinMaxLoc(CvArr arr, out double minVal, out double maxVal)
        {
            MinMaxLoc(arr, out minVal, out maxVal, out CvPoint minLoc, out CvPoint maxLoc);
        }

        /// <summary>The first value of scale multiplies every element.</summary>
        public static void CvtScale(CvArr src, CvArr dst, CvScalar scale) { Scale(src, dst, scale.Val0); }

        /// <summary>values (cols x rows, row by row, nonzero inside) replace the shape when given.</summary>
        public static IplConvKernel CreateStructuringElementEx(int cols, int rows, int anchorX, int anchorY, ElementShape shape, int[] values)
        {
            var k = new IplConvKernel(cols, rows, anchorX, anchorY, shape);
            // Given values replace the mask whatever the shape here; OpenCV reads them only when
            // the shape is Custom.
            if (values != null) for (var i = 0; i < rows * cols; i++) k.mask[i / cols, i % cols] = values[i] != 0;
            return k;
        }

        /// <summary>A non-integer power is taken of the absolute value, as OpenCV does.</summary>
        public static void Pow(CvArr src, CvArr dst, double power)
        {
            var integer = power == Math.Floor(power);
            Map(dst, (y, x, c) => { var v = src.Get(y, x, c); return Math.Pow(integer ? v : Math.Abs(v), power); }, src);
        }

        public static void Max(CvArr src1, CvArr src2, CvArr dst) { Map(dst, (y, x, c) => Math.Max(src1.Get(y, x, c), src2.Get(y, x, c)), src1, src2); }

        public static void Transpose(CvArr src, CvArr dst)
        {
            var t = new double[src.w, src.h, src.cn];
            for (var y = 0; y < src.h; y++) for (var x = 0; x < src.w; x++) for (var c = 0; c < src.cn; c++) t[x, y, c] = src.Get(y, x, c);
            for (var y = 0; y < dst.h; y++) for (var x = 0; x < dst.w; x++) for (var c = 0; c < dst.cn; c++) dst.Set(y, x, c, t[y, x, c]);
        }

        /// <summary>Inverse of a square one-channel matrix by Gauss-Jordan elimination; returns the
        /// determinant, and 0 (with dst zeroed) for a singular matrix.</summary>
        public static double Invert(CvArr src, CvArr dst)
        {
            int n = src.h;
            var a = new double[n, 2 * n];
            for (var i = 0; i < n; i++) { for (var j = 0; j < n; j++) a[i, j] = src.Get(i, j, 0); a[i, n + i] = 1; }
            double det = 1;
            for (var col = 0; col < n; col++)
            {
                var piv = col;
                for (var r = col + 1; r < n; r++) if (Math.Abs(a[r, col]) > Math.Abs(a[piv, col])) piv = r;
                if (a[piv, col] == 0) { dst.Zero(); return 0; }
                if (piv != col) { det = -det; for (var j = 0; j < 2 * n; j++) { var t = a[col, j]; a[col, j] = a[piv, j]; a[piv, j] = t; } }
                var p = a[col, col];
                det *= p;
                for (var j = 0; j < 2 * n; j++) a[col, j] /= p;
                for (var r = 0; r < n; r++)
                {
                    if (r == col || a[r, col] == 0) continue;
                    var f = a[r, col];
                    for (var j = 0; j < 2 * n; j++) a[r, j] -= f * a[col, j];
                }
            }
            for (var i = 0; i < n; i++) for (var j = 0; j < n; j++) dst.Set(i, j, 0, a[i, n + j]);
            return det;
        }

        /// <summary>Orthonormal 2D DCT-II (Forward) or its inverse, the DCT-III, of a one-channel array;
        /// src and dst may be the same.</summary>
        public static void DCT(CvArr src, CvArr dst, DCTFlag flags)
        {
            CheckSize(src, dst);
            int w = src.w, h = src.h;
            var d = new double[h, w];
            for (var y = 0; y < h; y++) for (var x = 0; x < w; x++) d[y, x] = src.Get(y, x, 0);
            var inverse = flags == DCTFlag.Inverse;
            var row = new double[w];
            for (var y = 0; y < h; y++)
            {
                for (var x = 0; x < w; x++) row[x] = d[y, x];
                Dct1(row, inverse);
                for (var x = 0; x < w; x++) d[y, x] = row[x];
            }
            var col = new double[h];
            for (var x = 0; x < w; x++)
            {
                for (var y = 0; y < h; y++) col[y] = d[y, x];
                Dct1(col, inverse);
                for (var y = 0; y < h; y++) dst.Set(y, x, 0, col[y]);
            }
        }

        static void Dct1(double[] v, bool inverse)
        {
            int n = v.Length;
            var r = new double[n];
            for (var k = 0; k < n; k++)
            {
                double s = 0;
                for (var i = 0; i < n; i++)
                {
                    // Forward: X(k) = c(k) sum x(i) cos(pi (2i+1) k / 2n); inverse: x(k) = sum c(i) X(i) cos(pi (2k+1) i / 2n).
                    s += inverse ? Coef(i, n) * v[i] * Math.Cos(Math.PI * (2 * k + 1) * i / (2.0 * n)) : v[i] * Math.Cos(Math.PI * (2 * i + 1) * k / (2.0 * n));
                }
                r[k] = inverse ? s : Coef(k, n) * s;
            }
            Array.Copy(r, v, n);
        }

        static double Coef(int k, int n) { return k == 0 ? Math.Sqrt(1.0 / n) : Math.Sqrt(2.0 / n); }

        /// <summary>Normalised correlation coefficient of templ with every window of img (CCoeffNormed);
        /// result is (W - w + 1) x (H - h + 1). A flat window or template gives 0.</summary>
        public static void MatchTemplate(CvArr img, CvArr templ, CvArr result, MatchTemplateMethod method)
        {
            if (method != MatchTemplateMethod.CCoeffNormed) throw new NotSupportedException("MatchTemplate: only CCoeffNormed");
            int tw = templ.w, th = templ.h, n = tw * th;
            double tMean = 0;
            for (var y = 0; y < th; y++) for (var x = 0; x < tw; x++) tMean += templ.Get(y, x, 0);
            tMean /= n;
            double tNorm = 0;
            for (var y = 0; y < th; y++) for (var x = 0; x < tw; x++) { var t = templ.Get(y, x, 0) - tMean; tNorm += t * t; }
            for (var ry = 0; ry < result.h; ry++)
                for (var rx = 0; rx < result.w; rx++)
                {
                    double iMean = 0;
                    for (var y = 0; y < th; y++) for (var x = 0; x < tw; x++) iMean += img.Get(ry + y, rx + x, 0);
                    iMean /= n;
                    double num = 0, iNorm = 0;
                    for (var y = 0; y < th; y++)
                        for (var x = 0; x < tw; x++)
                        {
                            var i = img.Get(ry + y, rx + x, 0) - iMean;
                            num += i * (templ.Get(y, x, 0) - tMean);
                            iNorm += i * i;
                        }
                    var den = Math.Sqrt(tNorm * iNorm);
                    result.Set(ry, rx, 0, den > 0 ? num / den : 0);
                }
        }

        /// <summary>
        /// blockSize is ignored; the storage here holds no memory of its own.
        /// </summary>
        public static CvMemStorage CreateMemStorage(int blockSize) { return new CvMemStorage(); }

        /// <summary>Hough gradient method on an 8-bit image: edge pixels (Sobel magnitude, |gx|+|gy|,
        /// at least param1 and a maximum along the gradient) vote along their gradient for centres
        /// minRadius..maxRadius away (dp 1); centres with more than param2 votes, strongest first and
        /// at least minDist apart, take the radius most edge pixels lie at.</summary>
        public static CvSeq<CvCircleSegment> HoughCircles(CvArr image, CvMemStorage storage, HoughCirclesMethod method, double dp, double minDist,
            double param1, double param2, int minRadius, int maxRadius)
        {
            // storage, method and dp are never read, so the accumulator keeps the image's
            // resolution. OpenCV shrinks the accumulator by dp and finds edges with Canny, using
            // param1 as the upper threshold.
            int w = image.w, h = image.h;
            if (maxRadius <= 0) maxRadius = Math.Max(w, h);
            var gx = new double[h, w];
            var gy = new double[h, w];
            var mag = new double[h, w];
            for (var y = 1; y < h - 1; y++)
                for (var x = 1; x < w - 1; x++)
                {
                    Func<int, int, double> p = (yy, xx) => image.Get(yy, xx, 0);
                    gx[y, x] = p(y - 1, x + 1) + 2 * p(y, x + 1) + p(y + 1, x + 1) - p(y - 1, x - 1) - 2 * p(y, x - 1) - p(y + 1, x - 1);
                    gy[y, x] = p(y + 1, x - 1) + 2 * p(y + 1, x) + p(y + 1, x + 1) - p(y - 1, x - 1) - 2 * p(y - 1, x) - p(y - 1, x + 1);
                    mag[y, x] = Math.Abs(gx[y, x]) + Math.Abs(gy[y, x]);
                }
            var edges = new List<CvPoint>();
            var acc = new int[h, w];
            for (var y = 1; y < h - 1; y++)
                for (var x = 1; x < w - 1; x++)
                {
                    if (mag[y, x] < param1) continue;
                    var len = Math.Sqrt(gx[y, x] * gx[y, x] + gy[y, x] * gy[y, x]);
                    int sx = (int)Math.Round(gx[y, x] / len), sy = (int)Math.Round(gy[y, x] / len);
                    if (mag[y + sy, x + sx] > mag[y, x] || mag[y - sy, x - sx] > mag[y, x]) continue;
                    edges.Add(new CvPoint(x, y));
                    for (var sign = -1; sign <= 1; sign += 2)
                        for (var r = minRadius; r <= maxRadius; r++)
                        {
                            int cx = (int)Math.Round(x + sign * r * gx[y, x] / len), cy = (int)Math.Round(y + sign * r * gy[y, x] / len);
                            if (cx < 0 || cy < 0 || cx >= w || cy >= h) break;
                            acc[cy, cx]++;
                        }
                }
            var centres = new List<CvPoint>();
            for (var y = 1; y < h - 1; y++)
                for (var x = 1; x < w - 1; x++)
                {
                    var v = acc[y, x];
                    if (v > param2 && v > acc[y, x - 1] && v >= acc[y, x + 1] && v > acc[y - 1, x] && v >= acc[y + 1, x]) centres.Add(new CvPoint(x, y));
                }
            centres.Sort((a, b) => acc[b.Y, b.X].CompareTo(acc[a.Y, a.X]));
            var circles = new List<CvCircleSegment>();
            foreach (var c in centres)
            {
                var near = false;
                foreach (var k in circles)
                {
                    double dx = k.Center.X - c.X, dy = k.Center.Y - c.Y;
                    if (dx * dx + dy * dy < minDist * minDist) { near = true; break; }
                }
                if (near) continue;
                var hist = new int[maxRadius + 2];
                foreach (var e in edges)
                {
                    var r = (int)Math.Round(Math.Sqrt((double)(e.X - c.X) * (e.X - c.X) + (double)(e.Y - c.Y) * (e.Y - c.Y)));
                    if (r >= minRadius && r <= maxRadius) hist[r]++;
                }
                var best = minRadius;
                for (var r = minRadius; r <= maxRadius; r++) if (hist[r] > hist[best]) best = r;
                circles.Add(new CvCircleSegment(new CvPoint2D32f(c.X, c.Y), best));
            }
            return new CvSeq<CvCircleSegment>(circles);
        }
    }
}
