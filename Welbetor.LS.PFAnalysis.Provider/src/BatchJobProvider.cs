/*
 * Keeps a saved queue of analysis jobs, split into a waiting list and a processed list, in
 * BatchJobList.xml under the user setting folder. It runs the jobs one at a time on background
 * workers, using one of three analyzers chosen from each job's protocol, and reports progress and
 * state through events. Start attaches handlers to the analyzers, locks the software status to
 * Batch and starts the first waiting job whose mode matches. Each completion flows through
 * Analyzer_Complete and EndProcessOfJob, which file the job, save the list and start the next job
 * or end the batch. lockObject guards the lists, and the stop flags set by the Stop methods decide
 * how a failed job is labelled.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using Welbetor.LS.PF.Controller;
using Welbetor.LS.PF.ModelCommon;
using Welbetor.LS.PF.Utility;
using Welbetor.LS.PFAnalysis.Model;

namespace Welbetor.LS.PFAnalysis.Provider
{
    /// <summary>
    /// [解析|バッチ処理]ページの処理のプロバイダクラス
    /// </summary>
    public class BatchJobProvider : IDisposable
    {
        /// <summary>
        /// Analyzer for protocols with a valid DeepImageResponse pre-process. Only the constructor
        /// that takes a log action creates it, and Start and EndProcessingCommon both subscribe to
        /// it, so batch runs need an instance built that way.
        /// </summary>
        DeepImageResponseProvider deepImageResponseProvider;

        /// <summary>
        /// Analyzer for protocols with a valid DeepImageThreshold pre-process. It is created
        /// alongside the response analyzer.
        /// </summary>
        DeepImageThresholdProvider deepImageThresholdProvider;

        /// <summary>Log出力用関数</summary>
        Action<object, ILogObject> WriteLog = (sender, obj) => { };
        /// <summary>
        /// Guards batchAnalysisSetting and currentAnalysisJobList. The public list edits, the
        /// worker's DoWork and Analyzer_Complete all take it. Because C# lock is reentrant, a
        /// completion raised on the thread that already holds it enters without blocking.
        /// </summary>
        object lockObject = new object();

        /// <summary>
        /// The analyzer chosen for the current job. Its Tag holds that job, which every analyzer
        /// event handler reads back.
        /// </summary>
        AnalysisJobProvider runningProvider;

        /// <summary>
        /// Default analyzer, used when the protocol has no valid deep-image pre-process.
        /// </summary>
        AnalysisJobProvider analysisJobProvider = new AnalysisJobProvider();

        /// <summary>
        /// Latest worker only. A finished worker clears this field only if it is still the one
        /// stored here.
        /// </summary>
        BackgroundWorker worker;

        // 一覧変更イベ
        public event Action<BatchAnalysisSetting, AnalysisJob> ChangeListSetting = (batchAnalysisSetting, analysisJob) => { };

        // 進捗変更イベント
        public event Action<BatchAnalysisSetting, AnalysisJob> ChangeProgress = (batchAnalysisSetting, analysisJob) => { };

        // 解析モード変更時のイベント
        public event Action<AnalysisMode> AnalysisModeChange = (analysisMode) => { };

        /// <summary>
        /// Raised by ChangeJobStatus only when the status really changes.
        /// </summary>
        public event Action<AnalysisJob> AnalysisStatusChange = (analysisMode) => { };

        /// <summary>
        /// Raised by AutoAnalysisRestart and when the batch switches back to manual mode.
        /// </summary>
        public event Action ChangeMsgIdle = () => { };

        /// <summary>
        /// Raised when the mode becomes Manual and by AutoAnalysisRestart.
        /// </summary>
        public event Action AutoAnalysisHalt = () => { };

        /// <summary>
        /// Raised when the mode leaves Manual and by AutoAnalysisRestart.
        /// </summary>
        public event Action AutoAnalysisStart = () => { };

        /// <summary>
        /// Raised by Start, but only in manual mode.
        /// </summary>
        public event Action BatchAnalysisStart = () => { };

        /// <summary>
        /// Raised when a batch ends, when the mode becomes Manual, by BatchAnalysisEnd and by
        /// ChangeModeTransition.
        /// </summary>
        public event Action ReleaseTabTransitionLock = () => { };

        /// <summary>
        /// Raised only from BatchTabLockTransition.
        /// </summary>
        public event Action WaitingDataStart = () => { };

        // 解析完了イベント
        public event Action<AnalysisJob, bool, string> Complete = (sender, result, message)=> { };

        /// <summary>
        /// Holds WaitingJobList and ProcessedJobList. Load replaces the whole object, so references
        /// taken before a Load point to the old lists.
        /// </summary>
        BatchAnalysisSetting batchAnalysisSetting;

        /// <summary>
        /// Decides whether EndProcessOfJob starts the following job. It also picks Error over
        /// Aborted for a failed job. StopAvort and StopEnd clear it, and CancelStopAvort sets it
        /// again.
        /// </summary>
        bool isRunNextJob;

        /// <summary>
        /// True from Start until EndProcessingCommon. The Stop methods do nothing while it is
        /// false.
        /// </summary>
        bool isRunning;

        /// <summary>
        /// Set by stop requests and cleared after each job and by CancelStopAvort. Here it is only
        /// exposed through IsStopProcessing.
        /// </summary>
        bool isStopProcessing;

        /// <summary>
        /// Set by StopEnd and cleared in EndProcessingCommon.
        /// </summary>
        bool isStopForced;

        /// <summary>
        /// Set by StopNext so that the interrupted job is recorded as Skipped instead of Error. It
        /// is cleared after each job.
        /// </summary>
        bool isSkip;

        /// <summary>
        /// The status saved before a batch or auto run. ChangeSoftwareStatus restores it unless the
        /// split batch window is open.
        /// </summary>
        SoftwareStatus tempSoftwareStatus;

        /// <summary>
        /// Waiting jobs whose EntryMode equals the current mode. It is rebuilt at Start and after
        /// every job, and its first entry is the next job to run.
        /// </summary>
        List<AnalysisJob> currentAnalysisJobList;

        /// <summary>
        /// バッチ処理一覧スレッドの表示有無
        /// </summary>
        bool isMultipleBatchWindowOpen;

        //解析モード
        private AnalysisMode analysisMode = AnalysisMode.Manual;

        /// <summary>
        /// Leaves WriteLog as a no-op and both deep-image analyzers null.
        /// </summary>
        public BatchJobProvider() { }

        /// <summary>
        /// The same log action is shared with both deep-image analyzers.
        /// </summary>
        public BatchJobProvider(Action<object, ILogObject> logAction)
        {
            this.WriteLog = logAction;
            this.deepImageResponseProvider = new DeepImageResponseProvider(logAction);
            this.deepImageThresholdProvider = new DeepImageThresholdProvider(logAction);
        }

        /// <summary>
        /// Reads the application-wide status provider on every access.
        /// </summary>
        public SoftwareStatusProvider SoftwareStatusProvider
        {
            get
            {
                return AppProvider.Current.StatusProvider;
            }
        }

        public BatchAnalysisSetting BatchAnalysisSetting
        {
            get
            {
                return this.batchAnalysisSetting;
            }
            set
            {
                this.batchAnalysisSetting = value;
            }
        }

        /// <summary>
        /// Null when there is no account provider or nobody is logged in. Save returns false for
        /// null, so list changes made while logged out stay in memory only.
        /// </summary>
        internal string UserName
        {
            get
            {
                if(AppProvider.Current.AccountProvider == null || AppProvider.Current.AccountProvider.IsLogin == false)
                {
                    return null;
                }
                return AppProvider.Current.AccountProvider.Account.UserName;
            }
        }

        public AutoAnalysisProvider AutoAnalysisProvider
        {
            get
            {
                return AppProvider.Current.AutoAnalysisProvider;
            }
        }

        public bool IsRunNextJob
        {
            get
            {
                return isRunNextJob;
            }
        }

        public bool IsRunning
        {
            get
            {
                return isRunning;
            }
        }

        public bool IsStopProcessing
        {
            get
            {
                return isStopProcessing;
            }
        }

        public bool IsStopForced
        {
            get
            {
                return isStopForced;
            }
        }

        public bool IsSkip
        {
            get
            {
                return isSkip;
            }
        }

        public AnalysisMode AnalysisMode
        {
            get { return this.analysisMode; }
            // Assigning the current value does nothing. Any value other than Manual takes the auto
            // branch.
            set
            {
                if (this.analysisMode != value)
                {
                    this.analysisMode = value;
                    if (value == AnalysisMode.Manual)
                    {
                        // The lock is lifted before ChangeSoftwareStatus writes the saved status,
                        // the same unlock-write order Start uses.
                        SoftwareStatusProvider.IsLockStatus = false;
                        ChangeSoftwareStatus();
                        AutoAnalysisHalt();
                        ReleaseTabTransitionLock();
                    }
                    else
                    {
                        // Saved so the status can be restored when the batch ends or the mode
                        // returns to Manual.
                        this.tempSoftwareStatus = SoftwareStatusProvider.Status;
                        SoftwareStatusProvider.Status = SoftwareStatus.BatchPreparation;
                        SoftwareStatusProvider.IsLockStatus = true;
                        AutoAnalysisStart();
                    }
                    AnalysisModeChange(this.analysisMode);
                }
            }
        }

        public SoftwareStatus TempSoftwareStatus
        {
            get
            {
                return this.tempSoftwareStatus;
            }
            set
            {
                this.tempSoftwareStatus = value;
            }
        }

        public List<AnalysisJob> CurrentAnalysisJobList
        {
            get
            {
                return this.currentAnalysisJobList;
            }
            set
            {
                this.currentAnalysisJobList = value;
            }
        }

        public bool IsMultipleBatchWindowOpen
        {
            get
            {
                return isMultipleBatchWindowOpen;
            }
            set
            {
                isMultipleBatchWindowOpen = value;
            }
        }

        /// <summary>
        /// Raises halt, idle and start in that order without changing the mode.
        /// </summary>
        public void AutoAnalysisRestart()
        {
            AutoAnalysisHalt();
            ChangeMsgIdle();
            AutoAnalysisStart();
        }

        /// <summary>
        /// Reloads the list under the lock. The null job in the event means the whole list changed.
        /// </summary>
        public void Initialize()
        {
            lock (this.lockObject)
            {
                this.Load();
                ChangeListSetting(this.batchAnalysisSetting, null);
            }
        }

        /// <summary>
        /// Re-reads the job list after a login.
        /// </summary>
        public void AccountProvider_LoginEvent(Welbetor.LS.PFAnalysis.Model.AccountInfo obj)
        {
            this.Initialize();
        }

        public void AccountProvider_LogoutEvent()
        {
        }

        /// <summary>
        /// Drops the oldest processed jobs from the front until the count is within the limit; with
        /// a limit of 50 and 53 entries, the first three go. It takes no lock itself, and its
        /// callers Load and EndProcessOfJob run under lockObject.
        /// </summary>
        public void RemoveProcessedAnalysisJob()
        {
            while (this.BatchAnalysisSetting.ProcessedJobList.Count > this.BatchAnalysisSetting.BatchAnalysisParameter.MaxProcessedJobCount)
            {
                this.BatchAnalysisSetting.ProcessedJobList.RemoveAt(0);
            }
        }

        /// <summary>
        /// [解析|バッチ処理]一覧から指定したプロトコルパスの解析ジョブを削除する
        /// </summary>
        /// <param name="protocolPath">対象解析ジョブのプロトコルパス</param>
        public bool RemoveAnalysisJob(string protocolPath)
        {
            // Only jobs still Waiting or Data_Waiting can be removed. It returns true only for a
            // Data_Waiting job, whose removal also clears the auto-analysis waiting flag. The list
            // is saved even when no job matched.
            bool result = false;
            lock (this.lockObject)
            {
                AnalysisJob foundJob = this.batchAnalysisSetting.WaitingJobList.Find(x => x.ProtocolPath == protocolPath);
                if (foundJob != null)
                {
                    if (foundJob.Status == StatusMember.Waiting
                        || foundJob.Status == StatusMember.Data_Waiting)
                    {
                        try
                        {
                            Exception delEx;
                            // protocolPath is the job's private protocol copy, so deleting it
                            // leaves the user's original protocol untouched. If DeleteFile throws,
                            // the empty catch skips the removal and the job stays listed.
                            FileUtil.DeleteFile(protocolPath, out delEx);
                            this.batchAnalysisSetting.WaitingJobList.Remove(foundJob);
                            // Marks the detached job object itself as removed.
                            foundJob.IsRemove = true;
                            if (foundJob.Status == StatusMember.Data_Waiting)
                            {
                                result = true;
                                this.AutoAnalysisProvider.OnWaitingMeasurementDataFlag = false;
                            }
                        }
                        catch
                        {
                        }
                    }
                }
                this.Save(this.UserName);
                return result;
            }
        }

        /// <summary>
        /// Raises the list event while holding the lock, so the list is not changed by another path
        /// mid-notification.
        /// </summary>
        public void ChangeListSettingOut()
        {
            lock (this.lockObject)
            {
                this.ChangeListSetting(this.batchAnalysisSetting, null);
            }
        }

        /// <summary>
        /// Unlike waiting jobs, processed jobs are removed whatever their status.
        /// </summary>
        public void RemoveSelectedProcessedAnalysisJob(string protocolPath)
        {
            lock (this.lockObject)
            {
                AnalysisJob foundJob = this.batchAnalysisSetting.ProcessedJobList.Find(x => x.ProtocolPath == protocolPath);
                if (foundJob != null)
                {                    
                    try
                    {
                        Exception delEx;
                        FileUtil.DeleteFile(protocolPath, out delEx);
                        this.batchAnalysisSetting.ProcessedJobList.Remove(foundJob);
                        foundJob.IsRemove = true;
                    }
                    catch
                    {
                    }
                }
                this.Save(this.UserName);
            }
        }

        /// <summary>
        /// [解析|バッチ処理]一覧の末尾に解析ジョブを追加する
        /// </summary>
        /// <param name="protocolPath">対象解析ジョブのプロトコルパス</param>
        /// <param name="suffix">接尾辞名</param>
        /// <param name="measurementPath">測定データフォルダ</param>
        /// <param name="networkNode">ネットワークノード</param>
        /// <param name="isResetRange">演算対象範囲の再設定有無</param>
        /// <param name="entryMode">演算モードの種類</param>
        public void AddAnalysisJob(string protocolPath, string suffix, string measurementPath,
            NetworkNode networkNode, bool isResetRange, AnalysisMode entryMode)
        {
            lock (this.lockObject)
            {
                // The current login name is stored in the job. When it is null the job is still
                // queued but not saved.
                this.AddAnalysisJob_Main(protocolPath, suffix, measurementPath, networkNode, this.UserName, isResetRange, entryMode);
            }
        }
        
        //リアル解析結果をバッチ解析をするときは、ロックを入れる。
        public void AddAnalysisJob(ProtocolProvider editProtocol, string protocolName, string suffix, string measurementPath, NetworkNode networkNode = null)
        {
            // Writes the edited protocol to the user protocol folder as protocolName.ptl,
            // replacing any file with that name. It is then queued in manual mode without
            // resetting the range.
            lock (this.lockObject)
            {
                string tempPath = Path.Combine(FolderUtil.UserProtocol, protocolName + ".ptl");
                Exception error = null;
                // The save uses the protocol's own account name, while the queued job gets this
                // provider's UserName.
                ProtocolProvider.Save(tempPath, editProtocol.Source, editProtocol.AccountProvider.Account.UserName, out error);
                this.AddAnalysisJob_Main(tempPath, suffix, measurementPath, networkNode, this.UserName, false, AnalysisMode.Manual);
            }
        }

        /// <summary>
        /// [解析|バッチ処理]一覧の末尾に解析ジョブを追加する
        /// </summary>
        /// <param name="protocolPath">対象解析ジョブのプロトコルパス</param>
        /// <param name="suffix">接尾辞名</param>
        /// <param name="measurementPath">測定データフォルダ</param>
        /// <param name="networkNode">ネットワークノード</param>
        /// <param name="isResetRange">演算対象範囲の再設定有無</param>
        /// <param name="entryMode">演算モードの種類</param>
        private void AddAnalysisJob_Main(string protocolPath, string suffix, string measurementPath,
            NetworkNode networkNode, string userName, bool isResetRange, AnalysisMode entryMode)
        {
            // Callers hold lockObject.
            AnalysisJob job = new AnalysisJob();
            string protocolName = Path.GetFileNameWithoutExtension(protocolPath);
            string guid = System.Guid.NewGuid().ToString();            
            // Each job gets its own copy, for example Cells.ptl becomes Cells_ plus a new GUID
            // plus .ptl in the batch protocol folder. Later edits to the source do not affect
            // queued jobs, and the copy can be deleted when the job ends.
            string copyProtocol = Path.Combine(FolderUtil.UserBatchJobProtocol, protocolName + "_" + guid) + ".ptl";
            AnalysisProtocol.Load(protocolPath, null, false).Save(copyProtocol);
            job.ProtocolPath = copyProtocol;
            job.ProtocolName = protocolName;
            // A null suffix becomes an empty string, so StartAnalysis always receives a string.
            job.Suffix = (suffix == null) ? "" : suffix;
            job.MeasurementPath = measurementPath;
            job.Status = StatusMember.Waiting;
            job.EntryTime = DateTimeOffset.Now;
            job.UserName = userName;
            job.IsResetRange = isResetRange;
            job.EntryMode = entryMode;
            // Without a node the job keeps its default NetworkNode.
            if (networkNode != null)
            {
                job.NetworkNode = networkNode;
            }
            // Appended at the end. Start and EndProcessOfJob always take the first matching entry,
            // so jobs of one mode run in the order they were added.
            this.BatchAnalysisSetting.WaitingJobList.Add(job);
            this.Save(userName);
        }

        /// <summary>
        /// バッチ処理登録内容を保存
        /// </summary>
        public bool Save(string userName)
        {
            // A null user writes nothing and returns false. EndProcessOfJob uses that false to
            // keep the job's protocol copy.
            if(userName == null)
            {
                return false;
            }
            string path = Path.Combine(FolderUtil.UserSettingFolder, "BatchJobList.xml");
            this.batchAnalysisSetting.Save(path, userName);
            return true;
        }

        /// <summary>
        /// バッチ処理登録内容を読み込み
        /// </summary>
        public void Load()
        {
            // Restores the list after a restart. Jobs caught mid-run (Analyzing, Data_Waiting,
            // WaitForStart) go back to Waiting to be run again, and any other non-Waiting status
            // moves the job to the processed list.
            string path = Path.Combine(FolderUtil.UserSettingFolder, "BatchJobList.xml");
            this.batchAnalysisSetting = BatchAnalysisSetting.Load(path);
            // Iterates over a snapshot because the loop removes entries from the live list.
            foreach (AnalysisJob job in this.batchAnalysisSetting.WaitingJobList.ToList())
            {
                if (job.Status != StatusMember.Waiting)
                {
                    if (job.Status == StatusMember.Analyzing
                        || job.Status == StatusMember.Data_Waiting
                        || job.Status == StatusMember.WaitForStart)
                    {
                        int idx = this.batchAnalysisSetting.WaitingJobList.IndexOf(job);
                        this.batchAnalysisSetting.WaitingJobList[idx].Status = StatusMember.Waiting;
                    }
                    else
                    {
                        this.batchAnalysisSetting.WaitingJobList.Remove(job);
                        this.batchAnalysisSetting.ProcessedJobList.Add(job);
                    }
                }
            }
            // Trims and then saves the normalized list; the save is skipped when nobody is logged
            // in.
            this.RemoveProcessedAnalysisJob();

            this.Save(this.UserName);

            // Collects the protocol copies still needed by waiting jobs so the unreferenced copies
            // can be deleted.
            List<string> watchingProtocolList = new List<string>();

            foreach (AnalysisJob job in this.batchAnalysisSetting.WaitingJobList) 
            {
                watchingProtocolList.Add(job.ProtocolPath);
            }

            string[] fileNames= Directory.GetFiles(FolderUtil.UserBatchJobProtocol, "*.ptl");
            foreach(string fileName in fileNames)
            {
                // The match is an exact string comparison, so a stored path written in a different
                // form from GetFiles' result counts as unreferenced and is deleted.
                if(!watchingProtocolList.Contains(fileName))
                {
                    try
                    {
                        Exception delEx;
                        FileUtil.DeleteFile(fileName, out delEx);
                    }
                    catch
                    {
                    }
                }
            }
        }

        /// <summary>
        /// バッチ解析開始
        /// </summary>
        public void Start()
        {
            // Handlers are attached on every call and detached only by EndProcessingCommon. Start
            // must therefore follow an end of the previous run, or each event would reach the
            // handlers twice.
            this.analysisJobProvider.Complete += Analyzer_Complete;
            this.analysisJobProvider.Started += GetStartTime;
            analysisJobProvider.ProgressChange += this.Progress_Change;
            this.deepImageResponseProvider.Complete += Analyzer_Complete;
            this.deepImageResponseProvider.Started += this.GetStartTime;
            this.deepImageResponseProvider.SecondAnalysisStarted += this.DeepImageResponseProvider_SecondAnalysisStarted;
            this.deepImageResponseProvider.ProgressChange += this.Progress_Change;
            this.deepImageThresholdProvider.Complete += Analyzer_Complete;
            this.deepImageThresholdProvider.Started += this.GetStartTime;
            deepImageThresholdProvider.ProgressChange += this.Progress_Change;
            // Resets all run flags for a fresh batch.
            this.isRunNextJob = true;
            this.isRunning = true;
            this.isSkip = false;
            this.isStopProcessing = false;
            this.isStopForced = false;
            // In manual mode the current status is saved here. In auto mode the AnalysisMode
            // setter already saved it when the mode changed.
            if (this.analysisMode == AnalysisMode.Manual)
            {
                this.TempSoftwareStatus = SoftwareStatusProvider.Status;
                this.BatchAnalysisStart();
            }
            // The status is unlocked so it can be set to Batch, then locked again for the run.
            if (this.SoftwareStatusProvider.IsLockStatus)
            {
                this.SoftwareStatusProvider.IsLockStatus = false;
            }
            this.SoftwareStatusProvider.Status = SoftwareStatus.Batch;
            SoftwareStatusProvider.IsLockStatus = true;
            lock (this.lockObject)
            {
                //モードに違いがあるJobは処理しない
                this.currentAnalysisJobList = this.batchAnalysisSetting.WaitingJobList.FindAll(job => job.EntryMode == this.AnalysisMode);
                // With no matching job, EndProcessing runs at once and undoes the setup above.
                if (this.currentAnalysisJobList.Count > 0)
                {
                    // The first job runs on a worker, so Start returns without waiting for it.
                    this.StartAnalysisJob(this.currentAnalysisJobList[0]);
                }
                else
                {
                    this.EndProcessing();
                }
            }
        }

        /// <summary>
        /// 次のJobへ移行
        /// </summary>
        public void StopNext()
        {
            // Interrupts only the current job. isRunNextJob is untouched, so the batch goes on
            // with the next job, and the interrupted job is recorded as Skipped if it reports
            // failure.
            if (this.isRunning)
            {
                this.isSkip = true;
                this.isStopProcessing = true;
                this.runningProvider.Stop();
            }
        }

        /// <summary>
        /// 未処理Jobの再計算をやめる
        /// </summary>
        public void StopAvort()
        {
            // Does not interrupt the current job. The batch ends once that job completes, and a
            // failed result is recorded as Aborted.
            if (this.isRunning)
            {
                this.isRunNextJob = false;
                this.isStopProcessing = true;
            }
        }

        /// <summary>
        /// 停止指示をキャンセル
        /// </summary>
        public void CancelStopAvort()
        {
            // Only helps if the current job has not yet completed, because EndProcessOfJob reads
            // isRunNextJob when choosing the next job.
            if (this.isRunning)
            {
                this.isRunNextJob = true;
                this.isStopProcessing = false;
            }
        }

        /// <summary>
        /// 強制停止
        /// </summary>
        public void StopEnd()
        {
            // Interrupts the current job and starts no further jobs. A failed result becomes
            // Aborted unless a skip request was already pending.
            if (this.isRunning)
            {
                this.isRunNextJob = false;
                this.isStopProcessing = true;
                this.isStopForced = true;
                this.runningProvider.Stop();
            }
        }

        private void StartAnalysisJob(AnalysisJob job)
        {
            this.SelectRunningProvider(job);
            // A new worker is made for each job. The job is wrapped in an array and unwrapped in
            // Woker_DoWork.
            worker = new BackgroundWorker();
            this.worker.DoWork += this.Woker_DoWork;
            this.worker.RunWorkerCompleted += this.Woker_RunWorkerCompleted;
            this.worker.RunWorkerAsync(new[] { job });
        }

        /// <summary>
        /// 演算の実行を行うAnalysisJobProviderのインスタンスを決定する。
        /// </summary>
        /// <param name="job"></param>
        private void SelectRunningProvider(AnalysisJob job)
        {
            // The protocol's pre-processing chooses the analyzer. Only valid entries count, and
            // a response step wins over a threshold step when both are present.
            PreProcessList preProcessList = AnalysisProtocol.Load(job.ProtocolPath, null, false).PreProcessList;
            //演算前処理がない場合
            if (preProcessList == null || preProcessList.Count == 0)
            {
                // With no pre-processing the default analyzer runs.
                this.runningProvider = this.analysisJobProvider;
            }
            //演算前処理に、コメントフィルターがある場合
            else if (preProcessList.Any(pre => (pre.IsValid && pre.ProcessType == PreProcessType.DeepImageResponse)))
            {
                this.runningProvider = this.deepImageResponseProvider;
            }
            //演算前処理に、ピーク除去がある場合
            else if (preProcessList.Any(pre => (pre.IsValid && pre.ProcessType == PreProcessType.DeepImageThreshold)))
            {
                this.runningProvider = this.deepImageThresholdProvider;
            }
            //それ以外
            else
            {
                this.runningProvider = this.analysisJobProvider;
            }
        }

        /// <summary>
        /// Holds lockObject for the whole start, including InitJob. A completion event from another
        /// thread waits until the start returns, while one raised on this thread re-enters the
        /// lock. The stored result is not read by the completed handler.
        /// </summary>
        private void Woker_DoWork(object sender, DoWorkEventArgs e)
        {
            lock (this.lockObject)
            {
                AnalysisJob job = (e.Argument as object[])[0] as AnalysisJob;
                StatusMember status = this.StartAnalysisJob_Main(job);
                e.Result = status;
            }
        }

        /// <summary>
        /// The handlers are detached so that the finished worker holds no reference to this
        /// provider. A new worker is made for each job, and a job that fails at its start makes
        /// the next one before its own worker completes, so only the sender is released.
        /// </summary>
        private void Woker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            BackgroundWorker done = (BackgroundWorker)sender;
            done.DoWork -= this.Woker_DoWork;
            done.RunWorkerCompleted -= this.Woker_RunWorkerCompleted;
            System.Threading.Interlocked.CompareExchange(ref this.worker, null, done);
        }

        /// <summary>
        /// 解析ジョブを実行します。
        /// </summary>
        private StatusMember StartAnalysisJob_Main(AnalysisJob job)
        {
            bool initResult = false;
            // Set before initialization so that any handler fired during InitJob, or the direct
            // Analyzer_Complete calls below, finds this job in Tag.
            this.runningProvider.Tag = job;
            try
            {
                initResult = this.LoadAutoAnalysisItem(job);
            }
            catch (Exception exp)
            {
                // Both times are stamped so the failed job shows a start and end in the processed
                // list.
                job.AnalysisStart = DateTime.Now;
                job.AnalysisEnd = DateTime.Now;
                this.WriteLog(this, new TraceLog(exp.ToString()));
                initResult = false;
            }
            if (initResult)
            {
                // Missing measurement data is not an error here. The analyzer is never started,
                // and the job keeps the WaitForMeasureData status; its completion hands the job
                // to the measurement data watcher.
                if (job.Status == StatusMember.Data_Waiting)
                {
                    this.ChangeListSetting(this.batchAnalysisSetting, null);
                    this.Analyzer_Complete(this.runningProvider, false, AnalysisJobProvider.Mode.Normal, null);
                    return job.Status;
                }
                // Marks the gap between initialization and StartAnalysis. Load turns this status
                // back into Waiting if the application stops here.
                this.ChangeJobStatus(job, StatusMember.WaitForStart);
                this.ChangeListSetting(this.batchAnalysisSetting, null);
                try
                {
                    // The outcome arrives later through the Complete, Started and ProgressChange
                    // handlers attached in Start.
                    this.runningProvider.StartAnalysis(job.Suffix);
                }
                catch (Exception excep)
                {
                    // The start time set when initialization began is kept, and only the end time
                    // is refreshed.
                    if (job.AnalysisStart == null || job.AnalysisStart == default(DateTimeOffset))
                    {
                        job.AnalysisStart = DateTime.Now;
                    }
                    job.AnalysisEnd = DateTime.Now;
                    this.WriteLog(this, new TraceLog(excep.ToString()));
                    // Setting Error first sends Analyzer_Complete down its branch that uses the
                    // current clock. EndProcessOfJob then replaces Error with Skipped, Error or
                    // Aborted according to the flags.
                    this.ChangeJobStatusError(job);
                    this.Analyzer_Complete(this.runningProvider, false, AnalysisJobProvider.Mode.Normal, excep.ToString());
                }
            }
            else
            {
                // Reached when InitJob returned false or initialization threw.
                this.ChangeJobStatusError(job);
                this.Analyzer_Complete(this.runningProvider, false, AnalysisJobProvider.Mode.Normal, "Initialize Error");
            }
            return job.Status;
        }

        /// <summary>
        /// 解析ジョブの処理状況をエラー終了に変更
        /// </summary>
        private void ChangeJobStatusError(AnalysisJob job)
        {
            this.ChangeJobStatus(job, StatusMember.Error);
            this.ChangeListSetting(this.batchAnalysisSetting, null);
        }

        /// <summary>
        /// 解析ジョブを初期化して実行準備を行います。測定データが見つからない場合には自動解析待機対象として次回のポーリングを待ちます。
        /// </summary>
        private bool LoadAutoAnalysisItem(AnalysisJob job)
        {
            // When the folder exists, the result is the analyzer's InitJob result, and any
            // exception from it reaches the catch in StartAnalysisJob_Main. When the folder is
            // missing, true is returned with the job set to Data_Waiting.
            if (Directory.Exists(job.MeasurementPath))
            {
                job.AnalysisStart = DateTime.Now;
                ChangeJobStatus(job, StatusMember.Analyzing);
                ChangeListSetting(this.batchAnalysisSetting, null);
                return this.runningProvider.InitJob(job.MeasurementPath, job.ProtocolPath, job.IsResetRange);
            }
            else
            {
                // 測定データフォルダが存在しない場合は測定待ちへと移動する
                this.ChangeJobStatus(job, StatusMember.Data_Waiting);
                return true; // warningレベル相当
            }
        }
        
        /// <summary>
        /// 指定された解析ジョブの処理状況を変更
        /// </summary>
        private void ChangeJobStatus(AnalysisJob job, StatusMember status)
        {
            // Assigning the same status raises no event.
            if(job.Status != status)
            {
                job.Status = status;
                this.AnalysisStatusChange(job);
            }
        }

        /// <summary>
        /// 各アナライザーの解析終了イベントハンドラ
        /// </summary>
        private void Analyzer_Complete(AnalysisJobProvider sender, bool result, AnalysisJobProvider.Mode mode, string message)
        {
            // Routes the completion by the job's status. Error and Analyzing use the current clock
            // and always pass a failed result. Data_Waiting hands the job to auto analysis and
            // ends the batch without filing it. Every other status uses the analyzer's own times
            // and reported result.
            lock (this.lockObject)
            {
                AnalysisJob job = sender.Tag as AnalysisJob;
                switch (job.Status)
                {
                    case StatusMember.Error:
                    case StatusMember.Analyzing:
                        if (job.AnalysisStart == null || job.AnalysisStart == default(DateTimeOffset))
                        {
                            job.AnalysisStart = DateTime.Now;
                        }
                        job.AnalysisEnd = DateTime.Now;
                        this.EndProcessOfJob(job, false, message);
                        break;
                    case StatusMember.Data_Waiting:
                        // The job stays in the waiting list. Only the common teardown runs here,
                        // so the software status is not restored and the tab lock is not released.
                        AutoAnalysisProvider.OnWaitingMeasurementData_BeginAsyncWork(job);
                        this.EndProcessingCommon();
                        break;
                    default:
                        // Normally GetStartTime has already set the start, so this only fills a
                        // missing value.
                        if (job.AnalysisStart == null)
                        {
                            job.AnalysisStart = sender.StartAnalysisTime;
                        }
                        job.AnalysisEnd = sender.EndAnalysisTime;
                        this.EndProcessOfJob(job, result, message);
                        break;
                }
            }
        }

        /// <summary>
        /// 解析ジョブ終了処理実行
        /// </summary>
        private void EndProcessOfJob(AnalysisJob job, bool result, string message)
        {
            // Status precedence: success is Completed whatever the flags. A failure is Skipped
            // after StopNext, Error while the batch continues, and Aborted after StopAvort or
            // StopEnd.
            if (result)
            {
                this.ChangeJobStatus(job, StatusMember.Completed);
            }
            else
            {
                if (this.isSkip)
                {
                    this.ChangeJobStatus(job, StatusMember.Skipped);
                }
                else if (this.isRunNextJob)
                {
                    this.ChangeJobStatus(job, StatusMember.Error);
                }
                else
                {
                    this.ChangeJobStatus(job, StatusMember.Aborted);
                }
            }

            // Moves the job from waiting to processed, trims the history, notifies and saves.
            this.currentAnalysisJobList.Remove(job);
            this.BatchAnalysisSetting.WaitingJobList.Remove(job);
            this.BatchAnalysisSetting.ProcessedJobList.Add(job);
            this.RemoveProcessedAnalysisJob();
            this.ChangeListSetting(this.batchAnalysisSetting, null);
            bool  saveResult = this.Save(this.UserName);
            try
            {
                // The protocol copy is deleted only after a successful save. When the save is
                // skipped, the copy stays until the next Load removes unreferenced copies.
                if (saveResult)
                {
                    Exception delEx;
                    FileUtil.DeleteFile(job.ProtocolPath, out delEx);
                }
            }
            catch
            {
            }
            // The per-job flags are cleared before Complete, so listeners already see the next
            // job's state.
            this.isStopProcessing = false;
            this.isSkip = false;
            this.Complete(job, result, message);

            //モードに違いがあるJobは処理しない
            this.currentAnalysisJobList = this.batchAnalysisSetting.WaitingJobList.FindAll(x => x.EntryMode == this.AnalysisMode);
            if (this.isRunNextJob && this.currentAnalysisJobList.Count > 0)
            {
                this.StartAnalysisJob(this.currentAnalysisJobList[0]);
            }
            else
            {
                this.EndProcessing();
            }
        }

        /// <summary>
        /// 一連バッチ解析処理を終了扱いとする
        /// </summary>
        private void EndProcessing()
        {
            // In auto mode the mode returns to Manual first, with all the setter's side effects,
            // before the common teardown and status restore.
            if (this.AnalysisMode == AnalysisMode.Auto)
            {
                this.ChangeAnalysisModeToManual();
            }
            this.EndProcessingCommon();
            this.ChangeSoftwareStatus();
            this.ReleaseTabTransitionLock();
        }

        /// <summary>
        /// バッチ処理モードから手動演算モードへ終了処理する。
        /// </summary>
        private void ChangeAnalysisModeToManual()
        {
            // The setter restores the status and raises its events. The notice then receives the
            // last job held in the analyzer's Tag, or null if no analyzer was ever chosen.
            this.AnalysisMode = AnalysisMode.Manual;
            this.AutoAnalysisProvider.No2008AutoAnalysisModeCancelNoticeExe(runningProvider != null ? runningProvider.Tag as AnalysisJob : null, StatusMember.Completed);
            this.ChangeMsgIdle();
        }

        /// <summary>
        /// 一連バッチ解析処理を終了扱いとするための共通終了処理
        /// </summary>
        private void EndProcessingCommon()
        {
            // Clears the run flags, detaches every handler Start attached and unlocks the status
            // without changing its value.
            this.isRunNextJob = false;
            this.isStopForced = false;
            this.isRunning = false;
            this.analysisJobProvider.Complete -= this.Analyzer_Complete;
            this.analysisJobProvider.Started -= this.GetStartTime;
            this.analysisJobProvider.ProgressChange -= this.Progress_Change;
            this.deepImageResponseProvider.Complete -= this.Analyzer_Complete;
            this.deepImageResponseProvider.Started -= this.GetStartTime;
            this.deepImageResponseProvider.SecondAnalysisStarted -= this.DeepImageResponseProvider_SecondAnalysisStarted;
            this.deepImageResponseProvider.ProgressChange -= this.Progress_Change;
            this.deepImageThresholdProvider.Complete -= this.Analyzer_Complete;
            this.deepImageThresholdProvider.Started -= this.GetStartTime;
            this.deepImageThresholdProvider.ProgressChange -= this.Progress_Change;
            this.SoftwareStatusProvider.IsLockStatus = false;            
        }
        
        /// <summary>
        /// バッチ解析を再開する。
        /// </summary>
        public void BatchAnalysisRestart()
        {
            // Tears down first so the handlers attached again by Start are present only once.
            this.BatchRestartEndCommon();
            this.Start();
        }

        /// <summary>
        /// バッチ解析を終了する。
        /// </summary>
        public void BatchAnalysisEnd()
        {
            // Ends the batch and releases the tab lock without starting new jobs.
            this.BatchRestartEndCommon();
            this.ReleaseTabTransitionLock();
        }

        /// <summary>
        /// バッチ解析を再開又は終了するときの共通処理
        /// </summary>
        private void BatchRestartEndCommon()
        {
            this.EndProcessingCommon();
            this.ChangeSoftwareStatus();
        }

        /// <summary>
        /// ソフトウェアステータスを切り替えます。
        /// </summary>
        private void ChangeSoftwareStatus()
        {
            // The split page takes priority over restoring the saved status.
            if (this.IsMultipleBatchWindowOpen)
            {
                this.SoftwareStatusProvider.Status = SoftwareStatus.SplitPage;
            }
            else
            {
                this.SoftwareStatusProvider.Status = this.TempSoftwareStatus;
            }
        }
        /// <summary>
        /// Raises WaitingDataStart only.
        /// </summary>
        public void BatchTabLockTransition()
        {
            this.WaitingDataStart();
        }

        /// <summary>
        /// Adapts the analyzer event to the job stored in its Tag.
        /// </summary>
        private void Progress_Change(AnalysisJobProvider sender, int? arg1, int? arg2, string message)
        {
            var job = sender.Tag as AnalysisJob;
            this.Progress_Change(job, arg1, arg2, message);
        }

        /// <summary>
        /// A missing current value counts as 0, and a missing or non-positive maximum gives 0. The
        /// percentage uses integer division: 37 of 120 gives 3700 / 120 = 30. The result is clamped
        /// to 0..100, so a current value above the maximum shows 100.
        /// </summary>
        private void Progress_Change(AnalysisJob job, int? arg1, int? arg2, string message)
        {
            int now = 0;
            int max = -1;
            if (arg1.HasValue)
            {
                now = arg1.Value;
            }
            if (arg2.HasValue)
            {
                max = arg2.Value;
            }
            decimal progress = max > 0 ? (decimal)Math.Floor((double)(now * 100 / max)) : 0;
            job.Progress = progress > 100 ? 100 : (progress < 0 ? 0 : progress);
            this.ChangeProgress(this.batchAnalysisSetting, job);
        }

        /// <summary>
        /// アナライザーの解析開始イベントハンドラ
        /// </summary>
        private void GetStartTime(AnalysisJobProvider sender, string outputPath)
        {
            // Records the analyzer's own start time and output folder, then raises ChangeProgress
            // so the list shows them.
            AnalysisJob job = sender.Tag as AnalysisJob;
            job.AnalysisStart = sender.StartAnalysisTime;
            job.AnalysisPath = outputPath;
            this.ChangeProgress(this.batchAnalysisSetting, job);
        }

        /// <summary>
        /// ディープイメージ応答演算の2回目演算開始イベントハンドラ
        /// </summary>
        private void DeepImageResponseProvider_SecondAnalysisStarted(DeepImageResponseProvider sender, string secondAnalysisPath)
        {
            // The second pass replaces the output folder. No progress event is raised here.
            var job = sender.Tag as AnalysisJob;
            job.AnalysisPath = secondAnalysisPath;
        }

        /// <summary>
        /// [解析|バッチ処理]ページの解析モードが変更された時の処理を行います。
        /// </summary>
        public void ChangeModeTransition()
        {
            // Raises the mode event again with the unchanged mode, then releases the tab lock.
            this.AnalysisModeChange(this.analysisMode);
            this.ReleaseTabTransitionLock();
        }

        /// <summary>
        /// 測定待ちFolderのネットワーク情報を取得します。
        /// </summary>
        /// <returns>測定待ちFolder情報</returns>
        public NetworkingSetting GetNetworkSettings()
        {
            // Asks auto analysis for the settings of its own network node.
            return this.AutoAnalysisProvider.GetNetworkSettings(this.AutoAnalysisProvider.GetNetworkNode());
        }

        #region IDisposable メンバ
        /// <summary>
        /// Clears the waiting-data flag and, if a batch is running, requests a forced stop. StopEnd
        /// only requests it, so the job's completion still passes through Analyzer_Complete.
        /// </summary>
        public void Dispose()
        {
            if (this.AutoAnalysisProvider != null)
            {
                this.AutoAnalysisProvider.OnWaitingMeasurementDataFlag = false;
            }
            if (this.isRunning)
            {
                this.StopEnd();
            }
        }
        #endregion
    }
}
