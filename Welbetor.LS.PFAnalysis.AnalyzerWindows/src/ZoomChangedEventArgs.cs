/*
 * Holds a single zoom value in Value, which starts at 0.
 */
namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    public class ZoomChangedEventArgs
    {
        public double Value { get; set; }

        public ZoomChangedEventArgs()
        {
        }
    }
}
