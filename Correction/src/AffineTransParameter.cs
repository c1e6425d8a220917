/*
 * Holds the settings for one affine correction run as a mutable property bag. The first group is
 * inputs: path lists and single file paths for the inspected and the compared images, each with
 * its dark and shading files, plus a work folder and a result-file prefix. The rest are numeric
 * tuning values that start at fixed defaults. Each property reads and writes its backing field
 * directly, with no checks or conversion, so a caller sets what it needs and leaves the rest at
 * their defaults.
 */
using System.Collections.Generic;

namespace Correction
{
    /// <summary>
    /// アフィン変換処理指示
    /// </summary>
    public class AffineTransParameter
    {
        /// <summary>
        /// 検査対象の画像データファイルパスリスト
        /// </summary>
        private List<string> mainImagePathList;

        /// <summary>
        /// 検査対象の画像データファイルパスリスト
        /// </summary>
        public List<string> MainImagePathList
        {
            // The setter stores the caller's list reference itself, so later changes made through
            // the caller's variable show here too; the field stays null until assigned.
            get { return mainImagePathList; }
            set { mainImagePathList = value; }
        }

        /// <summary>
        /// 検査対象の画像のダークファイルパス
        /// </summary>
        private string mainImageDarkPath;

        /// <summary>
        /// 検査対象の画像のダークファイルパス
        /// </summary>
        public string MainImageDarkPath
        {
            // Null until set, like every string path in this class; the setter checks neither that
            // the file exists nor the path's format.
            get { return mainImageDarkPath; }
            set { mainImageDarkPath = value; }
        }

        /// <summary>
        /// 検査対象の画像のシェーディングファイルパス
        /// </summary>
        private string mainImageShadingPath;

        /// <summary>
        /// 検査対象の画像のシェーディングファイルパス
        /// </summary>
        public string MainImageShadingPath
        {
            get { return mainImageShadingPath; }
            set { mainImageShadingPath = value; }
        }

        /// <summary>
        /// 比較対象の画像データファイルパスリスト
        /// </summary>
        private List<string> subImagePathList;

        /// <summary>
        /// 比較対象の画像データファイルパスリスト
        /// </summary>
        public List<string> SubImagePathList
        {
            // Stores a list reference in the same way as MainImagePathList; the setters do not
            // compare the two lists' lengths.
            get { return subImagePathList; }
            set { subImagePathList = value; }
        }

        /// <summary>
        /// 比較対象の画像のダークファイルパス
        /// </summary>
        private string subImageDarkPath;

        /// <summary>
        /// 比較対象の画像のダークファイルパス
        /// </summary>
        public string SubImageDarkPath
        {
            get { return subImageDarkPath; }
            set { subImageDarkPath = value; }
        }

        /// <summary>
        /// 比較対象の画像のシェーディングファイルパス
        /// </summary>
        private string subImageShadingPath;

        /// <summary>
        /// 比較対象の画像のシェーディングファイルパス
        /// </summary>
        public string SubImageShadingPath
        {
            get { return subImageShadingPath; }
            set { subImageShadingPath = value; }
        }

        /// <summary>
        /// 処理の作業フォルダ絶対パス
        /// </summary>
        private string workFolder;

        /// <summary>
        /// 処理の作業フォルダ絶対パス
        /// </summary>
        public string WorkFolder
        {
            // Stored exactly as given; the setter does not enforce the absolute path that the
            // summary describes.
            get { return workFolder; }
            set { workFolder = value; }
        }

        /// <summary>
        /// 結果ファイル接頭語
        /// </summary>
        private string filePrefix;

        /// <summary>
        /// 結果ファイル接頭語
        /// </summary>
        public string FilePrefix
        {
            // Null until set; any string, including an empty one, is accepted.
            get { return filePrefix; }
            set { filePrefix = value; }
        }

        /// <summary>
        /// モルフォロジー処理の大きさ
        /// </summary>
        private int morphologyPixel = 2;

        /// <summary>
        /// モルフォロジー処理の大きさ
        /// </summary>
        public int MorphologyPixel
        {
            // Defaults to 2; any int, including zero or a negative value, is accepted.
            get { return morphologyPixel; }
            set { morphologyPixel = value; }
        }

        /// <summary>
        /// 異物抽出の画素値標準偏差
        /// </summary>
        private decimal selectAreaSigma = 3;

        /// <summary>
        /// 異物抽出の画素値標準偏差の強調値
        /// </summary>
        public decimal SelectAreaSigma
        {
            // Declared decimal while the other tuning values are int or double, so C# needs an
            // explicit cast wherever it is mixed with double arithmetic; the default is 3.
            get { return selectAreaSigma; }
            set { selectAreaSigma = value; }
        }

        /// <summary>
        /// 同一異物とみなす中心間の距離の閾値
        /// </summary>
        private double pairDistancePixel = 7;

        /// <summary>
        /// 同一異物とみなす中心間の距離の閾値
        /// </summary>
        public double PairDistancePixel
        {
            // A double, so fractional pixel thresholds can be set; the default is 7.
            get { return pairDistancePixel; }
            set { pairDistancePixel = value; }
        }

        /// <summary>
        /// シェーディング工場除算値
        /// </summary>
        private int shadingDivValue = 10000;

        /// <summary>
        /// シェーディング工場除算値
        /// </summary>
        public int ShadingDivValue
        {
            // Defaults to 10000 and is held as an int.
            get { return shadingDivValue; }
            set { shadingDivValue = value; }
        }

        /// <summary>
        /// 最大輝度値
        /// </summary>
        private int maxIntensity = 65535;

        /// <summary>
        /// 最大輝度値
        /// </summary>
        public int MaxIntensity
        {
            // Defaults to 65535, the largest value a 16-bit unsigned sample can hold; as an int it
            // can also be set above that.
            get { return maxIntensity; }
            set { maxIntensity = value; }
        }

        /// <summary>
        /// 面積閾値の最大ループ数
        /// </summary>
        private int areaThresholdMaxLoop = 5;

        /// <summary>
        /// 面積閾値の最大ループ数
        /// </summary>
        public int AreaThresholdMaxLoop
        {
            // Defaults to 5.
            get { return areaThresholdMaxLoop; }
            set { areaThresholdMaxLoop = value; }
        }

        /// <summary>
        /// 面積閾値の終了判定比率
        /// </summary>
        private double areaThresholdEndRatio = 0.05;

        /// <summary>
        /// 面積閾値の終了判定比率
        /// </summary>
        public double AreaThresholdEndRatio
        {
            // Defaults to 0.05.
            get { return areaThresholdEndRatio; }
            set { areaThresholdEndRatio = value; }
        }

        /// <summary>
        /// 位置調整マップの分割比率
        /// </summary>
        private double mapScale = 10.0;

        /// <summary>
        /// 位置調整マップの分割比率
        /// </summary>
        public double MapScale
        {
            // Defaults to 10.0.
            get { return mapScale; }
            set { mapScale = value; }
        }

        /// <summary>
        /// アルゴリズム(0：位置のみ、1：位置・方向・倍率補正)
        /// </summary>
        private AffineAlgorithm algorithm = AffineAlgorithm.v1;

        /// <summary>
        /// アルゴリズム(0：位置のみ、1：位置・方向・倍率補正)
        /// </summary>
        public AffineAlgorithm Algorithm
        {
            // The field initializer makes AffineAlgorithm.v1 the starting value.
            get { return algorithm; }
            set { algorithm = value; }
        }

        /// <summary>
        /// 閾値モード(0：固定、1：動的)
        /// </summary>
        private ThresholdMode thresholdMode;

        /// <summary>
        /// 閾値モード(0：固定、1：動的)
        /// </summary>
        public ThresholdMode ThresholdMode
        {
            // The field has no initializer, so until it is set it holds the ThresholdMode value
            // whose underlying number is 0.
            get { return thresholdMode; }
            set { thresholdMode = value; }
        }

        /// <summary>
        /// 同一異物判定領域比最小比
        /// </summary>
        private double pairAreaMinRatio = 0.5;

        /// <summary>
        /// 同一異物判定領域比最小比
        /// </summary>
        public double PairAreaMinRatio
        {
            // Defaults to 0.5, so with PairAreaMaxRatio's default of 1.5 the pair brackets 1.0 on
            // both sides; the setters do not keep the minimum below the maximum.
            get { return pairAreaMinRatio; }
            set { pairAreaMinRatio = value; }
        }

        /// <summary>
        /// 同一異物判定領域比最大比
        /// </summary>
        private double pairAreaMaxRatio = 1.5;

        /// <summary>
        /// 同一異物判定領域比最大比
        /// </summary>
        public double PairAreaMaxRatio
        {
            // Defaults to 1.5; see PairAreaMinRatio for how the two defaults pair up.
            get { return pairAreaMaxRatio; }
            set { pairAreaMaxRatio = value; }
        }
    }
}
