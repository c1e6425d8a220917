/*
 * Builds the list of item view models for a protocol's object detection settings, one item per
 * ObjectDetectSetting in the protocol's order. Each item is flagged IsLinkData when its setting's
 * Name appears in ProtocolProvider's linked detect list, and gets a reference channel resolved
 * against the supplied channel metadata. Initialize must run first, because UpdateChannel later
 * recomputes channels from the protocol and channel list that Initialize stored.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Welbetor.LS.PF.ControlLibrary;
using Welbetor.LS.PFAnalysis.Model;
using Welbetor.LS.PFAnalysis.Provider;
using Welbetor.LS.PFData.MetaData;
using Welbetor.LS.PF.ModelCommon;
using Welbetor.LS.PFLibrary.Common;
using System;
using Channel = Welbetor.LS.PFData.MetaData.Channel;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows {
    /// <summary>
    /// DetectList画面のViewModelクラス
    /// </summary>
    public class DetectListViewModel : ViewModelBase {
        #region Property
        /// <summary>
        /// プロトコル
        /// </summary>
        private AnalysisProtocol protocol;
        /// <summary>
        /// Setting Protocol alone does not rebuild DetectList; only Initialize does.
        /// </summary>
        public AnalysisProtocol Protocol {
            get {
                return this.protocol;
            }
            set {
                this.protocol = value;
                RaisePropertyChanged("Protocol");
            }
        }
        /// <summary>
        /// Channel情報のリスト
        /// </summary>
        private List<Channel> metaChannelList;
        public List<Channel> MetaChannelList {
            get {
                return this.metaChannelList;
            }
            set {
                this.metaChannelList = value;
                RaisePropertyChanged("MetaChannelList");
            }
        }
        /// <summary>
        /// DetectListにリストされるObjectDetectSettingのリスト
        /// </summary>
        private ObservableCollection<DetectListItemViewModel> detectList = new ObservableCollection<DetectListItemViewModel>();
        /// <summary>
        /// DetectListにリストされるObjectDetectSettingのリストを取得/設定します。
        /// </summary>
        public ObservableCollection<DetectListItemViewModel> DetectList {
            get { return detectList; }
            set {
                detectList = value;
                RaisePropertyChanged("DetectList");
            }
        }
        #endregion

        #region Public Method
        /// <summary>
        /// 初期化
        /// </summary>
        /// <param name="protocol">プロトコル</param>
        /// <param name="metaChannelList">Channel情報のリスト</param>
        public void Initialize(AnalysisProtocol protocol, List<Channel> metaChannelList) {
            Protocol = protocol;
            MetaChannelList = metaChannelList;
            // The existing collection is cleared rather than replaced, so views bound to
            // DetectList keep the same instance.
            detectList.Clear();

            // A null protocol, a null channel list or an empty one leaves DetectList empty, while
            // Protocol and MetaChannelList still take the given values.
            if (protocol == null || metaChannelList == null || metaChannelList.Count == 0) {
                return;
            }


            // Setting names returned for the imaging protocol; an item's IsLinkData is true when
            // its setting's Name is in this list.
            List<string> linkedDetectlist = ProtocolProvider.GetLinkedObjectDetectList(protocol.ImagingAnalysisProtocol);

            // DetectListItemViewModelを生成し、DetectListに追加する
            foreach (ObjectDetectSetting setting in protocol.ImagingAnalysisProtocol.ObjectDetectSettingList) {
                DetectListItemViewModel myModel = new DetectListItemViewModel() {
                    Source = setting,
                    IsLinkData = linkedDetectlist.Contains(setting.Name),
                    Channel = ProtocolProvider.GetRefChannel(setting, protocol, metaChannelList)
                };

                detectList.Add(myModel);
            }

            // IsLinkDataを更新する
            UpdateIsLinkData();
        }

        public void UpdateChannel() {
            if(detectList == null) {
                return;
            }

            foreach(DetectListItemViewModel item in detectList) {
                // Recomputes each item's channel from the protocol and channel list stored by
                // Initialize; items are neither added nor removed.
                item.Channel = ProtocolProvider.GetRefChannel(item.Source, protocol, metaChannelList);
            }
        }

        /// <summary>
        /// Linkデータの更新
        /// </summary>
        public void UpdateIsLinkData() {
            if (protocol == null || metaChannelList == null || metaChannelList.Count == 0 || detectList == null) {
                return;
            }
        }
        #endregion
    }
}
