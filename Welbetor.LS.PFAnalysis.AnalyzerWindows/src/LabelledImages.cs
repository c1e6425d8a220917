namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
  using System.Collections.Generic;

  /// <summary>
  /// Class LabelledImages.
  /// </summary>
  public class LabelledImages
  {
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
    /// Gets the image store.
    /// </summary>
    /// <value>The image store.</value>
    public Dictionary<int, LabelledImage> ImageStore { get; private set; }

    /// <summary>
    /// Initializes a new instance of the <see cref="LabelledImages" /> class.
    /// </summary>
    /// <param name="width">The width.</param>
    /// <param name="height">The height.</param>
    public LabelledImages(int width, int height)
    {
      this.ImageWidth = width;
      this.ImageHeight = height;
      this.ImageStore = new Dictionary<int, LabelledImage>();
    }

    /// <summary>
    /// Adds the image to store.
    /// </summary>
    /// <param name="zIndex">Index of the z.</param>
    /// <param name="labelledImage">The labelled image.</param>
    public void AddImageToStore(int zIndex, LabelledImage labelledImage)
    {
      // The indexer replaces an existing entry with the same Z index without releasing that
      // image's unmanaged buffer.
      this.ImageStore[zIndex] = labelledImage;
    }

  }

  /// <summary>
  /// Dimension of a labelled image.
  /// </summary>
  public struct LabelledImageDimention
  {
    /// <summary>
    /// Gets or sets the width.
    /// </summary>
    public int Width { get; set; }

    /// <summary>
    /// Gets or sets the height.
    /// </summary>
    public int Height { get; set; }
  }
}
