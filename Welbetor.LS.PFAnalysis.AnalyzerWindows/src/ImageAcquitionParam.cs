/*
 * Value type holding a row, column, field, time point, and a Z range with its step; each
 * assignment copies all seven values.
 */
namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    public struct ImageAcquitionParam
    {
        public int Row { get; set; }
        public int Colum { get; set; }
        public int Field { get; set; }
        public int TimePoint { get; set; }
        public int ZMin { get; set; }
        public int ZMax { get; set; }
        public int ZStep { get; set; }
    }
}
