/*
 * Prepares and runs a DeepImageResponseTrainDataController that builds training data from
 * measurement images. Initialize throws away any earlier controller and creates a new one. It
 * passes the new controller the view channel settings, an image lookup closure over the given
 * MeasurementDataProvider and three static helpers, then subscribes to the controller's error,
 * progress and completion events. Start runs the controller and raises Started. Each controller
 * event is raised again with this provider as sender. Initialize must come before Start or Stop,
 * because the controller field is null until then.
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
    /// <summary>
    /// DeepImageThresholdTrainDataProviderと同様
    /// 教師データを作成するために必要な情報を初期化してから、コントローラーを実行する
    /// </summary>
    public class DeepImageResponseTrainDataProvider : IDisposable
    {
        /// <summary>
        /// Resolved through AppProvider.Current on every access, not captured at construction.
        /// </summary>
        internal LogProvider Logger { get { return AppProvider.Current.Logger; } }

        private DeepImageResponseTrainDataController controller;

        private Action<object, ILogObject> WriteLog = (sender, obj) => { };

        public DeepImageResponseTrainDataProvider() { }

        public DeepImageResponseTrainDataProvider(Action<object, ILogObject> logAction) : this()
        {
            this.WriteLog = logAction;
        }
        /// <summary>
        /// Releases the controller if Dispose was never called. Because DisposeController clears
        /// the field, running it again after Dispose does nothing.
        /// </summary>
        ~DeepImageResponseTrainDataProvider()
        {
            DisposeController();
        }



        /// <summary>
        /// 教師データを作成するために必要な情報を初期化する
        /// </summary>
        /// <param name="analysisProtocol">計測条件</param>
        /// <param name="pfAnalysisFolder">Analysisフォルダ</param>
        /// <param name="analysisFolder">解析時にバックアップとして保存した各計測内の解析フォルダ</param>
        /// <param name="firstAnalysisFolderSuffix">一番最初の解析フォルダの接尾辞,自動命名で使用</param>
        /// <param name="pfTrainFolder">ディープラーニング用の教師データと学習結果を保存するフォルダ</param>
        /// <param name="userName"></param>
        /// <param name="metaData"></param>
        /// <param name="exMetaData"></param>
        /// <param name="block"></param>
        /// <param name="regionDB"></param>
        public void Initialize(AnalysisProtocol analysisProtocol, DeepImageResponseSetting setting, 
            string pfAnalysisFolder, string analysisFolder, string firstAnalysisFolderSuffix, string pfTrainFolder,
            string userName, MeasurementDataProvider data, MeasurementMetaData metaData, ExMeasurementMetaData exMetaData, MeasurementBlock block, RegionDB regionDB)
        {
            // The closure captures data, so the controller reads images from this
            // MeasurementDataProvider for as long as it holds the delegate.
            var imageFunc = new Func<int, int, int, int, int, ChannelSetting, Dictionary<int, ImageData>>((col, row, field, time, z, ch) =>
            {
                return data.GetImageDic(col, row, field, time, z, ch);
            });

            // The old controller is unsubscribed and disposed first, so its late events cannot
            // reach this provider's subscribers after re-initialisation.
            this.DisposeController();
            controller = new DeepImageResponseTrainDataController();
            var viewSettingList = data.ViewSetting.GetViewChSettingList(analysisProtocol.ChannelSetting, block, false);

            controller.Initialize(analysisProtocol, setting, pfAnalysisFolder, analysisFolder, firstAnalysisFolderSuffix, pfTrainFolder,
                userName, viewSettingList, block, metaData, exMetaData, regionDB, imageFunc,
                MeasurementDataProvider.GetImageInfoListFromMeasurementBlock,
                MeasurementDataProvider.GetMinimumBinning,
                MeasurementDataProvider.GetPixelSizePerMicro);

            // Handlers are attached only after controller.Initialize returns, so any event raised
            // during that call is not forwarded.
            controller.ErrorOccured += Controller_ErrorOccured;
            controller.ProgressChanged += Controller_ProgressChanged;
            controller.Completed += Controller_Completed;
        }

        /// <summary>
        /// Started fires after controller.Start returns. If Start throws, Started is not raised.
        /// </summary>
        public void Start()
        {
            controller.Start();
            Started(this);
        }

        public event Action<DeepImageResponseTrainDataProvider> Started = (sender) => { };

        /// <summary>
        /// The values are nullable, but Controller_ProgressChanged always passes plain ints, so
        /// from this class both are set.
        /// </summary>
        public event Action<DeepImageResponseTrainDataProvider, int?, int?> ProgressChanged = (sender, completedJob, totalJob) => { };

        public void Stop()
        {
            // The method name comes from reflection, so the trace records "Stop". This goes to the
            // shared Logger, not to WriteLog.
            Logger.Write(this, new TraceLog() { ClassName = GetType().Name, MethodName = System.Reflection.MethodBase.GetCurrentMethod().Name, Information = "TrainDataStop" });
            controller.Stop();
        }

        public event Action<DeepImageResponseTrainDataProvider, string> ErrorOccured = (sender, msg) => { };

        /// <summary>
        /// The result, output folder and both byte arrays are handed on exactly as the controller
        /// supplied them.
        /// </summary>
        public event Action<DeepImageResponseTrainDataProvider, bool, string, byte[], byte[]> Complete = (sender, result, outputFolder, imageContent, objectSizeContent) => { };
        /// <summary>
        /// Handlers are detached before Dispose, so nothing raised during or after disposal is
        /// forwarded. Nulling the field makes repeated calls harmless.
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

        private void Controller_ErrorOccured(string msg)
        {
            ErrorOccured(this, msg);
        }
        /// <summary>
        /// The controller's arguments are forwarded in the same order, with this provider added as
        /// sender.
        /// </summary>
        private void Controller_Completed(bool result, string outputFolder, byte[] imageContent, byte[] objectSizeContent)
        {
            Complete(this, result, outputFolder, imageContent, objectSizeContent);
        }

        private void Controller_ProgressChanged(int conpletedJob, int totalJob)
        {
            ProgressChanged(this, conpletedJob, totalJob);
        }

        /// <summary>
        /// Only the controller is released. Event subscribers stay attached to this provider.
        /// </summary>
        public void Dispose()
        {
            this.DisposeController();
        }

    }

}
