using System;

namespace Correction
{
    /// <summary>
    /// シェーディング補正計算結果クラス
    /// </summary>
    public class ShadingOutput
    {
        /// <summary>
        /// 解析開始時間
        /// </summary>
        private DateTime analysisBeginTime;

        /// <summary>
        /// 解析開始時間
        /// </summary>
        public DateTime AnalysisBeginTime
        {
            // The start and end times are held independently; nothing here checks that the end
            // comes after the start.
            get { return analysisBeginTime; }
            set { analysisBeginTime = value; }
        }

        /// <summary>
        /// 解析終了時間
        /// </summary>
        private DateTime analysisEndTime;

        /// <summary>
        /// 解析終了時間
        /// </summary>
        public DateTime AnalysisEndTime
        {
            get { return analysisEndTime; }
            set { analysisEndTime = value; }
        }

        /// <summary>
        /// シェーディング補正取得計算用パラメータ
        /// </summary>
        private ShadingCalcParameter parameter;

        /// <summary>
        /// シェーディング補正取得計算用パラメータ
        /// </summary>
        public ShadingCalcParameter Parameter
        {
            // This keeps the same parameter object the caller passes in, so later changes to that
            // object show through here.
            get { return parameter; }
            set { parameter = value; }
        }

        /// <summary>
        /// 建屋周囲を覆う適正中間領域の暗い側の閾値
        /// </summary>
        private double minThrehold;

        /// <summary>
        /// 建屋周囲を覆う適正中間領域の暗い側の閾値
        /// </summary>
        public double MinThrehold
        {
            // Paired with MaxThrehold; nothing in this class enforces that the lower threshold
            // stays below the upper one.
            get { return minThrehold; }
            set { minThrehold = value; }
        }

        /// <summary>
        /// 建屋周囲を覆う適正中間領域の明るい側の閾値
        /// </summary>
        private double maxThrehold;

        /// <summary>
        /// 建屋周囲を覆う適正中間領域の明るい側の閾値
        /// </summary>
        public double MaxThrehold
        {
            get { return maxThrehold; }
            set { maxThrehold = value; }
        }

        /// <summary>
        /// 建屋周囲を保障する適正中間領域のマスク
        /// </summary>
        private bool[,] mask;

        /// <summary>
        /// 建屋周囲を保障する適正中間領域のマスク
        /// </summary>
        public bool[,] Mask
        {
            // Returns the stored array itself, so writing into it changes this result's mask. It
            // stays null until it is assigned.
            get { return mask; }
            set { mask = value; }
        }

        /// <summary>
        /// モデルのシェーディング補正
        /// </summary>
        private ImageData modelImage;

        /// <summary>
        /// シェーディング補正適正取得した再結果
        /// </summary>
        private ImageData resultImage;

        /// <summary>
        /// モデルとの残差
        /// </summary>
        private ImageData residualImage;

        /// <summary>
        /// モザイク化した残差
        /// </summary>
        private ImageData mosaicResidualImage;

        /// <summary>
        /// シェーディング補正適正取得のループカウント
        /// </summary>
        private int fittingLoopCount;

        /// <summary>
        /// 正規化に除算する値
        /// </summary>
        private double normalize;

        /// <summary>
        /// x方向の周辺光量落ちの度合い
        /// </summary>
        private double sigmaX;

        /// <summary>
        /// y方向の周辺光量落ちの度合い
        /// </summary>
        private double sigmaY;

        /// <summary>
        /// シェーディング測定中心位置x座標
        /// </summary>
        private double x0;

        /// <summary>
        /// シェーディング測定中心位置y座標
        /// </summary>
        private double y0;

        /// <summary>
        /// シェーディングRMS値
        /// </summary>
        private double rms;

        /// <summary>
        /// シェーディング補正適正取得した再結果
        /// </summary>
        public ImageData ResultImage
        {
            // Each image property stays null until the calculation assigns it.
            get { return resultImage; }
            set { resultImage = value; }
        }

        /// <summary>
        /// モデルとの残差
        /// </summary>
        public ImageData ResidualImage
        {
            get { return residualImage; }
            set { residualImage = value; }
        }

        /// <summary>
        /// モザイク化した残差
        /// </summary>
        public ImageData MosaicResidualImage
        {
            get { return mosaicResidualImage; }
            set { mosaicResidualImage = value; }
        }

        /// <summary>
        /// モデルのシェーディング補正
        /// </summary>
        public ImageData ModelImage
        {
            get { return modelImage; }
            set { modelImage = value; }
        }

        /// <summary>
        /// シェーディング補正取得のループカウント
        /// </summary>
        public int FittingLoopCount
        {
            // Starts at 0 and is only ever assigned from outside.
            get { return fittingLoopCount; }
            set { fittingLoopCount = value; }
        }

        /// <summary>
        /// 正規化に除算する値
        /// </summary>
        public double Normalize
        {
            get { return normalize; }
            set { normalize = value; }
        }

        /// <summary>
        /// x方向の周辺光量落ちの度合い
        /// </summary>
        public double SigmaX
        {
            get { return sigmaX; }
            set { sigmaX = value; }
        }

        /// <summary>
        /// y方向の周辺光量落ちの度合い
        /// </summary>
        public double SigmaY
        {
            get { return sigmaY; }
            set { sigmaY = value; }
        }

        /// <summary>
        /// シェーディング測定中心位置x座標
        /// </summary>
        public double X0
        {
            get { return x0; }
            set { x0 = value; }
        }

        /// <summary>
        /// シェーディング測定中心位置y座標
        /// </summary>
        public double Y0
        {
            get { return y0; }
            set { y0 = value; }
        }

        /// <summary>
        /// シェーディングRMS値
        /// </summary>
        public double RMS
        {
            get { return rms; }
            set { rms = value; }
        }

        /// <summary>
        /// シェーディング取得に使用されたピクセル数
        /// </summary>
        private double useArea;

        /// <summary>
        /// シェーディング取得に使用されたピクセル数
        /// </summary>
        public double UseArea
        {
            get { return useArea; }
            set { useArea = value; }
        }

        /// <summary>
        /// シェーディングRMS値
        /// </summary>
        private double shading;

        /// <summary>
        /// シェーディングRMS値
        /// </summary>
        public double Shading
        {
            // Shading, ShadingSC and ShadingMin describe the image before correction. The
            // Corrected* members hold the same figures after correction.
            get { return shading; }
            set { shading = value; }
        }

        /// <summary>
        /// シェーディングSC値
        /// </summary>
        private double shadingSC;

        /// <summary>
        /// シェーディングSC値
        /// </summary>
        public double ShadingSC
        {
            get { return shadingSC; }
            set { shadingSC = value; }
        }

        /// <summary>
        /// シェーディングMin値
        /// </summary>
        private double shadingMin;

        /// <summary>
        /// シェーディングMin値
        /// </summary>
        public double ShadingMin
        {
            get { return shadingMin; }
            set { shadingMin = value; }
        }

        /// <summary>
        /// 補正後シェーディングRMS値
        /// </summary>
        private double correctedShading;

        /// <summary>
        /// 補正後シェーディングRMS値
        /// </summary>
        public double CorrectedShading
        {
            get { return correctedShading; }
            set { correctedShading = value; }
        }

        /// <summary>
        /// 補正後シェーディングSC値
        /// </summary>
        private double correctedShadingSC;

        /// <summary>
        /// 補正後シェーディングSC値
        /// </summary>
        public double CorrectedShadingSC
        {
            get { return correctedShadingSC; }
            set { correctedShadingSC = value; }
        }

        /// <summary>
        /// 補正後シェーディングMin値
        /// </summary>
        private double correctedShadingMin;

        /// <summary>
        /// 補正後シェーディングMin値
        /// </summary>
        public double CorrectedShadingMin
        {
            get { return correctedShadingMin; }
            set { correctedShadingMin = value; }
        }

        /// <summary>
        /// エラー内容
        /// </summary>
        private string error;

        /// <summary>
        /// エラー内容
        /// </summary>
        public string Error { 
            // Returns every message added so far, joined by new lines.
            get { return error; }
            set { 
                // The separator goes in only when text is already stored, so the first message has
                // no leading new line. Assigning "" to non-empty text still adds a trailing new
                // line.
                if (error != null && error != "")
                {
                    error += Environment.NewLine;
                }
                // Assigning a value appends it and never replaces what is stored. For example,
                // setting "A" and then "B" reads back as "A", a new line, then "B". Assigning null
                // leaves the text as it was.
                error += value;
            } 
        }

        // コンストラクタ
        public ShadingOutput()
        {
            // エラー文を初期化
            this.Error = "";
        }
    }
}
