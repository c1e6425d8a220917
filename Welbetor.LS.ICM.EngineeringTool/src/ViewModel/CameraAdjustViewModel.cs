/*
 * An empty view model with only a parameterless constructor.
 */
namespace Welbetor.LS.ICM.EngineeringTool.ViewModel
{
  public class CameraAdjustViewModel
  {
    public CameraAdjustViewModel()
    {

    }

  }
}
