/*
 * Runs a list of image-analysis jobs one after another on a BackgroundWorker, in one of two modes
 * that differ only in which job list they walk. Each Start method resets the run state, attaches
 * that mode's DoWork and completion handlers plus the current ProgressChanged subscribers, and
 * starts the worker; the completion handler detaches them again, so the single worker can be
 * reused for either mode. Every job is handed to the AnalysisField's one-field analysis call, and
 * progress is reported after each job. StopAnalysis sets a flag that the loop checks between jobs;
 * the completion handler then raises StopCompleted or Completed, or turns a failure into an alarm.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Welbetor.LS.ICM.Devices.DevicesCommunication;
using Welbetor.LS.ICM.FrameWorkService;
using Welbetor.LS.ICM.ActionList.AnalysisComponent;
using System.Threading;
using System.Windows.Threading;
using System.Diagnostics;

namespace Welbetor.LS.ICM.CoreEngine.ThreadWorker
{
    /// <summary>
    /// Adds no members; it is the element type of Jobs, which the by-well run walks, while the
    /// one-field run walks the base type directly.
    /// </summary>
    public class JobAnalysisByWell : JobAnalysisOneField
    { }

    /// <summary>
    /// One analysis job: DoWork passes TIndex, WellIndex, WellNumber and FieldIndex, in that order,
    /// to the analysis call; JobNumber and objName are not read by the worker.
    /// </summary>
    public class JobAnalysisOneField
    {
        public int JobNumber { get; set; }

        /// <summary>
        /// 0オリジン！  
        /// </summary>
        public int TIndex { get; set; }

        /// <summary>
        /// 0オリジン！ウェル
        /// </summary>
        public int WellIndex { get; set; }

        /// <summary>
        /// 1オリジン！ウェル >> Ex 9*6 ウェル　＝　9
        /// </summary>
        public int WellNumber { get; set; }

        /// <summary>
        /// 0オリジン！ 0-255!
        /// </summary>
        public int FieldIndex { get; set; }

        public string objName { get; set; }  
    }

    public class AnalysisWorker
    {

        #region フィールド

        /// <summary>
        /// Single worker shared by both modes, with handlers attached per run; RunWorkerAsync
        /// throws InvalidOperationException while the worker is busy, so a new Start must wait for
        /// the previous run's completion.
        /// </summary>
        private BackgroundWorker backgroundWoerker;

        /// <summary>
        /// Set by StopAnalysis and cleared by each Start; the job loops check it before every job,
        /// and the completion handler uses it to choose StopCompleted over Completed.
        /// </summary>
        private bool stopFlag;

        /// <summary>
        /// Set to true when the image analyzer reports an exception; only a Start call or the
        /// property setter clears it.
        /// </summary>
        private bool unhandledAbortFlag;

        private List<JobAnalysisByWell> jobs;
        private List<JobAnalysisOneField> jobAnalysisOneFields;
        
        private AnalysisField analysisField;

        /// <summary>
        /// Count of jobs started in the current run, reset to zero by each Start; it is the
        /// numerator of the reported percentage.
        /// </summary>
        private int actIndex;

        /// <summary>
        /// Called after every run, on success and on failure alike, so it must be set before a run
        /// ends or a NullReferenceException follows.
        /// </summary>
        private Action completedWork;

        #endregion

        #region イベント


        /// <summary>
        /// The events start with an empty delegate so they can be raised without a null check.
        /// </summary>
        public event EventHandler Completed = delegate { };

        /// <summary>
        /// ユーザー定義アクション急停止の通知
        /// </summary>
        public event EventHandler Stop = delegate { };

        public event EventHandler StopCompleted = delegate { };


        public event EventHandler Processing = delegate { };

        /// <summary>
        /// Forwarded to the worker's ProgressChanged at Start; each report carries a ProgressArg
        /// with JobIndex and JobCount.
        /// </summary>
        public event ProgressChangedEventHandler ProgressChanged = delegate { };

        #endregion

        #region コンストラクタ

        public AnalysisWorker()
        {
            // Only cancellation and progress support are set here; the Start methods attach the
            // handlers.
            backgroundWoerker = new BackgroundWorker()
            {
                WorkerSupportsCancellation = true,
                WorkerReportsProgress = true
            };
        }

        #endregion

        #region プロパティ

        public bool UnhandledAbortFlag
        {
            get { return unhandledAbortFlag; }
            set { unhandledAbortFlag = value; }
        }

        public List<JobAnalysisByWell> Jobs
        {
            get { return jobs; }
            set { jobs = value; }
        }


        public List<JobAnalysisOneField> JobsAnalysisOneField
        {
            get { return jobAnalysisOneFields; }
            set { jobAnalysisOneFields = value; }
        }

        public AnalysisField AnalysisField
        {
            get { return analysisField; }
            set
            {
                // Moves the exception subscription from the old analyzer to the new one, so only
                // the current analyzer's exceptions reach this worker; assigning null just
                // detaches.
                if (analysisField != null)
                    analysisField.ImageAnalyzer.ExceptionMessageEvent -= imageAnalyzer_ExceptionMessageEvent;

                this.analysisField = value;
                if (analysisField != null)
                    analysisField.ImageAnalyzer.ExceptionMessageEvent += imageAnalyzer_ExceptionMessageEvent;

            }
        }


        /// <summary>
        /// Builds a delegate over the current AnalysisField each time it is read; with no
        /// AnalysisField set, reading it throws NullReferenceException.
        /// </summary>
        public Action<int, int, int, int> MainMethodOneField { get { return analysisField.ExecAnalysisOneField; } }

        /// <summary>
        /// Denominator of every progress percentage; it must be nonzero, since zero makes the
        /// division in DoWork throw DivideByZeroException.
        /// </summary>
        public int ActCount { get; set; }

        public Action CompletedWork
        {
            get { return this.completedWork; }
            set { this.completedWork = value; }
        }

        #endregion

        #region メソッド

        /// <summary>
        /// RunWorker完了
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void backgroundWoerker_RunWorkerCompleted_ByWell(object sender, RunWorkerCompletedEventArgs e)
        {
            // Removing the handlers lets the next Start, of either mode, attach only its own;
            // delegates over the same method and target compare equal, so these new instances
            // remove the ones added at Start.
            backgroundWoerker.DoWork -= new DoWorkEventHandler(backgroundWoerker_DoWorkByWell);
            backgroundWoerker.ProgressChanged -= ProgressChanged;
            backgroundWoerker.RunWorkerCompleted -= new RunWorkerCompletedEventHandler(backgroundWoerker_RunWorkerCompleted_ByWell);

            backgroundWoerker_RunWorkerCompleted0(sender, e);
        }

        private void backgroundWoerker_RunWorkerCompleted_OneField(object sender, RunWorkerCompletedEventArgs e)
        {
            // Same detach as the by-well handler, for the one-field handlers.
            backgroundWoerker.DoWork -= new DoWorkEventHandler(backgroundWoerker_DoWorkOneField);
            backgroundWoerker.ProgressChanged -= ProgressChanged;
            backgroundWoerker.RunWorkerCompleted -= new RunWorkerCompletedEventHandler(backgroundWoerker_RunWorkerCompleted_OneField);

            backgroundWoerker_RunWorkerCompleted0(sender, e);
        }


        private void backgroundWoerker_RunWorkerCompleted0(object sender, RunWorkerCompletedEventArgs e)
        {

            // No exception escaped DoWork: a stop request ends with StopCompleted, a full pass
            // with Completed, and completedWork runs in both cases.
            if (e.Error == null)
            {
                if (stopFlag)
                {
                    this.StopCompleted(this, EventArgs.Empty);
                }
                else
                {
                    Completed(this, EventArgs.Empty);
                }

                this.completedWork();

            }
            else
            {
                // On failure completedWork runs before the alarm is raised, and the run always
                // ends with StopCompleted, never Completed.
                this.completedWork();

                // Uses the inner exception's message when there is one, else the exception's own.
                string msg = e.Error.InnerException != null ? e.Error.InnerException.Message : e.Error.Message;

                if (e.Error is RemoteDeviceBaseCommandException)
                {
                    RemoteDeviceBaseCommandException rde = e.Error as RemoteDeviceBaseCommandException;

                    // Only an error code that is a defined AlarmDefines value gets the detailed
                    // text built from the received command and the alarm's message and action;
                    // other codes keep msg. Either way the alarm raised is CommandFailure.
                    if (Enum.IsDefined(typeof(AlarmDefines), rde.Result.ErrorCode))
                    {
                        AlarmDefines enumValue = (AlarmDefines)rde.Result.ErrorCode;
                        AlarmInfo info = Provider.Current.GetAlarmInfo(enumValue);
                        AlarmBase tempInfo = new AlarmBase
                        {
                            Info = info,
                            CausedCommand = rde.Result.ReceivedData
                        };

                        msg = tempInfo.CausedCommand + " : " + tempInfo.ArengedMessage + Environment.NewLine + tempInfo.ArengedAction;
                    }
                    Provider.Current.RaiseAlarm(EAlarmKind.Dialog, AlarmDefines.CommandFailure,false,null, null, null, null, msg);
                }
                else if (e.Error is RiseErrorException)
                {
                    RiseErrorException riseErrorException = e.Error as RiseErrorException;
                    // This exception carries its own alarm level, code, arguments and causing
                    // command, which are passed through unchanged.
                    Provider.Current.RaiseAlarm(riseErrorException.AlarmLevel, riseErrorException.AlarmCode, true, null, null, riseErrorException.MsgArgs, riseErrorException.ActArgs, riseErrorException.CauseCommand);
                }
                else
                {
                    // Any other exception becomes an UnknownError alarm with the message chosen
                    // above.
                    Provider.Current.RaiseAlarm(EAlarmKind.Error, AlarmDefines.UnknownError, false, null, null, null, null, msg);
                }

                this.StopCompleted(this, EventArgs.Empty);
            }
        }

        private void backgroundWoerker_DoWorkByWell(object sender, DoWorkEventArgs e)
        {
            object tIndexObject = new object();

            // 時間計測を開始
            Stopwatch sw = new Stopwatch();
            sw.Start();
            // Reports the starting percentage before any job; actIndex is 0 after Start, so this
            // is 0%. With ActCount 4 the reports then go 0, 25, 50, 75, 100.
            backgroundWoerker.ReportProgress(actIndex * 100 / ActCount, new ProgressArg
            {
                JobIndex = actIndex,
                JobCount = ActCount
            });

            foreach (var j in Jobs)
            {

                // Checked only between jobs: a stop request lets the current job finish unless
                // StopAnalysis(true) aborts the analyzer.
                if (stopFlag)
                    break;

                lock (tIndexObject)
                {
                    actIndex++;
                }

                // An exception from the analysis call is rethrown, ends the loop, and reaches the
                // completion handler as e.Error.
                try
                {
                    // async awaitを使って連続称しようとしたが、うまくいかなかったので
                    // 待つことを止めた。やったのは、　すべての解析が終わる前に計測終了になる。
                    MainMethodOneField(j.TIndex, j.WellIndex, j.WellNumber, j.FieldIndex);
                }
                catch
                {
                    throw;
                }

                backgroundWoerker.ReportProgress(actIndex * 100 / ActCount, new ProgressArg
                {
                    JobIndex = actIndex,
                    JobCount = ActCount
                });
            }

            // 時間計測を終了
            sw.Stop();

            // The loop's elapsed time is written only to the console; nothing else reads it.
            Console.WriteLine("計測を完了しました");
            Console.WriteLine("ミリ秒単位の経過時間の合計 = {0}", sw.ElapsedMilliseconds);

            // ディスパッチャオブジェクトを取得する
            Dispatcher currentDispatcher = Dispatcher.FromThread(System.Threading.Thread.CurrentThread);

            // Dispatcher.FromThread returns null when this pool thread has no dispatcher; if one
            // exists and is not already closing, it is shut down before the thread is handed back.
            if (currentDispatcher != null && !currentDispatcher.HasShutdownStarted)
            {
                currentDispatcher.InvokeShutdown();
            }
        }

        /// <summary>
        /// Same loop as the by-well run, over JobsAnalysisOneField and without the timing.
        /// </summary>
        private void backgroundWoerker_DoWorkOneField(object sender, DoWorkEventArgs e)
        {
            backgroundWoerker.ReportProgress(actIndex * 100 / ActCount, new ProgressArg
            {
                JobIndex = actIndex,
                JobCount = ActCount
            });

            foreach (var j in JobsAnalysisOneField)
            {
                if (stopFlag)
                    break;

                actIndex++;

                try
                {
                    MainMethodOneField(j.TIndex, j.WellIndex, j.WellNumber, j.FieldIndex);
                }
                catch
                {
                    throw;
                }

                backgroundWoerker.ReportProgress(actIndex * 100 / ActCount, new ProgressArg
                {
                    JobIndex = actIndex,
                    JobCount = ActCount
                });
            }

            // ディスパッチャオブジェクトを取得する
            Dispatcher currentDispatcher = Dispatcher.FromThread(System.Threading.Thread.CurrentThread);

            if (currentDispatcher != null && !currentDispatcher.HasShutdownStarted)
            {
                currentDispatcher.InvokeShutdown();
            }
        }


        /// <summary>
        /// Must be called with Jobs, ActCount and AnalysisField set and no run in progress;
        /// Processing is raised on the calling thread before the worker starts.
        /// </summary>
        public void StartAnalysisByWell()
        {
            this.stopFlag = false;
            this.unhandledAbortFlag = false;
            this.actIndex = 0;

            Processing(this, EventArgs.Empty);

            backgroundWoerker.DoWork += new DoWorkEventHandler(backgroundWoerker_DoWorkByWell);
            // The += copies the subscribers this event has right now; handlers added to
            // ProgressChanged later are not called during this run.
            backgroundWoerker.ProgressChanged += ProgressChanged;
            backgroundWoerker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(backgroundWoerker_RunWorkerCompleted_ByWell);

            backgroundWoerker.RunWorkerAsync();
        }


        /// <summary>
        /// Same sequence as StartAnalysisByWell, but for the JobsAnalysisOneField list.
        /// </summary>
        public void StartAnalysisOneField()
        {
            this.stopFlag = false;
            this.unhandledAbortFlag = false;
            this.actIndex = 0;

            Processing(this, EventArgs.Empty);

            backgroundWoerker.DoWork += new DoWorkEventHandler(backgroundWoerker_DoWorkOneField);
            backgroundWoerker.ProgressChanged += ProgressChanged;
            backgroundWoerker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(backgroundWoerker_RunWorkerCompleted_OneField);

            backgroundWoerker.RunWorkerAsync();
        }


        /// <summary>
        /// 解析を中断する。
        /// </summary>
        public void StopAnalysis()
        {
            StopAnalysis(false);
        }

        /// <summary>
        /// 解析を中断する。
        /// </summary>
        /// <param name="isAbortImageAnalyzer">解析の途中で止めるかどうか</param>
        public void StopAnalysis(bool isAbortImageAnalyzer)
        {
            // Aborting the analyzer stops the job in progress, while without it the running job
            // completes first; this path needs AnalysisField to be set.
            if (isAbortImageAnalyzer)
            {
                analysisField.ImageAnalyzer.Abort();
            }

            Stop(this, EventArgs.Empty);	// 計測停止
            // The DoWork loops read stopFlag, not CancellationPending, so the flag is what ends
            // the run; CancelAsync only marks the worker.
            stopFlag = true;

            backgroundWoerker.CancelAsync();
        }

        /// <summary>
        /// Lets polling code see a pending stop; the value stays true until the next Start.
        /// </summary>
        public bool IsStopActionCompositeFunc()
        {
            return this.stopFlag;
        }

        #endregion

        private void imageAnalyzer_ExceptionMessageEvent(object obj, string method, string message, Exception exception)
        {
            // The exception is rethrown in the code that raised the event; if that is the analysis
            // call inside DoWork, it reaches the completion handler as e.Error.
            this.unhandledAbortFlag = true;
            throw exception;   // イメージアナライザーからの例外はここで捕まえて処理したいため上げなおす。
        }

    }
}
