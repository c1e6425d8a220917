/*
 * Lists the compare layouts a view can take: two views, four views, or none.
 */
namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
  public enum CompareViewType
  {
    TwoView,    
    FourView,
    None
  }  
}
