/*
 * Holds one boolean Value, which stays false until a caller sets it.
 */
namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    public class StopLoadingDialog
    {
        public bool Value { get; set; } = false;
    }
}
