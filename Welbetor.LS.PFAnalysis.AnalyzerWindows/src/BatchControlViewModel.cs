/*
 * Mirrors the provider's batch-analysis setting as two bindable job lists, one of waiting jobs and
 * one of processed jobs, and offers commands that remove jobs from them. Initialize subscribes to
 * BatchJobProvider's ChangeListSetting and ChangeProgress events and gives AutoAnalysisProvider
 * two callbacks for the mode-switch windows; Dispose removes the two event handlers again. A list
 * change rebuilds both lists under lockObject, while a progress change patches one waiting job.
 * Each delete command confirms with the user, removes jobs through the provider and calls
 * ChangeListSettingOut; then, depending on the current analysis mode and the entry modes of the
 * removed jobs, it triggers a mode transition, a restart or the end of batch analysis.
 */
using GalaSoft.MvvmLight.CommandWpf;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using Welbetor.LS.PF.ControlLibrary;
using Welbetor.LS.PFAnalysis.AnalyzerWindows.ViewModels;
using Welbetor.LS.PFAnalysis.Model;
using Welbetor.LS.PFAnalysis.Provider;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    /// <summary>
    /// Implements IDisposable so that the provider event handlers attached in Initialize can be
    /// detached when the view goes away.
    /// </summary>
    public class BatchControlViewModel : ViewModelBase, IDisposable
    {
        #region--property--
        /// <summary>
        /// BatchAnalysisProviderを取得する 
        /// </summary>
        public BatchJobProvider BatchJobProvider
        {
            // Reads AppProvider.Current on every access instead of caching a reference, so
            // commands and handlers always act on whatever provider instance is current at that
            // moment.
            get { return AppProvider.Current.BatchJobProvider; }
        }

        /// <summary>
        /// AutoAnalysisProviderを取得する
        /// </summary>
        public AutoAnalysisProvider AutoAnalysisProvider
        {
            get { return AppProvider.Current.AutoAnalysisProvider; }
        }

        /// <summary>
        /// StatusProviderを取得する
        /// </summary>
        public SoftwareStatusProvider StatusProvider
        {
            get { return AppProvider.Current.StatusProvider; }
        }

        /// <summary>
        /// 1次元の解析順リストを取得／設定する
        /// </summary>
        public BatchJobListViewModel BatchJobViewModelList
        {
            // ChangeBatchJobViewModelList_Main clears and refills this instance in place rather
            // than replacing it, so bindings made to it stay attached across rebuilds.
            get { return batchJobViewModelList; }
            set { batchJobViewModelList = value; }
        }

        /// <summary>
        /// 1次元の処理済みリストを取得／設定する
        /// </summary>
        public BatchJobListViewModel ProcessedBatchJobViewModelList
        {
            get { return processedBatchJobViewModelList; }
            set { processedBatchJobViewModelList = value; }
        }

        /// <summary>
        /// 計測データを開く処理を取得／設定する
        /// </summary>
        /// <remarks>
        /// 引数は計測データフォルダのパス, 処理済みデータフォルダのパス
        /// </remarks>
        public Func<string, string, bool> OpenMeasurementDataAction
        {
            get
            {
                return this.openMeasurementDataAction;
            }
            set
            {
                this.openMeasurementDataAction = value;
                // Raised so that a view bound to this property picks up the replacement delegate.
                this.RaisePropertyChanged("OpenMeasurementDataAction");
            }
        }

        /// <summary>
        /// 計測データ及びプロトコルを開く処理を取得／設定する
        /// </summary>
        /// <remarks>
        /// 引数は計測データフォルダのパス, 処理済みデータフォルダのパス, レンジ情報をリセットするか
        /// </remarks>
        public Action<string, string, bool> OpenMeasurementDataAndProtocolAction
        {
            get
            {
                return this.openMeasurementDataAndProtocolAction;
            }
            set
            {
                this.openMeasurementDataAndProtocolAction = value;
                this.RaisePropertyChanged("OpenMeasurementDataAndProtocolAction");
            }
        }

        /// <summary>
        /// 選択アイテムの解析ジョブ削除コマンドを取得
        /// </summary>
        public ICommand DeleteJobCommand
        {
            get
            {
                // Built lazily on the first get and cached in the field, so every binding shares
                // one command instance.
                return this.deleteJobCommand
                    ?? (this.deleteJobCommand = new RelayCommand(() =>
                    {
                        StringBuilder sb = new StringBuilder();
                        sb.AppendLine("Would you like to delete this job?");

                        // Only a Yes answer proceeds; No closes the box without touching any job.
                        if (MessageBox.Show(ViewModelBase.GetTargetWindow(this), sb.ToString(), AppProvider.Current.SoftwareName, MessageBoxButton.YesNo) == MessageBoxResult.Yes)
                        {
                            // Index 0 ends up true when at least one removed job had Manual entry
                            // mode, and index 1 when at least one removed job had any other entry
                            // mode.
                            bool[] isDelet = new bool[2]; // 処理リストならif (isDelet[0] == true), 解析リストならif (isDelet[1])
                            // Iterates a snapshot, so the loop is not disturbed if the live list
                            // is cleared and refilled while jobs are being removed.
                            foreach (BatchJobViewModel vm in this.batchJobViewModelList.ToList())
                            {
                                // Because && short-circuits, RemoveAnalysisJob is called only for
                                // selected rows, and a flag is set only when the provider reports
                                // a successful removal.
                                if (vm.IsSelected && BatchJobProvider.RemoveAnalysisJob(vm.ProtocolPath))
                                {
                                    if (vm.EntryMode == AnalysisMode.Manual)
                                    {
                                        isDelet[0] = true;
                                    }
                                    else
                                    {
                                        isDelet[1] = true;
                                    }
                                }
                            }

                            // Called once after all removals rather than once per job.
                            BatchJobProvider.ChangeListSettingOut();

                            if (BatchJobProvider.AnalysisMode == AnalysisMode.Auto)
                            {
                                // In Auto mode, once no Auto-entry job is left waiting,
                                // ChangeModeTransition runs; the mode is read again below, so the
                                // next branch sees the mode as it stands after any transition.
                                if (BatchJobProvider.BatchAnalysisSetting.WaitingJobList.FindAll(x => x.EntryMode == AnalysisMode.Auto).Count == 0)
                                {
                                    BatchJobProvider.ChangeModeTransition();
                                }
                            }

                            //自動解析期間中に手動解析での削除であれば、AutoAnalysisRestartを呼び出して
                            //解析系リスト全体を読み込み直し、未解析項目をスキャンする。
                            if (BatchJobProvider.AnalysisMode == AnalysisMode.Auto && isDelet[1])
                            {
                                BatchJobProvider.AutoAnalysisRestart();
                            }
                            else if (BatchJobProvider.AnalysisMode == AnalysisMode.Manual && isDelet[0])
                            {
                                // Example: in Manual mode, deleting one of three waiting manual
                                // jobs leaves two, so BatchAnalysisRestart runs; deleting the last
                                // one leaves zero, so BatchAnalysisEnd runs instead.
                                if (BatchJobProvider.BatchAnalysisSetting.WaitingJobList.FindAll(x => x.EntryMode == AnalysisMode.Manual).Count != 0)
                                {
                                    BatchJobProvider.BatchAnalysisRestart();
                                }
                                else
                                {
                                    BatchJobProvider.BatchAnalysisEnd();
                                }
                            }
                        }
                    }, () =>
                    {
                        // Only the first selected item decides; later selections are not checked,
                        // so a mixed selection is enabled whenever the first selected job is
                        // waiting, or waiting for its measurement data.
                        foreach (BatchJobViewModel vm in this.batchJobViewModelList)
                        {
                            if (vm.IsSelected)
                            {
                                // An Analyzing job can therefore never be deleted through this
                                // command.
                                return vm.JobStatus == StatusMember.Waiting || vm.JobStatus == StatusMember.Data_Waiting;
                            }
                        }
                        // With nothing selected, the command is disabled.
                        return false;
                    }));
            }
        }

        /// <summary>
        /// 全ての解析ジョブ削除コマンドを取得
        /// </summary>
        public ICommand ClearListCommand
        {
            get
            {
                return this.clearListCommand
                    ?? (this.clearListCommand = new RelayCommand(() =>
                    {
                        StringBuilder sb = new StringBuilder();
                        sb.AppendLine("Would you like to clear all jobs?");

                        if (MessageBox.Show(ViewModelBase.GetTargetWindow(this), sb.ToString(), AppProvider.Current.SoftwareName, MessageBoxButton.YesNo) == MessageBoxResult.Yes)
                        {
                            bool[] isDelet = new bool[2]; // 処理リストならif (isDelet[0] == true), 解析リストならif (isDelet[1])
                           // Only jobs waiting (or waiting for data) are removed, so an analyzing job stays
                           // in the list.
                           foreach (BatchJobViewModel vm in this.batchJobViewModelList.ToList())
                            {
                                if (vm.JobStatus == StatusMember.Waiting || vm.JobStatus == StatusMember.Data_Waiting)
                                {
                                    // Removal is attempted only for jobs that passed the status
                                    // filter, and a flag is set only when the provider confirms
                                    // the removal.
                                    if (BatchJobProvider.RemoveAnalysisJob(vm.ProtocolPath))
                                    {
                                        if (vm.EntryMode == AnalysisMode.Manual)
                                        {
                                            isDelet[0] = true;
                                        }
                                        else
                                        {
                                            isDelet[1] = true;
                                        }
                                    }
                                }
                            }

                            // As in DeleteJobCommand, the list-changed notification is sent once,
                            // after every removal has been attempted.
                            BatchJobProvider.ChangeListSettingOut();

                            if (BatchJobProvider.AnalysisMode == AnalysisMode.Auto)
                            {
                                if (BatchJobProvider.BatchAnalysisSetting.WaitingJobList.FindAll(x => x.EntryMode == AnalysisMode.Auto).Count == 0)
                                {
                                    // Entered only in Auto mode when no Auto-entry job remains in
                                    // WaitingJobList.
                                    BatchJobProvider.ChangeModeTransition();
                                }
                            }

                            //自動解析期間中に手動解析での削除であれば、AutoAnalysisRestartを呼び出して
                            //解析系リスト全体を読み込み直し、未解析項目をスキャンする。
                            if (BatchJobProvider.AnalysisMode == AnalysisMode.Auto && isDelet[1])
                            {
                                BatchJobProvider.AutoAnalysisRestart();
                            }
                            else if (BatchJobProvider.AnalysisMode == AnalysisMode.Manual && isDelet[0])
                            {
                                // Unlike DeleteJobCommand, a manual removal here ends batch
                                // analysis without first checking whether any Manual-entry jobs
                                // remain waiting.
                                BatchJobProvider.BatchAnalysisEnd();                            
                            }
                        }
                    }, () =>
                    {
                        // Example: an empty list disables the command, a single Analyzing job
                        // disables it, a single Waiting job enables it, and two or more jobs
                        // enable it whatever their status.
                        if (this.batchJobViewModelList.Count > 1 || (this.batchJobViewModelList.Count == 1 && this.batchJobViewModelList[0].JobStatus != StatusMember.Analyzing))
                        {
                            return true;
                        }
                        return false;
                    }));
            }
        }


        /// <summary>
        /// 選択アイテムの処理済みジョブ削除コマンドを取得
        /// </summary>
        public ICommand DeleteProcessedJobCommand
        {
            get
            {
                return this.deleteProcessedJobCommand
                    ?? (this.deleteProcessedJobCommand = new RelayCommand(() =>
                    {
                        StringBuilder sb = new StringBuilder();
                        sb.AppendLine("Would you like to delete selected jobs?");

                        if (MessageBox.Show(ViewModelBase.GetTargetWindow(this), sb.ToString(), AppProvider.Current.SoftwareName, MessageBoxButton.YesNo) == MessageBoxResult.Yes)
                        {
                            // Works on a snapshot and ignores the result of each removal call.
                            foreach (BatchJobViewModel vm in this.processedBatchJobViewModelList.ToList())
                            {
                                if (vm.IsSelected)
                                {
                                    BatchJobProvider.RemoveSelectedProcessedAnalysisJob(vm.ProtocolPath);
                                }
                            }

                            BatchJobProvider.ChangeListSettingOut();
                            if (BatchJobProvider.AnalysisMode == AnalysisMode.Auto)
                            {
                                // Unlike the waiting-list commands, this check counts Auto-entry
                                // jobs in ProcessedJobList rather than in WaitingJobList.
                                if (BatchJobProvider.BatchAnalysisSetting.ProcessedJobList.FindAll(x => x.EntryMode == AnalysisMode.Auto).Count == 0)
                                {
                                    BatchJobProvider.ChangeModeTransition();
                                }
                            }
                        }
                    }, () =>
                    {
                        foreach (BatchJobViewModel vm in this.processedBatchJobViewModelList)
                        {
                            if (vm.IsSelected)
                            {
                                return true;
                            }
                        }
                        return false;
                    }));
            } 
        }

        /// <summary>
        /// 全ての処理済みジョブ削除コマンドを取得
        /// </summary>
        public ICommand ClearProcessedJobListCommand
        {
            get
            {
                return this.clearProcessedJobListCommand
                    ?? (this.clearProcessedJobListCommand = new RelayCommand(() =>
                    {
                        StringBuilder sb = new StringBuilder();
                        sb.AppendLine("Would you like to clear all processed jobs?");

                        if (MessageBox.Show(ViewModelBase.GetTargetWindow(this), sb.ToString(), AppProvider.Current.SoftwareName, MessageBoxButton.YesNo) == MessageBoxResult.Yes)
                        {
                            foreach (BatchJobViewModel vm in this.processedBatchJobViewModelList.ToList())
                            {
                                // Removes every processed job regardless of its IsSelected state.
                                BatchJobProvider.RemoveSelectedProcessedAnalysisJob(vm.ProtocolPath);
                            }
                            BatchJobProvider.ChangeListSettingOut();

                            if (BatchJobProvider.AnalysisMode == AnalysisMode.Auto)
                            {
                                if (BatchJobProvider.BatchAnalysisSetting.ProcessedJobList.FindAll(x => x.EntryMode == AnalysisMode.Auto).Count == 0)
                                {
                                    BatchJobProvider.ChangeModeTransition();
                                }
                            }
                        }
                    }, () =>
                    {
                        // Enabled as soon as the processed list holds at least one job.
                        if (this.processedBatchJobViewModelList.Count >= 1)
                        {
                            return true;
                        }
                        return false;
                    }));
            } 
        }
        #endregion

        #region--method--
        /// <summary>
        /// BatchAnalysisSettingの変更に対し、BatchJobViewModelを変更する処理
        /// 画面表示更新は画面スレッドで実行する
        /// </summary>
        /// <returns></returns>
        public void ChangeBatchJobViewModelList(BatchAnalysisSetting batchAnalysisSetting, AnalysisJob analysisJob)
        {
            // The signature matches the ChangeListSetting event; the rebuild reads only the
            // setting object and is handed to ExecInSTAThread.
            ExecInSTAThread(new Action(() =>
            {
                ChangeBatchJobViewModelList_Main(batchAnalysisSetting);
            }), null, false);
        }

        private void ChangeBatchJobViewModelList_Main(BatchAnalysisSetting batchAnalysisSetting)
        {
            // Taking the same lock as ChangeProgressJobViewModel_Main keeps a progress update from
            // landing in the middle of a rebuild.
            lock (lockObject)
            {
                // Both lists are rebuilt from scratch with new view models, so any state held on
                // the old rows that ConvertAnalysisSetting does not copy is discarded.
                this.batchJobViewModelList.Clear();
                this.processedBatchJobViewModelList.Clear();

                // Row numbers start at 1 and restart for each list; for example, three processed
                // and two waiting jobs give processed indexes 1, 2, 3 and waiting indexes 1, 2.
                int count = 1;
                foreach (AnalysisJob analysisJob in batchAnalysisSetting.ProcessedJobList)
                {
                    var vm = ConvertAnalysisSetting(analysisJob, count);
                    this.processedBatchJobViewModelList.Add(vm);
                    count++;
                }

                count = 1;
                foreach (AnalysisJob analysisJob in batchAnalysisSetting.WaitingJobList)
                {
                    var vm = ConvertAnalysisSetting(analysisJob, count);
                    this.batchJobViewModelList.Add(vm);
                    count++;
                }
                // The rows and their statuses have just changed, so CanExecute is re-evaluated for
                // the commands.
                this.ForceControlToCallCanExecute();
            }
        }
        /// <summary>
        /// BatchAnalysisSettingの変更に対し、BatchJobViewModelを変更する処理
        /// 解析状況のみを更新する。
        /// 画面表示更新は画面スレッドで実行する
        /// </summary>
        /// <returns></returns>
        public void ChangeProgreessJobViewModel(BatchAnalysisSetting batchAnalysisSetting, AnalysisJob analysisJob)
        {
            ExecInSTAThread(new Action(() =>
            {
                ChangeProgressJobViewModel_Main(batchAnalysisSetting, analysisJob);
            }), null, false);
        }

        private void ChangeProgressJobViewModel_Main(BatchAnalysisSetting batchAnalysisSetting, AnalysisJob analysisJob)
        {
            lock (lockObject)
            {
                // Looks up the job by ProtocolPath in a copy of the list; the position found there
                // is applied to the live list, which cannot shift in between because both steps
                // run inside the lock.
                List<BatchJobViewModel> jobs = this.batchJobViewModelList.ToList<BatchJobViewModel>();
                for (int i = 0; i < jobs.Count; i++)
                {
                    if (jobs[i].ProtocolPath == analysisJob.ProtocolPath)
                    {
                        // Only Progress and AnalysisStart are copied, and only for the first
                        // matching row; if no waiting row matches, nothing changes, and a status
                        // change shows up only after a full rebuild.
                        batchJobViewModelList[i].Progress = analysisJob.Progress;
                        batchJobViewModelList[i].AnalysisStart = analysisJob.AnalysisStart;
                        break;
                    }
                }
            }
        }
        /// <summary>
        /// AnalysislJobをBatchJobViewModelに変換する処理
        /// </summary>
        /// <param name="analysisJob"></param>
        /// <returns></returns>
        private BatchJobViewModel ConvertAnalysisSetting(AnalysisJob analysisJob, int index)
        {
            // MeasurementName is the last segment of MeasurementPath; for example, a path ending
            // in \data\run01 gives run01.
            return new BatchJobViewModel
            {
                Index = index,
                EntryTime = analysisJob.EntryTime,
                AnalysisStart = analysisJob.AnalysisStart,
                AnalysisEnd = analysisJob.AnalysisEnd,
                ProtocolPath = analysisJob.ProtocolPath,
                ProtocolName = analysisJob.ProtocolName,
                MeasurementPath = analysisJob.MeasurementPath,
                MeasurementName = System.IO.Path.GetFileName(analysisJob.MeasurementPath),
                OutputFolderSuffix = analysisJob.Suffix,
                AnalysisPath = analysisJob.AnalysisPath,
                JobStatus = analysisJob.Status,
                UserName = analysisJob.UserName,
                Progress = analysisJob.Progress,
                EntryMode = analysisJob.EntryMode, // 解析エントリーモード設定
                IsResetRange = analysisJob.IsResetRange, // 初期化設定
            };
        }
        
        /// <summary>
        /// ビューが生成されたタイミングで解析一覧の読み込みをする
        /// </summary>
        public void Initialize()
        {
            // Each call adds handlers; Dispose detaches these two events, but the callback
            // assignments below are plain assignments that replace whatever callbacks were set
            // before.
            BatchJobProvider.ChangeListSetting += ChangeBatchJobViewModelList;
            BatchJobProvider.ChangeProgress += ChangeProgreessJobViewModel;
            AutoAnalysisProvider.ModeChangeJudege = ModeChangeJudege;
            AutoAnalysisProvider.OpenAutoModeSwitchTimeoutMessageWindow = OpenAutoModeSwitchTimeoutMessageWindow;
            // 解析リスト、処理済みリストの読み込み

            if (BatchJobProvider.BatchAnalysisSetting != null)
            {
                // Skipped when the provider has no setting yet; the null job only fills the
                // event-shaped signature and is not read by the rebuild.
                ChangeBatchJobViewModelList((BatchJobProvider.BatchAnalysisSetting.Clone() as BatchAnalysisSetting), null);
            }
        }

        /// <summary>
        /// 自動解析モードと手動解析モードとの切り替え確認画面を表示する
        /// </summary>
        /// <param name="timer">タイムアウト</param>
        /// <returns></returns>
        private bool ModeChangeJudege(int timer)
        {
            bool judgeResult = false;
            Dispatcher dispatcher = Application.Current.Dispatcher;
            // On the UI thread the dialog is shown directly; from any other thread, Invoke at Send
            // priority blocks the caller until the dialog closes and then hands back its result.
            if (dispatcher.CheckAccess())
            {
                judgeResult = AutoSwitchWindowShowDialog(timer);
            }
            else
            {
                Func<int, bool> f = AutoSwitchWindowShowDialog;
                judgeResult = (bool)dispatcher.Invoke(f, DispatcherPriority.Send, new object[] { timer });
            }
            return judgeResult;
        }

        /// <summary>
        /// hld模式与nor模式切换界面提示窗口OK和Cancel判断处理
        /// </summary>
        /// <param name="timer">自动模式与手动模式切换画面タイマー</param>
        /// <returns>OKの場合TRUE,Cancelの場合FALS</returns>
        private bool AutoSwitchWindowShowDialog(int timer)
        {

            // Reset before each prompt; autoSwitch_TimeOutMessageNotice sets it to true if the
            // window raises TimeOutMessageNotice while it is open.
            AutoAnalysisProvider.No2003ModeSwitchCancelTimerTimeOut = false;
            // 判断按钮的值
            bool bln = true;
            // 切换提示画面定时判断
            if (timer > 0)
            {
                // Auto解析模式以外
                AutoAnalysisModeChangeWindow autoSwitch = new AutoAnalysisModeChangeWindow(timer);
                autoSwitch.TimeOutMessageNotice += new AutoAnalysisModeChangeWindow.TimeOutMessageNoticeHandler(autoSwitch_TimeOutMessageNotice);
                // ShowDialog blocks until the window closes; a window closed without DialogResult
                // set to true yields false.
                bln = autoSwitch.ShowDialog().Value;
            }
            // A timer of zero or less skips the window entirely and returns true.
            return bln;
        }

        /// <summary>
        /// hld模式切换 定时间
        /// </summary>
        /// <remarks>notice the time out message notice event</remarks>
        public void autoSwitch_TimeOutMessageNotice()
        {
            // Runs on the thread that raises the window's event and only sets the provider flag
            // that AutoSwitchWindowShowDialog cleared.
            AutoAnalysisProvider.No2003ModeSwitchCancelTimerTimeOut = true;
        }

        /// <summary>
        /// HLD模式切换 定时切换到Nor模式并显示提示信息
        /// </summary>
        /// <remarks>when the timer time out switch to analyzer mode</remarks>
        public void OpenAutoModeSwitchTimeoutMessageWindow()
        {
            // Invoke waits for the delegate, but Show in autoSwitchTimeOutMessageWindowShowDialog
            // is non-modal, so the call returns once the window is open rather than when it is
            // closed.
            Action action = autoSwitchTimeOutMessageWindowShowDialog;
            // 显示转换信息
            Application.Current.Dispatcher.Invoke(action);
        }

        /// <summary>
        /// when the timer time out 
        /// </summary>
        private void autoSwitchTimeOutMessageWindowShowDialog()
        {
            AutoAnalysisModeTimeOutMessageWindow autoSwitch = new AutoAnalysisModeTimeOutMessageWindow();
            autoSwitch.Show();
        }


        /// <summary>
        /// 計測データを開く
        /// </summary>
        /// <param name="vm"></param>
        public void OpenMeasurementData(BatchJobViewModel vm)
        {
            // While the software is busy the request is dropped silently, without any message to
            // the user.
            if (!StatusProvider.IsIdle)
            {
                return;
            }

            // The default delegate does nothing, so nothing opens until the view assigns a
            // handler.
            OpenMeasurementDataAndProtocolAction(vm.MeasurementPath, vm.ProtocolPath, vm.IsResetRange); //(測定データパス, プロトコルパス, 初期化設定)
        }

        /// <summary>
        /// 処理済みデータを開く
        /// </summary>
        /// <param name="vm"></param>
        public void OpenProcessedData(BatchJobViewModel vm)
        {
            if (!StatusProvider.IsIdle)
            {
                return;
            }

            // The bool returned by the delegate is discarded.
            OpenMeasurementDataAction(vm.MeasurementPath, vm.AnalysisPath);
        }

        /// <summary>
        /// 解放処理
        /// </summary>
        public void Dispose()
        {
            // Detaches from the same events Initialize subscribed to, so the provider no longer
            // calls into this view model.
            BatchJobProvider.ChangeListSetting -= ChangeBatchJobViewModelList;
            BatchJobProvider.ChangeProgress -= ChangeProgreessJobViewModel;

            // Goes through the setters, so PropertyChanged is raised for each delegate being
            // cleared.
            this.OpenMeasurementDataAction = null;
            this.OpenMeasurementDataAndProtocolAction = null;
        }
        #endregion

        #region--variable--
        private object lockObject = new object();

        /// <summary>
        /// The waiting list hides the open-analysis-folder command, while the processed list below
        /// shows it.
        /// </summary>
        private BatchJobListViewModel batchJobViewModelList = new BatchJobListViewModel() { VisibleOpenAnalysisFolderCommand = Visibility.Collapsed};

        private BatchJobListViewModel processedBatchJobViewModelList = new BatchJobListViewModel() { VisibleOpenAnalysisFolderCommand = Visibility.Visible };

        /// <summary>
        /// The default returns true and does nothing until a real handler is assigned.
        /// </summary>
        private Func<string, string, bool> openMeasurementDataAction = (measurementPath, analysisPath) => { return true; };

        private Action<string, string, bool> openMeasurementDataAndProtocolAction = (measurementPath, analysisPath, initRange) => { };

        private RelayCommand deleteJobCommand;

        private RelayCommand clearListCommand;

        private RelayCommand deleteProcessedJobCommand;

        private RelayCommand clearProcessedJobListCommand;
        #endregion
    }
}
