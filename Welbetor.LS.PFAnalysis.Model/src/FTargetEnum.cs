/*
 * Single is 0, Tile follows as 1, and NONE is fixed at 3; no member has the value 2.
 */
namespace Welbetor.LS.PFAnalysis.Model
{
    public enum FTargetEnum
    {
        Single = 0,
        Tile,
        NONE = 3,
    }
}
