/*
 * Four preview page layouts, with int values running from 0 to 3.
 */
namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    public enum EPreviewPage : int
    {
        Single = 0,
        Double = 1,
        Quad = 2,
        BeforeAfter = 3,
    }
}
