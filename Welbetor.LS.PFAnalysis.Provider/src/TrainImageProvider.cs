/*
 * Static pass-through for callers of the provider layer. It builds a weight map from a
 * segmentation image by handing its arguments to TrainWeightmapLibrary. It also returns the
 * default label color list from TrainImageUtil.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Welbetor.LS.PFAnalysis.Controller;
using Welbetor.LS.PFAnalysis.Image;
using Welbetor.LS.PFAnalysis.Model;

namespace Welbetor.LS.PFAnalysis.Provider
{
    public class TrainImageProvider
    {

        public static void CreateWeightmapFromOneCellDisctance(WriteableBitmap segmentationImage, int width, int height, YImage wegImg)
        {
            TrainWeightmapLibrary.CreateWeightmapFromOneCellDisctance(segmentationImage, width, height, wegImg);

        }
        /// <summary>
        /// デフォルトの色リストの取得
        /// </summary>
        /// <returns></returns>
        public static List<Color> GetVOCColorList()
        {
            return TrainImageUtil.GetVOCColorList();
        }

    }
}
