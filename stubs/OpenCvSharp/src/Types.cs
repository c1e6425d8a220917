// Stand-in for OpenCvSharp 2.x written for this project: enums, small value types and exceptions
// that the callers use.
using System;

namespace OpenCvSharp
{
    /// <summary>Bits per element, with the sign bit set for the signed integer depths.</summary>
    public enum BitDepth : uint { U8 = 8, S8 = 0x80000008, U16 = 16, S16 = 0x80000010, S32 = 0x80000020, F32 = 32, F64 = 64 }

    /// <summary>Depth code plus 8 per extra channel, as OpenCV numbers its matrix types.</summary>
    public enum MatrixType
    {
        U8C1 = 0, U8C3 = 16, U8C4 = 24, U16C1 = 2, S16C1 = 3, S32C1 = 4, F32C1 = 5, F32C2 = 13, F64C1 = 6, F64C2 = 14
    }

    [Flags]
    public enum DFTFlag { None = 0, Forward = 0, Inverse = 1, Scale = 2, InvScale = 3, InverseScale = 3 }

    /// <summary>X flips around the x axis (rows upside down), Y around the y axis, XY both.</summary>
    public enum FlipMode { X = 0, Y = 1, XY = -1 }

    public enum ThresholdType { Binary = 0, BinaryInv = 1, Truncate = 2, Trunc = 2, ToZero = 3, ToZeroInv = 4 }
    public enum SmoothType { Blur, Gaussian }
    public enum ElementShape { Rect = 0, Cross = 1, Ellipse = 2 }
    public enum MorphologyOperation { Open = 2, Close = 3 }
    public enum DistanceType { L1 = 1, L2 = 2, C = 3 }
    /// <summary>Constant fills the border with the given value.</summary>
    public enum BorderType { Constant = 0 }
    /// <summary>Kernel sizes of the derivative filters.</summary>
    public enum ApertureSize { Size1 = 1, Size3 = 3, Size5 = 5, Size7 = 7 }
    [Flags]
    public enum MulSpectrumsFlag { None = 0, Conj = 8, ConjB = 8 }

    public struct CvSize
    {
        public int Width, Height;
        public CvSize(int width, int height) { Width = width; Height = height; }
    }

    public struct CvPoint
    {
        public int X, Y;
        public CvPoint(int x, int y) { X = x; Y = y; }
    }

    public struct CvRect
    {
        public int X, Y, Width, Height;
        public CvRect(int x, int y, int width, int height) { X = x; Y = y; Width = width; Height = height; }
    }

    public struct CvScalar
    {
        public double Val0, Val1, Val2, Val3;
        public CvScalar(double v0, double v1 = 0, double v2 = 0, double v3 = 0) { Val0 = v0; Val1 = v1; Val2 = v2; Val3 = v3; }
        public static CvScalar ScalarAll(double v) { return new CvScalar(v, v, v, v); }
        public static implicit operator CvScalar(double v) { return new CvScalar(v); }
        public static explicit operator double(CvScalar s) { return s.Val0; }
        public double this[int i]
        {
            get { return i == 0 ? Val0 : i == 1 ? Val1 : i == 2 ? Val2 : Val3; }
            set { if (i == 0) Val0 = value; else if (i == 1) Val1 = value; else if (i == 2) Val2 = value; else Val3 = value; }
        }
    }

    public class OpenCvSharpException : Exception
    {
        public OpenCvSharpException(string message) : base(message) { }
    }

    public class OpenCVException : Exception
    {
        public OpenCVException(string message) : base(message) { }
        public string ErrMsg { get { return Message; } }
    }
}
