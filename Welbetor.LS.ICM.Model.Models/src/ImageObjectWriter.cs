/*
 * Writes acquired images to disk through two background task queues and keeps the image database
 * index in step with them. The first queue opens the database when recording and handles each
 * queued ImageObject. For a Tiff image it encodes into memory, adds the index entry, raises
 * AddImageIndexEvent and hands the bytes to the second queue, which writes the file.
 * DeleteImageIndexElementsOfSpecifiedOneField removes one field's entries and raises
 * RollbackImageIndexEvent. Dispose drains the first queue, queues the database save behind it,
 * then drains the second queue. Exceptions inside tasks are caught there, raising an image-writing
 * alarm and a log entry.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Media.Imaging;

using Welbetor.LS.ICM.FrameWorkService;
using Welbetor.LS.ICM.ImageLib.Images;
using Welbetor.LS.ICM.Models.ModelData.Primitive;
using Welbetor.LS.ICM.Models.ModelData.Schema.R104;
using Welbetor.LS.ICM.Model.Models.R104;
using Welbetor.LS.ICM.Util;

namespace Welbetor.LS.ICM.Model.Models
{
    /// <summary>
    /// Pairs image data with a format string that WriteImageObject dispatches on. "Tiff" expects a
    /// YCVImage or DelivererDataPackage, "8Tiff" a YCVImage and "Region" a RegionData.
    /// CompressOption is read only for "Tiff".
    /// </summary>
    public class ImageObject
    {
        public ImageObject(object imgData, string format)
        {
            ImageData = imgData;
            Formmat = format;
        }

        public ImageObject(object imgData, string format, TiffCompressOption compressOption)
            : this(imgData, format)
        {
            CompressOption = compressOption;
        }

        public object ImageData { get; set; }
        public string Formmat { get; set; }
        public TiffCompressOption CompressOption { get; set; }
    }
    public class ImageObjectWriter : IDisposable
    {
        /// <summary>
        /// These start with empty handlers so the raise sites can invoke them without a null check;
        /// Dispose sets them to null.
        /// </summary>
        public event Action<ImageDescription> AddImageIndexEvent = description => { };
        public event Action RollbackImageIndexEvent = () => { };

        /// <summary>
        /// Default task limits for each queue, restored by ResetFileWritingWorkerParam.
        /// </summary>
        public const int WRITING_WORKER_DEFAULT_TASK_READY_QUEUE_COUNT = 10;
        public const int POSTPROCESS_WORKER_DEFAULT_TASK_READY_QUEUE_COUNT = 10;
        /// <summary>
        /// Buffer size of each output FileStream, 64 KiB.
        /// </summary>
        private int BUFSIZE = 65536;

        /// <summary>
        /// When false, the queued open and save tasks skip the database; the second constructor
        /// always sets it false.
        /// </summary>
        private bool isRec;
        private ImageDatabase imageDatabase;
        /// <summary>
        /// Set only by the second constructor; "8Tiff" objects need it, since WriteImageObject adds
        /// them to it.
        /// </summary>
        private MapDirectoryDataBase mapDirectoryDataBase;
        private BlockingTaskWorker fileWritingPostprocessWorker;
        private BlockingTaskWorker fileWritingWorker;
        private bool isDisposed = false;
        /// <summary>
        /// Serializes index updates together with the enqueue of the matching file write.
        /// </summary>
        private object synk = new object();
        private string Name { get { return typeof(ImageObjectWriter).Name; } }

        /// <summary>
        /// Created with its settings on first use, so every access goes through this property
        /// rather than the field.
        /// </summary>
        internal BlockingTaskWorker FileWritingPostprocessWorker
        {
            get
            {
                if (fileWritingPostprocessWorker == null)
                {
                    this.fileWritingPostprocessWorker = new BlockingTaskWorker(1, null)
                    {
                        Name = "ImageObjectWriter",
                        WaitTaskCompletionTopMessage = "Writing: Remaining ",
                        WaitTaskCompletionLastMessage = " images.",
                        WaitTaskCompletionRemainingOneLastMessage = " image.",
                        IsWatchWorkTimeEnabled = true,
                        MaxReadyQueueCount = POSTPROCESS_WORKER_DEFAULT_TASK_READY_QUEUE_COUNT
                    };
                    // Only waits longer than 1 ms are traced, so short waits add no log entries.
                    this.fileWritingPostprocessWorker.WaitCompleted = (TimeSpan span) =>
                    {
                        if (span > TimeSpan.FromMilliseconds(1))
                        {
                            LogHelper.WriteTotalMillisecondsToTraceLog(Name, "Wait Completion Elapsed", span, true);
                        }
                    };
                    this.fileWritingPostprocessWorker.EnqueueCompleted = (TimeSpan span) =>
                    {
                        if (span > TimeSpan.FromMilliseconds(1))
                        {
                            LogHelper.WriteTotalMillisecondsToTraceLog(Name, "Wait Enqueue Elapsed", span, true);
                        }
                    };
                }
                return fileWritingPostprocessWorker;
            }
        }

        internal BlockingTaskWorker FileWritingWorker
        {
            get
            {
                if (fileWritingWorker == null)
                {
                    this.fileWritingWorker = new BlockingTaskWorker(7, 3)
                    {
                        Name = "ImageObjectWriter Preprocess",
                        WaitTaskCompletionTopMessage = "Processing: Remaining ",
                        WaitTaskCompletionLastMessage = " images.",
                        WaitTaskCompletionRemainingOneLastMessage = " image.",
                        IsWatchWorkTimeEnabled = true,
                        MaxReadyQueueCount = WRITING_WORKER_DEFAULT_TASK_READY_QUEUE_COUNT
                    };
                    this.fileWritingWorker.WaitCompleted = (TimeSpan span) =>
                    {
                        if (span > TimeSpan.FromMilliseconds(1))
                        {
                            LogHelper.WriteTotalMillisecondsToTraceLog(Name, "Wait Completion Elapsed", span, true);
                        }
                    };
                    this.fileWritingWorker.EnqueueCompleted = (TimeSpan span) =>
                    {
                        if (span > TimeSpan.FromMilliseconds(1))
                        {
                            LogHelper.WriteTotalMillisecondsToTraceLog(Name, "Wait Enqueue Elapsed", span, true);
                        }
                    };
                }
                return fileWritingWorker;
            }
        }

        /// <summary>
        /// Both queues are reset together and get the default limit of 10 each.
        /// </summary>
        public void ResetFileWritingWorkerParam()
        {
            //ResetFileWritingWorkerParam (FootPrintFlushFile)に合わせるため初期化
            this.FileWritingWorker.Reset();
            this.FileWritingWorker.MaxReadyQueueCount = WRITING_WORKER_DEFAULT_TASK_READY_QUEUE_COUNT;
            this.FileWritingPostprocessWorker.Reset();
            this.FileWritingPostprocessWorker.MaxReadyQueueCount = POSTPROCESS_WORKER_DEFAULT_TASK_READY_QUEUE_COUNT;
        }

        /// <summary>
        /// Example: count 20 resets both queues, gives each a limit of 20 and traces the new value.
        /// </summary>
        public void SetFileWritingWorkerParam(int count)
        {
            //SetFileWritingWorkerParam(FootPrintFlushFile)に合わせるため初期化
            this.FileWritingWorker.Reset();
            this.FileWritingWorker.MaxReadyQueueCount = count;
            this.FileWritingPostprocessWorker.Reset();
            this.FileWritingPostprocessWorker.MaxReadyQueueCount = count;
            Provider.Current.WriteLog(new TraceLog { Information = "Update FileWritingWorkerQueueCount: " + count.ToString() });
        }

        /// <summary>
        /// DoFlush makes each file-write task call ForceAllEventTrue on the first queue before
        /// writing. DoCancel makes WriteImageObject skip every image it handles after the flag is
        /// set.
        /// </summary>
        public bool DoFlush { get; set; }
        public bool DoCancel { get; set; }

        public void Dispose()
        {
            // First drain the queued images so every index entry exists. Then queue the save
            // behind them and drain again so it finishes. Finally drain the file writes the first
            // queue handed on. A second call does nothing.
            if (!isDisposed)
            {
                this.FileWritingWorker.WaitTaskCompletion(null);
                PostProcess();
                this.FileWritingWorker.WaitTaskCompletion(null);
                this.FileWritingWorker.Dispose();
                this.FileWritingPostprocessWorker.WaitTaskCompletion(null);
                this.FileWritingPostprocessWorker.Dispose();
                AddImageIndexEvent = null;
                RollbackImageIndexEvent = null;
                isDisposed = true;
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ImageObjectWriter"/> class.
        /// </summary>
        /// <param name="imgDB">The img database.</param>
        /// <param name="isRec">if set to <c>true</c> [is rec].</param>
        public ImageObjectWriter(ImageDatabase imgDB, bool isRec)
        {
            // The database open is queued here, as the first task of this writer.
            this.isRec = isRec;
            this.imageDatabase = imgDB;
            PreProcess();
        }

        public ImageObjectWriter(ImageDatabase database, MapDirectoryDataBase mdatabase)
        {
            // This writer never opens or saves the database itself; its queued open and save tasks
            // do nothing.
            this.isRec = false;
            this.imageDatabase = database;
            this.mapDirectoryDataBase = mdatabase;
            PreProcess();
        }

        /// <summary>
        /// Opening the database is queued as the first task; the workers run in parallel, so the
        /// deliverer waits for it before it queues any image.
        /// </summary>
        private void PreProcess()
        {
            // The exception is handled inside the task, so a failed open raises the alarm rather
            // than escaping the worker.
            this.FileWritingWorker.EnqueueTask(() =>
            {
                try
                {
                    if (this.isRec)
                    {
                        imageDatabase.Open();
                    }
                }
                catch (Exception ex)
                {
                    HandleException(ex);
                }
            });
        }

        //FileWritingWorker
        public void DoFileWritingWork(ImageObject img)
        {
            // Only enqueues. The traced time covers this queue's work only, not the later file
            // write on the second queue.
            this.FileWritingWorker.EnqueueTask(() =>
            {
                Stopwatch watch = Stopwatch.StartNew();
                WriteImageObject(img);
                watch.Stop();

                Provider.Current.WriteLog(new TraceLog { Information = Name + " Image Writing Elapsed " + watch.ElapsedMilliseconds.ToString() + "ms" });
            });

        }

        private void PostProcess()
        {
            // Queued by Dispose after all image tasks, so the index is saved with every entry they
            // added.
            this.FileWritingWorker.EnqueueTask(() =>
            {
                try
                {
                    if (this.isRec)
                    {
                        imageDatabase.Save();
                    }
                }
                catch (Exception ex)
                {
                    HandleException(ex);
                }
            });
        }

        /// <summary>
        /// Drains the image queue first because its tasks keep adding file writes to the second
        /// queue; the same callback is passed to both waits.
        /// </summary>
        public void WaitTaskCompletion(Action<BlockingTaskWorkerCompletionEventArg> postProcess = null)
        {
            this.FileWritingWorker.WaitTaskCompletion(postProcess);
            this.FileWritingPostprocessWorker.WaitTaskCompletion(postProcess);
        }


        //task internal method
        private static void HandleException(Exception ex)
        {
            // A null exception raises the alarm with no message.
            Provider.Current.RaiseAlarm(AlarmDefines.INTERNAL_ERROR_IMAGE_WRITING_WORKER, false, ex == null ? null : ex.Message);
            Provider.Current.WriteLog(new HandledException
            {
                Information = "Exception FileWritingWorker: ",
                InnerException = ex
            });
        }

        /// <summary>
        /// Removes every index entry whose Column, Row and FieldIndex attributes equal the cursor's
        /// Col, Row and F as strings, rewrites the index from the rest and returns how many entries
        /// remain. Example: 12 entries with 3 in the cursor's field returns 9. Every element must
        /// carry all three attributes.
        /// </summary>
        public int DeleteImageIndexElementsOfSpecifiedOneField(FootPrintCursor fcursor)
        {
            //method内ではどのスレッドでも割り込まない前提です。latestの修正中に別スレッドでdataBaseに触れないでください。
            imageDatabase.ImageIndex.Close();
            // The index file sits in the database source folder; the index is closed first so the
            // file can be read and replaced.
            string path = Path.Combine(imageDatabase.SourceFolder, "ImageIndex.xml");

            //アクセスされているファイルを更新してメモリ上で保持
            var doc = OMEMeasurementResultMaker.OpenImageIndex(path, 5, 100);
            System.Xml.Linq.XNamespace ns = doc.Name.Namespace;
            // ToList takes a snapshot so removing elements does not disturb the enumeration.
            foreach (var ele in doc.Elements().ToList())
            {
                if (ele.Attribute(ns + "Column").Value == fcursor.Col.ToString())
                {
                    if (ele.Attribute(ns + "Row").Value == fcursor.Row.ToString())
                    {
                        if (ele.Attribute(ns + "FieldIndex").Value == fcursor.F.ToString())
                        {
                            ele.Remove();
                        }
                    }
                }
            }

            // Deleted only when present; the in-memory doc already holds every entry that is kept.
            if (File.Exists(path))
            {
                //一致するフィールドを削除してdocに更新して再度書き込み。更新できないExceptionがCatchされる場合はリトライ処理
                FileUtil.DeleteFile(path, 3, true);

            }

            //作成したdocをメモリ上からファイルに書き出す
            imageDatabase.Open();
            // Counts the kept elements as they are re-added; this is the value returned.
            int count = 0;
            foreach (var ele in doc.Elements().ToList()) //  mainimage.xml rec video で2秒に１フレームoutputモード時にImageIndexの要素数が大幅に増えた為ToList()を追加
            {
                imageDatabase.AddImageIndex(ele);
                count++;
            }
            // Listeners are told only after the rewrite, so they see the index without the removed
            // field.
            RollbackImageIndexEvent();

            return count;
        }

        private void WriteImageObject(ImageObject imageObject)
        {
            // Checked when the task runs, not when it was queued, so images already queued are
            // skipped once DoCancel is set.
            if (DoCancel) return;
            try
            {
                if (imageObject.Formmat == "Tiff")
                {
                    WriteTiffImage(imageObject);
                }
                else if (imageObject.Formmat == "8Tiff")
                {
                    // Requires the second constructor, since mapDirectoryDataBase is null
                    // otherwise.
                    mapDirectoryDataBase.Add(imageObject.ImageData as YCVImage);
                    Write8bitTIFFImage(imageObject.ImageData as YCVImage);
                }
                else if (imageObject.Formmat == "Region")
                {
                    var regiondata = imageObject.ImageData as RegionData;
                    regiondata.Region.Save(regiondata.Path);
                }
                else
                {
                    // Unknown formats go through the same catch and raise the image-writing alarm.
                    throw new Exception();
                }
            }
            catch (Exception ex)
            {
                HandleException(ex);
            }
        }

        private void WriteTiffImage(ImageObject imageObject)
        {
            // Encoding and indexing run on the calling worker; only the copy of the encoded bytes
            // to disk is handed to FileWritingPostprocessWorker.
            YCVImage img = null;
            if (imageObject.ImageData is YCVImage)
            {
                img = imageObject.ImageData as YCVImage;
            }
            else if (imageObject.ImageData is DelivererDataPackage)
            {
                var pac = imageObject.ImageData as DelivererDataPackage;
                try
                {
                    // The package semaphore is held while rotation, correction and trimming run. A
                    // flag that is null skips its step; only an explicit false runs it.
                    pac.WaitWithSemaphore();
                    if (pac.IsRotateAndCorrectionCompleted.HasValue && pac.IsRotateAndCorrectionCompleted == false)
                    {
                        pac.DoRotateAndCorrection(pac);
                        pac.SyncImage(pac.Image, pac.DarkImage);
                    }
                    if (pac.IsTrimmingCompleted.HasValue && pac.IsTrimmingCompleted == false)
                    {
                        pac.DoTrimming(null, pac, pac.Image, pac.DarkImage);
                    }
                }
                finally
                {
                    // Release and IncrementActionCount happen even if processing throws.
                    pac.ReleaseWithSemaphore();
                    pac.IncrementActionCount();
                }
                img = pac.Image;
            }

            //画像をMemoryStreamに保存
            MemoryStream imageStream = ImageDatabase.GetImageBinaryToMemoryStream(img, imageObject.CompressOption);
            String path = img.Description.FileNameFullPath;

            lock (synk)//生画像とProjection画像両方のImageIndex.xmlに書くので排他的に行なわれることを保障：実測ロックはかかったことがない、生画像のみなので前述の保証意味なし
            {
                // The index entry is added before the file is written. The enqueue sits inside the
                // same lock, so write tasks are queued in the order their entries were added.
                imageDatabase.AddImageIndex(img.Description);
                AddImageIndexEvent(img.Description);

                //MemoryStreamに保存した画像をFileWritingPostprocessWorkerでファイルに書き出す
                FileWritingPostprocessWorker.EnqueueTask(() =>
                {
                    try
                    {
                        FileOptions options = FileOptions.None;

                        if (DoFlush)
                        {
                            FileWritingWorker.ForceAllEventTrue();
                        }

                        // FileMode.Create replaces any existing file at the path, and
                        // FileShare.None blocks other opens during the write.
                        using (FileStream fs = new FileStream(path, FileMode.Create, FileAccess.Write, FileShare.None, BUFSIZE, options))
                        {
                            imageStream.WriteTo(fs);
                            imageStream?.Close();
                            imageStream?.Dispose();
                        }
                    }
                    catch (Exception ex)
                    {
                        HandleException(ex);
                    }
                });
            }
        }

        private void Write8bitTIFFImage(YCVImage ycvImage)
        {
            // Saved as a gray-scale bitmap with Zip compression directly on the first queue's
            // thread, not through the second queue.
            ImageDatabase.Save8bitTIFFImage(YCVImageWrapper.ToGrayScaledBitmap(ycvImage), ycvImage, TiffCompressOption.Zip, 3);
        }
    }
}
