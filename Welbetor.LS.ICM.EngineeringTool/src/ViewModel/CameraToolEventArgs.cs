/*
 * Carries one idle flag, set through the constructor.
 */
namespace Welbetor.LS.ICM.EngineeringTool.ViewModel
{
  public class CameraToolEventArgs
  {
    public bool IsIdle { get; set; }
    public CameraToolEventArgs( bool idle)
    {
      this.IsIdle = idle;   
    }
  }
}
