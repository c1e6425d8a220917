/*
 * Runs one analysis job from the command line and blocks until it finishes. Init stores the parsed
 * arguments and must come before Run, which needs a train or measurement source and then hands off
 * to StartAnalysis. StartAnalysis hooks the shared analyzer's progress and completion events and
 * starts training, gate preview, preview or full analysis. It then waits on a ManualResetEvent
 * kept in the job provider's Tag, which the completion handler sets after unhooking both handlers.
 * For simple or gate previews, the preview callback saves the result as a binary file in a new
 * timestamped folder.
 */
using System;

using Welbetor.LS.PFAnalysis.Provider;
using Welbetor.LS.PFAnalysis.Model;
using Welbetor.LS.PF.ModelCommon;
using System.IO;
using System.Threading;

namespace Welbetor.LS.PFAnalysis.Startup
{
    public class ConsoleEngine
    {
        #region Fields

        /// <summary>
        /// Arguments stored by Init and read by every later step, so calling Run before Init fails
        /// with a null reference.
        /// </summary>
        ArgumentModel model;

        #endregion
        #region Initialize/Destractor Method

        public void Init(ArgumentModel model)
        {
            this.model = model;
        }

        #endregion
        #region Public Method

        public void Run()
        {
            // Without a train or measurement source the job cannot start, so Run throws instead of
            // returning quietly.
            if ((this.model.SpecifyTrain || this.model.SpecifyMeasurement))
            {
                this.StartAnalysis(this.model);
                return;
            }
            throw new Exception("Argment Error");
        }

        #endregion
        #region Private Method

        /// <summary>
        /// 分析開始
        /// </summary>
        /// <param name="model"></param>
        private void StartAnalysis(ArgumentModel model)
        {
            var provider = AppProvider.Current.Analyzer;

            provider.ProgressChange += AnalysisProvider_ProgressChange;
            provider.Complete += AnalysisProvider_Complete;
            // Train wins as the job source whenever its flag is set, and the same test below picks
            // training over all the measurement modes.
            provider.InitJob(model.SpecifyTrain ? model.Train : model.Measurement, model.Protocol, model.ResetRange);

            var waitHandle = new ManualResetEvent(false);
            // The event is stored on the job provider's Tag because the static Complete handler
            // cannot see this local and finds it there to signal it.
            provider.AnalysisJobProvider.Tag = waitHandle;

            if (model.SpecifyTrain)
            {
                provider.StartTrain(model.Keyword);
            }
            else
            {
                // Gate preview is tested before preview, so if both flags are set only the gate
                // preview runs.
                if (model.SpecifyGatePreview)
                {
                    provider.StartGatePreview(model.Keyword, this.WritePreviewResultBinary);
                }
                else if (model.SpecifyPreview)
                {
                    bool isSimple = model.SpecifySimple;
                    provider.StartPreviewAnalysis(model.Keyword, isSimple, this.WritePreviewResultBinary);

                }
                else
                {
                    provider.StartAnalysis(model.Keyword);
                }
            }
            // Blocks the calling thread until AnalysisProvider_Complete sets the event.
            waitHandle.WaitOne();
        }

        private static void AnalysisProvider_ProgressChange(AnalysisJobProvider arg1, int? arg2, int? arg3, string arg4)
        {
            // Progress is printed as comma-separated values; for example 3, 10 and "Gate" give
            // "3,10,Gate", and updates that lack either number are dropped.
            if (arg2.HasValue && arg3.HasValue)
            {
                Console.WriteLine(arg2.ToString() + "," + arg3.ToString() + "," + arg4.ToString());
            }
        }

        private static void AnalysisProvider_Complete(AnalysisJobProvider arg1, bool arg2, AnalysisJobProvider.Mode arg3, string arg4)
        {
            var provider = AppProvider.Current.Analyzer;
            // Both handlers are unhooked before signalling, so a later job on the same shared
            // analyzer does not call them again.
            provider.ProgressChange -= AnalysisProvider_ProgressChange;
            provider.Complete -= AnalysisProvider_Complete;

            (provider.AnalysisJobProvider.Tag as ManualResetEvent).Set();
        }

        /// <summary>
        /// バージョンチェック用のバイナリファイルを解析フォルダ以下に保存する。
        /// Console解析コマンド時の
        /// プレビュー・テンプレートIF対応
        /// </summary>
        private void WritePreviewResultBinary(object sender, EventArgs e)
        {
            // A plain method preview without the simple flag writes nothing here.
            if (this.model.SpecifySimple ||
                this.model.SpecifyGatePreview)
            {
                // The folder name is a 14-digit local timestamp followed by an underscore and the
                // keyword, so runs with the same keyword in different seconds get separate
                // folders.
                var folderName = System.DateTime.Now.ToString("yyyyMMddHHmmss");
                if (this.model.Keyword != null)
                {
                    folderName += "_" + this.model.Keyword;
                }
                var parentFolderPath = string.Empty;
                // With SaveWork the folder goes under the user work area; otherwise it goes under
                // the PFAnalysis folder of the measurement named in the arguments.
                if (this.model.SpecifySaveWork)
                {
                    parentFolderPath = Path.Combine(FolderUtil.UserWork, folderName);
                }
                else
                {
                    var folderUtil = new MeasurementFolderUtil();
                    folderUtil.SetMeasurement(this.model.Measurement, null);
                    parentFolderPath = Path.Combine(folderUtil.PFAnalysis, folderName);
                }
                Directory.CreateDirectory(parentFolderPath);


                // The gate preview flag decides both the expected callback type and the file name,
                // PreviewBinary or GatePreviewBinary.
                if (!this.model.SpecifyGatePreview)
                {
                    var info = e as MethodPreviewCallbackInfo;
                    var binfile = Path.Combine(parentFolderPath, "PreviewBinary");
                    info.Save(binfile);
                }
                else
                {
                    var info = e as GatePreviewCallbackInfo;
                    var binfile = Path.Combine(parentFolderPath, "GatePreviewBinary");
                    info.Save(binfile);
                }
            }
        }

        /// <summary>
        /// Reloads a saved preview binary and writes the loaded copy to PreviewBinary2 in the same
        /// folder. It throws when Check reports that the reloaded data differs from the original
        /// info.
        /// </summary>
        private static void CheckMethodPreviewCallbackInfo(MethodPreviewCallbackInfo info, string parentFoder, string binaryFilePath)
        {
            var info2 = MethodPreviewCallbackInfo.Load(binaryFilePath);

            var binfile2 = Path.Combine(parentFoder, "PreviewBinary2");
            info2.Save(binfile2);

            if (!info.Check(info2))
            {
                throw new Exception("Preview Binary is not valid");
            }
        }

        #endregion
    }
}
