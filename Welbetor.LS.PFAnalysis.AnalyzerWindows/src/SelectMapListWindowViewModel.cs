using GalaSoft.MvvmLight.CommandWpf;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Welbetor.LS.PF.ControlLibrary;
using Welbetor.LS.PFAnalysis.AnalyzerWindows.Resource;
using Welbetor.LS.PFAnalysis.Model;
using Welbetor.LS.PFAnalysis.Provider;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    /// <summary>
    /// SelectMapListWindowViewModel class.
    /// </summary>
    public class SelectMapListWindowViewModel : ViewModelBase
    {
        /// <summary>
        /// データ解析モードでの解析条件とマップ一覧
        /// </summary>
        List<AnalysisMapListItem> analysisList = new List<AnalysisMapListItem>();
        public WindowItemProvider WindowItemProvider
        {
            get { return AppProvider.Current.WindowItem; }
        }

        /// <summary>
        /// データ解析モードでの解析条件とマップ一覧
        /// </summary>
        public List<AnalysisMapListItem> AnalysisList
        {
            get { return analysisList; }
            set
            {
                analysisList = value;
                this.RaisePropertyChanged("AnalysisList");
            }
        }

        /// <summary>
        /// Both selections start as empty items, not null. Once one of them is set, the other
        /// becomes null, so code reading either must allow for null.
        /// </summary>
        AnalysisMapListItem selectedAnalysis = new AnalysisMapListItem();
        public AnalysisMapListItem SelectedAnalysis
        {
            get { return selectedAnalysis; }
            set
            {
                selectedAnalysis = value;
                // The backing field is written directly so that the setters do not call each other
                // in a loop. A single change still notifies both properties.
                selectedAnalysis2 = null;
                this.RaisePropertyChanged("SelectedAnalysis");
                this.RaisePropertyChanged("SelectedAnalysis2");
            }
        }

        bool canReOpen;
        public bool CanReOpen
        {
            get { return canReOpen; }
            set
            {
                canReOpen = value;
                this.RaisePropertyChanged("CanReOpen");
            }
        }

        List<AnalysisMapListItem> analysisList2 = new List<AnalysisMapListItem>();
        public List<AnalysisMapListItem> AnalysisList2
        {
            get
            {
                return analysisList2;
            }
            set
            {
                analysisList2 = value;
                this.RaisePropertyChanged("AnalysisList2");
            }
        }

        AnalysisMapListItem selectedAnalysis2 = new AnalysisMapListItem();
        public AnalysisMapListItem SelectedAnalysis2
        {
            get { return selectedAnalysis2; }
            set
            {
                selectedAnalysis2 = value;
                // The two lists share one selection. Picking from this list clears the selection
                // in the first list.
                selectedAnalysis = null;
                this.RaisePropertyChanged("SelectedAnalysis");
                this.RaisePropertyChanged("SelectedAnalysis2");
            }
        }

        /// <summary>
        /// Both OK and Cancel set this flag, so the caller reads it to tell Cancel, which means
        /// start a new analysis, apart from OK, which means open the selected one.
        /// </summary>
        bool isPressedNewButton = false;
        public bool IsPressedNewButton
        {
            get { return isPressedNewButton; }
            set { isPressedNewButton = value; }
        }

        public void Initialize(List<Tuple<string, string, TrainSetting>> analysisFolders, List<Tuple<string, string, TrainSetting>> analysisFolders2, bool canReOpen)
        {
            foreach (Tuple<string, string, TrainSetting> f in analysisFolders)
            {
                var item = new AnalysisMapListItem()
                {
                    Folder = f.Item1,
                    FolderFullName = f.Item2,
                    TrainSetting = f.Item3
                };

                AnalysisList.Add(item);
            }

            foreach (Tuple<string, string, TrainSetting> f in analysisFolders2)
            {
                var item = new AnalysisMapListItem()
                {
                    Folder = f.Item1,
                    FolderFullName = f.Item2,
                    TrainSetting = f.Item3
                };

                AnalysisList2.Add(item);
            }

            this.CanReOpen = canReOpen;
        }

        public void Close()
        {
            // do nothing
        }

        #region Class

        /// <summary>
        /// データ解析モードでの解析条件とマップ一覧
        /// </summary>
        public class AnalysisMapListItem : ViewModelBase
        {
            string folder;
            public string Folder
            {
                get { return folder; }
                set
                {
                    folder = value;
                    this.RaisePropertyChanged("Folder");
                }
            }

            string folderFullName;
            public string FolderFullName
            {
                get { return folderFullName; }
                set
                {
                    folderFullName = value;
                    this.RaisePropertyChanged("FolderFullName");
                }
            }

            TrainSetting trainSetting;
            /// <summary>
            /// 解析条件
            /// </summary>
            public TrainSetting TrainSetting
            {
                get { return trainSetting; }
                set
                {
                    trainSetting = value;
                    this.RaisePropertyChanged("TrainSetting");
                }
            }

            public bool HasWeightmap
            {
                // Throws if TrainSetting was never assigned. Initialize always assigns it, though
                // it may assign null.
                get { return this.trainSetting.HasWeightmap; }
            }

            public Visibility WeightmapVisibility
            {
                get
                {
                    // Weight maps are shown only for Segmentation mode. Every other mode collapses them.
                    if (this.trainSetting.DeepLearningTrainMode != DeepLearningTrainModeType.Segmentation)
                    {
                        return Visibility.Collapsed;
                    }
                    return Visibility.Visible;
                }
            }

            bool isSelected;
            public bool IsSelected
            {
                get { return isSelected; }
                set
                {
                    isSelected = value;
                    this.RaisePropertyChanged("IsSelected");
                }
            }
        }
        #endregion

        #region Button command

        RelayCommand<Window> okCommand;
        public System.Windows.Input.ICommand OkCommand
        {
            get
            {
                if (this.okCommand == null)
                {
                    this.okCommand = new RelayCommand<Window>(window =>
                    {
                        window.DialogResult = true;
                        IsPressedNewButton = false;
                        window.Close();
                    }, window =>
                    {
                        //Condition:  Choose only 1 of datas.
                        // The data may be in 1st group or 2nd group.
                        // But(or called AND), the number of selected data (count 'True-value') must be '1'.
                        int count1 = AnalysisList.Where(item => item.IsSelected).Count();
                        int count2 = AnalysisList2.Where(item => item.IsSelected).Count();
                        // OK is enabled only when exactly one item is checked across both lists.
                        return (count1 + count2 == 1);
                    }
                    );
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
                    this.cancelCommand = new RelayCommand<Window>(window =>
                    {
                        window.DialogResult = false;
                        IsPressedNewButton = true;
                        window.Close();
                    }, window => true);
                }

                return this.cancelCommand;
            }
        }
        #endregion
    }
}
