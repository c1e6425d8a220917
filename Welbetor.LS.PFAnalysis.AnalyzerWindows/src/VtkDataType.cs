/*
 * Names two VTK char data types whose values are set explicitly, not by declaration order.
 */
namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    public enum VtkDataType
    {
        VTK_SIGNED_CHAR = 15,
        VTK_UNSIGNED_CHAR = 3,
    }
}
