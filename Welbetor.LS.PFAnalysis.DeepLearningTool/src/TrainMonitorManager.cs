using System;
using Welbetor.LS.PFAnalysis.Provider;
using System.Windows;

namespace Welbetor.LS.PFAnalysis.DeepLearningTool
{
    /// <summary>
    /// Runs one training session behind a modal monitor window. It relays provider events to the
    /// view model and offers a parameter import when the window ends with a result of true.
    /// </summary>
    public class TrainMonitorManager
    {
        private TrainMonitorViewModel trainMonitorViewModel;
        private DeepLearningTrainProvider provider;
        private Window owner;
        private Action<Window, string> ImportParameter;

        public TrainMonitorManager(Action<Window, string> importParameter, DeepLearningTrainProvider provider, Window owner)
        {
            ImportParameter = importParameter;
            this.provider = provider;
            this.owner = owner;
        }

        public void Run()
        {
            trainMonitorViewModel = new TrainMonitorViewModel();
            trainMonitorViewModel.Initialize(provider.DeepLearningTrainParameter, provider.Stop);
            // Handlers are attached each time Run is called, and are detached only in
            // Provider_Complete.
            provider.ProgressChanged += Provider_ProgressChanged;
            provider.ProgressInformationChanged += Provider_ProgressInformationChanged;
            provider.LossValueChanged += Provider_LossValueChanged;
            provider.EstimatedTimeChanged += Provider_EstimatedTimeChanged;
            provider.ParameterExistChanged += Provider_ParameterExistChanged;
            provider.ErrorOccured += Provider_ErrorOccured;
            provider.Complete += Provider_Complete;
            var result = new TrainMonitorWindow { Owner = owner, DataContext = trainMonitorViewModel }.ShowDialog();
            if (result.HasValue && result.Value && ImportParameter != null)
            {
                ImportParameter(owner, trainMonitorViewModel.SelectedDeepLearningParameterFileFullPath);
            }
            // IsSafeStop is set only by Provider_Complete, so closing the dialog before Complete
            // arrives shows this warning, unless the view model sets it itself.
            if (trainMonitorViewModel != null && !trainMonitorViewModel.IsSafeStop)
            {
                MessageBox.Show(owner, "The python process could not be completed successfully. There might be writting error in the dpl file. ", "Alert", MessageBoxButton.OK);
            }
            // Cleared after the dialog closes, so late progress events are dropped by the
            // null-conditional calls.
            trainMonitorViewModel = null;
        }

        private void Provider_ProgressChanged(DeepLearningTrainProvider provider, double progress)
        {
            trainMonitorViewModel?.UpdateProgress(progress);
        }

        private void Provider_ProgressInformationChanged(DeepLearningTrainProvider provider, int currentIteration, int totalIteration, int epoch)
        {
            trainMonitorViewModel?.UpdateProgressInformation(currentIteration, totalIteration, epoch);
        }

        private void Provider_LossValueChanged(DeepLearningTrainProvider provider, int iter, float loss)
        {
            trainMonitorViewModel?.UpdateLossValue(iter, loss);
        }

        private void Provider_EstimatedTimeChanged(DeepLearningTrainProvider provider, string estimatedTime)
        {
            trainMonitorViewModel?.UpdateEstimatedTime(estimatedTime);
        }

        private void Provider_ParameterExistChanged(DeepLearningTrainProvider provider, bool result, string name, string fullPath)
        {
            trainMonitorViewModel?.UpdateParameterFile(result, name, fullPath);
        }

        private void Provider_ErrorOccured(DeepLearningTrainProvider provider, string msg)
        {
            // Errors may be raised off the UI thread, so the message box is marshalled to the
            // dispatcher.
            Application.Current.Dispatcher.Invoke(() =>
            {
                MessageBox.Show(owner, msg);
            });
        }

        /// <summary>
        /// Detaches every handler so that a later Run does not receive this session's events twice.
        /// The cast assumes the sender is a DeepLearningTrainProvider.
        /// </summary>
        private void Provider_Complete(AnalysisJobProvider provider, bool result, AnalysisJobProvider.Mode mode, string parameterFullPath)
        {
            (provider as DeepLearningTrainProvider).ProgressChanged -= Provider_ProgressChanged;
            (provider as DeepLearningTrainProvider).ProgressInformationChanged -= Provider_ProgressInformationChanged;
            (provider as DeepLearningTrainProvider).LossValueChanged -= Provider_LossValueChanged;
            (provider as DeepLearningTrainProvider).EstimatedTimeChanged -= Provider_EstimatedTimeChanged;
            (provider as DeepLearningTrainProvider).ParameterExistChanged -= Provider_ParameterExistChanged;
            (provider as DeepLearningTrainProvider).ErrorOccured -= Provider_ErrorOccured;
            provider.Complete -= Provider_Complete;
            // Run clears trainMonitorViewModel after the dialog closes, so a late completion
            // has no view model to update.
            var viewModel = trainMonitorViewModel;
            if (viewModel != null)
            {
                viewModel.IsSafeStop = result;
            }
        }
    }
}
