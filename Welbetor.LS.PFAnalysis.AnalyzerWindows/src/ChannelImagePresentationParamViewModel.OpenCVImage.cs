namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    public partial class ChannelImagePresentationParamViewModel
    {
        /// <summary>
        /// A single image is
        /// histogrammed as a stack of one, through the ImageStack builder this class holds.
        /// </summary>
        private partial class IImageMakeUIHistogram
        {
            private Histogram MakeUIHistogram(Image.OpenCVImage image, int width)
            {
                return this.ImageStackMakeUIHistogram.Execution(image == null ? null : new Image.ImageStack { { 0, image } }, width);
            }
        }
    }
}
