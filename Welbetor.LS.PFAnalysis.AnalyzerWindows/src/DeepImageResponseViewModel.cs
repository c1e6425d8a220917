/*
 * Runs a deep-image-response analysis for the user: it starts the analysis job, shows modal
 * progress windows, and turns provider events into progress updates and window closings. In full
 * mode the run is a chain of four modal dialogs: first analysis, training-data creation, training
 * monitor and second analysis. StartWindow shows them one after another, and each is closed by its
 * matching completion event, which first records a success flag; the chain stops at the first
 * dialog whose flag is still false. In simple mode only the first analysis dialog is shown, and
 * the single-job provider's events drive it. The subscriptions made in the constructor stay in
 * place until Dispose removes the same set, chosen by the stored mode.
 */
using GalaSoft.MvvmLight.CommandWpf;
using System;
using System.Windows;
using Welbetor.LS.PF.ControlLibrary;
using Welbetor.LS.PFAnalysis.DeepLearningTool;
using Welbetor.LS.PFAnalysis.Model;
using Welbetor.LS.PFAnalysis.Provider;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    public class DeepImageResponseViewModel : ViewModelBase
    {
        /// <summary>
        /// One progress view model serves as DataContext for both the first and the second analysis
        /// window, so counts, message and timer state carry over from one phase into the next.
        /// </summary>
        AnalyzeProgressViewModel analyzeProgressViewModel = new AnalyzeProgressViewModel()
        {
            IsShowCheckStopWindow = true,
            IsFastAnalysisMode = false,
        };
        /// <summary>
        /// Bound to the training monitor window; it is filled only by the Train* handlers below.
        /// </summary>
        TrainMonitorViewModel trainMonitorViewModel = new TrainMonitorViewModel();

        public AnalyzeProgressViewModel AnalyzeProgressViewModel { get { return analyzeProgressViewModel; } }
        public TrainMonitorViewModel TrainMonitorViewModel { get { return trainMonitorViewModel; } }


        /// <summary>
        /// Fixed at construction. It selects both which provider's events are subscribed and which
        /// window flow Start runs, and Dispose reads it to remove the matching subscriptions.
        /// </summary>
        private bool simpleWindowMode = false;

        /// <summary>
        /// Result flags and window references are reset here so that StartWindow's checks read
        /// false unless a completion handler has set them. resultCreationTrainDataWindow is not
        /// reset, but as a bool field it starts false.
        /// </summary>
        public DeepImageResponseViewModel(bool simpleWindowMode = false)
        {
            this.simpleWindowMode = simpleWindowMode;
            resultFirstWindow = false;
            resultSecondWindow = false;
            resultTrainMonitorWindow = false;

            firstWindow = null;
            secondWindow = null;
            trainMonitorWindow = null;

            if (!simpleWindowMode)
            {
                // Full mode listens to the deep-image provider through every phase. Each phase's
                // completion handler is the only place that closes that phase's dialog with a
                // result.
                Analyzer.FirstAnalysisStarting += Analyzer_FirstAnalysisStarting;
                Analyzer.FirstAnalysisStarted += Analyzer_FirstAnalysisStarted;
                Analyzer.FirstAnalysisProgressChanged += Analyzer_FirstAnalysisProgressChanged;
                Analyzer.FirstAnalysisCompleted += Analyzer_FirstAnalysisCompleted;

                Analyzer.CreationDataStarted += Analyzer_CreationDataStarted;
                Analyzer.CreationDataProgressChanged += Analyzer_CreationDataProgressChanged;
                Analyzer.CreationDataErrorOccured += Analyzer_CreationDataErrorOccured;
                Analyzer.CreationDataComplete += Analyzer_CreationDataComplete;

                Analyzer.TrainStarted += Analyzer_TrainStarted;
                Analyzer.TrainProgressChanged += Analyzer_TrainProgressChanged;
                Analyzer.TrainProgressInformationChanged += Analyzer_TrainProgressInformationChanged;
                Analyzer.TrainEstimatedTimeChanged += Analyzer_TrainEstimatedTimeChanged;
                Analyzer.TrainLossValueChanged += Analyzer_TrainLossValueChanged;
                Analyzer.TrainParameterExistChanged += Analyzer_TrainParameterExistChanged;
                Analyzer.TrainErrorOccured += Analyzer_TrainErrorOccured;
                Analyzer.TrainComplete += Analyzer_TrainComplete;

                Analyzer.SecondAnalysisStarting += Analyzer_SecondAnalysisStarting;
                Analyzer.SecondAnalysisStarted += Analyzer_SecondAnalysisStarted;
                Analyzer.SecondAnalysisProgressChanged += Analyzer_SecondAnalysisProgressChanged;
                Analyzer.SecondAnalysisCompleted += Analyzer_SecondAnalysisCompleted;

                // These delegates let the progress view model read elapsed and remaining time and
                // request a stop without depending on a provider type. Each mode points them at
                // the provider whose events it follows.
                AnalyzeProgressViewModel.GetElapsedTime = () => { return Analyzer.ElapsedTime; };
                AnalyzeProgressViewModel.GetRemainingTime = () => { return Analyzer.RemainingTime; };
                AnalyzeProgressViewModel.StopAnalyzer = () => { Analyzer.Stop(); };
            }
            else
            {
                // Simple mode listens only to the single-job provider, whose Complete event closes
                // the one window.
                SingleAnalyzer.ProgressChange += SingleAnalyzer_ProgressChange;
                SingleAnalyzer.Complete += SingleAnalyzer_Complete;
                AnalyzeProgressViewModel.GetElapsedTime = () => { return SingleAnalyzer.ElapsedTime; };
                AnalyzeProgressViewModel.GetRemainingTime = () => { return SingleAnalyzer.RemainingTime; };
                AnalyzeProgressViewModel.StopAnalyzer = () => { SingleAnalyzer.Stop(); };
            }
        }

        /// <summary>
        /// Starts the job and then blocks in modal dialogs until the flow ends, because ShowDialog
        /// does not return until its window closes. The job is started before any dialog is shown,
        /// so the completion events are what end each dialog.
        /// </summary>
        public void Start(string analysisKeyword2)
        {
            // Hands the deep-image provider the UI dispatcher before the job is initialised and
            // started.
            Analyzer.Dispatcher = Application.Current.Dispatcher;
            // The job is built from the currently viewed measurement and the edited protocol's
            // source. This happens in both modes, since Analyzer is reached through
            // SingleAnalyzer.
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
        /// Each dialog is shown only if the previous phase reported success. A dialog closed any
        /// other way leaves its flag false and ends the chain. For example, if
        /// FirstAnalysisCompleted reports false, the wait, training and second windows are never
        /// created.
        /// </summary>
        private void StartWindow()
        {
            var ownerWindow = GetTargetWindow(this);

            firstWindow = new AnalyzeSingleWindow();
            firstWindow.Owner = ownerWindow;
            firstWindow.DataContext = analyzeProgressViewModel;
            firstWindow.ShowDialog();

            // resultFirstWindow is set only by Analyzer_FirstAnalysisCompleted, just before it
            // closes firstWindow.
            if (!resultFirstWindow)
            {
                return;
            }

            waitProgressWindow = new WaitProgressWindow(true, false);
            waitProgressWindow.Owner = ownerWindow;
            // Hands the wait window the train-data provider's Stop method as the action it can
            // invoke. The dialog blocks until Analyzer_CreationDataComplete closes it.
            waitProgressWindow.ShowDialogForProvider(Analyzer.DeepImageResponseTrainDataProvider.Stop);

            if (!resultCreationTrainDataWindow)
            {
                return;
            }

            // The training monitor closes either on TrainComplete, which records the result, or on
            // TrainErrorOccured, which leaves resultTrainMonitorWindow false and so skips the
            // second analysis.
            trainMonitorWindow = new TrainMonitorWindow();
            trainMonitorWindow.Owner = ownerWindow;
            trainMonitorWindow.DataContext = TrainMonitorViewModel;
            trainMonitorWindow.ShowDialog();
            if (!resultTrainMonitorWindow)
            {
                return;
            }

            // Reuses analyzeProgressViewModel. Its timer is started again by SecondAnalysisStarted
            // without being re-initialised.
            secondWindow = new AnalyzeSingleWindow();
            secondWindow.Owner = ownerWindow;
            secondWindow.DataContext = analyzeProgressViewModel;
            secondWindow.ShowDialog();
        }


        /// <summary>
        /// Shows only the first analysis window. SingleAnalyzer_Complete closes it, and no result
        /// flag is consulted afterwards.
        /// </summary>
        private void StartWindowSimpleMode()
        {
            var ownerWindow = GetTargetWindow(this);
            firstWindow = new AnalyzeSingleWindow();
            firstWindow.Owner = ownerWindow;
            firstWindow.DataContext = analyzeProgressViewModel;
            firstWindow.ShowDialog();
        }

        #region アナライザーイベント処理

        /// <summary>
        /// Runs the action synchronously on the application's UI dispatcher, blocking the calling
        /// thread until the action finishes. Handlers use it for anything that touches windows,
        /// protocol state or timers.
        /// </summary>
        void DoInvok(Action act)
        {
            Application.Current.Dispatcher.Invoke(act);
        }

        AnalyzeSingleWindow firstWindow;
        AnalyzeSingleWindow secondWindow;
        WaitProgressWindow waitProgressWindow;
        TrainMonitorWindow trainMonitorWindow;

        /// <summary>
        /// Written only by the completion handlers, each just before it closes its window, and read
        /// by StartWindow after the corresponding ShowDialog returns.
        /// </summary>
        bool resultFirstWindow;
        bool resultSecondWindow;
        bool resultCreationTrainDataWindow;
        bool resultTrainMonitorWindow;

        /// <summary>
        /// Before the first analysis runs, loads the provider-supplied protocol into the edited
        /// protocol and pushes it to the viewer. This is done on the UI thread via DoInvok.
        /// </summary>
        void Analyzer_FirstAnalysisStarting(Provider.DeepImageResponseProvider arg1, Model.AnalysisProtocol protocol)
        {
            Action act = () =>
            {
                WindowItemProvider.EditProtocol.SetProtocol(protocol, false);
                WindowItemProvider.ViewCommands.SetProtocolToViewerCommand.Execute(new Tuple<bool, bool, PropertyViewerViewModel.TabName>(true, false, PropertyViewerViewModel.TabName.None));
            };

            DoInvok(act);
        }

        /// <summary>
        /// Resets and starts the elapsed-time timer. This is the only place TimerInitialize is
        /// called, so the second phase continues from this timer's state.
        /// </summary>
        void Analyzer_FirstAnalysisStarted(DeepImageResponseProvider sender, string arg2)
        {
            Action act = () =>
            {
                analyzeProgressViewModel.TimerInitialize();
                analyzeProgressViewModel.TimerStart();
            };

            DoInvok(act);
        }

        /// <summary>
        /// Null counts leave the previous CompletedCount or MaxCount unchanged, while Message is
        /// always overwritten with whatever msg holds.
        /// </summary>
        void Analyzer_FirstAnalysisProgressChanged(Provider.DeepImageResponseProvider sender, int? completedCount, int? maxCount, string msg)
        {
            if (completedCount.HasValue)
            {
                analyzeProgressViewModel.CompletedCount = completedCount.Value;
            }

            if (maxCount.HasValue)
            {
                analyzeProgressViewModel.MaxCount = maxCount.Value;
            }

            analyzeProgressViewModel.Message = msg;
        }

        /// <summary>
        /// The timer is stopped even if no window exists. The result is recorded only when
        /// firstWindow has been created, and it is stored before Close so StartWindow sees it once
        /// ShowDialog returns.
        /// </summary>
        void Analyzer_FirstAnalysisCompleted(DeepImageResponseProvider sender, bool result, string msg)
        {
            Action act = () =>
            {
                analyzeProgressViewModel.TimerStop();

                if (firstWindow != null)
                {
                    resultFirstWindow = result;
                    firstWindow.Close();
                }
            };

            DoInvok(act);
        }


        void Analyzer_CreationDataStarted(Provider.DeepImageResponseTrainDataProvider obj)
        {

        }

        /// <summary>
        /// Updates the wait window only when both counts are present. The percentage is truncated
        /// toward zero; for example, 3 of 8 jobs gives 0.375 × 100 = 37.5, shown as 37.
        /// </summary>
        void Analyzer_CreationDataProgressChanged(Provider.DeepImageResponseTrainDataProvider arg1, int? completedJob, int? totalJob)
        {
            Action act = () =>
            {
                if (completedJob.HasValue && totalJob.HasValue)
                {
                    waitProgressWindow.Percentage = (int)((((double)completedJob * 1) / ((double)totalJob)) * 100);
                }
            };

            DoInvok(act);
        }

        void Analyzer_CreationDataErrorOccured(Provider.DeepImageResponseTrainDataProvider arg1, string msg)
        {

        }

        /// <summary>
        /// Records whether training data was created and closes the wait dialog, which lets
        /// StartWindow either open the training monitor or stop.
        /// </summary>
        void Analyzer_CreationDataComplete(Provider.DeepImageResponseTrainDataProvider arg1, bool result, string trainDataFullPath)
        {
            Action act = () =>
            {
                if (waitProgressWindow != null)
                {
                    resultCreationTrainDataWindow = result;
                    waitProgressWindow.Close();
                }
            };

            DoInvok(act);
        }


        void Analyzer_TrainStarted(Provider.DeepLearningTrainProvider arg1, string arg2)
        {
            // Gives the monitor the training parameters and the train provider's Stop method, so
            // the monitor view model can invoke it.
            trainMonitorViewModel.Initialize(Analyzer.DeepLearningTrainProvider.DeepLearningTrainParameter,
                                     Analyzer.DeepLearningTrainProvider.Stop);
        }

        /// <summary>
        /// The train progress handlers forward their values to the monitor view model directly,
        /// without going through DoInvok.
        /// </summary>
        void Analyzer_TrainProgressChanged(Provider.DeepLearningTrainProvider arg1, double progress)
        {
            trainMonitorViewModel.UpdateProgress(progress);
        }                          

        void Analyzer_TrainProgressInformationChanged(Provider.DeepLearningTrainProvider arg1, int currentIteration, int totalIteration, int epoch)
        {
            trainMonitorViewModel.UpdateProgressInformation(currentIteration, totalIteration, epoch);
        }

        void Analyzer_TrainLossValueChanged(Provider.DeepLearningTrainProvider arg1, int iter, float loss)
        {
            trainMonitorViewModel.UpdateLossValue(iter, loss);
        }

        void Analyzer_TrainParameterExistChanged(Provider.DeepLearningTrainProvider arg1, bool result, string name, string fullpath)
        {
            trainMonitorViewModel.UpdateParameterFile(result, name, fullpath);
        }

        void Analyzer_TrainEstimatedTimeChanged(Provider.DeepLearningTrainProvider arg1, string estimatedTime)
        {
            trainMonitorViewModel.UpdateEstimatedTime(estimatedTime);
        }

        /// <summary>
        /// Closes the monitor without touching resultTrainMonitorWindow, so the flag stays false
        /// and StartWindow returns before the second analysis. The IsClosed check avoids closing a
        /// window that is already closed.
        /// </summary>
        void Analyzer_TrainErrorOccured(Provider.DeepLearningTrainProvider arg1, string msg)
        {
            Action act = () =>
            {
                if (trainMonitorWindow != null && !trainMonitorWindow.IsClosed)
                {
                    trainMonitorWindow.Close();
                }
            };

            DoInvok(act);
        }

        /// <summary>
        /// Records the training result whenever the monitor window exists, and closes it only if it
        /// is still open. The flag is therefore set even if an error already closed the window,
        /// though by then StartWindow has moved past its check.
        /// </summary>
        void Analyzer_TrainComplete(Provider.DeepLearningTrainProvider arg1, bool result, string train_parameter_fullpath)
        {
            Action act = () =>
            {
                if (trainMonitorWindow != null)
                {
                    resultTrainMonitorWindow = result;
                    if (!trainMonitorWindow.IsClosed)
                    {
                        trainMonitorWindow.Close();
                    }
                }
            };

            DoInvok(act);
        }


        /// <summary>
        /// Same protocol load and viewer refresh as the first phase, applied to the protocol for
        /// the second analysis.
        /// </summary>
        void Analyzer_SecondAnalysisStarting(Provider.DeepImageResponseProvider arg1, Model.AnalysisProtocol protocol)
        {
            Action act = () =>
            {
                WindowItemProvider.EditProtocol.SetProtocol(protocol, false);
                WindowItemProvider.ViewCommands.SetProtocolToViewerCommand.Execute(new Tuple<bool, bool, PropertyViewerViewModel.TabName>(true, false, PropertyViewerViewModel.TabName.None));
            };

            DoInvok(act);
        }

        /// <summary>
        /// Restarts the shared timer without re-initialising it, unlike
        /// Analyzer_FirstAnalysisStarted.
        /// </summary>
        void Analyzer_SecondAnalysisStarted(Provider.DeepImageResponseProvider arg1, string arg2)
        {
            Action act = () =>
            {
                analyzeProgressViewModel.TimerStart();
            };

            DoInvok(act);
        }

        void Analyzer_SecondAnalysisProgressChanged(Provider.DeepImageResponseProvider sender, int? completedCount, int? maxCount, string msg)
        {
            if (completedCount.HasValue)
            {
                analyzeProgressViewModel.CompletedCount = completedCount.Value;
            }

            if (maxCount.HasValue)
            {
                analyzeProgressViewModel.MaxCount = maxCount.Value;
            }

            analyzeProgressViewModel.Message = msg;
        }

        /// <summary>
        /// Stops the timer and closes the second window. resultSecondWindow is recorded here, but
        /// StartWindow has no later step that reads it.
        /// </summary>
        void Analyzer_SecondAnalysisCompleted(DeepImageResponseProvider sender, bool result, string msg)
        {
            Action act = () =>
            {
                analyzeProgressViewModel.TimerStop();

                if (secondWindow != null)
                {
                    resultSecondWindow = result;
                    secondWindow.Close();
                }
            };

            DoInvok(act);
        }



        /// <summary>
        /// Same update rule as the deep-image progress handlers: missing counts keep their old
        /// values, and the message is always replaced.
        /// </summary>
        void SingleAnalyzer_ProgressChange(AnalysisJobProvider arg1, int? completedCount, int? maxCount, string msg)
        {
            if (completedCount.HasValue)
            {
                analyzeProgressViewModel.CompletedCount = completedCount.Value;
            }

            if (maxCount.HasValue)
            {
                analyzeProgressViewModel.MaxCount = maxCount.Value;
            }

            analyzeProgressViewModel.Message = msg;
        }

        /// <summary>
        /// Closes the single window regardless of result or mode. Simple mode keeps no result flag.
        /// </summary>
        void SingleAnalyzer_Complete(AnalysisJobProvider arg1, bool result, AnalysisJobProvider.Mode arg3, string msg)
        {
            if (firstWindow != null)
            {
                firstWindow.Close();
            }
        }
        #endregion


        /// <summary>
        /// Must be called to detach this instance: the providers are reached through
        /// AppProvider.Current rather than owned here, so these subscriptions remain until removed.
        /// The branch mirrors the constructor through the stored simpleWindowMode, so exactly the
        /// set that was added is removed.
        /// </summary>
        public void Dispose()
        {
            if (!simpleWindowMode)
            {
                Analyzer.FirstAnalysisStarting -= Analyzer_FirstAnalysisStarting;
                Analyzer.FirstAnalysisStarted -= Analyzer_FirstAnalysisStarted;
                Analyzer.FirstAnalysisProgressChanged -= Analyzer_FirstAnalysisProgressChanged;
                Analyzer.FirstAnalysisCompleted -= Analyzer_FirstAnalysisCompleted;

                Analyzer.CreationDataStarted -= Analyzer_CreationDataStarted;
                Analyzer.CreationDataProgressChanged -= Analyzer_CreationDataProgressChanged;
                Analyzer.CreationDataErrorOccured -= Analyzer_CreationDataErrorOccured;
                Analyzer.CreationDataComplete -= Analyzer_CreationDataComplete;

                Analyzer.TrainStarted -= Analyzer_TrainStarted;
                Analyzer.TrainProgressChanged -= Analyzer_TrainProgressChanged;
                Analyzer.TrainProgressInformationChanged -= Analyzer_TrainProgressInformationChanged;
                Analyzer.TrainEstimatedTimeChanged -= Analyzer_TrainEstimatedTimeChanged;
                Analyzer.TrainLossValueChanged -= Analyzer_TrainLossValueChanged;
                Analyzer.TrainParameterExistChanged -= Analyzer_TrainParameterExistChanged;
                Analyzer.TrainErrorOccured -= Analyzer_TrainErrorOccured;
                Analyzer.TrainComplete -= Analyzer_TrainComplete;

                Analyzer.SecondAnalysisStarting -= Analyzer_SecondAnalysisStarting;
                Analyzer.SecondAnalysisStarted -= Analyzer_SecondAnalysisStarted;
                Analyzer.SecondAnalysisProgressChanged -= Analyzer_SecondAnalysisProgressChanged;
                Analyzer.SecondAnalysisCompleted -= Analyzer_SecondAnalysisCompleted;
            }
            else
            {
                SingleAnalyzer.ProgressChange -= SingleAnalyzer_ProgressChange;
                SingleAnalyzer.Complete -= SingleAnalyzer_Complete;
            }
        }



        /// <summary>
        /// Looked up on every access, not cached, so these properties always resolve through
        /// whatever AppProvider.Current holds at the moment.
        /// </summary>
        public DeepImageResponseProvider Analyzer { get { return AppProvider.Current.Analyzer.DeepImageResponseProvider; } }

        public SingleAnalysisProvider SingleAnalyzer { get { return AppProvider.Current.Analyzer; } }

        public SettingProvider SettingProvider { get { return AppProvider.Current.SettingProvider; } }

        public WindowItemProvider WindowItemProvider { get { return AppProvider.Current.WindowItem; } }
    }
}
