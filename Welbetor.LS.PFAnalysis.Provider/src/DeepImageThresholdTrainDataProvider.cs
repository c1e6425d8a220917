/*
 * Creates a DeepImageThresholdTrainDataController and starts it within the same Initialize call.
 * Initialize discards any earlier controller and feeds the new one the view channel settings, an
 * image lookup closure over the measurement data and three static MeasurementDataProvider helpers.
 * It subscribes to the controller's events, starts the run and raises Started. Controller events
 * carry the controller as sender, and the handlers replace it with this provider. Completed
 * delivers a folder description dictionary of the same type that
 * DeepImageThresholdTrainProvider.Initialize takes.
 */
using System;
using System.Collections.Generic;
using Welbetor.LS.PF.ModelCommon;
using Welbetor.LS.PFAnalysis.Controller;
using Welbetor.LS.PFAnalysis.Model;
using Welbetor.LS.PFAnalysis.Region;
using Welbetor.LS.PFData.MetaData;
using Welbetor.LS.PFData.MetaData.Ex;

namespace Welbetor.LS.PFAnalysis.Provider
{
    public class DeepImageThresholdTrainDataProvider : IDisposable
    {
        /// <summary>
        /// Read from AppProvider.Current each time it is used.
        /// </summary>
        internal LogProvider Logger { get { return AppProvider.Current.Logger; } }

        private DeepImageThresholdTrainDataController controller;

        private Action<object, ILogObject> WriteLog = (sender, obj) => { };

        public DeepImageThresholdTrainDataProvider() { }

        public DeepImageThresholdTrainDataProvider(Action<object, ILogObject> logAction) : this()
        {
            this.WriteLog = logAction;
        }
        /// <summary>
        /// Finalizer fallback for when Dispose is skipped. The null check in DisposeController
        /// makes a second release a no-op.
        /// </summary>
        ~DeepImageThresholdTrainDataProvider()
        {
            DisposeController();
        }



        /// <summary>
        /// 教師データを作成するために必要な情報を初期化してから、コントローラーを実行する
        /// </summary>
        /// <param name="analysisProtocol">計測条件</param>
        /// <param name="experimetInfo"></param>
        /// <param name="pfAnalysisFolder">Analysisフォルダ</param>
        /// <param name="analysisFolder">解析時にバックアップとして保存した各計測内の解析フォルダ</param>
        /// <param name="firstAnalysisFolderSuffix">一番最初の解析フォルダの接尾辞,自動命名で使用</param>
        /// <param name="pfTrainFolder">ディープラーニング用の教師データと学習結果を保存するフォルダ</param>
        /// <param name="userName"></param>
        /// <param name="metaData"></param>
        /// <param name="regionDB"></param>
        public void Initialize(AnalysisProtocol analysisProtocol, ExperimentInfo experimetInfo, 
            string pfAnalysisFolder, string analysisFolder, string firstAnalysisFolderSuffix, string pfTrainFolder,
            string userName, MeasurementDataProvider data, MeasurementMetaData metaData, ExMeasurementMetaData exMetaData, MeasurementBlock block, RegionDB regionDB)
        {
            // Captures data, so every image request from the controller is answered by this
            // MeasurementDataProvider.
            var imageFunc = new Func<int, int, int, int, int, ChannelSetting, Dictionary<int, ImageData>>((col, row, field, time, z, ch) =>
            {
                return data.GetImageDic(col, row, field, time, z, ch);
            });

            // Detaches and disposes the previous controller before replacing it, so a second
            // Initialize does not forward events from two runs.
            this.DisposeController();
            controller = new DeepImageThresholdTrainDataController();
            var viewSettingList = data.ViewSetting.GetViewChSettingList(analysisProtocol.ChannelSetting, block, false);

            controller.Initialize(analysisProtocol, experimetInfo, pfAnalysisFolder, analysisFolder, firstAnalysisFolderSuffix, pfTrainFolder,
                userName, viewSettingList, block, metaData, exMetaData, regionDB, imageFunc,
                MeasurementDataProvider.GetImageInfoListFromMeasurementBlock,
                MeasurementDataProvider.GetMinimumBinning,
                MeasurementDataProvider.GetPixelSizePerMicro);

            // Subscribing before Start below means progress, errors and completion from this run
            // are forwarded.
            controller.ErrorOccured += Controller_ErrorOccured;
            controller.ProgressChanged += Controller_ProgressChanged;
            controller.Completed += Controller_Completed;

            // Started is raised only after Start returns, always with true and an empty message.
            // An exception from Start skips it.
            controller.Start();
            Started(this, true, "");
        }

        /// <summary>
        /// The flag and message exist in the signature, but the only raise in this class passes
        /// true and "".
        /// </summary>
        public event Action<DeepImageThresholdTrainDataProvider, bool, string> Started = (sender, result, msg) => { };

        public event Action<DeepImageThresholdTrainDataProvider, int?, int?> ProgressChanged = (sender, completedJob, totalJob) => { };

        public void Stop()
        {
            // Reflection yields "Stop" as the method name. Calling this before Initialize throws,
            // since controller is still null.
            Logger.Write(this, new TraceLog() { ClassName = GetType().Name, MethodName = System.Reflection.MethodBase.GetCurrentMethod().Name, Information = "TrainDataStop" });
            controller.Stop();
        }

        public event Action<DeepImageThresholdTrainDataProvider, string> ErrorOccured = (sender, msg) => { };

        /// <summary>
        /// Result, training data folder and folder description dictionary are passed straight
        /// through from the controller.
        /// </summary>
        public event Action<DeepImageThresholdTrainDataProvider, bool, string, Dictionary<string, string>> Completed = (sender, result, trainDataFolder,folderDescriptionDic) => { };
        /// <summary>
        /// Handlers are removed before Dispose, so a controller being torn down cannot raise events
        /// on this provider.
        /// </summary>
        private void DisposeController()
        {
            if (controller != null)
            {
                controller.ErrorOccured -= Controller_ErrorOccured;
                controller.ProgressChanged -= Controller_ProgressChanged;
                controller.Completed -= Controller_Completed;
                controller.Dispose();
                controller = null;
            }
        }

        /// <summary>
        /// The controller sender is dropped and this provider is used as sender instead.
        /// </summary>
        private void Controller_ErrorOccured(DeepImageThresholdTrainDataController sender, string  meg)
        {
            ErrorOccured(this, meg);
        }
        private void Controller_Completed(DeepImageThresholdTrainDataController sender, bool result, string trainDataFolder,Dictionary<string, string> folderDiscriptionDic)
        {
            Completed(this, result, trainDataFolder,folderDiscriptionDic);
        }

        /// <summary>
        /// The nullable counts are passed on unchanged, so a null from the controller stays null.
        /// </summary>
        private void Controller_ProgressChanged(DeepImageThresholdTrainDataController sender, int? conpletedJob, int? totalJob)
        {
            ProgressChanged(this, conpletedJob, totalJob);
        }

        /// <summary>
        /// Releases only the controller. Subscribers to this provider's events are kept.
        /// </summary>
        public void Dispose()
        {
            this.DisposeController();
        }

    }

}
