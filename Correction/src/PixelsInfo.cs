using System.Collections.Generic;

namespace Correction
{
    /// <summary>
    /// スポット状キズ補正対象ピクセル情報クラス
    /// </summary>
    /// <remarks>同じピクセルを２つのオブジェクトで持つことは無いので、座標はここで持たせる</remarks>
    public class PixelsInfo
    {
        /// <summary>
        /// 異常画素を補正するタイプの種類
        /// </summary>
        public enum ErrorTypeEnum
        {
            /// <summary>低い方向にのみ補正</summary>
            Under = 0,
            /// <summary>高い方向にのみ補正</summary>
            Over = 1,
            /// <summary>両方向に補正</summary>
            Combination = 2
        }

        /// <summary>
        /// 対象ピクセルのx座標
        /// </summary>
        private int x;

        /// <summary>
        /// 対象ピクセルのx座標
        /// </summary>
        public int X
        {
            // The pixel is identified by its X/Y coordinates; per the remarks, no two instances
            // hold the same pixel.
            get { return x; }
            set { x = value; }
        }

        /// <summary>
        /// 対象ピクセルのy座標
        /// </summary>
        private int y;

        /// <summary>
        /// 対象ピクセルのy座標
        /// </summary>
        public int Y
        {
            get { return y; }
            set { y = value; }
        }

        /// <summary>
        /// 隣接ピクセルのうち、補正対象ピクセルの閾値範囲外となっていた隣接ピクセルの数
        /// </summary>
        private int badIntensityCount;

        /// <summary>
        /// 隣接ピクセルのうち、補正対象ピクセルの閾値範囲外となっていた隣接ピクセルの数
        /// </summary>
        public int BadIntensityCount
        {
            get { return badIntensityCount; }
            set { badIntensityCount = value; }
        }

        /// <summary>
        /// 隣接ピクセルのうち、補正対象ピクセルの閾値範囲外となっていた隣接ピクセルが8個の場合はtrueになる
        /// </summary>
        private bool allBadIntensity;

        /// <summary>
        /// 隣接ピクセルのうち、補正対象ピクセルの閾値範囲外となっていた隣接ピクセルが8個の場合はtrueになる
        /// </summary>
        public bool AllBadIntensity
        {
            // Per its summary, this is true when all 8 neighbours fall outside the range. It is
            // set separately from BadIntensityCount and not derived from it.
            get { return allBadIntensity; }
            set { allBadIntensity = value; }
        }


        /// <summary>
        /// 隣接ピクセルで補正対象ピクセルの閾値範囲外のものの平均値
        /// </summary>
        private double badIntensityAverage;

        /// <summary>
        /// 隣接ピクセルで補正対象ピクセルの閾値範囲外のものの平均値
        /// </summary>
        public double BadIntensityAverage
        {
            get { return badIntensityAverage; }
            set { badIntensityAverage = value; }
        }

        /// <summary>
        /// 異常画素を補正するタイプの種類
        /// </summary>
        private ErrorTypeEnum errorType;

        /// <summary>
        /// 異常画素を補正するタイプの種類
        /// </summary>
        public ErrorTypeEnum ErrorType
        {
            // The correction type defaults to Under, which is the enum's value 0.
            get { return errorType; }
            set { errorType = value; }
        }

        /// <summary>
        /// 上下限境界値外　下側の個数
        /// </summary>
        private int limitUnderCount = 0;

        /// <summary>
        /// 上下限境界値外　下側の個数
        /// </summary>
        public int LimitUnderCount
        {
            // The two limit counts start at 0 and change only through these setters.
            get { return limitUnderCount; }
            set { limitUnderCount = value; }
        }

        /// <summary>
        /// 上下限境界値外　上側の個数
        /// </summary>
        private int limitOverCount = 0;

        /// <summary>
        /// 上下限境界値外　上側の個数
        /// </summary>
        public int LimitOverCount
        {
            get { return limitOverCount; }
            set { limitOverCount = value; }
        }

        /// <summary>
        /// ピクセルで使用されている濃度情報
        /// </summary>
        private Dictionary<int, int> intensityDic;

        /// <summary>
        /// ピクセルで使用されている濃度情報
        /// </summary>
        public Dictionary<int, int> IntensityDic
        {
            // This stays null until it is assigned. Keys and values are used as the caller stores
            // them.
            get { return intensityDic; }
            set { intensityDic = value; }
        }
    }
}
