namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
  using CommonLib;

  using GalaSoft.MvvmLight;

  using Kitware.VTK;

  using Welbetor.LS.PFAnalysis.Provider;
  using Welbetor.LS.PFData.DataModels3D;
  using Welbetor.LS.PFData.DataModels3DHelper;

  /// <summary>
  /// This event indicates to the Stop the Movie.
  /// </summary>
  internal class StopMovieRequested
  {
  }

  /// <summary>
  /// This event indicates the request to reset all Z index Info.
  /// </summary>
  internal class ResetToDefault
  {
  }

  /// <summary>
  /// This event holds tab selection
  /// </summary>
  internal class TabSelectionChanged
  {
    /// <summary>
    /// Gets or sets Old value.
    /// </summary>
    /// <value>The old value.</value>
    public int OldValue { get; set; }

    /// <summary>
    /// Gets or sets Current value.
    /// </summary>
    /// <value>The current value.</value>
    public int NewValue { get; set; }
  }

  /// <summary>
  /// This events holds the tab item value
  /// </summary>
  internal class TabNumber
  {
    /// <summary>
    /// Gets or sets Tab number.
    /// </summary>
    /// <value>The Tab number.</value>
    public int Value { get; set; }
  }
}
