/*
 * Wraps one ImageAnalyzer that StartAnalysisThread creates and ExitAnalysisThread disposes, and
 * passes channel image stacks to it for analysis. The fields isRunning and unhandledAbortFlag hold
 * the shared state. The abort flag is cleared on start and set when the analyzer raises its
 * exception event. While it is set, DelivertToAnalysis drops incoming stacks. The exception
 * handler asks the analyzer to recover and then raises ErrorOccurredImageAnalyzer.
 * StartAnalysisThread must run first, because DelivertToAnalysis, WaitTaskCompletion and
 * ExitAnalysisThread use imageAnalyzer directly. Only WaitForNextFieldAnalysisPossible checks
 * isRunning first.
 */
using System;
using System.Collections.Generic;
using System.Collections.Concurrent;

using Welbetor.LS.ICM.Models.ModelData.Schema;
using Welbetor.LS.ICM.Models.ModelData;
using Welbetor.LS.ICM.Models.ModelData.Primitive;
using Welbetor.LS.ICM.ImageLib.Images;
using Welbetor.LS.ICM.ImageLib.ImageProcessingLib;
using Welbetor.LS.ICM.Analysis.DBManager;
using Welbetor.LS.ICM.Analysis.DBManager.FileIO;
using Welbetor.LS.ICM.Analysis.DBManager.ManagerDataModels;
using Welbetor.LS.ICM.Analysis.DBManager.ManagerDataModels.PostDataModel;
using Welbetor.LS.ICM.Analysis.ImageAnalyzing;
using Welbetor.LS.ICM.Util;

using System.Threading;
using Welbetor.LS.ICM.LocalizeResource.Properties;

namespace Welbetor.LS.ICM.Model.Models
{
    /// <summary>
    /// 測定後のImagePostProcessingを行うクラス
    /// 使い方
    ///  このclassのインスタンスを、１度だけ生成してから、スレッドバランスが取れて速度が安定するまで、Deliver関数を使ってImageSetを渡しまくる。
    ///  しばらくすると、ThreadPool.QueueUserWorkItemからの要求スレッドの処理が追いつくので、処理速度が安定するので、
    ///  ３回くらい前に送った分のImageSetのTask処理名がAnalysis中になった段階で、WaitForNextFieldAnalysisPossible関数を実行して、３個のシークエンスが終了するのを待って、それからImageSetを渡す運用にする
    ///  この「３回くらい」	は設備のスペックや測定速度で異なるので適当に変えれば良い。
    /// </summary>
    public class ImageDelivererForAnalysis
    {
        /// <summary>
        /// Set true by StartAnalysisThread and false by ExitAnalysisThread. Only
        /// WaitForNextFieldAnalysisPossible reads it.
        /// </summary>
        bool isRunning;

        /// <summary>
        /// Captureインスタンスの生成数(インクリメント アトミック 不要)
        /// </summary>
        private static int totalInstanceNewCount = 0;

        /// <summary>
        /// 生成されたインスタンスの通し番号
        /// </summary>
        public int InstanceSerialNo { get; private set; }


        bool unhandledAbortFlag = false;
        /// <summary>
        /// Analizeの過程で異常を検出した場合は、このフラグをTrueにする。これがTrueになったら、撮影異常フラグを立てるようにする。
        /// </summary>
        public bool UnhandledAbortFlag
        {
            get { return unhandledAbortFlag; }
            set { unhandledAbortFlag = value; }
        }

        /// <summary>
        /// The static counter is shared by all instances of this class and raised before it is
        /// stored, so the first instance gets 1 and the second gets 2.
        /// </summary>
        public ImageDelivererForAnalysis()
        {
            // 生成したインスタンスの通し番号を記録
            totalInstanceNewCount++;
            InstanceSerialNo = totalInstanceNewCount;
        }


        private ImageAnalyzer imageAnalyzer = null;

        public override string ToString()
        {
            // object.ToString gives the full type name, so instance 3 prints as "#3,
            // Welbetor.LS.ICM.Model.Models.ImageDelivererForAnalysis".
            return "#" + InstanceSerialNo + ", " + base.ToString();
        }

        /// <summary>
        /// Starting from an empty handler means the event can be raised with no subscriber and
        /// never holds a null delegate.
        /// </summary>
        public event Action<Exception> ErrorOccurredImageAnalyzer = ex =>
        {
        };

        public void WaitForNextFieldAnalysisPossible()
        {
            // Before start or after exit there is no analyzer, so the call returns at once without
            // waiting.
            if (!isRunning)
                return;

            imageAnalyzer.WaitForNextFieldAnalysisPossible();
        }

        /// <summary>
        /// ImageWriterに処理を渡す
        /// ImageObjectWriter::ImageWriteクラスを生成するわけではなく、初期化時に生成されたImageWriterクラスのImageWriterメソッドをスレッド生成して呼ぶ形で実行する
        /// ロックでの排除制御は、生成時に保証しているので、生成時は排除制御不要
        /// </summary>
        public void DelivertToAnalysis(ChannelImageStack<YCVImage> images)
        {
            // After an analyzer exception sets the flag, every later stack is dropped without
            // notice until StartAnalysisThread clears the flag.
            if (UnhandledAbortFlag == false)
            {
                imageAnalyzer.DoAnalysisWork(images);
            }
        }

        /// <summary>
        /// フィールド上のImageObjectWriteingスレッドのタスク完了を待つ
        /// </summary>
        public void WaitTaskCompletion()
        {
            imageAnalyzer.WaitTaskCompletion();
        }

        public void StartAnalysisThread(MeasurementProtocol protocol, FeatureDB feaDB, IAnalysisPreviewData preData,
            Action<RegionData> SetBinaryWriter, RegionPathCreator regionPathCreator,
            Dictionary<int, UnitConverter> channelUnitConverter, Dictionary<int, SourceImageInfo> sourceImageInfoDic)
        {
            this.isRunning = true;
            this.unhandledAbortFlag = false;
            // Each start builds a new analyzer and passes Environment.ProcessorCount, for example
            // 8 on a machine with eight logical processors.
            imageAnalyzer = new ImageAnalyzer(protocol, feaDB, preData, SetBinaryWriter, regionPathCreator, channelUnitConverter, sourceImageInfoDic, Environment.ProcessorCount);
            // Both handlers are attached here. imageAnalyzer_CompletedJob detaches them again when
            // the analyzer reports its job done.
            imageAnalyzer.CompletedJob += new Action<ImageAnalyzer>(imageAnalyzer_CompletedJob);
            imageAnalyzer.ExceptionMessageEvent += new Action<object, string, string, Exception>(imageAnalyzer_ExceptionMessageEvent);
        }

        public void ExitAnalysisThread()
        {
            this.isRunning = false;
            // Dispose is called before the field is nulled. Any later delivery or wait needs a new
            // StartAnalysisThread.
            imageAnalyzer.Dispose();
            imageAnalyzer = null;
        }

        void imageAnalyzer_CompletedJob(ImageAnalyzer obj)
        {
            // A new delegate instance can remove the handler because delegates compare equal when
            // their target and method match.
            obj.CompletedJob -= new Action<ImageAnalyzer>(imageAnalyzer_CompletedJob);
            obj.ExceptionMessageEvent -= new Action<object, string, string, Exception>(imageAnalyzer_ExceptionMessageEvent);

        }

        void imageAnalyzer_ExceptionMessageEvent(object obj, string method, string message, Exception exception)
        {
            // 例外発生
            this.UnhandledAbortFlag = true;
            // The flag is set before recovery and notification, so DelivertToAnalysis drops stacks
            // from this point on. The handler uses the field imageAnalyzer, not the sender.
            imageAnalyzer.RecoverAnalysisWorker();

            // 上位（アプリ層）に伝える
            ErrorOccurredImageAnalyzer(exception);
        }
    }
}
