/*
 * Declares an assembly-internal enum with four members; its default value is Change (0), not None
 * (3).
 */
namespace Welbetor.LS.PFAnalysis.DBManager
{
    internal enum UpdateGateType
    {
        Change,
        New,
        Delete,
        None
    }
}
