namespace Welbetor.LS.PF.Utility
{
    /// <summary>
    /// Container formats a movie can be exported to.
    /// </summary>
    public enum MovieFileFormat
    {
        WMV,
        MP4,
        Gif
    }

    /// <summary>
    /// Formats a still image can be saved in.
    /// </summary>
    public enum EImageSavingFormat
    {
        PNG,
        JPG
    }
}
