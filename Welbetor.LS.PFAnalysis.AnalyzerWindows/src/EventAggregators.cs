namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
  using GalaSoft.MvvmLight;
  using GalaSoft.MvvmLight.Messaging;

  /// <summary>
  /// Request to enable/disable region tool events
  /// </summary>
  public class RegionSettingsChanged
  {
  }

  /// <summary>
  /// This event holds the selected region view model.
  /// </summary>
  public class RegionSelectedEventArgs
  {
    /// <summary>
    /// Gets or sets the selected region view model.
    /// </summary>
    public RegionViewModel SelectedVM { get; set; }
  }

  /// <summary>
  /// Request to stop the auto play.
  /// </summary>
  public class RequestToStopAutoPlay
  {
    /// <summary>
    /// Gets or sets a value indicating whether the auto play is to be stopped.
    /// </summary>
    public bool Value { get; set; }
  }

  /// <summary>
  /// Request to reset the tutorial.
  /// </summary>
  public class ResetTutorialEvent
  {
  }

  /// <summary>
  /// This event holds the event for ribbon visibility
  /// </summary>
  public class RequestToChangeVisibility
  {
    /// <summary>
    /// Gets or sets the new value of the ribbon to be active.
    /// </summary>
    /// <value>The new value.</value>
    public bool NewValue { get; set; }
  }

  /// <summary>
  /// This class is used to send information about RayCast visibility changed.
  /// </summary>
  public class RayCastVisibilityChanged
  {
    /// <summary>
    /// Gets or sets the value of the changed.
    /// </summary>
    /// <value>Value.</value>
    public bool Value { get; set; }
  }

  /// <summary>
  /// This class is used to send information about MIP visibility changed.
  /// </summary>
  public class MipVisibilityChanged
  {
    /// <summary>
    /// Gets or sets the value of the changed.
    /// </summary>
    /// <value>Value.</value>
    public bool Value { get; set; }
  }

  /// <summary>
  /// This class is used to send information about channel visibility changed.
  /// </summary>
  public class ChannelVolumeVisibilityChanged
  {
    /// <summary>
    /// Gets or sets the value of the changed.
    /// </summary>
    /// <value>Value.</value>
    public bool Value { get; set; }
  }

  /// <summary>
  /// This class is used to send information about cropping visibility changed.
  /// </summary>
  public class CroppingVisibilityChanged
  {
    /// <summary>
    /// Gets or sets the value of the changed.
    /// </summary>
    /// <value>Value.</value>
    public bool Value { get; set; }
  }

  /// <summary>
  /// This class is used to send information about clipping visibility changed.
  /// </summary>
  public class ClippingVisibilityChanged
  {
    /// <summary>
    /// Gets or sets the value of the changed.
    /// </summary>
    /// <value>Value.</value>
    public bool Value { get; set; }
  }

  /// <summary>
  /// This class is used to send information about reset visibility changed.
  /// </summary>
  public class ResetVisibilityChanged
  {
    /// <summary>
    /// Gets or sets the value of the changed.
    /// </summary>
    /// <value>Value.</value>
    public bool Value { get; set; }
  }

  /// <summary>
  /// Triggers the synchronize visibility change
  /// </summary>
  public class SyncVisibilityChanged
  {
    /// <summary>
    /// Gets or sets a value indicating is the change in the way it is supposd to be.
    /// </summary>
    /// <value>
    ///   <c>true</c> if [value]; otherwise, <c>false</c>.
    /// </value>
    public bool Value { get; set; }
  }

  /// <summary>
  /// Request to reset working View in Connected View
  /// </summary>
  public class ResetConnectedView
  {
    /// <summary>
    /// Gets or sets a value indicating whether [value].
    /// </summary>
    /// <value>
    ///   <c>true</c> if [value]; otherwise, <c>false</c>.
    /// </value>
    public bool Value { get; set; }
  }
}
