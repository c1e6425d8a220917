/*
 * Adds parameterless wrappers that call the base Initialize with two true flags and SetDefault
 * with true.
 */
namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
  public class ContrastSettingViewModel3D : ContrastSettingViewModel
  {
    public void Initialize()
    {
      this.Initialize(true, true);
    }

    public void SetDefault()
    {
      this.SetDefault(true);
    }
  }
}
