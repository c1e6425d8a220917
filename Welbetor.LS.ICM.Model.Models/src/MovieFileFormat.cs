/*
 * Four movie file formats, and Avi, value 0, is the default.
 */
namespace Welbetor.LS.ICM.Model.Models
{
    public enum MovieFileFormat
    {
        Avi,
        Wmv,
        QuickTime,
        Mp4

    }
}
