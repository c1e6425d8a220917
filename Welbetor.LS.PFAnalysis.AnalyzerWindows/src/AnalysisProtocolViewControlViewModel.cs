/*
 * Presents an analysis protocol as a set of child view models, one each for analysis dimensions,
 * field types, time registration, channels and detection, plus one group per object link setting.
 * The child view models are created once with the instance. Initialize stores the protocol and
 * passes the protocol's channel settings, the measurement block or its channel list to each child.
 * Initialize then rebuilds the link groups from the protocol's link, gate, feature and tracking
 * settings. While rebuilding, each group looks up the group list from the previous call by link
 * name, so a group that was expanded stays expanded after re-initialization.
 */
using System.Collections.Generic;
using System.Linq;
using Welbetor.LS.PF.ControlLibrary;
using Welbetor.LS.PFAnalysis.Model;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    /// <summary>
    /// Top-level view model for the protocol view. Callers are expected to call Initialize before
    /// binding, because the link group list stays null until Initialize runs.
    /// </summary>
    public class AnalysisProtocolViewControlViewModel : ViewModelBase
    {
        #region ViewModel宣言

        /// <summary>
        /// 解析プロトコルViewModel
        /// </summary>
        private AnalysisProtocol protocol;

        /// <summary>
        /// 解析プロトコルViewModel
        /// </summary>
        public AnalysisProtocol Protocol
        {
            get { return protocol; }
            set 
            { 
                // Setting Protocol only swaps the reference and raises the notification. The child
                // view models are re-populated only by Initialize.
                protocol = value;
                RaisePropertyChanged("Protocol");
            }
        }

        /// <summary>
        /// チャンネル設定視認性
        /// </summary>
        private bool isOpendChannel = false;

        /// <summary>
        /// チャンネル設定視認性
        /// </summary>
        public bool IsOpendChannel
        {
            get { return isOpendChannel; }
            set 
            { 
                isOpendChannel = value;
                RaisePropertyChanged("IsOpendChannel");
            }
        }

        /// <summary>
        /// 解析対象視認性
        /// </summary>
        private bool isOpendObject = false;

        /// <summary>
        /// 解析対象視認性
        /// </summary>
        public bool IsOpendObject
        {
            get { return isOpendObject; }
            set 
            { 
                isOpendObject = value;
                RaisePropertyChanged("IsOpendObject");
            }
        }

        /// <summary>
        /// 解析対象次元モデル
        /// </summary>
        private AnalysisDimensionViewModel analysisDimensionViewModel = new AnalysisDimensionViewModel();

        /// <summary>
        /// 解析対象次元モデル
        /// </summary>
        public AnalysisDimensionViewModel AnalysisDimensionViewModel
        {
            get { return analysisDimensionViewModel; }
            set
            {
                // Initialize calls whatever instance this property holds at that moment. A
                // replacement assigned after Initialize stays uninitialized until Initialize runs
                // again. The same holds for the other child view model properties.
                analysisDimensionViewModel = value;
                RaisePropertyChanged("AnalysisDimensionViewModel");
            }
        }

        /// <summary>
        /// 測定種別モーダル
        /// </summary>
        private AnalysisFieldTypeViewModel analysisFieldTypeViewModel = new AnalysisFieldTypeViewModel
        {
            BorderBrush = System.Windows.Media.Brushes.Transparent,
            FontSize = 15
        };

        /// <summary>
        /// 測定種別モーダル
        /// </summary>
        public AnalysisFieldTypeViewModel AnalysisFieldTypeViewModel
        {
            get { return analysisFieldTypeViewModel; }
            set
            {
                analysisFieldTypeViewModel = value;
                RaisePropertyChanged("AnalysisFieldTypeViewModel");
            }
        }

        /// <summary>
        /// 時刻登録設定
        /// </summary>
        private TimeRegistrationViewModel timeRegistrationViewModel = new TimeRegistrationViewModel
        {
            BorderBrush = System.Windows.Media.Brushes.Transparent,
            FontSize = 15
        };

        /// <summary>
        /// 時刻登録設定
        /// </summary>
        public TimeRegistrationViewModel TimeRegistrationViewModel
        {
            get { return timeRegistrationViewModel; }
            set
            {
                timeRegistrationViewModel = value;
                RaisePropertyChanged("TimeRegistrationViewModel");
            }
        }

        /// <summary>
        /// チャンネル設定
        /// </summary>
        private ChannelSettingViewModel channelSettingViewModel = new ChannelSettingViewModel();

        /// <summary>
        ///  チャンネル設定VM
        /// </summary>
        public ChannelSettingViewModel ChannelSettingViewModel
        {
            get { return channelSettingViewModel; }
            set
            {
                channelSettingViewModel = value;
                RaisePropertyChanged("ChannelSettingViewModel");
            }
        }

        /// <summary>
        /// 解析対象設定VM
        /// </summary>
        private DetectListViewModel detectListViewModel = new DetectListViewModel();

        /// <summary>
        /// 解析対象設定VM
        /// </summary>
        public DetectListViewModel DetectListViewModel
        {
            get { return detectListViewModel; }
            set
            {
                detectListViewModel = value;
                RaisePropertyChanged("DetectListViewModel");
            }
        }


        /// <summary>
        /// リンク先ビューの情報リスト
        /// </summary>
        private List<LinkViewGroup> linkViewGroupList;

        /// <summary>
        /// リンク先ビューの情報リスト
        /// </summary>
        public List<LinkViewGroup> LinkViewGroupList
        {
            get { return linkViewGroupList; }
            set
            {
                linkViewGroupList = value;
                RaisePropertyChanged("LinkViewGroupList");
            }
        }
        #endregion

        #region ビューモデル

        /// <summary>
        /// One expandable entry per object link setting. It bundles the link's own settings with
        /// the gate, feature and tracking view models whose settings target that link by name.
        /// </summary>
        public class LinkViewGroup : ViewModelBase
        {
            /// <summary>
            /// トグル表示フラグ
            /// </summary>
            private bool isOpend;

            /// <summary>
            /// トグル表示フラグ
            /// </summary>
            public bool IsOpend
            {
                get { return isOpend; }
                set
                {
                    isOpend = value;
                    RaisePropertyChanged("IsOpend");
                }
            }

            /// <summary>
            /// 結合設定VM
            /// </summary>
            private LinkSettingViewModel linkSettingViewModel;

            /// <summary>
            /// 結合設定VM
            /// </summary>
            public LinkSettingViewModel LinkSettingViewModel
            {
                get { return linkSettingViewModel; }
                set
                {
                    linkSettingViewModel = value;
                    RaisePropertyChanged("LinkSettingViewModel");
                }
            }

            /// <summary>
            /// 追跡設定ビュー
            /// </summary>
            private TrackingParameterViewModel trackingParameterViewModel;

            /// <summary>
            /// 追跡設定ビュー
            /// </summary>
            public TrackingParameterViewModel TrackingParameterViewModel
            {
                get { return trackingParameterViewModel; }
                set
                {
                    trackingParameterViewModel = value;
                    RaisePropertyChanged("TrackingParameterViewModel");
                }
            }           

            /// <summary>
            /// Stays null when the protocol has no gate setting list at all.
            /// </summary>
            private GateSettingViewModel gateViewModel;

            /// <summary>
            /// GateVM
            /// </summary>
            public GateSettingViewModel GateViewModel
            {
                get { return gateViewModel; }
                set
                {
                    gateViewModel = value;
                    RaisePropertyChanged("GateViewModel");
                }
            }

            /// <summary>
            /// Stays null when the protocol has no feature setting list at all.
            /// </summary>
            private FeatureListViewModel featureViewModel;

            /// <summary>
            /// FeatureVM
            /// </summary>
            public FeatureListViewModel FeatureViewModel
            {
                get { return featureViewModel; }
                set
                {
                    featureViewModel = value;
                    RaisePropertyChanged("FeatureViewModel");
                }
            }
          
        }
        #endregion

        #region 初期化

        /// <summary>
        /// 初期化
        /// </summary>
        public void Initialize(AnalysisProtocol protocol, Welbetor.LS.PFData.MetaData.MeasurementBlock measurementBlock)
        {

            // Protocol is assigned first. measurementBlock.ChannelList is read right away, so a
            // null measurementBlock throws before any child is initialized. LinkViewGroupList is
            // replaced last, because InitializeLinkViewGroup reads the current list to carry over
            // expansion states.
            Protocol = protocol;
            ////メタデータ取得
            var metaChannel = measurementBlock.ChannelList;
            //解析対象次元VM
            AnalysisDimensionViewModel.Initialize(protocol.ChannelSetting);

            //測定種別モーダルVM
            AnalysisFieldTypeViewModel.Initialize(protocol.ChannelSetting);

            //時刻登録設定VM
            TimeRegistrationViewModel.Initialize(protocol.ChannelSetting);

            //チャンネル設定VM
            ChannelSettingViewModel.Initialize(protocol.ChannelSetting, measurementBlock);

            //検出一覧VM
            DetectListViewModel.Initialize(protocol, metaChannel);

            //結合設定
            LinkViewGroupList = InitializeLinkViewGroup(protocol, metaChannel);

        }

        /// <summary>
        /// 結合中の次元の表示を初期化
        /// </summary>
        private List<LinkViewGroup> InitializeLinkViewGroup(AnalysisProtocol protocol, List<PFData.MetaData.Channel> metaChannel)
        {

            // A new list is built rather than the old one being edited, so the previous groups
            // stay readable for the IsOpend lookup during the whole loop.
            List<LinkViewGroup> ret = new List<LinkViewGroup>();

            // One group is produced per link setting, in the order of ObjectLinkSettingList. An
            // empty list yields an empty group list.
            foreach (var linkSetting in protocol.ImagingAnalysisProtocol.ObjectLinkSettingList)
            {
                bool isOpend = false;
                // Expansion state is matched by link name. Example: previously "A" was open. After
                // reloading with links "A" and "B", "A" opens and "B" starts closed. A renamed
                // link loses its state.
                if (LinkViewGroupList != null && LinkViewGroupList.Count > 0)
                {
                    // Every group built here has a non-null LinkSettingViewModel, which this name
                    // comparison depends on. FirstOrDefault takes the first group when names
                    // repeat.
                    var targetGroup = LinkViewGroupList.FirstOrDefault(item => item.LinkSettingViewModel.Name == linkSetting.Name);

                    if(targetGroup != null)
                    {
                        isOpend = targetGroup.IsOpend;
                    }
                }

                //結合設定VM
                var linkSettingViewModel = new LinkSettingViewModel
                {
                    NameVisiblity = System.Windows.Visibility.Collapsed
                };
                // NameVisiblity is collapsed before Initialize. The link setting view model is
                // then bound to both the whole protocol and this link setting.
                linkSettingViewModel.Initialize(protocol, linkSetting);

                //ゲートVM
                GateSettingViewModel gateViewModel = null;
                //ゲート設定一覧
                var gateSettingList = protocol.ImagingAnalysisProtocol.GateSettingList;
                // A null list leaves the gate view model null. A list with no matching entry still
                // creates a view model and passes a null setting to it. SingleOrDefault throws if
                // more than one gate targets the same link.
                if (gateSettingList != null)
                {
                    var gateSetting = gateSettingList.SingleOrDefault(item => item.TargetNodeType == NodeType.Link && item.TargetNode == linkSetting.Name);
                    gateViewModel = new GateSettingViewModel();
                    gateViewModel.Initialize(protocol, gateSetting);
                }

                //測定対象一覧VM
                FeatureListViewModel featureViewModel = null;
                //測定対象一覧
                var featureSettingList = protocol.ImagingAnalysisProtocol.FeatureSettingList;
                // Same lookup rule as for gates, matching the link node type and link name. The
                // feature view model also receives the metadata channels.
                if (featureSettingList != null)
                {
                    var featureSetting = featureSettingList.SingleOrDefault(item => item.TargetNodeType == NodeType.Link && item.TargetNode == linkSetting.Name);
                    featureViewModel = new FeatureListViewModel();
                    featureViewModel.Initialize(protocol, featureSetting, metaChannel);
                }

                //オブジェクト追跡設定VM
                TrackingParameterViewModel trackingParameterViewModel = null;
                //オブジェクト追跡設定一覧
                var trackingSettingList = protocol.ImagingAnalysisProtocol.ObjectTrackingSettingList;
                // Same lookup rule again. Tracking initialization receives both the matched
                // setting, which may be null, and the link setting itself.
                if (trackingSettingList != null)
                {
                    var targetSetting = trackingSettingList.SingleOrDefault(item => item.TargetNodeType == NodeType.Link && item.TargetNode == linkSetting.Name);
                    trackingParameterViewModel = new TrackingParameterViewModel();
                    trackingParameterViewModel.Initialize(targetSetting, linkSetting);
                }              

                //グループを結合設定リストに追加
                var linkViewGroup = new LinkViewGroup
                {
                    IsOpend = isOpend,
                    LinkSettingViewModel = linkSettingViewModel,
                    GateViewModel = gateViewModel,
                    FeatureViewModel = featureViewModel,
                    TrackingParameterViewModel = trackingParameterViewModel,                   
                };

                // The expansion state read above is set into the new group here, so the view opens
                // it as before.
                ret.Add(linkViewGroup);
            }

            return ret;
        }
        #endregion





    }
}
