/*
 * Runs one analysis job from parsed command-line arguments without a window, and blocks the
 * calling thread until the job reports completion. Run hands off to StartAnalysis, which
 * subscribes two static handlers to the shared analyzer, sets up the job, stores a
 * ManualResetEvent in the job provider's Tag and starts a train, gate preview, preview or full
 * analysis. Progress is printed as comma-separated console lines. The completion handler
 * unsubscribes both handlers and signals the event from Tag, releasing the wait. Preview callbacks
 * write the result binary into a timestamped folder.
 */
using System;
using System.IO;
using System.Threading;
using Welbetor.LS.PF.ModelCommon;
using Welbetor.LS.PFAnalysis.Model;
using Welbetor.LS.PFAnalysis.Provider;

namespace Welbetor.LS.PFAnalysis.Startup
{
    public class ConsoleEngine
    {
        /// <summary>
        /// Set by Init; Run and WritePreviewResultBinary both read it, so Init must be called
        /// before Run.
        /// </summary>
        ArgumentModel model;

        public void Init(ArgumentModel model)
        {
            this.model = model;
        }

        public void Run()
        {
            // Either flag lets a job start; with neither set, nothing is started and an exception
            // is thrown.
            if (model.SpecifyTrain || model.SpecifyMeasurement)
            {
                this.StartAnalysis(model);
                return;
            }

            throw new Exception("Argment Error");
        }

        void StartAnalysis(ArgumentModel model)
        {
            var analyzer = AppProvider.Current.Analyzer;

            // プログレス、コンプリートは干渉しないように別ハンドラを踏む
            analyzer.ProgressChange += AnalysisProvider_ProgressChange;
            analyzer.Complete += this.AnalysisProvider_Complete;

            // Train takes precedence when both flags are set, but CheckArgs in the entry point
            // rejects that combination before a console run reaches here.
            analyzer.InitJob(model.SpecifyTrain ? model.Train : model.Measurement, model.Protocol, model.ResetRange);

            // 完了待機用のイベント
            ManualResetEvent exitEvent = new ManualResetEvent(false);
            // Stored before any Start call because the static completion handler has no other way
            // to reach this event; it reads it back from the same job provider.
            analyzer.AnalysisJobProvider.Tag = exitEvent;

            // Train wins over the preview flags, gate preview is checked before plain preview, and
            // full analysis is the fallback.
            if (model.SpecifyTrain)
            {
                analyzer.StartTrain(model.Keyword);
            }
            else if (model.SpecifyGatePreview)
            {
                analyzer.StartGatePreview(model.Keyword, this.WritePreviewResultBinary);
            }
            else if (model.SpecifyPreview)
            {
                bool isSimlpe = model.SpecifySimple;
                analyzer.StartPreviewAnalysis(model.Keyword, isSimlpe, this.WritePreviewResultBinary);
            }
            else
            {
                analyzer.StartAnalysis(model.Keyword);
            }

            // 必ず通知が来るので、処理継続
            exitEvent.WaitOne();
        }

        // プログレス、コンプリートが流れる前に配置
        static void AnalysisProvider_ProgressChange(AnalysisJobProvider arg1, int? arg2, int? arg3, string arg4)
        {
            // A line is printed only when both counts are present; for 3 and 10 with text "x" it
            // reads "3,10,x".
            if (arg2.HasValue && arg3.HasValue)
            {
                Console.WriteLine(arg2.ToString() + "," + arg3.ToString() + "," + arg4.ToString());
            }
        }

        // プログレス、コンプリートが流れる前に配置
        static void AnalysisProvider_Complete(AnalysisJobProvider arg1, bool arg2, AnalysisJobProvider.Mode arg3, string arg4)
        {
            var analyzer = AppProvider.Current.Analyzer;

            // このタイミングで解除しないと次の解析でイベント発行されてしまう
            // 不正条件失敗の場合もある
            analyzer.ProgressChange -= AnalysisProvider_ProgressChange;
            analyzer.Complete -= AnalysisProvider_Complete;

            // 完了通知
            (analyzer.AnalysisJobProvider.Tag as ManualResetEvent).Set();
        }

        // PreviewBinaryの出力
        void WritePreviewResultBinary(object sender, EventArgs e)
        {
            // Only simple preview or gate preview results are saved; any other preview callback
            // returns without writing.
            if (!(model.SpecifySimple || model.SpecifyGatePreview))
            {
                return;
            }

            // 出力先ディレクトリの作成
            var now = DateTime.Now.ToString("yyyyMMddHHmmss");
            // With keyword "runA" the folder name is the 14-digit local timestamp followed by
            // "_runA"; with no keyword it is the timestamp alone.
            if (model.Keyword != null)
            {
                now += "_" + model.Keyword;
            }

            string folderPath;
            // SaveWork puts the folder under the user work area; otherwise it goes under the
            // PFAnalysis folder of the measurement given in model.Measurement.
            if (model.SpecifySaveWork)
            {
                folderPath = Path.Combine(FolderUtil.UserWork, now);
            }
            else
            {
                MeasurementFolderUtil util = new MeasurementFolderUtil();
                util.SetMeasurement(model.Measurement, null);
                folderPath = Path.Combine(util.PFAnalysis, now);
            }
            Directory.CreateDirectory(folderPath);

            if (!model.SpecifyGatePreview)
            {
                // The as cast gives null when the callback argument is another type, and Save then
                // throws a NullReferenceException.
                var info = e as MethodPreviewCallbackInfo;
                string binaryFilePath = Path.Combine(folderPath, "PreviewBinary");
                info.Save(binaryFilePath);
            }
            else
            {
                var info = e as GatePreviewCallbackInfo;
                string binaryFilePath = Path.Combine(folderPath, "GatePreviewBinary");
                info.Save(binaryFilePath);
            }

        }

        // 読み込み結果の比較チェック
        static void CheckMethodPreviewCallbackInfo(MethodPreviewCallbackInfo info, string parentFoder, string binaryFilePath)
        {
            // 保存した内容をロードしてみて等価チェック
            var reLoad = MethodPreviewCallbackInfo.Load(binaryFilePath);
            // Writes the reloaded data to a second file beside the first, then compares the
            // reloaded object with the original and throws if they differ.
            string binaryFilePath2 = Path.Combine(parentFoder, "PreviewBinary2");
            reLoad.Save(binaryFilePath2);

            // バイナリは同じになっているはず
            if (!info.Check(reLoad))
            {
                throw new Exception("Preview Binary is not valid");
            }
        }
    }


}
