using System.Windows.Media.Imaging;
using Welbetor.LS.PFAnalysis.Provider;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    /// <summary>
    /// The palette of the indexed label images the report snapshots and
    /// movies write, i.e. the 256 VOC label colours (label n in colour n) that TrainImageProvider gives.
    /// </summary>
    public static class VOCColorUtil
    {
        public static BitmapPalette GetBitmapPalette()
        {
            return new BitmapPalette(TrainImageProvider.GetVOCColorList());
        }
    }
}
