/*
 * Snap, SnapLoop and Live take the implicit values 0, 1 and 2.
 */
namespace Welbetor.LS.ICM.Model.Models.R104
{
    public enum EAcquisitionMode
    {
        Snap,
        SnapLoop,
        Live
    }
}
