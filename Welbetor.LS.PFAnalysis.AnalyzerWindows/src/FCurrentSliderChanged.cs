namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
  /// <summary>
  /// Message sent when the field (F point) slider of the measurement container moves.
  /// </summary>
  public class FCurrentSliderChanged
  {
    /// <summary>Index of the field now selected.</summary>
    public int Index { get; set; }

    /// <summary>Whether the field value changed.</summary>
    public bool IsValueChanged { get; set; }

    /// <summary>Whether the change came from the slider.</summary>
    public bool IsSliderChanged { get; set; }
  }
}
