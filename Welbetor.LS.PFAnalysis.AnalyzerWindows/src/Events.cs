namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
  using PFAnalysis.Misc;
  using Welbetor.LS.PFAnalysis.Provider;
  using CommonLib.Interfaces;
  using CommonLib.UpdateMode;
  using CommonLib.ViewModel;
  using GalaSoft.MvvmLight;
  using Kitware.VTK;
  using Welbetor.LS.PFData.MetaData;
  using System.Linq;
  using Welbetor.LS.PFData.DataModels3DHelper;

  /// <summary>
  /// This event indicates to the change data set for MIP.
  /// </summary>
  public class ChangeWellMip
  {
    /// <summary>
    /// Gets or sets the data.
    /// </summary>
    /// <value>The data.</value>
    public MeasurementWell data { get; set; }
  }

  /// <summary>
  /// This event indicates to the change data set for Label.
  /// </summary>
  public class ChangeWellLabelled
  {
    /// <summary>
    /// Gets or sets the data.
    /// </summary>
    /// <value>The data.</value>
    public MeasurementWell data { get; set; }
  }

  /// <summary>
  /// This event indicates to the change data set for mix volume.
  /// </summary>
  public class ChangeWellMixed
  {
    /// <summary>
    /// Gets or sets the data.
    /// </summary>
    /// <value>The data.</value>
    public MeasurementWell data { get; set; }
  }

  /// <summary>
  /// This event indicates to the field number(ZIndex) has to be chaged for MIP. 
  /// </summary>
  public class ChangeFieldMip
  {
    /// <summary>
    /// Gets or sets the Field Number(ZIndex).
    /// </summary>
    /// <value>The Number.</value>
    public int Value { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether the zIndex change is from slider position
    /// </summary>
    public bool IsSliderValueChanged { get; set; }
  }

  /// <summary>
  /// This event indicates to the field number(ZIndex) has to be chaged for Labelled. 
  /// </summary>
  public class ChangeFieldLabelled
  {
    /// <summary>
    /// Gets or sets the Field Number(ZIndex).
    /// </summary>
    /// <value>The Number.</value>
    public int Value { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether the zIndex change is from slider position
    /// </summary>
    public bool IsSliderValueChanged { get; set; }
  }

  /// <summary>
  /// This event indicates to the field number(ZIndex) has to be chaged for Mixed Volume. 
  /// </summary>
  public class ChangeFieldMixed
  {
    /// <summary>
    /// Gets or sets the Field Number(ZIndex).
    /// </summary>
    /// <value>The Number.</value>
    public int Value { get; set; }
  }

  /// <summary>
  /// This event indicates to the Change of TimePoint for MIP channel.
  /// </summary>
  public class ChangeTimePointMip
  {
    /// <summary>
    /// Gets or sets the Time index.
    /// </summary>
    /// <value>The time index.</value>
    public int Value { get; set; }
  }

  /// <summary>
  /// This event indicates to the Change of TimePoint for Labelled.
  /// </summary>
  public class ChangeTimePointLabelled
  {
    /// <summary>
    /// Gets or sets the Time index.
    /// </summary>
    /// <value>The time index.</value>
    public int Value { get; set; }
  }

  /// <summary>
  /// This event indicates to the Change of TimePoint for Mixed Volume.
  /// </summary>
  public class ChangeTimePointMixed
  {
    /// <summary>
    /// Gets or sets the Time index.
    /// </summary>
    /// <value>The time index.</value>
    public int Value { get; set; }
  }
}
