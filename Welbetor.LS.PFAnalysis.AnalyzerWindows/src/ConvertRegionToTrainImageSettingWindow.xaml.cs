/*
 * Backs a dialog where each region row, built from a list of (tree, node, caption) triples, gets a
 * train label and a selected flag; the rows then become TrainSegmentationPaintInformation entries.
 * Initialize fills RegionTrainLabels and records the class count in maxLabel. UpdateInitialize
 * later moves labels to fit a changed class count and uses maxLabel as the previous value, so
 * Initialize has to run first for that comparison to mean anything. OkCommand rebuilds Result from
 * the rows and closes the window with DialogResult true. CancelCommand closes with false and
 * leaves Result as it was.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using GalaSoft.MvvmLight.CommandWpf;
using Welbetor.LS.PF.ControlLibrary;
using Welbetor.LS.PFAnalysis.Model;
using Welbetor.LS.PFAnalysis.Provider;
using Welbetor.LS.PFData.Utility;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    /// <summary>
    /// ConvertRegionToTrainImageSettingViewModel class.
    /// </summary>
    public class ConvertRegionToTrainImageSettingViewModel : ViewModelBase
    {
        /// <summary>
        /// Starts empty rather than null, so Initialize can add to it directly. Initialize only
        /// appends, so a second call adds every row again.
        /// </summary>
        private ObservableCollection<RegionLabelItemViewModel> regionTrainLabels = new ObservableCollection<RegionLabelItemViewModel>();
        public WindowItemProvider WindowItemProvider
        {
            // Read from the application-wide provider on every get; nothing is cached here.
            get { return AppProvider.Current.WindowItem; }
        }

        /// <summary>
        /// select region trainlabel 
        /// </summary>
        RegionLabelItemViewModel selectedRegionTrainLabel;

        /// <summary>
        /// 選択されているRegiontrainlabel
        /// </summary>
        public RegionLabelItemViewModel SelectedRegionTrainLabel
        {
            get { return selectedRegionTrainLabel; }
            set
            {
                selectedRegionTrainLabel = value;
                this.RaisePropertyChanged("SelectedRegionTrainLabel");
            }
        }

        /// <summary>
        /// Regiontrainlabel一覧
        /// </summary>
        public ObservableCollection<RegionLabelItemViewModel> RegionTrainLabels
        {
            get { return regionTrainLabels; }
            set
            {
                regionTrainLabels = value;
                this.RaisePropertyChanged("RegionTrainLabels");
            }
        }

        /// <summary>
        /// Filled only by OkCommand, which clears it first. After Cancel it keeps whatever it held
        /// before.
        /// </summary>
        List<TrainSegmentationPaintInformation> result = new List<TrainSegmentationPaintInformation>();
        public List<TrainSegmentationPaintInformation> Result
        {
            get { return result; }
            set { result = value; }
        }

        int boundaryThickness;
        public int BoundaryThickness
        {
            get { return boundaryThickness; }
            set
            {
                boundaryThickness = value;
                this.RaisePropertyChanged("BoundaryThickness");
            }
        }

        /// <summary>
        /// Defaults to true when the view model is created; this class only stores and announces it
        /// for the dialog's caller.
        /// </summary>
        bool isPaintLinkOrderFromChildToParent = true;
        public bool IsPaintLinkOrderFromChildToParent
        {
            get { return isPaintLinkOrderFromChildToParent; }
            set
            {
                isPaintLinkOrderFromChildToParent = value;
                this.RaisePropertyChanged("IsPaintLinkOrderFromChildToParent");
            }
        }

        /// <summary>
        /// Class count last applied to the rows, which UpdateInitialize compares against to decide
        /// whether labels need moving. It is zero until Initialize runs.
        /// </summary>
        int maxLabel;
        /// <summary>
        /// Builds one row per triple in list order, using Item1 as tree name, Item2 as node name
        /// and Item3 as caption. The row index decides the starting label.
        /// </summary>
        public void Initialize(List<Tuple<string, string, string>> objectInfos, int classCount)
        {
            maxLabel = classCount;
            for (int i = 0; i < objectInfos.Count; i++)
            {
                Tuple<string, string, string> item = objectInfos[i];
                // Worked example with classCount 4: rows 0, 1 and 2 get labels 1, 2 and 3, and row
                // 3 and any later row also get 3, so no row starts on label classCount. Every row
                // gets LabelMax equal to classCount.
                var vm = new RegionLabelItemViewModel()
                {
                    TreeName = item.Item1,
                    NodeName = item.Item2,
                    Caption = item.Item3,
                    IsSelected = true, // 既定値はTrue(※元々Train機能でも全て選択された状態で使用していた機能の為)
                    Label = i + 2 > classCount ? classCount - 1 : i + 1, // i+2==ClassCount( == Backgroundラベル)の場合は1つ前のラベルを振る。.classCount番目のlabelがbackgroundなので、その一つ前になるように
                    LabelMax = classCount,
                };
                RegionTrainLabels.Add(vm);
            }
        }

        /// <summary>
        /// class count更新中にbackgroundのとき（Modelに保存しているとき）、Labelを更新しないように
        /// </summary>
        public void UpdateInitialize(int classCount)
        {
            // Does nothing when the count is unchanged. Going from 4 to 3, a label of 4 (the old
            // maximum) becomes 3, a label of 3 becomes 2, and labels 1 and 2 stay. Going up from 3
            // to 5 only updates LabelMax, because no existing label can reach the new maximum.
            if (maxLabel != classCount)
            {
                int oldMaxLabel = maxLabel;
                maxLabel = classCount;
                foreach (var item in RegionTrainLabels)
                {
                    item.LabelMax = maxLabel;
                    // Labels at or above the new maximum are lowered to maxLabel - 1, the last
                    // label before the background label; a row on the old background label stays
                    // on the background label. Labels that are still in range keep their value.
                    if (item.Label >= maxLabel)
                    {
                        item.Label = item.Label == oldMaxLabel ? maxLabel : maxLabel - 1;
                    }
                }
            }
        }

        #region Class

        /// <summary>
        /// One editable row of the dialog. Caption, Label, LabelMax and IsSelected raise change
        /// notifications for binding, while TreeName and NodeName are plain stored values that are
        /// copied into the result.
        /// </summary>
        public class RegionLabelItemViewModel : ViewModelBase
        {
            bool isSelected;
            public bool IsSelected
            {
                get { return isSelected; }
                set
                {
                    isSelected = value;
                    RaisePropertyChanged("IsSelected");
                }
            }

            string caption;
            public string Caption
            {
                get
                {
                    return caption;

                }
                set
                {
                    caption = value;
                    this.RaisePropertyChanged("Caption");
                }
            }

            int label;
            public int Label
            {
                get
                {
                    return label;
                }
                set
                {
                    label = value;
                    this.RaisePropertyChanged("Label");
                }
            }

            int labelMax;
            public int LabelMax
            {
                get
                {
                    return labelMax;
                }
                set
                {
                    labelMax = value;
                    this.RaisePropertyChanged("LabelMax");
                }
            }

            string treeName;
            /// <summary>
            /// 画像の種類の情報を格納する
            /// 例)"Find lookup", "Cell", "Good", etc...
            /// </summary>
            public string TreeName
            {
                get 
                { 
                    return treeName; 
                }
                set
                {
                    treeName = value;
                }
            }

            string nodeName;
            /// <summary>
            /// 画像の種類の情報を格納する
            /// 例)Initialize: DeepConvertImageSetting.IsTarget = false の場合, 
            ///      nodeName = InductiveCell.OCVImageName
            ///    DeepConvertImageSetting.IsTarget = true  の場合, 
            ///      nodeName = InductiveCell.OCVImageName + "_" + index 
            /// 
            /// </summary>
            public string NodeName
            {
                get 
                { 
                    return nodeName; 
                }
                set
                {
                    nodeName = value;
                }
            }
        }

        #endregion

        #region Button command

        /// <summary>
        /// Created on the first read of OkCommand and reused afterwards; the command parameter is
        /// the dialog window itself.
        /// </summary>
        RelayCommand<Window> okCommand;
        public System.Windows.Input.ICommand OkCommand
        {
            get
            {
                if (this.okCommand == null)
                {
                    this.okCommand = new RelayCommand<Window>(window =>
                    {
                        // Clearing first keeps a repeated OK from adding each row twice.
                        Result.Clear();
                        foreach (RegionLabelItemViewModel vm in this.RegionTrainLabels)
                        {
                            // Every row is written, selected or not, and its selection is passed
                            // along. The label is narrowed to a byte, which in an unchecked
                            // context keeps only its low 8 bits.
                            var region = new TrainSegmentationPaintInformation(vm.TreeName, vm.NodeName, vm.Caption, (byte)vm.Label, vm.IsSelected);
                            Result.Add(region);
                        }
                        // WPF allows setting DialogResult only on a window opened with ShowDialog,
                        // and that call then returns true to the caller, who reads Result
                        // afterwards.
                        window.DialogResult = true;
                        window.Close();
                    }, window => true);
                }

                return this.okCommand;
            }
        }

        RelayCommand<Window> cancelCommand;
        public System.Windows.Input.ICommand CancelCommand
        {
            get
            {
                if (this.cancelCommand == null)
                {
                    // Result is not touched here, so after a false ShowDialog it still holds the
                    // rows from any earlier OK.
                    this.cancelCommand = new RelayCommand<Window>(window =>
                    {
                        window.DialogResult = false;
                        window.Close();
                    }, window => true);
                }

                return this.cancelCommand;
            }
        }
        #endregion
    }
}
