/*
 * Two options, Below (0) and Lessthan (1), for a maximum decision.
 */
namespace Welbetor.LS.ICM.Models.ModelData.Primitive
{
    public enum EMaxDecision
    {
        Below = 0,
        Lessthan = 1,
    }
}
