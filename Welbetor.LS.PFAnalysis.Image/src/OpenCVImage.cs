/*
 * Wraps a single-channel OpenCV IplImage as an IImage, mapping each ImageType to an OpenCV bit
 * depth and reading pixels through a cached raw data pointer. InitImage is the one place that sets
 * the wrapped image, its size, stride and the per-type pixel reader, and it releases any image
 * held before. Dispose_Main undoes this work and is shared by Dispose, the finalizer and
 * re-initialization. Clone and CreateNewSizeImage build new images of the same ImageType.
 */
using System;
using System.Collections.Generic;
using System.IO;
using OpenCvSharp;

namespace Welbetor.LS.PFAnalysis.Image
{
    public class OpenCVImage : IImage, IDisposable, ICloneable
    {
        protected IplImage sourceImage = null;
        protected IntPtr imageData = IntPtr.Zero;
        unsafe protected byte* pointer = null;
        protected Func<OpenCVImage, int, int, double> GetImageFunc = null;

        protected ImageType type;
        protected int width;
        protected int height;
        protected int stride;
        protected int dataSize;

        /// <summary>
        /// Gives the OpenCV depth used when allocating. I32 maps to signed 32-bit.
        /// </summary>
        internal static Dictionary<ImageType, BitDepth> ImageTypeOfBitDepth = new Dictionary<ImageType, BitDepth>()
        {
            { ImageType.U8,BitDepth.U8},
            { ImageType.U16,BitDepth.U16},
            { ImageType.I32,BitDepth.S32},
            { ImageType.F32,BitDepth.F32},
        };
        /// <summary>
        /// Each reader computes the byte offset as y*stride plus x times the element size. For U16
        /// with stride 256, pixel (3,2) is at 2*256+3*2 = 518. Stride is used rather than width
        /// because rows may be padded.
        /// </summary>
        private static unsafe Dictionary<ImageType, Func<OpenCVImage, int, int, double>> GetPoinerValueDic = new Dictionary<ImageType, Func<OpenCVImage, int, int, double>>()
        {
            {ImageType.U8,(image,x,y)=> image.pointer [x+y*image.stride]},
            {ImageType.U16,(image,x,y)=> *(ushort*)(image.pointer+y*image.stride+x*2)},
            {ImageType.I32,(image,x,y)=> *(int*)(image.pointer+y*image.stride+x*4)},
            {ImageType.F32,(image,x,y)=> *(float*)(image.pointer+y*image.stride+x*4)},
        };

        public OpenCVImage()
        { }

        public OpenCVImage(ImageType type, int width, int height)
        {
            InitImage(type, width, height);
        }

        public OpenCVImage(IplImage image, ImageType type)
        {
            InitImage(image, type);
        }
        /// <summary>
        /// GC
        /// </summary>
        ~OpenCVImage()
        {
            // Releases the native image if Dispose was never called.
            Dispose();
        }
        #region Image Info
        public ImageType Type
        {
            get
            {
                return type;
            }
        }
        public virtual int Width
        {
            get
            {
                return width;
            }
        }

        public virtual int Height
        {
            get
            {
                return height;
            }
        }

        public virtual int Stride
        {
            get
            {
                return stride;
            }
        }

        public virtual int DataSize
        {
            get
            {
                return dataSize;
            }
        }
        #endregion
        #region Image Data
        public virtual IntPtr ImageData
        {
            get
            {
                return imageData;
            }
        }

        /// <summary>
        /// The indexer checks bounds, so the pointer readers never get coordinates outside width
        /// and height. An uninitialized or disposed image throws before that check.
        /// </summary>
        public virtual double this[int x, int y]
        {
            get
            {
                if (imageData == IntPtr.Zero)
                {
                    throw new Exception("No IplImage");
                }
                if (x < 0 || x > width - 1)
                {
                    throw new IndexOutOfRangeException("Invalid Parameter x");
                }
                if (y < 0 || y > height - 1)
                {
                    throw new IndexOutOfRangeException("Invalid Parameter y");
                }
                return GetImageFunc(this, x, y);
            }
        }
        #endregion
        #region Init Methods
        public virtual void InitImage(ImageType type, int width, int height)
        {
            IplImage image = new IplImage(width, height, ImageTypeOfBitDepth[type], 1);
            InitImage(image, type);
        }

        /// <summary>
        /// Dispose_Main runs first, so re-initializing releases the previous IplImage. The new
        /// image is then owned by this object and released on Dispose.
        /// </summary>
        public virtual unsafe void InitImage(IplImage image, ImageType type)
        {
            Dispose_Main();
            this.sourceImage = image;
            this.type = type;
            this.width = image.Width;
            this.height = image.Height;
            this.stride = image.WidthStep;
            // dataSize counts padded rows: it is height times WidthStep, not height times width
            // times element size.
            this.dataSize = height * stride;
            this.imageData = new IntPtr(image.ImageDataPtr);
            this.pointer = image.ImageDataPtr;
            this.GetImageFunc = GetPoinerValueDic[type];
        }

        public virtual void SetZero()
        {
            // An empty or disposed image has nothing to clear.
            if (imageData == IntPtr.Zero) { return; }
            sourceImage.SetZero();
        }

        public virtual IImage CreateNewSizeImage(int width, int height)
        {
            return new OpenCVImage(type, width, height);
        }
        #endregion
        #region IImage
        /// <summary>
        /// Delegates to ImageBinaryConverter, passing this class's type.
        /// </summary>
        public IImage FromStream(Stream stream)
        {
            return ImageBinaryConverter.FromSteam(stream, typeof(OpenCVImage));
        }

        public void SetStream(Stream stream)
        {
            ImageBinaryConverter.SetStream(stream, this);
        }
        #endregion

        #region Dispose
        public void Dispose()
        {
            Dispose_Main();

            GC.SuppressFinalize(this);
        }
        /// <summary>
        ///実体処理
        ///</summary> 
        internal void Dispose_Main()
        {
            // Guarded by imageData, so repeated Dispose calls, or the finalizer after Dispose, do
            // nothing.
            if (imageData != IntPtr.Zero)
            {
                sourceImage.Dispose();
                sourceImage = null;
                imageData = IntPtr.Zero;
                width = 0;
                height = 0;
                stride = 0;
                dataSize = 0;
                GetImageFunc = null;
            }
        }
        #endregion
        #region Copy Method
        public object Clone()
        {
            // Requires a live image, because sourceImage is null after Dispose.
            return new OpenCVImage(this.sourceImage.Clone(), type);
        }
        #endregion
    }
}
