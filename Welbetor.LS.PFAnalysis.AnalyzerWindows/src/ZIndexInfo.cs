namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
  /// <summary>
  /// This class will hold the Z information of the volume.
  /// </summary>
  public class ZIndexInfo 
  {
    /// <summary>
    /// Gets or sets the number of Z-Index.
    /// </summary>
    /// <value>The number of Z-Index.</value>
    public int NumberOfZIndex { get; set; }

    /// <summary>
    /// Gets or sets the Z-Index of current displaying volume.
    /// </summary>
    /// <value>The current Z-Index.</value>
    public int CurrentZIndex { get; set; }

    /// <summary>
    /// Gets the Z-Step.
    /// </summary>
    /// <value>The Z-Step.</value>
    public int ZStep { get; internal set; }

    /// <summary>
    /// Gets the Min-Z-Index.
    /// </summary>
    /// <value>The min Z-index.</value>
    public int ZMin { get; internal set; }

    /// <summary>
    /// Gets the Max-Z-Index.
    /// </summary>
    /// <value>The max Z-index.</value>
    public int ZMax { get; internal set; }
  }
}
