/*
 * Drives a server job monitor screen with six observable lists of job rows: in-progress,
 * downloadable and downloaded, each for analysis jobs and for train jobs. It also lets the user
 * cancel, download or forget the selected rows. In-progress lists are filled when the provider
 * raises MonitorComplete, downloadable lists come from GetDownloadItemList, and downloaded lists
 * are read from an XML settings file in the user setting folder. Call Initialize once to hook the
 * provider events, then SelectTabInitialize to fill the lists and start a one-second timer that
 * refreshes everything once more than ten seconds have passed. Downloads run one job per
 * BackgroundWorker, with a ManualResetEvent making the command loop wait for each job, and
 * lockObject serializes reading, changing and writing the settings file.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using GalaSoft.MvvmLight.CommandWpf;
using Welbetor.LS.PF.ControlLibrary;
using Welbetor.LS.PF.ModelCommon;
using Welbetor.LS.PFAnalysis.Model;
using Welbetor.LS.PFAnalysis.Provider;
namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    /// <summary>
    /// サーバモニタの画面用のViewModelです。
    /// </summary>
    public class ServerControlViewModel : ViewModelBase, System.IDisposable
    {

        #region Field
        /// <summary>
        /// Lockに使う
        /// </summary>
        private object lockObject = new object();

        /// <summary>
        /// 解析結果格納用のフォルダパス作成の際に利用する文字列
        /// </summary>
        private readonly string DownloadedStatus = "Downloaded";


        /// <summary>
        /// サーバ解析関連の設定を格納する
        /// </summary>
        private ServerAnalysisSetting serverAnalysisSetting;

        /// <summary>
        /// 進捗表示用ウィンドウ
        /// </summary>
        private WaitProgressWindow waitProgressWindow;


        /// <summary>
        /// Downloadで使うManualResetEvent
        /// </summary>
        private ManualResetEvent manualResetEvent = null;

        /// <summary>
        /// 更新間隔
        /// </summary>
        private decimal updateInterval = 10;

        /// <summary>
        /// ユーザータイマー
        /// </summary>
        private DispatcherTimer timer;

        /// <summary>
        /// 経過時間表示用タイマーで使う、10秒カウントのため
        /// </summary>
        private DateTime timerStartDateTime;

        /// <summary>
        /// 経過時間
        /// デフォルト値は、単位付き秒
        /// </summary>
        private decimal elapsedTime = 0;

        #endregion

        #region Commands


        /// <summary>
        /// 処理中の解析結果キャンセルコマンド。
        /// </summary>
        private RelayCommand cancelAnalyzeResultCommand;

        /// <summary>
        /// 処理中の学習結果キャンセルコマンド。
        /// </summary>
        private RelayCommand cancelTrainResultCommand;

        /// <summary>
        /// 解析結果ダウンロードコマンド。
        /// </summary>
        private RelayCommand downloadAnalysisResultCommand;

        /// <summary>
        /// 学習結果ダウンロードコマンド。
        /// </summary>
        private RelayCommand downloadTrainResultCommand;

        /// <summary>
        /// ジョブ削除コマンド。
        /// </summary>
        private RelayCommand deleteJobCommand;

        /// <summary>
        /// Lazily built command behind DeleteDownloadedTrainJobCommand; like the other command
        /// fields it stays null until its property getter first runs, and is then reused.
        /// </summary>
        private RelayCommand deleteTrainJobCommand;


        #endregion

        /// <summary>
        /// 処理開始時間からの経過時間
        /// 単位は、表示単位のデフォルトの秒に対応
        /// </summary>
        public decimal ElapsedTime
        {
            get
            {
                return this.elapsedTime;
            }
            set
            {
                this.elapsedTime = value;
                // Notifies bound views of the new value; timer_Tick writes the field directly and
                // so raises no notification for its updates.
                RaisePropertyChanged("ElapsedTime");
            }
        }



        #region Initialize

        /// <summary>
        /// Creates the timer only on the first call, so calling it again neither adds a second Tick
        /// handler nor resets the countdown. The DispatcherTimer ticks every second on the
        /// dispatcher of the thread that creates it, and is started here already.
        /// </summary>
        public void TimerInitialize()
        {
            if (timer == null)
            {
                // User Timer Initialize
                timer = new DispatcherTimer(DispatcherPriority.Normal);
                timer.Interval = TimeSpan.FromSeconds(1);
                timer.Tick += new EventHandler(timer_Tick);
                // Start point of the refresh countdown; timer_Tick moves it forward after each
                // refresh.
                timerStartDateTime = DateTime.Now;
                timer.Start();
            }
        }


        /// <summary>
        /// Requires TimerInitialize to have run first; while timer is still null this throws
        /// NullReferenceException, which is why SelectTabInitialize calls the two in that order.
        /// </summary>
        public void TimerStart()
        {
            timer.Start();
        }

        /// <summary>
        /// Checks for null, so it may be called before the tab was ever selected or after Dispose
        /// has cleared the timer.
        /// </summary>
        public void TimerStop()
        {
            if (timer != null)
            {
                timer.Stop();
            }
        }

        /// <summary>
        /// DispatcherTimer:Tick
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void timer_Tick(object sender, EventArgs e)
        {
            // Measures the time since the last refresh; below one minute the number is plain
            // seconds, for example 11 seconds elapsed gives (11.0…, "s").
            var value = GetSecondToTimeStrAndUnit(DateTime.Now - timerStartDateTime);
            // Writes the field instead of the ElapsedTime property, so no PropertyChanged is
            // raised here.
            this.elapsedTime = value.Item1;
            // 一定時間経過したら、更新する
            if ((ElapsedTime) > updateInterval)
            {
                // Resets the start point before refreshing so the next countdown begins now; with
                // one-second ticks and the strict greater-than test, a refresh happens on the
                // first tick at which more than ten seconds have passed.
                timerStartDateTime = DateTime.Now;
                // Refreshes all six lists; the in-progress ones change only when the provider
                // later raises MonitorComplete.
                this.UpdateAllList();
            }
        }

        /// <summary>
        /// サーバ連携の時間の単位付き文字への変更
        /// </summary>
        /// <param name="span"></param>
        /// <returns></returns>
        private Tuple<decimal, string> GetSecondToTimeStrAndUnit(TimeSpan span)
        {
            decimal retSecValue;
            string retTimeUnit = "s";

            // Starts with seconds and then switches to the largest unit whose total exceeds 1,
            // returning the amount in that unit. Examples: 45 s gives (45, "s"); 150 s gives
            // TotalMinutes 2.5, so (2.5, "m"); 2 h 30 min gives TotalDays ≈0.104 and TotalHours
            // 2.5, so (2.5, "h").
            retSecValue = (decimal)span.TotalSeconds;
            // The tests are strict, so exactly one day gives TotalDays 1, which is not greater
            // than 1, and falls through to (24, "h").
            if (span.TotalDays > 1)
            {
                retSecValue = (decimal)span.TotalDays;
                retTimeUnit = "day";
            }
            else if (span.TotalHours > 1)
            {
                retSecValue = (decimal)span.TotalHours;
                retTimeUnit = "h";
            }
            else if (span.TotalMinutes > 1)
            {
                retSecValue = (decimal)span.TotalMinutes;
                retTimeUnit = "m";
            }
            // Item1 is the number and Item2 the unit name; timer_Tick uses only Item1.
            return new Tuple<decimal, string>(retSecValue, retTimeUnit);
        }

        /// <summary>
        /// Looked up through AppProvider.Current on every access, so Initialize and Dispose hook
        /// and unhook whichever provider is current at that moment; both must see the same instance
        /// for the unhook to take effect.
        /// </summary>
        public WelbetorServerProvider WelbetorServerProvider
        {
            get
            {
                return AppProvider.Current.Analyzer.WelbetorServerProvider;
            }
        }

        /// <summary>
        /// Null when there is no account provider or no one is logged in; Save treats a null name
        /// as a reason not to write anything.
        /// </summary>
        internal string UserName
        {
            get
            {
                if (AppProvider.Current.AccountProvider != null && AppProvider.Current.AccountProvider.IsLogin)
                {
                    return AppProvider.Current.AccountProvider.Account.UserName;
                }
                return null;
            }
        }

        /// <summary>
        /// Server の解析パラメータを保存するインスタンスです。保存した状態からの変化点は、変化点でStudioに保存するとともに、Serverにもアクセスして同期をとります、
        /// </summary>
        public ServerAnalysisSetting ServerAnalysisSetting
        {
            // Load replaces this field with a freshly read instance, so an object taken from here
            // earlier can be stale after any refresh, download or delete.
            get { return serverAnalysisSetting; }
            set { serverAnalysisSetting = value; }
        }

        /// <summary>
        /// 画面の処理中の解析結果・学習結果一覧
        /// </summary>
        private System.Collections.ObjectModel.ObservableCollection<ServerAnalysisResultJobViewModel> underAnalysisJobViewModels =
            new System.Collections.ObjectModel.ObservableCollection<ServerAnalysisResultJobViewModel>();


        /// <summary>
        /// ダウンロードリストに追加可能な解析結果一覧
        /// </summary>
        private System.Collections.ObjectModel.ObservableCollection<ServerAnalysisResultJobViewModel> downloadableAnalysisJobViewModels =
            new System.Collections.ObjectModel.ObservableCollection<ServerAnalysisResultJobViewModel>();

        /// <summary>
        /// FDコンテナとして画面に表示するダウンロード済み解析結果一覧
        /// </summary>
        private System.Collections.ObjectModel.ObservableCollection<ServerAnalysisResultJobViewModel> downloadedAnalysisJobViewModels =
            new System.Collections.ObjectModel.ObservableCollection<ServerAnalysisResultJobViewModel>();


        /// <summary>
        /// 画面の処理中の学習結果OK一覧
        /// </summary>
        private System.Collections.ObjectModel.ObservableCollection<ServerAnalysisResultJobViewModel> underTrainJobViewModels =
            new System.Collections.ObjectModel.ObservableCollection<ServerAnalysisResultJobViewModel>();


        /// <summary>
        /// ダウンロードリストに追加可能な学習結果OK一覧
        /// </summary>
        private System.Collections.ObjectModel.ObservableCollection<ServerAnalysisResultJobViewModel> downloadableTrainJobViewModels =
               new System.Collections.ObjectModel.ObservableCollection<ServerAnalysisResultJobViewModel>();

        /// <summary>
        /// Clude Shared FolderとしてPFAWindow　ダウンロード済み学習結果OK一覧
        /// </summary>
        private System.Collections.ObjectModel.ObservableCollection<ServerAnalysisResultJobViewModel> downloadedTrainJobViewModels =
               new System.Collections.ObjectModel.ObservableCollection<ServerAnalysisResultJobViewModel>();

        /// <summary>
        /// 画面の処理中の解析結果一覧
        /// </summary>
        public System.Collections.ObjectModel.ObservableCollection<ServerAnalysisResultJobViewModel> UnderAnalysisJobViewModels
        {
            get { return underAnalysisJobViewModels; }
            // Replacing a list through a setter raises no change notification, and the refresh
            // methods fill whatever instance the field holds at that moment; the same holds for
            // the other five list properties.
            set { underAnalysisJobViewModels = value; }
        }

        /// <summary>
        /// ダウンロードリストに追加可能な解析結果一覧
        /// </summary>
        public System.Collections.ObjectModel.ObservableCollection<ServerAnalysisResultJobViewModel> DownloadableAnalysisJobViewModels
        {
            get { return downloadableAnalysisJobViewModels; }
            set { downloadableAnalysisJobViewModels = value; }
        }

        /// <summary>
        /// ダウンロード済み解析結果一覧
        /// </summary>
        public System.Collections.ObjectModel.ObservableCollection<ServerAnalysisResultJobViewModel> DownloadedAnalysisJobViewModels
        {
            get { return downloadedAnalysisJobViewModels; }
            set { downloadedAnalysisJobViewModels = value; }
        }

        /// <summary>
        /// 画面の処理中の学習結果一覧
        /// </summary>
        public System.Collections.ObjectModel.ObservableCollection<ServerAnalysisResultJobViewModel> UnderTrainJobViewModels
        {
            get { return underTrainJobViewModels; }
            set { underTrainJobViewModels = value; }
        }

        /// <summary>
        /// ダウンロードリストに追加可能な学習結果一覧
        /// </summary>
        public System.Collections.ObjectModel.ObservableCollection<ServerAnalysisResultJobViewModel> DownloadableTrainJobViewModels
        {
            get { return downloadableTrainJobViewModels; }
            set { downloadableTrainJobViewModels = value; }
        }

        /// <summary>
        /// ダウンロード済み学習結果一覧
        /// </summary>
        public System.Collections.ObjectModel.ObservableCollection<ServerAnalysisResultJobViewModel> DownloadedTrainJobViewModels
        {
            get { return downloadedTrainJobViewModels; }
            set { downloadedTrainJobViewModels = value; }
        }


        /// <summary>
        /// 停止要求コマンド。
        /// </summary>
        public ICommand CancelAnalyzeResultCommand
        {
            get
            {
                // Built once and cached; RelayCommand receives an execute lambda and a can-execute
                // lambda.
                if (cancelAnalyzeResultCommand == null)
                {
                    cancelAnalyzeResultCommand = new RelayCommand(() =>
                    {
                        List<string> cancelAnalystIDList = new List<string>();
                        // Stays empty, because CancelJobs takes separate arrays for analysis and
                        // train IDs and this command fills only the analysis one.
                        List<string> cancelTrainlIDList = new List<string>();
                        // Iterates a copy, so a refresh that clears and refills the collection
                        // during the loop does not break the enumeration.
                        foreach (var vm in this.underAnalysisJobViewModels.ToList())
                        {
                            if (vm.IsSelected)
                            {
                                cancelAnalystIDList.Add(vm.ID);
                            }
                        }
                        // Sends only the IDs of selected rows. The fresh monitor request that
                        // follows comes back through MonitorComplete and replaces the in-progress
                        // lists, while the cancel outcome comes back through CancelComplete as a
                        // message box.
                        WelbetorServerProvider.CancelJobs(cancelAnalystIDList.ToArray(), cancelTrainlIDList.ToArray());
                        WelbetorServerProvider.GetMonitorItemList();
                    },
                    () =>
                    {
                        // Enabled only while at least one in-progress analysis row is selected; an
                        // empty list disables the command.
                        foreach (var vm in this.underAnalysisJobViewModels)
                        {
                            if (vm.IsSelected)
                            {
                                return true;
                            }
                        }
                        return false;
                    });
                }
                return cancelAnalyzeResultCommand;
            }
        }

        /// <summary>
        /// 停止要求コマンド。
        /// </summary>
        public ICommand CancelTrainResultCommand
        {
            get
            {
                if (cancelTrainResultCommand == null)
                {
                    cancelTrainResultCommand = new RelayCommand(() =>
                    {
                        List<string> cancelAnalystIDList = new List<string>();
                        // Mirror of the analysis cancel: here only the train ID array is filled
                        // and the analysis array is passed empty.
                        List<string> cancelTrainlIDList = new List<string>();
                        foreach (var vm in this.underTrainJobViewModels.ToList())
                        {
                            if (vm.IsSelected)
                            {
                                cancelTrainlIDList.Add(vm.ID);
                            }
                        }
                        WelbetorServerProvider.CancelJobs(cancelAnalystIDList.ToArray(), cancelTrainlIDList.ToArray());
                        WelbetorServerProvider.GetMonitorItemList();
                    },
                    () =>
                    {
                        // Enabled only while at least one in-progress train row is selected.
                        foreach (var vm in this.underTrainJobViewModels)
                        {
                            if (vm.IsSelected)
                            {
                                return true;
                            }
                        }
                        return false;
                    });
                }
                return cancelTrainResultCommand;
            }
        }


        /// <summary>
        /// 解析結果パスストアへの格納、ダウンロードを指示するコマンド。
        /// </summary>
        public ICommand DownloadAnalysisResultCommand
        {
            get
            {
                if (downloadAnalysisResultCommand == null)
                {
                    downloadAnalysisResultCommand = new RelayCommand(() =>
                    {
                        // counter and totalJobNum give the progress as a share of the whole batch,
                        // so the selected rows are counted before any download starts.
                        int counter = 0;
                        int totalJobNum = 0;
                        foreach (var vm in this.downloadableAnalysisJobViewModels.ToList())
                        {
                            if (vm.IsSelected)
                            {
                                totalJobNum++;
                            }
                        }
                        foreach (var vm in this.downloadableAnalysisJobViewModels.ToList())
                        {
                            if (vm.IsSelected)
                            {
                                // A fresh unsignalled event per job; the worker's completed
                                // handler signals it and WaitOne below blocks until then, so jobs
                                // download strictly one after another.
                                manualResetEvent = new ManualResetEvent(false);
                                var downloadWorker = new BackgroundWorker();
                                downloadWorker.DoWork += new DoWorkEventHandler(downloadAnalysisResultWorker_DoWork);
                                downloadWorker.RunWorkerCompleted += downloadAnalysisResultWorker_RunWorkerCompleted;
                                // The row ID must parse as a long; a non-numeric ID throws
                                // FormatException before this worker is started.
                                downloadWorker.RunWorkerAsync(long.Parse(vm.ID));
                                manualResetEvent.WaitOne();
                                // Cleared after each job, so the field refers to an event only
                                // while a download is in flight.
                                manualResetEvent = null;
                                counter++;
                                System.Windows.Application.Current.Dispatcher.Invoke(new Action(delegate
                                {
                                    // The 1.0 factor makes the division floating point: with 4
                                    // selected jobs, after the third the value is 3 × 1.0 / 4 ×
                                    // 100 = 75, where integer division would give 0.
                                    // Dispatcher.Invoke runs the update on the thread that owns
                                    // the window.
                                    this.waitProgressWindow.Percentage = (int)(counter * 1.0 / totalJobNum * 100);
                                }));
                                // Cancellation is checked only between jobs, so the job in
                                // progress always finishes and is recorded before the loop stops.
                                if (waitProgressWindow.GetBackgroundWorkerCancellationPending())
                                {
                                    break;
                                }
                            }
                        }
                    }, () =>
                    {
                        // Enabled only while at least one downloadable analysis row is selected.
                        foreach (var vm in this.DownloadableAnalysisJobViewModels)
                        {
                            if (vm.IsSelected)
                            {
                                return true;
                            }
                        }
                        return false;
                    });
                }
                return downloadAnalysisResultCommand;
            }
        }


        /// <summary>
        /// 学習結果パスストアへの格納、ダウンロードを指示するコマンド。
        /// </summary>
        public ICommand DownloadTrainResultCommand
        {
            get
            {
                if (downloadTrainResultCommand == null)
                {
                    // Same sequential loop as the analysis download, but wired to the train worker
                    // handlers, so the results land in the downloaded train list.
                    downloadTrainResultCommand = new RelayCommand(() =>
                    {
                        int counter = 0;
                        int totalJobNum = 0;
                        foreach (var vm in this.downloadableTrainJobViewModels.ToList())
                        {
                            if (vm.IsSelected)
                            {
                                totalJobNum++;
                            }
                        }
                        foreach (var vm in this.downloadableTrainJobViewModels.ToList())
                        {
                            if (vm.IsSelected)
                            {
                                manualResetEvent = new ManualResetEvent(false);
                                var downloadWorker = new BackgroundWorker();
                                downloadWorker.DoWork += new DoWorkEventHandler(downloadTrainResultWorker_DoWork);
                                downloadWorker.RunWorkerCompleted += downloadTrainResultWorker_RunWorkerCompleted;
                                downloadWorker.RunWorkerAsync(long.Parse(vm.ID));
                                manualResetEvent.WaitOne();
                                manualResetEvent = null;
                                counter++;
                                System.Windows.Application.Current.Dispatcher.Invoke(new Action(delegate
                                {
                                    // Same percentage formula as the analysis download, e.g. 1 of
                                    // 2 jobs done gives 50.
                                    this.waitProgressWindow.Percentage = (int)(counter * 1.0 / totalJobNum * 100);
                                }));
                                if (waitProgressWindow.GetBackgroundWorkerCancellationPending())
                                {
                                    break;
                                }
                            }
                        }
                    }, () =>
                    {
                        // Enabled only while at least one downloadable train row is selected.
                        foreach (var vm in this.DownloadableTrainJobViewModels)
                        {
                            if (vm.IsSelected)
                            {
                                return true;
                            }
                        }
                        return false;
                    });
                }
                return downloadTrainResultCommand;
            }
        }

        /// <summary>
        /// Asks for confirmation, then drops each selected row's entry from the downloaded analysis
        /// list in the settings file; only the list entry is removed here, not any downloaded
        /// files.
        /// </summary>
        public ICommand DeleteDownloadedAnalysisJobCommand
        {
            get
            {
                if (deleteJobCommand == null)
                {
                    deleteJobCommand = new RelayCommand(() =>
                    {
                        StringBuilder sb = new StringBuilder();
                        sb.AppendLine("Would you like to remove selected jobs from this?\n(analysis results data remaine )");
                        Window targetWindow = ViewModelBase.GetTargetWindow(this);
                        if (MessageBox.Show(targetWindow, sb.ToString(), AppProvider.Current.SoftwareName, MessageBoxButton.YesNo) == MessageBoxResult.Yes)
                        {
                            foreach (var vm in this.downloadedAnalysisJobViewModels.ToList())
                            {
                                if (vm.IsSelected)
                                {
                                    lock (lockObject)
                                    {
                                        // Each removal is saved at once under the lock. Save
                                        // writes nothing when no user is logged in, and the Load
                                        // below rereads the file, so in that case the removal does
                                        // not stay.
                                        serverAnalysisSetting.DownloadedAnalysisJobList.Remove(vm.data);
                                        Save(UserName);
                                    }
                                }
                            }
                            // Rereads the file and rebuilds both downloaded lists so they show
                            // what was actually saved.
                            this.Load();
                            UpdateDownloadedAnalysisJobViewModels(serverAnalysisSetting);
                            this.UpdateDownloadedTrainJobViewModels(serverAnalysisSetting);
                        }
                    }, () =>
                    {
                        foreach (var vm in this.downloadedAnalysisJobViewModels)
                        {
                            if (vm.IsSelected)
                            {
                                return true;
                            }
                        }
                        return false;
                    });
                }
                return deleteJobCommand;
            }
        }

        /// <summary>
        /// Train counterpart of DeleteDownloadedAnalysisJobCommand, working on the downloaded train
        /// list.
        /// </summary>
        public ICommand DeleteDownloadedTrainJobCommand
        {
            get
            {
                if (deleteTrainJobCommand == null)
                {
                    deleteTrainJobCommand = new RelayCommand(() =>
                    {
                        StringBuilder sb = new StringBuilder();
                        sb.AppendLine("Would you like to remove selected train jobs?\n(train data remaine)");
                        Window targetWindow = ViewModelBase.GetTargetWindow(this);
                        if (MessageBox.Show(targetWindow, sb.ToString(), AppProvider.Current.SoftwareName, MessageBoxButton.YesNo) == MessageBoxResult.Yes)
                        {
                            foreach (var vm in this.downloadedTrainJobViewModels.ToList())
                            {
                                if (vm.IsSelected)
                                {
                                    lock (lockObject)
                                    {
                                        // Same pattern as the analysis delete: remove and save per
                                        // selected row, under the shared lock.
                                        serverAnalysisSetting.DownloadedTrainJobList.Remove(vm.data);
                                        Save(UserName);
                                    }
                                }
                            }
                            this.Load();
                            this.UpdateDownloadedAnalysisJobViewModels(serverAnalysisSetting);
                            this.UpdateDownloadedTrainJobViewModels(serverAnalysisSetting);
                        }
                    }, () =>
                    {
                        foreach (var vm in this.downloadedTrainJobViewModels)
                        {
                            if (vm.IsSelected)
                            {
                                return true;
                            }
                        }
                        return false;
                    });
                }
                return deleteTrainJobCommand;
            }
        }

        #endregion


        /// <summary>
        /// Hooks the provider's monitor and cancel results. Call it once per instance, since each
        /// call adds another handler, and pair it with Dispose, which removes one of each.
        /// </summary>
        public void Initialize()
        {
            // サーバ一覧更新結果について、結果の通知を受けとる
            WelbetorServerProvider.MonitorComplete += UpdateProcessedJobList;

            // Cancel処理の結果通知
            WelbetorServerProvider.CancelComplete += WelbetorServerProvider_CancelComplete;

        }

        /// <summary>
        /// Fills all lists, then starts the auto-refresh timer; TimerInitialize starts the timer
        /// only when it first creates it, and TimerStart starts it again after a TimerStop.
        /// </summary>
        public void SelectTabInitialize()
        {
            UpdateAllList();

            TimerInitialize();
            TimerStart();
        }

        /// <summary>
        /// MonitorJObList
        /// </summary>
        public void UpdateAllList()
        {
            // Requests the in-progress job list; those collections change when MonitorComplete
            // reaches UpdateProcessedJobList, not in this method.
            WelbetorServerProvider.GetMonitorItemList();
            // The two downloadable updates each call GetDownloadItemList on their own, using Item1
            // for analysis jobs and Item2 for train jobs.
            UpdateDownloadableAnalysisResultJobList();
            UpdateDownloadableTrainResultJobList();
            // Load must run before the two downloaded updates so they read the file's current
            // contents.
            Load();
            UpdateDownloadedAnalysisJobViewModels(serverAnalysisSetting);
            UpdateDownloadedTrainJobViewModels(serverAnalysisSetting);
        }

        /// <summary>
        /// AnalyzerViewModel の IsServerAccessible の変化を受けて行う
        /// </summary>
        public void AddUnderAnalysisJob(List<AnalysisResultJob> underAnalysisItem)
        {
            // Replaces the rows with the given list rather than appending, keeping the selection
            // of rows whose ID is still present.
            UpdateListMain(underAnalysisJobViewModels, underAnalysisItem);
        }

        #region Download関係

        #region UnderAnalysisのGet

        /// <summary>
        /// session管理された解析結果の更新
        /// AccountProvider.SessionValidChanged を受けて行う
        /// </summary>
        public void UpdateDownloadableAnalysisResultJobList()
        {
            // Item1 holds the downloadable analysis jobs; Item2 is used by the train variant.
            var item = WelbetorServerProvider.GetDownloadItemList();

            UpdateListMain(downloadableAnalysisJobViewModels, item.Item1);
        }

        #endregion

        #region Downloaded の Get

        /// <summary>
        /// ダウンロード済み一覧を最新化するために呼ぶ
        /// </summary>
        public void UpdateDownloadedAnalysisJobViewModels(ServerAnalysisSetting ServerAnalysisSetting)
        {
            // The parameter shadows the ServerAnalysisSetting property, so the rows come from the
            // argument, which callers in this class pass as the current field.
            ViewModelBase.ExecInSTAThread(new Action(delegate()
            {
                UpdateListMain(downloadedAnalysisJobViewModels, ServerAnalysisSetting.DownloadedAnalysisJobList);
            }), null, false);
        }

        #endregion

        /// <summary>
        /// ViewModelで発生したダウンロードが成功した際に呼ぶもの
        /// </summary>
        /// <param name="downloadedItem"></param>
        public void AddDownloadedJob(ServerAnalysisResultJobViewModel downloadedItem)
        {

            // Load, add, Save and refresh run under one lock so that two completed downloads are
            // handled one at a time and neither overwrites the other's entry. Rereading first
            // makes the append start from the file's latest contents.
            lock (lockObject)
            {
                Load();
                DownloadedAddResultJobMain(downloadedItem);
                Save(UserName);
                UpdateDownloadedAnalysisJobViewModels(this.serverAnalysisSetting);
            }

        }


        private void DownloadedAddResultJobMain(ServerAnalysisResultJobViewModel downloadedItem)
        {
            // Copies the row into a new job record with Status forced to "Downloaded"; there is no
            // duplicate check, so recording the same ID twice stores two entries.
            AnalysisResultJob target = new AnalysisResultJob();
            target.ID = downloadedItem.ID;
            target.Status = this.DownloadedStatus;
            target.Keyword = downloadedItem.Keyword;
            target.CreateTime = downloadedItem.CreateTime;
            target.StartTime = downloadedItem.StartTime;
            target.EndTime = downloadedItem.EndTime;
            target.ResultStatus = downloadedItem.ResultStatus;
            target.UserOriginalPath = downloadedItem.UserOriginalPath;
            target.UserMachineID = downloadedItem.UserMachineID;
            target.DownloadLocation = downloadedItem.DownloadLocation;
            serverAnalysisSetting.DownloadedAnalysisJobList.Add(target);
        }

        /// <summary>
        /// 解析結果一覧の更新
        /// server情報,一部ファイルのダウンロード
        //        {解析結果ID, [(ファイル名, 上手くいったかどうか, ダウンロードフォルダパス)]
        //        [ (True,bbb,Download path) ]}
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void downloadAnalysisResultWorker_DoWork(object sender, DoWorkEventArgs e)
        {

            List<long> analysisIDs = new List<long>();
            List<long> trainIDs = new List<long>();
            // Each worker carries one job: Download receives a one-element analysis ID array and
            // an empty train array, and its return value becomes e.Result for the completed
            // handler.
            analysisIDs.Add((long)e.Argument);

            e.Result = WelbetorServerProvider.Download(analysisIDs.ToArray(), trainIDs.ToArray());
            analysisIDs.Clear();

        }
        public void downloadAnalysisResultWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {

            // e.Result is read only when DoWork threw nothing; an error, or a result of another
            // type, leaves result null so nothing is recorded. The tuple holds per-job entries
            // (text, job ID, list of paths), a success flag and a string.
            var result = e.Error == null ? e.Result as Tuple<List<Tuple<string, long, List<string>>>, bool, string> : null;

            (sender as BackgroundWorker).DoWork -= downloadAnalysisResultWorker_DoWork;
            (sender as BackgroundWorker).RunWorkerCompleted -= downloadAnalysisResultWorker_RunWorkerCompleted;


            // Records something only when the call reports success; each returned entry is matched
            // to a downloadable row by numeric ID.
            if (result != null && result.Item2)
            {
                //viewのリストからIDが一致するものを検索
                foreach (var viewModel in this.downloadableAnalysisJobViewModels.ToList())
                {
                    foreach (var target in result.Item1)
                    {
                        if (target.Item2 == long.Parse(viewModel.ID))
                        {
                            // The last path in the entry becomes the download location; an entry
                            // with an empty path list throws InvalidOperationException here.
                            viewModel.DownloadLocation = target.Item3.Last();
                            AddDownloadedJob(viewModel);
                        }

                    }
                }
            }

            // Releases the command loop waiting on WaitOne; this must be reached for every job, or
            // the loop never moves on.
            manualResetEvent.Set();
        }

        #endregion



        #region Train関係

        /// <summary>
        /// Replaces the in-progress train rows, keeping the selection of rows whose ID is still
        /// present.
        /// </summary>
        public void AddUnderTrainJob(List<AnalysisResultJob> underTrainItem)
        {
            UpdateListMain(underTrainJobViewModels, underTrainItem);

        }

        #region DownloadableTrainResultのGet

        /// <summary>
        /// session管理された学習結果OKの更新
        /// AccountProvider.SessionValidChanged を受けて行う
        /// </summary>
        public void UpdateDownloadableTrainResultJobList()
        {
            // Item2 holds the downloadable train jobs; Item1 is used by the analysis variant.
            var item = WelbetorServerProvider.GetDownloadItemList();

            UpdateListMain(downloadableTrainJobViewModels, item.Item2);
        }
        #endregion

        #region DownloadedTrain の Get

        /// <summary>
        /// ダウンロード済み一覧を最新化するために呼ぶ
        /// </summary>
        public void UpdateDownloadedTrainJobViewModels(ServerAnalysisSetting ServerAnalysisSetting)
        {
            // As in the analysis version, the rows come from the shadowing parameter, not the
            // property.
            ViewModelBase.ExecInSTAThread(new Action(delegate()
            {
                UpdateListMain(downloadedTrainJobViewModels, ServerAnalysisSetting.DownloadedTrainJobList);
            }), null, false);

        }

        #endregion

        /// <summary>
        /// ViewModelで発生したダウンロードが成功した際に呼ぶもの
        /// </summary>
        /// <param name="downloadedItem"></param>
        public void AddDownloadedTrainJob(ServerAnalysisResultJobViewModel downloadedItem)
        {
            // Same locked load, add, save and refresh sequence as AddDownloadedJob, but for the
            // train list.
            lock (lockObject)
            {
                Load();
                DownloadedAddTrainResultJobMain(downloadedItem);
                Save(UserName);
                UpdateDownloadedTrainJobViewModels(this.serverAnalysisSetting);
            }

        }

        private void DownloadedAddTrainResultJobMain(ServerAnalysisResultJobViewModel downloadedItem)
        {
            // Same copy as for analysis jobs, with Status set to "Downloaded", appended to the
            // train list without a duplicate check.
            AnalysisResultJob target = new AnalysisResultJob();
            target.ID = downloadedItem.ID;
            target.Status = this.DownloadedStatus;
            target.Keyword = downloadedItem.Keyword;
            target.CreateTime = downloadedItem.CreateTime;
            target.StartTime = downloadedItem.StartTime;
            target.EndTime = downloadedItem.EndTime;
            target.ResultStatus = downloadedItem.ResultStatus;
            target.UserOriginalPath = downloadedItem.UserOriginalPath;
            target.UserMachineID = downloadedItem.UserMachineID;
            target.DownloadLocation = downloadedItem.DownloadLocation;
            serverAnalysisSetting.DownloadedTrainJobList.Add(target);
        }

        /// <summary>
        /// 学習結果一覧の更新
        /// server情報,一部ファイルのダウンロード
        //        {学習結果ID, [(ファイル名, 上手くいったかどうか, ダウンロードフォルダパス)]
        //        [ (True,bbb,Download path) ]}
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void downloadTrainResultWorker_DoWork(object sender, DoWorkEventArgs e)
        {

            List<long> analysisIDs = new List<long>();
            List<long> trainIDs = new List<long>();
            // The single train ID goes in the train array and the analysis array stays empty.
            trainIDs.Add((long)e.Argument);

            e.Result = WelbetorServerProvider.Download(analysisIDs.ToArray(), trainIDs.ToArray());
            trainIDs.Clear();

        }
        public void downloadTrainResultWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {

            // Same unpacking as the analysis handler: any error or unexpected result type leaves
            // result null.
            var result = e.Error == null ? e.Result as Tuple<List<Tuple<string, long, List<string>>>, bool, string> : null;

            (sender as BackgroundWorker).DoWork -= downloadTrainResultWorker_DoWork;
            (sender as BackgroundWorker).RunWorkerCompleted -= downloadTrainResultWorker_RunWorkerCompleted;

            if (result != null && result.Item2)
            {
                //viewのリストからIDが一致するものを検索
                foreach (var viewModel in this.downloadableTrainJobViewModels.ToList())
                {
                    foreach (var target in result.Item1)
                    {
                        // IDs are compared as numbers after long.Parse, so a row ID of "007"
                        // matches a returned ID of 7.
                        if (target.Item2 == long.Parse(viewModel.ID))
                        {
                            viewModel.DownloadLocation = target.Item3.Last();
                            AddDownloadedTrainJob(viewModel);
                        }

                    }
                }
            }
            // Releases the waiting train download loop; needed for every job, whatever the
            // outcome.
            manualResetEvent.Set();
        }

        #endregion

        /// <summary>
        /// 命名に誤りあり
        /// Viewから要求を受けて、更新予約、で結果通知受け
        /// </summary>
        /// <param name="analyzeResults"></param>
        /// <param name="trainResults"></param>
        /// <param name="result"></param>
        /// <param name="message"></param>
        public void UpdateProcessedJobList(List<AnalysisResultJob> analyzeResults, List<AnalysisResultJob> trainResults, bool result, string message)
        {
            // The result flag and message are not used; both in-progress lists are replaced with
            // whatever the provider delivered.
            AddUnderAnalysisJob(analyzeResults);
            AddUnderTrainJob(trainResults);
        }

        private void WelbetorServerProvider_CancelComplete(bool arg1, string arg2)
        {
            // A true flag shows a fixed acceptance text; a false one shows the provider's text
            // from arg2.
            MessageBox.Show(arg1 ? "The cancellation process has been accepted. " : arg2
                                        , "Cancel Response"
                                        , System.Windows.MessageBoxButton.OK);
        }

        #region Xml File の I/O　とコピー

        public void Load()
        {
            // Load and Save both use this one file, ServerJobList.xml in the user setting folder.
            string targetPath = Path.Combine(FolderUtil.UserSettingFolder, "ServerJobList.xml");
            // Replaces the whole settings instance rather than merging, so changes left unsaved in
            // the old instance are dropped.
            this.serverAnalysisSetting = ServerAnalysisSetting.Load(targetPath);
        }

        public bool Save(string userName)
        {
            // Without a logged-in user nothing is written and false is returned; the callers in
            // this class ignore the return value.
            if (userName == null)
            {
                return false;
            }
            string targetPath = Path.Combine(FolderUtil.UserSettingFolder, "ServerJobList.xml");
            serverAnalysisSetting.Save(targetPath, userName);
            return true;
        }
        /// <summary>
        /// 解析フォルダ、データフォルダ Open
        /// </summary>
        public Func<string, string, bool> OpenMeasurementDataAction = new Func<string, string, bool>((measurementPath, analysisPath) => { return true; });


        public void OpenProcessedData(ServerAnalysisResultJobViewModel vm)
        {
            // Hands the job's original data path and its download location to a replaceable
            // callback. The default callback does nothing and returns true; after Dispose it is
            // null and this call throws NullReferenceException.
            OpenMeasurementDataAction(vm.UserOriginalPath, vm.DownloadLocation);

        }

        public void OpenParameterFolder(ServerAnalysisResultJobViewModel vm)
        {
            // Uses the location recorded when the download completed.
            WindowUtil.OpenExplorer(vm.DownloadLocation);

        }

        #endregion


        #region MonitorJob系 関係の Utillity

        /// <summary>
        /// server情報,一部ファイルのダウンロード
        /// </summary>
        public List<ServerAnalysisResultJobViewModel> UpdateJobs(System.Collections.ObjectModel.ObservableCollection<ServerAnalysisResultJobViewModel> oldVM, List<AnalysisResultJob> newList)
        {
            // The key is the job ID. If the old collection holds two rows with the same ID,
            // the later row wins.
            Dictionary<string, ServerAnalysisResultJobViewModel> dic = new Dictionary<string, ServerAnalysisResultJobViewModel>();
            foreach (ServerAnalysisResultJobViewModel vm in oldVM)
            {
                dic[vm.ID] = vm;
            }

            // The new rows follow newList's order; old rows whose ID is absent from newList are
            // dropped.
            var newVM = new List<ServerAnalysisResultJobViewModel>();
            foreach (AnalysisResultJob job in newList)
            {

                // Carries selection over by ID: if old row 7 was selected and newList holds 7 and
                // 9, the new row 7 is selected and row 9 keeps the IsSelected it arrived with. The
                // flag is set on the incoming job object itself and is only ever set to true here.
                if (dic.ContainsKey(job.ID) && dic[job.ID].IsSelected == true)
                {
                    job.IsSelected = true;
                }

                // Every row is a new view model, so anything held only on the old view model is
                // not carried over.
                newVM.Add(new ServerAnalysisResultJobViewModel(job));
            }
            return newVM;
        }

        public void UpdateListMain(System.Collections.ObjectModel.ObservableCollection<ServerAnalysisResultJobViewModel> VM, List<AnalysisResultJob> GetList)
        {
            // Builds the new rows before clearing, so an exception in UpdateJobs, for instance
            // from a null list, leaves the collection as it was.
            var ret = UpdateJobs(VM, GetList);
            // Clear raises a Reset notification and each Add below one more, so bound views
            // rebuild the list from scratch.
            VM.Clear();
            // Shares lockObject with the settings updates; a C# lock can be taken again by the
            // thread that already holds it.
            lock (lockObject)
            {
                foreach (ServerAnalysisResultJobViewModel job in ret)
                {
                    VM.Add(job);
                }
            }
        }

        #endregion

        #region IDisposable メンバ

        public void Dispose()
        {
            // After this, OpenProcessedData throws until a new callback is assigned.
            OpenMeasurementDataAction = null;
            // Removes one handler of each kind; the provider is looked up again through
            // AppProvider.Current.
            WelbetorServerProvider.MonitorComplete -= UpdateProcessedJobList;
            WelbetorServerProvider.CancelComplete -= WelbetorServerProvider_CancelComplete;
            if (timer != null)
            {
                // timer_Tick no longer runs after this, and with timer null a later TimerStop does
                // nothing while a later TimerInitialize builds a new timer.
                timer.Tick -= timer_Tick;
                timer = null;
            }
        }

        #endregion
    }

}
