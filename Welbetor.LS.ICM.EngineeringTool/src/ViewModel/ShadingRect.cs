/*
 * A shaded rectangle with position, size and brush. Each setter raises change notification, so a
 * bound shape redraws when any of them changes.
 */
using System.Windows.Media;
using GalaSoft.MvvmLight;

namespace Welbetor.LS.ICM.EngineeringTool.ViewModel
{
  public class ShadingRect : ViewModelBase
  {

    private double left;
    public double Left
    {
      get => left;
      set
      {
        left = value;
        RaisePropertyChanged();
      }
    }

    private double top;
    public double Top
    {
      get => top;
      set
      {
        top = value;
        RaisePropertyChanged();
      }
    }

    private double width;
    public double Width
    {
      get => width;
      set
      {
        width = value;
        RaisePropertyChanged();
      }
    }

    private double height;
    public double Height
    {
      get => height;
      set
      {
        height = value;
        RaisePropertyChanged();
      }
    }

    /// <summary>
    /// New rectangles start with the shared Brushes.Black until Color is set.
    /// </summary>
    private Brush color = Brushes.Black;
    public Brush Color
    {
      get => color;
      set
      {
        color = value;
        RaisePropertyChanged();
      }
    }

  }
}
