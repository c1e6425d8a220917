/*
 * Builds a system analysis report. After the user picks log files in a checklist dialog, the
 * command marks the application busy and runs ProgressWork under a progress window, which writes
 * one zip to a SystemReport folder on the desktop. ProgressWork gathers PackContent entries
 * (source path, path inside the package, media type) from logs, settings folders, a profile XML,
 * screen captures, an optional msinfo32 export, minidumps and the measurement folders, then passes
 * them all to PackageWriter2.CreatePackage. Cancellation is polled between stages, and a cancel
 * click also kills a running msinfo32 through msProcess, guarded by msProcessLockObject.
 * Afterwards the previous status is restored and CanExecuteChanged is raised.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using Welbetor.LS.PF.ControlLibrary;
using Welbetor.LS.PF.ModelCommon;
using Welbetor.LS.PF.Utility;
using Welbetor.LS.PFAnalysis.Model;
using Welbetor.LS.PFAnalysis.Provider;
using Welbetor.LS.PFAnalysis.AnalyzerWindows;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    /// <summary>
    /// Command that collects logs, settings, a system profile, captures and measurement data into
    /// one zip report on the desktop. It is enabled only while the application is idle.
    /// </summary>
    public class MakeSystemAnalysisReportCommand : ViewModelBase, System.Windows.Input.ICommand
    {
        #region private member

        /// <summary>
        /// Pairs of media type and extension consulted by lkFiles; the extension strings are
        /// written without a leading dot.
        /// </summary>
        private List<Tuple<string, string>> mediatypeExts = new List<Tuple<string, string>>()
        {
            new Tuple<string, string>("application/pdf", "pdf"),
            new Tuple<string, string>("application/rtf", "rtf"),
            new Tuple<string, string>("application/zip", "zip"),
            new Tuple<string, string>("image/gif", "gif"),
            new Tuple<string, string>("image/jpeg", "jpg"),
            new Tuple<string, string>("image/tiff", "tif"),
            new Tuple<string, string>("text/html", "html"),
            new Tuple<string, string>("text/html", "htm"),
            new Tuple<string, string>("text/plain", "txt"),
            new Tuple<string, string>("text/richtext", "rtf"),
            new Tuple<string, string>("text/xml", "xml")
        };

        /// <summary>
        /// Holds the msinfo32 process while MakeMsInfo runs and null otherwise; it is set and
        /// cleared under msProcessLockObject, so the cancel handler sees either null or a started
        /// process.
        /// </summary>
        private Process msProcess;

        private object msProcessLockObject = new object();

        /// <summary>
        /// 1 GB is 1,073,741,824 bytes, which the output drive must have free before collection
        /// starts; the second check uses the summed file sizes instead.
        /// </summary>
        private const long freeSpaceLimitSize = 1024 * 1024 * 1024; // 1GB

        #endregion

        #region public member

        /// <summary>
        /// Starts with an empty handler so RaiseCanExecuteChanged can invoke it without a null
        /// check.
        /// </summary>
        public event EventHandler CanExecuteChanged = (sender, arg) => { };

        #endregion

        #region public method

        /// <summary>
        /// The report may be started while the program is idle (nothing loaded, data shown, a job
        /// finished), except in EXECUTED_OTHER, which the report itself sets, so CanExecute
        /// returns false during a run.
        /// </summary>
        public bool CanExecute(object parameter)
        {
            // ExecuteA sets EXECUTED_OTHER for the whole run and puts the prior status back
            // afterwards.
            var status = AppProvider.Current.StatusProvider;
            return status.IsIdle && status.Status != SoftwareStatus.EXECUTED_OTHER;
        }

        /// <summary>
        /// Called after ExecuteA restores the status so command sources query CanExecute again and
        /// re-enable themselves.
        /// </summary>
        public void RaiseCanExecuteChanged()
        {
            this.CanExecuteChanged(this, EventArgs.Empty);
        }

        public void Execute(object parameter)
        {
            this.ExecuteA(parameter);
        }

        /// <summary>
        /// Lazily projects only the files directly inside di2; enumeration happens when
        /// lookupDirRec calls AddRange. When isImage is false, any name containing ".tif" is
        /// dropped: a.tif and b.tiff are skipped, while c.png stays. The media type is looked up in
        /// mediatypeExts by a case-insensitive comparison with FileInfo.Extension and falls back to
        /// text/xml.
        /// </summary>
        private IEnumerable<PackContent> lkFiles(DirectoryInfo di2, string path, bool isImage)
        {
            var content = from
                              d in di2.EnumerateFiles()
                          where
                              isImage ? true : d.Name.Contains(".tif") == false
                          select new PackContent
                          {
                              SourceFileNameAbs = d.FullName,
                              PackageFileNameRelative = path + "/" + d.Name
                             ,
                              MediaTypeName = mediatypeExts.SingleOrDefault(mt => string.Compare(mt.Item2, d.Extension, true) == 0)?.Item1 ?? "text/xml"
                                                                  ,
                          };
            return content;
        }
        /// <summary>
        /// Walks the tree depth-first, adding each directory's files to list before descending.
        /// excludeDir is a regular expression tested, unanchored, against each subdirectory's name
        /// only. So "Work|Protocol" also skips a folder named Protocols, while the root passed in
        /// is never excluded. Returns the same list it was given.
        /// </summary>
        private IEnumerable<PackContent> lookupDirRec(DirectoryInfo di, string path, List<PackContent> list, string excludeDir, bool isImage)
        {
            var files = lkFiles(di, path, isImage);
            list.AddRange(files);
            foreach (var id in di.EnumerateDirectories())
            {
                if(string.IsNullOrEmpty(excludeDir) ==  false)
                {
                    if (System.Text.RegularExpressions.Regex.IsMatch(id.Name, excludeDir) == true)
                    {
                        continue;
                    }
                }
                this.lookupDirRec(id, path + "/" + id.Name, list, excludeDir, isImage);
            }

            return list;
        }
        /// <summary>
        /// Starts the recursive walk with a fresh list; isImage defaults to true, so TIFF files are
        /// kept unless a caller passes false.
        /// </summary>
        public IEnumerable<PackContent> lookupDir(DirectoryInfo di, string path, string excludeDir, bool isImage = true)
        {
            List<PackContent> list = new List<PackContent>();
            return this.lookupDirRec(di, path, list, excludeDir, isImage);
        }
        public void ExecuteA(object parameter)
        {
            // A null parameter is logged as an empty string.
            AppProvider.Current.Logger.Write(this, new TraceLog { ClassName = this.GetType().ToString(), MethodName = "Execute()", Information = (parameter ?? "").ToString() });
            string appDataFolder = FolderUtil.SystemLog;

            DirectoryInfo logDiInf = new DirectoryInfo(appDataFolder);
            // Collects log names matching *Log*.txt, newest first by creation time; this order
            // decides which entries SettingDefaultCheck pre-checks.
            IEnumerable<string> seqFiles = from d in logDiInf.EnumerateFiles("*Log*.txt").OrderByDescending(d => d.CreationTime)
                                           select d.Name;
            var checkList = new CheckListViewModel { AtionText = "Select log files to contain the report (.zip):" };

            // Measurement options are enabled in the dialog only when a measurement folder is set;
            // SettingMeasurementFolder tests the same condition.
            if (AppProvider.Current.WindowItem.ViewMeasurement.Folders.MeasurementFolder != null)
            {
                checkList.MeasurementEnable = true;
            }

            // Set default checked
            SettingDefaultCheck(logDiInf, seqFiles, checkList);
            var win = new CheckListWindow
            {
                Owner = Application.Current.MainWindow,
                DataContext = checkList,
                Title = "System Analysis Report",
            };
            var result = win.ShowDialog();
            // Cancel or closing the dialog (false or null) ends the command before any status
            // change.
            if ((result ?? false) == false)
            {
                return;
            }

            /* from here Check */
            var prevStatus = AppProvider.Current.StatusProvider.Status;
            // The saved status is restored after the progress window closes; while EXECUTED_OTHER
            // is set, CanExecute returns false, so a second report cannot start meanwhile.
            AppProvider.Current.StatusProvider.Status = SoftwareStatus.EXECUTED_OTHER;

            var progressWindow = new WaitProgressWindow(true, false)
            {
                Owner = Application.Current.MainWindow,
                Title = "System Analysis Report",
                Message = "Creating...",
                Width = 250d
            };

            // Subscribed only for this run and removed once the window has closed, so the command
            // keeps no handler on the finished window.
            progressWindow.CanceldClick += this.ProgressWindow_CanceldClick;


            // Set the File 
            var outputFolder = System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.Desktop), "SystemReport");

            // The four trailing arguments reach the delegate as one array in this order, and
            // ProgressWork unpacks them by index. The result is a tuple of success flag, zip file
            // name and error message; any other result becomes null through the as cast.
            var ret = progressWindow.ShowDialog(param =>
            {
                return ProgressWork(param[0] as WaitProgressWindow, param[1] as CheckListViewModel, param[2] as string, param[3] as string);
            }, progressWindow, checkList, appDataFolder, outputFolder) as Tuple<bool, string, string>;

            // Error pattern does not raise show window.
            if ((ret != null) && ret.Item3 != null)
            {
                // Only a free-space failure sets a message; cancelled runs return a null message
                // and show nothing.
                MessageBox.Show(GetTargetWindow(this)
                              , ret.Item3
                              , AppProvider.Current.SoftwareName
                              , MessageBoxButton.OK
                              , MessageBoxImage.Hand);
            }

            progressWindow.CanceldClick -= this.ProgressWindow_CanceldClick;
            AppProvider.Current.StatusProvider.Status = prevStatus;
            this.RaiseCanExecuteChanged();

            // Explorer opens only after a successful run whose zip really exists in the output
            // folder.
            if ((ret != null) && ret.Item1 && (ret.Item2 != null) && System.IO.File.Exists(System.IO.Path.Combine(outputFolder, ret.Item2)))
            {
                WindowUtil.OpenExplorer(outputFolder);
            }
        }

        /// <summary>
        /// Wrap for param object array.
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        private object ProgressWork(object[] param)
        {
            // The indices must match the argument order passed to ShowDialog in ExecuteA.
            return this.ProgressWork(param[0] as WaitProgressWindow, param[1] as CheckListViewModel, param[2] as string, param[3] as string);
        }

        /// <summary>
        /// Each stage reports a fixed progress point (10, 20, 30, 60), then 60 to 80 for
        /// measurement data and 80 to 100 while zipping, and cancellation is polled between stages.
        /// A cancel returns (false, null, null); only a free-space shortage returns message text.
        /// </summary>
        private Tuple<bool, string, string> ProgressWork(WaitProgressWindow progressWindow, CheckListViewModel checkList, string appWork, string outputFolder)
        {
            // A work folder is reconstructed for package
            Directory.CreateDirectory(outputFolder);
            List<PackContent> contents = new List<PackContent>();

            // This first check compares against the fixed 1 GB, before anything except the output
            // folder has been created.
            var chkResult = this.CheckFreeSpace(outputFolder, freeSpaceLimitSize);
            if (chkResult != "")
            {
                return new Tuple<bool, string, string>(false, null, chkResult);
            }


            // Checked log names are relative to appWork, the SystemLog folder, and land under
            // SystemLog/ in the package.
            foreach (var checkItem in checkList.SelectableItems.Where(i => i.Checked == true))
            {
                var fAbs = System.IO.Path.Combine(appWork, checkItem.Item);
                var fRel = @"SystemLog/" + System.IO.Path.GetFileName(fAbs);
                contents.Add(new PackContent() { SourceFileNameAbs = fAbs, PackageFileNameRelative = fRel, MediaTypeName = "text/xml" });
            }

            // Make Profile xml
            var dateSufix = DateTime.Now.ToString("yyyyMMddHHmmss");
            // Writes the profile XML, adds it to contents and returns the profile; its ProductName
            // and the same yyyyMMddHHmmss suffix later name the zip.
            var sysProf = PFSystemProfileMaker.MakePFSystemProf(FolderUtil.UserWork, contents, dateSufix);

            // UserSettings
            var userSettingsDiInf = new DirectoryInfo(FolderUtil.UserSettingFolder);
            // Subfolders whose names match Work or Protocol are left out.
            foreach (var item in this.lookupDir(userSettingsDiInf, "UserSetting", @"Work|Protocol"))
            {
                contents.Add(item);
            }

            // Share settings. Deep Learningは、容量が大きいので除外
            this.UpdateProgress(progressWindow, 10);
            if (progressWindow.GetBackgroundWorkerCancellationPending())
            {
                return new Tuple<bool, string, string>(false, null, null);
            }

            var shareSettingsDiInf = new DirectoryInfo(FolderUtil.ShareSettingFolder);
            // The FolderUtil names and TutorialData are joined with | into one regular expression,
            // so matching subfolders of the share settings are skipped.
            foreach (var item in this.lookupDir(shareSettingsDiInf, "ShareSetting", FolderUtil.System_Log + "|" + FolderUtil.Share_Manual + "|" + FolderUtil.Share_Protocol + "|" + FolderUtil.Share_Deep_Learning_Parameter + "|TutorialData"))
            {
                contents.Add(item);
            }

            // Program Data
            var systemAppDiInf = new DirectoryInfo(FolderUtil.SystemSettingFolder);
            // No subfolder is excluded here, but isImage false drops TIFF files.
            foreach (var item in this.lookupDir(systemAppDiInf, "ProgramData", null, false))
            {
                contents.Add(item);
            }

            this.UpdateProgress(progressWindow, 20);
            if (progressWindow.GetBackgroundWorkerCancellationPending())
            {
                return new Tuple<bool, string, string>(false, null, null);
            }

            // Screen Captures ... .pngへ変換する
            int idx = 1;
            // Captures are numbered from 1, saved as PNG in the user work folder and placed at the
            // package root as ScreenCapture1.png, ScreenCapture2.png and so on. FileMode.Create
            // overwrites files left by an earlier run.
            foreach (var screen in AppProvider.Current.Logger.ScreenCaptureList)
            {
                string fRel = "ScreenCapture" + idx + ".png";
                var fAbs = Path.Combine(FolderUtil.UserSettingFolder, FolderUtil.UserWork, fRel);
                using (var fileStream = new FileStream(fAbs, FileMode.Create))
                {
                    PngBitmapEncoder encode = new PngBitmapEncoder();
                    encode.Frames.Add(BitmapFrame.Create(screen));
                    encode.Save(fileStream);
                }

                contents.Add(new PackContent() { SourceFileNameAbs = fAbs, PackageFileNameRelative = fRel, MediaTypeName = "image/png" });
                idx++;
            }

            this.UpdateProgress(progressWindow, 30);
            if (progressWindow.GetBackgroundWorkerCancellationPending())
            {
                return new Tuple<bool, string, string>(false, null, null);
            }

            var nfoFile = "msInfo.nfo";
            var nfoFilePath = Path.Combine(FolderUtil.UserSettingFolder, FolderUtil.UserWork, nfoFile);
            // msinfo32 runs only when the user asked for system info. The file is added only if
            // MakeMsInfo finds it afterwards, so a killed or failed export is left out.
            if (checkList.IsSystemInfo)
            {
                if (this.MakeMsInfo(nfoFilePath))
                {
                    var fRel = nfoFile;
                    contents.Add(new PackContent() { SourceFileNameAbs = nfoFilePath, PackageFileNameRelative = fRel, MediaTypeName = "application/octet-stream" });
                }
            }

            // collect minidump files.
            this.UpdateProgress(progressWindow, 60);
            if (progressWindow.GetBackgroundWorkerCancellationPending())
            {
                return new Tuple<bool, string, string>(false, null, null);
            }

            try
            {
                // Denied access to the minidump folder is logged, and the report continues without
                // dumps.
                var miniDumpFolder = Path.Combine(Environment.GetEnvironmentVariable("windir"), "minidump");
                if (Directory.Exists(miniDumpFolder))
                {
                    foreach (var f in Directory.GetFiles(miniDumpFolder, @"*.dmp"))
                    {
                        var fRel = "MiniDump/" + Path.GetFileName(f);
                        contents.Add(new PackContent() { SourceFileNameAbs = f, PackageFileNameRelative = fRel, MediaTypeName = "application/octet-stream" });
                    }
                }
            }
            catch (UnauthorizedAccessException un)
            {
                AppProvider.Current.Logger.Write(this, AlarmInfoDictionary.GetLogObject(LogDefineEnum.SYSLOG_MINIDUMP_ERROR, un));
            }

            // ユーザ作業フォルダを再帰的に拾う
            // ImageFolder(tiff not inclutionのみ）Result最終出力（output）, 計測ステータス情報(UserSettingFolder)
            if (this.SettingMeasurementFolder(progressWindow, contents, checkList.IsImage) == false)
            {
                // False here means the user cancelled during the measurement walk.
                return new Tuple<bool, string, string>(false, null, null);
            }

            // The summed source sizes become the second free-space limit: 300 MB of collected
            // files requires at least 300 MB free on the output drive.
            long allFileSize = 0;
            foreach (var file in contents)
            {
                System.IO.FileInfo finfo = new System.IO.FileInfo(file.SourceFileNameAbs);
                allFileSize += finfo.Length;
            }

            chkResult = this.CheckFreeSpace(outputFolder, allFileSize);
            if (chkResult != "")
            {
                return new Tuple<bool, string, string>(false, null, chkResult);
            }

            // File.Create inside CreatePackage replaces any existing zip of the same name.
            var zipFileName = @"SystemReport_" + sysProf.ProductName + "_" + dateSufix + ".zip";
            PackageWriter2.CreatePackage(outputFolder + Path.DirectorySeparatorChar + zipFileName, progressWindow, contents.ToArray());
            this.UpdateProgress(progressWindow, 100);
            return new Tuple<bool, string, string>(true, zipFileName, null);
        }

        /// <summary>
        /// Captures the primary screen only, at its bounds size, and saves it as PNG.
        /// </summary>
        public static void SnapScreenCapture(string fileName)
        {
            System.Drawing.Bitmap bmp = new System.Drawing.Bitmap(System.Windows.Forms.Screen.PrimaryScreen.Bounds.Width, System.Windows.Forms.Screen.PrimaryScreen.Bounds.Height);

            using (var gra = System.Drawing.Graphics.FromImage(bmp))
            {
                gra.CopyFromScreen(new System.Drawing.Point(0, 0), new System.Drawing.Point(0, 0), bmp.Size);
                bmp.Save(fileName, System.Drawing.Imaging.ImageFormat.Png);
            }
        }

        #endregion

        #region private method

        /// <summary>
        /// Killing msinfo32 lets the WaitForExit in MakeMsInfo return. Holding the lock means
        /// msProcess cannot be cleared between the null check and Kill.
        /// </summary>
        private void ProgressWindow_CanceldClick(WaitProgressWindow obj)
        {
            lock (this.msProcessLockObject)
            {
                if (this.msProcess != null)
                {
                    this.msProcess.Kill();
                }
            }
        }

        /// <summary>
        /// 出力ファイル
        /// </summary>
        public bool MakeMsInfo(string dir)
        {
            // make
            lock (this.msProcessLockObject)
            {
                // dir is the full .nfo file path. msinfo32 writes it through /nfo with no window,
                // this thread blocks until the process exits, and the result is whether the file
                // then exists.
                this.msProcess = new Process();
                this.msProcess.EnableRaisingEvents = true;
                this.msProcess.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
                this.msProcess.StartInfo.UseShellExecute = false;
                this.msProcess.StartInfo.FileName = "msinfo32.exe";
                this.msProcess.StartInfo.CreateNoWindow = true;
                this.msProcess.StartInfo.Arguments = "/nfo \"" + dir + "\"";
                this.msProcess.StartInfo.WorkingDirectory = Path.GetDirectoryName(dir);
                this.msProcess.Start();
            }

            // Waiting outside the lock lets the cancel handler take the lock and kill the process
            // meanwhile.
            this.msProcess.WaitForExit();

            // Clearing under the lock makes a later cancel click find null and do nothing.
            lock (this.msProcessLockObject)
            {
                this.msProcess.Close();
                this.msProcess.Dispose();
                this.msProcess = null;
            }

            return File.Exists(dir);
        }

        /// <summary>
        /// Adds to the dialog only log files whose name occurs in a file matching *Log*&lt;current
        /// user name&gt;*, keeping the newest-first order. idx starts at 1 and the test is idx &lt;
        /// 15, so the first 14 such files are checked; the 15th and later are added unchecked.
        /// </summary>
        private void SettingDefaultCheck(DirectoryInfo logDiInf, IEnumerable<string> logFiles, CheckListViewModel checkList)
        {
            int idx = 1;
            int checkCount = 15; // Nums of default check.

            // Lazy query, so Any enumerates the directory again for each log file.
            var selfLogs = logDiInf.EnumerateFiles("*Log*" + AppProvider.Current.AccountProvider.Account.UserName + "*");
            foreach (var logFile in logFiles)
            {
                if (selfLogs != null &&
                    selfLogs.Any(item => item.Name.Contains(logFile)))
                {
                    checkList.AddItem(logFile, idx < checkCount ? true : false);
                    idx++;
                }
            }
        }

        /// <summary>
        /// Adds measurement folder files, then analysis folder files, reporting 60 to 70 and then
        /// 70 to 80. Returns false only on cancellation; nothing is added when no measurement
        /// folder is set.
        /// </summary>
        private bool SettingMeasurementFolder(WaitProgressWindow progressWindow, List<PackContent> contents, bool isImage)
        {
            var mFolder = AppProvider.Current.WindowItem.ViewMeasurement.Folders;
            if (mFolder.MeasurementFolder != null)
            {
                // Folders named with PFAnalysis or Reports are always skipped; without images,
                // Image and Projection folders are skipped too, and TIFF files elsewhere are
                // dropped.
                string excludes = @"PFAnalysis|Reports";

                // If target files output not include the TIFF ( Speed up )
                if (!isImage)
                {
                    excludes += "|Image|Projection";
                }

                var diInf = new DirectoryInfo(mFolder.MeasurementFolder);
                var measurementContents = this.lookupDir(diInf, "MeasurementFolder", excludes, isImage);

                int cmpCnt = 0;
                foreach (var item in measurementContents)
                {
                    contents.Add(item);

                    // 60 - 70
                    this.UpdateProgress(progressWindow, 60 + ((cmpCnt * 10) / measurementContents.Count()));
                    cmpCnt++;
                    if (progressWindow.GetBackgroundWorkerCancellationPending())
                    {
                        return false;
                    }
                }

                if (mFolder.AnalysisFolder != null)
                {
                    var diAnaInf = new DirectoryInfo(mFolder.AnalysisFolder);
                    // Analysis files keep TIFFs because isImage defaults to true, and only Reports
                    // folders are skipped. The prefix has a backslash before AnalysisFolder, while
                    // lookupDir joins deeper levels with forward slashes.
                    var analysisContents = this.lookupDir(diAnaInf, @"MeasurementFolder\AnalysisFolder", "Reports");

                    int cmpCntA = 0;
                    foreach (var item in analysisContents)
                    {
                        contents.Add(item);

                        // 70 - 80
                        this.UpdateProgress(progressWindow, 70 + ((cmpCntA * 10) / analysisContents.Count()));
                        cmpCntA++;
                        if (progressWindow.GetBackgroundWorkerCancellationPending())
                        {
                            return false;
                        }
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Returns an empty string when the drive of outputFolder has at least limitSize bytes
        /// free, otherwise a message naming the drive, e.g. C: for a path under C:\. If the free
        /// space cannot be read, it logs the alarm and returns the alarm text with the drive
        /// appended.
        /// </summary>
        private string CheckFreeSpace(string outputFolder, long limitSize)
        {
            var retmessage = "";
            var free = DriveUtil.GetDriveFreeBytes(outputFolder);
            var driveName = Path.GetPathRoot(outputFolder).Trim(new char[] { '\\' });

            if (free == null)
            {
                var medObj = AlarmInfoDictionary.GetLogObject(LogDefineEnum.FAILED_GET_DISK_FREESPACE, null);
                ((HandledException)medObj).Information = ((HandledException)medObj).Information + " (" + driveName + ")";
                AppProvider.Current.Logger.Write(this, medObj);
                retmessage = ((HandledException)medObj).Information;
            }
            else if (free.Value < limitSize)
            {
                retmessage = "Disk has no available space. (" + driveName + ")";
            }

            return retmessage;
        }

        private void UpdateProgress(WaitProgressWindow progressWindow, int progressPos)
        {
            // Dispatcher.Invoke blocks until the UI thread has set Percentage.
            Application.Current.Dispatcher.Invoke(() => { progressWindow.Percentage = progressPos; });
        }

        #endregion
    }
}
