/*
 * Builds the flat list of feature rows shown for one feature setting of an analysis protocol.
 * Initialize clears the list and then branches on the setting's target type. A single-object
 * target gets one row per feature. A link target walks the link chain that ends at the target node
 * and adds rows in a fixed order. First come feature rows for each node, then expression-feature
 * rows for each node, and last the ungrouped rows of one-to-many nodes. Protocol and Source must
 * be set before the private builders run, because they read both.
 */
using GalaSoft.MvvmLight;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Welbetor.LS.PF.ControlLibrary;
using Welbetor.LS.PFAnalysis.Model;
using Welbetor.LS.PFAnalysis.Provider;
using Welbetor.LS.PFData.MetaData;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    /// <summary>
    /// フィーチャリストのViewModel
    /// </summary>
    public class FeatureListViewModel : ViewModelBase
    {
        #region メンバー(プロパティ)

        /// <summary>
        /// プロトコル情報
        /// </summary>
        public AnalysisProtocol Protocol
        {
            get { return protocol; }
            set
            {
                protocol = value;
                RaisePropertyChanged("Protocol");
            }
        }
        private AnalysisProtocol protocol;

        /// <summary>
        /// フィーチャ設定情報
        /// </summary>
        public FeatureSetting Source
        {
            get { return source; }
            set
            {
                source = value;
                RaisePropertyChanged("Source");
            }
        }
        private FeatureSetting source;

        /// <summary>
        /// フィーチャの対象オブジェクト
        /// </summary>
        public string TargetCaption
        {
            get { return targetCaption; }
            set
            {
                targetCaption = value;
                RaisePropertyChanged("TargetCaption");
            }
        }
        private string targetCaption;

        /// <summary>
        /// フィーチャリスト
        /// </summary>
        public ObservableCollection<FeatureListItemBaseViewModel> FeatureList
        {
            get { return featureList; }
            set
            {
                featureList = value;
                RaisePropertyChanged("FeatureList");
            }
        }
        private ObservableCollection<FeatureListItemBaseViewModel> featureList = new ObservableCollection<FeatureListItemBaseViewModel>();

        #endregion

        #region メソッド

        public void Initialize(AnalysisProtocol protocol, FeatureSetting featureSetting, List<PFData.MetaData.Channel> metaChannelList)
        {
            Protocol = protocol;
            Source = featureSetting;
            // The list is cleared before the null check, so a null setting leaves an empty list,
            // while TargetCaption keeps its previous value.
            FeatureList.Clear();

            if (Source == null)
            {
                return;
            }
            // Any target type other than Single is treated as a link.
            if (featureSetting.TargetNodeType == NodeType.Single)
            {
                InitializeSingle(metaChannelList);
            }
            else
            {
                InitializeLink(metaChannelList);
            }
        }

        private void InitializeSingle(List<PFData.MetaData.Channel> metaChannelList)
        {
            // Single-object settings always show the fixed caption "Detect", and only plain
            // features are listed here; no expression-feature rows are added.
            TargetCaption = "Detect";

            foreach (var item in Source.FeatureInfoList)
            {
                FeatureListItemViewModel vm = new FeatureListItemViewModel();
                var ch = Provider.ProtocolProvider.GetRefChannel(item, protocol, metaChannelList);
                // No target node or caption dictionaries are passed, so these rows do no link-name
                // captioning.
                vm.Initialize(item, ch, null, null, null);
                FeatureList.Add(vm);
            }
        }

        private void InitializeLink(List<PFData.MetaData.Channel> metaChannelList)
        {
            var objectToCaption = ProtocolProvider.GetObjectNameToCaptionDic(protocol.ImagingAnalysisProtocol.ObjectDetectSettingList);

            // The leaf is found by name with SingleOrDefault, which throws if two link settings
            // share the name.
            var leafNode = protocol.ImagingAnalysisProtocol.ObjectLinkSettingList.SingleOrDefault(item => item.Name == source.TargetNode);

            // ターゲット名
            var targetNamesToCaptionDic = ProtocolProvider.GetLinkNameToCaptionDic(leafNode);
            // The indexer throws KeyNotFoundException if the caption map has no entry for the
            // target node.
            TargetCaption = targetNamesToCaptionDic[source.TargetNode];

            // This second dictionary is the one passed to expression rows, and its root-node
            // entries are overwritten with the leaf's caption. Feature rows instead receive
            // targetNamesToCaptionDic.
            var linkNameToCaptioDic = ProtocolProvider.GetLinkNameToCaptionDic(leafNode);
            foreach (var item in leafNode.GetNodeList())
            {
                if (item is RootLinkSetting)
                {
                    linkNameToCaptioDic[item.Name] = leafNode.Caption;
                }
            }

            // データの特徴量
            foreach (var item in leafNode.GetNodeList())
            {
                // Root nodes contribute their ungrouped features (no GroupFunction), and every
                // other node contributes only grouped, statistical ones. A non-root node's
                // ungrouped features therefore appear only through the one-to-many pass below.
                bool isStatictics = !(item is RootLinkSetting);
                AddLinkFeatureItems(item, metaChannelList, targetNamesToCaptionDic, objectToCaption, isStatictics);
            }
            // 拡張特徴量
            foreach (var item in leafNode.GetNodeList())
            {
                bool isStatictics = !(item is RootLinkSetting);
                AddLinkExpressionFeatureItems(item, linkNameToCaptioDic, objectToCaption, isStatictics);
            }
            // Last, one-to-many (statistics) nodes get their ungrouped features and expressions, appended after
            // all grouped items.
            foreach (var item in leafNode.GetNodeList())
            {
                if (item.Relationship == RelationshipType.OneToMany)
                {
                    AddLinkFeatureItems(item, metaChannelList, targetNamesToCaptionDic, objectToCaption, false);
                    AddLinkExpressionFeatureItems(item, linkNameToCaptioDic, objectToCaption, false);
                }
            }
        }

        /// <summary>
        /// The dictionary parameter receives targetNamesToCaptionDic from InitializeLink. A feature
        /// qualifies when its TargetObjectName equals the node's TrgetNode and whether it has a
        /// GroupFunction matches isStatictics.
        /// </summary>
        private void AddLinkFeatureItems(ITargetNode target, List<PFData.MetaData.Channel> metaChannelList, Dictionary<string, string> linkNameToCaptioDic,  Dictionary<string, string> objectToCaption, bool isStatictics)
        {
            foreach (var item in Source.FeatureInfoList.Where(item => { return item.TargetObjectName == target.TrgetNode && item.GroupFunction.HasValue == isStatictics; }))
            {
                FeatureListItemViewModel vm = new FeatureListItemViewModel();
                // When no metadata channels are supplied the row gets a null channel, and the
                // reference lookup is skipped.
                var ch = metaChannelList == null ? null : Provider.ProtocolProvider.GetRefChannel(item, protocol, metaChannelList);
                vm.Initialize(item, ch, target, linkNameToCaptioDic, objectToCaption);
                FeatureList.Add(vm);
            }
        }

        private void AddLinkExpressionFeatureItems(ITargetNode target, Dictionary<string, string> linkNameToCaptioDic, Dictionary<string, string> objectToCaption, bool isStatictics)
        {
            // Same filter as the plain-feature builder, applied to expression features; these rows
            // carry no channel.
            foreach (var item in Source.ExpressionFeatureInfoList.Where(item => { return item.TargetObjectName == target.TrgetNode && item.GroupFunction.HasValue == isStatictics; }))
            {
                ExpressionFeatureListItemViewModel vm = new ExpressionFeatureListItemViewModel();
                vm.Initialize(item, target, linkNameToCaptioDic, objectToCaption);
                FeatureList.Add(vm);
            }
        }

        #endregion
    }
}
