/*
 * Backs the object sub-window of an image analysis protocol: it loads a cloned copy of the
 * protocol's object detection settings into one item view model per object, lets the user add,
 * copy, remove and reorder them, and rebuilds a settings list from the items on request.
 * Initialize must run before any command, because it creates the selectable channel list, the
 * linked-name list and a cloned name-check protocol that AddObject, CopyObject and the caption
 * checks read. Once that protocol exists, every change to the object collection rebuilds its
 * object list through the CollectionChanged handler. After each edit, captions are checked against
 * that protocol and against each other, which sets CanCommit. Edits stay in the items until
 * UpdateSource writes them into Source, which ValidateProtocol then checks.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Input;

using Welbetor.LS.PF.ControlLibrary;
using Welbetor.LS.PFAnalysis.Model;
using Welbetor.LS.PFData.MetaData;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    /// <summary>
    /// 画像解析プロトコルの、オブジェクト小画面のViewModel
    /// </summary>
    public class AssembleObjectViewModel : ViewModelBase, IDisposable
    {
        /// <summary>
        /// オブジェクトの最大登録数
        /// </summary>
        public const int MaxObjectCount = 30;

        /// <summary>
        /// 名前の重複チェック用プロトコルデータ
        /// </summary>
        private AnalysisProtocol nameCheckingAnalysisProtocol;

        /// <summary>
        /// 開始時点ですでに割り振られていた名称
        /// </summary>
        private List<string> startedUsedObjectName;

        /// <summary>
        /// オブジェクト一覧
        /// </summary>
        private ObservableCollection<AssembleObjectItemViewModel> objectList = new ObservableCollection<AssembleObjectItemViewModel>();

        /// <summary>
        /// 分類器タイプ一覧
        /// </summary>
        private ObservableCollection<ClassifierType> classifierTypeList;

        /// <summary>
        /// 選択できるチャンネル一覧
        /// </summary>
        private ObservableCollection<AnalysisChannel> canUseChannelList;

        /// <summary>
        /// 連携できるオブジェクト名一覧
        /// </summary>
        private List<string> linkedObjectNameList;

        /// <summary>
        /// 検出オブジェクト設定一覧
        /// </summary>
        private ObjectDetectSettingList source;

        /// <summary>
        /// 選択アイテム
        /// </summary>
        private AssembleObjectItemViewModel selectedObject;

        /// <summary>
        /// コミット可能フラグ
        /// </summary>
        private bool canCommit = true;

        /// <summary>
        /// 画像解析プロトコルの、オブジェクトを実行するためのコマンド, ラベル
        /// </summary>
        private Tuple<string, ICommand> nextCommand;
        /// <summary>
        /// 画像解析プロトコルの、オブジェクトを実行するための複数選択肢のコマンド, ラベル
        /// </summary>
        private List<Tuple<string, ICommand>> nextCommandList;
        /// <summary>
        /// 画像解析プロトコルの、オブジェクトを実行するための複数選択肢のコマンド, ラベル
        /// </summary>
        private Tuple<string, ICommand> selectedNextCommand;

        /// <summary>
        /// NextをClickしているかどう
        /// </summary>
        private bool isClickNext;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public AssembleObjectViewModel()
        {
            // Keeps the name-check protocol's object list in step with every add, remove, move and
            // clear; the handler does nothing until Initialize has created that protocol.
            objectList.CollectionChanged += detectList_CollectionChanged;
            // 分類器タイプ一覧の初期化
            this.classifierTypeList = new ObservableCollection<ClassifierType>();
            // Offers every value of the ClassifierType enum, in the order Enum.GetValues returns
            // them; the same collection instance is shared by every item view model.
            foreach (object value in Enum.GetValues(typeof(ClassifierType)))
            {
                this.classifierTypeList.Add((ClassifierType)value);
            }
        }

        /// <summary>
        /// アカウント情報
        /// </summary>
        public Provider.AccountProvider AccountProvider
        {
            // Each of these providers is read from AppProvider.Current on every access rather than
            // cached in a field.
            get { return Provider.AppProvider.Current.AccountProvider; }
        }

        /// <summary>
        /// 設定情報
        /// </summary>
        public Provider.SettingProvider SettingProvider
        {
            get { return Provider.AppProvider.Current.SettingProvider; }
        }

        /// <summary>
        /// ステータス情報
        /// </summary>
        public Provider.SoftwareStatusProvider StatusProvider
        {
            get { return Provider.AppProvider.Current.StatusProvider; }
        }

        /// <summary>
        /// ログに関する情報
        /// </summary>
        public Provider.LogProvider Logger
        {
            get { return Provider.AppProvider.Current.Logger; }
        }

        /// <summary>
        /// 単品解析
        /// </summary>
        public Provider.SingleAnalysisProvider Analyzer
        {
            get { return Provider.AppProvider.Current.Analyzer; }
        }

        /// <summary>
        /// バッチファイル受信プロバイダ
        /// </summary>
        public Provider.BatchJobProvider BatchJobProvider
        {
            get { return Provider.AppProvider.Current.BatchJobProvider; }
        }

        /// <summary>
        /// 自動解析情報
        /// </summary>
        public Provider.AutoAnalysisProvider AutoAnalysisProvider
        {
            get { return Provider.AppProvider.Current.AutoAnalysisProvider; }
        }

        /// <summary>
        /// 選択中のウインドウアイテム
        /// </summary>
        public Provider.WindowItemProvider WindowItemProvider
        {
            get { return Provider.AppProvider.Current.WindowItem; }
        }


        /// <summary>
        /// 初期化
        /// </summary>
        public void Initialize()
        {
            // Takes the protocol being edited and the block of the measurement on view; the
            // protocol is only read and cloned here, and nothing in it changes until a caller
            // applies Source.
            this.Initialize(WindowItemProvider.EditProtocol.Source, WindowItemProvider.ViewMeasurement.MeasurementBlock);
        }

        /// <summary>
        /// 初期化
        /// </summary>
        /// <param name="protocol">オブジェクトの対象となるプロトコル。読み取り専用として扱う。</param>
        /// <param name="block">読み取り中のMeasurementBlock</param>
        private void Initialize(AnalysisProtocol protocol, MeasurementBlock block)
        {
            // Sourceはokの場合だけ反映するため、ここでは別データに保持しておく
            this.Source = protocol.ImagingAnalysisProtocol.ObjectDetectSettingList.Clone() as ObjectDetectSettingList;

            // 選択できるチャンネルの初期化
            this.canUseChannelList = new ObservableCollection<AnalysisChannel>(
                Provider.ProtocolProvider.GetCanUseChannel(protocol, block.ChannelList));

            // リンクされているオブジェクトの初期化
            this.linkedObjectNameList = Provider.ProtocolProvider.GetLinkedObjectDetectList(protocol.ImagingAnalysisProtocol);

            // オブジェクトリストの初期化
            this.objectList.Clear();
            // Items are built from the cloned list, so editing them never touches the protocol
            // passed in.
            foreach (ObjectDetectSetting item in this.Source)
            {
                AssembleObjectItemViewModel viewModel = new AssembleObjectItemViewModel();
                // The index is the setting's position in the cloned list, and an object is marked
                // as link data when its Name appears among the names returned by
                // GetLinkedObjectDetectList.
                viewModel.Initialize(
                    item,
                    index: this.Source.IndexOf(item),
                    isLinkData: this.linkedObjectNameList.Contains(item.Name),
                    selectableChannelList: this.canUseChannelList,
                    classifierTypeList: this.classifierTypeList,
                    validateCaption: ValidateCaption);
                // Each Add raises CollectionChanged; on the first call the handler skips because
                // the name-check protocol is still null, so that protocol is assigned only once,
                // just below.
                this.objectList.Add(viewModel);
            }

            // 名称の重複チェック用プロトコルに反映
            this.nameCheckingAnalysisProtocol = protocol.Clone() as AnalysisProtocol;
            // The cloned protocol's object list is replaced with the items' current settings,
            // built without classifier renaming, so name and caption generation see the objects as
            // they stand in this window.
            this.nameCheckingAnalysisProtocol.ImagingAnalysisProtocol.ObjectDetectSettingList = this.GetObjectDetectSettingList(isUpdateClassifier: false);
            // Names that existed when the window opened are kept for GetDetectObjectName, even
            // after those objects are removed from the list.
            this.startedUsedObjectName = new List<string>();
            foreach (ObjectDetectSetting item in this.Source)
            {
                this.startedUsedObjectName.Add(item.Name);
            }

            // Captionのチェック
            this.ValidateCaption();
        }

        /// <summary>
        /// オブジェクトのCaptionを解析プロトコルにコミットしている間に設定不備を変化させたい。
        /// </summary>
        /// <param name="item">オブジェクトのCaptionが変更されたアイテム</param>
        private void ValidateCaption(AssembleObjectItemViewModel item)
        {
            // The changed item is ignored; any caption change rechecks the whole list, because a
            // rename can create or clear a clash with any other object.
            this.ValidateCaption();
        }

        /// <summary>
        /// オブジェクトのCaptionを解析プロトコルにコミットしている間に設定不備を変化させたい。
        /// </summary>
        private void ValidateCaption()
        {
            // The caption set holds the protocol's link tree and gate captions and the object names
            // its algorithms refer to, with the link step's flags: not the objects' own captions (the
            // name-check protocol holds the objects being edited, which the second pass compares with
            // each other), nor the sub-links', which take their object's caption and keep their own
            // names apart from the objects' in the link step.
            HashSet<string> hashset = Provider.ProtocolProvider.GetCaptionList(this.nameCheckingAnalysisProtocol, true, false, true, true, false);

            // IsCaptionErrorをすべてリセットする。
            foreach (AssembleObjectItemViewModel item in this.objectList)
            {
                // Each item checks its own caption against the protocol-wide set; the duplicate
                // pass below then only looks at items this step left without an error.
                item.ValidateCaption(hashset);
            }

            // Object同士の被りをチェックする
            this.ValidateCaption_DetectList();
        }

        /// <summary>
        /// Object同士の被りチェックを行う
        /// </summary>
        private void ValidateCaption_DetectList()
        {
            // Items already in error keep their own message, while items without one are compared
            // with all others, including items in error. Example: if "Cell" clashes with the
            // protocol set and another object is captioned " cell", the second one is still
            // flagged.
            foreach (AssembleObjectItemViewModel item in this.objectList)
            {
                if (!item.IsCaptionError)
                {
                    bool isCaptionError = false;
                    string captionErrorMessage = null;
                    foreach (AssembleObjectItemViewModel item2 in this.objectList)
                    {
                        // Captions match after trimming and with a case-insensitive
                        // current-culture comparison, so "Nucleus " and "nucleus" clash; both
                        // items of such a pair get the same-name error.
                        if (item != item2
                            && item.Caption.Trim().Equals(item2.Caption.Trim(), StringComparison.CurrentCultureIgnoreCase))
                        {
                            isCaptionError = true;
                            captionErrorMessage = Provider.ProtocolProvider.Error_SameName_Message;
                            break;
                        }
                    }

                    // Writing false and null here clears any earlier same-name error once the
                    // clash is gone.
                    item.IsCaptionError = isCaptionError;
                    item.CaptionErrorMessage = captionErrorMessage;
                }
            }

            // CanCommitの更新
            bool canCommit = true;
            // Commit is allowed only while no item, from either check, holds a caption error.
            foreach (AssembleObjectItemViewModel item in this.objectList)
            {
                if (item.IsCaptionError)
                {
                    canCommit = false;
                    break;
                }
            }
            this.CanCommit = canCommit;
        }

        #region 各種コマンド用

        /// <summary>
        /// オブジェクトリストの表示順を上に持ってくる
        /// </summary>
        public void IndexUp()
        {
            // Callers must invoke this only while IsEnableUpButton is true, since at index 0 the
            // target index would be -1.
            if (this.selectedObject == null)
            {
                return;
            }

            int preIndex = this.objectList.IndexOf(this.selectedObject);
            int index = preIndex - 1;
            // Move raises CollectionChanged, so the name-check list is rebuilt in the new order.
            // Example: the selected item at 3 goes to 2; the item pushed to 3 gets Index 3, and
            // the selected item gets Index 2.
            this.objectList.Move(preIndex, index);

            this.objectList[preIndex].Index = preIndex;
            this.objectList[index].Index = index;

            this.RaisePropertyIsEnabled();
        }

        /// <summary>
        /// オブジェクトリストの表示順を下に持ってくる
        /// </summary>
        public void IndexDown()
        {
            // Callers must invoke this only while IsEnableDownButton is true, since the last item
            // has no following position.
            if (this.selectedObject == null)
            {
                return;
            }

            int preIndex = this.objectList.IndexOf(this.selectedObject);
            int index = preIndex + 1;
            this.objectList.Move(preIndex, index);

            this.objectList[preIndex].Index = preIndex;
            this.objectList[index].Index = index;

            this.RaisePropertyIsEnabled();
        }

        /// <summary>
        /// オブジェクト追加
        /// </summary>
        public void AddObject()
        {
            // With no selectable channel there is no reference channel to assign, so nothing is
            // added.
            if (this.canUseChannelList.Count == 0)
            {
                return;
            }

            // Defaults to the first selectable channel when the list is empty.
            int refCh = this.canUseChannelList.First().VirtualCh.Number;
            if (this.objectList.Count > 0)
            {
                // Picks the first channel, in list order, whose number exceeds the last object's
                // reference channel, or the last channel if none does. Example: channels 1, 2, 3
                // and a last object on 2 give 3; a last object on 3 also gives 3.
                int prevRefCh = this.objectList.Last().RefCh.Value;
                foreach (AnalysisChannel channel in this.canUseChannelList)
                {
                    refCh = channel.VirtualCh.Number;
                    if (refCh > prevRefCh)
                    {
                        break;
                    }
                }
            }

            // Name and caption come from the name-check protocol, which holds the current objects,
            // together with the names that existed at start.
            string name = Provider.ProtocolProvider.GetDetectObjectName(this.nameCheckingAnalysisProtocol, this.startedUsedObjectName);
            string caption = Provider.ProtocolProvider.GetDetectObjectCaption(this.nameCheckingAnalysisProtocol);
            ZTargetEnum zTarget = this.nameCheckingAnalysisProtocol.ChannelSetting.ZTarget;
            ObjectDetectSetting item = Provider.ProtocolProvider.GetDefaultObjectDetectSetting(
                name,
                caption,
                refCh,
                zTarget);

            // The 30-object limit is enforced only through IsEnableAddButton, not in this method.
            AssembleObjectItemViewModel viewModel = new AssembleObjectItemViewModel();
            viewModel.Initialize(
                item,
                index: this.objectList.Count,
                isLinkData: false,
                selectableChannelList: this.canUseChannelList,
                classifierTypeList: this.classifierTypeList,
                validateCaption: ValidateCaption);
            // The item is appended, so its index is the count before the Add; the Add updates the
            // name-check protocol before captions are validated.
            this.objectList.Add(viewModel);

            this.ValidateCaption();
            this.RaisePropertyIsEnabled();
        }

        /// <summary>
        /// 選択中のオブジェクトで解析条件の入力をコピーして、オブジェクトを追加する
        /// </summary>
        public void CopyObject()
        {
            // Requires a selected object, which IsEnableCopyButton ensures for the button.
            string name = Provider.ProtocolProvider.GetDetectObjectName(this.nameCheckingAnalysisProtocol, this.startedUsedObjectName);

            // ItemSourceとのリンクを防ぐためのクローン
            ObjectDetectSetting copyItem = this.selectedObject.Source.Clone() as ObjectDetectSetting;
            // Captionだけ名前をつける
            AssembleObjectItemViewModel.SetNewName(copyItem, name);

            AssembleObjectItemViewModel viewModel = new AssembleObjectItemViewModel();
            viewModel.Initialize(
                copyItem,
                index: this.objectList.Count,
                isLinkData: false,
                selectableChannelList: this.canUseChannelList,
                classifierTypeList: this.classifierTypeList,
                validateCaption: ValidateCaption);
            // Overwrites the algorithm mode and classifier name of the copy's SourceAtStarted with
            // those of the selected item's SourceAtStarted.
            viewModel.SourceAtStarted.ImagingAlgorithm.Mode = this.selectedObject.SourceAtStarted.ImagingAlgorithm.Mode;
            viewModel.SourceAtStarted.ImagingAlgorithm.ClassifierName = this.selectedObject.SourceAtStarted.ImagingAlgorithm.ClassifierName;
            // The copy is appended at the end of the list rather than next to the original.
            this.objectList.Add(viewModel);

            this.ValidateCaption();
            this.RaisePropertyIsEnabled();
        }

        /// <summary>
        /// 選択中のオブジェクトを削除する
        /// </summary>
        public void RemoveObject()
        {
            bool isExecute = true;

            // Requires a selected object. Removing an object marked as link data needs the user's
            // OK, because other protocol settings refer to it.
            if (this.selectedObject.IsLinkData)
            {
                MessageBoxResult mb = MessageBox.Show(ViewModelBase.GetTargetWindow(this),
                    "Are you going to delete  the linked object?" + Environment.NewLine + "If so, the protocol is changed automatically.",
                    Provider.AppProvider.Current.SoftwareName,
                    MessageBoxButton.OKCancel,
                    MessageBoxImage.Exclamation);
                if (mb != MessageBoxResult.OK)
                {
                    isExecute = false;
                }
            }

            if (isExecute)
            {
                // The index is saved before it is cleared, because later items are renumbered from
                // it and it decides which item gets selected next.
                int index = this.selectedObject.Index.Value;

                // データを削除する
                this.selectedObject.Index = null;
                // Detaches the caption callback so the removed item can no longer trigger
                // validation of this list.
                this.selectedObject.UpdateCaptionAction = null;
                this.objectList.Remove(this.selectedObject);

                // 表示順を補正する
                for (int i = index; i < this.objectList.Count; i++)
                {
                    // Items after the removed one shift up by one. Example: removing index 2 from
                    // five items renumbers the old 3 and 4 as 2 and 3.
                    this.objectList[i].Index = this.objectList[i].Index.Value - 1;
                }

                // Runs after the removal because removing an object can clear a duplicate-caption
                // error on the object it clashed with.
                this.ValidateCaption();

                // 選択をしなおす
                if (this.objectList.Count > 0)
                {
                    // Selects the item that moved into the removed slot, or the new last item when
                    // the last one was removed. IsEnableRemoveButton keeps at least one object, so
                    // the list is normally not empty here.
                    this.SelectedObject = index < this.objectList.Count
                        ? this.objectList[index]
                        : this.objectList[this.objectList.Count - 1];
                }
                this.RaisePropertyIsEnabled();
            }
        }

        #endregion

        #region データの入出力

        /// <summary>
        /// 画像解析プロトコルにデータを反映する
        /// </summary>
        /// <param name="message">エラーメッセージ</param>
        /// <returns>成功：true、失敗：false</returns>
        public bool UpdateSource(out string message)
        {
            // On success the message stays null.
            message = null;
            try
            {
                // Source is assigned only after the whole list has been built, so an exception
                // leaves the previous Source unchanged.
                this.Source = this.GetObjectDetectSettingList(isUpdateClassifier: true);
            }
            catch (Exception ex)
            {
                message = ex.Message;
                return false;
            }

            return true;
        }

        /// <summary>
        /// 画面表示の内容をプロトコルに反映する
        /// 
        /// 分類器の名前は別領域にしておき、
        /// IAnalysisProtocol.UpdateWindowChannelで処理する
        /// </summary>
        /// <param name="isUpdateClassifier">分類器名を更新するかどうか</param>
        /// <returns>更新した内容</returns>
        private ObjectDetectSettingList GetObjectDetectSettingList(bool isUpdateClassifier)
        {
            // The Z target is read from the window's edit protocol, not from the name-check
            // protocol used by AddObject.
            ZTargetEnum zTaget = this.WindowItemProvider.EditProtocol.Source.ChannelSetting.ZTarget;

            // Two-slot window of preceding object names: while item i is handled, slot 0 holds the
            // name of item i-1 and slot 1 the name of item i-2, both null at the start. Example:
            // for names A, B, C, item C sees [B, A].
            string[] refObject = new string[2];

            ObjectDetectSettingList list = new ObjectDetectSettingList();
            // key : object name, var : 更新後の分類器名
            Dictionary<string, string> classifier = new Dictionary<string, string>();
            for (int i = 0; i < this.objectList.Count; i++)
            {
                // 表示順を保証する
                AssembleObjectItemViewModel item = this.objectList[i];

                // Each item writes its on-screen edits into its Source first, so both branches
                // below read current values.
                item.UpdateSource();
                // The classifier branch builds a new setting per item and records renamed
                // classifiers in the dictionary; the other branch adds the items' Source objects
                // as they are, in display order.
                list.Add(isUpdateClassifier
                    ? item.GetObjectDetectSetting(refObject, zTaget, classifier, currentIndex: i)
                    : item.Source);

                // refObjectをシフトさせる
                refObject[1] = refObject[0];
                refObject[0] = item.Name;
            }

            if (isUpdateClassifier)
            {
                // Applies the collected classifier renames to the finished list, after all items
                // have been built.
                Provider.ProtocolProvider.ConvertOutputObjectName(list, classifier);
            }

            return list;
        }

        /// <summary>
        /// プロトコルが有効かどうかを確認する
        /// </summary>
        /// <param name="message">エラーメッセージ</param>
        /// <returns>結果</returns>
        public bool ValidateProtocol(out string message)
        {
            Dictionary<ObjectDetectSetting, ObjectDetectReference> detectRef;
            // Checks the object references in Source, so UpdateSource has to run first for current
            // edits to be checked.
            bool result = Provider.ProtocolProvider.ValidateObjectDetectReference(this.Source, out message, out detectRef);

            // フォーマットが有効でないものを保持しておく
            // GUIで確認ができるようになってから、
            // 実際にフォーマットを修正する
            foreach (ObjectDetectReference setting in detectRef.Values)
            {
                // Every invalid method parameter gets the value "Invalid"; the cast assumes it
                // holds a ValueData<string>.
                foreach (Tuple<ImagingMethod, IValueData> item in setting.InvalidMethodParameter)
                {
                    (item.Item2 as ValueData<string>).Value = "Invalid";
                }
            }

            if (!result)
            {
                // If message was null, the appended text begins with a newline.
                message +=  Environment.NewLine + "Please select it  again after this window is closed.";
            }
            // The return value depends on the message, not on result: any non-empty message, even
            // when result is true, makes it false.
            return message == null || message == "";
        }

        #endregion

        #region イベント

        /// <summary>
        /// オブジェクトリストの値が変わったときのイベント
        /// オブジェクトの名称を解析プロトコルにコミットするため、名称に基づく不備の再確認などを行う
        /// </summary>
        /// <param name="sender">イベントの発生元</param>
        /// <param name="e">イベント情報</param>
        private void detectList_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Null only during the first Initialize; a later Initialize rebuilds this list at the
            // Clear and at each Add. Captions are not revalidated here; callers do that after
            // changing the list.
            if (this.nameCheckingAnalysisProtocol != null)
            {
                this.nameCheckingAnalysisProtocol.ImagingAnalysisProtocol.ObjectDetectSettingList = this.GetObjectDetectSettingList(false);
            }
        }

        /// <summary>
        /// ボタンの状態を更新する
        /// </summary>
        private void RaisePropertyIsEnabled()
        {
            // The button states are computed properties, so bindings refresh only when these
            // notifications are raised after a change to the list or the selection.
            this.RaisePropertyChanged("IsEnableUpButton");
            this.RaisePropertyChanged("IsEnableDownButton");
            this.RaisePropertyChanged("IsEnableAddButton");
            this.RaisePropertyChanged("IsEnableCopyButton");
            this.RaisePropertyChanged("IsEnableRemoveButton");
        }

        #endregion

        #region プロパティ

        /// <summary>
        /// オブジェクト一覧
        /// </summary>
        public ObservableCollection<AssembleObjectItemViewModel> ObjectList
        {
            // The CollectionChanged handler is attached in the constructor and detached in Dispose
            // on whichever collection the field holds at that time.
            get { return this.objectList; }
            set
            {
                this.objectList = value;
                this.RaisePropertyChanged("ObjectList");
            }
        }

        /// <summary>
        /// 検出オブジェクト設定一覧
        /// </summary>
        public ObjectDetectSettingList Source
        {
            // Holds the working copy set by Initialize and UpdateSource; it is not written back to
            // the protocol here.
            get { return this.source; }
            set
            {
                this.source = value;
                this.RaisePropertyChanged("Source");
            }
        }

        /// <summary>
        /// 選択アイテム
        /// </summary>
        public AssembleObjectItemViewModel SelectedObject
        {
            get { return this.selectedObject; }
            set
            {
                // Changing the selection refreshes every button state, because all but the add
                // button depend on it.
                this.selectedObject = value;
                this.RaisePropertyChanged("SelectedObject");

                this.RaisePropertyIsEnabled();
            }
        }

        /// <summary>
        /// コミット可能フラグ
        /// </summary>
        public bool CanCommit
        {
            // Set by the duplicate-caption pass after each validation.
            get { return this.canCommit; }
            set
            {
                this.canCommit = value;
                this.RaisePropertyChanged("CanCommit");
            }
        }

        /// <summary>
        /// 上方向への移動ボタンの状態
        /// </summary>
        public bool IsEnableUpButton
        {
            // False for the first item and when nothing is selected.
            get { return this.selectedObject != null && this.objectList.IndexOf(this.selectedObject) > 0; }
        }

        /// <summary>
        /// 下方向への移動ボタンの状態
        /// </summary>
        public bool IsEnableDownButton
        {
            // Example: with five items, the item at index 4 gives 4 < 4, which is false.
            get { return this.selectedObject != null && this.objectList.IndexOf(this.selectedObject) < this.objectList.Count - 1; }
        }

        /// <summary>
        /// 追加ボタンの状態
        /// </summary>
        public bool IsEnableAddButton
        {
            // Only the Add and Copy buttons enforce MaxObjectCount; AddObject and CopyObject
            // themselves do not check it.
            get { return this.objectList.Count < AssembleObjectViewModel.MaxObjectCount; }
        }

        /// <summary>
        /// コピーボタンの状態
        /// </summary>
        public bool IsEnableCopyButton
        {
            // Copy needs a source item and the same free slot as Add.
            get { return this.IsEnableAddButton && this.selectedObject != null; }
        }

        /// <summary>
        /// 削除ボタンの状態
        /// </summary>
        public bool IsEnableRemoveButton
        {
            // Requiring more than one item keeps at least one object in the list.
            get { return this.selectedObject != null && this.objectList.Count > 1; }
        }

        /// <summary>
        /// 次へ進むためのコマンド, ラベル
        /// </summary>
        public Tuple<string, ICommand> NextCommand
        {
            get { return nextCommand; }
            set
            {
                nextCommand = value;
                RaisePropertyChanged("NextCommand");
                // Setting the single command also makes it the selected choice, and resets the
                // selection to null when it is cleared.
                this.SelectedNextCommand = value;
            }
        }

        /// <summary>
        /// 次へ進むための複数選択肢のコマンド, ラベル
        /// </summary>
        public List<Tuple<string, ICommand>> NextCommandList
        {
            get { return nextCommandList; }
            set
            {
                nextCommandList = value;
                RaisePropertyChanged("NextCommandList");
            }
        }

        /// <summary>
        /// Next候補中の選択された1つ
        /// </summary>
        public Tuple<string, ICommand> SelectedNextCommand
        {
            get { return this.selectedNextCommand; }
            set
            {
                this.selectedNextCommand = value;
                this.RaisePropertyChanged("SelectedNextCommand");
            }
        }

        /// <summary>
        /// NextをClickしているかどう
        /// </summary>
        public bool IsClickNext
        {
            get { return this.isClickNext; }
            set
            {
                this.isClickNext = value;
                this.RaisePropertyChanged("IsClickNext");
            }
        }

        #endregion

        #region IDisposable Members

        /// <summary>
        /// 破棄処理
        /// </summary>
        public void Dispose()
        {
            // Detached first so the item changes below cannot rebuild the name-check protocol.
            this.objectList.CollectionChanged -= detectList_CollectionChanged;

            foreach (AssembleObjectItemViewModel item in this.objectList)
            {
                // Clears each item's caption callback so items outliving this view model no longer
                // call back into it.
                item.UpdateCaptionAction = null;
            }

            // Setting the properties instead of the fields also raises change notifications;
            // clearing NextCommand also clears SelectedNextCommand.
            this.NextCommand = null;
            this.NextCommandList = null;
            this.SelectedNextCommand = null;
        }

        #endregion
    }
}
