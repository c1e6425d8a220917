namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
  /// <summary>
  /// Message that enables or disables the configuration controls (MeasurementContainerViewModel.IsConfigEnabled follows it).
  /// </summary>
  public class ConfigureEnabled
  {
    /// <summary>
    /// Gets or sets a value indicating whether the configuration is enabled.
    /// </summary>
    public bool Value { get; set; }
  }
}
