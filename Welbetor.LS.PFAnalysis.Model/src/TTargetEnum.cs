/*
 * Target kind: None (the default, 0) or Registration (1).
 */
namespace Welbetor.LS.PFAnalysis.Model
{
    public enum TTargetEnum
    {
        None,
        Registration,
    }
}
