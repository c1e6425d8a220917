/*
 * Keeps the status-bar text in step with the application's providers: the logged-in user, the
 * software status, the last normal analysis result, and the drive letter and free space of the
 * open measurement folder. Initialize seeds these values and subscribes five handlers. Dispose
 * removes the same five subscriptions, so the two calls must be paired. Status changes, analysis
 * completion and measurement source changes all lead to UpdateDriveInfo, which queries free space,
 * sets an error flag and writes a log entry. The error flag and a cached drive letter together
 * stop a drive that already reported a problem from being queried again.
 */
using System;
using Welbetor.LS.PF.Utility;
using Welbetor.LS.PFAnalysis.Model;
using Welbetor.LS.PFAnalysis.Provider;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    public class StatusBarViewModel : PF.ControlLibrary.ViewModelBase, IDisposable
    {
        #region Accessor
        public Welbetor.LS.PFAnalysis.Provider.AccountProvider AccountProvider { get { return AppProvider.Current.AccountProvider; } }
        public Welbetor.LS.PFAnalysis.Provider.SettingProvider SettingProvider { get { return AppProvider.Current.SettingProvider; } }
        public Welbetor.LS.PFAnalysis.Provider.SoftwareStatusProvider StatusProvider { get { return AppProvider.Current.StatusProvider; } }
        public Welbetor.LS.PFAnalysis.Provider.LogProvider Logger { get { return AppProvider.Current.Logger; } }
        public Welbetor.LS.PFAnalysis.Provider.SingleAnalysisProvider Analyzer { get { return AppProvider.Current.Analyzer; } }
        public Welbetor.LS.PFAnalysis.Provider.BatchJobProvider BatchJobProvider { get { return AppProvider.Current.BatchJobProvider; } }
        public Welbetor.LS.PFAnalysis.Provider.AutoAnalysisProvider AutoAnalysisProvider { get { return AppProvider.Current.AutoAnalysisProvider; } }
        public Welbetor.LS.PFAnalysis.Provider.WindowItemProvider WindowItem { get { return AppProvider.Current.WindowItem; } }
        #endregion
        /// <summary>
        /// Free space below this fraction of the drive size counts as an error. For a
        /// 1,000,000,000,000-byte drive, the threshold is 1,000,000,000 bytes.
        /// </summary>
        private double checkDiskFreeRatio = 0.001;
        /// <summary>
        /// This is the drive letter from the last query. It matters only while the error flag is
        /// set.
        /// </summary>
        private string checkDiskFreeSpaceDriveLeterCache;

        #region Properties
        private string user = "---";
        private string status = "---";
        private string analysisResult;
        private bool isDiskFreeSpaceError;
        private string driveLeter;
        private double? diskFree_GB;

        public string User { get { return user; } set { user = value; RaisePropertyChanged("User"); } }
        public string Status { get { return status; } set { status = value; RaisePropertyChanged("Status"); } }
        public string AnalysisResult { get { return analysisResult; } set { analysisResult = value; RaisePropertyChanged("AnalysisResult"); } }
        public bool IsDiskFreeSpaceError { get { return isDiskFreeSpaceError; } set { isDiskFreeSpaceError = value; RaisePropertyChanged("IsDiskFreeSpaceError"); } }
        public string DriveLeter { get { return driveLeter; } set { driveLeter = value; RaisePropertyChanged("DriveLeter"); } }
        public double? DiskFree_GB { get { return diskFree_GB; } set { diskFree_GB = value; RaisePropertyChanged("DiskFree_GB"); } }
        #endregion


        #region Logic

        public void Initialize()
        {
            AccountProvider.LoginEvent += AccountProvider_LoginEvent;
            AccountProvider.LogoutEvent += AccountProvider_LogoutEvent;
            // The current state is seeded directly, because a login that happened before this
            // subscription raises no event here.
            User = AccountProvider.IsLogin ? AccountProvider.Account.UserName : "---";

            StatusProvider.SoftwareSatusChanged += StatusProvider_SoftwareSatusChanged;
            Status = StatusProvider.StatusType.ToString();

            Analyzer.Complete += Analyzer_Complete;


            WindowItem.ViewMeasurement.ChangeSource += ViewMeasurement_ChangeSource;
            // Passing null makes UpdateDriveInfo fall back to the process's current directory.
            UpdateDriveInfo(null);
        }

        private void AccountProvider_LoginEvent(AccountInfo obj)
        {
            User = obj.UserName;
        }
        private void AccountProvider_LogoutEvent()
        {
            User = "---";
        }
        private void StatusProvider_SoftwareSatusChanged(SoftwareStatus prev, SoftwareStatus current, AnalysisMode mode)
        {
            Status = StatusProvider.StatusType.ToString();
            // Only entering RunningMain or Convert clears the previous result and refreshes the
            // drive info. Other transitions update just the status text.
            if (current == SoftwareStatus.RunningMain || current == SoftwareStatus.Convert)
            {
                AnalysisResult = null;
                UpdateDriveInfo(WindowItem.ViewMeasurement.OpenFolder);
            }
        }

        void Analyzer_Complete(AnalysisJobProvider sender, bool result, AnalysisJobProvider.Mode analysisMode, string message)
        {
            // Runs in any other mode leave the result text and the drive info untouched.
            if (analysisMode != AnalysisJobProvider.Mode.Normal)
                return;
            AnalysisResult = result ? "Completed" : "Aborted";
            UpdateDriveInfo(WindowItem.ViewMeasurement.OpenFolder);
        }
        void ViewMeasurement_ChangeSource(MeasurementDataProvider obj)
        {
            UpdateDriveInfo(WindowItem.ViewMeasurement.OpenFolder);
        }
        public void UpdateDriveInfo(string path)
        {
            try
            {
                if (path == null) path = System.Environment.CurrentDirectory;
                // For example, the root "C:\" becomes "C:". A path with no root gives an empty
                // letter. A path that cannot be parsed throws, and the catch below handles it.
                DriveLeter = System.IO.Path.GetPathRoot(path).Trim('\\');

                // While no error is latched, every call queries the drive. Once the flag is set,
                // only a change of drive letter triggers a new query.
                if (!IsDiskFreeSpaceError || DriveLeter != checkDiskFreeSpaceDriveLeterCache)
                {
                    // The cache is updated before the query, so a failure on this drive is not
                    // retried until another drive letter is seen.
                    checkDiskFreeSpaceDriveLeterCache = DriveLeter;
                    var size = DriveUtil.GetDriveFreeBytes(path);
                    // Decimal gigabytes are used. For example, 250,000,000,000 bytes gives 250.
                    DiskFree_GB = size / 1000.0 / 1000 / 1000;

                    // An unknown size, or free space below the ratio of the drive size, latches the
                    // error flag, which holds back further queries for this drive until the drive
                    // letter changes.
                    IsDiskFreeSpaceError = DiskFree_GB == null || size < DriveUtil.GetDriveBytes(path) * checkDiskFreeRatio;

                    // A known size produces a message such as "250 GB free.".
                    var message = DiskFree_GB == null ? "unknown." : DiskFree_GB + " GB free.";
                    // Only an unknown size or a nearly full drive logs the storage warning. Any
                    // other known amount is written as a trace entry.
                    if (IsDiskFreeSpaceError)
                    {
                        // The unknown-size case and the low-space case share this one log
                        // definition. The drive letter and the message are prefixed onto its
                        // Information text.
                        var l = AlarmInfoDictionary.GetLogObject(LogDefineEnum.DISK_FREESPACE_UNKNOWN, null);
                        ((OperationLog)l).Information = "(" + DriveLeter + ")" + message;
                        Logger.Write(this, l);
                    }
                    else
                    {
                        Logger.Write(this, new Welbetor.LS.PFAnalysis.Model.TraceLog()
                        {
                            Information = "(" + DriveLeter + ")" + message
                        });
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception latches the error flag. If the exception came from the query
                // itself, the cache already holds this drive, so the query is not retried for it.
                IsDiskFreeSpaceError = true;
                var l = AlarmInfoDictionary.GetLogObject(LogDefineEnum.FAILED_GET_DISK_FREESPACE, ex);
                ((HandledException)l).Information = path + ((HandledException)l).Information;
                Logger.Write(this, l);
            }

        }

        /// <summary>
        /// Without these removals, the providers' events keep referencing this instance, and its
        /// handlers go on running after the view is gone.
        /// </summary>
        public void Dispose()
        {
            AccountProvider.LoginEvent -= AccountProvider_LoginEvent;
            AccountProvider.LogoutEvent -= AccountProvider_LogoutEvent;
            StatusProvider.SoftwareSatusChanged -= StatusProvider_SoftwareSatusChanged;
            Analyzer.Complete -= Analyzer_Complete;
            WindowItem.ViewMeasurement.ChangeSource -= ViewMeasurement_ChangeSource;
        }
        #endregion
    }
}
