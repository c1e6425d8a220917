/*
 * Plain message class that carries a single boolean Value.
 */
namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
  public class ChangeOfBinFactor
  {
    public bool Value { get; set; }
  }
}
