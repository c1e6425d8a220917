/*
 * Wraps a single int height value in a mutable reference type.
 */
namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    public class ImageHeightInfo
    {
        public int Value { get; set; }
    }
}
