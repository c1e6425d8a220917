/*
 * Wraps a single int width value in a mutable reference type.
 */
namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    public class ImageWidthInfo
    {
        public int Value { get; set; }
    }
}
