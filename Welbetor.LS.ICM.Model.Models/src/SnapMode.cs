/*
 * Three snap modes, and Center, value 0, is the default.
 */
namespace Welbetor.LS.ICM.Model.Models
{
    public enum SnapMode
    {
        Center,
        Top,
        Bottom
    }
}
