/*
 * Three scale steps named S1, S5 and S10, with int values 0 to 2.
 */
namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    public enum EScaleStep : int
    {
        S1 = 0,
        S5 = 1,
        S10 = 2,
    }
}
