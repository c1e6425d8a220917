/*
 * Runs a list of recording jobs one at a time on a BackgroundWorker, in Normal mode, where each
 * job's next start is one Interval after it begins, or in Fast mode with no gap. StartMeasurement
 * sets the job counters and starts the worker; each worker pass prepares the job at
 * timelapsJobsIndex, calls its ExecNext until that returns false or cancellation is pending, then
 * runs the blocking work. The worker loop never advances the index itself; RunNextTimeLap and
 * RestartMeasurement change it and prepare that job. Pause and stop requests both cancel the
 * worker, and the completion handler tells them apart by pauseRequested, ending in Paused or
 * Completed. Processing status and the current job number live in SharedPropertyForRecording, so
 * other code shares them.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Welbetor.LS.ICM.FrameWorkService;
using Welbetor.LS.ICM.Models.ModelData.Component;
using Welbetor.LS.ICM.Models.ModelData.Component.Microscope;
using Welbetor.LS.ICM.Models.ModelData.Schema.R104;

namespace Welbetor.LS.ICM.CoreEngine.ThreadWorker.R104
{
    public class LiveRecordingWorker : IRecordable
    {


        #region IRecordable
        /// <summary>
        /// Every event starts with an empty handler so it can be raised without a null check when
        /// nobody has subscribed.
        /// </summary>
        public event EventHandler TimePointCountUp = (sender, arg) => { };
        public event EventHandler Completed = (sender, arg) => { };
        public event EventHandler Paused = (sender, arg) => { };
        public event EventHandler Resumed = (sender, arg) => { };
        public event EventHandler Processing = (sender, arg) => { };
        public event EventHandler<NextTimeWaitingEventArgs> NextTimeWaiting = (sender, arg) => { };
        public event ProgressChangedEventHandler ProgressChanged = (sender, arg) => { };
        /// <summary>
        /// Raised only from the callback built in BlockingWorkForFastTimelapse.
        /// </summary>
        public event ProgressChangedEventHandler FastTimeBlockingTaskProgressChanged = (sender, arg) => { };
        public event EventHandler<OverTimeProcessingEventArgs> OverTimeProcessing = (sender, arg) => { };
        public event EventHandler<JobFailEventArgs> JobFailed = (sender, arg) => { };
        public event EventHandler Stop = (sender, arg) => { };
        public event EventHandler StopCompleted = (sender, arg) => { };
        /// <summary>
        /// Hooks the owner can replace: CancelRequestEnabled is read by IsStopActionCompositeFunc
        /// and PauseForced by CanNextTimeLapExecute, both in Fast mode; IsLastPosition feeds
        /// IsCompletionStatus; ForceReset receives remainingCount from RunNextTimeLap.
        /// </summary>
        public Func<bool> CancelRequestEnabled = () => { return false; };
        public Func<bool> PauseForced = () => { return false;  };
        public Func<bool> IsLastPosition = () => { return false; };
        public Action<int> ForceReset = (a) => { };

        public Dictionary<int, int> WellIndex = new Dictionary<int, int>();
        public Dictionary<int, int> FieldIndex = new Dictionary<int, int>();

        /// <summary>
        /// Run after every Normal-mode pass inside a finally block, so it also runs when the pass
        /// ends by cancellation or an exception.
        /// </summary>
        private Action blockingWork = () => { };
        public Action BlockingWork
        {
            get { return blockingWork; }
            set { blockingWork = value; }
        }

        /// <summary>
        /// Fast-mode counterpart of BlockingWork; it is handed a callback that forwards a
        /// completion argument to FastTimeBlockingTaskProgressChanged, and the assigned delegate
        /// decides whether that callback runs.
        /// </summary>
        private Action<Action<Util.BlockingTaskWorkerCompletionEventArg>> blockingWorkWithCallbackEvent = (a) => { };
        public Action<Action<Util.BlockingTaskWorkerCompletionEventArg>> BlockingWorkWithCallbackEvent
        {
            get { return blockingWorkWithCallbackEvent; }
            set { blockingWorkWithCallbackEvent = value; }
        }


        /// <summary>
        /// StartMeasurement throws NotSupportedException for any value other than Normal or Fast.
        /// </summary>
        private ETimelapseSelectType timelapseSelectType;
        public ETimelapseSelectType TimelapseSelectType
        {
            get { return timelapseSelectType; }
            set { timelapseSelectType = value; }
        }




        public void ResetStatus()
        {
            // A running worker keeps its status, so a reset cannot mark a live run Idle.
            if (bw != null && bw.IsBusy) return;
            processingStatus = EProcessingStatus.Idle;
        }
        #endregion

        #region field
        private BackgroundWorker bw;
        private List<Job> timelapseJobs;
        private TimeSpan interval;
        /// <summary>
        /// Cleared only by StartMeasurement; while set, the completion handler chooses Paused
        /// instead of Completed.
        /// </summary>
        private bool pauseRequested;
        private int timelapsJobsIndex;
        /// <summary>
        /// Upper value for the 1-based currentJobNumber, used for progress percentages and for
        /// deciding whether the last job was reached.
        /// </summary>
        private int totalJobNumber;
        private bool cancelRequired; //backgroundworker CancelAsync用
        /// <summary>
        /// Set true at the start of each worker pass; RestartMeasurement uses it to ignore the
        /// first restart request after that.
        /// </summary>
        private bool isfirstJob;
        #endregion

        #region constructor
        public LiveRecordingWorker()
        {
            bw = new BackgroundWorker()
            {
                WorkerReportsProgress = true,
                WorkerSupportsCancellation = true,
            };
            bw.DoWork += new DoWorkEventHandler(TimelapseThread_DoWork);
            bw.RunWorkerCompleted += new RunWorkerCompletedEventHandler(TimelapsThread_RunWorkerCompleted);
            bw.ProgressChanged += ProgressChanged;

        }
        #endregion
        #region property
        /// <summary>
        /// Stored in SharedPropertyForRecording rather than a field, so other code using that
        /// shared property sees and can change this status.
        /// </summary>
        private EProcessingStatus processingStatus
        {
            get { return SharedPropertyForRecording.ProcessingStatus; }
            set { SharedPropertyForRecording.ProcessingStatus = value; }
        }

        /// <summary>
        /// 撮影ジョブリストの入出力
        /// </summary>
        public List<Job> TimelapsJobs
        {
            get { return timelapseJobs; }
            set { timelapseJobs = value; }
        }

        /// <summary>
        /// インターバルタイマーの入出力を行います。
        /// </summary>
        public TimeSpan Interval
        {
            get { return interval; }
            set { interval = value; }
        }

        private int currentJobNumber
        {
            get { return SharedPropertyForRecording.CurrentJobNumber; }
            set { SharedPropertyForRecording.CurrentJobNumber = value; }
        }

        private DateTime NextBeginTime { get; set; }

        #endregion

        #region method
        /// <summary>
        /// 撮影動作が開始したことを上位層に伝えます。
        /// </summary>
        public void StartMeasurement()
        {
            // Resuming Normal mode from Pause keeps currentJobNumber and extends the total so
            // numbering continues: currentJobNumber 4 with 3 jobs gives 4 + 3 - 1 = 6. Any other
            // start numbers jobs 1 to Count. TimelapsJobs must be set first, since Count is read.
            switch (TimelapseSelectType)
            {
                case ETimelapseSelectType.Normal:
                    if (processingStatus == EProcessingStatus.Pause)
                    {
                        Resumed(this, EventArgs.Empty);

                        timelapsJobsIndex = 0;
                        totalJobNumber = currentJobNumber + timelapseJobs.Count - 1;
                    }
                    else
                    {
                        currentJobNumber = 1;
                        totalJobNumber = timelapseJobs.Count;

                        timelapsJobsIndex = 0;
                    }
                    break;

                case ETimelapseSelectType.Fast:
                    currentJobNumber = 1;
                    totalJobNumber = timelapseJobs.Count;

                    timelapsJobsIndex = 0;
                    break;

                default:
                    throw new NotSupportedException();
            }

            // Both flags are cleared so a request left from the previous run does not cancel or
            // pause this one. RunWorkerAsync throws InvalidOperationException if the worker is
            // still busy.
            pauseRequested = false;
            cancelRequired = false;
            bw.RunWorkerAsync();
            Processing(this, EventArgs.Empty);

        }
        public void PauseMeasurement()
        {
            PauseImmediatelyMeasurement();
        }

        /// <summary>
        /// Leaves the worker alone; it only marks the status Idle and raises Completed.
        /// </summary>
        public void StopMeasurement()
        {
            processingStatus = EProcessingStatus.Idle;
            Completed(this, EventArgs.Empty);
        }

        public void PauseImmediatelyMeasurement()
        {
            // The flag must be set before cancelling, because the completion handler reads it to
            // turn the cancellation into a pause.
            pauseRequested = true;
            CancelBackgroundWorker();

        }

        public void StopMeasurementImmediately()
        {
            // Without pauseRequested, the completion handler treats this cancellation as a finish.
            CancelBackgroundWorker();

        }
        public void CancelBackgroundWorker()
        {
            // cancelRequired is read by the completion handler and IsStopActionCompositeFunc;
            // CancelAsync sets CancellationPending, which the worker loop polls.
            cancelRequired = true;
            bw.CancelAsync();
        }

        public bool IsStopActionCompositeFunc()
        {
            // In Fast mode a cancel request counts as a stop only when no further job can run and
            // CancelRequestEnabled agrees.
            if (TimelapseSelectType == ETimelapseSelectType.Fast)
                return cancelRequired && (!CanNextTimeLapExecute() && CancelRequestEnabled());

            return cancelRequired;
        }


        /// <summary>
        /// These IRecordable members are not supported by this worker and throw on any access.
        /// </summary>
        public Action Work
        {
            get { throw new NotSupportedException(); }
            set { throw new NotSupportedException(); }
        }
        public Action<int> CompletedWork
        {
            get { throw new NotSupportedException(); }
            set { throw new NotSupportedException(); }
        }
        public void RunNextField(int currentJob, int totalJob)
        {
            throw new NotSupportedException();
        }
        public Func<bool> ExecNext
        {
            get { throw new NotSupportedException(); }
            set { throw new NotSupportedException(); }
        }
        public int ActCount
        {
            get { throw new NotSupportedException(); }
            set { throw new NotSupportedException(); }
        }
        public void StartActionCompositeExecIteration()
        {
            throw new NotSupportedException();
        }



        private void TimelapseThread_DoWork(object sender, DoWorkEventArgs e)
        {

            // Names the thread only if it has no name yet, since a thread's Name can be set just
            // once.
            if (System.Threading.Thread.CurrentThread.Name == null)
                System.Threading.Thread.CurrentThread.Name = "LiveRecordingWorker";

            while (true)
            {
                try
                {
                    try
                    {

                        isfirstJob = true;

                        // OnJobBegin actions run only when the pass does not start from the Pause
                        // status.
                        var isIgnoreActTime = (processingStatus != EProcessingStatus.Pause);
                        Job job = timelapseJobs[timelapsJobsIndex];
                        ExecuteJobPreprocess(job, isIgnoreActTime);





                        // The job does all the work inside ExecNext; the empty body just repeats
                        // the call.
                        while (!bw.CancellationPending && job.ExecNext())
                        {

                        }


                        // AfterActs run only when the run ends, after the last job or on
                        // cancellation; otherwise another pass starts with whatever index is
                        // current then.
                        if (currentJobNumber >= totalJobNumber || bw.CancellationPending)
                        {
                            foreach (Action<Job> item in job.AfterActs) { item(job); }
                            break;
                        }

                    }
                    finally
                    {
                        if (TimelapseSelectType == ETimelapseSelectType.Fast)
                        {
                            BlockingWorkForFastTimelapse();
                        }
                        else
                        {
                            BlockingWork();
                        }

                    }
                }
                catch (Exception ex)
                {
                    // Any exception, including one from the blocking work, ends the worker and is
                    // passed through e.Result to the completion handler, which raises JobFailed.
                    Provider.Current.WriteLog(new TraceLog()
                    {
                        Information = "★Error!! : " + ex.Message + ":" + ex.StackTrace
                    });
                    e.Result = ex;
                    return;
                }
            }

            e.Result = null;
        }

        public void BlockingWorkForFastTimelapse()
        {
            Action<Util.BlockingTaskWorkerCompletionEventArg> callback = p =>
            {
                // Progress is always 0; the completion argument travels as UserState.
                FastTimeBlockingTaskProgressChanged(this, new ProgressChangedEventArgs(0, p));
            };
            BlockingWorkWithCallbackEvent(callback);
        }

        public void RestartMeasurement()
        {
            // Once the first call has cleared the flag, later calls restart numbering at job 1 and
            // prepare the first job again without OnJobBegin.
            if (isfirstJob == false)
            {
                currentJobNumber = 1;
                totalJobNumber = timelapseJobs.Count;

                timelapsJobsIndex = 0;

                Job job = timelapseJobs[timelapsJobsIndex];
                ExecuteJobPreprocess(job);
            }
            isfirstJob = false;
        }


        /// <summary>
        /// 次のタイムラプスを実行可能かどうかを返します。
        /// </summary>
        /// <returns>実行可能ならtrue</returns>
        public bool CanNextTimeLapExecute(bool beforeAcuisition = false)
        {
            // With beforeAcuisition false the current job must not be the last: Count 3 and index
            // 2 give 2 + 1 >= 3, so false; with true, index 2 still gives true. Cancellation
            // blocks Normal mode and PauseForced blocks Fast mode.
            int num = beforeAcuisition == false ? 1 : 0;
            if ((timelapsJobsIndex + num >= TimelapsJobs.Count) ||
                ((bw.CancellationPending && TimelapseSelectType == ETimelapseSelectType.Normal) || PauseForced() && TimelapseSelectType == ETimelapseSelectType.Fast))
                return false;
            return true;
        }

        public bool IsEnoughToAcquireed(int bufcount)
        {
            // Counts the jobs from the current index to the end, i.e. Count - index: Count 10 and
            // index 7 give 3, so a bufcount of 3 or more returns true.
            int restJobCount = TimelapsJobs.Count - (timelapsJobsIndex + 1) + 1;

            if (restJobCount <= bufcount) return true;
            return false;
        }



        /// <summary>
        /// 次のタイムラプスを実行します。
        /// </summary>
        public void RunNextTimeLap(bool forceReset, int remainingCount)
        {

            // A forced reset returns to the first job and passes remainingCount to ForceReset;
            // otherwise both counters advance one. Advancing past the last job makes the list
            // lookup throw ArgumentOutOfRangeException; CanNextTimeLapExecute reports that case
            // beforehand.
            if (forceReset)
            {
                currentJobNumber = 1;
                timelapsJobsIndex = 0;
                ForceReset(remainingCount);
            }
            else
            {
                currentJobNumber++;
                timelapsJobsIndex++;
            }
            Job job = timelapseJobs[timelapsJobsIndex];
            ExecuteJobPreprocess(job);
        }

        /// <summary>
        /// Jobの実行前処理を行います。
        /// </summary>
        private void ExecuteJobPreprocess(Job job, Boolean doBeginAct = false)
        {
            // タイムラプス撮影までの残り回数をカウントアップ
            TimePointCountUp(this, EventArgs.Empty);

            job.Preprocess();

            processingStatus = EProcessingStatus.Busy;
            job.Begin = DateTime.Now;

            // In Fast mode NextBeginTime equals Begin, so no wait is scheduled from it.
            job.NextBeginTime = job.Begin + (TimelapseSelectType == ETimelapseSelectType.Normal ? Interval : TimeSpan.Zero);
            NextBeginTime = job.NextBeginTime;

            // Integer percentage of jobs finished before this one: job 3 of 8 gives 2 * 100 / 8 =
            // 25.
            int progress = (currentJobNumber - 1) * 100 / totalJobNumber;
            ProgressChanged(this, new ProgressChangedEventArgs(progress, new ProgressArg()
            {
                JobName = job.JobName,
                TimeStamp = DateTime.Now,
                JobIndex = (currentJobNumber - 1),
                JobCount = totalJobNumber,
                NextTimeLap = job.NextBeginTime,
            }));
            Provider.Current.WriteLog(new OperationLog()
            {
                Information = job.JobName + " start. " + job.Begin.ToString()
            });

            // 事前処理から入る場合
            if (doBeginAct)
            {
                foreach (Action act in job.OnJobBegin) { act(); }
            }

        }

        /// <summary>
        /// Taskが完了したときのイベントハンドラです。
        /// </summary>
        private void TimelapsThread_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            Job job = timelapseJobs[timelapsJobsIndex];
            job.End = DateTime.Now;

            // This branch only logs, and only in Normal mode, then falls through to the pause or
            // completion decision. DoWork never sets e.Cancel, so cancelRequired is what selects
            // it.
            if (cancelRequired || e.Cancelled)
            {
                if (TimelapseSelectType == ETimelapseSelectType.Normal)
                {
                    Provider.Current.WriteLog(new OperationLog()
                    {
                        Information = job.JobName + " has Canceled. " + job.Begin.ToString() + "～" + job.End.ToString()
                    });
                }
            }
            else if (e.Result == null)
            {
                Provider.Current.WriteLog(new OperationLog()
                {
                    Information = job.JobName + " has completed. " + job.Begin.ToString() + "～" + job.End.ToString()
                });
            }
            else
            {
                // A non-null result is the exception caught in DoWork; the run is closed as
                // stopped and the pause logic below is skipped.
                Exception innerEx = e.Result as Exception;
                JobFailed(this, new JobFailEventArgs()
                {
                    InternalException = innerEx,
                });

                Provider.Current.WriteLog(new HandledException()
                {
                    Information = job.JobName + " has aborted. " + job.Begin.ToString() + "～" + job.End.ToString(),
                    InnerException = innerEx,
                });

                DoCompleteProcess(true);
                return;
            }


            // Reaching totalJobNumber gives a normal completion with final progress; stopping
            // earlier gives a stop.
            if (IsCompletionStatus)
            {
                if (currentJobNumber >= totalJobNumber)
                {
                    DoCompleteProcess(isStopProcess: false);

                }
                else
                {
                    DoCompleteProcess(isStopProcess: true);
                }
            }
            else
            {
                //次のjobを待つ状態かを管理する

                if (TimelapseSelectType == ETimelapseSelectType.Normal)
                {
                    // In Normal mode the paused job counts as done; StartMeasurement's resume
                    // branch numbers from this value.
                    currentJobNumber++;
                    timelapsJobsIndex++;
                }
                // With Pause status the next worker pass skips OnJobBegin for its first job.
                processingStatus = EProcessingStatus.Pause;
                Paused(this, EventArgs.Empty);

            }
        }

        private bool IsCompletionStatus
        {
            // A pause request on the last position still finishes the run instead of pausing.
            get { return !pauseRequested || IsLastPosition(); }
        }

        private void DoCompleteProcess(bool isStopProcess)
        {
            processingStatus = EProcessingStatus.Idle;

            // Final progress goes out for a normal finish and for every Fast finish; a Normal stop
            // reports none. 8 of 8 gives 8 * 100 / 8 = 100.
            if (!isStopProcess || TimelapseSelectType == ETimelapseSelectType.Fast)
            {
                int progress = currentJobNumber * 100 / totalJobNumber;
                ProgressChanged(this, new ProgressChangedEventArgs(progress, new ProgressArg()
                {
                    TimeStamp = DateTime.Now,
                    JobIndex = currentJobNumber,
                    JobCount = totalJobNumber,
                }));
            }

            Completed(this, EventArgs.Empty);
        }
        #endregion
    }

}
