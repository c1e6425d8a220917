using Welbetor.LS.PFAnalysis.Image;

namespace Welbetor.LS.PFAnalysis.DeepLearningTool
{
    /// <summary>
    /// Display modes of a gray bitmap, the values of ScreenImageParameter.Mode (Gray shows the image
    /// in its channel colour, ScreenColorMode.Single).
    /// </summary>
    public static class TypeOfGrayBitmap
    {
        public const int Gray = ScreenColorMode.Single;
    }
}
