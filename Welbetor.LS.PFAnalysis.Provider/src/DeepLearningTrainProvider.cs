/*
 * Runs deep learning training as an analysis job by driving a DeepLearningTrainController and
 * re-raising its events with this provider as sender. InitJob loads or accepts a protocol, checks
 * that it is a training-only protocol, stores the training data path and hands the protocol to the
 * base class. StartTrain then builds a fresh controller, attaches handlers, configures it, saves
 * the protocol into the run's result folder and starts it. When the controller completes, the
 * handlers are detached and the controller is disposed. The controller field, trainDataPath and
 * lastLossValue are the state shared between these steps, so InitJob must come before StartTrain.
 */
using System;
using System.Linq;
using System.IO;
using System.Reflection;

using Welbetor.LS.PFAnalysis.Model;
using Welbetor.LS.PFAnalysis.Exceptions;
using Welbetor.LS.PFAnalysis.Controller;
using Welbetor.LS.PFAnalysis.Utility;

using Welbetor.LS.PFAnalysis.Setting;

namespace Welbetor.LS.PFAnalysis.Provider
{
    public class DeepLearningTrainProvider : AnalysisJobProvider
    {
        #region event

        // OVERIDE METHODS
        public override event Action<AnalysisJobProvider, string> Started = delegate { };

        public event Action<DeepLearningTrainProvider, double> ProgressChanged = delegate { };

        /// <summary>
        /// Arguments are current iteration, total iterations and epoch, forwarded unchanged from
        /// the controller.
        /// </summary>
        public event Action<DeepLearningTrainProvider, int, int, int> ProgressInformationChanged = delegate { };

        public event Action<DeepLearningTrainProvider, string> EstimatedTimeChanged = delegate { };

        /// <summary>
        /// Arguments are the iteration and its loss; the loss is also kept in lastLossValue for the
        /// progress text.
        /// </summary>
        public event Action<DeepLearningTrainProvider, int, float> LossValueChanged = delegate { };

        /// <summary>
        /// Arguments are whether the parameter file exists, its file name and its full path.
        /// </summary>
        public event Action<DeepLearningTrainProvider, bool, string, string> ParameterExistChanged = delegate { };

        public event Action<DeepLearningTrainProvider, string> ErrorOccured = delegate { };

        // OVERIDE METHODS
        public override event Action<AnalysisJobProvider, int?, int?, string> ProgressChange = delegate { };

        /// <summary>
        /// The mode argument is always DeepLearningTrainOnly; the string is the parameter file path
        /// reported by the controller.
        /// </summary>
        public override event Action<AnalysisJobProvider, bool, AnalysisJobProvider.Mode, string> Complete = delegate { };
        #endregion

        #region Fields

        /// <summary>
        /// Latest loss from the controller, or null before the first loss of a run. A null value
        /// prints as nothing, so early progress text reads "epoch=1,loss=".
        /// </summary>
        float? lastLossValue = null;
        /// <summary>
        /// Null until the first StartTrain, then replaced by a new instance on every StartTrain.
        /// </summary>
        private DeepLearningTrainController deepLearningTrainController;

        /// <summary>
        /// lernings data path
        /// </summary>
        private string trainDataPath;

        /// <summary>
        /// lernings data path
        /// </summary>
        public string TrainDataPath
        {
            get
            {
                return trainDataPath;
            }
            set
            {
                trainDataPath = value;
            }
        }

        /// <summary>
        /// initialed train parameter
        /// </summary>
        public DeepLearningTrainParameter DeepLearningTrainParameter
        {
            get
            {
                // Returns null until StartTrain has created a controller.
                return this.deepLearningTrainController?.DeepLearningTrainParameter;
            }
        }
        #endregion

        #region override methods

        /// <summary>
        /// if you choice train the model then must use it.
        /// </summary>
        /// <param name="trainDataPath"> train data path</param>
        /// <param name="protocolPath">protocol path</param>
        public override bool InitJob(string trainDataPath, string protocolPath, bool initRangeSettting)
        {
            // A load error is rethrown, so a protocol that fails to load ends the call with that
            // exception instead of a false result.
            Exception ex = null;
            AnalysisProtocol protocol = ProtocolProvider.Load(protocolPath, out ex, false);
            if (ex != null)
            {
                throw ex;
            }

            return InitJob(trainDataPath, protocol);
        }


        /// <summary>
        /// if you choice train the model then must use it.
        /// </summary>
        /// <param name="trainDataPath"> train data path</param>
        /// <param name="protocol">protocol</param>
        public override bool InitJob(string trainDataPath, AnalysisProtocol protocol)
        {
            // Cleared so progress text of a new job does not show the previous run's loss.
            this.lastLossValue = null;
            this.trainDataPath = trainDataPath;

            // must use training protocol  
            if (protocol.PreProcessList.SingleOrDefault(pre => pre.IsValid && pre.ProcessType == PreProcessType.DeepLearningTrainOnly) == null)
            {
                throw new Exception("This protocol is not fomatted with deep learning train only");
            }

            // No measurement data provider is passed; the training data comes from trainDataPath
            // when training starts.
            base.InitJob((MeasurementDataProvider)null, protocol, false);

            // Always true; every failure surfaces as an exception.
            return true;
        }

        public override void StartTrain(string trainFolderName)
        {
            // Handlers are attached here, before the controller is configured and started, so
            // events from the start of training are forwarded.
            this.Initialize();

            // set relative parameter
            deepLearningTrainController.Initialize(trainFolderName, trainDataPath, Protocol, this.SettingProvider.SystemSetting.PythonSetting, this.SettingProvider.DeepLearningEngineSetting);

            // Must follow the controller's Initialize, because the target folder is the
            // ResultFolder of the parameter it builds.
            this.SaveProtocol();

            deepLearningTrainController.StartTrain();
        }

        /// <summary>
        /// Configures the controller only from the given parameter; trainDataPath and Protocol are
        /// not passed to it, though Protocol is still saved to the parameter's result folder.
        /// </summary>
        public void StartTrain(string trainFolderName,DeepLearningTrainParameter param)
        {
            this.Initialize();

            // set relative parameter
            deepLearningTrainController.Initialize(param);

            this.SaveProtocol();

            deepLearningTrainController.StartTrain();

        }

        private void SaveProtocol()
        {
            if (this.Protocol != null)
            {
                // Fixed file name, so each run writes its own copy into its result folder,
                // replacing any file of that name already there.
                string fileName = Path.Combine(this.deepLearningTrainController.DeepLearningTrainParameter.ResultFolder, "AnalysisProtocol.ptl");
                this.Protocol.Save(fileName);
            }
        }
        #endregion

        #region method
        /// <summary>
        /// Stop
        /// </summary>
        /// <returns></returns>
        public bool Stop(bool isOK)
        {
            // Logging is optional and skipped when no logger is set.
            if (Logger != null)
            {
                Logger.Write(this, new TraceLog { ClassName = this.GetType().Name, MethodName = MethodBase.GetCurrentMethod().Name, Information = "TrainStop" });
            }

            // Returns true when no controller has been created yet; otherwise the result of the
            // controller's own Stop.
            bool bRet = true;
            if (deepLearningTrainController != null)
            {
                bRet = this.deepLearningTrainController.Stop(isOK);
            }
            return bRet;
        }
        #endregion

        #region private method
        private void Initialize()
        {
            deepLearningTrainController = new DeepLearningTrainController(true);

            deepLearningTrainController.Started += DeepLearningTrainController_Started;
            deepLearningTrainController.ProgressChanged += DeepLearningTrainController_ProgressChanged;
            deepLearningTrainController.ProgressInformationChanged += DeepLearningTrainController_ProgressInformationChanged;
            deepLearningTrainController.EstimatedTimeChanged += DeepLearningTrainController_EstimatedTimeChanged;
            deepLearningTrainController.LossValueChanged += DeepLearningTrainController_LossValueChanged;
            deepLearningTrainController.ParameterExistChanged += DeepLearningTrainController_ParameterExistChanged;

            deepLearningTrainController.ErrorOccured += DeepLearningTrainController_ErrorOccured;

            deepLearningTrainController.Complete += DeepLearningTrainController_Complete;
        }

        private void DeepLearningTrainController_Started(DeepLearningTrainController sender)
        {
            this.Started(this, "");
        }

        private void DeepLearningTrainController_ProgressChanged(DeepLearningTrainController sender, double progress)
        {
            this.ProgressChanged(this, progress);
        }

        private void DeepLearningTrainController_ProgressInformationChanged(DeepLearningTrainController sender, int currentIteration, int totalIteration, int epoch)
        {
            this.ProgressInformationChanged(this, currentIteration, totalIteration, epoch);
            // Feeds the base class progress event from the same notification, pairing the epoch
            // with the most recent loss.
            this.ProgressChange(this, currentIteration, totalIteration, $"epoch={epoch.ToString()},loss={this.lastLossValue}");
        }

        private void DeepLearningTrainController_EstimatedTimeChanged(DeepLearningTrainController sender, string time)
        {
            this.EstimatedTimeChanged(this, time);
        }

        private void DeepLearningTrainController_LossValueChanged(DeepLearningTrainController sender, int iteration, float loss)
        {
            // Stored before forwarding so the next progress text already includes this loss.
            this.lastLossValue = loss;
            this.LossValueChanged(this, iteration, loss);
        }

        private void DeepLearningTrainController_ParameterExistChanged(DeepLearningTrainController sender, bool existed, string fileName, string fileFullPath)
        {
            this.ParameterExistChanged(this, existed, fileName, fileFullPath);
        }

        /// <summary>
        /// 学習中でのエラー発生時に呼び出されます。
        /// </summary>
        private void DeepLearningTrainController_ErrorOccured(DeepLearningTrainController sender, string meg)
        {
            this.ErrorOccured(this, meg);
        }

        private void DeepLearningTrainController_Complete(DeepLearningTrainController sender, bool result,string parameter_full_path)
        {
            // Raised before the controller is detached and disposed, so subscribers can still read
            // DeepLearningTrainParameter from a live controller.
            this.Complete(this, result, AnalysisJobProvider.Mode.DeepLearningTrainOnly, parameter_full_path);
            // Detaches the same eight handlers Initialize attached, using sender so the controller
            // that completed is cleaned up even if the field already points to a newer one.
            sender.Started -= DeepLearningTrainController_Started;
            sender.ProgressChanged -= DeepLearningTrainController_ProgressChanged;
            sender.ProgressInformationChanged -= DeepLearningTrainController_ProgressInformationChanged;
            sender.EstimatedTimeChanged -= DeepLearningTrainController_EstimatedTimeChanged;
            sender.LossValueChanged -= DeepLearningTrainController_LossValueChanged;
            sender.ParameterExistChanged -= DeepLearningTrainController_ParameterExistChanged;

            sender.ErrorOccured -= DeepLearningTrainController_ErrorOccured;

            sender.Complete -= DeepLearningTrainController_Complete;

            // Unless a newer run has started, the field still references the disposed controller; Stop and
            // DeepLearningTrainParameter keep using that reference until the next StartTrain
            // replaces it.
            sender.Dispose();
        }

        #endregion
    }
}
