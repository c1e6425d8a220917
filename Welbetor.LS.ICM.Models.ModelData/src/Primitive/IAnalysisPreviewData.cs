/*
 * Exposes a channel image stack and a region image stack for display, plus a notification that
 * takes a well number, row, column and time point.
 */
using System.Windows.Media.Imaging;
using Welbetor.LS.ICM.ImageLib.Images;

namespace Welbetor.LS.ICM.Models.ModelData.Primitive
{
    public interface IAnalysisPreviewData
    {
        ChannelImageStack<YCVImage> ChannelImageStackDisplay { get; set; }
        DetectImageStack<BitmapSource> RegionImageStackDisplay { get; set; }
        void OneWellAnalysisComplete(int wellNumber, int row, int col, int timePoint);
    }
}
