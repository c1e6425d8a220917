namespace Welbetor.LS.PF.Utility
{
    /// <summary>
    /// Sequential ID source of the PF side (Create gives 1, 2, 3, ...); the numbering is the
    /// ICM one, which this class takes over unchanged.
    /// </summary>
    public class IDGenerator : Welbetor.LS.ICM.Util.IDGenerator
    {
    }
}
