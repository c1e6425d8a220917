/*
 * Holds a light-intensity value for binding, starting at 0.5 and updated from
 * LabelledVolumeLightChanged messages, which SingleVolumeConfigViewModel sends whenever its
 * LabelledVolumeLight changes.
 */
namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
  using GalaSoft.MvvmLight;

  /// <summary>
  ///   Navigation feature view model. 
  /// </summary>
  public class NavigationFeatureViewModel : ViewModelBase
  {
    private double _lightIntensity = 0.5;

    public double LightIntensity
    {
        set
        {
            _lightIntensity = value;
            RaisePropertyChanged("LightIntensity");
        }
        get
        {
            return _lightIntensity;
        }
    }


    /// <summary>
    /// Initializes a new instance of the <see cref="NavigationFeatureViewModel"/> class.
    /// </summary>
    public NavigationFeatureViewModel()
    {
        MessengerInstance.Register<LabelledVolumeLightChanged>(this, OnLabelledVolumeLightChanged);
    }

    private void OnLabelledVolumeLightChanged(LabelledVolumeLightChanged obj)
    {
        // A light value of exactly zero is ignored, so the intensity keeps its previous value
        // instead of dropping to zero.
        if (obj.Value != 0)
        {
            LightIntensity = obj.Value;
        }
            
    }
  }
}
