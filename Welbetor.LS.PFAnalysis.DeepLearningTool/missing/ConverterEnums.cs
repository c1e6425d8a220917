namespace Welbetor.LS.PFAnalysis.DeepLearningTool
{
    /// <summary>
    /// Annotation kind the manual annotation converter makes (Paint adds segmentation maps).
    /// </summary>
    public enum TrainMode
    {
        Paint,
        Box,
    }

    /// <summary>
    /// Order of the src files: Channel = all fields of channel 0 first; Field = the channels of one field together.
    /// </summary>
    public enum SortMode
    {
        Channel,
        Field,
    }

    /// <summary>
    /// Source image file type of the manual annotation converter.
    /// </summary>
    public enum TrainImageType
    {
        TIFF_Gray16,
        TIFF_Gray8,
        TIFF_Color,
        BMP,
        PNG,
        JPG,
    }
}
