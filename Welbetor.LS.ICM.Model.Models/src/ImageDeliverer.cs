using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Threading;
using Welbetor.LS.ICM.FrameWorkService;
using Welbetor.LS.ICM.ImageLib.Images;
using Welbetor.LS.ICM.Model.ViewModels;
using Welbetor.LS.ICM.Models.ModelData.Schema;
using Welbetor.LS.ICM.Util;
using ECameraGainType = Welbetor.LS.ICM.ImageLib.ICaptureDevice.CameraParameter.ECameraGainType;

namespace Welbetor.LS.ICM.Model.Models
{
    /// <summary>
    /// Numbers of consumers that share one DelivererDataPackage (its maxSyncActionCount).
    /// </summary>
    public static class DelivererColabo
    {
        /// <summary>The package is used as it is; no gate.</summary>
        public const int None = 0;

        /// <summary>
        /// A live package whose rotation, correction and clipping run once, under the package's
        /// gate, by whichever of its two consumers (the live view and the image writer) comes first.
        /// </summary>
        public const int Correct_Rotate_Clipping = 2;
    }

    /// <summary>
    /// Hands the processed images of ImageAcquisition on: the view copy to the live image of the
    /// preview data, the writer copy to the image writer of the current measurement's recording
    /// items. Images are handed on in the order their cursors were put into alignmentQueue, which
    /// is the order of acquisition. Written from its callers (ImageAcquisition, CV8kMetadataManager,
    /// the action lists and the loader); no part holds it.
    /// </summary>
    public class ImageDeliverer : IDisposable
    {
        public enum EWaitTaskMode
        {
            /// <summary>Waits for the live view and the image writer.</summary>
            UI_Analyzer_Writer,

            /// <summary>
            /// Waits for the live view only, and throws the first error the view delivery had.
            /// </summary>
            PRIORITY_WITH_EXCEPTION_HANDLING,
        }

        private const int DEFAULT_UI_QUEUE_COUNT = 2;
        private const int DEFAULT_MAX_PENDING_COUNT = ImageObjectWriter.WRITING_WORKER_DEFAULT_TASK_READY_QUEUE_COUNT;
        private const int POLLING_INTERVAL_MS = 1;

        /// <summary>
        /// Cursors of the images acquired and not yet handed on, in the order of acquisition.
        /// </summary>
        public ConcurrentQueue<FootPrintCursor> alignmentQueue = new ConcurrentQueue<FootPrintCursor>();

        private readonly object alignmentLock = new object();
        private readonly Experiment experiment;
        private readonly SettingProvider setting;
        private readonly ImageDelivererForImageWriter imageWriter = new ImageDelivererForImageWriter();
        private readonly BlockingTaskWorker uiWorker;
        private ImageDatabase writerDatabase;
        private int uiQueueCount = DEFAULT_UI_QUEUE_COUNT;
        private int maxPendingCount = DEFAULT_MAX_PENDING_COUNT;
        private int skipCount;
        private bool isDisposed;

        public ImageDeliverer(MeasurementContextViewModel context, Experiment experiment, SettingProvider setting)
        {
            this.MeasurementContextViewModel = context;
            this.experiment = experiment;
            this.setting = setting;
            this.uiWorker = new BlockingTaskWorker(1)
            {
                Name = "ImageDeliverer UI",
                WaitTaskCompletionTopMessage = "Displaying: Remaining ",
                WaitTaskCompletionLastMessage = " images.",
                WaitTaskCompletionRemainingOneLastMessage = " image.",
            };
        }

        public MeasurementContextViewModel MeasurementContextViewModel { get; private set; }

        /// <summary>Live images are shown only while this is set.</summary>
        public bool IsDelivarableToLiveImage { get; set; }

        /// <summary>Raised when the image writer adds an image to the image index.</summary>
        public event Action<ImageDescription> AddImageIndexForImageWriterRec = description => { };

        /// <summary>Raised when the image writer rolls the image index back.</summary>
        public event Action RollbackImageIndexForImageWriterRec = () => { };

        /// <summary>Tasks the image writer still has queued.</summary>
        public int ImageWriterReadyQueueCount
        {
            get { return this.imageWriter.ReadyQueueCount; }
        }

        /// <summary>
        /// Starts a new acquisition: forgets the images not handed on and restores the writer's
        /// queue limits.
        /// </summary>
        public void ResetDelivParam()
        {
            lock (this.alignmentLock)
            {
                this.alignmentQueue = new ConcurrentQueue<FootPrintCursor>();
                this.skipCount = 0;
                this.maxPendingCount = DEFAULT_MAX_PENDING_COUNT;
                Monitor.PulseAll(this.alignmentLock);
            }
            this.imageWriter.ResetImageObjectWriterParam();
        }

        /// <summary>
        /// Blocks while more images than the writer's queue limit are acquired and not handed on.
        /// </summary>
        public void WaitForNextFieldMeasurementPossible()
        {
            while (!this.isDisposed && this.alignmentQueue.Count > this.maxPendingCount)
            {
                Thread.Sleep(POLLING_INTERVAL_MS);
            }
        }

        public void DeleteImageIndexElementsOfSpecifiedOneField(FootPrintCursor fcursor, ref int remaingCount)
        {
            this.imageWriter.DeleteImageIndexElementsOfSpecifiedOneField(fcursor, ref remaingCount);
        }

        public void SetImageDelivForImageWriterDoCancelParam(bool flg)
        {
            this.imageWriter.SetImageObjectWriterDoCancelParam(flg);
        }

        /// <summary>
        /// Sets how many live images may wait for the view and returns that count.
        /// </summary>
        public int SetUIDelivParam(CameraSetting cameraSetting)
        {
            this.uiQueueCount = DEFAULT_UI_QUEUE_COUNT;
            return this.uiQueueCount;
        }

        /// <summary>
        /// Sets the queue limit of the image writer (the ring buffer of a live recording).
        /// </summary>
        public void SetImageDelivForImageWriterRecParam(int count)
        {
            this.maxPendingCount = count;
            this.imageWriter.SetImageObjectWriterParam(count);
        }

        /// <summary>
        /// Hands one image on, after the images acquired before it. The view package goes to the
        /// live image (a live image is dropped and counted as skipped while the view is still
        /// busy); the writer package is given its file path and goes to the image writer of the
        /// current recording items. Soft focus images are not written.
        /// </summary>
        public void DeliverNewImage(DelivererDataPackage imageForViewer, DelivererDataPackage imageForWriter, FootPrintCursor cursor)
        {
            this.WaitForTurn(cursor);
            try
            {
                this.DeliverToViewer(imageForViewer, imageForWriter, cursor);
                if (imageForWriter != null && !cursor.IsSoftFocus)
                {
                    this.DeliverToWriter(imageForViewer, imageForWriter, cursor);
                }
            }
            finally
            {
                this.EndTurn(cursor);
            }
        }

        public void WaitTaskCompletion(EWaitTaskMode mode, Action<BlockingTaskWorkerCompletionEventArg> postProcess)
        {
            this.uiWorker.WaitTaskCompletion(postProcess);
            if (mode == EWaitTaskMode.PRIORITY_WITH_EXCEPTION_HANDLING)
            {
                var ex = this.uiWorker.PopException();
                if (ex != null)
                {
                    throw ex;
                }
                return;
            }

            if (this.writerDatabase != null)
            {
                this.imageWriter.WaitTaskCompletion(postProcess);
            }
        }

        public void Dispose()
        {
            if (this.isDisposed)
            {
                return;
            }
            this.isDisposed = true;
            lock (this.alignmentLock)
            {
                Monitor.PulseAll(this.alignmentLock);
            }
            this.uiWorker.WaitTaskCompletion();
            this.uiWorker.Dispose();
            this.ExitImageWriter();
        }

        /// <summary>
        /// A cursor that is not in alignmentQueue is handed on at once.
        /// </summary>
        private void WaitForTurn(FootPrintCursor cursor)
        {
            lock (this.alignmentLock)
            {
                FootPrintCursor head;
                while (!this.isDisposed
                       && this.alignmentQueue.Contains(cursor)
                       && this.alignmentQueue.TryPeek(out head)
                       && !ReferenceEquals(head, cursor))
                {
                    Monitor.Wait(this.alignmentLock);
                }
            }
        }

        private void EndTurn(FootPrintCursor cursor)
        {
            lock (this.alignmentLock)
            {
                FootPrintCursor head;
                if (this.alignmentQueue.TryPeek(out head) && ReferenceEquals(head, cursor))
                {
                    this.alignmentQueue.TryDequeue(out head);
                }
                Monitor.PulseAll(this.alignmentLock);
            }
        }

        private void DeliverToViewer(DelivererDataPackage imageForViewer, DelivererDataPackage imageForWriter, FootPrintCursor cursor)
        {
            if (!this.IsDelivarableToLiveImage || imageForViewer == null)
            {
                return;
            }
            var previewData = this.MeasurementContextViewModel?.MeasurementPrevirewData;
            if (previewData == null)
            {
                return;
            }

            if (cursor.IsLiveAcquisition && this.uiWorker.ReadyQueueCount >= this.uiQueueCount)
            {
                this.skipCount++;
                return;
            }

            int skip = this.skipCount;
            this.skipCount = 0;
            this.uiWorker.EnqueueTask(() =>
            {
                // A live package is rotated, corrected and clipped here when the writer has not
                // done it yet; the view then gets the corrected image through SyncImage.
                if (imageForWriter != null && imageForWriter.IsRotateAndCorrectionCompleted.HasValue)
                {
                    try
                    {
                        imageForWriter.WaitWithSemaphore();
                        if (imageForWriter.IsRotateAndCorrectionCompleted == false)
                        {
                            imageForWriter.DoRotateAndCorrection(imageForWriter);
                            imageForWriter.SyncImage(imageForWriter.Image, imageForWriter.DarkImage);
                        }
                        if (imageForWriter.IsTrimmingCompleted == false || imageForViewer.IsTrimmingCompleted == false)
                        {
                            imageForWriter.DoTrimming(imageForViewer, imageForWriter, imageForWriter.Image, imageForWriter.DarkImage);
                        }
                    }
                    finally
                    {
                        imageForWriter.ReleaseWithSemaphore();
                        imageForWriter.IncrementActionCount();
                    }
                }
                previewData.UpdateLiveImage(cursor, imageForViewer.Image, skip);
            });
        }

        private void DeliverToWriter(DelivererDataPackage imageForViewer, DelivererDataPackage imageForWriter, FootPrintCursor cursor)
        {
            var measurement = this.experiment?.CurrentMeasurement;
            var recordingItems = measurement?.RecordingItems;
            if (recordingItems?.ImageDatabase == null || recordingItems.ImageFileNameCreator == null)
            {
                return;
            }

            this.StartImageWriter(recordingItems.ImageDatabase, measurement.IsRecordingData);

            var description = imageForWriter.Image.Description;
            SetCursorToDescription(cursor, description);
            description.WellNumber = this.GetWellNumber(cursor);
            string relativePath;
            string fullPath = measurement.IsRecordingData
                ? recordingItems.ImageFileNameCreator.CreateFilePathRec(measurement.ExperimentFolderPath, recordingItems.FolderName, description, cursor.F_Count, out relativePath)
                : recordingItems.ImageFileNameCreator.CreateFilePathPreview(measurement.ExperimentFolderPath, recordingItems.FolderName, description, out relativePath);
            var args = new ImageDelivererEventArgs
            {
                ImageForViewer = imageForViewer ?? imageForWriter,
                ImageForWriter = imageForWriter,
                FootPrintCursor = cursor,
            };
            args.SetImagePath(relativePath, fullPath);

            this.imageWriter.DeliverToImageWriterDDP(imageForWriter, this.setting.User.ImageCompressParameter.GetTiffCompressOption());
        }

        /// <summary>
        /// The writer is started on the image database of the current recording items and
        /// restarted when those change.
        /// </summary>
        private void StartImageWriter(ImageDatabase database, bool isRec)
        {
            if (ReferenceEquals(this.writerDatabase, database))
            {
                return;
            }
            this.ExitImageWriter();
            this.imageWriter.StartImageWriterThread(database, isRec);
            // The writer's workers run in parallel: its image index is opened before any image is queued.
            this.imageWriter.WaitTaskCompletion();
            this.imageWriter.AddImageIndexEvent += this.OnAddImageIndex;
            this.imageWriter.RollbackImageIndexEvent += this.OnRollbackImageIndex;
            this.writerDatabase = database;
            Provider.Current.WriteTraceLog("ImageDeliverer: image writer started on " + database.SourceFolder);
        }

        /// <summary>
        /// Ends the image writer after its queued images: its image database saves (closes) the
        /// image index, which the measurement's result files read.
        /// </summary>
        public void ExitImageWriter()
        {
            if (this.writerDatabase == null)
            {
                return;
            }
            this.imageWriter.AddImageIndexEvent -= this.OnAddImageIndex;
            this.imageWriter.RollbackImageIndexEvent -= this.OnRollbackImageIndex;
            this.imageWriter.ExitImageWriterThread();
            this.writerDatabase = null;
        }

        private void OnAddImageIndex(ImageDescription description)
        {
            this.AddImageIndexForImageWriterRec(description);
        }

        private void OnRollbackImageIndex()
        {
            this.RollbackImageIndexForImageWriterRec();
        }

        /// <summary>
        /// The number of the current protocol's well at the cursor's row and column (the file
        /// names take it); 0 when no well lies there.
        /// </summary>
        public int GetWellNumber(FootPrintCursor cursor)
        {
            var well = this.experiment.CurrentImagingProtocol.Wells.FirstOrDefault(w => w.Row == cursor.Row && w.Column == cursor.Col);
            return well?.Number ?? 0;
        }

        /// <summary>
        /// The image index and file name are built from these dimensions of the cursor; the
        /// imaging values (EXIF, maker note, the OME planes) from its channel, field (its centre
        /// in the well, um), Z position (um, as the Z moves record it) and lens.
        /// </summary>
        private static void SetCursorToDescription(FootPrintCursor cursor, ImageDescription description)
        {
            description.W = cursor.W;
            description.T = cursor.T;
            description.A = cursor.A;
            description.F = cursor.F;
            description.Z = cursor.Z;
            description.C = cursor.C;
            if (cursor.Row.HasValue)
            {
                description.RowIndex = cursor.Row.Value;
            }
            if (cursor.Col.HasValue)
            {
                description.ColumnIndex = cursor.Col.Value;
            }
            if (cursor.CurrentChannel != null)
            {
                var channel = cursor.CurrentChannel;
                description.ChannelNumber = channel.Number;
                description.ExpotureTime_ms = channel.LightSource.Exposure;
                description.LightSource = channel.LightSource.Name;
                description.LaserPower = channel.LightSource.Power;
                var gain = channel.CameraSetting.Gain;
                description.GainType = gain.Type.ToString();
                // The value the camera takes (ImageAcquisition's rule): a percent gain's value, a select gain's index.
                description.Gain = gain.Type == ECameraGainType.Percent ? gain.Value : gain.Index.Value;
                description.GainString = gain.ToString();
            }
            if (cursor.CurrentField != null)
            {
                description.CenterPositionX = cursor.CurrentField.X;
                description.CenterPositionY = cursor.CurrentField.Y;
            }
            description.PositionZ = cursor.CurrentZPosition.Value_um;
            if (cursor.ObjectiveLens != null)
            {
                description.Magnification = (int)cursor.ObjectiveLens.Magnification;
            }
        }
    }
}
