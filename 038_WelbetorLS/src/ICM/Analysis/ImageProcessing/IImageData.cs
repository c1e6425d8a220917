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
