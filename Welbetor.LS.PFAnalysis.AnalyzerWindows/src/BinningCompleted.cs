/*
 * Message whose arrival makes the config view model recompute its region sync state.
 */
namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
  public class BinningCompleted
  {
    public bool Value { get; set; }
  }
}
