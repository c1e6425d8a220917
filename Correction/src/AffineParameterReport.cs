/*
 * Holds the outcome of one affine-parameter analysis: begin and end times, the resulting double[,]
 * parameter matrix, the AffineTransParameter used, the display image size, a list of LabelImageSet
 * pairs of main and sub label images, center-point mean and spread figures for each side, two
 * PointToPointStatistics results, a BlockStatistics object and any Exception recorded. Every value
 * is a plain get/set property with no validation or derived state, so callers fill the report in
 * piece by piece. The two methods walk labelImageSetList and flatten the AreaCenter lists of the
 * main or sub LabelImageInfo of every set into one new list.
 */
using System;
using System.Collections.Generic;
using System.Windows;

namespace Correction
{
    /// <summary>
    /// アフィンパラメータ解析結果
    /// </summary>
    public class AffineParameterReport
    {
        #region フィールド
        /// <summary>
        /// 解析開始時刻
        /// </summary>
        private DateTime analysisBeginTime;
        /// <summary>
        /// 解析終了時刻
        /// </summary>
        private DateTime analysisEndTime;
        /// <summary>
        /// アフィンパラメータ
        /// </summary>
        private double[,] affineParameter = null;
        /// <summary>
        /// アフィン変換に使用したパラメータ
        /// </summary>
        private AffineTransParameter parameter = null;
        /// <summary>
        /// 表示画像の幅
        /// </summary>
        private int imageWidth;
        /// <summary>
        /// 表示画像の高さ
        /// </summary>
        private int imageHeight;
        /// <summary>
        /// ラベル画像セットリスト
        /// </summary>
        private List<LabelImageSet> labelImageSetList = new List<LabelImageSet>();
        /// <summary>
        /// 主画像でのラベル領域の中心点の平均値
        /// </summary>
        private double mainImageAreaAverage;
        /// <summary>
        /// 主画像でのラベル領域の中心点の分散
        /// </summary>
        private double mainImageAreaSD;
        /// <summary>
        /// 副画像でのラベル領域の中心点の平均値
        /// </summary>
        private double subImageAreaAverage;
        /// <summary>
        /// 副画像でのラベル領域の中心点の分散
        /// </summary>
        private double subImageAreaSD;
        /// <summary>
        /// 副画像と主画像の距離の統計量
        /// </summary>
        private PointToPointStatistics subAndMainSTA;
        /// <summary>
        /// 補正花火と主画像の距離の統計量
        /// </summary>
        private PointToPointStatistics moveAndMainSTA;
        /// <summary>
        /// ブロック統計量
        /// </summary>
        private BlockStatistics blockStatistics = new BlockStatistics();

        #endregion

        #region プロパティ
        /// <summary>
        /// 解析開始時刻
        /// </summary>
        public DateTime AnalysisBeginTime
        {
            get { return analysisBeginTime; }
            set { analysisBeginTime = value; }
        }
        /// <summary>
        /// 解析終了時刻
        /// </summary>
        public DateTime AnalysisEndTime
        {
            get { return analysisEndTime; }
            set { analysisEndTime = value; }
        }

        /// <summary>
        /// アフィンパラメータ
        /// </summary>
        public double[,] AffineParameter
        {
            get { return affineParameter; }
            set { affineParameter = value; }
        }

        /// <summary>
        /// アフィン変換に使用したパラメータ
        /// </summary>
        public AffineTransParameter Parameter
        {
            get { return parameter; }
            set { parameter = value; }
        }

        /// <summary>
        /// 表示画像の幅
        /// </summary>
        public int ImageWidth
        {
            get { return imageWidth; }
            set { imageWidth = value; }
        }

        /// <summary>
        /// 表示画像の高さ
        /// </summary>
        public int ImageHeight
        {
            get { return imageHeight; }
            set { imageHeight = value; }
        }

        /// <summary>
        /// ラベル画像セットリスト
        /// </summary>
        public List<LabelImageSet> LabelImageSetList
        {
            get { return labelImageSetList; }
            set { labelImageSetList = value; }
        }

        /// <summary>
        /// 主画像でのラベル領域の中心点の平均値
        /// </summary>
        public double MainImageAreaAverage
        {
            get { return mainImageAreaAverage; }
            set { mainImageAreaAverage = value; }
        }

        /// <summary>
        /// 主画像でのラベル領域の中心点の分散
        /// </summary>
        public double MainImageAreaSD
        {
            get { return mainImageAreaSD; }
            set { mainImageAreaSD = value; }
        }

        /// <summary>
        /// 副画像でのラベル領域の中心点の平均値
        /// </summary>
        public double SubImageAreaAverage
        {
            get { return subImageAreaAverage; }
            set { subImageAreaAverage = value; }
        }

        /// <summary>
        /// 副画像でのラベル領域の中心点の分散
        /// </summary>
        public double SubImageAreaSD
        {
            get { return subImageAreaSD; }
            set { subImageAreaSD = value; }
        }

        /// <summary>
        /// 副画像と主画像の距離の統計量
        /// </summary>
        public PointToPointStatistics SubAndMainSTA
        {
            get { return subAndMainSTA; }
            set { subAndMainSTA = value; }
        }

        /// <summary>
        /// 補正花火と主画像の距離の統計量
        /// </summary>
        public PointToPointStatistics MoveAndMainSTA
        {
            get { return moveAndMainSTA; }
            set { moveAndMainSTA = value; }
        }

        /// <summary>
        /// ブロック統計量
        /// </summary>
        public BlockStatistics BlockStatistics
        {
            get { return blockStatistics; }
            set { blockStatistics = value; }
        }

        /// <summary>
        /// アフィンパラメータの計算に失敗
        /// </summary>
        public Exception Exception { get; set; }

        #endregion

        #region 機能メソッド
        /// <summary>
        /// 主画像ラベルのAreaCenterをリストにして返します。
        /// </summary>
        public List<AreaCenter> GetMainImageAreaCenter()
        {
            // A fresh list is built on each call, so adding to or removing from the result leaves
            // the lists inside each LabelImageInfo unchanged.
            List<AreaCenter> result = new List<AreaCenter>();
            foreach (LabelImageSet labelImageSet in labelImageSetList)
            {
                // Order follows labelImageSetList, then each set's own AreaCenterList; a set whose
                // MainImageInfo or AreaCenterList is null raises a NullReferenceException here.
                foreach (AreaCenter areaCenter in labelImageSet.MainImageInfo.AreaCenterList)
                {
                    result.Add(areaCenter);
                }
            }

            return result;
        }

        /// <summary>
        /// 副画像ラベルのAreaCenterをリストにして返します。
        /// </summary>
        public List<AreaCenter> GetSubImageAreaCenter()
        {
            // Same walk as GetMainImageAreaCenter but reading SubImageInfo, with the same null
            // cases throwing.
            List<AreaCenter> result = new List<AreaCenter>();
            foreach (LabelImageSet labelImageSet in labelImageSetList)
            {
                foreach (AreaCenter areaCenter in labelImageSet.SubImageInfo.AreaCenterList)
                {
                    result.Add(areaCenter);
                }
            }

            return result;
        }
        #endregion
    }
}
