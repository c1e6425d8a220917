using System;

namespace Welbetor.LS.ICM.Analysis.ImageProcessing
{
    public enum ImageType
    {
        /// <summary>
        /// Member values equal bits per sample, 8 or 32.
        /// </summary>
        U8 = 8,
        F32 = 32,
        /// <summary>
        /// Signed 16 bit; the value is that of BitDepth.S16, as the image is made with (BitDepth)type.
        /// </summary>
        S16 = unchecked((int)0x80000010),
    }

    public interface IImageData : IDisposable, ICloneable
    {
        ImageType Type { get; set; }
        int Width { get; set; }
        int Height { get; set; }
        int NumImages { get; set; }

        /// <summary>
        /// Values are returned as double for both image types.
        /// </summary>
        double this[int x, int y, int z] { get; }
    }
}
