/*
 * Well range choice. The explicit OnlyValid = 2 equals its implicit position, so the values are 0
 * to 2.
 */
namespace Welbetor.LS.PFAnalysis.Model
{
    public enum WellRangeType
    {
        All,
        Wells,
        OnlyValid = 2,
    }
}
