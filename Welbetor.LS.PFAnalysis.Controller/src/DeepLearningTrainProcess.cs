/*
 * Runs a Python deep-learning training script as a child process and manages its lifetime.
 * Initialize must be called first: it stores the parameters that CreateArgment turns into the
 * command line, and the result, log and stop-file paths come from them. Run starts the interpreter
 * with redirected output and forwards each stdout line through StandardOutput, each stderr line as
 * the process id through ErrorOccured, and the exit through Completed. Stop asks the script to
 * finish by writing a stop file and kills it after StopWaitingTime milliseconds, while Dispose
 * kills the whole process tree. lockObject keeps Stop's kill step and Dispose from working on
 * Process at the same time.
 */
using Welbetor.LS.PF.Utility;
using Welbetor.LS.PFAnalysis.Model;
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;

namespace Welbetor.LS.PFAnalysis.Controller
{
    public class DeepLearningTrainProcess : IDisposable
    {
        private DeepLearningTrainParameter param;
        /// <summary>
        /// Passed to Completed; Stop(false) sets it to true and Initialize clears it.
        /// </summary>
        private bool isStoped;

        public Process Process { get; private set; }
        public bool IsRunning
        {
            // False before Run, after Dispose sets Process to null, and once the process has
            // exited.
            get { return Process != null && !Process.HasExited; }
        }
        public bool IsUsed { get; set; }
        public bool IsDisposed { get; private set; }
        public string ResultFolder
        {
            get { return param.ResultFolder; }
        }
        public string LogFolder
        {
            get { return param.LogFolder; }
        }
        public int StopWaitingTime
        {
            get { return stopWaitingTime; }
            set { stopWaitingTime = value; }
        }

        private object lockObject = new object();

        /// <summary>
        /// Milliseconds; 10000 until Initialize copies the configured value.
        /// </summary>
        private int stopWaitingTime = 10000;

        /// <summary>
        /// Each event starts with a no-op handler, so raising it never meets a null delegate.
        /// </summary>
        public event Action<string> StandardOutput = new Action<string>(str => { });
        public event Action<int> ErrorOccured = new Action<int>(process_id => { });
        public event Action<bool> Completed = new Action<bool>(isStoped => { });

        public void Initialize(DeepLearningTrainParameter deepLearningTrainSetting)
        {
            isStoped = false;
            param = deepLearningTrainSetting;
            stopWaitingTime = deepLearningTrainSetting.TrainProcessSetting.StopWaitingTime;
        }

        /// <summary>
        /// Returns false with ex set instead of throwing, both when a process is still running and
        /// when building the arguments or starting fails; a failed start disposes this instance, so
        /// IsDisposed becomes true.
        /// </summary>
        public bool Run(out Exception ex)
        {
            if (IsRunning)
            {
                ex = new Exception("Already Running");
                return false;
            }

            bool res = true;
            ex = null;
            try
            {
                // stdout is fixed at 0, so both redirect blocks below run.
                int stdout = 0;
                string argment = CreateArgment();

                //パスが通っていないと、PFにも悪影響を与えるためpythonの個別ディレクトリを追加
                EnviromentUtil.AppendEnvironmentPath("cuda" + @"\bin");

                // The interpreter path is quoted so a path containing spaces stays one program
                // name.
                var proInfo = new ProcessStartInfo("\"" + param.PythonPath + "\"", argment);
                //受信するとき0以外を設定
                if (stdout == 0)
                {
                    //ウィンドウを表示しないように
                    proInfo.CreateNoWindow = true;
                    // Output redirection requires UseShellExecute to be false.
                    proInfo.UseShellExecute = false;

                    proInfo.RedirectStandardOutput = true;
                    proInfo.RedirectStandardError = true;

                }
                Process = Process.Start(proInfo);

                //プロセスリストに追加
                ExeManager.Append(Process);


                //受信するとき0以外を設定
                if (stdout == 0)
                {

                    Process.OutputDataReceived += DataReceived;
                    Process.ErrorDataReceived += ErrorDataReceived;
                    // Without EnableRaisingEvents, Exited, and so Completed, would not be raised.
                    Process.EnableRaisingEvents = true;
                    Process.Exited += Process_Exited;

                    // Asynchronous reading starts only after the handlers are attached, so early
                    // lines reach the events.
                    Process.BeginOutputReadLine();
                    Process.BeginErrorReadLine();
                }
            }
            catch (Exception e)
            {
                Dispose();
                ex = e;
                res = false;
            }
            return res;
        }

        /// <summary>
        /// isOK false marks the run as stopped for Completed; true ends it but reports a normal
        /// finish.
        /// </summary>
        public bool Stop(bool isOK)
        {
            isStoped = !isOK;
            if (!IsRunning)
            {
                return true;
            }


            if (Process != null && !Process.HasExited)
            {


                // The script is asked to stop through this file, which is overwritten with one
                // UTF-8 line; the process is killed only if it has not exited in time.
                using (var stream = new StreamWriter(param.StopFilePath, false, Encoding.UTF8))
                {//case1:
                    stream.WriteLine("1 #case 1:stop");
                }


                var timeBegin = DateTime.Now;
                // Polls every 100 ms; with the default of 10000 ms that gives about 100 polls
                // before Kill, and an error from Kill also ends the wait.
                while (Process != null && !Process.HasExited)
                {
                    // Taken on each poll so Dispose cannot set Process to null between the null
                    // check and Kill.
                    lock (lockObject)
                    {
                        if ((DateTime.Now - timeBegin).TotalMilliseconds > StopWaitingTime && Process != null)
                        {
                            try
                            {
                                Process.Kill();
                                break;
                            }
                            catch { break; }
                        }
                    }
                    Thread.Sleep(100);
                }
            }

            // Reports whether the process has exited by this point.
            return !IsRunning;
        }

        /// <summary>
        /// A rooted path is used as given; a relative one such as scripts\train.py is joined to the
        /// folder of the executing assembly.
        /// </summary>
        private string GetRunningPythonPath(string path)
        {
            string res = "";
            if (Path.IsPathRooted(path))
            {
                res = path;
            }
            else
            {
                res = Path.Combine(Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location), path);
            }
            return res;
        }

        /// <summary>
        /// e.Data is null once the stream closes, and that null is passed on to StandardOutput too.
        /// </summary>
        private void DataReceived(object sender, DataReceivedEventArgs e)
        {
            var str = e.Data;
            StandardOutput(str);
        }

        private void ErrorDataReceived(object sender, DataReceivedEventArgs e)
        {
            // Only the process id is reported; the error text itself is dropped. The null that
            // marks the end of the stream is no error.
            if (e.Data == null) return;
            ErrorOccured(Process.Id);
        }

        /// <summary>
        /// Completed carries the stopped flag, so listeners can tell a Stop(false) from a normal
        /// end or a Stop(true).
        /// </summary>
        private void Process_Exited(object sender, EventArgs e)
        {
            Completed(isStoped);
        }

        /// <summary>
        /// /T ends the process and every child it started, /F forces it, and the method waits for
        /// taskkill to finish.
        /// </summary>
        private static void KillProcessTree(Process p)
        {
            string taskkillPath = Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.System), "taskkill.exe");
            using (var kill = new Process())
            {
                kill.StartInfo.FileName = taskkillPath;
                kill.StartInfo.Arguments = string.Format("/PID {0} /T /F", p.Id);
                kill.StartInfo.CreateNoWindow = true;
                kill.StartInfo.UseShellExecute = false;
                kill.Start();
                kill.WaitForExit();
            }
        }

        /// <summary>
        /// Builds the script path and then the options in a fixed order. The pre-trained model and
        /// the dataset are required: each branch either appends its option or throws, and a null
        /// path also ends in the throw.
        /// </summary>
        private string CreateArgment()
        {
            var sb = new StringBuilder();
            sb.Append("\"" + GetRunningPythonPath(param.RunningPythonFile) + "\"");
            if (param.PreTrainModelPath != null && File.Exists(param.PreTrainModelPath))
            {
                sb.Append($" --premodel \"{param.PreTrainModelPath}\"");
            }
            else if (!File.Exists(param.PreTrainModelPath))
            {
                throw new Exception("There is no pre-train-model");
            }

            // A negative GpuId leaves the option out; otherwise id and memory size are joined, so
            // 0 and 4096 give --gpu 0,4096.
            if (param.GpuId >= 0)
            {
                sb.Append($" --gpu {param.GpuId},{param.MemorySize}");
            }

            // The dataset may be a folder or a file; the throw below is reached for a null value,
            // a missing path, or anything that is neither.
            if (param.Dataset != null && (System.IO.Directory.Exists(param.Dataset) || System.IO.File.Exists(param.Dataset)))
            {
                sb.Append($" --dataset \"{param.Dataset}\"");
            }
            else if (!System.IO.Directory.Exists(param.Dataset))
            {
                throw new Exception("There is no dataset folder");
            }

            if (param.ResultFolder != null)
            {
                sb.Append($" --result \"{param.ResultFolder}\"");
            }

            if (param.LogFolder != null)
            {
                sb.Append($" --log \"{param.LogFolder}\"");
            }

            // Creates the result folder when no file has that path; CreateDirectory does nothing
            // if the folder already exists.
            if (!System.IO.File.Exists(param.ResultFolder))
            {
                System.IO.Directory.CreateDirectory(param.ResultFolder);
            }

            #region ModelPamareters
            sb.Append(" --modelname " + param.StructureType);
            sb.Append(" --inchannelnumber " + param.InputChannelNumber.ToString());
            sb.Append(" --classnumber " + param.ClassNumber.ToString());
            sb.Append(" --stoptrigger " + param.StopTrigger.ToString());
            //Stop_TriggerがSaveより小さいと、NNCreator側で矛盾が出るため制御する
            if (param.StopTrigger >= param.SaveTrigger)
            {
                sb.Append(" --savetrigger " + param.SaveTrigger.ToString());
            }
            else
            {
                sb.Append(" --savetrigger " + param.StopTrigger.ToString());
            }
            sb.Append(" --optimizer " + param.OptimizerType.ToString());
            #endregion

            #region READ PARAM
            sb.Append(" --filesuffix \"" + param.FileSuffix.ToString() + "\"");
            #endregion
            //For Train Main Parameter
            #region TRAIN PARAM 
            sb.Append(" --mincropratio " + param.MinCropRatio.ToString());
            sb.Append(" --maxcropratio " + param.MaxCropRatio.ToString());
            // Booleans are written with ToString, so the script receives True or False.
            sb.Append(" --useannotation " + param.UseAnnotation.ToString());
            sb.Append(" --uselabelimage " + param.UseLabelImage.ToString());
            sb.Append(" --useweightmap " + param.UseWeightMap.ToString());
            sb.Append(" --parameterstamp " + 0);

            sb.Append(" --cpheader \"" + param.SavedCellPathfinderHeaderPath + "\"");
            sb.Append(" --dataonmemory " + param.IsDataOnMemory.ToString());
            // The batch size is sent only when automatic batch sizing is off.
            if (!param.IsAutoBatch) sb.Append($" --batchsize {param.BatchSize}");
            #endregion

            return sb.ToString(0, sb.Length);
        }

        /// <summary>
        /// Runs once. Under lockObject it unhooks the output handlers, kills the process tree,
        /// kills the process itself if it is still alive, and releases it.
        /// </summary>
        public void Dispose()
        {
            if (IsDisposed) return;
            lock (lockObject)
            {
                if (Process != null)
                {
                    Process.OutputDataReceived -= DataReceived;
                    Process.ErrorDataReceived -= ErrorDataReceived;
                    KillProcessTree(Process);
                    if (!Process.HasExited)
                    {
                        Process.Kill();
                    }
                    Process.Dispose();
                    Process = null;
                }
                IsDisposed = true;
            }
        }
    }
}
