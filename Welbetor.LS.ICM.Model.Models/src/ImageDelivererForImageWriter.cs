/*
 * Wraps one ImageObjectWriter. Either StartImageWriterThread overload creates it and
 * ExitImageWriterThread disposes it. Items to write are wrapped in ImageObject instances and
 * handed to the writer's file-writing work. Camera packages and YCVImages are tagged "Tiff" with a
 * compression option, map images "8Tiff", and region data "Region". The parameter setters, field
 * deletion, the queue counts and the two events check for a missing writer: before start they do
 * nothing or report zero. The Deliver and WaitTaskCompletion methods call the writer directly, so
 * a Start call must come first.
 */
using System;
using Welbetor.LS.ICM.ImageLib.Images;
using Welbetor.LS.ICM.FrameWorkService;
using Welbetor.LS.ICM.Models.ModelData.Primitive;
using Welbetor.LS.ICM.Util;
using System.Windows.Media.Imaging;

namespace Welbetor.LS.ICM.Model.Models
{
    /// <summary>
    /// ファイルに画像データを書き込むためのクラス
    /// </summary>
    public class ImageDelivererForImageWriter
    {
        /// <summary>
        /// Captureインスタンスの生成数(インクリメント アトミック 不要)
        /// </summary>
        private static int totalInstanceNewCount = 0;

        /// <summary>
        /// 生成されたインスタンスの通し番号
        /// </summary>
        public int InstanceSerialNo { get; private set; }

        /// <summary>
        /// This counter is separate from the one in ImageDelivererForAnalysis. Numbering starts at
        /// 1 for each class.
        /// </summary>
        public ImageDelivererForImageWriter()
        {
            // 生成したインスタンスの通し番号を記録
            totalInstanceNewCount++;
            InstanceSerialNo = totalInstanceNewCount;
        }

        /// <summary>
        /// Replaced on each StartImageWriterThread call. The events, setters and queue counts reach
        /// whichever writer is stored here at the time.
        /// </summary>
        private ImageObjectWriter imageObjectWriter = null;

        public override string ToString()
        {
            return "#" + InstanceSerialNo + ", " + base.ToString();
        }

        /// <summary>
        /// 新チャンネル情報が追加されたタイミングで発行するイベント ただし新１画像まとめファイルを生成した時だけ 1画像ごとのファイルを生成した時に発行しない
        /// </summary>
        public event Action<ImageDescription> AddImageIndexEvent
        {
            // The handler goes straight to the current writer. A handler added before
            // StartImageWriterThread is dropped and is not carried to a writer created later.
            add
            {
                if (imageObjectWriter != null)
                {
                    imageObjectWriter.AddImageIndexEvent += value;
                }
            }
            // Removal only touches the current writer. A handler left on an earlier writer stays
            // attached to it.
            remove
            {
                if (imageObjectWriter != null)
                {
                    imageObjectWriter.AddImageIndexEvent -= value;
                }
            }
        }

        /// <summary>
        /// ロールバックが必要なタイミングで発行するイベント
        /// </summary>
        public event Action RollbackImageIndexEvent
        {
            // Same forwarding rule as AddImageIndexEvent: subscribe only after
            // StartImageWriterThread.
            add
            {
                if (imageObjectWriter != null)
                {
                    imageObjectWriter.RollbackImageIndexEvent += value;
                }
            }
            remove
            {
                if (imageObjectWriter != null)
                {
                    imageObjectWriter.RollbackImageIndexEvent -= value;
                }
            }
        }

        /// <summary>
        /// 背後でファイルに書こうとしている待機中のタスク数
        /// </summary>
        internal int ReadyQueueCount => ReadyQueueCountOfFileWritingPostprocessWorker + ReadyQueueCountOfFileWritingWorker;

        /// <summary>
        /// 背後でImageIndexを更新しようとしている待機中のタスク数
        /// </summary>
        internal int ReadyQueueCountOfFileWritingPostprocessWorker => imageObjectWriter?.FileWritingPostprocessWorker?.ReadyQueueCount ?? 0;

        /// <summary>
        ///背後でファイルに書こうとしている待機中のタスク数
        /// </summary>
        internal int ReadyQueueCountOfFileWritingWorker => imageObjectWriter?.FileWritingWorker?.ReadyQueueCount ?? 0;

        /// <summary>
        /// ImageObjectWriterのフィールドパラメータをリセットする
        /// </summary>
        public void ResetImageObjectWriterParam()
        {
            if (imageObjectWriter != null)
            {
                // Clears the worker parameters set through SetImageObjectWriterParam.
                imageObjectWriter.ResetFileWritingWorkerParam();
            }
        }

        /// <summary>
        /// 指定した１Fieldのindexentryリストを一括削除する
        /// </summary>
        /// <param name="fcursor"></param>
        /// <param name="remaingCount"></param>
        public void DeleteImageIndexElementsOfSpecifiedOneField(FootPrintCursor fcursor, ref int remaingCount)
        {
            // remaingCount is a ref parameter. If no writer exists it keeps the caller's value;
            // otherwise it gets the count the writer returns after the delete.
            if (imageObjectWriter != null)
            {
                remaingCount = imageObjectWriter.DeleteImageIndexElementsOfSpecifiedOneField(fcursor);
            }
        }

        /// <summary>
        /// ImageObjectWriterのフィールドパラメータを記録する
        /// 呼出し元は、CpuLoad()を行っている
        /// </summary>
        public void SetImageObjectWriterParam(int count)
        {
            if (imageObjectWriter != null)
            {
                // The count goes to the writer's file-writing worker as is, with no range check.
                imageObjectWriter.SetFileWritingWorkerParam(count);
            }
        }

        /// <summary>
        /// ImageObjectWriterのフラッシュフラグを更新する
        /// 呼出し元は、CpuLoad()を行っている => EndHandlerDel
        /// </summary>
        public void SetImageObjectWriterFlashParam(bool flg)
        {
            if (imageObjectWriter != null)
            {
                // Sets the writer's DoFlush; the write worker reads it.
                imageObjectWriter.DoFlush = flg;
            }
        }

        /// <summary>
        /// ImageObjectWriterのCancelフラッシュフラグを更新する
        /// 呼出し元は、OnCancelCapture()を行っている => EndHandlerDel
        /// </summary>
        public void SetImageObjectWriterDoCancelParam(bool flg)
        {
            if (imageObjectWriter != null)
            {
                // Sets the writer's DoCancel; this is done from the capture-cancel path.
                imageObjectWriter.DoCancel = flg;
            }
        }

        /// <summary>
        /// フィールド上のImageObjectWriteingスレッドのタスク完了を待つ
        /// </summary>
        public void WaitTaskCompletion(Action<BlockingTaskWorkerCompletionEventArg> postProcess = null)
        {
            // postProcess defaults to null and is passed to the writer unchanged.
            imageObjectWriter.WaitTaskCompletion(postProcess);
        }

        /// <summary>
        /// ImageWriterに処理を渡す
        /// ImageObjectWriter::ImageWriteクラスを生成するわけではなく、初期化時に生成されたImageWriterクラスのImageWriterメソッドをスレッド生成して呼ぶ形で実行する
        /// ロックでの排除制御は、生成時に保証しているので、生成時は排除制御不要
        /// </summary>
        public void DeliverToImageWriterDDP(DelivererDataPackage ddp, TiffCompressOption compressOption)
        {
            //NOTE: カメラ出しのファイル書き込み2個目以降の工程。
            if ((ddp.IsRotateAndCorrectionCompleted.HasValue) || (ddp.IsTrimmingCompleted.HasValue))
            {
                // This is reached only when at least one of the two flags has a value. The dark
                // image is dropped only when both are true. Example: rotate true with trimming
                // null leaves DarkImage in place, because true == null is false; rotate true with
                // trimming true sets it to null before writing.
                if ((true == ddp.IsRotateAndCorrectionCompleted) && (true == ddp.IsTrimmingCompleted))
                {
                    ddp.DarkImage = null;
                }
            }
            //NOTE: ワーカースレッド（ファイル出力ワーカースレッド）にイメージオブジェクトを渡して処理させる。
            imageObjectWriter.DoFileWritingWork(new ImageObject(ddp, "Tiff", compressOption));
        }

        /// <summary>
        /// ImageWriterに処理を渡す
        /// ImageObjectWriter::ImageWriteクラスを生成するわけではなく、初期化時に生成されたImageWriterクラスのImageWriterメソッドをスレッド生成して呼ぶ形で実行する
        /// ロックでの排除制御は、生成時に保証しているので、生成時は排除制御不要
        /// </summary>
        public void DeliverToImageWriterYCVImage(YCVImage image, TiffCompressOption compressOption)
        {
            // A single YCVImage is written under the "Tiff" tag with the caller's compression
            // option.
            imageObjectWriter.DoFileWritingWork(new ImageObject(image, "Tiff", compressOption));
        }

        /// <summary>
        /// ImageWriterに処理を渡す
        /// ImageObjectWriter::ImageWriteクラスを生成するわけではなく、初期化時に生成されたImageWriterクラスのImageWriterメソッドをスレッド生成して呼ぶ形で実行する
        /// ロックでの排除制御は、生成時に保証しているので、生成時は排除制御不要
        /// </summary>
        public void DeliverToImageWriterMapImage(YCVImage image)
        {
            // Map images use the "8Tiff" tag and the ImageObject constructor without a compression
            // argument.
            imageObjectWriter.DoFileWritingWork(new ImageObject(image, "8Tiff"));
        }

        /// <summary>
        /// 撮影領域情報　RegionDataをImageWriterに渡す
        /// ImageObjectWriter::ImageWriteクラスを生成するわけではなく、初期化時に生成されたImageWriterクラスのImageWriterメソッドをスレッド生成して呼ぶ形で実行する
        /// ロックでの排除制御は、生成時に保証しているので、生成時は排除制御不要
        /// </summary>
        public void DeliverToImageWriterRegion(RegionData region)
        {
            // Region data goes through the same worker queue as the images, under the "Region"
            // tag.
            imageObjectWriter.DoFileWritingWork(new ImageObject(region, "Region"));
        }

        /// <summary>
        /// This overload builds the writer from the image database and the isRec flag.
        /// </summary>
        public void StartImageWriterThread(ImageDatabase database, bool isRec)
        {
            //create image file thread
            imageObjectWriter = new ImageObjectWriter(database, isRec);
        }

        /// <summary>
        /// This overload builds the writer from the image database plus a map directory database.
        /// </summary>
        public void StartImageWriterThread(ImageDatabase database, MapDirectoryDataBase mapDirectoryDataBase)
        {
            //create image file thread
            imageObjectWriter = new ImageObjectWriter(database, mapDirectoryDataBase);
        }

        public void ExitImageWriterThread()
        {
            // Disposes the writer. The field keeps its reference afterwards.
            imageObjectWriter.Dispose();
        }
    }
}
