/*
 * Image display modes Normal, Pseudo and Luster, with implicit values 0 to 2.
 */
namespace Welbetor.LS.PFAnalysis.Model
{
    public enum ImageViewModeType
    {
        Normal,
        Pseudo,
        Luster,
    }
}
