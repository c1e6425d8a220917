using Welbetor.LS.PF.ControlLibrary;
using Welbetor.LS.PFAnalysis.Model;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    /// <summary>
    /// トラッキング一覧の項目のビューモデル
    /// </summary>
    public class TrackingListItemViewModel : ViewModelBase
    {
        /// <summary>
        /// トラッキング設定
        /// </summary>
        ObjectTrackingSetting source;

        /// <summary>
        /// トラッキング設定
        /// </summary>
        public ObjectTrackingSetting Source
        {
            get { return source; }
            set
            {
                source = value;
                RaisePropertyChanged("Source");
                // Algorithm is read from Source, so it is raised here as well.
                RaisePropertyChanged("Algorithm");
            }
        }

        /// <summary>
        /// アルゴリズム
        /// </summary>
        public TimeAnalysisType Algorithm
        {
            // Requires Source to be non-null.
            get { return source.TTarget; }
        }

        /// <summary>
        /// 対象の表示名称
        /// </summary>
        string targetCaption;

        /// <summary>
        /// 対象の表示名称
        /// </summary>
        public string TargetCaption
        {
            get { return targetCaption; }
            // No change notification is raised, so the value must be set before the view reads it,
            // as Initialize does.
            set { targetCaption = value; }
        }

        /// <summary>
        /// 初期化
        /// </summary>
        /// <param name="source">トラッキング設定</param>
        /// <param name="targetCaption">対象の表示名称</param>
        public void Initialize(ObjectTrackingSetting source, string targetCaption)
        {
            Source = source;
            TargetCaption = targetCaption;
        }
    }
}
