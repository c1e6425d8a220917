/*
 * Snap (0) or ZStack (1), so an unset field reads Snap.
 */
namespace Welbetor.LS.ICM.Model.Models
{
    public enum StackMode
    {
        Snap,
        ZStack
    }
}
