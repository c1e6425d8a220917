/*
 * Keeps the list of batch measurement rows for the add-batch dialog and decides when the dialog
 * may close with OK. Each row is a BatchMeasurementDataViewModel built by AddMeasurementData:
 * AddJobCommand adds a blank row, and ShowSerchWindow adds one row per folder checked in the
 * search dialog. All rows share one folder history and the last-picked folder through delegates
 * bound to this instance. Choosing a protocol writes its name, trimmed to each row's byte limit,
 * into every row's output suffix. ShowDialog returns the window's DialogResult, which is true only
 * after OkJobCommand, and OkJobCommand is enabled only when every row is complete.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;
using System;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Welbetor.LS.PFAnalysis.Model;
using Welbetor.LS.PFAnalysis.Provider;
using Welbetor.LS.PF.Utility;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    public class AddBatchControlViewModel : PF.ControlLibrary.ViewModelBase, System.IDisposable
    {
        /// <summary>
        /// Last folder picked in any row; rows read and write it through the GetLatestFolder and
        /// ChangeLatestSelectFolder delegates set in AddMeasurementData.
        /// </summary>
        private string selectedFolder;
        /// <summary>
        /// One history instance handed by reference to every row, so a folder recorded by one row
        /// is offered in the history of all rows.
        /// </summary>
        private ObservableCollection<string> measurementDataSelectedHistory = new ObservableCollection<string>();
        private ObservableCollection<BatchMeasurementDataViewModel> batchMeasurementDataList = new ObservableCollection<BatchMeasurementDataViewModel>();

        public AddBatchControlViewModel()
        {
        }

        public ObservableCollection<BatchMeasurementDataViewModel> BatchMeasurementDataList
        {
            get { return batchMeasurementDataList; }
            set
            {
                batchMeasurementDataList = value;
                this.RaisePropertyChanged("BatchMeasurementDataList");

            }
        }

        private ObservableCollection<string> selectedHistory;
        public ObservableCollection<string> SelectedHistory
        {
            get { return selectedHistory; }
            set
            {
                selectedHistory = value;
                this.RaisePropertyChanged("SelectedHistory");
            }
        }

        private string selectedProtocolPath;
        public string SelectedProtocolPath
        {
            get { return selectedProtocolPath; }
            set
            {
                // The path is stored before the history is touched, so the checks below read the
                // new value; SelectedHistory is created on first use, and a null, empty or already
                // listed path is not added again.
                selectedProtocolPath = value;
                if (this.SelectedHistory == null)
                {
                    this.SelectedHistory = new ObservableCollection<string>();
                }
                if (SelectedProtocolPath != null && SelectedProtocolPath != "" && !SelectedHistory.Contains(SelectedProtocolPath))
                {
                    SelectedHistory.Add(SelectedProtocolPath);
                }
                RaisePropertyChanged("SelectedProtocolPath");
            }
        }

        private AnalysisProtocol selectedProtocol;
        public AnalysisProtocol SelectedProtocol
        {
            get { return selectedProtocol; }
            set
            {
                // UpdateDefaultKeyword runs after the change is announced and only reaches rows
                // that already exist; rows added later take the protocol name in
                // AddMeasurementData.
                selectedProtocol = value;
                RaisePropertyChanged("SelectedProtocol");
                UpdateDefaultKeyword();
            }
        }

        private RelayCommand deleteJobCommand;
        public ICommand DeleteJobCommand
        {
            get
            {
                // The command is built once and cached, so bindings always get the same instance.
                if (this.deleteJobCommand != null) return this.deleteJobCommand;
                return this.deleteJobCommand =
                    new RelayCommand(RemoveMeuasmrenetItem, ()=>
                    {
                        // Delete is enabled as soon as at least one row is selected; a null list
                        // disables it.
                        if(batchMeasurementDataList != null)
                        {
                            foreach (var batchData in batchMeasurementDataList)
                            {
                                if (batchData.IsSelected)
                                {
                                    return true;
                                }
                            }
                        }
                        return false;
                    });
            }
        }

        private RelayCommand addJobCommand;
        public ICommand AddJobCommand
        {
            get
            {
                if (this.addJobCommand != null) return this.addJobCommand;
                return this.addJobCommand =
                    new RelayCommand(() => {
                        // A blank row: no folder path, and folder confirmation left on.
                        AddMeasurementData(null, true);
                        RaisePropertyChanged("BatchMeasurementDataList");
                        },()=> true);
            }
        }

        private RelayCommand searchCommand;
        public ICommand SearchCommand
        {
            get
            {
                if(this.searchCommand != null) return this.searchCommand;
                return this.searchCommand =
                    new RelayCommand(ShowSerchWindow, ()=> true);
            }
        }

        private RelayCommand<Window> cancelJobCommand;
        public ICommand CancelJobCommand
        {
            get
            {
                if (this.cancelJobCommand != null) return this.cancelJobCommand;
                // Setting DialogResult on a window shown with ShowDialog closes it, and ShowDialog
                // then returns false.
                return this.cancelJobCommand =
                    new RelayCommand<Window>(window => { window.DialogResult = false; },
                    window => true);
            }
        }

        private void ExecuteCloseCommand(object x)
        {
            if(x != null)
            {
                SystemCommands.CloseWindow((Window)x);
            }
        }

        private RelayCommand<Window> okJobCommand;
        public ICommand OkJobCommand
        {
            get
            {
                if (this.okJobCommand != null) return this.okJobCommand;
                // DialogResult true closes the dialog and makes ShowDialog return true; the
                // predicate also needs a protocol path, so an empty list or a missing path keeps
                // OK disabled.
                return this.okJobCommand =
                    new RelayCommand<Window>(window => { window.DialogResult = true; },
                        winodow =>
                        {
                            // 一つでも出力フォルダ、プロトコル、入力フォルダがセットされていない場合、エラーとする
                            if (batchMeasurementDataList != null && batchMeasurementDataList.Count != 0)
                            {
                                foreach (var batchMeasurementData in batchMeasurementDataList)
                                {
                                    // 親フォルダを選択していない場合エラー
                                    if (batchMeasurementData.SelectedFolder == null || this.selectedProtocolPath == null || batchMeasurementData.IsError)
                                    {
                                        return false;
                                    }
                                }
                                return true;
                            }
                            return false;
                        });
            }
        }

        private void CloseWindow(Window window)
        {
            if (!window.DialogResult.HasValue)
            {
                window.DialogResult = false;
                window.Close();
            }
        }

        /// <summary>
        /// Shows the add-batch window on this view model, owned by the window of the given view model;
        /// the window's dialog result (true when the batch is to be added).
        /// </summary>
        public bool? ShowDialog(object ownerViewModel)
        {
            // The window is bound to this instance, so the rows the user built stay here after the
            // dialog returns.
            var window = new AddBatchWindow();
            window.ViewModel = this;
            window.Owner = GetTargetWindow(ownerViewModel);
            return window.ShowDialog();
        }

        private void ChangeLastestSelectFolder(string folder)
        {
            this.selectedFolder = folder;
        }

        private string GetLatestSelectFolder()
        {
            return this.selectedFolder;
        }

        private void UpdateDefaultKeyword()
        {
            // Does nothing without a protocol name or without rows.
            if(SelectedProtocol == null || SelectedProtocol.ProtocolInformation == null || this.batchMeasurementDataList == null || this.batchMeasurementDataList.Count == 0)
            {
                return;
            }
            var keyword = SelectedProtocol?.ProtocolInformation.Name;
            foreach(var item in this.batchMeasurementDataList)
            {
                // Each row can have a different MaxSuffixByteCount, so the same name may be cut to
                // a different length per row.
                var trimmedKeyword = StringUtil.Trimming(keyword, item.MaxSuffixByteCount);
                item.OutputFolderSuffix = trimmedKeyword;
            }
        }

        private void RemoveMeuasmrenetItem()
        {
            int? removeIndex = default(int?);
            // Loops over a snapshot because removing from the collection while enumerating it
            // would throw; removeIndex keeps the smallest Index among the removed rows.
            foreach (var item in batchMeasurementDataList.ToList())
            {
                if (item.IsSelected)
                {
                    batchMeasurementDataList.Remove(item);
                    if(removeIndex == null || removeIndex.Value > item.Index)
                    {
                        removeIndex = item.Index;
                    }
                }
            }

            // Renumbers the remaining rows 1, 2, 3… so indexes stay consecutive after gaps.
            for(int i = 0; i < this.batchMeasurementDataList.Count; i++)
            {
                this.batchMeasurementDataList[i].Index = i + 1;
            }

            // Reselects the row that now holds the first removed position. Example: rows 1–5, rows
            // 2 and 4 removed; rows 1, 3, 5 become 1, 2, 3, and the old row 3 (now 2) is selected.
            // If only the last row is removed, no row has that index and nothing is selected.
            if (removeIndex != null)
            {
                var item = batchMeasurementDataList.Where(i => i.Index == removeIndex.Value).FirstOrDefault();
                if(item != null)
                {
                    item.IsSelected = true;
                }
            }
            RaisePropertyChanged("BatchMeasurementDataList");
        }

        private void ShowSerchWindow()
        {

            var viewModel = new SearchMeasurementWindowViewModel();
            // Initialize loads the folder history into the search view model before the window is
            // shown.
            viewModel.Initialize();
            var window = new SearchMeasurementWindow();
            window.DataContext = viewModel;
            // The open-data and extra-data columns are removed from the search list before showing
            // it.
            window.dataList.RemoveColumn(window.dataList.openDataColumn);
            window.dataList.RemoveColumn(window.dataList.hasExDataColumn);
            window.ShowDialog();
            // Rows are added only when the search dialog ends with true; each checked item becomes
            // a row with folder confirmation suspended.
            if (window.DialogResult != null)
            {
                if (window.DialogResult == true)
                {
                    foreach (var item in viewModel.FolderModeDataList.DataList)
                    {
                        if (item.IsSelected)
                        {
                            AddMeasurementData(item.Path, false);
                        }
                    }
                    RaisePropertyChanged("BatchMeasurementDataList");
                }
            }
            // The search view model is disposed whether or not anything was added.
            viewModel.Dispose();
        }

        private void AddMeasurementData(string path = null, bool isCheckFolder = true)
        {
            var batchMeasurementData = new BatchMeasurementDataViewModel();
            batchMeasurementData.SelectedHistory = measurementDataSelectedHistory;
            batchMeasurementData.ChangeLatestSelectFolder = ChangeLastestSelectFolder;
            batchMeasurementData.GetLatestFolder = GetLatestSelectFolder;
            // The row's own suspend flag is saved, set to the opposite of isCheckFolder only while
            // SelectedFolder is assigned, then restored, so the suspension covers this first
            // assignment alone.
            bool suspendConfirmation = batchMeasurementData.SuspendConfirmationSelectedFolder;
            batchMeasurementData.SuspendConfirmationSelectedFolder = !isCheckFolder;
            batchMeasurementData.SelectedFolder = path;
            batchMeasurementData.SuspendConfirmationSelectedFolder = suspendConfirmation;
            if (SelectedProtocol != null && SelectedProtocol.ProtocolInformation != null)
            {
                batchMeasurementData.OutputFolderSuffix = StringUtil.Trimming(SelectedProtocol.ProtocolInformation.Name, batchMeasurementData.MaxSuffixByteCount);
            }
            // Count + 1 gives the next 1-based index, matching the numbering RemoveMeuasmrenetItem
            // restores.
            batchMeasurementData.Index = batchMeasurementDataList.Count + 1;
            this.batchMeasurementDataList.Add(batchMeasurementData);
        }

        public void Dispose()
        {
        }
    }
}
