/*
 * Edits a channel-analysis setting for a measurement and keeps it in step with a list of
 * per-channel row view models. Initialize takes the setting, by default as a clone so edits do not
 * reach the original until written back. It then sets which options are available from the current
 * measurement block and builds one row view model per channel, each given ValidateCaption as its
 * callback. The move, add, remove and default-reset operations change the row list, renumber rows
 * and refresh the button states. UpdateSourceObject rebuilds the setting from the rows in their
 * current order, and GetSource hands out a cleaned copy.
 */
using GalaSoft.MvvmLight.CommandWpf;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using Welbetor.LS.PF.ControlLibrary;
using Welbetor.LS.PF.ControlLibrary.MessageClass;
using Welbetor.LS.PFAnalysis.Model;
using Welbetor.LS.PFAnalysis.Provider;
using Welbetor.LS.PFAnalysis.Provider.Extention;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    public class AssembleChannelViewModel : ViewModelBase, IDisposable
    {
        /// <summary>
        /// Upper limit on rows; only IsEnableAddButton checks it, and AddChannel itself does not.
        /// </summary>
        private int maxChannelCount = 10;
        private bool isEnableField_Tile = true;
        private bool isEnableTimeReg = true;
        /// <summary>
        /// Choices offered for 2D binning, the integers 1 through 16.
        /// </summary>
        private ObservableCollection<int> binningFactors
        = new ObservableCollection<int> ( 
            new int[]
                {
                    1, 2, 3, 4, 
                    5, 6, 7, 8, 
                    9, 10, 11, 12, 
                    13, 14, 15, 16 
                }.ToList());
        /// <summary>
        /// Value shown by BinningFactor while no setting is loaded; it stays 1 because the setter
        /// ignores writes without a setting.
        /// </summary>
        private int binningFactor = 1;
        private ObservableCollection<AssembleChannelItemViewModel> chList = new ObservableCollection<AssembleChannelItemViewModel>();
        private bool canCommit = true;

        /// <summary>
        /// Shortcut to the application-wide window state; Initialize reads the edited protocol and
        /// the current measurement from it.
        /// </summary>
        public WindowItemProvider WindowItemProvider
        {
            get
            {
                return AppProvider.Current.WindowItem;
            }
        }

        /// <summary>
        /// 解析制御
        /// </summary>
        private ChannelSetting source;

        /// <summary>
        /// 解析制御
        /// </summary>
        public ChannelSetting Source
        {
            get { return source; }
            set
            {
                // AnalysisDimension, FieldAnalysisType, TimeRegistration and BinningFactor all
                // read through the setting, so each is re-raised to refresh its binding when the
                // setting is swapped.
                source = value;
                RaisePropertyChanged("Source");
                RaisePropertyChanged("AnalysisDimension");
                RaisePropertyChanged("VisbleEditZParameter");
                RaisePropertyChanged("FieldAnalysisType");
                RaisePropertyChanged("IsEnableField_Tile");
                RaisePropertyChanged("TimeRegistration");
                RaisePropertyChanged("BinningFactor");
            }
        }

        /// <summary>
        /// 解析画像数
        /// </summary>
        public ZTargetEnum AnalysisDimension
        {
            get
            {
                if (source == null) return default(ZTargetEnum);
                return source.ZTarget;
            }
            set
            {
                // With no setting loaded, the assignment is dropped and no change is raised.
                if (source != null)
                {
                    source.ZTarget = value;
                    RaisePropertyChanged("AnalysisDimension");
                    RaisePropertyChanged("VisbleEditZParameter");

                    //Channelごとに最大値を制御する
                    foreach (var ch in ChList)
                    {
                        // Each row gets the new dimension so that the row can adjust its own
                        // limits.
                        ch.UpdateAnalysisDimension(value);
                    }
                }
            }
        }

        private bool isEnableAnalysisDimension_3D = false;

        /// <summary>
        /// Set only by Initialize, as the existing comment there describes.
        /// </summary>
        public bool IsEnableAnalysisDimension_3D
        {
            get
            {
                return isEnableAnalysisDimension_3D;
            }

            set
            {
                isEnableAnalysisDimension_3D = value;
                RaisePropertyChanged(nameof(IsEnableAnalysisDimension_3D));
            }
        }

        private bool isEnableAnalysisDimension_Slice = false;

        public bool IsEnableAnalysisDimension_Slice
        {
            get
            {
                return isEnableAnalysisDimension_Slice;
            }

            set
            {
                isEnableAnalysisDimension_Slice = value;
                RaisePropertyChanged(nameof(IsEnableAnalysisDimension_Slice));
            }
        }

        /// <summary>
        /// タイル積分の有無
        /// </summary>
        public FTargetEnum FieldAnalysisType
        {
            get
            {
                // Returns the enum default while no setting is loaded, and so do the other
                // pass-through getters below.
                if (source == null) return default(FTargetEnum);
                return source.FTarget;
            }
            set
            {
                if (source != null)
                {
                    source.FTarget = value;
                    RaisePropertyChanged("FieldAnalysisType");
                }
            }
        }

        /// <summary>
        /// タイル積分の有無 が　可能 か
        /// </summary>
        public bool IsEnableField_Tile
        {
            get { return isEnableField_Tile; }
            set
            {
                isEnableField_Tile = value;
                RaisePropertyChanged(nameof(IsEnableField_Tile));
            }
        }

        /// <summary>
        /// 時系列画像の変換方式
        /// </summary>
        public TTargetEnum TimeRegistration
        {
            get
            {
                // Only offered when IsEnableTimeReg is true.
                if (source == null) return default(TTargetEnum);
                return source.TTarget;
            }
            set
            {
                if (source != null)
                {
                    source.TTarget = value;
                    RaisePropertyChanged("TimeRegistration");
                 }
             }
        }

        /// <summary>
        /// 時系列画像の変換方式 が　可能 か
        /// </summary>
        public bool IsEnableTimeReg
        {
            get { return isEnableTimeReg; }
            set
            {
                isEnableTimeReg = value;
                RaisePropertyChanged(nameof(IsEnableTimeReg));
            }
        }

        /// <summary>
        /// 2Dビニング
        /// </summary>
        public ObservableCollection<int> BinningFactors
        {
            get { return binningFactors; }
            set
            {
                binningFactors = value;
                RaisePropertyChanged(nameof(BinningFactors));
            }
        }

        /// <summary>
        /// 2Dビニング
        /// </summary>
        public int BinningFactor
        {
            get
            {
                // Falls back to the local field, which stays 1, because nothing assigns it.
                if (source == null) return binningFactor;
                return source.BinningFactor;
            }
            set
            {
                if (source != null)
                {
                    source.BinningFactor = value;
                    RaisePropertyChanged(nameof(BinningFactor));
                    // Other listeners are told through the messenger, but only when a setting
                    // exists and the value was stored.
                    MessengerInstance.Send(new BinningFactorChangedEvent(value));
                }
            }
        }
        /// <summary>
        /// 解析チャンネルリスト
        /// </summary>
        public ObservableCollection<AssembleChannelItemViewModel> ChList
        {
            get { return chList; }
            set
            {
                chList = value;
                RaisePropertyChanged("ChList");
            }
        }

        private AssembleChannelItemViewModel selectedCh = null;

        public AssembleChannelItemViewModel SelectedCh
        {
            get { return selectedCh; }
            set
            {
                selectedCh = value;
                RaisePropertyChanged("SelectedCh");
                RaisePropertyChanged("IsEnableUpButton");
                RaisePropertyChanged("IsEnableDownButton");
                RaisePropertyChanged("IsEnableRemoveButton");
                RaisePropertyChanged("VisbleEditZParameter");
            }
        }

        /// <summary>
        /// Zパラメータ編集欄の表示状態
        /// </summary>
        public System.Windows.Visibility VisbleEditZParameter
        {
            get
            {
                // The Z-parameter editor needs both a selected row and the 2D dimension; for
                // example, 3D with a row selected still gives Collapsed.
                if (SelectedCh == null) return System.Windows.Visibility.Collapsed;
                if (AnalysisDimension != ZTargetEnum.TwoD) return System.Windows.Visibility.Collapsed;
                return System.Windows.Visibility.Visible;
            }
        }

        /// <summary>
        /// //適用可能かどうか　True:可能 false;不可能
        /// </summary>
        public bool CanCommit
        {
            get { return canCommit; }
            set
            {
                canCommit = value;
                RaisePropertyChanged("CanCommit");
            }
        }

        /// <summary>
        /// Upボタンの活性状態
        /// </summary>
        public bool IsEnableUpButton
        {
            get
            {
                if (selectedCh == null) return false;
                // False for the first row, and also when the selection is not in the list (IndexOf
                // gives -1).
                if (chList.IndexOf(selectedCh) <= 0) return false;
                return true;
            }
        }

        /// <summary>
        /// Downボタンの活性状態
        /// </summary>
        public bool IsEnableDownButton
        {
            get
            {
                if (selectedCh == null) return false;
                // False for the last row; for example, with 3 rows and the selection at index 2, 2
                // >= 2 disables Down.
                if (chList.IndexOf(selectedCh) >= chList.Count - 1) return false;
                return true;
            }
        }

        /// <summary>
        /// 追加ボタンの活性状態
        /// </summary>
        public bool IsEnableAddButton
        {
            get
            {
                // With the limit of 10, adding is allowed up to the 10th row and disabled once
                // there are 10.
                return chList.Count < maxChannelCount;
            }
        }
        /// <summary>
        /// 削除ボタンの活性状態
        /// </summary>
        public bool IsEnableRemoveButton
        {
            get
            {
                if (selectedCh == null) return false;
                // Keeps at least one row, which AddChannel needs because it copies the last row.
                if (chList.Count <= 1) return false;
                return true;
            }
        }

        /// <summary>
        /// 解析開始コマンド
        /// </summary>
        private Tuple<string, ICommand> nextCommand;

        /// <summary>
        /// 解析開始コマンド
        /// </summary>
        public Tuple<string, ICommand> NextCommand
        {
            get { return nextCommand; }
            set
            {
                nextCommand = value;

                RaisePropertyChanged("NextCommand");
                // Choosing a command also makes it the selected one; setting null, as Dispose
                // does, clears both.
                SelectedNextCommand = value;
            }
        }
        /// <summary>
        /// 解析開始コマンドのリスト
        /// </summary>
        private List<Tuple<string, ICommand>> nextCommandList;
        /// <summary>
        /// 解析開始コマンドのリスト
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

        private Tuple<string, ICommand> selectedNextCommand;

        public Tuple<string, ICommand> SelectedNextCommand
        {
            get { return selectedNextCommand; }
            set
            {
                selectedNextCommand = value;
                RaisePropertyChanged("SelectedNextCommand");
            }
        }

        private bool isClickNext = false;

        public bool IsClickNext
        {
            get
            {
                return isClickNext;
            }

            set
            {
                isClickNext = value;
                RaisePropertyChanged(nameof(IsClickNext));
            }
        }

        /// <summary>
        /// 初期化
        /// </summary>
        public void Initialize()
        {
            // Edits the channel setting of the protocol being edited; the overload clones it by
            // default.
            Initialize(WindowItemProvider.EditProtocol.Source.ChannelSetting);
        }

        /// <summary>
        /// プロトコルの情報から初期化
        /// </summary>
        /// <param name="setting">accuire解析制御</param>
        /// <param name="useClone">複製して使用するかどうか</param>
        public void Initialize(ChannelSetting setting,bool useClone=true )
        {
            // With useClone false, edits go straight into the caller's setting object.
            Source = useClone? setting.Clone() as ChannelSetting:setting;

            //メタデータから数値リストとコンボボックス構成を初期化する
            var mesurementBlock = WindowItemProvider.ViewMeasurement.MeasurementBlock;
            // Depth-based dimensions are offered only for a 3D block of one Z range for all its
            // images (ThreeD_Same_Z); with no block both are off.
            IsEnableAnalysisDimension_3D = (mesurementBlock == null) ? false : mesurementBlock.Type == Welbetor.LS.PFData.MetaData.MeasurementBlockType.ThreeD_Same_Z;
            IsEnableAnalysisDimension_Slice = (mesurementBlock == null) ? false : mesurementBlock.Type == Welbetor.LS.PFData.MetaData.MeasurementBlockType.ThreeD_Same_Z;

            //タイル積分の有無が　可能 か
            IsEnableField_Tile = WindowItemProvider.ViewMeasurement.HasExMetadata;

            //時系列画像の変換方式 が　可能 か
            IsEnableTimeReg = (IsEnableField_Tile) && (WindowItemProvider.ViewMeasurement.ExSource.DBInfo.DBVersion != "1.0");


            // With no measurement block, rows get a null original-channel list and the Unkown
            // block type.
            var originalChList = mesurementBlock == null ? null : mesurementBlock.ChannelList;
            var measurementBlockType = mesurementBlock == null ? Welbetor.LS.PFData.MetaData.MeasurementBlockType.Unkown : mesurementBlock.Type;
            // Old rows are detached first so that they stop calling back into this view model.
            ClearChList();
            foreach (var item in Source)
            {
                var viewModel = new AssembleChannelItemViewModel();
                // Each row shares the same setting and caption-validation callback and starts from
                // the setting's current Z target.
                viewModel.Initialize(item, originalChList, measurementBlockType,Source.ZTarget,source,ValidateCaption);
                chList.Add(viewModel);
            }
        }

        private void ClearChList()
        {
            foreach (var item in chList)
            {
                // Removing the callback stops a discarded row from re-running validation on this
                // list after it is gone.
                item.UpdateCaptionAction = null;
            }
            chList.Clear();
        }

        /// <summary>
        /// 解析チャンネル１行分を、上にひとつあげる
        /// 選択チャンネルを更新する
        /// </summary>
        public void IndexUpChannel()
        {
            if (selectedCh == null) return;
            var index = chList.IndexOf(selectedCh);
            // Callers must keep to IsEnableUpButton; the first row would give Move a target index
            // of -1.
            chList.Move(index, index - 1);

            // After the move, chList[index] holds the row that was pushed down, so the two numbers
            // swap; for example, selecting Number 3 at index 2 makes it 2, and the old Number 2
            // becomes 3.
            selectedCh.Number--;
            chList[index].Number++;

            // Only the rows move here, and the setting takes the new order when UpdateSourceObject
            // rebuilds it.
            RaisePropertyIsEnabled();
        }

        /// <summary>
        /// 解析チャンネル１行分を、下にひとつあげる
        /// 選択チャンネルを更新する
        /// </summary>
        public void IndexDownChannel()
        {
            if (selectedCh == null) return;
            var index = chList.IndexOf(selectedCh);
            chList.Move(index, index + 1);

            // Mirror of IndexUpChannel: the selection goes up by one and the row now at its old
            // index goes down by one; callers must keep to IsEnableDownButton.
            selectedCh.Number++;
            chList[index].Number--;

            RaisePropertyIsEnabled();
        }

        /// <summary>
        /// 解析チャンネルの最終行のチャンネルを一行追加する(解析制御と、画面上の区別を対象にして、追加する)
        /// リストの末尾の行　を　複製して　今とは違うチャンネル番号を割り当てて　追加する
        /// </summary>
        public void AddChannel()
        {
            //基準のチャンネル行(仮に、リストの末尾)　を　コピーして　新しいチャンネル行を作る
            var baseItem = chList[chList.Count - 1];
            // The new row refers to the next original channel after the base row's reference; for
            // example, with original indexes 1, 2, 3 and reference 1 it gets 2, and with reference
            // 3 there is none higher, so it stays 3.
            var originalItemsOver = baseItem.ChList.Where(ch => ch.Index > baseItem.Source.ReferenceChannel).OrderBy(i => i.Index);
            int refIndex = originalItemsOver.Count() > 0 ? originalItemsOver.First().Index : baseItem.Source.ReferenceChannel;

            var newSource = baseItem.Source.Clone() as Model.Channel;
            // Numbers run from 1, so the appended row gets count + 1, for example 4 after 3 rows;
            // the name is derived after the number is set.
            newSource.Number = chList.Count + 1;
            newSource.Name = ProtocolProvider.GetChName(newSource);
            newSource.ReferenceChannel = refIndex;
            // A fresh identifier keeps the clone distinct from the row it was copied from.
            newSource.SetNewIdentifier();
            // Unlike move and remove, adding also writes to the setting at once;
            // UpdateSourceObject later rebuilds the setting from the rows anyway.
            Source.Add(newSource);

            var newViewItem = new AssembleChannelItemViewModel();
            newViewItem.Initialize(newSource, baseItem.ChList, baseItem.MeasurementBlockType,baseItem.AnalysisDimension, baseItem.ChSetting,ValidateCaption);
            ChList.Add(newViewItem);

            RaisePropertyIsEnabled();
        }

        /// <summary>
        /// 解析チャンネルを削除する。
        /// 削除したときに、削除行の位置の行を
        /// 選択チャンネルを更新する
        /// </summary>
        public void RemoveChannel()
        {
            var index = chList.IndexOf(selectedCh);
            // Detach before removal so that the dropped row cannot call ValidateCaption again.
            selectedCh.UpdateCaptionAction = null;
            if (chList.Remove(selectedCh))
            {
                //番号 1に戻して
                for (int i = index; i < chList.Count; i++)
                {
                    // Rows after the removed one close the gap; for example, removing index 1 from
                    // Numbers 1, 2, 3, 4 leaves 1, 3, 4, which becomes 1, 2, 3.
                    chList[i].Number--;
                }
                //再選択
                if (chList.Count > 0)
                {
                    // Selects the row that slid into the removed position, or the new last row
                    // when the last one was removed.
                    SelectedCh = index < chList.Count ? chList[index] : chList[chList.Count - 1];
                }
                // Captions are rechecked because the removed row may have been the one blocking
                // CanCommit.
                ValidateCaption();
                RaisePropertyIsEnabled() ;
            }
        }

        /// <summary>
        /// 現在の情報から標準チャンネルのリストを復元する。
        /// </summary>
        public void SetDefaultChannel()
        {
            //プロトコルの情報から標準チャンネルを作成する
            var newSetting = ProtocolProvider.GetDefaultChannelSetting(WindowItemProvider.ViewMeasurement.MeasurementBlock);

            //解析チャンネルのリストを初期化する。 (規定値を削除してチャンネルを作り直す）
            Initialize(newSetting,true);

            //表示ラベルを検証する
            ValidateCaption();
            // Initialize does not raise the button states itself, so they are refreshed after the
            // rebuild.
            RaisePropertyIsEnabled();
        }

        /// <summary>
        /// ソースの情報から現状の制御を生成する。
        /// </summary>
        /// <returns></returns>
        public ChannelSetting GetSource()
        {
            if (source == null) return null;
            // Returns a copy, so the cleanup below never changes the setting being edited.
            var retSource = this.Source.Clone() as ChannelSetting;

            foreach (var item in retSource)
            {
                if (item.AnalysisZStack != null)
                {
                    if (item.AnalysisZStack.ZStackTarget == ZStackTargetType.SingleLayer)
                    {
                        // A single-layer Z stack has no use for a range, so the returned copy
                        // carries none.
                        item.AnalysisZStack.ZStackRange = null;
                    }
                }
            }

            return retSource;
        }

        /// <summary>
        /// 現在の画面上の情報からModelの情報を更新する
        /// </summary>
        internal void UpdateSourceObject()
        {
            if (source == null) return;
            // Writes the current values back into the setting before its channel list is rebuilt.
            source.ZTarget = AnalysisDimension;
            source.FTarget = FieldAnalysisType;
            source.TTarget = TimeRegistration;
            source.BinningFactor = BinningFactor;

            // The setting's channels are replaced by the rows' channels in row order, so moves,
            // additions and removals all take effect here.
            source.Clear();
            foreach (var viewItem in chList)
            {
                viewItem.UpdateSource();
                source.Add(viewItem.Source);
            }
            // Each row re-validates its own channel after the write-back.
            ValidateSource(); //バリデートも更新する
        }

        internal void ValidateSource()
        {
            foreach (var viewItem in ChList)
            {
                viewItem.ValidateSource();
            }
        }

        /// <summary>
        /// Matches the callback signature given to each row; which row changed is ignored and every
        /// row is rechecked.
        /// </summary>
        private void ValidateCaption(AssembleChannelItemViewModel item)
        {
            ValidateCaption();
        }
        private void ValidateCaption()
        {
            foreach (var item in chList)
            {
                item.ValidateCaption();
            }
            // CanCommit is recomputed only after each row has refreshed its caption error.
            ValidateCaption_ChannelList();
        }
        private void ValidateCaption_ChannelList()
        {
            // An empty list counts as committable, because nothing sets this false.
            bool canEdit = true;
            foreach (var item in chList)
            {
                if (item.IsCaptionError)
                {
                    canEdit = false;
                    break;
                };
            }
            CanCommit = canEdit;
        }
        /// <summary>
        /// ユーザー操作したコマンドの活性状態に反映させるチャンネルのリストの活性状態
        /// </summary>
        private void RaisePropertyIsEnabled()
        {
            // These four values are computed from the list and the selection and have no setters,
            // so every list change must raise them explicitly.
            RaisePropertyChanged(nameof(IsEnableUpButton));
            RaisePropertyChanged(nameof(IsEnableDownButton));
            RaisePropertyChanged(nameof(IsEnableAddButton));
            RaisePropertyChanged(nameof(IsEnableRemoveButton));
        }

        public void Dispose()
        {
            // Detaches and clears the rows, then drops the command references; the setting itself
            // is left as it is.
            ClearChList();

            NextCommand = null;
            NextCommandList = null;
            SelectedNextCommand = null;
        }
    }
}
