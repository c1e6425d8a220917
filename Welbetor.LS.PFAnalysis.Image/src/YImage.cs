/*
 * Holds one single-channel image in an unmanaged buffer of height rows, each stride bytes long,
 * allocated with Marshal.AllocHGlobal. InitImage sets the size and allocates the buffer, freeing
 * any earlier one. It also picks, by pixel type, the delegate the indexer uses to read a pixel as
 * a double. Dispose or the finalizer frees the buffer. Serialization to streams and Base64 text
 * goes through ImageBinaryConverter.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Welbetor.LS.PFAnalysis.Image
{
    public class YImage : IImage
    {
        /// <summary>
        /// ImageType.RGB has no entry, so InitImage with RGB throws KeyNotFoundException at this
        /// lookup.
        /// </summary>
        internal static Dictionary<ImageType, int> ImageTypeOfPixelSize = new Dictionary<ImageType, int>()
        {
            { ImageType.U8, 1 },
            { ImageType.U16, 2 },
            { ImageType.I32, 4 },
            { ImageType.F32, 4 }
        };

        /// <summary>
        /// Each reader finds the pixel at byte offset y*stride + x*pixelSize. For example, a U16
        /// pixel at x=3, y=2 with stride 20 starts at byte 40+6=46. It reads the native type there
        /// and widens it to double.
        /// </summary>
        private static unsafe Dictionary<ImageType, Func<YImage, int, int, double>> GetPoinerValueDic = new Dictionary<ImageType, Func<YImage, int, int, double>>
        {
            { ImageType.U8, (image, x, y) => image.pointer[y * image.stride + x] },
            { ImageType.U16, (image, x, y) => *(ushort*)(image.pointer + y * image.stride + x * ImageTypeOfPixelSize[ImageType.U16]) },
            { ImageType.I32, (image, x, y) => *(int*)(image.pointer + y * image.stride + x * ImageTypeOfPixelSize[ImageType.I32]) },
            { ImageType.F32, (image, x, y) => *(float*)(image.pointer + y * image.stride + x * ImageTypeOfPixelSize[ImageType.F32]) },
        };

        private IntPtr imageData = IntPtr.Zero;
        /// <summary>
        /// This is the same address as imageData, kept as a byte pointer so that the readers and
        /// Clone can do byte arithmetic on it.
        /// </summary>
        private unsafe byte* pointer;
        private Func<YImage, int, int, double> GetImageFunc;
        private ImageType type;
        private int width;
        private int height;
        /// <summary>
        /// This is the number of bytes per row. It may be larger than width times the pixel size
        /// when a caller passes an explicit padded stride.
        /// </summary>
        private int stride;
        private int dataSize;

        [DllImport("msvcrt.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr memset(IntPtr dest, int c, int byteCount);

        public YImage()
        { }

        public YImage(ImageType type, int width, int height)
        {
            InitImage(type, width, height);
        }

        ~YImage()
        {
            Dispose();
        }

        public ImageType Type { get { return this.type; } }

        public virtual int Width {get {return this.width;}}

        public virtual int Height { get { return this.height; } }

        public virtual int Stride { get { return this.stride; } }

        public virtual int DataSize { get { return this.dataSize; } }

        public virtual IntPtr ImageData { get { return this.imageData; } }

        public virtual double this[int x, int y]
        {
            get
            {
                if (this.imageData == IntPtr.Zero || this.stride == 0)
                {
                    throw new Exception("No Image");
                }

                if (x < 0 || x > this.width - 1)
                {
                    throw new IndexOutOfRangeException("Invalid Parameter x");
                }

                if (y < 0 || y > this.height - 1)
                {
                    throw new IndexOutOfRangeException("Invalid Parameter y");
                }

                return this.GetImageFunc(this, x, y);
            }
        }

        public virtual void InitImage(ImageType type, int width, int height)
        {
            if (width < 0)
            {
                throw new ArgumentOutOfRangeException("width");
            }

            // The stride is the packed row size. For F32 with width 100, that gives 100*4=400
            // bytes. The checked arithmetic throws OverflowException instead of wrapping.
            this.InitImage(type, width, height, checked(width * ImageTypeOfPixelSize[type]));
        }

        public virtual unsafe void InitImage(ImageType type, int width, int height, int stride)
        {
            if (width < 0)
            {
                throw new ArgumentOutOfRangeException("width");
            }

            if (height < 0)
            {
                throw new ArgumentOutOfRangeException("height");
            }

            // The cast to long keeps the width*pixelSize comparison from overflowing before it is
            // checked.
            if (stride < 0 || (long)width * ImageTypeOfPixelSize[type] > stride)
            {
                throw new ArgumentOutOfRangeException("stride");
            }

            var size = checked(height * stride);

            // The old buffer is freed before the new one is allocated, so previous pixels are lost
            // rather than copied. The new memory from AllocHGlobal is not cleared; call SetZero if
            // it must start at zero.
            this.Dispose_Main();
            this.type = type;
            this.width = width;
            this.height = height;
            this.stride = stride;
            this.dataSize = size;
            this.imageData = Marshal.AllocHGlobal(this.dataSize);
            this.pointer = (byte*)this.imageData.ToPointer();
            this.GetImageFunc = GetPoinerValueDic[type];
        }

        public virtual void SetZero()
        {
            if (this.imageData == IntPtr.Zero)
            {
                return;
            }

            // This clears the whole dataSize, row padding included.
            memset(this.imageData, 0, this.dataSize);
        }

        public virtual IImage CreateNewSizeImage(int width, int height)
        {
            // The result keeps the pixel type but gets a packed stride and uninitialised memory.
            // No pixels are copied.
            return new YImage(this.type, width, height);
        }

        public static YImage FromBinaryString(string s)
        {
            // The as cast yields null if the decoded image is not a YImage.
            return ImageBinaryConverter.FromBinary(Convert.FromBase64String(s)) as YImage;
        }

        public string ToBinaryString()
        {
            return Convert.ToBase64String(ImageBinaryConverter.ToBinary(this));
        }

        /// <summary>
        /// The current instance is not changed; a new image is returned.
        /// </summary>
        public IImage FromStream(System.IO.Stream stream)
        {
            return ImageBinaryConverter.FromSteam(stream, typeof(YImage));
        }

        public void SetStream(System.IO.Stream stream)
        {
            ImageBinaryConverter.SetStream(stream, this);
        }

        public void Dispose()
        {
            this.Dispose_Main();
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// This also zeroes the dimensions and stride, so the indexer then throws "No Image". A
        /// second call does nothing because imageData is already zero.
        /// </summary>
        internal void Dispose_Main()
        {
            if (this.imageData != IntPtr.Zero)
            {
                Marshal.FreeHGlobal(this.imageData);
                this.imageData = IntPtr.Zero;
                this.width = 0;
                this.height = 0;
                this.stride = 0;
                this.dataSize = 0;
                this.GetImageFunc = null;
            }
        }

        public unsafe object Clone()
        {
            var image = new YImage();

            // Reusing the source stride lets a plain byte copy of dataSize bytes reproduce the
            // layout, padding included.
            image.InitImage(this.type, this.width, this.height, this.stride);
            var sPointer = this.pointer;
            var dPointer = image.pointer;
            var dEndPointer = this.pointer + this.dataSize;

            while (sPointer < dEndPointer)
            {
                *dPointer = *sPointer;
                dPointer++;
                sPointer++;
            }

            return image;
        }
    }
}
