using Welbetor.LS.PF.ControlLibrary;
using Welbetor.LS.PF.Utility;
using Welbetor.LS.PFAnalysis.Model;
using Welbetor.LS.PFAnalysis.Provider;
using Welbetor.LS.PFData.Util;
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Windows;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    /// <summary>
    /// Viewmodel for batch analysis measurement data list.
    /// </summary>
    public class BatchMeasurementDataViewModel : ViewModelBase
    {
        #region プロパティ

        /// <summary>
        /// WindowItemProvider
        /// </summary>
        public WindowItemProvider WindowItemProvider
        {
            get { return AppProvider.Current.WindowItem; }
        }

        /// <summary>
        /// MeasurementData is selected
        /// </summary>
        public bool IsSelected
        {
            get { return isSelected; }
            set
            {
                isSelected = value;
                RaisePropertyChanged("IsSelected");
            }
        }

        /// <summary>
        /// Index of measurement data in list
        /// </summary>
        public int Index
        {
            get { return index; }
            set
            {
                index = value;
                RaisePropertyChanged("Index");
            }
        }

        /// <summary>
        /// Selected path history
        /// </summary>
        public ObservableCollection<string> SelectedHistory
        {
            get { return selectedHistory; }
            set
            {
                selectedHistory = value;
                RaisePropertyChanged("SelectedHistory");
            }
        }
        
        /// <summary>
        /// MetaData file name
        /// </summary>
        public string MetaDataFileName
        {
            get { return metaDataFileName; }
            private set
            {
                metaDataFileName = value;
                RaisePropertyChanged("MetaDataFileName");
                // IsConverted is notified together with the file name, so any binding that depends
                // on the metadata name refreshes at the same time.
                RaisePropertyChanged("IsConverted");
            }
        }

        /// <summary>
        /// Selected folder path
        /// </summary>
        public string SelectedFolder
        {
            get { return selectedFolder; }
            set
            {
                if (value != null)
                {
                    // A null value is ignored entirely, and the change notification is still
                    // raised so a bound combo box snaps back to the previous folder when
                    // confirmation fails.
                    if (suspendConfirmationSelectedFolder || ConfirmationSelectedFolder(value))
                    {
                        // The field is assigned before AddHistory because AddHistory reads
                        // SelectedFolder; swapping the order would record the previous folder
                        // instead of the new one.
                        selectedFolder = value;
                        AddHistory(value);
                        // The folder is persisted only after it passed confirmation or
                        // confirmation was suspended, so a rejected folder is never stored as the
                        // latest one.
                        ChangeLatestSelectFolder(value);
                    }
                }
                RaisePropertyChanged("SelectedFolder");
            }
        }
        
        /// <summary>
        /// Suffix for the output folder
        /// </summary>
        public string OutputFolderSuffix
        {
            get { return outputFolderSuffix; }
            set
            {
                outputFolderSuffix = value;
                RaisePropertyChanged("OutputFolderSuffix");
                // An empty or null suffix is always valid, so the error check is skipped;
                // ErrorCheckFunc is only invoked for a non-empty suffix.
                if (outputFolderSuffix == null || outputFolderSuffix == "")
                {
                    IsError = false;
                }
                else
                {
                    // ErrorCheckFunc must not be set to null, since it is invoked here without a
                    // null check.
                    IsError = ErrorCheckFunc.Invoke(outputFolderSuffix);
                }
            }
        }


        /// <summary>
        /// OutputFolderSuffix is invalid
        /// </summary>
        public bool IsError
        {
            get { return isError; }
            set 
            { 
                isError = value;
                RaisePropertyChanged("IsError");
            }
        }

        /// <summary>
        /// Maximum of suffix byte count.
        /// </summary>
        public int MaxSuffixByteCount
        {
            get { return maxSuffixByteCount; }
            set
            {
                maxSuffixByteCount = value;
                RaisePropertyChanged("MaxSuffixByteCount");
            }
        }

        /// <summary>
        /// Suspend the confirmation of Selected folder.
        /// </summary>
        public bool SuspendConfirmationSelectedFolder
        {
            get { return suspendConfirmationSelectedFolder; }
            set
            { 
                suspendConfirmationSelectedFolder = value;
                RaisePropertyChanged("SuspendConfirmationSelectedFolder");
            }
        }

        /// <summary>
        /// Function for the error check of OutputFolderSuffix.
        /// </summary>
        public Func<string, bool> ErrorCheckFunc
        {
            get { return errorCheckFunc; }
            set
            {
                errorCheckFunc = value;
                RaisePropertyChanged("ErrorCheckFunc");
            }
        }

        /// <summary>
        /// Function for saving the last selected analysis folder to registry.
        /// </summary>
        public Action<string> ChangeLatestSelectFolder
        {
            get { return changeLatestSelectFolder; }
            set
            {
                changeLatestSelectFolder = value;
                RaisePropertyChanged("ChangeLatestSelectFolder");
            }
        }

        /// <summary>
        /// Function for getting the latest analysis folder from registry.
        /// </summary>
        public Func<string> GetLatestFolder
        {
            get { return getLatestFolder; }
            set
            {
                getLatestFolder = value;
                RaisePropertyChanged("GetLatestFolder");
            }
        }

        /// <summary>
        /// Flag value is whether execute all range or not(Analysis/Review).
        /// </summary>
        public bool IsAllRange
        {
            get { return isAllRange; }
            set
            {
                isAllRange = value;
                RaisePropertyChanged("IsAllRange");
            }
        }
        #endregion


        #region メソッド

        /// <summary>
        /// error check of output folder name suffix
        /// </summary>
        /// <param name="str">output folder name suffix contents</param>
        /// <returns>true:error<br/>false:no error</returns>
        private bool CheckError(string str)
        {
            // The byte count is measured in UTF-8, not characters. With the default limit of 30, a
            // suffix of ten three-byte characters (30 bytes) passes, while eleven (33 bytes) is an
            // error.
            bool isInvalidChar = !FileUtil.CheckInvalidCharInFileName(str);
            var utf8ByteCount = System.Text.Encoding.UTF8.GetByteCount(str);
            // True means invalid: either a disallowed file-name character or too many bytes.
            return isInvalidChar || utf8ByteCount > maxSuffixByteCount;
        }

        /// <summary>
        /// The confirmation of the selected folder
        /// </summary>
        /// <param name="path">Selected folder</param>
        /// <returns>true:Valid<br/>false:Invalid</returns>
        private bool ConfirmationSelectedFolder(string path)
        {
            bool result = true;
            // A null name means the folder has no metadata yet, so a conversion is attempted
            // before the folder is accepted.
            string metaDataName = MeasurementDataProvider.GetMetaDataName(path);
            if (metaDataName == null)
            {
                // Result blocks the calling thread until the conversion task finishes, so the UI
                // waits here.
                if (WindowItemProvider.ViewMeasurement.ConvertMetaData(path, null, true).Result)
                {
                    result = true;
                }
                else
                {
                    result = false;
                    MessageBox.Show("This folder doesn't have analyzable measurement folders.", AppProvider.Current.SoftwareName, MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
            else
            {
                try
                {
                    // The metadata is opened only to prove it is readable; it is disposed at once,
                    // and any exception rejects the folder.
                    using (var metaData = PFData.MetaData.MeasurementMetaData.Open(Path.Combine(PF.ModelCommon.MeasurementFolderUtil.GetMetadataFolder(path), metaDataName)))
                    {
                        result = true;
                    }
                }
                catch
                {
                    result = false;
                    MessageBox.Show("This folder is not settable!", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
            return result;
        }

        /// <summary>
        /// Add selected path to history
        /// </summary>
        /// <param name="path">Measurement data folder</param>
        private void AddHistory(string path)
        {
            // The history collection is created lazily on first use, which raises SelectedHistory
            // change notification.
            if (SelectedHistory == null)
            {
                SelectedHistory = new ObservableCollection<string>();
            }
            // Empty paths and duplicates are never added, so each folder appears in the history
            // only once.
            if (SelectedFolder != null && SelectedFolder != "" && !SelectedHistory.Contains(SelectedFolder))
            {
                SelectedHistory.Add(SelectedFolder);
            }
        }

        #endregion

        #region メンバ
        /// <summary>
        /// MeasurementData is selected
        /// </summary>
        private bool isSelected;
        /// <summary>
        /// Index of measurement data in list
        /// </summary>
        private int index;
        /// <summary>
        /// History of selected folder path.
        /// </summary>
        private ObservableCollection<string> selectedHistory;
        /// <summary>
        /// MetaData file name
        /// </summary>
        private string metaDataFileName;
        /// <summary>
        /// Selected folder path
        /// </summary>
        private string selectedFolder;
        /// <summary>
        /// Suffix for the output folder
        /// </summary>
        private string outputFolderSuffix = "";
        /// <summary>
        /// OutputFolderSuffix is invalid
        /// </summary>
        private bool isError;
        /// <summary>
        /// Maximum of suffix byte count.
        /// </summary>
        private int maxSuffixByteCount = 30;
        /// <summary>
        /// Suspend the confirmation of Selected folder.
        /// </summary>
        private bool suspendConfirmationSelectedFolder;
        /// <summary>
        /// Function for the error check of OutputFolderSuffix.
        /// </summary>
        private Func<string, bool> errorCheckFunc = (str) => { return false; };
        /// <summary>
        /// Function for saving the last selected analysis folder to registry.
        /// </summary>
        private Action<string> changeLatestSelectFolder = (folder) => { };
        /// <summary>
        /// Function for getting the latest analysis folder from registry.
        /// </summary>
        private Func<string> getLatestFolder = () => { return null; };
        /// <summary>
        /// Flag value is whether execute all range or not(Analysis/Review).
        /// </summary>
        private bool isAllRange = true;
        #endregion

        #region コンストラクタ

        public BatchMeasurementDataViewModel()
        {
            isSelected = false;
            // The default check is replaced so suffixes are validated with CheckError against
            // maxSuffixByteCount.
            errorCheckFunc = new Func<string, bool>(CheckError);
        }

        #endregion
    }
}
