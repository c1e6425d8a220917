/*
 * Runs a deep-learning threshold training job as a chain of modal windows: a first analysis, then
 * creation of training data, then a training monitor. The constructor subscribes either to the
 * DeepImageThresholdProvider events or, in simple mode, only to the SingleAnalysisProvider events,
 * and points the progress view model's elapsed, remaining and stop delegates at that provider.
 * Start begins the analysis and then shows the windows. Each ShowDialog blocks until a completion
 * handler, marshalled to the UI thread through DoInvok, stores a result flag and closes the
 * window, and that flag decides whether the next stage opens. Dispose must be called to detach the
 * handlers the constructor attached.
 */
using Welbetor.LS.PF.ControlLibrary;
using Welbetor.LS.PFAnalysis.Provider;
using Welbetor.LS.PFAnalysis.ServiceModel.DeepLearning;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Linq;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    public class DeepImageThresholdViewModel : ViewModelBase
    {
        private AnalyzeProgressViewModel analyzeProgressViewModel = new AnalyzeProgressViewModel() { IsShowCheckStopWindow = true, IsFastAnalysisMode = false} ;
        public AnalyzeProgressViewModel AnalyzeProgressViewModel
        {
            get
            {
                return analyzeProgressViewModel;
            }
        }

        private DeepImageThresholdTrainMonitorViewModel deepImageThresholdTrainMonitorViewModel = new DeepImageThresholdTrainMonitorViewModel();
        public DeepImageThresholdTrainMonitorViewModel DeepImageThresholdTrainMonitorViewModel
        {
            get
            {
                return deepImageThresholdTrainMonitorViewModel;
            }
        }

        /// <summary>
        /// Fixed at construction; it chooses both which provider events are wired and which window
        /// sequence Start runs, and Dispose relies on it to undo the same wiring.
        /// </summary>
        private bool simpleWindowMode = false;
        private AnalyzeSingleWindow firstWindow = null;
        private WaitProgressWindow waitProgressWindow = null;
        private DeepImageThresholdTrainMonitorWindow deepImageThresholdTrainMonitorWindow = null;
        /// <summary>
        /// Set from the data-creation result and handed to the monitor window; it stays null when
        /// no folder dictionary arrives.
        /// </summary>
        private List<string> seriesNames = null;
        /// <summary>
        /// Stage results, written by the completion handlers just before they close the matching
        /// window; StartWindow reads the first two after ShowDialog returns. All start false, so a
        /// window closed any other way counts as failure.
        /// </summary>
        private bool resultFirstWindow;
        private bool resultCreationTrainDataWindow;
        private bool resultTrainMonitorWindow;

        public DeepImageThresholdProvider Analyzer
        {
            get
            {
                return AppProvider.Current.Analyzer.DeepImageThresholdProvider;
            }
        }

        public SingleAnalysisProvider SingleAnalyzer
        {
            get
            {
                return AppProvider.Current.Analyzer;
            }
        }

        public SettingProvider SettingProvider
        {
            get
            {
                return AppProvider.Current.SettingProvider;
            }
        }

        public WindowItemProvider WindowItemProvider
        {
            get
            {
                return AppProvider.Current.WindowItem;
            }
        }

        /// <summary>
        /// Both branches bind the three AnalyzeProgressViewModel delegates, so the progress window
        /// reads times from, and stops work on, whichever provider the mode uses.
        /// </summary>
        public DeepImageThresholdViewModel(bool simpleWindowMode = false)
        {
            this.simpleWindowMode = simpleWindowMode;
            resultFirstWindow = false;
            resultTrainMonitorWindow = false;

            firstWindow = null;
            deepImageThresholdTrainMonitorWindow = null;
            seriesNames = null;

            if(!simpleWindowMode)
            {
                // Event
                Analyzer.FirstAnalysisStarted += Analyzer_FirstAnalysisStarted;
                Analyzer.FirstAnalysisProgressChanged += Analyzer_FirstAnalysisProgressChanged;
                Analyzer.FirstAnalysisCompleted += Analyzer_FirstAnalysisCompleted;
                Analyzer.CreationDataStarted += Analyzer_CreationDataStarted;
                Analyzer.CreationDataProgressChanged += Analyzer_CreationDataProgressChanged;
                Analyzer.CreationDataErrorOccured += Analyzer_CreationDataErrorOccured;
                Analyzer.CreationDataCompleted += Analyzer_CreationDataCompleted;

                Analyzer.TrainStarted += Analyzer_TrainStarted;
                Analyzer.TrainProgressChanged += Analyzer_TrainProgressChanged;
                Analyzer.TrainEstimatedTimeChanged += Analyzer_TrainEstimatedTimeChanged;
                Analyzer.TrainLossValueChanged += Analyzer_TrainLossValueChanged;
                Analyzer.TrainErrorOccured += Analyzer_TrainErrorOccured;
                Analyzer.TrainCompleted += Analyzer_TrainCompleted;

                this.AnalyzeProgressViewModel.GetElapsedTime = () => { return Analyzer.ElapsedTime; };
                this.AnalyzeProgressViewModel.GetRemainingTime = () => { return Analyzer.RemainingTime; };
                this.AnalyzeProgressViewModel.StopAnalyzer = () => { Analyzer.Stop(); };
            }
            else
            {
                // Event
                SingleAnalyzer.ProgressChange += SingleAnalyzer_ProgressChange;
                SingleAnalyzer.Complete += SingleAnalyzer_Complete;

                this.AnalyzeProgressViewModel.GetElapsedTime = () => { return SingleAnalyzer.ElapsedTime; };
                this.AnalyzeProgressViewModel.GetRemainingTime = () => { return SingleAnalyzer.RemainingTime; };
                this.AnalyzeProgressViewModel.StopAnalyzer = () => { SingleAnalyzer.Stop(); };
            }
        }

        /// <summary>
        /// Starts the analysis before the first window opens. Start then blocks inside StartWindow
        /// or StartWindowSimpleMode until the last modal window closes.
        /// </summary>
        public void Start(string analysisKeyword2)
        {
            Analyzer.Dispatcher = Application.Current.Dispatcher;
            SingleAnalyzer.InitJob(WindowItemProvider.ViewMeasurement, WindowItemProvider.EditProtocol.Source, false);
            SingleAnalyzer.StartAnalysis(analysisKeyword2);

            if (!simpleWindowMode)
            {
                StartWindow();
            }
            else
            {
                StartWindowSimpleMode();
            }
        }

        /// <summary>
        /// Each stage returns early when its flag is false, so a failed or stopped first analysis
        /// skips data creation, and a failed data creation skips the monitor.
        /// </summary>
        private void StartWindow()
        {
            Window owner = GetTargetWindow(this);

            // SingleAnalyzer起動
            firstWindow = new AnalyzeSingleWindow();
            firstWindow.Owner = owner;
            firstWindow.DataContext = this.analyzeProgressViewModel;
            firstWindow.ShowDialog();
            if(!this.resultFirstWindow)
            {
                // 失敗もしくは止められた場合、学習は中止する。
                return;
            }

            // CreationTrainDataProvider起動
            waitProgressWindow = new WaitProgressWindow(true, false);
            waitProgressWindow.Owner = owner;
            // Passes the training-data provider's Stop method to the wait window;
            // Analyzer_CreationDataCompleted is what closes this window.
            waitProgressWindow.ShowDialogForProvider(Analyzer.DeepImageThresholdTrainDataProvider.Stop);
            if(!this.resultCreationTrainDataWindow)
            {
                return;
            }

            // モニタ起動
            deepImageThresholdTrainMonitorWindow = new DeepImageThresholdTrainMonitorWindow();
            // seriesNames comes from Analyzer_CreationDataCompleted and is null if that event
            // delivered no dictionary.
            deepImageThresholdTrainMonitorWindow.Initialize(this.seriesNames);
            deepImageThresholdTrainMonitorWindow.Owner = owner;
            deepImageThresholdTrainMonitorWindow.DataContext = this.DeepImageThresholdTrainMonitorViewModel;
            deepImageThresholdTrainMonitorWindow.ShowDialog();
        }

        /// <summary>
        /// Shows only the analysis window, which SingleAnalyzer_Complete closes; no result flag is
        /// checked afterwards.
        /// </summary>
        private void StartWindowSimpleMode()
        {
            Window owner = GetTargetWindow(this);

            // SingleAnalyzer起動
            firstWindow = new AnalyzeSingleWindow();
            firstWindow.Owner = owner;
            firstWindow.DataContext = this.analyzeProgressViewModel;
            firstWindow.ShowDialog();
        }

        /// <summary>
        /// Dispatcher.Invoke runs the action synchronously on the UI thread, which WPF window and
        /// timer calls need when provider events are raised on another thread.
        /// </summary>
        private void DoInvok(Action act)
        {
            Application.Current.Dispatcher.Invoke(act);
        }

        private void Analyzer_FirstAnalysisStarted(DeepImageThresholdProvider sender, string arg2)
        {
            Action act = () =>
            {
                this.analyzeProgressViewModel.TimerInitialize();
                this.analyzeProgressViewModel.TimerStart();
            };
            DoInvok(act);
        }

        private void Analyzer_FirstAnalysisProgressChanged(DeepImageThresholdProvider sender, int? completedCount, int? maxCount, string msg)
        {
            // A null count leaves the previous value in place, so a message-only update does not
            // reset the bar. Unlike the start and completion handlers, this sets the properties
            // directly rather than through DoInvok.
            if (completedCount != null)
            {
                this.analyzeProgressViewModel.CompletedCount = (int)completedCount;
            }

            if (maxCount != null)
            {
                this.analyzeProgressViewModel.MaxCount = (int)maxCount;
            }

            this.analyzeProgressViewModel.Message = msg;
        }

        private void Analyzer_FirstAnalysisCompleted(DeepImageThresholdProvider sender, bool result, string msg)
        {
            Action act = () =>
            {
                this.analyzeProgressViewModel.TimerStop();

                // The flag is stored before Close, so it already holds the outcome once ShowDialog
                // returns in StartWindow; when no window was shown, the flag is left unchanged.
                if (firstWindow != null)
                {
                    resultFirstWindow = result;
                    firstWindow.Close();
                }
            };
            DoInvok(act);
        }

        private void Analyzer_CreationDataStarted(DeepImageThresholdProvider sender, bool result, string msg)
        {
        }

        private void Analyzer_CreationDataProgressChanged(DeepImageThresholdProvider sender, int? completedJob, int? totalJob)
        {
            Action act = () =>
            {
                if (completedJob != null && totalJob != null)
                {
                    // The percentage is truncated toward zero: 3 of 8 jobs gives 37.5, stored as
                    // 37. It only updates when both counts are present.
                    this.waitProgressWindow.Percentage = (int)((double)(int)completedJob * 1.0 / (double)(int)totalJob * 100);
                }
            };
            DoInvok(act);
        }

        private void Analyzer_CreationDataErrorOccured(DeepImageThresholdProvider sender, string msg)
        {
        }

        private void Analyzer_CreationDataCompleted(DeepImageThresholdProvider sender, bool result, Dictionary<string, string> folderDiscriptionDic)
        {
            Action act = () =>
            {
                if (folderDiscriptionDic != null)
                {
                    // Only the dictionary's values, the folder descriptions, become series names,
                    // in the dictionary's enumeration order.
                    this.seriesNames = folderDiscriptionDic.Values.ToList();
                }

                // Stored before the wait window is closed, so StartWindow can read it as soon as
                // that window's modal call ends.
                resultCreationTrainDataWindow = result;

                if (waitProgressWindow != null)
                {
                    this.waitProgressWindow.Close();
                }
            };
            DoInvok(act);
        }

        private void Analyzer_TrainStarted(DeepImageThresholdProvider sender)
        {
            // When training begins, hands the monitor view model the training settings, the log
            // folder and the train provider's Stop method.
            DeepImageThresholdTrainProvider deepImageThresholdTrainingProvider = Analyzer.DeepImageThresholdTrainProvider;
            deepImageThresholdTrainMonitorViewModel.Initialize(deepImageThresholdTrainingProvider.DeepLearningTrainSetting, deepImageThresholdTrainingProvider.LogFolder, deepImageThresholdTrainingProvider.Stop);
        }

        /// <summary>
        /// Progress, estimated time and loss values go unchanged to the monitor view model, without
        /// passing through DoInvok.
        /// </summary>
        private void Analyzer_TrainProgressChanged(DeepImageThresholdProvider sender, double progress)
        {
            deepImageThresholdTrainMonitorViewModel.UpdateProgress(progress);
        }

        private void Analyzer_TrainEstimatedTimeChanged(DeepImageThresholdProvider sender, string estimatedTime)
        {
            deepImageThresholdTrainMonitorViewModel.UpdateEstimatedTime(estimatedTime);
        }

        private void Analyzer_TrainLossValueChanged(DeepImageThresholdProvider sender, string description, int iter, float loss)
        {
            deepImageThresholdTrainMonitorViewModel.UpdateLossValue(description, iter, loss);
        }

        private void Analyzer_TrainErrorOccured(DeepImageThresholdProvider sender, string msg)
        {
            Action act = () =>
            {
                if (deepImageThresholdTrainMonitorWindow != null)
                {
                    // IsClosed guards against closing a monitor window that the user or another
                    // handler already closed.
                    if(!deepImageThresholdTrainMonitorWindow.IsClosed)
                    {
                        deepImageThresholdTrainMonitorWindow.Close();
                    }
                }
            };
            DoInvok(act);
        }

        private void Analyzer_TrainCompleted(DeepImageThresholdProvider sender, bool result, string description)
        {
            Action act = () =>
            {
                if (deepImageThresholdTrainMonitorWindow != null)
                {
                    // The training result is recorded only when a monitor window exists.
                    resultTrainMonitorWindow = result;
                    if (!deepImageThresholdTrainMonitorWindow.IsClosed) 
                    {
                        deepImageThresholdTrainMonitorWindow.Close();
                    }
                }
            };
            DoInvok(act);
        }

        private void SingleAnalyzer_ProgressChange(AnalysisJobProvider arg1, int? completedCount, int? maxCount, string msg)
        {
            if (completedCount != null)
            {
                this.analyzeProgressViewModel.CompletedCount = (int)completedCount;
            }

            if (maxCount != null)
            {
                this.analyzeProgressViewModel.MaxCount = (int)maxCount;
            }

            this.analyzeProgressViewModel.Message = msg;
        }

        private void SingleAnalyzer_Complete(AnalysisJobProvider arg1, bool result, AnalysisJobProvider.Mode arg3, string msg)
        {
            // Simple mode records no result; any completion, successful or not, just closes the
            // analysis window.
            if (firstWindow != null)
            {
                firstWindow.Close();
            }
        }

        /// <summary>
        /// Removes exactly the handlers the constructor added, chosen by the same simpleWindowMode
        /// value. Without this call, the providers reached through AppProvider keep a reference to
        /// this instance and keep calling its handlers.
        /// </summary>
        public void Dispose()
        {
            if(!simpleWindowMode)
            {
                Analyzer.FirstAnalysisStarted -= Analyzer_FirstAnalysisStarted;
                Analyzer.FirstAnalysisProgressChanged -= Analyzer_FirstAnalysisProgressChanged;
                Analyzer.FirstAnalysisCompleted -= Analyzer_FirstAnalysisCompleted;
                Analyzer.CreationDataStarted -= Analyzer_CreationDataStarted;
                Analyzer.CreationDataProgressChanged -= Analyzer_CreationDataProgressChanged;
                Analyzer.CreationDataErrorOccured -= Analyzer_CreationDataErrorOccured;
                Analyzer.CreationDataCompleted -= Analyzer_CreationDataCompleted;
                Analyzer.TrainStarted -= Analyzer_TrainStarted;
                Analyzer.TrainProgressChanged -= Analyzer_TrainProgressChanged;
                Analyzer.TrainEstimatedTimeChanged -= Analyzer_TrainEstimatedTimeChanged;
                Analyzer.TrainLossValueChanged -= Analyzer_TrainLossValueChanged;
                Analyzer.TrainErrorOccured -= Analyzer_TrainErrorOccured;
                Analyzer.TrainCompleted -= Analyzer_TrainCompleted;
            }
            else
            {
                SingleAnalyzer.ProgressChange -= SingleAnalyzer_ProgressChange;
                SingleAnalyzer.Complete -= SingleAnalyzer_Complete;
            }
        }
    }
}
