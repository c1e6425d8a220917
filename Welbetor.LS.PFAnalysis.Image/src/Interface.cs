using System;
using System.IO;
using System.Windows.Media;

namespace Welbetor.LS.PFAnalysis.Image
{
    /// <summary>
    /// Pixel buffer contract. The indexer returns every pixel type widened to double.
    /// </summary>
    public interface IImage : IDisposable, ICloneable
    {
        ImageType Type { get; }
        int Width { get; }
        int Height { get; }
        int Stride { get; }
        int DataSize { get; }
        IntPtr ImageData { get; }

        double this[int x, int y] { get; }

        void InitImage(ImageType type, int width, int height);

        void SetZero();

        IImage CreateNewSizeImage(int width, int height);

        void SetStream(Stream stream);

        IImage FromStream(Stream stream);
    }

    public interface IScreenImageParameter : ICloneable
    {
        double MinContrast { get; set; }
        double MaxContrast { get; set; }
        double Gamma { get; }
        Color Color { get; }
        int Mode { get; }
    }

    /// <summary>
    /// Each member needs a pixel size and a reader entry in YImage, or InitImage throws
    /// KeyNotFoundException.
    /// </summary>
    public enum ImageType : int
    {
        U8,
        U16,
        I32,
        F32,
        // Only its name is used: the type string of an RGB map handed to the deep-learning engine
        // (DeepLearningPreviewManager). YImage has no pixel size for it.
        RGB
    }
}
