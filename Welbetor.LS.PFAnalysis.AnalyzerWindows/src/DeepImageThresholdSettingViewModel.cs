/*
 * Backs a dialog that sets up deep-learning threshold training: it builds one selectable item per
 * channel and keeps the train type, a delete-train-data flag, a prediction range view model and a
 * training-settings view model. One of the two Initialize overloads must run first. Both call
 * InitializeBase, which fills the channel list and decides which range controls are visible from
 * the viewed measurement block. Channel selection events keep a cached count that CanOKCommand
 * checks, along with dose or time-point variety, before OK closes the window with a true result.
 * GetDeepImageThresholdSetting then packs the current state into a setting and the prediction
 * range, and Dispose detaches the channel handlers.
 */
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Welbetor.LS.PF.ControlLibrary;
using Welbetor.LS.PFAnalysis.Model;
using Welbetor.LS.PFAnalysis.Provider;
using Welbetor.LS.PFData.MetaData;
using GalaSoft.MvvmLight.CommandWpf;


namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    public class DeepImageThresholdSettingViewModel : ViewModelBase, IDisposable
    {
        /// <summary>
        /// Resolved from AppProvider.Current on every access rather than stored, so visibility and
        /// validation checks read whatever ViewMeasurement the provider holds at that moment.
        /// </summary>
        public WindowItemProvider WindowItemProvider => AppProvider.Current.WindowItem;

        private bool deleteTrainData = true;
        public bool DeleteTrainData
        {
            get => deleteTrainData;
            set
            {
                deleteTrainData = value;
                RaisePropertyChanged(nameof(DeleteTrainData));
            }
        }

       
        /// <summary>
        /// Updated only in ChVM_SelectedChanged and read by CanOKCommand; it starts at 0, so OK
        /// stays disabled until a selection event has fired.
        /// </summary>
        private int selectedChannelCount;
        /// <summary>
        /// These three flags are set in InitializeBase and passed into the ResponseGroupViewModel,
        /// so they must be set before that view model is constructed.
        /// </summary>
        private bool isTimePointVisibility;
        private bool isZStackVisibility;
        private bool isFieldVisibility;

      
        private DeepImageThresholdTrainType trainType;

        public DeepImageThresholdTrainType TrainType
        {
            get => trainType;
            set
            {
                trainType = value;
                RaisePropertyChanged(nameof(TrainType));
            }
        }

        /// <summary>
        /// Holds one item per channel in ChannelSetting order; position i stands for channel number
        /// i + 1, which both the restore loop and GetDeepImageThresholdSetting rely on.
        /// </summary>
        private List<TrainChanelItemViewModel> chList = new List<TrainChanelItemViewModel>();
        public List<TrainChanelItemViewModel> ChList
        {
            get => chList;
            set
            {
                chList = value;
                RaisePropertyChanged(nameof(ChList));
            }
        }

        private ResponseGroupViewModel predictResponseGroupViewModel;
        public ResponseGroupViewModel PredictResponseGroupViewModel
        {
            get => predictResponseGroupViewModel;
            set
            {
                predictResponseGroupViewModel = value;
            }
        }

        private DeepLearningTrainSettingViewModel deepLearningTrainSettingViewModel;
        public DeepLearningTrainSettingViewModel DeepLearningTrainSettingViewModel
        {
            get => deepLearningTrainSettingViewModel;
            set
            {
                deepLearningTrainSettingViewModel = value;
                RaisePropertyChanged(nameof(DeepLearningTrainSettingViewModel));
            }
        }

        private string errorMessage;
        public string ErrorMessage
        {
            get => errorMessage;
            set
            {
                errorMessage = value;
                RaisePropertyChanged(nameof(ErrorMessage));
            }
        }

        /// <summary>
        /// New-setting overload: channels start unselected and the train type keeps its default.
        /// The prediction range is built from the result of Clone() on analysisRangeSetting rather
        /// than from the passed object.
        /// </summary>
        public void Initialize(
            MeasurementBlock block,
            ChannelSetting channelSetting,
            AnalysisRangeSetting analysisRangeSetting)
        {
            InitializeBase(block, channelSetting);
            this.PredictResponseGroupViewModel = new ResponseGroupViewModel(
                analysisRangeSetting.Clone() as AnalysisRangeSetting,
                isTimePointVisibility,
                isFieldVisibility,
                isZStackVisibility,
                "Nega",
                0,
                null);
        }

        /// <summary>
        /// Edit overload: restores the train type, delete flag, selected channels and training
        /// settings from an existing setting. Unlike the other overload, it hands
        /// analysisRangeSetting itself to the ResponseGroupViewModel.
        /// </summary>
        public void Initialize(
            MeasurementBlock block,
            ChannelSetting channelSetting,
            DeepImageThresholdSetting deepImageThresholdSetting,
            AnalysisRangeSetting analysisRangeSetting)
        {
            InitializeBase(block, channelSetting);
            TrainType = deepImageThresholdSetting.TrainType;
            this.DeleteTrainData = deepImageThresholdSetting.DeleteTrainData;


            // InputChannelList holds 1-based channel numbers, so channel 3 selects ChList[2]; a
            // number outside 1..ChList.Count throws ArgumentOutOfRangeException.
            foreach (var ch in deepImageThresholdSetting.InputChannelList)
            {
                ChList[ch - 1].IsSelected = true;
            }
          
            PredictResponseGroupViewModel = new ResponseGroupViewModel(
                analysisRangeSetting,
                isTimePointVisibility,
                isFieldVisibility,
                isZStackVisibility,
                "Nega",
                0,
                null);
            // Runs after InitializeBase has set the QualityManagement and 500 defaults, so the
            // stored training settings replace them.
            DeepLearningTrainSettingViewModel.Initialize(deepImageThresholdSetting.DeepLearningTrainSetting);

        }

        /// <summary>
        /// Appends to chList without clearing it, and creates a fresh
        /// DeepLearningTrainSettingViewModel with default values each time it runs.
        /// </summary>
        void InitializeBase(MeasurementBlock block, ChannelSetting channelSetting)
        {
            foreach (var ch in channelSetting)
            {
                TrainChanelItemViewModel channelItemViewModel = new TrainChanelItemViewModel();
                // Subscribes before the item is initialized, so any selection change the item
                // raises during Initialize also reaches the count.
                channelItemViewModel.SelectedChanged += ChVM_SelectedChanged;
                channelItemViewModel.Initialize(ch, block.ChannelList);
                this.chList.Add(channelItemViewModel);
            }

            // A dimension's range controls show only when the viewed block spans more than one
            // value; for example, TMin 1 and TMax 1 hides time points. These flags read the
            // provider's block, not the block parameter.
            this.isTimePointVisibility = WindowItemProvider.ViewMeasurement.MeasurementBlock.TMin != WindowItemProvider.ViewMeasurement.MeasurementBlock.TMax;
            this.isZStackVisibility = WindowItemProvider.ViewMeasurement.MeasurementBlock.ZMin != WindowItemProvider.ViewMeasurement.MeasurementBlock.ZMax;
            this.isFieldVisibility = WindowItemProvider.ViewMeasurement.MeasurementBlock.FMin != WindowItemProvider.ViewMeasurement.MeasurementBlock.FMax;
            DeepLearningTrainSettingViewModel = new DeepLearningTrainSettingViewModel();
            DeepLearningTrainSettingViewModel.Initialize(DeepLearningTrainModeType.QualityManagement, 500);
        }

        /// <summary>
        /// Selected items map to 1-based channel numbers, so selections at positions 0 and 2 yield
        /// [1, 3]. The returned range is the ResponseGroupViewModel's current AnalysisRangeSetting.
        /// </summary>
        public Tuple<DeepImageThresholdSetting, AnalysisRangeSetting> GetDeepImageThresholdSetting()
        {
            var threshold = new DeepImageThresholdSetting()
            {
                TrainType = TrainType,
                DeleteTrainData = this.DeleteTrainData,
            };
            List<int> inputChannelList = new List<int>();
            for (int i = 0; i < chList.Count; i++)
            {
                if (chList[i].IsSelected)
                {
                    inputChannelList.Add(i + 1);
                }
            }
            threshold.InputChannelList = inputChannelList;
            threshold.DeepLearningTrainSetting = this.DeepLearningTrainSettingViewModel.GetDeepLearningTrainSetting();

            var predictRangeSetting = this.PredictResponseGroupViewModel.AnalysisRangeSetting;
            return new Tuple<DeepImageThresholdSetting, AnalysisRangeSetting>(threshold, predictRangeSetting);
        }

        private void ChVM_SelectedChanged(object sender, EventArgs e)
        {
            // Recounts the whole list on every change instead of incrementing, so the cache
            // matches the items whatever order the events arrive in.
            selectedChannelCount = ChList.Count(item => item.IsSelected);
        }

        /// <summary>
        /// Used as the OK command's can-execute check, so it also sets ErrorMessage for display and
        /// clears it to empty on success. The checks run in order: at least one channel, no more
        /// than the structure type's maximum, then variety in dose or time point depending on the
        /// train type.
        /// </summary>
        private bool CanOKCommand()
        {
            int maxInputChannelNumber = SelectTrainChanelWindowViewModel.GetMaxInputChannelNumber(this.DeepLearningTrainSettingViewModel.SelectedStructureMenu.StructureType);

            if (this.selectedChannelCount < 1)
            {
                ErrorMessage = "Select  train channels.";
                return false;
            }

            // A count equal to the maximum passes; only counts above it fail.
            if (this.selectedChannelCount > maxInputChannelNumber)
            {
                ErrorMessage = $"Select  train channels less than {maxInputChannelNumber} .";
                return false;
            }

            if (TrainType == DeepImageThresholdTrainType.Dose)
            {
                var expInfo = WindowItemProvider.ViewMeasurement.GetExperimentInfo();
                if (expInfo == null)
                {
                    ErrorMessage = "ExperimentInfo is not setting.";
                    return false;
                }

                // Takes the row and column of each well marked for analysis in the prediction
                // range. Tuple compares by value, so the HashSet lookup below matches experiment
                // wells at the same positions.
                List<Tuple<int, int>> predictDoses = PredictResponseGroupViewModel.AnalysisRangeSetting.AnalysisWells.Where(w => w.IsAnalysis)
                .Select(w => new Tuple<int, int>(w.Row, w.Column)).ToList(); ;

                HashSet<Tuple<int, int>> hashsetNumbers = new HashSet<Tuple<int, int>>();
                predictDoses.ForEach(n => hashsetNumbers.Add(n));
                var analysisList = expInfo.WellDataList
                    .Where(w => hashsetNumbers.Contains(new Tuple<int, int>(w.Row, w.Column))).ToList();
                // For example, selected wells with doses 0, 10 and 10 give [0, 10], which passes.
                var doses = analysisList.Select(w => w.DoseAmount).Distinct().OrderBy(d => d).ToList();
                // Fewer than two distinct doses fails, including when no selected well has
                // experiment data.
                if (doses.Count <= 1)
                {
                    ErrorMessage = "Dose doesn't have multi values.";
                    return false;
                }

            }
            else if (TrainType == DeepImageThresholdTrainType.TimePoint)
            {
                MeasurementBlock block = WindowItemProvider.ViewMeasurement.MeasurementBlock;
                // Lists the prediction range's time points within the viewed block's TMin..TMax; a
                // single time point fails the check.
                var tPoints = PredictResponseGroupViewModel.AnalysisRangeSetting.AnalysisTimePoints.GetTimePointList(block.TMin, block.TMax);
                if (tPoints.ToList().Count <= 1)
                {
                    ErrorMessage = "TimePoint doesn't have multi values.";
                    return false;
                }
            }

            ErrorMessage = "";
            return true;
        }

        #region Command

        private RelayCommand<Window> okCommand;
        public ICommand OKCommand
        {
            get
            {
                // Built once on first access; its can-execute delegate calls CanOKCommand, so
                // validation and ErrorMessage refresh each time WPF requeries command state.
                return okCommand ?? (okCommand = new RelayCommand<Window>(window =>
                {
                    window.DialogResult = true;
                    window.Close();
                },
                window =>
                {
                    return this.CanOKCommand();
                }));
            }
        }

        private RelayCommand<Window> cancelCommand;
        public ICommand CancelCommand
        {
            get
            {
                // Always enabled; reports a false dialog result to the caller.
                return cancelCommand ?? (cancelCommand = new RelayCommand<Window>(window =>
                {
                    window.DialogResult = false;
                    window.Close();
                },
                window =>
                {
                    return true;
                }));
            }
        }

        #endregion

        /// <summary>
        /// Detaches the handler from every channel item so the items no longer hold a reference to
        /// this view model.
        /// </summary>
        public void Dispose()
        {
            foreach (var ch in chList)
            {
                ch.SelectedChanged -= ChVM_SelectedChanged;
            }
        }
    }
}
