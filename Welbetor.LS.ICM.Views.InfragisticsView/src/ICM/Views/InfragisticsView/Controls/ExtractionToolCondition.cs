using Welbetor.LS.ICM.Models.ModelData.Schema;

namespace Welbetor.LS.ICM.Views.InfragisticsView.Controls
{
    /// <summary>
    /// Holds one extraction condition as plain settable values. Setters store what they are given,
    /// with no range check between Min and Max or on DecimalPlaces.
    /// </summary>
    public class ExtractionToolCondition
    {
        /// <summary>
        /// 表示文字列を取得、設定します。
        /// </summary>
        public string Text { get; set; }
        /// <summary>
        /// 抽出条件を取得、設定します。
        /// </summary>
        public ExtractionMethod Method { get; set; }
        /// <summary>
        /// 順序を取得、設定します。
        /// </summary>
        public ExtractionOrder Order { get; set; }
        /// <summary>
        /// 単位を取得、設定します。
        /// </summary>
        public string Unit { get; set; }
        /// <summary>
        /// 最小値を取得、設定します。
        /// </summary>
        public decimal Min { get; set; }
        /// <summary>
        /// 最大値を取得、設定します。
        /// </summary>
        public decimal Max { get; set; }
        /// <summary>
        /// 小数点位置を取得、設定します。
        /// </summary>
        public int DecimalPlaces { get; set; }
    }
}
