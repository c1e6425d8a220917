/*
 * Defines three enum values, And, Or and Sub, whose underlying integers are 0, 1 and 2.
 */
namespace Welbetor.LS.PFAnalysis.GateProcessor
{
    public enum logicalFormulaEnum
    {
        And,
        Or,
        Sub
    };
}
