
/*
 * Holds two settings for analysis input images, a base intensity offset and an
 * IAnalysisImageConvertor, as plain get/set properties with no checks.
 */
namespace Welbetor.LS.PFAnalysis.ImageAnalyzing
{
    /// <summary>
    /// 画像解析パラメータクラス
    /// </summary>
    public class SourceImageInfo
    {
        private double baseIntensityImageOffset;
        ///<summary>基準輝度画像の輝度オフセット<summary>
        public double BaseIntensityImageOffset
        {
            get { return baseIntensityImageOffset; }
            set { baseIntensityImageOffset = value; }
        }

        private IAnalysisImageConvertor analysisImageConvertor;
        ///<summary>入力画像のコンバータ<summary>
        public IAnalysisImageConvertor AnalysisImageConvertor
        {
            get { return analysisImageConvertor; }
            set { analysisImageConvertor = value; }
        }
    }
}
