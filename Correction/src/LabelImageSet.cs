/*
 * Pairs a main LabelImageInfo, whose positions serve as the reference, with a sub LabelImageInfo,
 * and keeps a list of PairInfo entries and two PointToPointStatistics results for the pair. It
 * only stores data: the pair list starts empty, while both image infos and both statistics stay
 * null until assigned.
 */
using System.Collections.Generic;

namespace Correction
{
    /// <summary>
    /// ２つのラベル情報が格納された画像のセットを表すクラス
    /// </summary>
    public class LabelImageSet
    {
        #region フィールド
        /// <summary>
        /// ペアIDリスト
        /// </summary>
        private List<PairInfo> pairInfoList = new List<PairInfo>();
        /// <summary>
        /// 副画像の重心点と主画像の重心点の距離の統計量
        /// </summary>
        private PointToPointStatistics subAndMainSTA;
        /// <summary>
        /// 補正花火の重心点と主画像の重心点の距離の統計量
        /// </summary>
        private PointToPointStatistics moveAndMainSTA;
        #endregion

        /// <summary>
        /// 主画像(位置を基準とする画像)
        /// </summary>
        public LabelImageInfo MainImageInfo { get; set; }

        /// <summary>
        /// 副画像
        /// </summary>
        public LabelImageInfo SubImageInfo { get; set; }

        /// <summary>
        /// ペアIDリスト
        /// </summary>
        public List<PairInfo> PairInfoList
        {
            get { return pairInfoList; }
            set { pairInfoList = value; }
        }

        /// <summary>
        /// 副画像の重心点と主画像の重心点の距離の統計量
        /// </summary>
        public PointToPointStatistics SubAndMainSTA
        {
            get { return subAndMainSTA; }
            set { subAndMainSTA = value; }
        }

        /// <summary>
        /// 補正花火の重心点と主画像の重心点の距離の統計量
        /// </summary>
        public PointToPointStatistics MoveAndMainSTA
        {
            get { return moveAndMainSTA; }
            set { moveAndMainSTA = value; }
        }
    }
}
