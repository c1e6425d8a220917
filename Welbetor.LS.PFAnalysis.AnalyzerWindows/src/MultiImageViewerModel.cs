namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    /// <summary>
    /// The tab indexes MultiImage3DViewControl compares its
    /// tab control's selection with; the intensity image view is the first tab (Grid11).
    /// </summary>
    public static class MultiImageViewerModel
    {
        public enum ImageViewTab
        {
            IntensityImageViewer = 0,
        }
    }
}
