/*
 * Runs a list of time-lapse jobs, one per time point, spaced by Interval. A DispatcherTimer
 * decides when each time point starts, and RunATimeLap prepares the job, logs any delay and hands
 * the job to a BackgroundWorker. The completion handler logs the result, advances the job counters
 * and, depending on the current status, waits for the next tick, starts the next job at once,
 * reports a pause or finishes. Processing status and the current job number live in
 * SharedPropertyForRecording, so code outside this class shares them. TimelapsJobs and Interval
 * must be set before StartMeasurement; pause, graceful stop and immediate cancellation act through
 * the timer, a forced-completion flag and the worker's cancellation.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

using System.Threading;
using System.Windows.Threading;
using Welbetor.LS.ICM.Devices.DevicesCommunication;
using Welbetor.LS.ICM.FrameWorkService;
using System.Diagnostics;

namespace Welbetor.LS.ICM.CoreEngine.ThreadWorker
{
    public class TimeLapseWorker : IRecordable
    {
        #region フィールド

        /// <summary>
        /// Created in the constructor, so its ticks run on the dispatcher of the constructing
        /// thread; it paces the start of each time point.
        /// </summary>
        private DispatcherTimer timer;
        /// <summary>
        /// Handlers are attached once in the constructor, and the same worker is reused for every
        /// job.
        /// </summary>
        private BackgroundWorker bw;

        private List<Job> timelapseJobs;
        /// <summary>
        /// Zero-based position in timelapseJobs of the job now running; reset to 0 on every start
        /// or resume.
        /// </summary>
        private int timelapsJobsIndex;
        /// <summary>
        /// Job number of the last time point to run; the run ends when currentJobNumber reaches it.
        /// </summary>
        private int totalJobNumber;
        private TimeSpan interval;
        /// <summary>
        /// Set by the stop paths so that the next completion ends the run with StopCompleted
        /// instead of continuing; cleared by StartMeasurement.
        /// </summary>
        private bool farceCompletedEvent;
        /// <summary>
        /// Makes Completed or StopCompleted fire once per run; completedLockObject guards it
        /// together with the flag above.
        /// </summary>
        private bool isSendedCompletedEvent;

        /// <summary>
        /// Set by the cancel paths and exposed through IsStopActionCompositeFunc; RunATimeLap
        /// clears it right before each job, so a cancellation affects only the job running now.
        /// </summary>
        private bool cancelRequired;
        #endregion

        #region 状態遷移図

        /// <summary>
        /// Raised at the start of every time point, before the job's Preprocess.
        /// </summary>
        public event EventHandler TimePointCountUp = delegate { };

        public event EventHandler Completed = delegate { };

        public event EventHandler Paused = delegate { };

        public event EventHandler Resumed = delegate { };

        public event EventHandler Processing = delegate { };

        /// <summary>
        /// 次のタイムラップまでの時間待ち開始の通知
        /// </summary>
        public event EventHandler<NextTimeWaitingEventArgs> NextTimeWaiting = delegate { };

        /// <summary>
        /// ステータス変更通知
        /// </summary>
        public event ProgressChangedEventHandler ProgressChanged = delegate { };

        /// <summary>
        /// タイムラップのシーケンスの実行が、次のタイムラップの開始時刻を越えたので、次のタイムラップを実行した。
        /// </summary>
        public event EventHandler<OverTimeProcessingEventArgs> OverTimeProcessing = delegate { };

        /// <summary>
        /// タイムラップのシーケンスの実行が、タイムアウトした。
        /// </summary>
        public event EventHandler<JobFailEventArgs> JobFailed = delegate { };

        /// <summary>
        /// Serializes the stop methods with the completion handler, so the end-of-run event is
        /// decided only once.
        /// </summary>
        private object completedLockObject = new object();

        #endregion

        #region 状態遷移図外

        /// <summary>
        /// ユーザー定義アクション急停止の通知
        /// </summary>
        public event EventHandler Stop = delegate { };

        public event EventHandler StopCompleted = delegate { };

        #endregion

        #region Actionリスト実行用

        /// <summary>
        /// Defaults to a no-op; it runs after every job on the worker thread, whether the job
        /// succeeded, failed or was cancelled.
        /// </summary>
        private Action blockingWork = () => { };

        #endregion

        #region コンストラクタ
        public TimeLapseWorker()
        {
            timer = new DispatcherTimer();
            timer.Tick += new EventHandler(timer_Tick);

            bw = new BackgroundWorker
            {
                WorkerReportsProgress = true,
                WorkerSupportsCancellation = true
            };
            bw.DoWork += new DoWorkEventHandler(TimelapseThread_DoWork);
            bw.RunWorkerCompleted += new RunWorkerCompletedEventHandler(TimelapsThread_RunWorkerCompleted);

        }

        #endregion

        #region プロパティ

        /// <summary>
        /// The status is stored in SharedPropertyForRecording, not in this object, so other code
        /// that reads or writes that store sees and changes the same value.
        /// </summary>
        private EProcessingStatus processingStatus
        { get { return SharedPropertyForRecording.ProcessingStatus; } set { SharedPropertyForRecording.ProcessingStatus = value; } }

        /// <summary>
        /// One-based number of the current time point, also kept in the shared store; it keeps
        /// counting across pause and resume.
        /// </summary>
        private int currentJobNumber  
        { get { return SharedPropertyForRecording.CurrentJobNumber; } set { SharedPropertyForRecording.CurrentJobNumber = value; } }

        public EProcessingStatus ProcessingStatus
        {
            get { return this.processingStatus; }
            private set { this.processingStatus = value; }
        }

        /// <summary>
        /// タイムラップジョブのリストを取得/設定します。
        /// </summary>
        public List<Job> TimelapsJobs
        {
            get { return this.timelapseJobs; }
            set { this.timelapseJobs = value; }
        }

        /// <summary>
        /// ジョブの実行間隔を取得する。
        /// </summary>
        public TimeSpan Interval
        {
            get { return this.interval; }
            set { this.interval = value; }
        }

        /// <summary>
        /// 次のジョブの開始時刻を取得/設定します。
        /// </summary>
        public DateTime NextBeginTime { get; set; }

        #endregion

        /// <summary>
        /// ユーザーが、Startボタン押したときの処理を記述
        /// </summary>
        public void StartMeasurement()
        {
            this.farceCompletedEvent = false;
            this.isSendedCompletedEvent = false;

            // Resuming keeps currentJobNumber and walks the list from its first element. With
            // currentJobNumber 4 and a 2-job list, totalJobNumber becomes 5, and job numbers 4 and
            // 5 run from indices 0 and 1.
            if (this.processingStatus == EProcessingStatus.Pause)
            {
                /////////////////////////////////////////////////
                ///　ここから、一時停止状態から再開の場合の処理。

                Resumed(this, EventArgs.Empty);

                timelapsJobsIndex = 0;
                totalJobNumber = currentJobNumber - 1 + timelapseJobs.Count;

                TimeSpan waitingTime = NextBeginTime - DateTime.Now;

                // If the planned next start is still ahead, the timer waits out the remainder and
                // its tick starts the job; if that time has already passed, the job starts at once
                // below, timed from now.
                if (waitingTime > TimeSpan.Zero)
                {
                    this.processingStatus = EProcessingStatus.NextTimeWaiting;
                    NextTimeWaiting(this, new NextTimeWaitingEventArgs { NextTimeLapStarting = NextBeginTime });

                    this.timer.Interval = waitingTime;
                    this.timer.Start();

                    return;
                }

            }
            else
            {
                /////////////////////////////////////////////////
                ///　ここから、一時停止状態で中以外の場合の処理。

                this.currentJobNumber = 1;
                // A fresh run numbers time points from 1; with an empty list totalJobNumber is 0,
                // so RunNextTimeLap does nothing and no event follows.
                this.totalJobNumber = timelapseJobs.Count;
                this.timelapsJobsIndex = 0;

                this.timer.Interval = this.Interval;
                this.NextBeginTime = DateTime.Now;
            }

            // タイムラップ計測スレッド開始
            RunNextTimeLap();
        }



        /// <summary>
        /// 一時停止の処理
        /// </summary>
        public void PauseMeasurement()
        {
            this.timer.Stop();
            this.timer.IsEnabled = false;

            // Paused is raised here only while waiting for a tick; if a job is running, the
            // completion handler raises Paused once it ends, because the status is then Pause.
            if (this.processingStatus == EProcessingStatus.NextTimeWaiting)
                this.Paused(this, EventArgs.Empty);

            this.processingStatus = EProcessingStatus.Pause;
        }

        /// <summary>
        /// 停止処理の本体、最後まで走ってStopイベントを発生させる。
        /// </summary>
        public void StopMeasurement()
        {
            lock (this.completedLockObject)
            {
                this.timer.Stop();
                this.timer.IsEnabled = false;

                // With no job running and no end event sent yet, the run ends here at once;
                // otherwise the flag set below lets the completion handler end it with
                // StopCompleted after the current job, which is not cancelled.
                if (!this.bw.IsBusy && !this.isSendedCompletedEvent)
                {
                    // buckground workerが動いていない場合
                    // CompletedEventがまだ送られていない場合
                    this.isSendedCompletedEvent = true;
                    this.StopCompleted(this, EventArgs.Empty);
                    this.processingStatus = EProcessingStatus.Idle;
                    return;
                }

                this.farceCompletedEvent = true;
            }
        }

        /// <summary>
        /// 停止処理(即時).  タイムラップ計測を中断する。
        /// </summary>
        public void PauseImmediatelyMeasurement()
        {
            // Unlike StopMeasurementImmediately, this leaves the status at Pause, so the
            // completion handler raises Paused and StartMeasurement can resume the run.
            this.Stop(this, EventArgs.Empty);  // 計測中止

            this.cancelRequired = true;

            PauseMeasurement();

            CancelBackgroundWorker();


        }

        /// <summary>
        /// 停止処理の本体  タイマ停止後、ScanNAvi制御の現在の撮像処理が完了し
        /// 計測プロセスを終了する。
        /// </summary>
        public void StopMeasurementImmediately()
        {
            this.timer.Stop();
            this.timer.IsEnabled = false;
            // Sets the stop flag, so the completion handler ends the run with StopCompleted once
            // the cancelled job ends.
            lock (this.completedLockObject)
            {
                this.farceCompletedEvent = true;
            }
            CancelBackgroundWorker();
        }

        /// <summary>
        /// CancelAsync only sets CancellationPending; the DoWork loop checks it between ExecNext
        /// calls, so the call in progress still finishes.
        /// </summary>
        public void CancelBackgroundWorker()
        {
            this.cancelRequired = true;
            this.bw.CancelAsync();
        }

        /// <summary>
        /// 計測中止を検知するためのメソッド。
        /// </summary>
        /// <returns></returns>
        public bool IsStopActionCompositeFunc()
        {
            return this.cancelRequired;
        }

        /// <summary>
        /// タイマー関連
        /// </summary>
        private void timer_Tick(object sender, EventArgs e)
        {
            // Waiting for this tick: start the next time point.
            if (this.processingStatus == EProcessingStatus.NextTimeWaiting)
            {
                RunNextTimeLap();
            }
            else if (this.processingStatus == EProcessingStatus.Busy)
            {
                // 異常事態
                Console.WriteLine(DateTime.Now.ToString("HH:mm:ss.fff") + "タイムラップ開始時刻に、前回のタイムラップシーケンスが終了していなかった。");

                // The previous job is still running at the planned start time, so the timer stops
                // and the status becomes OverTime; the completion handler then starts the next job
                // as soon as the current one ends.
                this.timer.Stop();
                this.processingStatus = EProcessingStatus.OverTime;
            }

        }

        /// <summary>
        /// Timer.Tick＝タイムラップの開始タイミングを検知してから、呼ばれる。　
        /// またはタイムラップシーケンスが前回のタイムラップに食い込み実行された場合も呼ばれる。
        /// </summary>
        private void RunNextTimeLap()
        {
            // Runs only while the job number is within the total; timelapsJobsIndex must then
            // point inside the list.
            if (this.currentJobNumber <= this.totalJobNumber)
            {
                // タイムラップ計測スレッド開始
                Job job = this.timelapseJobs[this.timelapsJobsIndex];
                RunATimeLap(job);
            }
        }

        private void RunATimeLap(Job job)
        {
            DateTime beginTime;

            // Coming from a wait, the job is timed from its planned start, not from when the tick
            // arrived, so late ticks do not add up; on any other path it is timed from now.
            if (this.processingStatus == EProcessingStatus.NextTimeWaiting)
            {
                beginTime = this.NextBeginTime;
            }
            else
            {
                beginTime = DateTime.Now;
            }

            this.processingStatus = EProcessingStatus.Busy;
            this.TimePointCountUp(this, EventArgs.Empty);
            /////////////////////////////////////////////////////

            job.Preprocess();


            ///////////////////////////////////////////////////

            TimeSpan timeSpanUntilNow = DateTime.Now - beginTime;
            // The next tick is set for one Interval after beginTime, minus what has already
            // elapsed, Preprocess included. Example: Interval 10 min, a tick 2 s late and a 3 s
            // Preprocess give 9 min 55 s, landing at beginTime plus 10 min; if more than Interval
            // has passed, it fires right away.
            timer.Interval = (Interval > timeSpanUntilNow) ? Interval - timeSpanUntilNow : TimeSpan.Zero;

            this.timer.Start();


            job.Begin = beginTime;
            job.NextBeginTime = job.Begin + Interval;
            NextBeginTime = job.NextBeginTime;
            // Share of time points finished before this one; job 3 of 5 gives (2*100)/5 = 40. The
            // guard in RunNextTimeLap keeps totalJobNumber at least 1 here.
            int processRatio = ((currentJobNumber - 1) * 100) / totalJobNumber;

            // プログレスイベント 発火
            this.ProgressChanged(this, new ProgressChangedEventArgs(processRatio, new ProgressArg
            {
                JobName = job.JobName,
                TimeStamp = DateTime.Now,
                JobIndex = currentJobNumber - 1,
                JobCount = totalJobNumber,
                NextTimeLap = job.NextBeginTime
            }));


            // タイムラップの時間が前のタイムラップの繰り返しにかかる時間で大きく遅れた場合には
            // その旨を表示する。開始時刻を遅らせることはしない。
            // 　　　　当初は、開始時刻を遅らせたが、最終開始時刻から、次のジョブの終了時刻までを
            // 　　　　任意の時間とする要求があったので、ロックシーケンス等を意識して、場合に
            // 　　　　よっては、開始時刻が、タイムラップシーケンス完了に達しないことがある。
            //       によって取りやめた。
            Tuple<bool, TimeSpan> tuple = GetExceededTime(job);

            // ロギング
            if (tuple.Item1 == false)
            {
                Provider.Current.WriteLog(new OperationLog
                {
                    Information = job.JobName + " start. " + job.Begin.ToString("yyyy/MM/dd HH:mm:ss")
                });
            }
            else
            {
                // Whole days are shown as a prefix because the hh format covers only the hours
                // within a day.
                int day = (int)tuple.Item2.TotalDays;
                string time = tuple.Item2.ToString(@"hh\:mm\:ss");
                string delaytime = (day == 0) ? time : day.ToString() + "day " + time;

                Provider.Current.WriteLog(new OperationLog
                {
                    Information = job.JobName + " start. " + job.Begin.ToString("yyyy/MM/dd HH:mm:ss") + "   Delay time " + delaytime,
                    Kind = LogKind.Warning
                });
            }

            // Clears any earlier cancellation so this job runs; Processing is raised after the
            // worker has started.
            cancelRequired = false;
            bw.RunWorkerAsync(job);

            this.Processing(this, EventArgs.Empty);
        }

        private Tuple<bool, TimeSpan> GetExceededTime(Job job)
        {
            Boolean isOk;
            TimeSpan delayTime = TimeSpan.Zero;

            // IndexOf finds the first element equal to job; the first job has no planned time to
            // compare against and is never late.
            int index = timelapseJobs.IndexOf(job);

            if (index == 0)
            {
                return new Tuple<bool, TimeSpan>(false, TimeSpan.Zero);
            }

            // 計画通りに行っていれば、開始時刻はthis.timelapseJobs[0].Beginから
            // 今回のジョブの繰り返し回数 * 間隔になる。

            // 今回のジョブの繰り返し回数 * 間隔
            TimeSpan plandTimeSpeanUntilNow = TimeSpan.Zero;
            // The planned start adds each earlier job's own planned span (NextBeginTime minus
            // Begin) to the first job's Begin; with an unchanged Interval of 10 min, job index 3
            // is planned 30 min after the first.
            for (int idx = 0; idx < index; idx++)
            {
                Job execJob = timelapseJobs[idx];
                plandTimeSpeanUntilNow += execJob.NextBeginTime - execJob.Begin;
            }

            DateTime plandBeginTime = timelapseJobs[0].Begin + plandTimeSpeanUntilNow;

            isOk = false;
            // A job counts as late only when it started at least 0.5 s after its planned time;
            // earlier starts, or starts less than 0.5 s late, report no delay.
            if (job.Begin > plandBeginTime)
            {
                TimeSpan exceededTimeSpan = job.Begin - plandBeginTime;
                // 計画実行時刻から、0.5秒以上越えていたら
                isOk = exceededTimeSpan.TotalSeconds >= 0.5;
            }

            if (isOk == true)
            {
                var diffTime = job.Begin - plandBeginTime;
                delayTime = diffTime;
                // The log shows whole seconds, so a fractional part above 500 ms adds a second:
                // 2.7 s late is shown as 00:00:03, and 2.4 s as 00:00:02.
                if (diffTime.Milliseconds > 500)
                    delayTime = diffTime + new TimeSpan(0, 0, 1);

            }

            return new Tuple<bool, TimeSpan>(isOk, delayTime);
        }

        private void TimelapseThread_DoWork(object sender, DoWorkEventArgs e)
        {
            Job job = e.Argument as Job;

            // A thread name can be set only once, so a pool thread keeps the name of the first job
            // it ran.
            if (Thread.CurrentThread.Name == null)
                Thread.CurrentThread.Name = "TimeLapseWorker-" + job.JobName;

            BackgroundWorker worker = sender as BackgroundWorker;

            var counter = 0;

            //フォルダ作成は、Actionlistで実施

            try
            {
                try
                {
                    // Actionリスト実行前　計測ごとの最初だけ実行される処理
                    // ZStackの単位ごとの開始時刻
                    // フォーカス位置
                    foreach (Action action in job.OnJobBegin)
                    {
                        action();
                    }

                    // Calls ExecNext until it returns false or cancellation is pending, checked
                    // before every call; ProgressArg counts calls within this job, and
                    // job.ActCount must be nonzero.
                    while (!worker.CancellationPending && job.ExecNext())
                    {
                        counter++;
                        worker.ReportProgress(counter * 100 / job.ActCount, new ProgressArg
                        {
                            JobName = job.JobName,
                            TimeStamp = DateTime.Now,
                            JobIndex = counter,
                            JobCount = job.ActCount,
                            NextTimeLap = job.NextBeginTime
                        });
                    }

                    // Job内のActionリストの　All Act終了後 の実行
                    // ZStackファイルの出力等　それぞれ1回のみ
                    foreach (Action<Job> action in job.AfterActs)
                    {
                        // AfterActs still run after a cancellation has ended the loop early.
                        action(job);
                    }
                }
                finally
                {
                    // BlockingWork runs in finally after success or failure, and an exception from
                    // it is caught below like any other.
                    BlockingWork();
                }
            }
            catch (Exception ex)
            {
                Welbetor.LS.ICM.FrameWorkService.Provider.Current.WriteLog(new Welbetor.LS.ICM.FrameWorkService.TraceLog() { Information = "★Error!! : " + ex.Message + ":" + ex.StackTrace });
                // Failures are returned as e.Result instead of thrown, so e.Error stays null and
                // the completed handler detects a failure by a non-null Result.
                e.Result = ex;
                return;
            }

            e.Result = null;
        }

        private void TimelapsThread_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            Job job;

            lock (completedLockObject)
            {

                // The counters have not advanced yet, so timelapsJobsIndex still points at the job
                // that just ended.
                job = this.timelapseJobs[this.timelapsJobsIndex];
                job.End = DateTime.Now;

                // ロギング
                if (cancelRequired == true || e.Cancelled == true)
                {
                    // Cancellation is checked first; DoWork never sets e.Cancel, so cancelRequired
                    // is what marks a cancelled job, and a cancelled job that also failed is
                    // logged as cancelled without JobFailed.
                    Provider.Current.WriteLog(new OperationLog
                    {
                        Information = job.JobName + " has Canceled. " + job.Begin.ToString("yyyy/MM/dd HH:mm:ss") + "～" + job.End.ToString("yyyy/MM/dd HH:mm:ss")
                    });
                }
                else if (e.Result == null)
                {

                    Provider.Current.WriteLog(new OperationLog
                    {
                        Information = job.JobName + " has completed. " + job.Begin.ToString("yyyy/MM/dd HH:mm:ss") + "～" + job.End.ToString("yyyy/MM/dd HH:mm:ss")
                    });
                }
                else
                {
                    Exception exception = e.Result as Exception;
                    JobFailed(this, new JobFailEventArgs { InternalException = exception });
                    Provider.Current.WriteLog(new HandledException
                    {
                        Information = job.JobName + " has aborted. " + job.Begin.ToString("yyyy/MM/dd HH:mm:ss") + "～" + job.End.ToString("yyyy/MM/dd HH:mm:ss"),
                        InnerException = exception
                    });
                }

                // The run ends on a stop request or after the last time point, and the end event
                // is sent only once; returning here leaves the counters unadvanced. If the event
                // was already sent, the counters advance and the status switch below still runs.
                if (farceCompletedEvent || currentJobNumber >= totalJobNumber)
                {
                    if (!isSendedCompletedEvent)
                    {
                        this.isSendedCompletedEvent = true;

                        DoCompleteProcess(farceCompletedEvent);
                        return;
                    }
                }

            }

            /////////////////////////////////
            ///   別のタイムラップジョブ実行のための、パラメータのリセット

            currentJobNumber++;
            timelapsJobsIndex++;

            /////////////////////////

            switch (this.processingStatus)
            {
                // A tick found this job still running and set OverTime: report the job's run time
                // and start the next job at once, timed from now.
                case EProcessingStatus.OverTime:
                    OverTimeProcessing(this,
                        new OverTimeProcessingEventArgs { ProcessingTime = job.End - job.Begin });
                    RunNextTimeLap();
                    break;

                // Normal end: the timer started in RunATimeLap is already counting toward the next
                // start, and its tick ends this waiting state.
                case EProcessingStatus.Busy:

                    this.processingStatus = EProcessingStatus.NextTimeWaiting;
                    this.NextTimeWaiting(this, new NextTimeWaitingEventArgs { NextTimeLapStarting = job.NextBeginTime });

                    break;

                // A pause requested while the job ran is reported now that the job has ended.
                case EProcessingStatus.Pause:
                    this.Paused(this, EventArgs.Empty);

                    break;

                case EProcessingStatus.NextTimeWaiting:
                    // 即時計測等のため、多重で呼ばれる場合がある。
                    break;
            }
        }

        private void DoCompleteProcess(bool isStopProcess)
        {
            this.timer.Stop();
            this.timer.IsEnabled = false;

            this.processingStatus = EProcessingStatus.Idle;

            if (!isStopProcess)
            {
                // Full progress: after the last time point currentJobNumber equals totalJobNumber,
                // so 5 of 5 gives 100.
                int processRatio = (currentJobNumber * 100) / totalJobNumber;

                this.ProgressChanged(this, new ProgressChangedEventArgs(processRatio, new ProgressArg
                {

                    TimeStamp = DateTime.Now,
                    JobIndex = currentJobNumber,
                    JobCount = totalJobNumber
                }));

                this.Completed(this, EventArgs.Empty);
            }
            else
            {
                this.StopCompleted(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// This method and the IRecordable members below it, down to
        /// StartActionCompositeExecIteration, throw NotSupportedException on every call; this
        /// worker drives its jobs through its own timer and background worker.
        /// </summary>
        public void RunNextField(int currentJob, int totalJob)
        {
            throw new NotSupportedException();
        }

        public Action Work { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }
        public Action<int> CompletedWork { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }
        public Func<bool> ExecNext { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }
        public int ActCount { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }

        public void StartActionCompositeExecIteration()
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Callers set this to add work that runs after each job; see the finally block in
        /// TimelapseThread_DoWork.
        /// </summary>
        public Action BlockingWork { get => blockingWork; set => blockingWork = value; }

        public void ResetStatus()
        {
            // While a job runs, the status is left as it is; only an idle worker is reset to Idle.
            if (this.bw != null && this.bw.IsBusy)
            {
                return;
            }

            this.processingStatus = EProcessingStatus.Idle;
        }
    }
}
