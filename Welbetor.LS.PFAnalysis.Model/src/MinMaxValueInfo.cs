/*
 * Extends the range parameter with two editable captions for the minimum and maximum check boxes,
 * defaulting to MinSize and MaxSize. Formatting and parameter rows are inherited from
 * RangeValueInfo.
 */
namespace Welbetor.LS.PFAnalysis.Model
{
    /// <summary>
    /// 解析に使用するパラメータ情報(数値系).
    /// </summary>
    public class MinMaxValueInfo : RangeValueInfo
    {
        #region Prop
        /// <summary>
        /// 最小値のチェックボックスのキャプションを取得・設定.
        /// </summary>
        public string MinSizeCaption
        {
            get { return minSizeCaption; }
            set { minSizeCaption = value; }
        }
        private string minSizeCaption = "MinSize";


        /// <summary>
        /// 最大値のチェックボックスのキャプションを取得・設定.
        /// </summary>
        public string MaxSizeCaption
        {
            get { return maxSizeCaption; }
            set { maxSizeCaption = value; }
        }
        private string maxSizeCaption = "MaxSize";

        #endregion
    }
}
