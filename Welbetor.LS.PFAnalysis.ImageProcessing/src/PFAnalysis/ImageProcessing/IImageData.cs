/*
 * Declares a disposable, cloneable stack of images read as doubles by x, y and slice, with 8-, 16-
 * and 32-valued pixel types.
 */
using System;

namespace Welbetor.LS.PFAnalysis.ImageProcessing
{
    public interface IImageData : IDisposable, ICloneable
    {
        ImageType Type { get; set; }
        int Width { get; set; }
        int Height { get; set; }
        int NumImages { get; set; }
        double this[int x, int y, int z] { get; }
    }

	public enum ImageType
	{
		U8 = 8,
		U16 = 16,
		F32 = 32,
	}
}
