/*
 * Forwards a pair of YCVImage frames to ImageProcessor.CalculateCrossCorrelation and returns its
 * Point3D result as is, with no conversion step applied first.
 */
using Welbetor.LS.ICM.Analysis.ImageProcessing;
using Welbetor.LS.ICM.ImageLib.Images;
using Welbetor.LS.ICM.Models.ModelData.Primitive;

namespace Welbetor.LS.ICM.Analysis.ImageAnalyzing
{
    /// <summary>
    /// 自己相関値の計算を行うクラス
    /// </summary>
    public class SelfCorrelationCalculator
    {
        ImageProcessor pro = new ImageProcessor();

        /// <summary>
        /// 計算を行う
        /// </summary>
        public System.Windows.Media.Media3D.Point3D Exec(YCVImage ycvImage1, YCVImage ycvImage2)
        {
            // Both images go in unchanged and in the order they were given.
            return pro.CalculateCrossCorrelation(ycvImage1, ycvImage2);
        }
    }
}
