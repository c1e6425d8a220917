/*
 * Runs deep-learning training through a DeepImageThresholdTrainController and re-raises its events
 * with this provider as sender. Initialize stores the engine and threshold settings and replaces
 * any previous controller. It configures the new controller with the Python and engine settings,
 * the folder description dictionary, a report folder and a parallel job limit, then subscribes to
 * six controller events. Start begins training and raises Started. Stop logs a trace and returns
 * the controller's own result. LogFolder and DeepLearningTrainSetting read the stored settings, so
 * both need Initialize first.
 */
using System;
using System.Collections.Generic;
using Welbetor.LS.PFAnalysis.Controller;
using Welbetor.LS.PFAnalysis.Model;

namespace Welbetor.LS.PFAnalysis.Provider
{
    public class DeepImageThresholdTrainProvider : IDisposable
    {
        internal LogProvider Logger { get { return AppProvider.Current.Logger; } }
        /// <summary>
        /// Every event starts with an empty handler, so it can be raised without a null check.
        /// </summary>
        public event Action<DeepImageThresholdTrainProvider> Started = (sender) =>{};
        public event Action<DeepImageThresholdTrainProvider, double> ProgressChanged = (sender, progress) =>{};
        public event Action<DeepImageThresholdTrainProvider, int,int> ProgressInformationChanged = (sender, curretJob, totalJob) => { };//I_20191003-03
        public event Action<DeepImageThresholdTrainProvider, string> EstimatedTimeChanged = (sender, estimatedTime) => { };
        public event Action<DeepImageThresholdTrainProvider, string,int, float> LossValueChanged = (sender, key,iter, loss) => { };
        public event Action<DeepImageThresholdTrainProvider, string> ErrorOccured = (sender, msg) => { };
        public event Action<DeepImageThresholdTrainProvider, bool, string> Completed = (sender, result,best_description) => { };

        private DeepImageThresholdTrainController controller;

        /// <summary>
        /// Stays a no-op unless the constructor receives a log action.
        /// </summary>
        private Action<object, ILogObject> WriteLog = (sender, obj) => { };
        public DeepImageThresholdTrainProvider() { }
        public DeepImageThresholdTrainProvider(Action<object, ILogObject> logAction) : this()
        {
            this.WriteLog = logAction;
        }
        /// <summary>
        /// Finalizer fallback. DisposeController clears the field, so it is harmless after Dispose.
        /// </summary>
        ~DeepImageThresholdTrainProvider()
        {
            DisposeController();
        }

        /// <summary>
        /// Both stay null until Initialize. Reading LogFolder or DeepLearningTrainSetting before
        /// then throws a NullReferenceException.
        /// </summary>
        private DeepLearningEngineSetting deepLearningEngineSetting = null;
        private DeepImageThresholdSetting deepImageThresholdSetting = null;

        public string LogFolder { get { return deepLearningEngineSetting.LogFolder.Value; } }

        public DeepLearningTrainSetting DeepLearningTrainSetting { get { return deepImageThresholdSetting.DeepLearningTrainSetting; } }

        public void Initialize(PythonSetting pythonSetting, DeepLearningEngineSetting engineSetting, DeepImageThresholdSetting deepImageThresholdSetting,
            string dlpFileSuffix, Dictionary<string, string> folderDescriptionDic, string reportFolder, int maxParallelJobCount)
        {

            // The settings are stored before the controller is replaced, so the two properties
            // reflect this call even if controller.Initialize throws.
            this.deepLearningEngineSetting = engineSetting;
            this.deepImageThresholdSetting = deepImageThresholdSetting;

            this.DisposeController();
            controller = new DeepImageThresholdTrainController();

            // Subscriptions follow Initialize, so events raised inside that call are not
            // forwarded.
            controller.Initialize(pythonSetting, engineSetting, deepImageThresholdSetting, dlpFileSuffix, folderDescriptionDic,reportFolder, maxParallelJobCount);
            controller.ProgressChanged += Controller_ProgressChanged;
            controller.ProgressInformationChanged += Controller_ProgressInformationChanged;    //I_20191003-03
            controller.EstimatedTimeChanged += Controller_EstimatedTimeChanged;
            controller.LossValueChanged += Controller_LossValueChanged;
            controller.ErrorOccured += Controller_ErrorOccured;
            controller.Completed += Controller_Completed;
        }

        /// <summary>
        /// Started is raised after controller.Start returns. If Start throws, subscribers get no
        /// Started.
        /// </summary>
        public void Start()
        {
            controller.Start();
            Started(this);
        }
        /// <summary>
        /// Returns whatever the controller's Stop reports and throws if Initialize has not run.
        /// </summary>
        public bool Stop()
        {
            Logger.Write(this, new TraceLog() { ClassName = GetType().Name, MethodName = System.Reflection.MethodBase.GetCurrentMethod().Name, Information = "TrainStop" });
            return controller.Stop();
        }

        /// <summary>
        /// Detaches all six handlers and drops the reference, so events from a replaced controller
        /// no longer reach this provider's subscribers.
        /// </summary>
        private void DisposeController()
        {
            if (controller != null)
            {
                controller.ProgressChanged -= Controller_ProgressChanged;
                controller.ProgressInformationChanged -= Controller_ProgressInformationChanged;       //I_20191003-03
                controller.EstimatedTimeChanged -= Controller_EstimatedTimeChanged;
                controller.LossValueChanged-= Controller_LossValueChanged;
                controller.ErrorOccured -= Controller_ErrorOccured;
                controller.Completed -= Controller_Completed;
                controller = null;
            }
        }

        /// <summary>
        /// This and the handlers below drop the controller sender and re-raise the same arguments
        /// with this provider as sender.
        /// </summary>
        private void Controller_ProgressChanged(DeepImageThresholdTrainController sender, double progress)
        {
            ProgressChanged(this, progress);
        }
        private void Controller_ProgressInformationChanged(DeepImageThresholdTrainController sender, int currentJob,int totalJob)
        {
            ProgressInformationChanged(this, currentJob, totalJob);
        }
        private void Controller_EstimatedTimeChanged(DeepImageThresholdTrainController sender, string estimatedTime)
        {
            EstimatedTimeChanged(this, estimatedTime);
        }
        /// <summary>
        /// The key, iteration number and loss value are forwarded unchanged, in that order.
        /// </summary>
        private void Controller_LossValueChanged(DeepImageThresholdTrainController sender, string key,int iter, float loss)
        {
            LossValueChanged(this, key, iter,loss);
        }
        private void Controller_ErrorOccured(DeepImageThresholdTrainController sender, string msg)
        {
            ErrorOccured(this, msg);
        }
        /// <summary>
        /// Result and best_description are passed straight to Completed subscribers.
        /// </summary>
        private void Controller_Completed(DeepImageThresholdTrainController sender, bool result, string best_description)
        {
            Completed(this, result, best_description);
        }
        /// <summary>
        /// Only drops the controller link. Handlers attached to this provider remain.
        /// </summary>
        public void Dispose()
        {
            DisposeController();
        }

    }

}
