/*
 * Represents one segmentation class and adds a per-class LabelWeight, 1 by default, to the common
 * class members; setting the weight raises a change notification so bound views update.
 */
namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    /// <summary>
    /// 機械学習に使用する分類項目クラスを示すViewModelです。
    /// </summary>
    public class MLFilterDeepSegClassViewModel : MLCommonClass
    {
        //Fields
        private decimal labelWeight = 1;

        /// <summary>
        /// MLFilterDeepSegClassViewModelクラスを初期化します。
        /// </summary>
        public MLFilterDeepSegClassViewModel()
        {
        }

        //Properties
        #region LabelWeight
        /// <summary>
        /// LabelWeightを取得または設定します。
        /// </summary>
        public decimal LabelWeight
        {
            get { return labelWeight; }
            set { labelWeight = value; RaisePropertyChanged("LabelWeight"); }
        }
        #endregion
    }
}
