// Stand-in for OpenCvSharp 2.x written for this project: the array types (CvArr, IplImage, CvMat),
// holding their pixels in unmanaged memory that this process allocates and frees.
using System;
using System.Runtime.InteropServices;

namespace OpenCvSharp
{
    /// <summary>
    /// A 2D array of width x height elements with cn interleaved channels, row stride in bytes.
    /// An owner frees its buffer; a sub-rectangle header only points into another array.
    /// </summary>
    public abstract partial class CvArr : IDisposable
    {
        internal IntPtr data;
        internal int w, h, step, cn;
        internal BitDepth depth;
        internal bool owner;

        internal static int DepthSize(BitDepth d)
        {
            return d == BitDepth.U8 || d == BitDepth.S8 ? 1 : d == BitDepth.U16 || d == BitDepth.S16 ? 2 : d == BitDepth.F64 ? 8 : 4;
        }

        internal int ElemSize { get { return DepthSize(depth) * cn; } }

        internal static readonly BitDepth[] Depths = { BitDepth.U8, BitDepth.S8, BitDepth.U16, BitDepth.S16, BitDepth.S32, BitDepth.F32, BitDepth.F64 };

        internal void Alloc(int width, int height, BitDepth d, int channels, int align)
        {
            w = width; h = height; depth = d; cn = channels;
            step = (width * ElemSize + align - 1) / align * align;
            var size = Math.Max(1, step * height);
            data = Marshal.AllocHGlobal(size);
            owner = true;
            Zero();
        }

        internal void View(CvArr src, CvRect r)
        {
            if (r.X < 0 || r.Y < 0 || r.Width < 0 || r.Height < 0 || r.X + r.Width > src.w || r.Y + r.Height > src.h)
            {
                throw new OpenCVException("GetSubRect: rectangle is outside the array");
            }
            w = r.Width; h = r.Height; depth = src.depth; cn = src.cn; step = src.step;
            data = src.data + r.Y * src.step + r.X * src.ElemSize;
        }

        internal unsafe double Get(int y, int x, int c)
        {
            var p = (byte*)data + (long)y * step;
            var i = x * cn + c;
            switch (depth)
            {
                case BitDepth.U8: return p[i];
                case BitDepth.S8: return ((sbyte*)p)[i];
                case BitDepth.U16: return ((ushort*)p)[i];
                case BitDepth.S16: return ((short*)p)[i];
                case BitDepth.S32: return ((int*)p)[i];
                case BitDepth.F32: return ((float*)p)[i];
                default: return ((double*)p)[i];
            }
        }

        /// <summary>Integer depths round to nearest and saturate, as OpenCV stores results.</summary>
        internal unsafe void Set(int y, int x, int c, double v)
        {
            var p = (byte*)data + (long)y * step;
            var i = x * cn + c;
            switch (depth)
            {
                case BitDepth.U8: p[i] = (byte)Sat(v, 0, 255); break;
                case BitDepth.S8: ((sbyte*)p)[i] = (sbyte)Sat(v, -128, 127); break;
                case BitDepth.U16: ((ushort*)p)[i] = (ushort)Sat(v, 0, 65535); break;
                case BitDepth.S16: ((short*)p)[i] = (short)Sat(v, -32768, 32767); break;
                case BitDepth.S32: ((int*)p)[i] = (int)Sat(v, int.MinValue, int.MaxValue); break;
                case BitDepth.F32: ((float*)p)[i] = (float)v; break;
                default: ((double*)p)[i] = v; break;
            }
        }

        static double Sat(double v, double lo, double hi)
        {
            if (double.IsNaN(v)) return 0;
            v = Math.Round(v, MidpointRounding.ToEven);
            return v < lo ? lo : v > hi ? hi : v;
        }

        public unsafe void Zero()
        {
            var rowBytes = w * ElemSize;
            for (var y = 0; y < h; y++)
            {
                var p = (byte*)data + (long)y * step;
                for (var i = 0; i < rowBytes; i++) p[i] = 0;
            }
        }

        public void SetZero() { Zero(); }
        public void Set(CvScalar value) { Cv.Set(this, value); }
        public void Copy(CvArr dst) { Cv.Copy(this, dst); }

        public bool IsDisposed { get { return data == IntPtr.Zero; } }

        public void Dispose()
        {
            if (owner && data != IntPtr.Zero)
            {
                Marshal.FreeHGlobal(data);
            }
            data = IntPtr.Zero;
            GC.SuppressFinalize(this);
        }

        ~CvArr()
        {
            if (owner && data != IntPtr.Zero) Marshal.FreeHGlobal(data);
            data = IntPtr.Zero;
        }
    }

    /// <summary>An image whose rows are padded to 4 bytes, as IplImage rows are.</summary>
    public partial class IplImage : CvArr
    {
        public IplImage(int width, int height, BitDepth depth, int channels) { Alloc(width, height, depth, channels, 4); }
        public IplImage(CvSize size, BitDepth depth, int channels) : this(size.Width, size.Height, depth, channels) { }

        public int Width { get { return w; } }
        public int Height { get { return h; } }
        public CvSize Size { get { return new CvSize(w, h); } }
        public int WidthStep { get { return step; } }
        public BitDepth Depth { get { return depth; } }
        public int NChannels { get { return cn; } }
        public IntPtr ImageData { get { return data; } }
        public unsafe byte* ImageDataPtr { get { return (byte*)data; } }

        public int ImageSize { get { return step * h; } }

        int fullW, fullH;
        IntPtr fullData;

        /// <summary>Later operations work on the given rectangle until ResetROI.</summary>
        public void SetROI(int x, int y, int width, int height)
        {
            if (fullData == IntPtr.Zero) { fullData = data; fullW = w; fullH = h; }
            data = fullData; w = fullW; h = fullH;
            // A rectangle that runs past the image throws here, unlike OpenCV's cvSetImageROI,
            // which clips it to the image. While the ROI is set, Width, Height and ImageData give
            // the rectangle's size and its first pixel. The real IplImage keeps the full image's
            // width, height and data pointer and only records the ROI beside them.
            View(this, new CvRect(x, y, width, height));
        }

        public void ResetROI()
        {
            if (fullData == IntPtr.Zero) return;
            data = fullData; w = fullW; h = fullH; fullData = IntPtr.Zero;
        }

        /// <summary>Copies ImageSize bytes (the rows with their padding) from src.</summary>
        public unsafe void CopyPixelData(IntPtr src)
        {
            Buffer.MemoryCopy((void*)src, (void*)data, ImageSize, ImageSize);
        }

        public void Smooth(CvArr dst, SmoothType type, int size1 = 3) { Cv.Smooth(this, dst, type, size1); }
        public void Scale(CvArr dst, double scale) { Cv.Scale(this, dst, scale); }
        public void Filter2D(CvArr dst, CvMat kernel, CvPoint anchor) { Cv.Filter2D(this, dst, kernel, anchor); }

        /// <summary>Copies this image into dst at offset; the rest of dst takes the border value.</summary>
        public void CopyMakeBorder(CvArr dst, CvPoint offset, BorderType borderType, CvScalar value)
        {
            // borderType is never read. Every pixel of dst outside the copied image keeps value,
            // as with OpenCV's constant border, whatever type is passed.
            Cv.Set(dst, value);
            Cv.Map(dst, (y, x, c) => y >= offset.Y && x >= offset.X && y - offset.Y < h && x - offset.X < w ? Get(y - offset.Y, x - offset.X, c) : dst.Get(y, x, c));
        }

        public IplImage Clone()
        {
            var img = new IplImage(w, h, depth, cn);
            Cv.Copy(this, img);
            return img;
        }
    }

    /// <summary>A matrix with continuous rows, or a header into another array (GetSubRect).</summary>
    public partial class CvMat : CvArr
    {
        internal CvMat() { }

        public CvMat(int rows, int cols, MatrixType type)
        {
            Alloc(cols, rows, DepthOf(type), (int)type / 8 + 1, 1);
        }

        internal static BitDepth DepthOf(MatrixType type)
        {
            return Depths[(int)type % 8];
        }

        public int Rows { get { return h; } }
        public int Cols { get { return w; } }
        public int Width { get { return w; } }
        public int Height { get { return h; } }
        public int Step { get { return step; } }
        public IntPtr Data { get { return data; } }
        public MatrixType ElemType { get { return (MatrixType)(Array.IndexOf(Depths, depth) + (cn - 1) * 8); } }
        public unsafe float* DataSingle { get { return (float*)data; } }
        public unsafe int* DataInt32 { get { return (int*)data; } }

        /// <summary>Element-wise sum, as a new matrix of a's type.</summary>
        public static CvMat operator +(CvMat a, CvMat b)
        {
            var r = new CvMat(a.h, a.w, a.ElemType);
            Cv.Add(a, b, r);
            return r;
        }

        /// <summary>Matrix product, as a new matrix of a's type.</summary>
        public static CvMat operator *(CvMat a, CvMat b)
        {
            var r = new CvMat(a.h, b.w, a.ElemType);
            Cv.MatMul(a, b, r);
            return r;
        }

        /// <summary>A matrix with every element set to value.</summary>
        public CvMat(int rows, int cols, MatrixType type, CvScalar value) : this(rows, cols, type)
        {
            Cv.Set(this, value);
        }

        /// <summary>Element (row, col) of a one-channel matrix.</summary>
        public double this[int row, int col]
        {
            get { return Get(row, col, 0); }
            set { Set(row, col, 0, value); }
        }

        /// <summary>A matrix filled row by row from the given values.</summary>
        public CvMat(int rows, int cols, MatrixType type, Array values) : this(rows, cols, type)
        {
            var i = 0;
            foreach (var v in values) { Set(i / cn / cols, i / cn % cols, i % cn, Convert.ToDouble(v)); i++; }
        }
    }
}
