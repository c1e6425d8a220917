/*
 * Drives an external analysis executable whose paths, IDs and options come from a
 * CellPathfinderSetting. Validate and CheckAvailableCellPathfinder report through named system
 * mutexes whether an instance is already running or busy. Run builds a console command line and
 * starts the hidden process with standard output redirected; in waiting mode it polls until the
 * process exits or IsStop is set. Output lines of the form count,max,message are passed to the
 * caller's callback as ProgressValue objects. The running process, the progress callback and the
 * stop flag are shared fields, and a lock object keeps output handling from racing with cleanup.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Threading;
using Welbetor.LS.ICM.FrameWorkService;
using Welbetor.LS.ICM.Models.ModelData.Data;
using Welbetor.LS.ICM.Models.ModelData.Schema;
using Welbetor.LS.ICM.Util;
using Welbetor.LS.PFAnalysis.Model;
// Named in both the PF analysis model and ModelData; this file means the one below.
using AnalysisProtocol = Welbetor.LS.PFAnalysis.Model.AnalysisProtocol;
using TraceLog = Welbetor.LS.ICM.FrameWorkService.TraceLog;
using OperationLog = Welbetor.LS.ICM.FrameWorkService.OperationLog;

namespace Welbetor.LS.ICM.Model.Models
{
    public class CellPathfinderController
    {
        /// <summary>
        /// Error texts returned as the second item of the result tuples; wherever one is set, the
        /// first item is false.
        /// </summary>
        protected const string error_not_initialized = "Not initialized";
        protected const string error_failed_access_CellPathfinder = "Failed to access CellPathfinder";
        protected const string error_cellpathfinderl_does_not_exist = "CellPathfinder does not exist";
        protected const string error_protocol_does_not_exist = "Analysis protocol does not exist";
        protected const string error_cellpathfinder_already_running = "CellPathfinder is already running";
        protected const string error_cellpathfinder_busy = "CellPathfinder is in busy state";
        protected const string error_parameter_does_not_exist = "Parameter does not exist";
        private const string error_protocol_load = "Failed to load the analysis protocol.";


        /// <summary>
        /// Member names, not numeric values, are written into the -mode argument through string
        /// interpolation, so renaming a member changes the command line the executable receives.
        /// </summary>
        private enum LaunchMode
        {
            None,
            EditProtocol,
            ShowMeasurement,
            CloseMeasurement
        }

        public CellPathfinderSetting Setting
        {
            get
            {
                return setting;
            }

            set
            {
                setting = value;
            }
        }

        /// <summary>
        /// Like the other read-through properties below, this returns null when Setting is null
        /// instead of throwing; the path properties also pass the stored value through
        /// CellPathfinderSetting.GetPath.
        /// </summary>
        public virtual string CellPathfinderProcessName
        {
            get
            {
                if (Setting == null) return null;
                return Setting.ProcessName;
            }
        }

        public virtual string CellPathfinderID
        {
            get
            {
                if (Setting == null) return null;
                return Setting.SoftwareID;
            }
        }

        public virtual string CellPathfinderBusyStateID
        {
            get
            {
                if (Setting == null) return null;
                return Setting.BusyStateID;
            }
        }

        public virtual string CellPathfinderPath
        {
            get
            {
                if (Setting == null) return null;
                return CellPathfinderSetting.GetPath(Setting.ExePath);
            }
        }

        public virtual string UserProtocolPath
        {
            get
            {
                if (Setting == null) return null;
                return CellPathfinderSetting.GetPath(Setting.UserProtocolPath);
            }
        }

        public virtual string AllUserProtocolPath
        {
            get
            {
                if (Setting == null) return null;
                return CellPathfinderSetting.GetPath(Setting.AllUserProtocolPath);
            }
        }

        public virtual string ProtocolExtension
        {
            get
            {
                if (Setting == null) return null;
                return Setting.ProtocolExtension;
            }
        }

        public virtual string AnslysisText
        {
            get
            {
                if (Setting == null) return null;
                return Setting.AnslysisText;
            }
        }

        public bool IsStop
        {
            get { return isStop; }
            set { isStop = value; }
        }

        /// <summary>
        /// Static so a protocol can be loaded without a configured controller. Any exception from
        /// AnalysisProtocol.Load is logged in full as a trace entry and turned into (false, fixed
        /// message, null); success gives (true, null, protocol).
        /// </summary>
        public static Tuple<bool, string, AnalysisProtocol> LoadProtocol(string path)
        {
            bool retValue = true;
            string error_text = null;
            AnalysisProtocol protocol = null;

            try
            {
                protocol = AnalysisProtocol.Load(path, null, false);
            }
            catch (Exception e)
            {
                retValue = false;
                error_text = error_protocol_load;
                Provider.Current.WriteLog(new TraceLog() { ClassName = typeof(CellPathfinderController).Name, MethodName = nameof(LoadProtocol), Information = e.ToString() });
            }
            return new Tuple<bool, string, AnalysisProtocol>(retValue, error_text, protocol);
        }

        public virtual void Initialize(CellPathfinderSetting setting)
        {
            Setting = setting;
        }

        /// <summary>
        /// Checks run in order and the first hit wins. With ignoreMultiMode true, a running
        /// instance blocks even when the setting allows multiple instances; otherwise it blocks
        /// only in single mode. A held busy mutex blocks in every case.
        /// </summary>
        public virtual Tuple<bool, string> CheckAvailableCellPathfinder(bool ignoreMultiMode = false)
        {
            if (ignoreMultiMode && ExistMutex(CellPathfinderID))
            {
                return new Tuple<bool, string>(false, error_cellpathfinder_already_running);
            }

            if (!Setting.IsMultiMode && ExistMutex(CellPathfinderID))
            {
                return new Tuple<bool, string>(false, error_cellpathfinder_already_running);
            }

            if (ExistMutex(CellPathfinderBusyStateID))
            {
                return new Tuple<bool, string>(false, error_cellpathfinder_busy);
            }

            return new Tuple<bool, string>(true, null);
        }

        public virtual List<CellPathfinderProtocolInfo> GetAnalysisProtocol()
        {

            // With an extension such as ".abc" the filter is "*.abc"; a null extension gives "*",
            // which matches every file.
            string filter = "*" + ProtocolExtension;
            var protocols = new List<CellPathfinderProtocolInfo>();

            // User分
            string removeStr = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + FolderUtil.DSC;
            // User entries store the path with the roaming application data folder plus
            // FolderUtil.DSC removed, so <appdata>\App\p.abc becomes App\p.abc; All Users entries
            // keep the full path.
            AddProtocolInfo(ref protocols, UserProtocolPath, filter, ETargetFolder.User, removeStr, ETargetFolder.User.ToString());

            // AllUsers分
            AddProtocolInfo(ref protocols, AllUserProtocolPath, filter, ETargetFolder.AllUsers, null, "All Users");

            // User entries come before All Users entries, and a protocol present in both folders
            // appears twice.
            return protocols;
        }

        private void AddProtocolInfo(ref List<CellPathfinderProtocolInfo> list, string path, string filter, ETargetFolder target, string removeStr, string folderInfo)
        {
            // A missing folder, including a null path, for which Directory.Exists returns false,
            // adds nothing instead of failing.
            if (!Directory.Exists(path))
            {
                return;
            }

            foreach (var item in Directory.GetFiles(path, filter))
            {
                var model = new CellPathfinderProtocolInfo()
                {
                    ProtocolPath = new PathData {
                        Name = Path.GetFileNameWithoutExtension(item),
                        Target = target,
                        Value = removeStr != null ? item.Replace(removeStr, "") : item
                    },
                    FolderInfo = folderInfo,
                };
                list.Add(model);
            }
        }

        /// <summary>
        /// Protocol paths from the parameter are resolved through the same GetPath as the settings'
        /// paths, so Validate, CreateArgs and the edit-protocol arguments all refer to the same
        /// file.
        /// </summary>
        protected string GetProtocolPath(CellPathfinderPostProcess parameter)
        {
            return CellPathfinderSetting.GetPath(parameter.ProtocolPath);
        }

        public virtual Tuple<bool, string> Validate(string experimentFolder, CellPathfinderPostProcess parameter)
        {
            // No post-process parameter means there is nothing to check, so this counts as
            // success. Otherwise checks stop at the first failure: settings, executable file,
            // protocol file, running instance (single mode only), busy state.
            if (parameter == null) return new Tuple<bool, string>(true, null);

            if (Setting == null) return new Tuple<bool, string>(false, error_not_initialized);

            if (!File.Exists(CellPathfinderPath)) return new Tuple<bool, string>(false, error_cellpathfinderl_does_not_exist);
            if (!File.Exists(GetProtocolPath(parameter))) return new Tuple<bool, string>(false, error_protocol_does_not_exist);
            if (!Setting.IsMultiMode && ExistMutex(CellPathfinderID)) return new Tuple<bool, string>(false, error_cellpathfinder_already_running);
            if (ExistMutex(CellPathfinderBusyStateID)) return new Tuple<bool, string>(false, error_cellpathfinder_busy);

            return new Tuple<bool, string>(true, null);
        }

        protected bool ExistMutex(string checkID)
        {
            // Opens the named system mutex, or creates it unowned if absent. A zero-timeout wait
            // succeeds only when no other process or thread holds it, meaning nothing is running
            // under that ID. A null ID makes an unnamed local mutex, so the wait succeeds and the
            // result is false.
            Mutex cpfMutex = new Mutex(false, checkID);
            bool existCpf = true;
            // The ownership taken by a successful WaitOne is released before Dispose, so the
            // mutex is not left owned or abandoned for other waiters.
            if (cpfMutex.WaitOne(0, false))
            {
                existCpf = false;
                cpfMutex.ReleaseMutex();
            }
            cpfMutex.Dispose();
            return existCpf;
        }

        /// <summary>
        /// Guards progressAct and cellpathfinderProcess between the output-reading thread, the
        /// waiting loop and cleanup.
        /// </summary>
        private object cpf_process_lock_object = new object();

        /// <summary>
        /// 解析起動
        /// </summary>
        public Tuple<bool, string> Run(string input, CellPathfinderPostProcess parameter, Action<ProgressValue> progressAct)
        {
            // Unlike Validate, a null parameter here is a failure, because the protocol path is
            // needed for the arguments.
            if (parameter == null) return new Tuple<bool, string>(false, error_parameter_does_not_exist);

            if (progressAct != null)
            {
                progressAct(GetProgressValue("Initializing", maxJobCount : 0, completedJobCount : 0));
            }

            string args = CreateArgs(input, parameter);
            // Stored in a field so Process_OutputDataReceived, which runs on another thread, can
            // forward progress; cleanup clears it.
            this.progressAct = progressAct;

            cellpathfinderProcess = Run_Main(args, parameter.GetIsSynchronizationWaiting());

            // In waiting mode this blocks until the process exits or IsStop is set; otherwise Run
            // continues as soon as the process has started.
            if (parameter.GetIsSynchronizationWaiting())
            {
                SyncJob(cellpathfinderProcess);
            }

            if (progressAct != null)
            {
                // The closing message depends only on isStop at this point; the result is success
                // in both cases.
                var message = isStop ? "Analysis Canceled " : "Analysis Completed";
                progressAct(GetProgressValue(message, remainingTimeVisibility : true, maxJobCount : 0, completedJobCount: 0));
            }

            return new Tuple<bool, string>(true, null);
        }

        private string CreateArgs(string input, CellPathfinderPostProcess parameter)
        {
            StringBuilder sb = new StringBuilder();

            // Example: input D:\m, protocol P, prefix text A and multi mode give -console
            // -measurement "D:\m" -protocol "P" -prefix "A" -multi, followed by AddArgs verbatim
            // when it is set.
            sb.Append("-console");
            sb.Append(" -measurement \"" + input + "\"");
            sb.Append(" -protocol \"" + GetProtocolPath(parameter) + "\"");
            sb.Append(" -prefix \"" + AnslysisText + "\"");

            if (setting.IsMultiMode)
            {
                sb.Append(" -multi");
            }

            if (setting.AddArgs != null && setting.AddArgs != "")
            {
                sb.Append(" " + setting.AddArgs);
            }

            return sb.ToString();
        }

        /// <summary>
        /// Shared run state: the process started by Run_Main, the callback that receives its
        /// progress, and the stop request that SyncJob checks.
        /// </summary>
        Process cellpathfinderProcess = null;
        private Action<ProgressValue> progressAct;
        private bool isStop;

        /// <summary>
        /// Starts from the default settings, so the properties above return values even before
        /// Initialize is called.
        /// </summary>
        CellPathfinderSetting setting = CellPathfinderSetting.GenDefault();

        /// <summary>
        /// Starts the executable hidden, with UTF-8 standard output redirected and the working
        /// directory set to the executable's folder, and returns the started process.
        /// </summary>
        private Process Run_Main(string args, bool isSynchronizationWaiting)
        {
            // プロセスを作成する
            ProcessStartInfo info = new ProcessStartInfo(CellPathfinderPath, args)
            {
                CreateNoWindow = true,
                UseShellExecute = false,
                WindowStyle = ProcessWindowStyle.Hidden,
                RedirectStandardOutput = true,
                StandardOutputEncoding = Encoding.UTF8,
                WorkingDirectory = Path.GetDirectoryName(CellPathfinderPath)
            };

            Process cellpathfinderProcess = new Process()
            {
                StartInfo = info,
                EnableRaisingEvents = isSynchronizationWaiting
            };

            // Waiting mode attaches the handler that turns stdout lines into progress; the other
            // mode attaches only the Exited handler, which disposes the process and clears the
            // shared fields.
            if (isSynchronizationWaiting)
            {
                cellpathfinderProcess.OutputDataReceived += Process_OutputDataReceived;
            }
            else
            {
                cellpathfinderProcess.Exited += Process_Exited;
            }

            cellpathfinderProcess.Start();

            // Output is read in both modes. Only waiting mode has a handler that relays it as
            // progress. In the other mode the lines are read and dropped, so the pipe buffer
            // does not fill and block the process.
            cellpathfinderProcess.BeginOutputReadLine();

            return cellpathfinderProcess;
        }

        private void Process_OutputDataReceived(object sender, DataReceivedEventArgs e)
        {
            // Output events arrive on a thread-pool thread; the lock keeps a line from being
            // forwarded while Process_Exit_Main clears progressAct, and once it is cleared later
            // lines are dropped.
            lock (cpf_process_lock_object)
            {
                if (progressAct == null || e == null)
                {
                    return;
                }

                var output = e.Data;

                // A null line (end of output) gives false with no value and is skipped. Parsed
                // lines are forwarded as they are; unparsed ones are forwarded with null counts
                // and also logged as trace text.
                if (SplitStandardOutput(output, out ProgressValue progressValue))
                {
                    progressAct(progressValue);
                }
                else if (progressValue != null)
                {
                    progressAct(progressValue);

                    Provider.Current.WriteLog(new TraceLog() { ClassName = GetType().Name, MethodName = nameof(Process_OutputDataReceived), Information = progressValue.JobMessage });
                }
            }
        }

        private ProgressValue GetProgressValue(string message = null, bool remainingTimeVisibility = false, int? maxJobCount = null, int? completedJobCount = null)
        {
            var progressValue = new ProgressValue
            {
                Status = "Analysis (" + CellPathfinderProcessName + ")",
                SubStatus = "",
                JobMessageVisibility = true,
                JobMessage = message,
                RemainingTimeVisibility = remainingTimeVisibility,
                RetainImageVisibility = false,
                MaxJobCount = maxJobCount,
                CompletedJobCount = completedJobCount,
            };

            return progressValue;
        }

        private bool SplitStandardOutput(string output, out ProgressValue progressValue)
        {
            if (output == null)
            {
                progressValue = null;
                return false;
            }

            var isParse = true;

            // Starts from the standard status, so parsed and unparsed lines differ only in counts
            // and message.
            progressValue = GetProgressValue();

            // Example: "3,10,Well A1, field 2" gives completed 3, max 10 and message "Well A1,
            // field 2", because fields after the second are joined back with commas; "3,10" gives
            // an empty message.
            var strs = output.Split(',');

            try
            {
                progressValue.CompletedJobCount = int.Parse(strs[0]);
                progressValue.MaxJobCount = int.Parse(strs[1]);
                progressValue.JobMessage = string.Join(",", strs, 2, strs.Length - 2);
            }
            catch
            {
                // Any failure, such as a non-number or a single-field line like "Ready" where
                // strs[1] is out of range, resets both counts, even if the first parse succeeded,
                // and keeps the whole line as the message.
                progressValue.CompletedJobCount = null;
                progressValue.MaxJobCount = null;
                progressValue.JobMessage = output;

                isParse = false;
            }

            return isParse;
        }

        private void Process_Exited(object sender, EventArgs e)
        {
            // Cleans up the process held in the shared field, not the event sender.
            Process_Exit_Main(cellpathfinderProcess);
        }

        private void Process_Exit_Main(Process process)
        {
            // The null check on the shared field makes a second call a no-op once cleanup has run.
            // Removing a handler that was never attached has no effect, so both are removed
            // whatever the mode.
            if (cellpathfinderProcess != null)
            {
                process.OutputDataReceived -= Process_OutputDataReceived;
                process.Exited -= Process_Exited;
                process.Dispose();

                // Called from SyncJob this lock is already held; the lock statement is reentrant
                // on the same thread, so this does not deadlock.
                lock (cpf_process_lock_object)
                {
                    cellpathfinderProcess = null;
                    progressAct = null;
                }
            }
        }

        private void SyncJob(Process process)
        {
            do
            {
                // Waiting in one-second slices lets a stop request through IsStop take effect
                // within about a second.
                process.WaitForExit(1000);
            }
            while (!process.HasExited && isStop == false);

            lock (cpf_process_lock_object)
            {
                // The process is killed only when the loop ended on a stop request and the process
                // is still running; cleanup runs in every case.
                if (!process.HasExited && isStop == true)
                {
                    process.Kill();
                }
                Process_Exit_Main(process);
            }
        }

        /// <summary>
        /// 解析ウィンドウを起動する
        /// </summary>
        /// <param name="parameter">-mode EditProtocol 時は指定必須</param>
        public Tuple<bool, string> RunWindowMode(string measurementData, string analysisData, bool editProtocol, CellPathfinderPostProcess parameter, bool waitForExit = true)
        {
            // Only protocol editing needs the parameter, since its arguments include the protocol
            // path.
            if (editProtocol && parameter == null) return new Tuple<bool, string>(false, error_parameter_does_not_exist);

            string args = editProtocol ?
                CreateArgsWindowModeForEditProtocol(measurementData, parameter) :
                CreateArgsWindowModeForShowMeasurement(measurementData, analysisData);

            // Unlike Run_Main, output is not redirected and no hidden-window options are set, so
            // the executable opens with its own window.
            ProcessStartInfo info = new ProcessStartInfo(CellPathfinderPath, args)
            {
                UseShellExecute = false,
                WorkingDirectory = Path.GetDirectoryName(CellPathfinderPath)
            };

            // This local process is never stored in the shared field, so IsStop and the exit
            // handlers do not reach it.
            Process cellpathfinderProcess = new Process()
            {
                StartInfo = info
            };

            cellpathfinderProcess.Start();

            // Without waiting, the process is left running and is neither waited for nor disposed
            // here.
            if (waitForExit)
            {
                cellpathfinderProcess.WaitForExit();
                cellpathfinderProcess.Dispose();
            }

            return new Tuple<bool, string>(true, null);
        }

        private string CreateArgsWindowModeForEditProtocol(string measurement, CellPathfinderPostProcess parameter)
        {
            StringBuilder sb = new StringBuilder();

            // Example: -mode EditProtocol -protocol "P" -measurement "M" -waitExit.
            sb.Append($"-mode {LaunchMode.EditProtocol}");
            sb.Append(" -protocol \"" + GetProtocolPath(parameter) + "\"");
            sb.Append(" -measurement \"" + measurement + "\"");
            sb.Append(" -waitExit");

            return sb.ToString();
        }

        private string CreateArgsWindowModeForShowMeasurement(string measurement, string analysis)
        {
            StringBuilder sb = new StringBuilder();

            sb.Append($"-mode {LaunchMode.ShowMeasurement}");
            sb.Append(" -measurement \"" + measurement + "\"");

            // The analysis argument is optional and left out when null or empty, while the
            // measurement is always passed, even when empty.
            if (!string.IsNullOrEmpty(analysis))
            {
                sb.Append(" -analysis \"" + analysis + "\"");
            }

            return sb.ToString();
        }

        /// <summary>
        /// 計測データクローズ要求
        /// </summary>
        /// <param name="path">パスが指定されない場合、最後に開いたデータをクローズする</param>
        public Tuple<bool, string> RunCloseCommand(string path, bool isSynchronizationWaiting = true)
        {
            StringBuilder sb = new StringBuilder();

            // Example with waiting and a path: -mode CloseMeasurement -wait -measurement "M".
            sb.Append($"-mode {LaunchMode.CloseMeasurement}");
            if (isSynchronizationWaiting)
            {
                sb.Append(" -wait");
            }
            if (!string.IsNullOrEmpty(path))
            {
                sb.Append(" -measurement \"" + path + "\"");
            }
            var args = sb.ToString();
            Provider.Current.WriteLog(new OperationLog() { Information = "Close Measurement Request args " + args });

            // Goes through Run_Main, so the command runs hidden and replaces the shared process
            // field; in waiting mode SyncJob lets IsStop cut it short and then cleans up.
            cellpathfinderProcess = Run_Main(args, isSynchronizationWaiting);

            if (isSynchronizationWaiting)
            {
                SyncJob(cellpathfinderProcess);
            }

            // Success is returned whether or not the command was waited for.
            return new Tuple<bool, string>(true, null);
        }
    }
}
