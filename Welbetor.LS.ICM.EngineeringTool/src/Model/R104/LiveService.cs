/*
 * Runs a free-running camera live view. DoLiveAcquisition, a BackgroundWorker DoWork handler,
 * starts capture and launches a task that keeps moving frames from the camera buffer into
 * TempLiveImage. Meanwhile the worker loop waits for each frame, rotates it and passes it to
 * ImageUpdated. Both loops poll IsLiveStopDlg, and capture stops once it returns true.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;
using Welbetor.LS.ICM.ImageLib.Images;
using Welbetor.LS.ICM.ImageLib.ICaptureDevice;

namespace Welbetor.LS.ICM.EngineeringTool.Model.R104
{
    public class LiveParameter
    {
        public uint Exposure_us;
        public int Gain;
        public int Binning;
        public RotateFlipType RotateFlipType { get; set; }
    }

    /// <summary>
    /// BackgroundWorkerを利用してカメラキャプチャを行う
    /// </summary>
    public class LiveWorker
    {
        public CameraAccessor Camera { get; set; }
        int liveImageCheckTimeout = 100;    // ms
        public int LiveImageCheckTimeout { get { return liveImageCheckTimeout; } set { liveImageCheckTimeout = value; } }

        private YCVImage currentYcvImage;
        private YCVImage tempLiveImage;
        private object syncObj = new object();
        private AutoResetEvent LiveImageUpdated = new AutoResetEvent(false);
        /// <summary>
        /// Storing a frame signals LiveImageUpdated and storing null resets it, both under one
        /// lock, so the worker wakes only when a frame is actually held.
        /// </summary>
        private YCVImage TempLiveImage
        {
            get { lock (syncObj) return tempLiveImage; }
            set
            {
                lock (syncObj)
                {
                    tempLiveImage = value;
                    if (tempLiveImage != null)
                        LiveImageUpdated.Set();
                    else
                        LiveImageUpdated.Reset();
                }
            }
        }


        public int OverWorkMargin_ms { get { return overWorkMargin_ms; } set { overWorkMargin_ms = value; } }
        /// <summary>
        /// The default delegate returns true, so with it both loops exit at once and capture starts
        /// then stops immediately. Callers must assign IsLiveStopDlg first.
        /// </summary>
        private bool IsLiveStop { get { return IsLiveStopDlg(); } }

        /// <summary>
        /// LiveStop判定のデリゲート
        /// trueでStopと判定
        /// </summary>
        public Func<bool> IsLiveStopDlg = () => { return true; };
        private int overWorkMargin_ms = 50;
        /// <summary>
        /// LiveImage更新イベント
        /// </summary>
        public Action<YCVImage> ImageUpdated = (YCVImage image) => { };
        private void StopLiveAcquisition()
        {
            if (Camera.IProperty.IsClosed)
                return;
            Camera.IFunction.CaptureStop();
        }
        /// <summary>
        /// The stored frame and buffer are cleared only once the camera reports idle, so no earlier
        /// frame is shown. Capture starts only if the camera accepts the parameters; otherwise the
        /// waits simply time out.
        /// </summary>
        private void StartLiveAcquisition(LiveParameter param)
        {
            TempLiveImage = null;
            Camera.IProperty.CaptureIdleEvent.WaitOne();
            Camera.IProperty.ImageBuffer.Clear();
            var modeValue = ECameraAcquireMode.FreeRunning;
            double? HDRExposureRatio = null;
            if (Camera.IFunction.CanSetParameter(param.Exposure_us, param.Gain, param.Binning, modeValue, HDRExposureRatio, null))
            {
                Camera.IFunction.SetParameter(param.Exposure_us, param.Gain, param.Binning, modeValue, HDRExposureRatio, null);
                Camera.IFunction.CaptureStart();
            }
        }


        public bool CanDoFreeRunning(LiveParameter param)
        {
            var modeValue = ECameraAcquireMode.FreeRunning;
            return Camera.IFunction.CanSetParameter(param.Exposure_us, param.Gain, param.Binning, modeValue, null, null);
        }
        public void DoLiveAcquisition(object sender, DoWorkEventArgs e)
        {
            var param = e.Argument as LiveParameter;
            StartLiveAcquisition(param);
            var stopWatch = Stopwatch.StartNew();

            // Converts microseconds to milliseconds: an Exposure_us of 30000 gives 30 ms.
            var TimespanExposure = TimeSpan.FromMilliseconds((double)param.Exposure_us / 1000);
            Task.Run(() => // Start a very high rate loop dedicated to receiving images frequently
                {
                    while (!IsLiveStop)
                        UpdateCurrentLiveImage();
                });
            while (!IsLiveStop)
            {
                // isTimeout is true when a frame was signaled within the timeout, and false when
                // the wait expired without one.
                var isTimeout = LiveImageUpdated.WaitOne(LiveImageCheckTimeout);
                if (isTimeout)
                {
                    stopWatch.Restart();
                    var ycvComp = currentYcvImage; //before computation
                    var ycvImage = TempLiveImage;
                    if (ycvImage != null && ycvImage.Description != null)
                    {
                        var bImageUpdate = false;
                        // A frame is published only if none has been shown yet or its TimeStamp is
                        // strictly newer, so a repeated frame is not passed twice. If the previous
                        // frame has no Description, nothing is published.
                        if (currentYcvImage == null)
                            bImageUpdate = true;
                        else if (currentYcvImage != null && ycvComp.Description != null && ycvComp.Description.TimeStamp < ycvImage.Description.TimeStamp)
                            bImageUpdate = true;
                        if (bImageUpdate)
                        {
                            var img = ycvImage;
                            // The frame is rotated before it is stored and passed on, so handlers
                            // receive the rotated image.
                            img.RotateFlip(param.RotateFlipType);
                            currentYcvImage = img;
                            ImageUpdated(currentYcvImage);
                        }
                    }
                    // Example: with a 30 ms exposure and 5 ms of work, 25 is below the default 50
                    // ms margin, so the loop sleeps 50 ms; with a 200 ms exposure it does not
                    // sleep.
                    if (TimespanExposure.TotalMilliseconds - stopWatch.ElapsedMilliseconds < OverWorkMargin_ms) //Update processing time is longer than exposure time
                        System.Threading.Thread.Sleep(OverWorkMargin_ms);
                }
            }
            StopLiveAcquisition();
        }

        /// <summary>
        /// Runs in the Task.Run loop. It blocks until any buffer event fires, takes one image if
        /// one is queued, then clears the queue so frames don't pile up.
        /// </summary>
        private void UpdateCurrentLiveImage()
        {
            System.Threading.WaitHandle.WaitAny(Camera.IProperty.ImageBuffer.SyncEvents.AutoEventArray);
            if (Camera.IProperty.ImageBuffer.GetQueueCount() > 0)
                TempLiveImage = Camera.IProperty.ImageBuffer.GetImage();
            Camera.IProperty.ImageBuffer.Clear(); // Clear queuing because only latest image is needed
        }
    }
}
