/*
 * Shows the analysis part of a data detail panel. Set loads an analysis result file from a folder,
 * the protocol file that result points to and the analysis well list from a region database in the
 * same folder, then passes the protocol to the child view models. Protocol settings are shown as
 * tabs in AnalysisProtocolTabViewModel. Per-link entries are inserted in front of a
 * Detect/Tracking entry that this class keeps last. Before each reload the link entries are
 * removed and rebuilt, and a flag stops index tracking during the rebuild, so the tab the user had
 * chosen can be restored afterwards. A load failure empties the child views and replaces the data
 * area with an error message.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using Welbetor.LS.PF.ControlLibrary;
using Welbetor.LS.PFAnalysis.Model;
using Welbetor.LS.PFAnalysis.Provider;
using Welbetor.LS.PFAnalysis.Region;
using Welbetor.LS.PFData.MetaData;
using Channel = Welbetor.LS.PFData.MetaData.Channel;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    /// <summary>メタデータ詳細パネル内のAnalysisに関する情報を表示するコントロールのViewModelクラス。</summary>
    public class AnalysisDataDetailControlViewModel : ViewModelBase
    {
        /// <summary>AccountProviderを取得する。</summary>
        public AccountProvider AccountProvider
        { get { return AppProvider.Current.AccountProvider; } }

        /// <summary>SettingProviderを取得する。</summary>
        public SettingProvider SettingProvider
        { get { return AppProvider.Current.SettingProvider; } }

        /// <summary>StatusProviderを取得する。</summary>
        public SoftwareStatusProvider StatusProvider
        { get { return AppProvider.Current.StatusProvider; } }

        /// <summary>Loggerを取得する。</summary>
        public LogProvider Logger
        { get { return AppProvider.Current.Logger; } }

        /// <summary>WindowItemProviderを取得する。</summary>
        public WindowItemProvider WindowItemProvider
        { get { return AppProvider.Current.WindowItem; } }

        /// <summary>
        /// While false, AnalysisProtocolTabSelectedIndex stops copying the selection into
        /// tempAnalysisTabIndex and tempIsDetectTab. Index changes made while Set or ResetMetaItems
        /// rebuild the tabs therefore don't replace the tab the user had chosen.
        /// </summary>
        private bool canUpdateTempAnalysisTabInfo = true;
        /// <summary>
        /// Last tab index recorded while tracking was on. Set restores it only if it still falls
        /// before the Detect tab.
        /// </summary>
        private int tempAnalysisTabIndex;
        /// <summary>
        /// True if the last tracked selection was the Detect tab. Set then reselects the Detect tab
        /// at its new index, even when the number of link tabs changed.
        /// </summary>
        private bool tempIsDetectTab;

        /// <summary>AnalysisDataDetailControlViewModelの新しいインスタンスを初期化する。</summary>
        public AnalysisDataDetailControlViewModel()
        {
            // The single Detect/Tracking entry. ResetLinkAnalysisProtocolTabViewModel keeps it,
            // because its first item is a DetectListViewModel, and SetLinkAndFeatureTab inserts in
            // front of it. It therefore stays at Count - 1, where DetectTabIndex,
            // DetectListViewModel and TrackingListViewModel look for it.
            AnalysisProtocolTabViewModel.Add(new List<ViewModelBase>() { new DetectListViewModel(), new TrackingListViewModel() });
        }

        private string path;
        /// <summary>同梱されたAnalysisデータのフォルダパスを取得する。</summary>
        public string Path
        {
            get { return path; }
            private set
            {
                path = value;
                RaisePropertyChanged("Path");
                // VisibleAnalysisData is derived from path alone, so it is raised here for bound
                // controls to update; a null path collapses the whole analysis area.
                RaisePropertyChanged("VisibleAnalysisData");
            }
        }

        /// <summary>表示するAnalysisの解析結果ファイル名を取得する。</summary>
        private string analysisResultName;
        public string AnalysisResultName
        {
            get { return analysisResultName; }
            private set
            {
                analysisResultName = value;
                RaisePropertyChanged("AnalysisResultName");
            }
        }

        private string errorMessage;
        /// <summary>Analysisの情報に関するエラーメッセージを取得または設定する。</summary>
        public string ErrorMessage
        {
            get { return errorMessage; }
            set
            {
                errorMessage = value;
                RaisePropertyChanged("ErrorMessage");
                // Both visibilities are derived from errorMessage: a non-null message hides the
                // data and shows the error, and null does the reverse.
                RaisePropertyChanged("VisibleData");
                RaisePropertyChanged("VisibleError");
            }
        }

        /// <summary>Analysisデータのコントロールの表示状態を取得する。</summary>
        public Visibility VisibleAnalysisData
        {
            get
            {
                if (path is null)
                { return Visibility.Collapsed; }
                else
                { return Visibility.Visible; }
            }
        }

        /// <summary>Analysisの情報のコントロールの表示状態を取得する。</summary>
        public Visibility VisibleData
        {
            get
            {
                if (errorMessage != null)
                { return Visibility.Collapsed; }
                else
                { return Visibility.Visible; }
            }
        }

        /// <summary>Analysisの情報に関するエラーメッセージのコントロールの表示状態を取得する。</summary>
        public Visibility VisibleError
        {
            get
            {
                if (errorMessage is null)
                { return Visibility.Collapsed; }
                else
                { return Visibility.Visible; }
            }
        }

        private AnalysisResultViewModel analysisResultViewModel = new AnalysisResultViewModel();
        /// <summary>Analysisの解析結果情報を取得する。</summary>
        public AnalysisResultViewModel AnalysisResultViewModel
        {
            get { return analysisResultViewModel; }
            set
            {
                analysisResultViewModel = value;
                RaisePropertyChanged("AnalysisResultViewModel");
            }
        }

        private AnalysisProtocol protocol;
        /// <summary>解析プロトコル情報を取得する。</summary>
        public AnalysisProtocol Protocol
        {
            get { return protocol; }
            set
            {
                protocol = value;
                RaisePropertyChanged("Protocol");
            }
        }

        private List<PointInt> analysisWellList;
        /// <summary>解析に用いたUnitウェルのリストを取得する。</summary>
        public List<PointInt> AnalysisWellList
        {
            get { return analysisWellList; }
            set
            {
                analysisWellList = value;
                RaisePropertyChanged("AnalysisWellList");
            }
        }

        private AnalysisDimensionViewModel analysisDimensionViewModel = new AnalysisDimensionViewModel();
        /// <summary>解析に用いた撮影画像の次元情報を取得する。</summary>
        public AnalysisDimensionViewModel AnalysisDimensionViewModel
        {
            get { return analysisDimensionViewModel; }
            set
            {
                analysisDimensionViewModel = value;
                RaisePropertyChanged("AnalysisDimensionViewModel");
            }
        }

        private AnalysisFieldTypeViewModel analysisFieldTypeViewModel = new AnalysisFieldTypeViewModel()
        { BorderBrush = System.Windows.Media.Brushes.Transparent };
        /// <summary>解析に用いた撮影画像のフィールド情報を取得する。</summary>
        public AnalysisFieldTypeViewModel AnalysisFieldTypeViewModel
        {
            get { return analysisFieldTypeViewModel; }
            set
            {
                analysisFieldTypeViewModel = value;
                RaisePropertyChanged("AnalysisFieldTypeViewModel");
            }
        }

        private TimeRegistrationViewModel timeRegistrationViewModel = new TimeRegistrationViewModel()
        { BorderBrush = System.Windows.Media.Brushes.Transparent, FontSize = 14 };
        /// <summary>解析に用いた撮影画像の時間軸の方向情報を取得する。</summary>
        public TimeRegistrationViewModel TimeRegistrationViewModel
        {
            get { return timeRegistrationViewModel; }
            set
            {
                timeRegistrationViewModel = value;
                RaisePropertyChanged("TimeRegistrationViewModel");
            }
        }

        private int analysisProtocolTabSelectedIndex;
        /// <summary>解析プロトコルの表示対象のタブのインデックスを取得または設定する。</summary>
        public int AnalysisProtocolTabSelectedIndex
        {
            get { return analysisProtocolTabSelectedIndex; }
            set
            {
                analysisProtocolTabSelectedIndex = value;

                // Tracking is skipped while the tabs are rebuilt, but the new index is still
                // stored and raised so the view follows it.
                if (canUpdateTempAnalysisTabInfo)
                {
                    tempAnalysisTabIndex = analysisProtocolTabSelectedIndex;
                    // Example: with two links the tabs are Link, Feature, Link, Feature, Detect,
                    // so DetectTabIndex is 4 and selecting index 4 marks the Detect tab.
                    tempIsDetectTab = (DetectTabIndex == analysisProtocolTabSelectedIndex);
                }

                RaisePropertyChanged("AnalysisProtocolTabSelectedIndex");
            }
        }

        private ObservableCollection<List<ViewModelBase>> analysisProtocolTabViewModel = new ObservableCollection<List<ViewModelBase>>();
        /// <summary>解析プロトコルのタブ情報を取得または設定する。</summary>
        public ObservableCollection<List<ViewModelBase>> AnalysisProtocolTabViewModel
        {
            get { return analysisProtocolTabViewModel; }
            set
            {
                analysisProtocolTabViewModel = value;
                RaisePropertyChanged("AnalysisProtocolTabViewModel");

                RaisePropertyChanged("MachineLearningListViewModel");
                // DetectListViewModel is read out of the collection, so a new collection must also
                // re-raise it.
                RaisePropertyChanged("DetectListViewModel");
            }
        }

        /// <summary>Detectのタブのインデックスを取得する。</summary>
        public int DetectTabIndex
        { get { return analysisProtocolTabViewModel.Count - 1; } }

        /// <summary>解析プロトコルのDetectリストのViewModelクラスを取得する。</summary>
        public DetectListViewModel DetectListViewModel
        { get { return AnalysisProtocolTabViewModel[DetectTabIndex][0] as DetectListViewModel; } }

        /// <summary>解析プロトコルのTrackingリストのViewModelクラスを取得する。</summary>
        public TrackingListViewModel TrackingListViewModel
        { get { return AnalysisProtocolTabViewModel[DetectTabIndex][1] as TrackingListViewModel; } }

        /// <summary>Linkの情報を解析プロトコルのタブ表示対象として設定する。</summary>
        /// <param name="protocol">解析プロトコル情報。</param>
        /// <param name="metaChannel">チャンネル情報。</param>
        /// <param name="targetList">解析プロトコルのタブ情報。</param>
        public static void SetLinkAndFeatureTab(AnalysisProtocol protocol, List<Channel> metaChannel, ObservableCollection<List<ViewModelBase>> targetList)
        {
            // Without link settings nothing is inserted and only the Detect/Tracking tab remains.
            if (protocol.ImagingAnalysisProtocol.ObjectLinkSettingList != null)
            {
                // index counts insert positions from the front. For links A and B the list becomes
                // A with its gate, A's features, B with its gate, B's features, then the entries
                // already present, which keeps the Detect tab last.
                int index = 0;
                foreach (var linkSetting in protocol.ImagingAnalysisProtocol.ObjectLinkSettingList)
                {
                    // LinkSetting Setup
                    var linkSettingViewModel = new LinkSettingViewModel() { NameVisiblity = Visibility.Collapsed };
                    linkSettingViewModel.Initialize(protocol, linkSetting);

                    // GateSetting Setup
                    GateSettingViewModel gateSettingViewModel = null;
                    // When GateSettingList is null, the gate slot of the tab stays null next to
                    // the link view model.
                    if (protocol.ImagingAnalysisProtocol.GateSettingList != null)
                    {
                        // SingleOrDefault gives null when no gate targets this link by name and
                        // throws when more than one does; a null setting is passed to Initialize
                        // as is.
                        var gateSetting = protocol.ImagingAnalysisProtocol.GateSettingList.SingleOrDefault(item => item.TargetNodeType == NodeType.Link && item.TargetNode == linkSetting.Name);
                        gateSettingViewModel = new GateSettingViewModel();
                        gateSettingViewModel.Initialize(protocol, gateSetting);
                    }
                    targetList.Insert(index, new List<ViewModelBase>() { linkSettingViewModel, gateSettingViewModel });
                    index++;

                    // FeatureList Setup
                    FeatureListViewModel featureSettingViewModel = null;
                    if (protocol.ImagingAnalysisProtocol.FeatureSettingList != null)
                    {
                        // Features are matched to the link the same way as gates, by NodeType.Link
                        // and the link's name.
                        var featureSetting = protocol.ImagingAnalysisProtocol.FeatureSettingList.SingleOrDefault(item => item.TargetNodeType == NodeType.Link && item.TargetNode == linkSetting.Name);
                        featureSettingViewModel = new FeatureListViewModel();
                        featureSettingViewModel.Initialize(protocol, featureSetting, metaChannel);
                    }
                    // If FeatureSettingList is null this entry holds only null, and
                    // ResetLinkAnalysisProtocolTabViewModel removes it on its next run through its
                    // null check.
                    targetList.Insert(index, new List<ViewModelBase>() { featureSettingViewModel });
                    index++;
                }
            }
        }

        /// <summary>AnalysisResult通知により、表示対象の情報を設定する。</summary>
        public void Set(string path, string analysisResultName, Func<int, List<Channel>> getMetaChannelListFunc, bool isUpdateView)
        {
            Path = path;
            AnalysisResultName = analysisResultName;
            // Clearing the error first shows the data area; it is set again below only if loading
            // fails.
            ErrorMessage = null;

            // When path is null or isUpdateView is false, the else branch only clears the child
            // views. Path and AnalysisResultName keep the new values, and Protocol and
            // AnalysisWellList keep their previous ones.
            if (path != null && isUpdateView)
            {
                // AccessMetaData reads the path and analysisResultName fields, so it must run
                // after they are set above.
                var readMetaError = AccessMetaData();
                if (!readMetaError.Item1)
                {
                    // On failure the child views are emptied first, then the message hides them.
                    ResetMetaItems();
                    ErrorMessage = readMetaError.Item2;
                    return;
                }

                // Analysis情報の更新
                canUpdateTempAnalysisTabInfo = false;

                // Old link tabs must go before new ones are inserted at the front, or tabs of the
                // previous protocol would stay behind the new ones.
                ResetLinkAnalysisProtocolTabViewModel();
                var channelSetting = Protocol is null ? null : Protocol.ChannelSetting;
                AnalysisDimensionViewModel.Initialize(channelSetting);
                AnalysisFieldTypeViewModel.Initialize(channelSetting);
                TimeRegistrationViewModel.Initialize(channelSetting);

                // Protocol is non-null here because AccessMetaData reports failure when it is
                // null. The callback supplies the channels of the protocol's measurement block,
                // and that list goes unchanged to the Detect view and every feature tab.
                var metaChannel = getMetaChannelListFunc(Protocol.AnalysisRangeSetting.MeasurementBlockIndex);
                DetectListViewModel.Initialize(Protocol, metaChannel);
                TrackingListViewModel.Initialize(Protocol);

                // Inserting link tabs after Detect/Tracking are initialized keeps the Detect entry
                // last, so DetectTabIndex grows by two per link.
                SetLinkAndFeatureTab(Protocol, metaChannel, AnalysisProtocolTabViewModel);

                canUpdateTempAnalysisTabInfo = true;

                if (AnalysisProtocolTabViewModel.Count > 0)
                {
                    if (tempIsDetectTab)
                    {
                        // The Detect tab moves when the link count changes; with one link
                        // DetectTabIndex is 2, with three it is 6.
                        AnalysisProtocolTabSelectedIndex = DetectTabIndex;
                    }
                    else
                    {
                        // Example: tab 3 of five (two links) was chosen and the new protocol has
                        // one link, so DetectTabIndex is 2. Because 3 is not below 2, tab 0 is
                        // selected; a remembered tab 1 would be kept.
                        AnalysisProtocolTabSelectedIndex = (tempAnalysisTabIndex < DetectTabIndex) ? tempAnalysisTabIndex : 0;
                    }
                }
            }
            else
            {
                // Analysis情報の初期化
                ResetMetaItems();
            }
        }

        /// <summary>Analysis情報表示の初期化を行う。</summary>
        public void Reset()
        {
            Path = null;
            AnalysisResultName = null;
            Protocol = null;
            AnalysisWellList = null;
            // Unlike Set, Reset also clears Protocol and AnalysisWellList, and the null Path
            // collapses the whole analysis area.
            ErrorMessage = null;
            ResetMetaItems();
        }

        /// <summary>Analysis情報表示の初期化を行う。</summary>
        private void ResetMetaItems()
        {
            // Analysis情報の初期化
            canUpdateTempAnalysisTabInfo = false;
            // Null makes each child show no settings. Tracking is off, so removing the link tabs
            // below doesn't replace the remembered tab.
            AnalysisDimensionViewModel.Initialize(null);
            AnalysisFieldTypeViewModel.Initialize(null);
            TimeRegistrationViewModel.Initialize(null);

            ResetLinkAnalysisProtocolTabViewModel();
            DetectListViewModel.Initialize(null, null);
            TrackingListViewModel.Initialize(null);

            canUpdateTempAnalysisTabInfo = true;
        }

        /// <summary>Linkに関する解析プロトコルのタブのビューモデルを初期化する。</summary>
        private void ResetLinkAnalysisProtocolTabViewModel()
        {
            // ToArray takes a snapshot, so entries can be removed from the ObservableCollection
            // while looping.
            foreach (var targetTabModels in AnalysisProtocolTabViewModel.ToArray())
            {
                // The type checks are exact, so subclasses of these view models would stay. Empty
                // entries and entries led by null, such as a feature tab built without a
                // FeatureSettingList, are removed too.
                if (targetTabModels.Count == 0 ||
                    targetTabModels[0] == null ||
                    targetTabModels[0].GetType() == typeof(LinkSettingViewModel) ||
                    targetTabModels[0].GetType() == typeof(GateSettingViewModel) ||
                    targetTabModels[0].GetType() == typeof(FeatureListViewModel))
                {
                    AnalysisProtocolTabViewModel.Remove(targetTabModels);
                }
            }
        }

        /// <summary>解析プロトコルのロード及びプロパティ情報をロードする。</summary>
        /// <returns>エラーのを示すフラグを第1引数に、エラーメッセージを第2引数にした結果を返す。</returns>
        private Tuple<bool, string> AccessMetaData()
        {
            // The result is (success, message); when several steps fail, the message is that of
            // the last failing step.
            bool isSuccess = true;
            string errorMessage = null;

            // AnalysisResult
            try
            {
                AnalysisResultViewModel.Result = AnalysisResult.Load(System.IO.Path.Combine(path, analysisResultName));
            }
            catch (Exception ex)
            {
                isSuccess = false;
                errorMessage = "AnalysisResult load error";
                Logger.Write(this, AlarmInfoDictionary.GetLogObject(LogDefineEnum.ANALYSIS_RESULT_LOAD_ERROR, ex));
                // Returns at once because the protocol path below is read from the loaded result,
                // so nothing else can be found without it.
                return new Tuple<bool, string>(isSuccess, errorMessage);
            }

            // Protocol
            Exception protocolException = null;
            // The protocol path is relative to the analysis folder. A protocol failure is recorded
            // but loading goes on to the well list, and this failure is not logged, unlike the
            // other two.
            Protocol = ProtocolProvider.Load(System.IO.Path.Combine(path, AnalysisResultViewModel.Result.ResultInfo.ProtocolPath.Value), out protocolException);
            if (Protocol is null || protocolException != null)
            {
                isSuccess = false;
                errorMessage = "Protocol load error";
            }

            // RegionDB
            RegionDB regionDB = null;
            try
            {
                // Region.rdb is looked for in the same folder. The database is opened only to read
                // the well list and is disposed in finally, even when that read throws.
                regionDB = RegionDB.Open(System.IO.Path.Combine(path, "Region.rdb"));
                AnalysisWellList = regionDB.GetAnalysisWellList();
            }
            catch (Exception ex)
            {
                isSuccess = false;
                // This message replaces a protocol error message set above.
                errorMessage = "RegionDB load or access error";
                Logger.Write(this, AlarmInfoDictionary.GetLogObject(LogDefineEnum.REGIONDB_LOAD_ERROR, ex));
            }
            finally
            {
                if (regionDB != null)
                {
                    regionDB.Dispose();
                }
            }

            return new Tuple<bool, string>(isSuccess, errorMessage);
        }
    }
}
