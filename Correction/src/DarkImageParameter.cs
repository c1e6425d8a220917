/*
 * Carries four integer settings for finding defective pixels from dark images: how many dark
 * images to use for default parameters (5), the largest valid pixel value (16383), the multiplier
 * applied to the dark-image average to set the defect threshold (10), and the defect count above
 * which a retake warning is due (10). The class only stores these values; the setters accept any
 * int, including zero or negatives, without checks.
 */
namespace Correction
{
    /// <summary>
    /// ダーク画像から欠陥画素を算出する際に指定するパラメータ
    /// </summary>
    public class DarkImageParameter
    {
        #region フィールド

        /// <summary>
        /// デフォルトパラメータを計測する際のダーク画像数。
        /// 初期値は5。
        /// </summary>
        private int defaultParameterCalculateCount = 5;
        /// <summary>
        /// 有効なピクセルが取る最大値(16383)。
        /// </summary>
        private int maxIntensity = 16383;
        /// <summary>
        /// 欠陥画素抽出用のダーク画像を撮影した際の画素値の平均にこの値をかけたものを、エクセル欠陥/不良画素と判断するダーク画像の閾値とする。
        /// 初期値は10。
        /// </summary>
        private int thresholdRatio = 10;
        /// <summary>
        /// 最初に撮影するダーク画像の欠陥数がこの値(初期値10)を超えた場合ダーク画像再撮影を促すメッセージを表示する。
        /// </summary>
        private int warningCameraOfBadPixelCount = 10;

        #endregion

        #region プロパティ

        /// <summary>
        /// デフォルトパラメータを計測する際のダーク画像数。
        /// 初期値5。
        /// </summary>
        public int DefaultParameterCalculateCount
        {
            get { return defaultParameterCalculateCount; }
            set { defaultParameterCalculateCount = value; }
        }

        /// <summary>
        /// 有効なピクセルが取る最大値(初期値16383)。
        /// </summary>
        public int MaxIntensity
        {
            get { return maxIntensity; }
            set { maxIntensity = value; }
        }

        /// <summary>
        /// 欠陥画素抽出用のダーク画像を撮影した際の画素値の平均にこの値をかけたものを、欠陥/不良画素と判断するダーク画像の閾値とする。
        /// 初期値10。
        /// </summary>
        public int ThresholdRatio
        {
            get { return thresholdRatio; }
            set { thresholdRatio = value; }
        }

        /// <summary>
        /// 最初に撮影するダーク画像の欠陥/不良画素数がこの値(初期値10)を超えた場合ダーク画像再撮影を促すメッセージを表示する。
        /// </summary>
        public int WarningCameraOfBadPixelCount
        {
            get { return warningCameraOfBadPixelCount; }
            set { warningCameraOfBadPixelCount = value; }
        }

        #endregion
    }
}
