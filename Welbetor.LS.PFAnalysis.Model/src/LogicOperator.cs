/*
 * Set operators with explicit values 1 to 3. The default value 0 names no operator.
 */
namespace Welbetor.LS.PFAnalysis.Model
{
    public enum LogicOperator
    {
        And = 1,
        Or = 2,
        Sub = 3,
    }
}
