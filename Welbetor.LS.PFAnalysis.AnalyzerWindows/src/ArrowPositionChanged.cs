/*
 * Declares an empty class with no members or behavior.
 */
namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    public class ArrowPositionChanged
    {
    }
}
