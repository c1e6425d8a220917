using System;
using System.Collections.Generic;
using OpenCvSharp;

namespace Welbetor.LS.PFAnalysis.ImageProcessing
{
    /// <summary>
    /// シート範囲検出パラメータクラス
    /// </summary>
    public class AreaFinderParam
    {
        /// <summary>
        ///  スケール
        /// </summary>
        public const int Scale = 7;

        /// <summary>
        ///  方向
        /// </summary>
        public const int Rotation = 6;

        /// <summary>
        /// 動的スケール
        /// </summary>
        public const float Ul = 0.45f;

        /// <summary>
        /// ビニング
        /// </summary>
        public int binning;

        /// <summary>
        ///  平均マスク外側
        /// </summary>
        public int averageSizeOut;

        /// <summary>
        ///  平均マスク内側
        /// </summary>
        public int averageSizeIn;

        /// <summary>
        ///  計算範囲
        /// </summary>
        public int calculateSize;

        /// <summary>
        /// The upper Gabor frequency scales inversely with the calculation size; for example, a
        /// size of 12 gives 0.1. A size of 0 returns 0 to avoid dividing by zero.
        /// </summary>
        public float Uh
        {
            get
            {
                return calculateSize == 0 ? 0 : 1.2f / calculateSize;
            }
        }

        /// <summary>
        ///  強度特徴取得
        /// </summary>
        public bool isIntensity;

        /// <summary>
        ///  強度特徴取得領域
        /// </summary>
        public RecognitionArea intensityArea;

        /// <summary>
        ///  拡張特徴取得
        /// </summary>
        public bool isMorophology;

        /// <summary>
        ///  拡張特徴取得領域
        /// </summary>
        public RecognitionArea morophologyArea;

        /// <summary>
        /// ガウスカーネルのパラメータ
        /// カーネルよる特徴量変換を行うと
        /// 特徴量のスケールに敏感になる
        /// 特徴量をスケールに非依存にするために、
        /// 特徴量を正規化する必要があり
        /// 固定値ではない
        /// textureGrayFea以下の特徴量を正規化した後の値
        /// </summary>
        public double gamma;

        /// <summary>
        /// 特徴ベクトルリスト
        /// Item1はクラスインデックス*最大値+フレーム番号
        /// Item2は実特徴量
        /// </summary>
        public List<Tuple<int, float[]>> featureVectors;
    }
}
