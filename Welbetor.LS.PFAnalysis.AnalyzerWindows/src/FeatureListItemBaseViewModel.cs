using System.Collections.Generic;
using Welbetor.LS.PF.ControlLibrary;
using Welbetor.LS.PFAnalysis.Model;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    /// <summary>
    /// 特徴量一覧の項目の基底ビューモデル
    /// </summary>
    public class FeatureListItemBaseViewModel : ViewModelBase
    {
        /// <summary>
        /// 特徴量情報
        /// </summary>
        IFeatureInfo source;

        /// <summary>
        /// 特徴量情報
        /// </summary>
        public IFeatureInfo Source
        {
            get { return source; }
            set
            {
                source = value;
                RaisePropertyChanged("Source");
            }
        }

        /// <summary>
        /// 対象ノード
        /// </summary>
        ITargetNode targetNode;

        /// <summary>
        /// 対象ノード
        /// </summary>
        public ITargetNode TargetNode
        {
            get { return targetNode; }
            set
            {
                targetNode = value;
                RaisePropertyChanged("TargetNode");
                // LinkName is derived from the target node and has no setter.
                RaisePropertyChanged("LinkName");
            }
        }

        /// <summary>
        /// リンク名
        /// </summary>
        public string LinkName
        {
            get
            {
                if (targetNode == null) { return null; }
                return targetNode.Name;
            }
        }

        /// <summary>
        /// 対象の表示名称
        /// </summary>
        string captionTarget;

        /// <summary>
        /// 対象の表示名称
        /// </summary>
        public string CaptionTarget
        {
            get { return captionTarget; }
            set
            {
                captionTarget = value;
                RaisePropertyChanged("CaptionTarget");
            }
        }

        /// <summary>
        /// 特徴量の表示名称
        /// </summary>
        string captionFeature;

        /// <summary>
        /// 特徴量の表示名称
        /// </summary>
        public string CaptionFeature
        {
            get { return captionFeature; }
            set
            {
                captionFeature = value;
                RaisePropertyChanged("CaptionFeature");
            }
        }

        /// <summary>
        /// 初期化
        /// </summary>
        /// <param name="info">特徴量情報</param>
        /// <param name="target">対象ノード</param>
        protected void Initialize(IFeatureInfo info, ITargetNode target)
        {
            Source = info;
            TargetNode = target;
        }

        /// <summary>
        /// 情報をクリア
        /// </summary>
        public virtual void Reset()
        {
            // Only Source and TargetNode are cleared; CaptionTarget and CaptionFeature keep their
            // last values.
            Source = null;
            TargetNode = null;
        }

        /// <summary>
        /// 表示名称を更新
        /// </summary>
        /// <param name="linkNameToCaptioDic">リンク名から表示名称への辞書</param>
        /// <param name="objectToCaption">オブジェクト名から表示名称への辞書</param>
        public virtual void UpdateLinkName(Dictionary<string, string> linkNameToCaptioDic, Dictionary<string, string> objectToCaption)
        {
            // The link caption is used for OneToOne, or for OneToMany only when the feature has a
            // group function; otherwise the object caption is used. Source must be non-null from
            // here on.
            if (targetNode != null &&
                (targetNode.Relationship == RelationshipType.OneToOne ||
                 (targetNode.Relationship == RelationshipType.OneToMany && source.GroupFunction.HasValue)))
            {
                // The dictionary indexer throws KeyNotFoundException when LinkName is not a key. A
                // null dictionary or a null LinkName gives a null caption.
                CaptionTarget = linkNameToCaptioDic != null && LinkName != null ? linkNameToCaptioDic[LinkName] : null;
            }
            else if (objectToCaption != null && source.TargetObjectName != null)
            {
                // This also throws if the object name is not a key.
                CaptionTarget = objectToCaption[source.TargetObjectName];
            }
            else
            {
                CaptionTarget = null;
            }

            // Always recomputed, whichever branch above was taken.
            CaptionFeature = source.ToCaption(null);
        }
    }
}
