/*
 * Pinhole standard version; Ver0 is zero and therefore the default.
 */
namespace Welbetor.LS.ICM.EngineeringTool.ViewModel
{
    public enum PinholeStandard
    {
        Ver0,
        Ver1,
    }
}
