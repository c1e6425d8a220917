/*
 * Backs a dialog that lists measurement data under a chosen root folder and lets the user check
 * items. Initialize must run before display: it turns off IsCheckOpendData on the list and copies
 * the user's root-path history into SelectedHistory. Setting SelectedFolder records the folder in
 * that history and starts a search through FolderModeDataList with the configured subfolder depth.
 * AddCommand is enabled once any listed item is selected and closes with DialogResult true; the
 * caller then reads the selected items from FolderModeDataList.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;
using Welbetor.LS.PFAnalysis.Provider;
using Welbetor.LS.PFAnalysis.Model;
using System.Windows.Forms;
using Welbetor.LS.DPCCreator;
using Welbetor.LS.PFAnalysis.Utility;
using Welbetor.LS.PF.Utility;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    public class SearchMeasurementWindowViewModel : PF.ControlLibrary.ViewModelBase, System.IDisposable
    {
        public SettingProvider SettingProvider
            => AppProvider.Current.SettingProvider;

        private string selectedFolder;
        public string SelectedFolder
        {
            get { return selectedFolder; }
            set
            {
                // The change is announced before recording and searching, so bindings see the new
                // folder first.
                selectedFolder = value;
                RaisePropertyChanged("SelectedFolder");
                // Before Initialize SelectedHistory is null, so nothing is recorded, but a
                // non-null folder is still searched.
                if (selectedFolder != null && SelectedHistory != null && !SelectedHistory.Contains(selectedFolder))
                {
                    SelectedHistory.Add(selectedFolder);
                }
                // Setting null neither searches nor clears the results already listed.
                if (selectedFolder != null)
                {
                    SearchData();
                }
            }
        }

        private ObservableCollection<string> selectedHistory;
        public ObservableCollection<string> SelectedHistory
        {
            get { return selectedHistory; }
            set
            {
                selectedHistory = value;
                RaisePropertyChanged("SelectedHistory");
            }
        }

        private MeasurementDataListViewModel_FolderMode folderModeDataList = new MeasurementDataListViewModel_FolderMode();

        public MeasurementDataListViewModel_FolderMode FolderModeDataList
        {
            get { return folderModeDataList; }
            set
            {
                folderModeDataList = value;
                RaisePropertyChanged("FolderModeDataList");

            }
        }

        private bool addButtonEnable;

        public bool AddButtonEnable
        {
            get { return addButtonEnable; }
            set
            {
                addButtonEnable = value;
                RaisePropertyChanged("AddButtonEnable");

            }
        }

        private Visibility visibleMenuOfFolderSelector = Visibility.Collapsed;

        public Visibility VisibleMenuOfFolderSelector
        {
            get { return visibleMenuOfFolderSelector; }
            set
            {
                visibleMenuOfFolderSelector = value;
                RaisePropertyChanged("VisibleMenuOfFolderSelector");
            }
        }



        private RelayCommand<bool> checkAll;
        public ICommand CheckAll
        {
            get
            {
                // The bound bool parameter becomes every item's IsSelected, checking or clearing
                // the whole list.
                if (this.checkAll != null) return this.checkAll;
                return this.checkAll =
                    new RelayCommand<bool>(CheckAllListItem);
            }
        }

        private RelayCommand<Window> addCommand;
        public ICommand AddCommand
        {
            get
            {
                if (this.addCommand != null) return this.addCommand;
                // DialogResult is set before Close so the caller sees true after ShowDialog
                // returns.
                return this.addCommand =
                    new RelayCommand<Window>(window => { window.DialogResult = true; window.Close(); },
                    winodow => folderModeDataList != null && folderModeDataList.DataList.Count > 0 && this.folderModeDataList.DataList.Any(item => item.IsSelected));
            }
        }

        private RelayCommand<Window> cancelCommand;
        public ICommand CancelCommand
        {
            get
            {
                if (this.cancelCommand != null) return this.cancelCommand;
                return this.cancelCommand =
                    new RelayCommand<Window>(window => { window.DialogResult = false; window.Close(); },
                    window => true);
            }
        }

        public void Initialize()
        {
            FolderModeDataList.IsCheckOpendData = false;
            // The history is copied into a new collection, so folders added while searching do not
            // change the list in the user settings.
            SelectedHistory = new ObservableCollection<string>(SettingProvider.UserSetting.UserFolderInfo.RootPathHistory);
        }

        private void SearchData()
        {
            // Falls back to a depth of 1 when no user setting is loaded.
            int folderDeafultDepth = SettingProvider.UserSetting != null ? SettingProvider.UserSetting.UserFolderInfo.SearchSubfolderDepth : 1;
            // An empty action is passed, so nothing extra runs when results are shown.
            Action displayAction = () => { };
            FolderModeDataList.SearchData(selectedFolder, folderDeafultDepth, displayAction);
        }

        private void CheckAllListItem(bool param)
        {
            foreach (var item in FolderModeDataList.DataList)
            {
                item.IsSelected = param;
            }
        }

        public void Dispose()
        {
            #region event unsubscribe
            // Only the data list holds resources here; its Dispose releases them.
            this.FolderModeDataList.Dispose();
            #endregion

        }

    }

}
