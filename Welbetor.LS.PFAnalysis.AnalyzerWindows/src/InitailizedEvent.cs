namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
  using CommonLib;

  using Kitware.VTK;

  using Welbetor.LS.PFAnalysis.Provider;
  using Welbetor.LS.PFData.DataModels3D;
  using Welbetor.LS.PFData.DataModels3DHelper;

  /// <summary>
  /// Initialized event.
  /// </summary>
  public class InitailizedEvent
  {
    /// <summary>
    /// Initializes a new instance of the <see cref="InitailizedEvent"/> class.
    /// </summary>
    public InitailizedEvent()
    {
      // Defaults to false, so senders must set Value to report completion.
      this.Value = false;
    }

    /// <summary>
    /// Value
    /// </summary>
    public bool Value { get; set; }
  }
}
