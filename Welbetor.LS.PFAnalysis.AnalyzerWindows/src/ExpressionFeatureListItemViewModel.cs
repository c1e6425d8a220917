using System.Collections.Generic;
using Welbetor.LS.PFAnalysis.Model;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    /// <summary>
    /// 計算式特徴量一覧の項目のビューモデル
    /// </summary>
    public class ExpressionFeatureListItemViewModel : FeatureListItemBaseViewModel
    {
        /// <summary>
        /// 計算式特徴量情報
        /// </summary>
        public ExpressionFeatureInfo FeatureInfo
        {
            // Returns null when Source holds any other kind of feature info.
            get { return Source as ExpressionFeatureInfo; }
            set
            {
                Source = value;
                RaisePropertyChanged("FeatureInfo");
                // ExpressionCaption is derived from FeatureInfo, so it is raised together with it.
                RaisePropertyChanged("ExpressionCaption");
            }
        }

        /// <summary>
        /// 計算式の表示名称
        /// </summary>
        public string ExpressionCaption
        {
            get
            {
                if (FeatureInfo == null) { return null; }
                return FeatureInfo.ExpressionCaption;
            }
        }

        /// <summary>
        /// 初期化
        /// </summary>
        /// <param name="info">計算式特徴量情報</param>
        /// <param name="target">対象ノード</param>
        /// <param name="linkNameToCaptioDic">リンク名から表示名称への辞書</param>
        /// <param name="objectToCaption">オブジェクト名から表示名称への辞書</param>
        public void Initialize(ExpressionFeatureInfo info, ITargetNode target, Dictionary<string, string> linkNameToCaptioDic, Dictionary<string, string> objectToCaption)
        {
            // The base Initialize sets Source directly, so FeatureInfo and ExpressionCaption are
            // not raised by this call.
            Initialize(info, target);
            if (info == null)
            {
                // Returns before UpdateLinkName, which reads members of Source and needs it
                // non-null.
                Reset();
                return;
            }
            UpdateLinkName(linkNameToCaptioDic, objectToCaption);
        }
    }
}
