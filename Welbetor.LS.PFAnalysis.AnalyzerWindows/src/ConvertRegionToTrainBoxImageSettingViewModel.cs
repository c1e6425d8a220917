/*
 * Builds one selectable item per region tuple passed to Initialize and takes the caller's class
 * collection as the second list, selecting the first entry of each when it is not empty. The view
 * binds to both lists and to the two selections. Initialize must run before the dialog is shown.
 * The OK and Cancel commands each expect the dialog Window as their parameter. OK copies the
 * current selections into Result and closes that window, while Cancel only closes it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GalaSoft.MvvmLight.CommandWpf;
using Welbetor.LS.PFAnalysis.Provider;
using Welbetor.LS.PF.ControlLibrary;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Input;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    /// <summary>
    /// Dialog state for picking one outlined region and one object class; the caller reads Result
    /// after the window closes with DialogResult true.
    /// </summary>
    public class ConvertRegionToTrainBoxImageSettingViewModel : ViewModelBase
    {
        public ConvertRegionToTrainBoxImageSettingViewModel() { }
        /// <summary>
        /// RegionSettingViewで必要なプロパティだけが含まれている。
        /// </summary>
        public class RegionLabelItemViewModel : ViewModelBase
        {
            private string caption;
            /// <summary>
            /// Only Caption raises a change notification; TreeName and NodeName are plain
            /// auto-properties set once when Initialize creates the item.
            /// </summary>
            public string Caption
            {
                get { return caption; }
                set { caption = value;
                    this.RaisePropertyChanged("Caption");
                }
            }
            public string TreeName{ get;set; }
            public string NodeName { get; set; }
        }
        
        //選択されているItem
        private RegionLabelItemViewModel selectedRegionTrainLabel;

        //AppProviderのWindowItem
        public WindowItemProvider WindowItemProvider
        {
            get
            {
                // Reads AppProvider.Current on every access rather than caching the provider.
                return AppProvider.Current.WindowItem;
            }
        }

        /// <summary>
        /// 選択されているアイテム
        /// </summary>
        public RegionLabelItemViewModel SelectedRegionTrainLabel
        {
            get { return selectedRegionTrainLabel; }
            set { selectedRegionTrainLabel = value; this.RaisePropertyChanged("SelectedRegionTrainLabel"); }
        }

        /// <summary>
        /// アイテム一覧
        /// </summary>
        private ObservableCollection<RegionLabelItemViewModel> regionTrainLabels = new ObservableCollection<RegionLabelItemViewModel>();
        public ObservableCollection<RegionLabelItemViewModel> RegionTrainLabels
        {
            get { return regionTrainLabels; }
            // Replacing the whole collection notifies the view, whereas Initialize adds to
            // whichever instance is current.
            set { regionTrainLabels = value; this.RaisePropertyChanged("RegionTrainLabels"); }
        }

        //選択されているクラスVM
        private IMLClass selectedClassVM;
        public IMLClass SelectedClassVM
        {
            get { return selectedClassVM; }
            set { selectedClassVM = value; this.RaisePropertyChanged("SelectedClassVM"); }
        }
        private ObservableCollection<IMLClass> classVMs;
        public ObservableCollection<IMLClass> ClassVMs
        {
            get { return classVMs; }
            set { classVMs = value; }
        }

        //ダイアログの結果
        private Tuple<string, string, string,int> result;
        public Tuple<string, string, string,int> Result { get { return result; } set { result = value; } }
        /// <summary>
        /// 初期化処理
        /// </summary>
        /// <param name="objectInfos"></param>
        /// <param name="classVMs"></param>
        public void Initialize(List<Tuple<string, string, string>> objectInfos,ObservableCollection<IMLClass> classVMs)
        {
            // Each tuple maps Item1 to TreeName, Item2 to NodeName and Item3 to Caption, so
            // ("TreeA", "Node1", "Region 1") shows as "Region 1". A null list throws at Count.
            for(int i = 0; i<objectInfos.Count;i++)
            {
                var objectInfo = objectInfos[i];
                var item = new RegionLabelItemViewModel()
                {
                    TreeName    =objectInfo.Item1,
                    NodeName    =objectInfo.Item2,
                    Caption     =objectInfo.Item3,
                };
                // Items are appended, so calling Initialize twice keeps the earlier items and adds
                // the new ones after them.
                RegionTrainLabels.Add(item);
            }
            // The caller's collection instance itself is stored, so classes the caller adds or
            // removes later show up here too.
            ClassVMs = classVMs;
            //先頭アイテムを選択状態にする
            if (RegionTrainLabels.Count != 0)
            {
                // With no regions, nothing is selected and OK stays inert until the user picks
                // one.
                SelectedRegionTrainLabel = RegionTrainLabels.First();
            }
            // classVMs is dereferenced here, so passing null throws.
            if(ClassVMs.Count != 0)
            {
                SelectedClassVM = ClassVMs.First();
            }
        }
        //OKボタンを押した時の動作
        private RelayCommand<Window> okCommand;
        public ICommand OkCommand
        {
            get
            {
                // Created on first access and cached, so every binding gets the same command
                // instance.
                if (okCommand == null)
                {
                    // The command parameter must be the dialog Window, since its DialogResult and
                    // Close are called directly.
                    okCommand = new RelayCommand<Window>((window) =>
                    {
                        // OK does nothing until both a region and a class are selected.
                        var selectedRegionTrainLabel = this.selectedRegionTrainLabel;
                        if (selectedRegionTrainLabel == null || SelectedClassVM == null)
                        {
                            return;
                        }
                        // Result is (tree name, node name, caption, class label), set before
                        // DialogResult so it is ready when ShowDialog returns.
                        Result = new Tuple<string, string, string, int>(
                            selectedRegionTrainLabel.TreeName, 
                            selectedRegionTrainLabel.NodeName,
                            selectedRegionTrainLabel.Caption,
                            SelectedClassVM.Label);
                        window.DialogResult = true;
                        window.Close();
                    },
                    (window) => {
                        // CanExecute always returns true, so the button stays enabled and the null
                        // check inside the action is what stops an incomplete selection.
                        return true;
                    });
                }
                return okCommand;
            }
        }
        //Cancelボタンを押した時の動作
        private RelayCommand<Window> cancelCommand;
        public ICommand CancelCommand
        {
            get
            {
                // Lazily created and cached like the OK command.
                if (cancelCommand == null)
                {
                    // Cancel leaves Result untouched, so callers must check DialogResult rather
                    // than Result.
                    cancelCommand = new RelayCommand<Window>((window) =>
                    {
                        // Setting DialogResult is only valid on a window opened with ShowDialog,
                        // and false makes that call return false.
                        window.DialogResult = false;
                        window.Close();
                    },
                    (window) => {
                        return true;
                    });
                }
                return cancelCommand;
            }
        }
    }
}
