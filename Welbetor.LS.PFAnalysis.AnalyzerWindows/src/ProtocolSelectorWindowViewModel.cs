/*
 * Backs a dialog that lists protocol files in one tab per folder group, loads those tabs on a
 * thread-pool thread, and rebuilds detail view models for whichever protocol is selected.
 * Initialize creates the tabs and subscribes to each tab's SelectedItem event. Both that event and
 * a change of SelectedTab run UpdateDetailsViewModel, which refreshes the link-and-feature tabs,
 * tracking list and channel list and keeps the inner tab index across protocols. The delete
 * command removes unlocked selected protocols from disk and from the current tab's lists. Dispose
 * sets a stop flag, waits while the loader is busy, then detaches and disposes every tab.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using GalaSoft.MvvmLight.CommandWpf;
using Welbetor.LS.PF.ControlLibrary;
using Welbetor.LS.PF.ModelCommon;
using Welbetor.LS.PFAnalysis.Model;
using Welbetor.LS.PFAnalysis.Provider;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    /// <summary>
    /// ProtocolSelectorWindowのViewModel
    /// </summary>
    public class ProtocolSelectorWindowViewModel : ViewModelBase, IDisposable
    {
        /// <summary>
        /// 読み込み中か
        /// </summary>
        private bool isBusy;
        /// <summary>
        /// 破棄済みか
        /// </summary>
        private bool isDisposed;
        /// <summary>
        /// 停止指令があったか
        /// </summary>
        private bool isStop;

        /// <summary>
        /// TemporaryLinkAndFeatureTabSelectedIndex
        /// </summary>
        private int tempLinkAndFeatureTabSelectedIndex = 0;

        /// <summary>
        /// TemporaryLinkAndFeatureTabSelectedIndexを更新できるか
        /// </summary>
        private bool canUpdateTempLinkAndFeatureTabInfo = true;

        /// <summary>
        /// タイトル名
        /// </summary>
        private string title = "Load Protocol";
        /// <summary>
        /// OKボタンの表示名
        /// </summary>
        private string okButtonStr = "Load";

        /// <summary>
        /// SelectedProtocolPath
        /// </summary>
        private string selectedProtocolPath;

        /// <summary>
        /// FolderList
        /// </summary>
        private ObservableCollection<ProtocolSelectorTabItemViewModel> folderList = new ObservableCollection<ProtocolSelectorTabItemViewModel>();

        /// <summary>
        /// SelectedTab
        /// </summary>
        private ProtocolSelectorTabItemViewModel selectedTab;

        /// <summary>
        /// TrackingViewModelList
        /// </summary>
        private TrackingListViewModel trackingViewModelList;

        /// <summary>
        /// ChAndMLChannelList
        /// </summary>
        private List<Tuple<int, string, string, object>> chAndMLChannelList;

        /// <summary>
        /// LinkAndFeatureTabViewModel
        /// </summary>
        private ObservableCollection<List<ViewModelBase>> linkAndFeatureTabViewModel;
        /// <summary>
        /// LinkAndFeatureTabSelectedIndex
        /// </summary>
        private int linkAndFeatureTabSelectedIndex;

        /// <summary>
        /// NextCommand
        /// </summary>
        private Tuple<string, ICommand> nextCommand;
        /// <summary>
        /// NextCommandList
        /// </summary>
        private List<Tuple<string, ICommand>> nextCommandList;
        /// <summary>
        /// SelectedNextCommand
        /// </summary>
        private Tuple<string, ICommand> selectedNextCommand;
        /// <summary>
        /// IsClickNext
        /// </summary>
        private bool isClickNext;

        /// <summary>
        /// DeleteSettingCommand
        /// </summary>
        private RelayCommand deleteSettingCommand;

        /// <summary>
        /// VisibleDeleteButton
        /// </summary>
        private bool visibleDeleteButton = true;

        /// <summary>
        /// Builds a dialog view model with the four standard tabs and selects the first one. No
        /// files are read here, so the caller still has to call LoadFiles.
        /// </summary>
        public static ProtocolSelectorWindowViewModel GetDefaultViewModel()
        {
            var vm = new ProtocolSelectorWindowViewModel();
            // Each entry is a tab header, that tab's folders paired with a flag, and the display
            // mode. User and All Users show a list with the flag false. Application and Template
            // show images with the flag true.
            var checkFolderList = new List<Tuple<string, List<Tuple<string, bool>>, ProtocolSelectorTabItemViewModel.ViewModeType>>
            {
                new Tuple<string, List<Tuple<string, bool>>, ProtocolSelectorTabItemViewModel.ViewModeType>("User",
                    new List<Tuple<string, bool>> { new Tuple<string, bool>(FolderUtil.UserProtocol, false) },
                    ProtocolSelectorTabItemViewModel.ViewModeType.List),
                new Tuple<string, List<Tuple<string, bool>>, ProtocolSelectorTabItemViewModel.ViewModeType>("All Users",
                    new List<Tuple<string, bool>> { new Tuple<string, bool>(FolderUtil.ShareProtocol, false) },
                    ProtocolSelectorTabItemViewModel.ViewModeType.List),
                new Tuple<string, List<Tuple<string, bool>>, ProtocolSelectorTabItemViewModel.ViewModeType>("Application",
                    new List<Tuple<string, bool>> { new Tuple<string, bool>(FolderUtil.SystemApplicationProtocol, true)},
                    ProtocolSelectorTabItemViewModel.ViewModeType.Image),
                new Tuple<string, List<Tuple<string, bool>>, ProtocolSelectorTabItemViewModel.ViewModeType>("Template",
                    new List<Tuple<string, bool>> { new Tuple<string, bool>(FolderUtil.SystemTemplateProtocol, true)},
                    ProtocolSelectorTabItemViewModel.ViewModeType.Image),
            };
            // Initialize adds the tabs in list order, so the User tab becomes SelectedTab.
            vm.Initialize(checkFolderList);
            return vm;
        }

        /// <summary>
        /// ログ出力用
        /// </summary>
        public LogProvider Logger
        {
            get { return AppProvider.Current.Logger; }
        }

        /// <summary>
        /// ウィンドウのタイトル
        /// </summary>
        public string Title
        {
            get
            {
                return this.title;
            }
            set
            {
                this.title = value;
                RaisePropertyChanged("Title");
            }
        }

        /// <summary>
        /// OKボタンの表示名
        /// </summary>
        public string OKButtonStr
        {
            get
            {
                return this.okButtonStr;
            }
            set
            {
                this.okButtonStr = value;
                RaisePropertyChanged("OKButtonStr");
            }
        }


        /// <summary>
        /// プロトコルパス
        /// </summary>
        public string SelectedProtocolPath
        {
            get
            {
                return this.selectedProtocolPath;
            }
            set
            {
                this.selectedProtocolPath = value;
                RaisePropertyChanged("SelectedProtocolPath");
            }
        }

        /// <summary>
        /// タブに相当するディレクトリリスト
        /// </summary>
        public ObservableCollection<ProtocolSelectorTabItemViewModel> FolderList
        {
            get
            {
                return this.folderList;
            }
            set
            {
                this.folderList = value;
                RaisePropertyChanged("FolderList");
            }
        }

        /// <summary>
        /// SelectedTab
        /// </summary>
        public ProtocolSelectorTabItemViewModel SelectedTab
        {
            get
            {
                return this.selectedTab;
            }
            set
            {
                this.selectedTab = value;
                // Every property computed from the selected tab is announced here because none of
                // them has its own backing field. The getters of ViewMode, SelectedProtocol,
                // IsSelectedItem, ObjectDetectSettingList and Description all read through
                // selectedTab.
                RaisePropertyChanged("SelectedTab");
                RaisePropertyChanged("ViewMode");
                RaisePropertyChanged("SelectedProtocol");
                RaisePropertyChanged("IsSelectedItem");
                RaisePropertyChanged("ObjectDetectSettingList");
                RaisePropertyChanged("LinkAndFeatureTabViewModel");
                RaisePropertyChanged("Description");
                // Rebuilds or clears the detail view models for the new tab's current protocol. A
                // tab with no selected protocol clears them.
                this.UpdateDetailsViewModel();
                // Applied after the rebuild. When a protocol item is selected but its Protocol
                // object is null, ResetDetailsViewModel has just cleared the path, and this
                // assignment sets it back to the item's file path.
                SelectedProtocolPath = SelectedProtocol != null ? SelectedProtocol.ProtocolFilePath : null;
            }
        }

        /// <summary>
        /// 削除ボタンの表示可否
        /// </summary>
        public bool VisibleDeleteButton
        {
            get
            {
                return this.visibleDeleteButton;
            }
            set
            {
                this.visibleDeleteButton = value;
                RaisePropertyChanged("VisibleDeleteButton");
            }
        }

        /// <summary>
        /// ViewMode
        /// </summary>
        public ProtocolSelectorTabItemViewModel.ViewModeType ViewMode
        {
            get
            {
                // Falls back to Image when no tab is selected, the same mode the two system tabs
                // use.
                return this.selectedTab == null ? ProtocolSelectorTabItemViewModel.ViewModeType.Image : this.selectedTab.ViewMode;
            }
        }

        /// <summary>
        /// SelectedProtocol
        /// </summary>
        public ProtocolSelectorItemViewModel SelectedProtocol
        {
            get
            {
                return this.selectedTab == null ? null : this.selectedTab.SelectedProtocol;
            }
        }

        /// <summary>
        /// 何かを選択済みか
        /// </summary>
        public bool IsSelectedItem
        {
            get { return this.SelectedProtocol != null; }
        }

        /// <summary>
        /// TrackingViewModelList
        /// </summary>
        public TrackingListViewModel TrackingViewModelList
        {
            get
            {
                return trackingViewModelList;
            }
            set
            {
                trackingViewModelList = value;
                RaisePropertyChanged("TrackingViewModelList");
            }
        }

        /// <summary>
        /// ChAndMLChannelList
        /// </summary>
        public List<Tuple<int, string, string, object>> ChAndMLChannelList
        {
            get
            {
                return chAndMLChannelList;
            }
            set
            {
                chAndMLChannelList = value;
                RaisePropertyChanged("ChAndMLChannelList");
            }
        }

        /// <summary>
        /// 物体検出条件リスト
        /// </summary>
        public ObjectDetectSettingList ObjectDetectSettingList
        {
            get
            {
                // Reaches through the loaded protocol's imaging analysis settings. It returns null
                // only when nothing is selected, so a selected item must carry a non-null Protocol
                // when this is read.
                return SelectedProtocol == null ? null : SelectedProtocol.Protocol.ImagingAnalysisProtocol.ObjectDetectSettingList;
            }
        }

        /// <summary>
        /// LinkAndFeatureTabViewModel
        /// </summary>
        public ObservableCollection<List<ViewModelBase>> LinkAndFeatureTabViewModel
        {
            get
            {
                return this.linkAndFeatureTabViewModel;
            }
            set
            {
                this.linkAndFeatureTabViewModel = value;
                RaisePropertyChanged("LinkAndFeatureTabViewModel");
            }
        }

        /// <summary>
        /// LinkAndFeatureTabSelectedIndex
        /// </summary>
        public int LinkAndFeatureTabSelectedIndex
        {
            get
            {
                return this.linkAndFeatureTabSelectedIndex;
            }
            set
            {
                this.linkAndFeatureTabSelectedIndex = value;
                // The remembered index follows this property only while the flag is set. Writes
                // made while UpdateDetailsViewModel or ResetDetailsViewModel has cleared the flag
                // change the displayed index but keep the value remembered from the previous
                // protocol. UpdateDetailsViewModel later restores that value.
                if (canUpdateTempLinkAndFeatureTabInfo)
                {
                    tempLinkAndFeatureTabSelectedIndex = linkAndFeatureTabSelectedIndex;
                }
                RaisePropertyChanged("LinkAndFeatureTabSelectedIndex");
            }
        }

        /// <summary>
        /// 説明文
        /// </summary>
        public string Description
        {
            get
            {
                if (!IsSelectedItem)
                {
                    return null;
                }
                return SelectedProtocol.Description;
            }
        }

        /// <summary>
        /// NextCommand
        /// </summary>
        public Tuple<string, ICommand> NextCommand
        {
            get
            {
                return this.nextCommand;
            }
            set
            {
                this.nextCommand = value;
                RaisePropertyChanged("NextCommand");
                // 現在選ばれているものを下に流す
                this.SelectedNextCommand = value;
            }
        }

        /// <summary>
        /// NextCommandList
        /// </summary>
        public List<Tuple<string, ICommand>> NextCommandList
        {
            get
            {
                return this.nextCommandList;
            }
            set
            {
                this.nextCommandList = value;
                RaisePropertyChanged("NextCommandList");
            }
        }

        /// <summary>
        /// SelectedNextCommand
        /// </summary>
        public Tuple<string, ICommand> SelectedNextCommand
        {
            get
            {
                return this.selectedNextCommand;
            }
            set
            {
                this.selectedNextCommand = value;
                RaisePropertyChanged("SelectedNextCommand");
            }
        }

        /// <summary>
        /// IsClickNext
        /// </summary>
        public bool IsClickNext
        {
            get
            {
                return isClickNext;
            }
            set
            {
                isClickNext = value;
                RaisePropertyChanged("IsClickNext");
            }
        }

        /// <summary>
        /// 初期化処理
        /// </summary>
        /// <param name="checkFolderList">対象PATH/システムアプリかどうか（trueならユーザー設定から削除不可になる）</param>
        public void Initialize(List<Tuple<string, List<Tuple<string, bool>>, ProtocolSelectorTabItemViewModel.ViewModeType>> checkFolderList)
        {
            // プロトコル読み込みのコントロール
            foreach (var p in checkFolderList)
            {
                // Each tuple becomes one tab, in list order. Duplicate headers or paths are not
                // filtered out, and files are not loaded until LoadFiles runs.
                var vm = new ProtocolSelectorTabItemViewModel
                {
                    Header = p.Item1,
                    DirectoryList = p.Item2,
                    ViewMode = p.Item3,
                };
                // Dispose removes this handler again before disposing each tab.
                vm.SelectedItem += this.item_SelectedItem;
                this.FolderList.Add(vm);
            }
            // With an empty list no tab is selected, and every selection-based property stays
            // null.
            if (FolderList.Count > 0)
            {
                SelectedTab = FolderList.First();
            }
        }

        /// <summary>
        /// 読込処理
        /// </summary>
        public void LoadFiles()
        {
            this.isStop = false;
            // Dispose polls this flag until the worker thread finishes. Setting it before the
            // work item is queued means the flag is already true while the item waits to run.
            this.isBusy = true;
            // Tabs are loaded one after another, in FolderList order, on a single pool thread. The
            // stop and disposed flags are checked only between tabs, so stopping a tab that is
            // already loading depends on the StopLoading call Dispose makes on it.
            System.Threading.ThreadPool.QueueUserWorkItem(
                obj =>
                {
                    foreach (var item in this.FolderList)
                    {
                        if (this.isDisposed || this.isStop)
                        {
                            break;
                        }
                        item.LoadFiles();
                    }
                    // Cleared after the loop ends, whether it ran to completion or broke early.
                    // This is what releases the wait loop in Dispose.
                    this.isBusy = false;
                }
            );
        }

        /// <summary>
        /// フォルダ選択イベント
        /// </summary>
        private void item_SelectedItem()
        {
            // Runs when a tab reports a selection change, and rebuilds details from whichever tab
            // is currently selected. It does not raise LinkAndFeatureTabViewModel itself, because
            // that property's setter raises it during the rebuild.
            this.UpdateDetailsViewModel();
            RaisePropertyChanged("SelectedProtocol");
            RaisePropertyChanged("IsSelectedItem");
            RaisePropertyChanged("ObjectTrackingSettingList");
            RaisePropertyChanged("ObjectDetectSettingList");
            RaisePropertyChanged("Description");
        }

        /// <summary>
        /// プロトコルに対応したLinkAndFeatureTabViewModelを作成する
        ///  ※各StepのViewModelは保持していないため、2回目の作成の時と内容が異なることはない。
        ///    設定の有無だけが影響を与える可能性があるが、その辺りは各Stepでシールドする。
        /// </summary>
        private void UpdateDetailsViewModel()
        {
            // A selected item whose Protocol is null is treated like no selection, which clears
            // every detail view model.
            if (this.SelectedProtocol == null || this.SelectedProtocol.Protocol == null)
            {
                this.ResetDetailsViewModel();
                return;
            }

            // Cleared for the whole rebuild, so index changes made while the tab collection is
            // swapped do not overwrite the index remembered from the previous protocol.
            canUpdateTempLinkAndFeatureTabInfo = false;

            var selectedProtocol = this.SelectedProtocol.Protocol;

            // プロトコルパスの記録
            this.SelectedProtocolPath = this.SelectedProtocol.ProtocolFilePath;

            // LinkAndFeatureTabViewModel
            var listTab = new ObservableCollection<List<ViewModelBase>>();
            // SetLinkAndFeatureTab is handed a fresh empty collection. The collection is published
            // only afterwards, replacing the previous one as a whole.
            AnalysisDataDetailControlViewModel.SetLinkAndFeatureTab(selectedProtocol, null, listTab);
            this.LinkAndFeatureTabViewModel = listTab;

            // トラッキングリスト
            var trackingViewModelList = new TrackingListViewModel();
            trackingViewModelList.Initialize(selectedProtocol);
            this.TrackingViewModelList = trackingViewModelList;

            // The channel list comes from the protocol's channel settings, or from dummy entries
            // when the protocol has none.
            this.ChAndMLChannelList = this.GetChAndMLChannelList(selectedProtocol);

            // Re-enabled before the restore below, so the restored index is also recorded as the
            // new remembered index.
            canUpdateTempLinkAndFeatureTabInfo = true;

            if (this.LinkAndFeatureTabViewModel.Count > 0)
            {
                // Restores the remembered inner tab, clamped to the last tab. A remembered index
                // of 3 with two tabs gives 1; a remembered index of 1 with four tabs stays 1. With
                // no tabs the index is left as it was.
                this.LinkAndFeatureTabSelectedIndex = tempLinkAndFeatureTabSelectedIndex < this.LinkAndFeatureTabViewModel.Count ?
                                                      tempLinkAndFeatureTabSelectedIndex : this.LinkAndFeatureTabViewModel.Count - 1;
            }
        }

        /// <summary>
        /// 解析結果表示用ViewModelを非表示状態にする
        /// </summary>
        private void ResetDetailsViewModel()
        {
            // The flag is cleared around the reset, so nulling the tab collection leaves the
            // remembered index intact for the next protocol.
            canUpdateTempLinkAndFeatureTabInfo = false;
            this.SelectedProtocolPath = null;
            this.LinkAndFeatureTabViewModel = null;
            this.TrackingViewModelList = null;
            this.ChAndMLChannelList = null;
            canUpdateTempLinkAndFeatureTabInfo = true;
        }

        /// <summary>
        /// プロトコルに対応したChAndMLChannelListを作成する
        /// </summary>
        /// <param name="protocol">プロトコル</param>
        /// <returns>ChAndMLChannelList</returns>
        private List<Tuple<int, string, string, object>> GetChAndMLChannelList(AnalysisProtocol protocol)
        {
            // A null protocol gives a null list. A protocol without channel settings gets
            // placeholder entries, one per channel the analysis uses.
            if (protocol == null)
            {
                return null;
            }
            return protocol.ChannelSetting == null ? this.GetDummyChAndMLChannelList(protocol) : this.GetChAndMLChannelListFromProtocol(protocol);
        }

        /// <summary>
        /// プロトコル情報に一致したチャンネルがなかった時、プロトコルからダミーのチャンネル情報を作成する。
        /// </summary>
        /// <param name="protocol">プロトコル</param>
        /// <returns>ChAndMLChannelList</returns>
        private List<Tuple<int, string, string, object>> GetDummyChAndMLChannelList(AnalysisProtocol protocol)
        {
            var chAndMLChannelList = new List<Tuple<int, string, string, object>>();
            foreach (var number in ProtocolProvider.GetAnalysisUsedChannel(protocol))
            {
                // Each placeholder is (channel number, "Dummy", "---", null). The number is cast
                // to int, and the order follows the enumeration GetAnalysisUsedChannel returns.
                chAndMLChannelList.Add(new Tuple<int, string, string, object>((int)number, "Dummy", "---", null));
            }
            return chAndMLChannelList;
        }

        /// <summary>
        /// チャンネル設定リストから、ChAndMLChannelListを作成する
        /// </summary>
        /// <param name="protocol">プロトコル</param>
        /// <returns>ChAndMLChannelList</returns>
        private List<Tuple<int, string, string, object>> GetChAndMLChannelListFromProtocol(AnalysisProtocol protocol)
        {
            var chAndMLChannelList = new List<Tuple<int, string, string, object>>();
            foreach (Channel channel in protocol.ChannelSetting)
            {
                // Real entries carry the channel number, "Image", the channel's caption and the
                // Channel object itself as the fourth item. Dummy entries leave that fourth item
                // null.
                chAndMLChannelList.Add(new Tuple<int, string, string, object>(channel.Number, "Image", channel.Caption, channel));
            }
            return chAndMLChannelList;
        }

        /// <summary>
        /// プロトコルを削除する
        /// </summary>
        public ICommand DeleteSettingCommand
        {
            get
            {
                // Created once on first access and then reused, so every binding shares the same
                // command instance.
                if (null == this.deleteSettingCommand)
                {
                    // Can execute only when a tab is selected and at least one of its selected
                    // protocols is unlocked. A selection made up only of locked items leaves the
                    // command disabled.
                    this.deleteSettingCommand = new RelayCommand(
                        this.DeleteSettingCommand_Execute,
                        () => this.selectedTab != null && selectedTab.SelectedProtocolList.Count > 0 && selectedTab.SelectedProtocolList.Where(item => !item.IsLocked).Count() > 0
                    );
                }
                return this.deleteSettingCommand;
            }
        }

        /// <summary>
        /// プロトコルを削除時の実施処理
        /// </summary>
        private void DeleteSettingCommand_Execute()
        {
            // Materialized with ToList because the loop below removes items from
            // SelectedProtocolList, which a live Where over that list could not survive. Locked
            // items are skipped without a message.
            var deleteTargetList = selectedTab.SelectedProtocolList.Where(item => !item.IsLocked).ToList();

            var deleteMessage = new System.Text.StringBuilder();
            deleteMessage.Append("Delete ");
            // One target gives "Delete this protocol ?"; three give "Delete 3 protocols ?".
            deleteMessage.Append(deleteTargetList.Count > 1 ? deleteTargetList.Count + " protocols ?" : "this protocol ?");
            var messageBoxResult = System.Windows.MessageBox.Show(
                GetTargetWindow(this),
                deleteMessage.ToString(),
                "Delete Confirmation",
                System.Windows.MessageBoxButton.OKCancel, System.Windows.MessageBoxImage.Question);
            // Any result other than OK, including closing the box, deletes nothing.
            if (messageBoxResult != System.Windows.MessageBoxResult.OK)
            {
                return;
            }

            var errorMessage = new System.Text.StringBuilder();
            foreach (var protocol in deleteTargetList)
            {
                Logger.Write(this, new TraceLog() { ClassName = this.GetType().Name, MethodName = "DeleteSettingCommand_Execute", Information = "Delete Protocol: " + protocol.ProtocolFilePath });
                // Each protocol is handled on its own: a failure is recorded and the loop moves on
                // to the next one.
                try
                {
                    // ファイル削除
                    if (System.IO.File.Exists(protocol.ProtocolFilePath))
                    {
                        // A missing file is not an error; the item is still removed from the
                        // lists.
                        System.IO.File.Delete(protocol.ProtocolFilePath);
                    }

                    // リスト削除
                    selectedTab.TemplateList.Remove(protocol);
                    // The list removals come after File.Delete. If the deletion throws, the item
                    // stays in both lists and is not disposed.
                    selectedTab.SelectedProtocolList.Remove(protocol);

                    protocol.Dispose();
                }
                catch (Exception ex)
                {
                    // Failed protocols are collected by name, one per line, for a single summary
                    // message after the loop.
                    errorMessage.AppendLine("  - " + protocol.ProtocolName);
                    var handledException = AlarmInfoDictionary.GetLogObject(LogDefineEnum.FAILED_DELETE_PROTOCOL, ex) as HandledException;
                    handledException.Information += ": " + protocol.ProtocolFilePath;
                    Logger.Write(this, handledException);
                }
            }
            if (errorMessage.Length > 0)
            {
                // TrimEnd drops the line break that AppendLine added after the last name. For
                // example, two failures give a header line and two indented names, with no
                // trailing empty line.
                var message = $"Delete failed:{Environment.NewLine}{errorMessage.ToString().TrimEnd('\r', '\n')}";
                System.Windows.MessageBox.Show(
                        GetTargetWindow(this),
                        message,
                        AppProvider.Current.SoftwareName,
                        System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
            }
        }

        #region IDisposable メンバ

        /// <summary>
        /// 破棄処理
        /// </summary>
        public void Dispose()
        {
            // Set first so the loader's between-tab check stops before it starts another tab.
            this.isStop = true;
            foreach (var item in this.FolderList)
            {
                // StopLoading is called on every tab, including any tab the loader is reading at
                // this moment.
                item.StopLoading();
            }

            if (this.isBusy)
            {
                // Blocks the calling thread in 50 ms steps until the loader clears isBusy. When
                // LoadFiles was never called, the flag is false and this is skipped.
                while (this.isBusy)
                {
                    System.Threading.Thread.Sleep(50);
                }
            }

            // Tabs are detached and disposed only after the wait, once the loader has cleared
            // isBusy.
            foreach (var item in this.FolderList)
            {
                item.SelectedItem -= this.item_SelectedItem;
                item.Dispose();
            }
            // Set to null through the setter, which raises a change notification for FolderList.
            this.FolderList = null;

            // Marked disposed last; the loader also checks this flag between tabs.
            this.isDisposed = true;
        }
        #endregion
    }
}
