/*
 * Backs a dialog for picking which channels to train on and naming the output directory.
 * Initialize wraps each channel of the setting in a TrainChanelItemViewModel and subscribes to its
 * SelectedChanged event, so every selection toggle recounts SelectedChannelCount. Close removes
 * those subscriptions. CanCommit combines the selection count, an optional locked channel count
 * and the directory-name check, and both SelectedChannelCount and UserDefineDirectoryName announce
 * it when they change. Static helpers map a channel count to the structure types offered and a
 * structure type to its maximum channel count.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using GalaSoft.MvvmLight.CommandWpf;
using Welbetor.LS.PF.ControlLibrary;
using Welbetor.LS.PF.Utility;
using Welbetor.LS.PFAnalysis.AnalyzerWindows.Resource;
using Welbetor.LS.PFAnalysis.Model;
using Welbetor.LS.PFAnalysis.Provider;
using Welbetor.LS.PFData.MetaData;
using Channel = Welbetor.LS.PFAnalysis.Model.Channel;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    /// <summary>
    /// chanel item vm 
    /// </summary>
    public class TrainChanelItemViewModel : ChannelSettingItemViewModel
    {
        bool isSelected;
        public bool IsSelected
        {
            get { return isSelected; }
            set
            {
                isSelected = value;
                RaisePropertyChanged("IsSelected");
                // Raised on every assignment, even when the value is unchanged, which makes the
                // owning view model recount its selection.
                SelectedChanged(this, EventArgs.Empty); // raise event
            }
        }

        /// <summary>
        /// Starting with an empty handler keeps the invocation above from failing when nobody has
        /// subscribed.
        /// </summary>
        public event EventHandler SelectedChanged = (sender, arg) => { };
        public event Action<object, System.Windows.RoutedEventArgs> SelectedChanged2 = (sender, arg) => { };
    }

    /// <summary>
    /// SelectTrainChanelWindowViewModel class.
    /// </summary>
    public class SelectTrainChanelWindowViewModel : ViewModelBase
    {
        public WindowItemProvider WindowItemProvider
        {
            get { return AppProvider.Current.WindowItem; }
        }


        List<TrainChanelItemViewModel> chList = new List<TrainChanelItemViewModel>();
        public List<TrainChanelItemViewModel> ChList
        {
            get { return chList; }
            set
            {
                chList = value;
                this.RaisePropertyChanged("ChList");
            }
        }

        int selectedChannelCount;
        public int SelectedChannelCount
        {
            get { return selectedChannelCount; }
            set
            {
                selectedChannelCount = value;
                this.RaisePropertyChanged("SelectedChannelCount");
                // CanCommit is computed, so it has to be announced here for bindings to
                // re-evaluate it.
                this.RaisePropertyChanged("CanCommit");
            }
        }

        public bool CanCommit
        {
            get
            {
                // Without a lock, 0 selected gives false, 1 to 3 give true if the name is valid,
                // and 4 gives false. With a lock of 2, only exactly 2 selected channels pass, and
                // the train-mode upper limit is not checked.
                if (!this.lockChannelCount.HasValue)
                {
                    return this.SelectedChannelCount >= 1 && this.SelectedChannelCount <= GetMaxInputChannelNumber(this.trainModeType) && !IsDirectoryNameError;
                }
                else
                {
                    return this.SelectedChannelCount == this.lockChannelCount.Value && !IsDirectoryNameError;
                }
            }
        }

        /// <summary>
        /// Initial name, replaced by analysisSuffix when Initialize runs.
        /// </summary>
        string userDefineDirectoryName = "Parameterset";
        Nullable<int> lockChannelCount;
        private DeepLearningTrainModeType trainModeType;

        /// <summary>
        /// Stores the lock and the train mode that CanCommit reads, and assigns the suffix through
        /// the property so its name check runs. Channel rows are appended to ChList without
        /// clearing it first, and each row receives block.ChannelList.
        /// </summary>
        public void Initialize(ChannelSetting setting, MeasurementBlock block, Nullable<int> lockChannelCount, string analysisSuffix, DeepLearningTrainModeType trainMode)
        {
            this.lockChannelCount = lockChannelCount;
            this.UserDefineDirectoryName = analysisSuffix;
            trainModeType = trainMode;

            foreach (Channel item in setting)
            {
                TrainChanelItemViewModel chVM = new TrainChanelItemViewModel();
                chVM.SelectedChanged += ChVM_SelectedChanged;
                chVM.Initialize(item, block.ChannelList);
                this.ChList.Add(chVM);
            }
        }

        public void Close()
        {
            foreach (TrainChanelItemViewModel chVM in this.ChList)
            {
                // Detaching here stops the channel rows from keeping this view model reachable
                // through their event lists.
                chVM.SelectedChanged -= ChVM_SelectedChanged;
            }
        }

        void ChVM_SelectedChanged(object sender, EventArgs e)
        {
            // Recounts all rows instead of adjusting by one, so the count stays right whichever
            // row changed and however often it fired.
            SelectedChannelCount = ChList.Count(item => item.IsSelected);
        }

        /// <summary>
        /// Returns 3 for every train mode, segmentation or not.
        /// </summary>
        private static int GetMaxInputChannelNumber(DeepLearningTrainModeType type)
        {
            if (type == DeepLearningTrainModeType.Segmentation)
            {// train のときは chanel 数=3 固定（現処理では必要無い）
                return 3;
            }
            return 3;
        }

        /// <summary>
        /// Every returned list begins with U_Net. Counts up to 3, including zero or negatives, then
        /// add U_Net, SegNet and PSPNet; counts from 4 to 10 add U_Net once more; anything above 10
        /// throws a plain Exception.
        /// </summary>
        public static List<DeepLearningStructureType> GetPossibleDeepLearningStructureType(int inputChanneNumber)
        {
            var result = new List<DeepLearningStructureType>();
            result.Add(DeepLearningStructureType.U_Net);
            if (inputChanneNumber <= 3)
            {
                result.Add(DeepLearningStructureType.U_Net);
                result.Add(DeepLearningStructureType.SegNet);
                result.Add(DeepLearningStructureType.PSPNet);
                return result;
            }
            else if (inputChanneNumber <= 10)
            {
                result.Add(DeepLearningStructureType.U_Net);
                return result;
            }
            throw new Exception();
        }

        /// <summary>
        /// Returns 3 for U_Net, SegNet and PSPNet, and throws for any other structure type.
        /// </summary>
        public static int GetMaxInputChannelNumber(DeepLearningStructureType type)
        {
            if (type == DeepLearningStructureType.U_Net)
            {
                return 3;
            }
            else if (type == DeepLearningStructureType.SegNet)
            {
                return 3;
            }
            else if (type == DeepLearningStructureType.PSPNet)
            {
                return 3;
            }
            throw new Exception();
        }

        #region Command

        public string UserDefineDirectoryName
        {
            get
            {
                return userDefineDirectoryName;
            }

            set
            {
                userDefineDirectoryName = value;
                // The error flag is the negation of CheckInvalidCharInFileName's result. It is set
                // before CanCommit is announced, so bindings read the updated flag.
                IsDirectoryNameError = !FileUtil.CheckInvalidCharInFileName(value); //not invalid name char.
                this.RaisePropertyChanged("UserDefineDirectoryName");
                this.RaisePropertyChanged("CanCommit");
            }
        }

        private bool isDirectoryNameError;
        public bool IsDirectoryNameError
        {
            get
            {
                return isDirectoryNameError;
            }
            set
            {
                isDirectoryNameError = value;
                RaisePropertyChanged("IsDirectoryNameError");
            }
        }

        bool hasWeightmap = false;
        public bool HasWeightmap
        {
            get
            { return hasWeightmap; }
            set
            {
                hasWeightmap = value;
                this.RaisePropertyChanged("HasWeightmap");
            }
        }
        #endregion
    }
}
