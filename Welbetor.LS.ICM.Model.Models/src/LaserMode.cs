/*
 * Two laser modes, and Monochromatic, value 0, is the default.
 */
namespace Welbetor.LS.ICM.Model.Models
{
    public enum LaserMode
    {
        Monochromatic,
        Multicolor
    }
}
