/*
 * A plain holder for one settable boolean, exposed as Value.
 */
namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    public class NodataOfCellChart
    {
        public bool Value { get; set; }
    }
}
