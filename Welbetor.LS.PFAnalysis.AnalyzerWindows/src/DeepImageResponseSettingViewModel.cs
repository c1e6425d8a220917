/*
 * Backs a dialog that sets up response groups for deep-learning training: which input channels to
 * train on, a list of named and coloured groups each holding its own analysis range, a shared
 * range for fields and Z stacks, and a prediction range. One of two Initialize overloads fills it.
 * The first builds a fresh setup with a "Nega" and a "Posi" group, split by negative and positive
 * control wells when the experiment info has both. The second restores a saved
 * DeepImageResponseSetting. Both first call InitializeBase, which builds the channel list, hooks
 * selection events and sets the time point, Z stack and field visibility flags that every group
 * constructor needs. ValidateCaption is handed to each listed group as a callback and is also run
 * after add and delete. The OK command is enabled only while CanOKCommand passes, after which
 * GetDeepImageResponseSetting assembles the result.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using System.Windows.Media;
using GalaSoft.MvvmLight.CommandWpf;
using Welbetor.LS.PF.ControlLibrary;
using Welbetor.LS.PF.ModelCommon;
using Welbetor.LS.PF.Utility;
using Welbetor.LS.PFAnalysis.InfragisticsView;
using Welbetor.LS.PFAnalysis.Model;
using Welbetor.LS.PFAnalysis.Provider;
using Welbetor.LS.PFData.MetaData;
using Channel = Welbetor.LS.PFAnalysis.Model.Channel;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    public class DeepImageResponseSettingViewModel : ViewModelBase, IDisposable
    {
        #region Member Variables
        /// <summary>
        /// Defaults to true for a fresh setup; the restore overload of Initialize overwrites it
        /// with the saved value.
        /// </summary>
        bool deleteTrainData = true;
        /// <summary>
        /// Holds one entry per channel, in channel setting order. The entry at index i stands for
        /// channel number i + 1, both when restoring and when writing InputChannelList.
        /// </summary>
        List<TrainChanelItemViewModel> chList = new List<TrainChanelItemViewModel>();

        ObservableCollection<ResponseGroupViewModel> responseGroupViewModels = new ObservableCollection<ResponseGroupViewModel>();

        /// <summary>
        /// Cached count of selected channels, refreshed only by ChVM_SelectedChanged. CanOKCommand
        /// reads this field instead of recounting, so it stays 0 until a selection event has fired.
        /// </summary>
        int selectedChannelCount;
        /// <summary>
        /// Set in InitializeBase from the viewed block's ranges and passed to every
        /// ResponseGroupViewModel built here, so InitializeBase must run before any group is
        /// created.
        /// </summary>
        bool isTimePointVisibility;
        bool isZStackVisibility;
        bool isFieldVisibility;
        ResponseGroupViewModel selectedResponseGroupViewModel;
        /// <summary>
        /// Its range is returned as the prediction range, and AddResponseGroup clones it as the
        /// starting range of each new group.
        /// </summary>
        ResponseGroupViewModel predictResponseGroupViewModel;
        /// <summary>
        /// Its fields and Z stack are copied onto every response group when the result is built, so
        /// all groups share one field and Z stack selection.
        /// </summary>
        ResponseGroupViewModel trainCommonResponseGroupViewModel;
        DeepLearningTrainSettingViewModel deepLearningTrainSettingViewModel;

        string errorMessage;
        #endregion

        /// <summary>
        /// WindowItemProviderのプロパティを取得します。
        /// </summary>
        public WindowItemProvider WindowItemProvider
        {
            // Read from AppProvider.Current on every access rather than cached.
            get { return AppProvider.Current.WindowItem; }
        }

        /// <summary>
        /// DeleteTrainDataのプロパティを取得、設定を行います。
        /// </summary>
        public bool DeleteTrainData
        {
            get { return deleteTrainData; }
            set
            {
                deleteTrainData = value;
                RaisePropertyChanged("DeleteTrainData");
            }
        }

        /// <summary>
        /// チャンネルリストのプロパティを取得、設定を行います。
        /// </summary>
        public List<TrainChanelItemViewModel> ChList
        {
            get { return chList; }
            set
            {
                chList = value;
                RaisePropertyChanged("ChList");
            }
        }

        /// <summary>
        /// ResponseGroupViewModelsのプロパティを取得、設定を行います。
        /// </summary>
        public ObservableCollection<ResponseGroupViewModel> ResponseGroupViewModels
        {
            get { return responseGroupViewModels; }
            set { responseGroupViewModels = value; }
        }

        /// <summary>
        /// SelectedResponseGroupViewModelのプロパティを取得、設定を行います。
        /// </summary>
        public ResponseGroupViewModel SelectedResponseGroupViewModel
        {
            get { return selectedResponseGroupViewModel; }
            set
            {
                selectedResponseGroupViewModel = value;
                RaisePropertyChanged("SelectedResponseGroupViewModel");
            }
        }

        /// <summary>
        /// PredictResponseGroupViewModelのプロパティを取得、設定を行います。
        /// </summary>
        public ResponseGroupViewModel PredictResponseGroupViewModel
        {
            get { return predictResponseGroupViewModel; }
            set { predictResponseGroupViewModel = value; }
        }

        /// <summary>
        /// TrainCommonResponseGroupViewModelのプロパティを取得、設定を行います。
        /// </summary>
        public ResponseGroupViewModel TrainCommonResponseGroupViewModel
        {
            get { return trainCommonResponseGroupViewModel; }
            set { trainCommonResponseGroupViewModel = value; }
        }

        /// <summary>
        /// DeepLearningTrainSettingViewModelのプロパティを取得、設定を行います。
        /// </summary>
        public DeepLearningTrainSettingViewModel DeepLearningTrainSettingViewModel
        {
            get { return deepLearningTrainSettingViewModel; }
            set
            {
                deepLearningTrainSettingViewModel = value;
                RaisePropertyChanged("DeepLearningTrainSettingViewModel");
            }
        }


        /// <summary>
        /// ErroeMessageのプロパティを取得、設定を行います。
        /// </summary>
        public string ErrorMessage
        {
            get { return errorMessage; }
            set
            {
                errorMessage = value;
                RaisePropertyChanged("ErrorMessage");
            }
        }

        /// <summary>
        /// 初期化を行います。
        /// </summary>
        /// <param name="block">選択解析フィールド</param>
        /// <param name="channelSetting">チャンネル設定</param>
        /// <param name="analysisRangeSetting">解析範囲設定</param>
        /// <param name="experimentInfo">実験情報</param>
        public void Initialize(MeasurementBlock block, ChannelSetting channelSetting, AnalysisRangeSetting analysisRangeSetting, ExperimentInfo experimentInfo)
        {
            InitializeBase(block, channelSetting);

            // Null when there is no experiment info or the measured wells lack either negative or
            // positive controls; both groups then start from the full range.
            var pairNegaPosiSetting = GetNegaPosiAnalysisRangeSetting(block, analysisRangeSetting, experimentInfo);

            // Each group gets its own Clone of the range, so editing one group's wells does not
            // touch the other group or the caller's setting. Colour indexes 0 and 1 take the first
            // two brushes of the shared list.
            if (pairNegaPosiSetting == null)
            {
                // 2チャンネル
                ResponseGroupViewModels.Add(new ResponseGroupViewModel(analysisRangeSetting.Clone() as AnalysisRangeSetting, isTimePointVisibility, isFieldVisibility, isZStackVisibility, "Nega", 1, new Action(ValidateCaption)));
                ResponseGroupViewModels.Last().Color = GetColor(0);
                ResponseGroupViewModels.Add(new ResponseGroupViewModel(analysisRangeSetting.Clone() as AnalysisRangeSetting, isTimePointVisibility, isFieldVisibility, isZStackVisibility, "Posi", 2, new Action(ValidateCaption)));
                ResponseGroupViewModels.Last().Color = GetColor(1);
            }
            else
            {
                // NegaPosiチャンネル
                ResponseGroupViewModels.Add(new ResponseGroupViewModel(pairNegaPosiSetting.Item1, isTimePointVisibility, isFieldVisibility, isZStackVisibility, "Nega", 1, new Action(ValidateCaption)));
                ResponseGroupViewModels.Last().Color = GetColor(0);
                ResponseGroupViewModels.Add(new ResponseGroupViewModel(pairNegaPosiSetting.Item2, isTimePointVisibility, isFieldVisibility, isZStackVisibility, "Posi", 2, new Action(ValidateCaption)));
                ResponseGroupViewModels.Last().Color = GetColor(1);
            }

            // The prediction and common groups get number 0 and no caption callback.
            // ValidateCaption only walks ResponseGroupViewModels, so it never checks these two
            // groups.
            PredictResponseGroupViewModel = new ResponseGroupViewModel(analysisRangeSetting.Clone() as AnalysisRangeSetting, isTimePointVisibility, isFieldVisibility, isZStackVisibility, "Nega", 0, null);

            trainCommonResponseGroupViewModel = new ResponseGroupViewModel(analysisRangeSetting.Clone() as AnalysisRangeSetting, isTimePointVisibility, isFieldVisibility, isZStackVisibility, "Nega", 0, null);

        }

        /// <summary>
        /// Nega, Posi別の解析範囲設定を取得します。
        /// Nega, Posiの両方のウェルが存在する場合に、解析範囲設定を返します。
        /// </summary>
        /// <param name="block"></param>
        /// <param name="analysisRangeSetting"></param>
        /// <param name="experimentInfo"></param>
        /// <returns></returns>
        private Tuple<AnalysisRangeSetting, AnalysisRangeSetting> GetNegaPosiAnalysisRangeSetting(MeasurementBlock block, AnalysisRangeSetting analysisRangeSetting, ExperimentInfo experimentInfo)
        {
            // Without experiment info there are no control types to split on.
            if (experimentInfo == null)
            {
                return null;
            }

            // Row and column pairs are stored as Tuples because Tuple compares by value, so
            // Contains matches a newly built pair with the same row and column.
            HashSet<Tuple<int, int>> measuredWellIDs = new HashSet<Tuple<int, int>>();
            foreach (var well in block.WellList)
            {
                measuredWellIDs.Add(new Tuple<int, int>(well.Well.Row, well.Well.Column));
            }

            // Keeps only the experiment's wells that were measured in this block, so controls
            // outside the block do not count.
            List<WellData> measuredWells = experimentInfo.WellDataList.Where((well) =>
            {
                return measuredWellIDs.Contains(new Tuple<int, int>(well.Row, well.Column));
            }).ToList();

            var negaWellIDs = new HashSet<Tuple<int, int>>();
            var posiWellIDs = new HashSet<Tuple<int, int>>();
            // Wells with any control type other than Negative or Positive are left out of both
            // sets.
            foreach (var well in measuredWells)
            {
                if (well.ControlType == ControlType.Negative)
                {
                    negaWellIDs.Add(new Tuple<int, int>(well.Row, well.Column));
                }
                else if (well.ControlType == ControlType.Positive )
                {
                    posiWellIDs.Add(new Tuple<int, int>(well.Row, well.Column));
                }
            }


            // Both sets must be non-empty. With only negative controls, for example, the method
            // returns null and the caller falls back to two full-range groups.
            if (negaWellIDs.Count() > 0 && posiWellIDs.Count() > 0)
            {
                var negaSetting = analysisRangeSetting.Clone() as AnalysisRangeSetting;
                var posiSetting = analysisRangeSetting.Clone() as AnalysisRangeSetting;

                // This overwrites every well's IsAnalysis flag, including wells already switched
                // on. For example, if (1,1) is negative and (1,2) is positive, the Nega copy
                // analyses only (1,1) and the Posi copy analyses only (1,2).
                foreach (var well in negaSetting.AnalysisWells)
                {
                    well.IsAnalysis = negaWellIDs.Contains(new Tuple<int, int>(well.Row, well.Column));
                }

                foreach (var well in posiSetting.AnalysisWells)
                {
                    well.IsAnalysis = posiWellIDs.Contains(new Tuple<int, int>(well.Row, well.Column));
                }

                return new Tuple<AnalysisRangeSetting, AnalysisRangeSetting>(negaSetting, posiSetting);

            }

            return null;
        }

        /// <summary>
        /// 解析設定を行います。
        /// </summary>
        /// <param name="block">選択解析フィールド</param>
        /// <param name="channelSetting">チャンネル設定</param>
        /// <param name="deepImageResponseSetting">学習画像ゲート作成設定</param>
        /// <param name="analysisRangeSetting">解析範囲設定</param>
        public void Initialize(MeasurementBlock block, ChannelSetting channelSetting, DeepImageResponseSetting deepImageResponseSetting, AnalysisRangeSetting analysisRangeSetting)
        {
            // Restore path: rebuilds the dialog from a saved setting. The saved group ranges and
            // the given prediction range are used as they are, not cloned, so edits act on those
            // objects.
            InitializeBase(block, channelSetting);

            //------------------------------------------------------------------
            // 学習アーキテクチャを設定する

            DeleteTrainData = deepImageResponseSetting.DeleteTrainData;

            foreach (var ch in deepImageResponseSetting.InputChannelList)
            {
                // Stored channel numbers are 1-based, so channel n selects ChList[n - 1]. A number
                // outside 1 to ChList.Count throws.
                ChList[ch - 1].IsSelected = true;
            }

            // Groups are numbered from 1 in their stored order, and their saved colours are kept
            // instead of being taken from the brush rotation.
            int i = 1;
            foreach (var response in deepImageResponseSetting.ResponseGroupList)
            {
                ResponseGroupViewModels.Add(new ResponseGroupViewModel(response.AnalysisRangeSetting, isTimePointVisibility, isFieldVisibility, isZStackVisibility, response.Caption, i,new Action(ValidateCaption)));
                ResponseGroupViewModels.Last().Color = response.Color;
                i++;
            }

            PredictResponseGroupViewModel = new ResponseGroupViewModel(analysisRangeSetting, isTimePointVisibility, isFieldVisibility, isZStackVisibility, "Nega", 0, null);

            // First() throws if the saved list is empty. The common field and Z stack range is a
            // clone of the first group's range.
            var tmpResponse = deepImageResponseSetting.ResponseGroupList.First();
            TrainCommonResponseGroupViewModel = new ResponseGroupViewModel(tmpResponse.AnalysisRangeSetting.Clone() as AnalysisRangeSetting, isTimePointVisibility, isFieldVisibility, isZStackVisibility, "Nega", 0, null);

            // Replaces the defaults that InitializeBase just applied with the saved training
            // settings.
            this.DeepLearningTrainSettingViewModel.Initialize(deepImageResponseSetting.DeepLearningTrainSetting);

        }

        /// <summary>
        /// 共通で必要な設定の初期化を行います。
        /// </summary>
        /// <param name="block">選択解析フィールド</param>
        /// <param name="channelSetting">チャンネル設定</param>
        private void InitializeBase(MeasurementBlock block, ChannelSetting channelSetting)
        {
            // Each channel becomes a selectable item that is given the block's channel list. Its
            // SelectedChanged event keeps selectedChannelCount current and is detached again in
            // Dispose.
            foreach (Channel channel in channelSetting)
            {
                var chVM = new TrainChanelItemViewModel();
                chVM.SelectedChanged += new EventHandler(ChVM_SelectedChanged);
                chVM.Initialize(channel, block.ChannelList);
                chList.Add(chVM);
            }

            // A dimension is shown only when the viewed block spans more than one value. For
            // example, TMin == TMax means a single time point, so the time point selector is
            // hidden.
            isTimePointVisibility = !(WindowItemProvider.ViewMeasurement.MeasurementBlock.TMin == WindowItemProvider.ViewMeasurement.MeasurementBlock.TMax);
            isZStackVisibility = !(WindowItemProvider.ViewMeasurement.MeasurementBlock.ZMin == WindowItemProvider.ViewMeasurement.MeasurementBlock.ZMax);
            isFieldVisibility = !(WindowItemProvider.ViewMeasurement.MeasurementBlock.FMin == WindowItemProvider.ViewMeasurement.MeasurementBlock.FMax);


            // Always starts in QualityManagement mode with the value 2500. The restore path then
            // overrides this.
            deepLearningTrainSettingViewModel = new DeepLearningTrainSettingViewModel();

            deepLearningTrainSettingViewModel.Initialize(DeepLearningTrainModeType.QualityManagement, 2500);

        }

        /// <summary>
        /// 学習画像ゲート作成設定を取得します。
        /// </summary>
        /// <returns>学習画像ゲート作成設定と解析範囲設定のTuple</returns>
        public Tuple<DeepImageResponseSetting, AnalysisRangeSetting> GetDeepImageResponseSetting()
        {
            // Builds the setting to save and pairs it with the prediction range.
            DeepImageResponseSetting responseSetting = new DeepImageResponseSetting();

            responseSetting.DeleteTrainData = DeleteTrainData;

            var inputChanelList = new List<int>();
            // Turns selected indexes back into 1-based channel numbers. For example, selections at
            // indexes 0 and 2 give [1, 3].
            for (int i = 0; i < chList.Count; i++)
            {
                if (chList[i].IsSelected)
                {
                    inputChanelList.Add(i + 1);
                }
            }
            responseSetting.InputChannelList = inputChanelList;

            // Each group's fields and Z stack are first replaced with clones of the common group's
            // values.
            var commonGroup = TrainCommonResponseGroupViewModel.GetResponseGroup();
            foreach (var res in ResponseGroupViewModels)
            {
                var resGroup = res.GetResponseGroup();
                resGroup.AnalysisRangeSetting.AnalysisFields = commonGroup.AnalysisRangeSetting.AnalysisFields.Clone() as AnalysisFields;
                resGroup.AnalysisRangeSetting.AnalysisZStack = commonGroup.AnalysisRangeSetting.AnalysisZStack.Clone() as AnalysisZStack;
                responseSetting.ResponseGroupList.Add(resGroup);
            }

            // Gate names come from ProtocolProvider and are assigned by position; the user-edited
            // Caption is kept separately.
            var Captions = ProtocolProvider.GetGateNames(ResponseGroupViewModels.Count);
            for (int i = 0; i < ResponseGroupViewModels.Count; i++)
            {
                responseSetting.ResponseGroupList[i].Name = Captions[i];
            }

            // This replaces the clones set above with the objects read from
            // TrainCommonResponseGroupViewModel.AnalysisRangeSetting, so every group receives the
            // same AnalysisFields and AnalysisZStack references.
            for (int i = 0; i < ResponseGroupViewModels.Count; i++)
            {
                responseSetting.ResponseGroupList[i].AnalysisRangeSetting.AnalysisFields = TrainCommonResponseGroupViewModel.AnalysisRangeSetting.AnalysisFields;
                responseSetting.ResponseGroupList[i].AnalysisRangeSetting.AnalysisZStack = TrainCommonResponseGroupViewModel.AnalysisRangeSetting.AnalysisZStack;
            }

            responseSetting.DeepLearningTrainSetting = DeepLearningTrainSettingViewModel.GetDeepLearningTrainSetting();

            // The prediction range object is returned directly, not cloned.
            var predictAnalysisRangeSetting = PredictResponseGroupViewModel.AnalysisRangeSetting;

            return new Tuple<DeepImageResponseSetting, AnalysisRangeSetting>(responseSetting, predictAnalysisRangeSetting);
        }

        /// <summary>
        /// 選択チャンネルの変更時のイベント
        /// </summary>
        void ChVM_SelectedChanged(object sender, EventArgs e)
        {
            // Recounts every item on each change instead of adjusting by one.
            this.selectedChannelCount = this.ChList.Count(item => item.IsSelected);
        }

        /// <summary>
        /// ResponseGroupの追加を行います。
        /// </summary>
        void AddResponseGroup()
        {
            // Requires Initialize to have run, because predictResponseGroupViewModel is
            // dereferenced. The new group starts from a copy of the prediction range.
            var analysisRangeSetting = predictResponseGroupViewModel.AnalysisRangeSetting.Clone() as AnalysisRangeSetting;
            var caption = "new";
            // Appended at the next number with colour index count - 1. For example, with two
            // groups the new one gets number 3 and GetColor(2).
            var number = ResponseGroupViewModels.Count + 1;
            ResponseGroupViewModels.Add(new ResponseGroupViewModel(analysisRangeSetting, isTimePointVisibility, isFieldVisibility, isZStackVisibility, caption, number, new Action(ValidateCaption)));
            ResponseGroupViewModels.Last().Color = GetColor(ResponseGroupViewModels.Count - 1);
            // Revalidates at once, because a second "new" caption collides with the first.
            ValidateCaption();
        }

        /// <summary>
        /// 識別群数を数値に落とし込みます。
        /// 識別群数はAssembleGateInfoViewModelBase.BrushListをローテーションに使用しています。
        /// </summary>
        /// <param name="count">個数</param>
        private Color GetColor(int count)
        {
            // The modulo makes colours cycle through the shared brush list once groups outnumber
            // brushes; an empty list would throw a divide-by-zero exception.
            var brushIndex = count % AssembleGateInfoViewModelBase.BrushList.Count;
            return AssembleGateInfoViewModelBase.BrushList[brushIndex].Color;
        }

        /// <summary>
        /// ResponseGroupの削除を行います。
        /// </summary>
        void DeleteResponseGroup()
        {
            // After removal, groups are renumbered 1 to n so numbers stay contiguous; colours are
            // not reassigned. Revalidating can clear an error that the removed group's duplicate
            // caption had caused.
            ResponseGroupViewModels.Remove(SelectedResponseGroupViewModel);
            var count = 1;
            foreach (var response in ResponseGroupViewModels )
            {
                response.Number = count;
                count++;
            }
            ValidateCaption();
        }

        /// <summary>
        /// CaptionのValidationを行います。
        /// </summary>
        void ValidateCaption()
        {
            // The first pass sets every flag from the file-name check alone, which also clears old
            // duplicate errors. The second pass flags both members of each equal pair using
            // case-sensitive string equality. For example, captions "A", "B", "A" flag groups 1
            // and 3.
            var responseViewModels = this.ResponseGroupViewModels;
            // ファイル名として使用できるかチェックする
            for (int i = 0; i < responseViewModels.Count; i++)
            {
                responseViewModels[i].IsCaptionError = FileUtil.CheckInvalidCharInFileName(responseViewModels[i].Caption) == false;
            }

            // 重複データエラー表示
            for (int i = 0; i < responseViewModels.Count; i++)
            {
                for (int j = i + 1; j < responseViewModels.Count; j++)
                {
                    if (responseViewModels[j].Caption == responseViewModels[i].Caption)
                    {
                        responseViewModels[j].IsCaptionError = true;
                        responseViewModels[i].IsCaptionError = true;
                    }
                }
            }
        }

        /// <summary>
        /// OKボタンの実行可能状態を取得します。
        /// 以下の条件で表示を変えます。
        /// 選択Chが1以上、かつ構造がサポートするch数以下
        /// ResponseGroupViewModels のCaptionにエラーがない
        /// 各識別群の学習範囲に重複がない
        /// </summary>
        bool CanOKCommand()
        {
            // Runs as the OK command's can-execute check and writes ErrorMessage as a side effect.
            // Checks run in order and stop at the first failure. The channel limit depends on the
            // selected network structure.
            var maxCount = SelectTrainChanelWindowViewModel.GetMaxInputChannelNumber(DeepLearningTrainSettingViewModel.SelectedStructureMenu.StructureType);

            if (selectedChannelCount < 1)
            {
                ErrorMessage = "Select  train channels.";
                return false;
            }

            if (selectedChannelCount > maxCount)
            {
                ErrorMessage = "Select  train channels less than " + maxCount + " .";
                return false;
            }


            if (ResponseGroupViewModels.Any(g => g.IsCaptionError ))
            {
                ErrorMessage = "Please check the captions.";
                return false;
            }

            // ResponseGroupの　TimePointとWellの一覧を作る
            var responseGroupList = new List<HashSet<Tuple<int, int, int>>>();
            foreach (var response in ResponseGroupViewModels)
            {
                // Each group yields a set of tuples of three ints for its train range; a null set
                // means the group's range cannot be used.
                responseGroupList.Add(response.CreateTimePointAndWellsTuple());
            }

            if  (responseGroupList.Any((key) => key == null)) 
            { 
                ErrorMessage = "Please check Train Range.";
                return false;
            }

            // 個々の識別群で被りがないか確認する

            for (int i = 0; i < responseGroupList.Count - 1; i++)
            {
                // Every pair of groups is compared once. Any tuple shared by two groups, such as
                // the same time point and well picked in groups 1 and 3, disables OK.
                var baseGroup = responseGroupList[i];
                for (int j = i + 1; j < responseGroupList.Count; j++)
                {
                    foreach (var tuple in responseGroupList[j])
                    {
                        if (baseGroup.Contains(tuple))
                        {
                            ErrorMessage = "Please check Train Range.";
                            return false;
                        }
                   }
                }
            }
            // Clears any message left by an earlier failed check.
            ErrorMessage = "";
            return true;
        }

        #region Command

        /// <summary>
        /// Group追加コマンドのプロパティを取得、設定を行います。
        /// </summary>
        public ICommand AddCommand
        {
            get
            {
                // Created on first access and then reused, so bindings always get the same
                // instance.
                if (addCommand == null)
                {
                    addCommand = new RelayCommand(() =>
                    {
                        AddResponseGroup();

                    }, () =>
                    {
                        // Allows at most 10 groups.
                        return ResponseGroupViewModels.Count < 10;

                    });
                }
                return addCommand;
            }
        }
        RelayCommand addCommand;


        /// <summary>
        /// 識別群削除コマンドのプロパティを取得、設定を行います。
        /// </summary>
        public ICommand DeleteCommand
        {
            get
            {
                if (deleteCommand == null)
                {
                    deleteCommand = new RelayCommand(() =>
                    {
                            DeleteResponseGroup();
                    }, () =>
                    {
                            // Deletion needs a selected group and at least three groups, so the
                            // list never drops below two.
                            return ResponseGroupViewModels.Count > 2 && this.SelectedResponseGroupViewModel != null;

                    });
                }
                return deleteCommand;
            }
        }
        RelayCommand deleteCommand;

        /// <summary>
        /// OK用Commandを取得します。
        /// </summary>
        public ICommand OKCommand
        {
            get
            {
                if (okCommand == null)
                {
                    okCommand = new RelayCommand<System.Windows.Window>((System.Windows.Window window) =>
                    {
                        // The window comes in as the command parameter; setting DialogResult to
                        // true tells the caller to read GetDeepImageResponseSetting.
                        window.DialogResult = true;
                        window.Close();
                    }, (System.Windows.Window window) =>
                    {
                        return CanOKCommand();
                    });
                }
                return okCommand;
            }
        }
        RelayCommand<System.Windows.Window> okCommand;

        /// <summary>
        /// Cancel用Commandを取得します。
        /// </summary>
        public ICommand CancelCommand
        {
            get
            {
                if (cancelCommand == null)
                {
                    cancelCommand = new RelayCommand<System.Windows.Window>((System.Windows.Window window) =>
                    {
                        window.DialogResult = false;
                        window.Close();
                    }, (System.Windows.Window  window)=>
                    {
                        // Cancel is always available and returns false as the dialog result.
                        return true;
                    });
                }
                return cancelCommand;
            }
        }
        RelayCommand<System.Windows.Window> cancelCommand;

        /// <summary>
        /// 処理を破棄します。
        /// </summary>
        public void Dispose()
        {
            // Detaches the handlers that InitializeBase attached to every channel item.
            foreach (var ch in chList)
            {
                ch.SelectedChanged -= ChVM_SelectedChanged;
            }
        }

        #endregion
    }
}
