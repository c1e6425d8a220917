namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
  using System;

  /// <summary>
  /// Class LabelledImage.
  /// </summary>
  public class LabelledImage
  {
    /// <summary>
    /// Gets the Z index.
    /// </summary>
    /// <value>The Z index.</value>
    public int ZIndex { get; private set; }

    /// <summary>
    /// Gets the width of the image.
    /// </summary>
    /// <value>The width of the image.</value>
    public int ImageWidth { get; private set; }

    /// <summary>
    /// Gets the height of the image.
    /// </summary>
    /// <value>The height of the image.</value>
    public int ImageHeight { get; private set; }

    /// <summary>
    /// Gets the image data.
    /// </summary>
    /// <value>The image data.</value>
    public IntPtr ImageData { get; private set; }

    /// <summary>
    /// Initializes a new instance of the <see cref="LabelledImage" /> class.
    /// </summary>
    /// <param name="width">The width.</param>
    /// <param name="height">The height.</param>
    /// <param name="zIndex">Index of the z.</param>
    /// <param name="bytePtr">The byte pointer.</param>
    public unsafe LabelledImage(int width, int height, int zIndex, byte* bytePtr)
    {
      this.ImageWidth = width;
      this.ImageHeight = height;
      this.ZIndex = zIndex;

      this.CopyImageData(bytePtr);
    }

    /// <summary>
    /// Copies the image data.
    /// </summary>
    /// <param name="sourcePtr">The source PTR.</param>
    private unsafe void CopyImageData(byte* sourcePtr)
    {
      // Four bytes per pixel. For example, 100 x 50 pixels gives 20000 bytes. The source must hold
      // at least this many bytes.
      int length = this.ImageHeight * this.ImageWidth * 4;
      // This is unmanaged memory and nothing in this class frees it. The owner must release
      // ImageData with FreeHGlobal.
      this.ImageData = System.Runtime.InteropServices.Marshal.AllocHGlobal(length);

      // To access unsafe memory we need pointer to point to that memory location
      byte* labelledImagePtr = (byte*)this.ImageData;

      int byteIndex = 0;
      int pixelIndex = 0;
      while (byteIndex < length)
      {
        byte pixel = sourcePtr[byteIndex];
        labelledImagePtr[byteIndex] = pixel;
        byteIndex++;
        pixelIndex++;
      }
    }
  }
}
