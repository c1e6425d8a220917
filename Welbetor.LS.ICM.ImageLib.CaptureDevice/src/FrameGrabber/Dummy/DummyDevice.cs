using System;
using System.IO;
using System.Linq;
using System.Threading;
using Welbetor.LS.ICM.FrameWorkService;
using Welbetor.LS.ICM.ImageLib.CaptureDevice.FrameGrabber.Item;
using Welbetor.LS.ICM.ImageLib.ICaptureDevice;
using Welbetor.LS.ICM.ImageLib.Images;
using DummyParameter = Welbetor.LS.ICM.ImageLib.CaptureDevice.Camera.Dummy.Parameter;

namespace Welbetor.LS.ICM.ImageLib.CaptureDevice.FrameGrabber.Dummy
{
    /// <summary>
    /// Grabber of the dummy camera: no device. Each frame takes the set exposure, then the callback
    /// reports grab start (1) and frame end (2), as a real grabber does. The frame is the next TIFF
    /// file of ImagePath (in the sort order of the camera file), or a blank frame of the frame size
    /// when the folder holds none.
    /// </summary>
    internal class DummyDevice : IFrameGrabber
    {
        private readonly int sensorWidth;
        private readonly int sensorHeight;
        private readonly DummyParameter.FileSortMode sortMode;
        private CameraFunction.CallBackDelegate callback;
        private uint exposure_us;
        private int fileIndex;
        private CancellationTokenSource grabCanceller;
        private volatile bool isSuspended;

        internal DummyDevice(CameraParameter param)
        {
            var camParam = param.Camera.CamIniFile != string.Empty ? DummyParameter.Initialize(param) : DummyParameter.GenDefault(param);
            this.ImagePath = camParam.ImageFolderPath;
            this.sortMode = camParam.DummyFileSortMode;
            this.sensorWidth = param.Camera.Spec.EffectiveHorizontalPixels_pixel;
            this.sensorHeight = param.Camera.Spec.EffectiveVerticalPixels_pixel;
            this.FrameWidth = this.sensorWidth;
            this.FrameHeight = this.sensorHeight;
        }

        public string ImagePath { get; set; }

        public int FrameWidth { get; private set; }

        public int FrameHeight { get; private set; }

        public int GrabTimeOut_ms { get; set; }

        public void SetExternalTriggerParameter(uint ulExpCycle, uint ulExposure, int level)
        {
            this.exposure_us = ulExposure;
        }

        /// <summary>
        /// The frame is the sensor size divided by the reduction ratio (the binning).
        /// </summary>
        public void ChangeFrameInfo(uint reductionRatio)
        {
            this.FrameWidth = this.sensorWidth / (int)reductionRatio;
            this.FrameHeight = this.sensorHeight / (int)reductionRatio;
        }

        public void GrabStart(uint nInputNum)
        {
            this.Start(nInputNum);
        }

        /// <summary>
        /// Grabs until GrabStop.
        /// </summary>
        public void GrabStart()
        {
            this.Start(0);
        }

        /// <summary>
        /// Each grab runs on its own thread with its own cancellation, so a grab started after a
        /// stop never revives the previous one.
        /// </summary>
        private void Start(uint count)
        {
            this.GrabStop();
            var canceller = new CancellationTokenSource();
            this.grabCanceller = canceller;
            new Thread(() => this.GrabLoop(count, canceller.Token)) { IsBackground = true, Name = "DummyGrabberThread" }.Start();
        }

        private void GrabLoop(uint count, CancellationToken token)
        {
            try
            {
                for (uint i = 0; count == 0 || i < count; i++)
                {
                    Thread.Sleep(TimeSpan.FromTicks(this.exposure_us * 10L));
                    while (this.isSuspended && !token.IsCancellationRequested)
                    {
                        Thread.Sleep(1);
                    }
                    if (token.IsCancellationRequested)
                    {
                        return;
                    }
                    this.callback?.Invoke((uint)CameraFunction.EVENT_VALUE.GRABSTART);
                    this.callback?.Invoke((uint)CameraFunction.EVENT_VALUE.FRAMEEND);
                }
            }
            catch (Exception ex)
            {
                Provider.Current.WriteLog(new HandledException { Information = "Dummy GrabThread Exception", InnerException = ex });
            }
        }

        /// <summary>
        /// Only asks the grab thread to end: the callback that stops capture runs on that thread.
        /// </summary>
        public void GrabStop()
        {
            this.grabCanceller?.Cancel();
        }

        public void Close()
        {
            this.GrabStop();
        }

        public void RegistCallback(CameraFunction.CallBackDelegate fEventFunc)
        {
            this.callback = fEventFunc;
        }

        /// <summary>
        /// The blank frame is copied as a grabber copies its buffer, so it carries a description
        /// (time stamp and id) like a camera's frame.
        /// </summary>
        public unsafe void LockData(out YCVImage image)
        {
            string file = this.NextImageFile();
            if (file != null)
            {
                image = YCVImageLoader.LoadFromTiffFileOrg(file);
            }
            else
            {
                fixed (ushort* p = new ushort[this.FrameWidth * this.FrameHeight])
                {
                    new CommonItem { frameWidth = this.FrameWidth, frameHeight = this.FrameHeight }.ImageCopy((IntPtr)p, out image);
                }
            }
        }

        private string NextImageFile()
        {
            if (string.IsNullOrEmpty(this.ImagePath) || !Directory.Exists(this.ImagePath))
            {
                return null;
            }
            var files = new DirectoryInfo(this.ImagePath).GetFiles("*.tif*");
            if (files.Length == 0)
            {
                return null;
            }
            var sorted = this.sortMode == DummyParameter.FileSortMode.Modify_DateTime
                ? files.OrderBy(f => f.LastWriteTime).ToArray()
                : files.OrderBy(f => f.Name, StringComparer.Ordinal).ToArray();
            return sorted[this.fileIndex++ % sorted.Length].FullName;
        }

        public void UnLockData()
        {
        }

        public void SuspendCapturing()
        {
            this.isSuspended = true;
        }

        public void ResumeCapturing()
        {
            this.isSuspended = false;
        }
    }
}
