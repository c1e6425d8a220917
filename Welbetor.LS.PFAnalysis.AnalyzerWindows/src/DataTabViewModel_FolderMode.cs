/*
 * Drives the folder-mode data tab by tying together a measurement list, the analysis list for the
 * current measurement, and a metadata detail panel, all fed from a root folder taken from user
 * settings. Initialize attaches handlers to the providers and child lists, and Dispose detaches
 * them. When the current measurement or analysis changes, the shared folderUtil is pointed at it,
 * and its analysis, report and description folders are handed to the other two view models. Open
 * commands convert a measurement when needed and then hand paths to injected delegates. Text
 * search rebuilds DataList from TempDataList and shows a progress dialog for large searches.
 */
using GalaSoft.MvvmLight.CommandWpf;
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using Welbetor.LS.PF.ControlLibrary;
using Welbetor.LS.PFAnalysis.Model;
using Welbetor.LS.PFAnalysis.Provider;
using Welbetor.LS.PFData.MetaData;
using Welbetor.LS.PFSubWindow.Common;
using FontStretch = System.Windows.FontStretch;
using FontWeight = System.Windows.FontWeight;
using IComparable = System.IComparable;
using IDisposable = System.IDisposable;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    public class DataTabViewModel_FolderMode:ViewModelBase, IDisposable
    {
        /// <summary>
        /// True while OpenMeasurement runs. The CanExecute predicates of the open, search and reset
        /// commands test it to block re-entry.
        /// </summary>
        private bool isRunningOpenCommand;
        /// <summary>
        /// Serves two roles: the poll interval in milliseconds in OpenMeasurement_Main, and the
        /// percentage multiplier in TextSearch.
        /// </summary>
        private const int isShowDialogThreshold = 100;
        /// <summary>
        /// Shared state. FolderModeDataList_ChangeCurrentData and GetSerchDescription both call
        /// SetMeasurement on it, and several handlers read its PFAnalysis, Reports, Description and
        /// Metadata paths afterwards.
        /// </summary>
        private Welbetor.LS.PF.ModelCommon.MeasurementFolderUtil folderUtil = new Welbetor.LS.PF.ModelCommon.MeasurementFolderUtil() { IsCreateNewFolder = false,};
        private string searchText = "";
        /// <summary>
        /// Search terms are separated by an ASCII space or a full-width space.
        /// </summary>
        private char[] delimiter = new char[] { ' ', '　'};
        private string selectedFolder = null;
        /// <summary>
        /// When true, the SelectedFolder setter passes CompleteSearchData to the folder search
        /// instead of a no-op.
        /// </summary>
        private bool isArgsStart;
        /// <summary>
        /// Stays null until user settings supply a history. While it is null, SelectedFolder does
        /// not write RootPath back to the settings.
        /// </summary>
        private ObservableCollection<string> selectedHistory = null;

        private MeasurementDataListViewModel_FolderMode folderModeDataList = new MeasurementDataListViewModel_FolderMode();

        private AnalysisListViewModel_FolderMode analysisDataList = new AnalysisListViewModel_FolderMode();

        protected MetaDataDetailControlViewModel detailDataViewModel = new MetaDataDetailControlViewModel();

        /// <summary>
        /// The default delegates do nothing. This default converter returns null, and
        /// OpenMeasurement_Main then skips opening.
        /// </summary>
        private Func<string, IMetaDataConvertor,object[], string> convertMeasurementAction = (string path, IMetaDataConvertor convertor, object[] param) => { return null; };
        private Action<string, string, string> openMeasurementDataAction = (string measurementPath, string metaDataName, string analysisPath) => { return; };
        private Action completeSearchData = () => { return; };
        private bool isError;
        private RelayCommand openDataCommand;
        private RelayCommand openDataFromMeasurementListCommand;
        private RelayCommand openDataMeasurementOnlyCommand;
        private RelayCommand deleteMeasurementCommand;
        private RelayCommand exportCommand;
        private RelayCommand deleteAnalysisCommand;
        private RelayCommand textSearchCommand;
        private RelayCommand searchResetCommand;
        /// <summary>
        /// When true, matching uses folder names only, and GetSerchDescription returns an empty
        /// string without loading metadata.
        /// </summary>
        private bool searchFolderIsChecked = true;
        private bool isTextSearchCommand = true;

        public DataTabViewModel_FolderMode()
        {
            // Attached at construction rather than in Initialize. Dispose removes it along with
            // the other handlers.
            this.DetailDataViewModel.Conveted += DetailDataViewModel_Conveted;
        }

        public string SearchText { 
            get { return this.searchText; }
            set
            {
                this.searchText = value;
                RaisePropertyChanged("SearchText");
                RaisePropertyChanged("SearchArray");
                // A null or empty text clears the error. Anything else is checked by CheckError,
                // which flags more than 50 characters or more than 10 terms.
                if(this.searchText == null || this.searchText == "")
                    IsError = false;
                else
                    IsError = CheckError(this.searchText);
            }
        }

        public string[] SearchArray
        {
            // Trims delimiters at both ends, then splits. Doubled spaces leave empty entries, so "
            // cell  a " gives cell, empty, a. An empty or all-space string yields one empty entry,
            // and only a null string yields an empty array.
            get { if (this.searchText == null) return new string[]{}; return this.searchText.Trim(this.delimiter).Split(this.delimiter); }
        }
        public AccountProvider AccountProvider
        {
            get { return AppProvider.Current.AccountProvider; }
        }
        public SettingProvider SettingProvider
        {
            get { return AppProvider.Current.SettingProvider; }
        }
        public SoftwareStatusProvider StatusProvider
        {
            get { return AppProvider.Current.StatusProvider; }
        }
        public LogProvider Logger
        {
            get { return AppProvider.Current.Logger; }
        }
        public WindowItemProvider WindowItemProvider
        {
            get { return AppProvider.Current.WindowItem; }
        }
        public SingleAnalysisProvider SingleAnalysisProvider
        {
            get { return AppProvider.Current.Analyzer; }
        }
        public BatchJobProvider BatchJobProvider
        {
            get { return AppProvider.Current.BatchJobProvider; }
        }
        public string SelectedFolder
        {
            get{return this.selectedFolder;}
            set
            {
                this.selectedFolder = value;
                RaisePropertyChanged("SelectedFolder");
                // RootPath is written back only once a history exists, that is after settings were
                // loaded. SettingProvider_ChangeUserSetting sets the history before the folder so
                // that this write happens.
                if ((SettingProvider.UserSetting != null)&&(this.selectedHistory != null))
                    SettingProvider.UserSetting.UserFolderInfo.RootPath = this.selectedFolder;

                // CompleteSearchData runs only for a start driven by IsArgsStart. Otherwise the
                // search gets an empty callback.
                Action a;
                if (this.isArgsStart)
                {
                    a = this.CompleteSearchData;
                }
                else
                {
                    a = () => { };
                }

                // Every assignment reruns the folder search, including a null or unchanged folder.
                SearchData(a);
            }
        }

        public bool IsArgsStart
        {
            get { return this.isArgsStart; }
            set { this.isArgsStart = value; }
        }

        public ObservableCollection<string> SelectedHistory
        {
            get{return this.selectedHistory;}
            set
            {
                // Detaches from the old collection so that edits to a replaced history no longer
                // write to the settings.
                if (this.selectedHistory != null)
                    this.selectedHistory.CollectionChanged -= selectedHistory_CollectionChanged;
                

                this.selectedHistory = value;
                RaisePropertyChanged("SelectedHistory");

                if (this.selectedHistory != null)
                    this.selectedHistory.CollectionChanged += selectedHistory_CollectionChanged;
            }
        }

        public MeasurementDataListViewModel_FolderMode FolderModeDataList
        {
            get { return this.folderModeDataList; }
            set
            {
                this.folderModeDataList = value;
                RaisePropertyChanged("FolderModeDataList");
            }
        }

        public AnalysisListViewModel_FolderMode AnalysisDataList
        {
            get { return this.analysisDataList; }
            set
            {
                this.analysisDataList = value;
                RaisePropertyChanged("AnalysisDataList");
            }
        }

        public MetaDataDetailControlViewModel DetailDataViewModel
        {
            get { return this.detailDataViewModel; }
            set
            {
                this.detailDataViewModel = value;
                RaisePropertyChanged("DetailDataViewModel");
            }
        }

        public Func<string, IMetaDataConvertor,object[], string> ConvertMeasurementAction
        {
            get { return this.convertMeasurementAction; }
            set { this.convertMeasurementAction = value;
                RaisePropertyChanged("ConvertMeasurementAction");
                // Also forwarded to the detail panel, so conversions started there use the same
                // delegate.
                this.detailDataViewModel.ConvertMeasurementAction = value;
                
            }
        }

        public Action<string, string, string> OpenMeasurementDataAction
        {
            get { return this.openMeasurementDataAction; }
            set { this.openMeasurementDataAction = value;
                RaisePropertyChanged("OpenMeasurementDataAction");
            }
        }

        public Action CompleteSearchData
        {
            get { return this.completeSearchData; }
            // No change notification is raised. The value is only read by the SelectedFolder
            // setter.
            set { this.completeSearchData = value; }
        }

        public bool SearchFolderIsChecked
        {
            get { return this.searchFolderIsChecked; }
            set { this.searchFolderIsChecked = value;
                RaisePropertyChanged("SearchFolderIsChecked");
            }
        }

        public bool IsError
        {
            get { return this.isError; }
            set { this.isError = value;
                RaisePropertyChanged("IsError");
            }
        }
        public bool IsTextSearchCommand
        {
            get { return this.isTextSearchCommand; }
            set { this.isTextSearchCommand = value;
                RaisePropertyChanged("IsTextSearchCommand");
            }
        }

        #region Command

        public ICommand OpenDataCommand
        {
            get
            {
                if (this.openDataCommand == null)
                {
                    this.openDataCommand = new RelayCommand(
                        () =>
                        {
                            // Passing true opens the selected analysis, if any, without asking the
                            // user.
                            OpenMeasurement(this.folderModeDataList.CurrentData, true);
                        },
                        () =>
                        {
                            return AccountProvider.IsLogin && StatusProvider.IsIdle && this.folderModeDataList.CurrentData != null && this.isRunningOpenCommand == false;
                        });
                }

                return this.openDataCommand;
            }
        }

        public ICommand OpenDataFromMeasurementListCommand
        {
            get
            {
                if (this.openDataFromMeasurementListCommand == null)
                {
                    this.openDataFromMeasurementListCommand = new RelayCommand(
                        () =>
                        {
                            // Passing null makes OpenMeasurement_Main ask the user when the item
                            // has a selected analysis.
                            OpenMeasurement(this.folderModeDataList.CurrentData, null);
                        },
                        () =>
                        {
                            return AccountProvider.IsLogin && StatusProvider.IsIdle && this.folderModeDataList.CurrentData != null  && this.isRunningOpenCommand == false;
                        });
                }

                return this.openDataFromMeasurementListCommand;
            }
        }
        
        
        public ICommand OpenDataMeasurementOnlyCommand
        {
            get
            {
                if (this.openDataMeasurementOnlyCommand == null)
                {
                    this.openDataMeasurementOnlyCommand = new RelayCommand(
                        () =>
                        {
                            // Passing false opens the measurement without any analysis path.
                            OpenMeasurement(this.folderModeDataList.CurrentData, false);
                        },
                        () =>
                        {
                            return AccountProvider.IsLogin && StatusProvider.IsIdle && this.folderModeDataList.CurrentData != null && this.isRunningOpenCommand == false;
                        });
                }

                return this.openDataMeasurementOnlyCommand;
            }
        }



        public ICommand DeleteMeasurementCommand
        {
            get
            {
                if (this.deleteMeasurementCommand == null)
                {
                    this.deleteMeasurementCommand = new RelayCommand(
                        () =>
                        {
                            this.folderModeDataList.DeleteData();
                        },
                        () =>
                        {
                            return false;
                        });
                }

                return this.deleteMeasurementCommand;
            }
        }

        public ICommand ExportCommand
        {
            get
            {
                if (this.exportCommand == null)
                {
                    this.exportCommand = new RelayCommand(
                        () =>
                        {
                            this.folderModeDataList.ExportData();
                        },
                        () =>
                        {
                            return AccountProvider.IsLogin && StatusProvider.IsIdle && this.folderModeDataList.CurrentData != null;
                        });
                }

                return this.exportCommand;
            }
        }

        public ICommand DeleteAnalysisCommand
        {
            get
            {
                if (this.deleteAnalysisCommand == null)
                {
                    this.deleteAnalysisCommand = new RelayCommand(
                        () =>
                        {
                            this.analysisDataList.DeleteData();
                        },
                        () =>
                        {
                            // Requires both a current measurement and a current analysis, besides
                            // login and idle status.
                            return AccountProvider.IsLogin && StatusProvider.IsIdle && this.folderModeDataList.CurrentData != null && this.analysisDataList.CurrentData != null;
                        });
                }

                return this.deleteAnalysisCommand;
            }
        }

        public ICommand TextSearchCommand
        {
            get
            {
                if (this.textSearchCommand == null)
                {
                    this.textSearchCommand = new RelayCommand(
                        () =>
                        {
                            TextSearch();
                        },
                        () =>
                        {
                            // Search and reset are blocked while an open is in progress, so the
                            // list is not rebuilt under it.
                            return AccountProvider.IsLogin && StatusProvider.IsIdle && this.isRunningOpenCommand == false;
                        });
                }

                return this.textSearchCommand;
            }
        }

        public ICommand SearchResetCommand
        {
            get
            {
                if (this.searchResetCommand == null)
                {
                    this.searchResetCommand = new RelayCommand(
                        () =>
                        {
                            ResetSearch();
                        },
                        () =>
                        {
                            return AccountProvider.IsLogin && StatusProvider.IsIdle && this.isRunningOpenCommand == false;
                        });
                }

                return this.searchResetCommand;
            }
        }

        #endregion

        /// <summary>
        /// Handlers are attached before the child lists initialize. Call this once: a second call
        /// attaches every handler twice, and Dispose removes each handler only once.
        /// </summary>
        public void Initialize()
        {
            SettingProvider.ChangeUserSetting += SettingProvider_ChangeUserSetting;
            SingleAnalysisProvider.Complete += SingleAnalysisProvider_Complete;
            BatchJobProvider.Complete += BatchAnalysisProvider_Complete;

            this.WindowItemProvider.ViewMeasurement.UpdateReportFolder += ViewMeasurement_UpdateReportFolder;
            this.WindowItemProvider.ViewMeasurement.UpdateMeasurementDescription += ViewMeasurement_UpdateMeasurementDescription;
            FolderModeDataList.ChangeCurrentData += FolderModeDataList_ChangeCurrentData;
            AnalysisDataList.ChangeCurrentData += AnalysisDataList_ChangeCurrentData;
            FolderModeDataList.Initialize();
            AnalysisDataList.Initialize();
        }

        public void SearchData(Action completeSearchData)
        {
            // Falls back to a subfolder depth of 1 when no user setting is loaded.
            int searchSubfolderDepth = SettingProvider.UserSetting != null ? SettingProvider.UserSetting.UserFolderInfo.SearchSubfolderDepth : 1;
            this.FolderModeDataList.SearchData(this.selectedFolder, searchSubfolderDepth, completeSearchData);
        }

        private void SettingProvider_ChangeUserSetting(UserSetting obj)
        {
            // A null setting clears both values. The null folder still triggers a search through
            // the SelectedFolder setter.
            if (obj == null)
            {
                this.SelectedFolder = null;
                this.SelectedHistory = null;
                return;
            }

            // Copies the history into a new observable collection so that later edits reach
            // selectedHistory_CollectionChanged. The folder is assigned afterwards, so the
            // write-back and the search see the new history.
            this.SelectedHistory = new ObservableCollection<string>(obj.UserFolderInfo.RootPathHistory);
            this.SelectedFolder = obj.UserFolderInfo.RootPath;
            // Seeds the detail panel's time mode from the default time mode in the setting's
            // conversion parameters. OpenMeasurement_Main later passes it to the converter.
            DetailDataViewModel.SelectedTimeMode = obj.ConvertParameter.CQ1ConvertParameter.DefaultImagingTimeMode;
        }

        private void selectedHistory_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Any change to the collection writes the whole list back to the settings.
            SettingProvider.UpdateRootPathHistory(this.selectedHistory.ToList());
        }

        private void FolderModeDataList_ChangeCurrentData(MeasurementDataListItemViewModel obj)
        {
            if (obj == null)
            {
                // No current measurement: clears the util's measurement, empties the analysis list
                // and resets the detail panel.
                this.folderUtil.SetMeasurement(null, null);
                AnalysisDataList.Clear();
                DetailDataViewModel.Reset();
                
                return;
            }

            // The analysis list and detail panel load only when the software is idle. When it is
            // busy, they keep their previous content.
            if (StatusProvider.IsIdle)
            {
                this.folderUtil.SetMeasurement(obj.Path, null);
                // The second argument is true when the item has not yet had its analysis data set.
                // The item's remembered analysis is passed along as well.
                AnalysisDataList.SearchFolder(this.folderUtil.PFAnalysis, (obj.IsSetAnalysisDataSetted == false), obj.SelectedAnalysisData);
                DetailDataViewModel.Set(obj.Path, obj.Convertor, obj.MetaDataFileName, this.folderUtil.Reports, this.folderUtil.Description);
            }
        }
        private void AnalysisDataList_ChangeCurrentData(AnalysisListItemViewModel obj)
        {
            // Stores the chosen analysis on the current measurement item. Reselecting that
            // measurement, or opening it, reuses this choice.
            if (this.FolderModeDataList.CurrentData != null)
                this.FolderModeDataList.CurrentData.SelectedAnalysisData = obj;

            if (obj == null)
            {
                // With no analysis selected, the util's analysis folder is reset and the detail
                // panel falls back to the measurement's reports.
                this.folderUtil.RestAnalysisFolder();
                DetailDataViewModel.ResetAnalysis(this.folderUtil.Reports);
                
                return;
            }

            if (StatusProvider.IsIdle)
            {
                // As with measurements, the analysis detail is loaded only when the software is
                // idle.
                this.folderUtil.SetAnalysisFolder(obj.Path);
                DetailDataViewModel.SetAnalysis(obj.Path, obj.AnalysisResultName, this.folderUtil.Reports);
            }
           
        }

        private void OpenMeasurement(MeasurementDataListItemViewModel item, bool? useAnalysisData)
        {
            try
            {
                // The flag is raised for the duration of the open. The finally block clears it
                // even when an exception propagates, and the catch only rethrows.
                this.isRunningOpenCommand = true;
                this.OpenMeasurement_Main(item, useAnalysisData);
            }
            catch
            {
                throw;
            }
            finally
            {
                this.isRunningOpenCommand = false;
            }
        }

        private void OpenMeasurement_Main(MeasurementDataListItemViewModel item, bool? useAnalysisData)
        {
            string measurementPath = item.Path;
            string metaDataPath = null;
            string analysisPath = null;

            // An unconverted measurement is converted first, using the panel's time mode. The
            // converter's result becomes the metadata path, and the analysis path stays null, so
            // no analysis is opened.
            if (!item.IsConverted)
            {
                metaDataPath = this.ConvertMeasurementAction(item.Path, item.Convertor, new object[] { DetailDataViewModel.SelectedTimeMode });
                DetailDataViewModel.UpdateMetaData(metaDataPath);
                item.MetaDataFileName = metaDataPath;
            }
            else
            {
                // Waits for the analysis list to finish setting this item's analysis data. It
                // polls up to 30 times with 100 ms sleeps, about 3 seconds at most, and blocks the
                // calling thread meanwhile.
                for (int i = 0, iMax = 30; (item.IsSetAnalysisDataSetted == false) && (i < iMax); i++)
                {
                    System.Threading.Thread.Sleep(isShowDialogThreshold);
                }

                if (useAnalysisData.HasValue == false)
                {
                    // A null choice is resolved here. GetUseAnalysisData asks the user only when
                    // an analysis is selected.
                    useAnalysisData = this.GetUseAnalysisData(item);
                }

                metaDataPath = item.MetaDataFileName;
                // The analysis path is used only if an analysis is selected and the choice is
                // true. Value is safe here because useAnalysisData was resolved above.
                analysisPath = (item.SelectedAnalysisData != null && useAnalysisData.Value == true) ? item.SelectedAnalysisData.Path : null;
            }

            // A null metadata path, for example from a converter that returned null, means nothing
            // is opened.
            if (metaDataPath != null)
            {
                this.OpenMeasurementDataAction(measurementPath, metaDataPath, analysisPath);
            }
        }

        private bool GetUseAnalysisData(MeasurementDataListItemViewModel item )
        {
            bool ret = false;
            if(item.SelectedAnalysisData != null )
            {
                // Yes yields true. No, or having no selected analysis, yields false.
                ret = (MessageBox.Show(GetTargetWindow(this), "Would you like to open the selected analysis data ?", AppProvider.Current.SoftwareName, MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes);
            }

            return ret;
        }

        /// <summary>
        /// Copies a conversion result from the detail panel onto the first listed item with the
        /// same path. If nothing matches, nothing changes.
        /// </summary>
        private void DetailDataViewModel_Conveted(string path, string metaDataName)
        {
            foreach (var item in this.FolderModeDataList.DataList)
            {
                if (item.Path == path)
                {
                    item.MetaDataFileName = metaDataName;
                    return;
                }
            }
        }
        /// <summary>
        /// With selectedOnly false every item reloads its metadata; with true only items with
        /// IsSelected set do. The current item also refreshes the detail panel.
        /// </summary>
        public void UpdateViewModel(bool selectedOnly)
        {
            foreach (var measurementData in this.FolderModeDataList.DataList)
            {
                if (selectedOnly == false || measurementData.IsSelected)
                {
                    measurementData.UpdateMetaData();
                    if (measurementData.IsCurrent)
                    {
                        DetailDataViewModel.UpdateMetaData(measurementData.MetaDataFileName);
                        DetailDataViewModel.UpdateAnalysis();
                    }
                }
            }
        }

        /// <summary>
        /// Updates the first item whose path matches. The detail panel is refreshed for that match
        /// whether or not the item is current.
        /// </summary>
        internal void CheckAndUpdateViewModel(string path, string metaDataName)
        {
            foreach (var measurementData in this.FolderModeDataList.DataList)
            {
                if (measurementData.Path == path)
                {
                    measurementData.MetaDataFileName = metaDataName;
                    DetailDataViewModel.UpdateMetaData(metaDataName);
                    DetailDataViewModel.UpdateAnalysis();
                    return;
                }
            }
        }
        private void SingleAnalysisProvider_Complete(AnalysisJobProvider sender, bool result, AnalysisJobProvider.Mode mode, string message)
        {
            AnalysisJobProvider provider = sender;

            // Only normal-mode jobs with measurement data that is known not to be a preview
            // refresh the lists. A null preview flag counts as unknown and is ignored.
            if (mode != AnalysisJobProvider.Mode.Normal || provider.MeasurementData == null || provider.MeasurementData.Folders.IsPreview == null || provider.MeasurementData.Folders.IsPreview.Value == true)
            {
                return;
            }

            string measurementPath = provider.MeasurementData != null ? provider.MeasurementData.Folders.MeasurementFolder : null;
            UpdateAnalysisDataList(measurementPath);

        }

        private void BatchAnalysisProvider_Complete(AnalysisJob sender, bool result, string message)
        {
            string measurementPath = sender.MeasurementPath;
            // Ignores jobs whose path does not begin with the selected root folder, and does
            // nothing when no folder is selected.
            if (this.SelectedFolder == null || !measurementPath.StartsWith(this.SelectedFolder))
            {
                return;
            }

            MeasurementDataListItemViewModel currentItem = null;
            foreach(MeasurementDataListItemViewModel item in this.FolderModeDataList.DataList)
            {
                if(item.Path == measurementPath)
                {
                    currentItem = item;
                    break;
                }
            }
            
            // For the current, converted item, only its metadata and analysis list are refreshed.
            // In every other case, such as an item not yet listed or not yet converted, the whole
            // folder search reruns.
            if (currentItem != null && currentItem.IsCurrent && currentItem.IsConverted)
            {
                currentItem.UpdateMetaData();

                UpdateAnalysisDataList(measurementPath);
            }
            else
            {
                Action completeAction = () => { };
                SearchData(completeAction);
            }
        }

        /// <summary>
        /// Acts on the first item matching the path. For the current item, it re-searches the
        /// analysis folder that folderUtil points to. For any other item, it clears the remembered
        /// analysis and the set flag, so the analysis list reloads when that item becomes current
        /// and OpenMeasurement_Main waits for it.
        /// </summary>
        private void UpdateAnalysisDataList(string measurementPath)
        {
            foreach (var item in this.FolderModeDataList.DataList)
            {
                if (item.Path == measurementPath)
                {
                    if (item.IsCurrent)
                    {
                        AnalysisDataList.SearchFolder(this.folderUtil.PFAnalysis, true, item.SelectedAnalysisData);
                    }
                    else
                    {
                        item.SelectedAnalysisData = null;
                        item.IsSetAnalysisDataSetted = false;
                    }

                    return;
                }
            }
        }

        private void ViewMeasurement_UpdateReportFolder(string reportFolder)
        {

            // ResearchFolder is a delegate, checked for null before it is called. The refresh
            // happens only if the changed folder is the one on display.
            if (this.DetailDataViewModel.ReportFolderViewModel != null && this.DetailDataViewModel.ReportFolderViewModel.ResearchFolder != null)
            {
                if (reportFolder == this.DetailDataViewModel.ReportFolderViewModel.SelectedFolder)
                {
                    this.DetailDataViewModel.ReportFolderViewModel.ResearchFolder();
                }
            }
        }

        private void ViewMeasurement_UpdateMeasurementDescription(string folder)
        {
            if (this.SelectedFolder == null)
            {
                return;
            }
            // Only the description of the folder on display is refreshed.
            if (folder == this.DetailDataViewModel.DescriptionFolder)
            {
                DetailDataViewModel.MetaDataViewModel.UpdateDescription();

            }
        }

        private void TextSearch()
        {
            // Disables the search control and clears the visible list. DataList is then rebuilt
            // from TempDataList, which holds the full folder-search result.
            this.IsTextSearchCommand = false;
            this.FolderModeDataList.OpendData = null;
            this.FolderModeDataList.DataList.Clear();

            string[] searchText = this.SearchArray;

            // This branch is reached only when SearchText is null. Empty text gives one empty
            // term, which the loop skips, so every item is added there instead.
            if (searchText.Length == 0)
            {
                foreach (MeasurementDataListItemViewModel item in this.FolderModeDataList.TempDataList)
                {
                    this.FolderModeDataList.DataList.Add(item);
                }
                return;
            }

            System.Globalization.CompareInfo ci = System.Globalization.CultureInfo.CurrentCulture.CompareInfo;
            var window = new WaitProgressWindow(true, false) { Owner = GetTargetWindow(this), Topmost = true, Title = "Find Folders", Message = "Find Folders." };

            // Counts one unit of work per item and term pair. For example, 40 items and 3 terms
            // make 120 units.
            int totalJob = this.FolderModeDataList.TempDataList.Count * searchText.Length;


            // Ignoring case and width lets full-width and half-width characters match each other.
            const System.Globalization.CompareOptions condition = System.Globalization.CompareOptions.IgnoreCase | System.Globalization.CompareOptions.IgnoreWidth;

            // Runs either on the dialog's worker or inline. The argument array holds the terms,
            // the total and whether cancellation is checked. List adds and progress updates go
            // through the dispatcher because the worker is not the UI thread.
            var action = new Func<object[], object>((arg) =>
            {

                string[] _searchText = (string[])arg[0];
                int _totalJob = (int)arg[1];
                int preProgressCount = 0;
                bool isCancelAllowable = (bool)arg[2];

                for (int itemIndex = 0; itemIndex < this.FolderModeDataList.TempDataList.Count; itemIndex++)
                {
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        // Integer percentage of units done so far. For example, 60 of 120 units
                        // gives 60 * 100 / 120 = 50.
                        window.Percentage = preProgressCount * isShowDialogThreshold / _totalJob;
                    }
                    );
                    MeasurementDataListItemViewModel item = this.FolderModeDataList.TempDataList[itemIndex];

                    // Unless the search is by folder name only, this loads the item's metadata
                    // from disk, which makes description searches slower.
                    string searchDescription = GetSerchDescription(item);
                   
                    bool find = true;
                    // An item without a description cannot match on its description.
                    bool findDescription = (searchDescription != "");

                    // Every non-empty term must occur in the folder name, or every term in the
                    // description. The item is added if either holds.
                    for (int i = 0; i < _searchText.Length; i++)
                    {
                        if (isCancelAllowable)
                        {
                            if (window.GetBackgroundWorkerCancellationPending())
                            {
                                // On cancel the loop returns early. Items added so far stay in the
                                // list.
                                return preProgressCount;
                            }
                        }
                        preProgressCount++;
                        if (_searchText[i] == "")
                            continue;

                        if (find)
                            find = ci.IndexOf(item.ViewDirectoryName, searchText[i], condition) >= 0;
                        if(findDescription)
                            findDescription = ci.IndexOf(searchDescription, searchText[i], condition) >= 0;
                    }
                    if(find| findDescription)
                    {
                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            this.FolderModeDataList.DataList.Add(item);
                        }
                         );
                     }
                }
                return preProgressCount;
            });

            // The cost is doubled when descriptions are searched. For example, 60 items and 1 term
            // give 60 units: the search runs inline for folder names only, but the dialog opens
            // with descriptions, since 120 exceeds 100.
            if ((searchFolderIsChecked ? totalJob : totalJob * 2) > 100)
                window.ShowDialog(action, new object[] { searchText, totalJob, true });
            else
                action(new object[] { searchText, totalJob, false });

            // Also shown when a cancelled search had matched nothing yet.
            if (this.FolderModeDataList.DataList.Count == 0)
                MessageBox.Show("Keyword did not match any data.", "", MessageBoxButton.OK, MessageBoxImage.Asterisk);
            this.IsTextSearchCommand = true;
        }
        private string GetSerchDescription(MeasurementDataListItemViewModel item)
        {
            string ret = "";

            // The looked-up name only decides whether metadata exists. The file actually opened is
            // the item's MetaDataFileName.
            string metaDataName = PFAnalysis.Provider.MeasurementDataProvider.GetMetaDataName(item.Path);
            if (searchFolderIsChecked || metaDataName == null)
            {
                return ret;
            }
            MeasurementMetaDataViewModel viewModel = new MeasurementMetaDataViewModel();
            MeasurementMetaData metaData = null;
            try
            {
                // Repoints the shared folderUtil at the searched item to resolve its metadata and
                // description folders.
                this.folderUtil.SetMeasurement(item.Path, null);
                metaData = MeasurementMetaData.Open(Path.Combine(this.folderUtil.Metadata, item.MetaDataFileName));
                var result = viewModel.Initialize(metaData, this.folderUtil.Description);
                ret = viewModel.Description;
            }
            catch (Exception e)
            {
                // Load failures are logged, and the item then has an empty description.
                Logger.Write(this, AlarmInfoDictionary.GetLogObject(LogDefineEnum.MEASUREMENTMETADATA_LOAD_OR_ACCESS_ERROR, e));
            }
            finally
            {
                // The metadata is disposed whether or not it loaded. A null description is
                // normalized to an empty string, so callers always get a string.
                if (metaData != null)
                    metaData.Dispose();

                if (ret == null)
                    ret = "";
            }
            return ret;
        }
        /// <summary>
        /// Reads SearchText and SearchArray rather than its argument. Empty entries count as terms,
        /// so "a  b" counts 3, and 11 space-separated words exceed the limit of 10.
        /// </summary>
        private bool CheckError(string str)
        {
            this.isError = false;
           
            if ((this.SearchText.Length > 50) || (SearchArray.Length > 10))
                this.isError = true;
            return this.isError;
        }
        
        /// <summary>
        /// Clears the filter and restores the full folder-search result. Setting SearchText to
        /// empty also clears IsError.
        /// </summary>
        private void ResetSearch()
        {
            this.FolderModeDataList.OpendData = null;
            this.FolderModeDataList.DataList.Clear();
            this.SearchText = "";
            foreach (MeasurementDataListItemViewModel item in this.FolderModeDataList.TempDataList)
            {
                this.FolderModeDataList.DataList.Add(item);
            }
        }

        #region IDisposable
        /// <summary>
        /// Removes the handlers that Initialize and the constructor attached, then disposes both
        /// child lists.
        /// </summary>
        public void Dispose()
        {
            SettingProvider.ChangeUserSetting -= SettingProvider_ChangeUserSetting;
            SingleAnalysisProvider.Complete -= SingleAnalysisProvider_Complete;
            BatchJobProvider.Complete -= BatchAnalysisProvider_Complete;

            this.WindowItemProvider.ViewMeasurement.UpdateReportFolder -= ViewMeasurement_UpdateReportFolder;
            this.WindowItemProvider.ViewMeasurement.UpdateMeasurementDescription -= ViewMeasurement_UpdateMeasurementDescription;

            FolderModeDataList.ChangeCurrentData -= FolderModeDataList_ChangeCurrentData;
            AnalysisDataList.ChangeCurrentData -= AnalysisDataList_ChangeCurrentData;
            this.DetailDataViewModel.Conveted -= DetailDataViewModel_Conveted;

            FolderModeDataList.Dispose();
            AnalysisDataList.Dispose();

           
        }
        #endregion IDisposable
    }
}
