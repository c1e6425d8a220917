/*
 * Presents one measurement's metadata for display: the measurement info, the sample container and
 * source containers as display strings, a list of per-block detail view models with one of them
 * selected, and a description text. Initialize fills all of these from a MeasurementMetaData, or
 * resets them when it is null, and then loads the description file from the given folder. The
 * shown description prefers the file text and falls back to the text stored in MeasurementInfo.
 * Block selection is changed by block ID or by index, and after each change the IsCurrent flag of
 * every block is rewritten. The edit command opens a text editor dialog, saves the text and
 * notifies the shared measurement provider.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using GalaSoft.MvvmLight.CommandWpf;
using Welbetor.LS.PF.ControlLibrary;
using Welbetor.LS.PF.Utility;
using Welbetor.LS.PFAnalysis.Controls;
using Welbetor.LS.PFAnalysis.Model;
using Welbetor.LS.PFAnalysis.Provider;
using Welbetor.LS.PFData;
using Welbetor.LS.PFData.MetaData;
using Welbetor.LS.PFData.Region;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    public class MeasurementMetaDataViewModel : ViewModelBase
    {
        /// <summary>
        /// アカウント設定情報
        /// </summary>
        public AccountProvider AccountProvider { get { return AppProvider.Current.AccountProvider; } }

        /// <summary>
        /// ソフトウェアのステータス情報
        /// </summary>
        public SoftwareStatusProvider StatusProvider { get { return AppProvider.Current.StatusProvider; } }

        /// <summary>
        /// ウィンドウアイテムプロバイダ
        /// </summary>
        public WindowItemProvider WindowItemProvider { get { return AppProvider.Current.WindowItem; } }

        /// <summary>
        /// ログプロバイダ
        /// </summary>
        public LogProvider Logger { get { return AppProvider.Current.Logger; } }

        /// <summary>
        /// 測定情報
        /// </summary>
        private MeasurementInfo measurementInfo;
        /// <summary>
        /// The setter also raises Description, because Description falls back to DescriptionDB,
        /// which reads from this object.
        /// </summary>
        public MeasurementInfo MeasurementInfo
        {
            get { return measurementInfo; }
            set
            {
                measurementInfo = value;
                RaisePropertyChanged("MeasurementInfo");
                RaisePropertyChanged("Description");
            }
        }

        /// <summary>
        /// サンプル情報
        /// </summary>
        private SampleContainer container;
        public SampleContainer Container
        {
            get { return container; }
            set
            {
                container = value;
                RaisePropertyChanged("Container");
                RaisePropertyChanged("ContainerName");
            }
        }

        // "ContainerName"
        public string ContainerName
        {
            get
            {
                if (container == null) return "";
                // Appends the product name only when it is set and differs from the name. For
                // example, Name "A1" with ProductName "Kit" gives "A1 (Kit)", while a null
                // ProductName or ProductName "A1" gives just "A1".
                return (container.ProductName != null && container.Name != container.ProductName) ? container.Name + " (" + container.ProductName + ")" : container.Name;
            }
        }

        /// <summary>
        /// 起源試料リスト
        /// </summary>
        private List<SourceContainer> sourceContainerList;
        /// <summary>
        /// The setter raises the two derived properties as well, since both are computed from this
        /// list on each read.
        /// </summary>
        public List<SourceContainer> SourceContainerList
        {
            get { return sourceContainerList; }
            set
            {
                sourceContainerList = value;
                RaisePropertyChanged("SourceContainerList");
                RaisePropertyChanged("SourceContainerNames");
                RaisePropertyChanged("SourceContainerVisibility");
            }
        }

        public string SourceContainerNames
        {
            get
            {
                if (sourceContainerList == null || sourceContainerList.Count == 0) return "";

                System.Text.StringBuilder sb = new System.Text.StringBuilder();
                foreach (var item in sourceContainerList)
                {
                    if (item.ProductName != null && item.Name != item.ProductName)
                    {
                        sb.Append(item.Name + " (" + item.ProductName + "), ");
                    }
                    else
                    {
                        sb.Append(item.Name + ", ");
                    }
                }

                // Every item is appended with a trailing ", ", so cutting the last two characters
                // drops only the final separator. Items "A" and "B" with product "P" build "A, B
                // (P), " and return "A, B (P)". The empty case returned earlier, so the length
                // here is at least 2.
                return sb.ToString(0, sb.Length - 2);
            }
        }

        public Visibility SourceContainerVisibility
        {
            get { return (sourceContainerList == null || sourceContainerList.Count <= 0) ? Visibility.Collapsed : Visibility.Visible; }
        }


        /// <summary>
        /// 測定ブロック情報
        /// </summary>
        private List<MeasurementBlockDetailControlViewModel> blockViewModelList;
        public List<MeasurementBlockDetailControlViewModel> BlockViewModelList
        {
            get { return blockViewModelList; }
            set
            {
                blockViewModelList = value;
                RaisePropertyChanged("BlockViewModelList");
                // Assigning a non-empty list always selects its first block. A null or empty list
                // leaves SelectedBlockViewModel as it was.
                if (blockViewModelList != null && blockViewModelList.Count > 0)
                {
                    SelectedBlockViewModel = blockViewModelList[0];
                }
            }
        }
        private MeasurementBlockDetailControlViewModel selectedBlockViewModel;
        public MeasurementBlockDetailControlViewModel SelectedBlockViewModel
        {
            get { return selectedBlockViewModel; }
            set
            {
                selectedBlockViewModel = value;
                RaisePropertyChanged("SelectedBlockViewModel");
            }
        }

        /// <summary>
        /// 説明文
        /// </summary>
        private string descriptionFile;
        /// <summary>
        /// The file text wins whenever it is not null, including an empty string. Only a null file
        /// text falls back to the database description.
        /// </summary>
        public string Description { get { return descriptionFile ?? DescriptionDB; } }

        private string descriptionFolder;
        private string descriptionPath;

        public string DescriptionDB { get { return measurementInfo?.Description; } }
        public string DescriptionFile
        {
            get { return descriptionFile; }
            set
            {
                descriptionFile = value;
                RaisePropertyChanged("DescriptionFile");
                RaisePropertyChanged("Description");
            }
        }

        public string DescriptionFolder
        {
            get { return descriptionFolder; }
            set
            {
                descriptionFolder = value;
                RaisePropertyChanged("DescriptionFolder");
            }
        }
        public string DescriptionPath
        {
            get { return descriptionPath; }
            set
            {
                descriptionPath = value;
                RaisePropertyChanged("DescriptionPath");
            }
        }


        /// <summary>
        /// 説明文の編集
        /// </summary>
        private RelayCommand editDescriptionCommand;
        public ICommand EditDescriptionCommand
        {
            get
            {
                if (editDescriptionCommand == null)
                {
                    // The status is switched to AnalysisEdit for the whole modal dialog and the
                    // save, and the previous status is restored afterwards.
                    editDescriptionCommand = new RelayCommand(() =>
                    {
                        var status = StatusProvider.Status;
                        StatusProvider.Status = SoftwareStatus.AnalysisEdit;

                        EditDescription();

                        StatusProvider.Status = status;
                    }, () =>
                    {
                        // Needs DescriptionFolder, which only InitializeDescription sets. Before
                        // Initialize has run, or after Reset, the command stays disabled.
                        return (AccountProvider.IsLogin && StatusProvider.IsIdle && DescriptionFolder != null);
                    });
                }
                return editDescriptionCommand;
            }
        }







        /// <summary>
        /// Returns (loaded, message). Null metadata resets every property and counts as success. An
        /// exception while copying the metadata gives false and is logged, but the description is
        /// still loaded afterwards. A description error message replaces the metadata message
        /// without changing the bool.
        /// </summary>
        public Tuple<bool, string> Initialize(MeasurementMetaData metaData, string descriptionFolder)
        {
            if (metaData == null)
            {
                this.Reset();
                return new Tuple<bool, string>(true, null);
            }

            bool isLoad = true;
            string message = null;
            try
            {
                MeasurementInfo = metaData.MeasurementInfo;

                Container = metaData.SampleContainer;

                SourceContainerList = metaData.SourceContainerList;

                List<MeasurementBlockDetailControlViewModel> blockViewModel = new List<MeasurementBlockDetailControlViewModel>();
                foreach (var item in metaData.MeasurementBlockList)
                {
                    MeasurementBlockDetailControlViewModel viewModel = new MeasurementBlockDetailControlViewModel();
                    // Uses the Container property assigned just above, so Container must be set
                    // before the block loop.
                    viewModel.Initialize(item, Container);
                    blockViewModel.Add(viewModel);
                }
                BlockViewModelList = blockViewModel;
            }
            catch (Exception exception)
            {
                isLoad = false;
                message = "MeasurementMetaData access error";
                Logger.Write(this, AlarmInfoDictionary.GetLogObject(LogDefineEnum.MEASUREMENTMETADATA_ACCESS_EXCEPTION, exception));
            }

            string descriptionMessage = this.InitializeDescription(descriptionFolder);
            if (descriptionMessage != null) message = descriptionMessage;

            return new Tuple<bool, string>(isLoad, message);
        }

        private string InitializeDescription(string folder)
        {
            // Clearing DescriptionPath makes GetMeasurementDescriptionFile read from disk. Without
            // it, a path equal to the previous one would return the previously cached text.
            DescriptionPath = null;
            DescriptionFolder = folder;
            return UpdateDescription();
        }

        public void ChangeSelectedBlock(MeasurementBlock block, bool? isCurrentMode)
        {
            if (BlockViewModelList == null) return;

            // Matches on block ID. A null block or an ID with no match selects nothing. More than
            // one block with the same ID makes SingleOrDefault throw.
            MeasurementBlockDetailControlViewModel find = block == null ? null : BlockViewModelList.SingleOrDefault(item => block.ID == item.Block.ID);

            if (SelectedBlockViewModel != find)
            {
                SelectedBlockViewModel = find;
            }

            this.UpdateCurrentModeWithBlockViewModels(isCurrentMode);
        }

        public void ChangeSelectedBlock(int index, bool? isCurrentMode)
        {
            if (BlockViewModelList == null) return;

            var select = -1;
            if (BlockViewModelList != null) select = BlockViewModelList.IndexOf(SelectedBlockViewModel);

            // The index is not range-checked: an index outside the list throws when the list is
            // indexed.
            if (select != index)
            {
                SelectedBlockViewModel = BlockViewModelList[index];
            }

            this.UpdateCurrentModeWithBlockViewModels(isCurrentMode);
        }

        private void UpdateCurrentModeWithBlockViewModels(bool? isCurrentMode)
        {
            if (BlockViewModelList != null)
            {
                foreach (var item in BlockViewModelList)
                {
                    // A null mode clears IsCurrent on every block. Any non-null value, true or
                    // false, sets true on the selected block and false on the others.
                    item.IsCurrent = isCurrentMode == null ? (bool?)null : item == SelectedBlockViewModel;
                }
            }
        }

        public void Reset()
        {
            MeasurementInfo = null;
            Container = null;
            SourceContainerList = null;
            DescriptionFile = null;
            DescriptionFolder = null;
            DescriptionPath = null;
            BlockViewModelList = null;
        }

        /// <summary>
        /// Asks the provider for the description file name in the current folder and returns null
        /// when there is none. If the combined path equals DescriptionPath, the cached
        /// descriptionFile is returned without reading. Otherwise the new path is recorded first
        /// and the file is loaded.
        /// </summary>
        public string GetMeasurementDescriptionFile()
        {
            string description = null;
            var fileName = MeasurementDataProvider.GetMeasurementDescriptionName(descriptionFolder);
            if (fileName != null)
            {
                var path = System.IO.Path.Combine(descriptionFolder, fileName);
                if (path == DescriptionPath)
                {
                    description = descriptionFile;
                }
                else
                {
                    DescriptionPath = path;
                    description = MeasurementDescription.Load(path).Text;
                }
            }

            return description;
        }

        /// <summary>
        /// Load failures are logged and returned as a message rather than thrown. When an exception
        /// occurs, DescriptionFile keeps its previous value because the assignment never runs.
        /// </summary>
        public string UpdateDescription()
        {
            string message = null;
            try
            {
                DescriptionFile = GetMeasurementDescriptionFile();
            }
            catch (Exception ex)
            {
                message = "Description load error";
                Logger.Write(this, AlarmInfoDictionary.GetLogObject(LogDefineEnum.DESCRIPTION_LOAD_ERROR, ex));
            }
            return message;
        }

        /// <summary>
        /// The dialog starts with the current Description, which is either the file text or the
        /// database text. On a successful save, the saved path and text are stored, so a later
        /// GetMeasurementDescriptionFile for the same path returns this text from the cache.
        /// </summary>
        private void EditDescription()
        {
            var window = new TextEditorWindow();
            window.Owner = GetTargetWindow(this);
            window.Title = "Edit Description";
            window.Text = Description;

            if (window.ShowDialog().Value)
            {
                var tuple = MeasurementDataProvider.SaveMeasurementDescription(descriptionFolder, AccountProvider.Account.UserName, window.Text);
                if (tuple.Item1)
                {
                    DescriptionPath = tuple.Item2;
                    DescriptionFile = window.Text;
                    // Only when the shared view measurement shows the same description folder is
                    // its UpdateMeasurementDescription event raised. PropertyViewerViewModel
                    // handles that event by calling UpdateDescription, which then hits the cache
                    // set just above.
                    if (WindowItemProvider.ViewMeasurement.Source != null && descriptionFolder == WindowItemProvider.ViewMeasurement.Folders.Description)
                    {
                        WindowItemProvider.ViewMeasurement.OnUpdateMeasurementDescription();
                    }
                }
                else
                {
                    var message = "Save description error";
                    MessageBox.Show(GetTargetWindow(this), message, AppProvider.Current.SoftwareName, MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
        }
    }
}
