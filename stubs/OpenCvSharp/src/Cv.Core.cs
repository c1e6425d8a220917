// Stand-in for OpenCvSharp 2.x written for this project: creation, copy, element-wise arithmetic
// and channel handling of the static Cv class, worked out in managed code.
using System;

namespace OpenCvSharp
{
    public static partial class Cv
    {
        public static CvSize Size(int width, int height) { return new CvSize(width, height); }
        public static IplImage CreateImage(CvSize size, BitDepth depth, int channels) { return new IplImage(size, depth, channels); }
        public static CvMat CreateMat(int rows, int cols, MatrixType type) { return new CvMat(rows, cols, type); }
        public static CvMat Mat<T>(int rows, int cols, MatrixType type, T[] data) { return new CvMat(rows, cols, type, data); }
        public static void ReleaseImage(IplImage image) { if (image != null) image.Dispose(); }
        public static void ReleaseMat(CvMat mat) { if (mat != null) mat.Dispose(); }
        public static void Zero(CvArr arr) { arr.Zero(); }

        public static CvMat GetSubRect(CvArr arr, out CvMat submat, CvRect rect)
        {
            submat = new CvMat();
            submat.View(arr, rect);
            return submat;
        }

        static void CheckSize(CvArr a, CvArr b)
        {
            if (a.w != b.w || a.h != b.h || a.cn != b.cn)
            {
                throw new OpenCVException("The arrays differ in size or channel count");
            }
        }

        /// <summary>Sets every element of dst to f(y, x, channel), after checking the sources' shape.</summary>
        internal static void Map(CvArr dst, Func<int, int, int, double> f, params CvArr[] srcs)
        {
            foreach (var s in srcs) if (s != null) CheckSize(s, dst);
            for (var y = 0; y < dst.h; y++)
                for (var x = 0; x < dst.w; x++)
                    for (var c = 0; c < dst.cn; c++)
                        dst.Set(y, x, c, f(y, x, c));
        }

        /// <summary>Copies src to dst; with a mask only where the mask is nonzero.</summary>
        public static void Copy(CvArr src, CvArr dst, CvArr mask = null)
        {
            if (mask == null) { Map(dst, (y, x, c) => src.Get(y, x, c), src); return; }
            Map(dst, (y, x, c) => mask.Get(y, x, 0) != 0 ? src.Get(y, x, c) : dst.Get(y, x, c), src);
        }

        public static void Flip(CvArr src, CvArr dst, FlipMode flipMode)
        {
            var tmp = new CvMat(src.h, src.w, MatrixType.F64C1 + (src.cn - 1) * 8);
            Copy(src, tmp);
            Map(dst, (y, x, c) => tmp.Get(flipMode == FlipMode.Y ? y : src.h - 1 - y, flipMode == FlipMode.X ? x : src.w - 1 - x, c), src);
            tmp.Dispose();
        }

        public static void Mul(CvArr src1, CvArr src2, CvArr dst, double scale = 1)
        {
            Map(dst, (y, x, c) => scale * src1.Get(y, x, c) * src2.Get(y, x, c), src1, src2);
        }

        /// <summary>dst = src * scale + shift, converted to dst's depth.</summary>
        public static void Scale(CvArr src, CvArr dst, double scale = 1, double shift = 0)
        {
            Map(dst, (y, x, c) => src.Get(y, x, c) * scale + shift, src);
        }

        /// <summary>Puts single-channel planes into the channels of dst; a null plane is skipped.</summary>
        public static void Merge(CvArr src0, CvArr src1, CvArr src2, CvArr src3, CvArr dst)
        {
            var planes = new[] { src0, src1, src2, src3 };
            for (var c = 0; c < dst.cn; c++)
            {
                var p = planes[c];
                if (p == null) continue;
                for (var y = 0; y < dst.h; y++)
                    for (var x = 0; x < dst.w; x++)
                        dst.Set(y, x, c, p.Get(y, x, 0));
            }
        }

        /// <summary>Copies the channels of src into single-channel planes; a null plane is skipped.</summary>
        public static void Split(CvArr src, CvArr dst0, CvArr dst1, CvArr dst2, CvArr dst3)
        {
            var planes = new[] { dst0, dst1, dst2, dst3 };
            for (var c = 0; c < src.cn && c < 4; c++)
            {
                var p = planes[c];
                if (p == null) continue;
                for (var y = 0; y < src.h; y++)
                    for (var x = 0; x < src.w; x++)
                        p.Set(y, x, 0, src.Get(y, x, c));
            }
        }
    }
}
