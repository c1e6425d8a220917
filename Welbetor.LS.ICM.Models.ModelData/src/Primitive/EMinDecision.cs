/*
 * Two options, OrMore (0) and GreaterThan (1), for a minimum decision.
 */
namespace Welbetor.LS.ICM.Models.ModelData.Primitive
{
    public enum EMinDecision
    {
        OrMore = 0,
        GreaterThan = 1,
    }
}
