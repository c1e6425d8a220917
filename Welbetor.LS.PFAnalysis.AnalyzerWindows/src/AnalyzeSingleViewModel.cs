/*
 * Connects the base progress view model to the single-analysis provider taken from
 * AppProvider.Current. The constructor subscribes to the provider's progress and completion events
 * and points the time and stop delegates at the provider. Each Start method resets the cancel and
 * mode state, creates the timer, initialises the provider job, starts the provider operation, and
 * then starts the timer. Progress events feed the counts and the message. The completion event
 * stores the result, refreshes the times a final time, and closes the window bound to this view
 * model.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;
using System;
using System.Windows;
using System.Windows.Threading;
using Welbetor.LS.PF.ControlLibrary;
using Welbetor.LS.PFAnalysis.Provider;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    /// <summary>
    // <summary> 解析進捗状況
    /// </summary>
    public class AnalyzeSingleViewModel : AnalyzeProgressViewModel, IDisposable
    {
        bool isSimpleMode = false;                  //簡易解析モード

        //プレビュー処理中に検出レシピが変わっているか検査するための変数
        Model.AnalysisProtocol cacheProtocol = null;

        /// <summary>
        /// Subscribes to whichever provider AppProvider.Current returns at construction; Dispose
        /// unsubscribes from the one it returns at that later time.
        /// </summary>
        public AnalyzeSingleViewModel()
        {
            Analyzer.ProgressChange += Analyzer_ProgressChange;
            Analyzer.Complete += Analyzer_Complete;

            // The base UpdateAnalysisTimes reads these delegates on every timer tick and once more
            // on completion.
            GetElapsedTime = new Func<Tuple<decimal, string>>(() =>
            {
                return Analyzer.ElapsedTime;
            });

            GetRemainingTime = new Func<Tuple<decimal, string>>(() =>
            {
                return Analyzer.RemainingTime;
            });

            StopAnalyzer = new Action(() =>
            {
                // キャンセル
                Analyzer.Stop();
            });
        }

        /// <summary>
        /// None of these properties caches a value; each access reads AppProvider.Current again.
        /// </summary>
        public AccountProvider AccountProvider
        {
            get { return Welbetor.LS.PFAnalysis.Provider.AppProvider.Current.AccountProvider; }
        }

        public SettingProvider SettingProvider
        {
            get { return Welbetor.LS.PFAnalysis.Provider.AppProvider.Current.SettingProvider; }
        }

        public SoftwareStatusProvider StatusProvider
        {
            get { return Welbetor.LS.PFAnalysis.Provider.AppProvider.Current.StatusProvider; }
        }

        public LogProvider Logger
        {
            get { return Welbetor.LS.PFAnalysis.Provider.AppProvider.Current.Logger; }
        }

        public SingleAnalysisProvider Analyzer
        {
            get { return Welbetor.LS.PFAnalysis.Provider.AppProvider.Current.Analyzer; }
        }

        public BatchJobProvider BatchJobProvider
        {
            get { return Welbetor.LS.PFAnalysis.Provider.AppProvider.Current.BatchJobProvider; }
        }

        public AutoAnalysisProvider AutoAnalysisProvider
        {
            get { return Welbetor.LS.PFAnalysis.Provider.AppProvider.Current.AutoAnalysisProvider; }
        }

        public WindowItemProvider WindowItemProvider
        {
            get { return Welbetor.LS.PFAnalysis.Provider.AppProvider.Current.WindowItem; }
        }

        /// <summary>
        /// 解析を開始する
        /// </summary>
        public void Start(string folderSuffix)
        {
            IsCancelBottonEnable = true;
            isSimpleMode = false;
            ShowRemainingTime = false;
            TimerInitialize();
            // A full analysis runs in fast mode only when IsFastAnalysisMode is set; it defaults
            // to true in the base class.
            Analyzer.InitJob(WindowItemProvider.ViewMeasurement, WindowItemProvider.EditProtocol.Source, IsFastAnalysisMode);
            Analyzer.StartAnalysis(folderSuffix);
            TimerStart(); // 「経過時間」「残り時間」用のタイマー開始
        }

        /// <summary>
        /// プレビュー解析を開始する
        /// </summary>
        public void StartPreviewAnalysis(string folderSuffix, bool simpleAnalysis = false, Action<object, EventArgs> oneFieldCompletedEvent = null)
        {
            // Only the preview path clears Result, and unlike the other start methods it leaves
            // ShowRemainingTime unchanged.
            Result = null;
            IsCancelBottonEnable = true;
            isSimpleMode = simpleAnalysis;
            TimerInitialize();

            if (isSimpleMode)
            {
                // The measurement's protocol is saved only in simple mode; Analyzer_Complete
                // writes it back when the job reports Mode.SimpleAnalysis.
                cacheProtocol = WindowItemProvider.ViewMeasurement.Protocol.Source;
            }
            // The preview runs on the object returned by Clone of the edit protocol, and its
            // PreProcessList is cleared.
            Model.AnalysisProtocol protocol = (WindowItemProvider.EditProtocol.Source.Clone() as Model.AnalysisProtocol);

            //プレビュー作成に前処理は不要
            protocol.PreProcessList = null;

            // Preview jobs always pass true for the third argument, whatever IsFastAnalysisMode
            // holds.
            Analyzer.InitJob(WindowItemProvider.ViewMeasurement, protocol, true);
            Analyzer.StartPreviewAnalysis(folderSuffix, simpleAnalysis, oneFieldCompletedEvent);
            TimerStart(); // 「経過時間」「残り時間」用のタイマー開始
        }

        /// <summary>
        /// 教師データを作成する
        /// </summary>
        public void StartTrain(string folderSuffix, string trainDataPath, Model.AnalysisProtocol analysisProtocol)
        {
            IsCancelBottonEnable = true;
            isSimpleMode = false;
            ShowRemainingTime = false;
            TimerInitialize();
            // Training uses the InitJob overload that takes a data path and an explicit protocol
            // instead of the current measurement.
            Analyzer.InitJob(trainDataPath, analysisProtocol);
            Analyzer.StartTrain(folderSuffix);
            TimerStart();
        }

        /// <summary>
        /// ゲート画像作成開始
        /// </summary>
        public void StartGatePreview(string folderSuffix, Action<object, EventArgs> oneFieldCompletedEvent)
        {
            IsCancelBottonEnable = true;
            isSimpleMode = false;
            ShowRemainingTime = false;
            TimerInitialize();
            // Gate previews are set up like a full analysis but start the gate-preview operation,
            // which reports each finished field through the callback.
            Analyzer.InitJob(WindowItemProvider.ViewMeasurement, WindowItemProvider.EditProtocol.Source, IsFastAnalysisMode);
            Analyzer.StartGatePreview(folderSuffix, oneFieldCompletedEvent);
            TimerStart();
        }


        /// <summary>
        /// maxCount is the total. A null count leaves the current value as it
        /// is, but the message is always replaced, even with null.
        /// </summary>
        private void Analyzer_ProgressChange(Provider.AnalysisJobProvider sender, int? completedCount, int? maxCount, string message)
        {
            if (completedCount.HasValue)
            {
                // CompletedCount is set before MaxCount, so its remaining-time check uses the new
                // count, and Progress may be announced twice for one event.
                CompletedCount = completedCount.Value;
            }
            if (maxCount.HasValue)
            {
                MaxCount = maxCount.Value;
            }
            Message = message;
        }

        private void Analyzer_Complete(Provider.AnalysisJobProvider sender, bool result, Provider.AnalysisJobProvider.Mode mode, string message)
        {
            // Result is set first, before the timer stops, so bindings see the outcome before the
            // window closes.
            Result = result;

            TimerStop();
            // Stopping the timer and then refreshing once makes the shown times the final values
            // rather than those from the last tick.
            UpdateAnalysisTimes();

            // Only Mode.SimpleAnalysis counts as a preview here; for it, the saved protocol is
            // restored through SetProtocol with the preview flag.
            bool isPreview = mode == AnalysisJobProvider.Mode.SimpleAnalysis;
            if (isPreview)
            {
                //プレビュー処理中に変更されている可能があるため
                //プレビュー処理中の計測レシピレシピに戻しておく
                WindowItemProvider.ViewMeasurement.Protocol.SetProtocol(cacheProtocol, isPreview);
            }

            // SuspendCloseWindow is cleared before the window found for this view model is closed;
            // if no window is found, nothing is closed.
            SuspendCloseWindow = false;
            Window window = ViewModelBase.GetTargetWindow(this);
            if (window != null)
            {
                window.Close();
            }
        }

        public override void Dispose()
        {
            // The base Dispose detaches the timer first, and then both provider event handlers are
            // removed.
            base.Dispose();
            Analyzer.ProgressChange -= Analyzer_ProgressChange;
            Analyzer.Complete -= Analyzer_Complete;
        }
    }
}
