using System;
using Welbetor.LS.ICM.ImageLib.CaptureDevice.Camera.Hamamatsu;
using Welbetor.LS.ICM.ImageLib.CaptureDevice.FrameGrabber.Item;
using Welbetor.LS.ICM.ImageLib.ICaptureDevice;
using Welbetor.LS.ICM.ImageLib.Images;

namespace Welbetor.LS.ICM.ImageLib.CaptureDevice.FrameGrabber.Dcam
{
    /// <summary>
    /// Frame grabber of a DCAM camera (channel 0 of the opened device): the calls go through
    /// DcamWrapper to the device thread, and the latest frame is copied into a YCVImage.
    /// </summary>
    internal class DcamGrabber : IFrameGrabber
    {
        private const int Channel = 0;
        private readonly CommonItem item = new CommonItem();
        private Guid deviceID = Guid.Empty;
        private CameraFunction.CallBackDelegate callback;
        private int grabTimeOut_ms;

        internal DcamGrabber(CameraParameter param)
        {
            this.item.FlipRotateType = param.ImageRotation.ToRotateFlipType();
            // Open fills deviceID; a nonzero result means no device is open, so the constructor
            // throws before using it.
            if (DcamWrapper.Open(param.Grabber.Dcam.information, ref this.deviceID) != 0)
            {
                throw new InvalidOperationException(this.GetType() + " " + LocalizeResource.Properties.Resources.EXEC_FrameGrabber_Open);
            }
            // The size is read before any capture so that FrameWidth and FrameHeight are valid
            // from the start.
            this.UpdateFrameSize();
            // The handler reads the callback field at event time, so RegistCallback may come
            // later, and events are dropped while it is null. Only frame end and V-valid begin are
            // subscribed.
            DcamWrapper.RegistCallback(this.deviceID, Channel, (uint)(DCAM_EVENT.DCAM_EVENT_FRAMEEND | DCAM_EVENT.DCAM_EVENT_VVALIDBEGIN), ev => this.callback?.Invoke(ev));
        }

        public int FrameWidth => this.item.frameWidth;

        public int FrameHeight => this.item.frameHeight;

        public int GrabTimeOut_ms
        {
            get { return this.grabTimeOut_ms; }
            set
            {
                this.grabTimeOut_ms = value;
                DcamWrapper.SetGrabTimeOut(this.deviceID, Channel, value);
            }
        }

        private void UpdateFrameSize()
        {
            var size = new DCAM_SIZE();
            DcamWrapper.GetDataSize(this.deviceID, ref size);
            this.item.frameWidth = size.cx;
            this.item.frameHeight = size.cy;
        }

        public void SetExternalTriggerParameter(uint ulExpCycle, uint ulExposure, int level)
        {
            // DCAM takes seconds: 20000 µs gives 0.02 s.
            DcamWrapper.SetExposureTime(this.deviceID, ulExposure / 1000000.0);
        }

        public void ChangeFrameInfo(uint reductionRatio)
        {
            DcamWrapper.SetBinning(this.deviceID, (int)reductionRatio);
            // Binning changes the data size, so it is read again.
            this.UpdateFrameSize();
        }

        public void SetBinningAOI(int binning, SubArray subArray)
        {
            DcamWrapper.SetBinning(this.deviceID, binning);
            DcamWrapper.SetAOI(this.deviceID, new CameraAOI
            {
                UseAOI = subArray.IsEnabled.Value,
                AoiLeft = subArray.HPos.Value,
                AoiTop = subArray.VPos.Value,
                AoiWidth = subArray.HSize.Value,
                AoiHeight = subArray.VSize.Value,
            });
            // Binning and AOI change the data size, so it is read again.
            this.UpdateFrameSize();
        }

        public void SetReadOutSpeed(int speed)
        {
            DcamWrapper.SetReadOutSpeed(this.deviceID, speed);
        }

        public void SetDefectCorrectMode(double mode)
        {
            DcamWrapper.SetPropertyValue(this.deviceID, DCAMIDPROP.DEFECTCORRECT_MODE, mode);
        }

        public void SetHotpixelCorrectLevel(double level)
        {
            DcamWrapper.SetPropertyValue(this.deviceID, DCAMIDPROP.HOTPIXELCORRECT_LEVEL, level);
        }

        /// <summary>
        /// One frame per readout time.
        /// </summary>
        public double GetMaxFPS()
        {
            double readOutTime_s = 0;
            DcamWrapper.GetFrameReadOutTime_s(this.deviceID, ref readOutTime_s);
            // A readout time of 0.01 s gives 100 fps; a readout time of zero gives 0 instead of a
            // division by zero.
            return readOutTime_s > 0 ? 1 / readOutTime_s : 0;
        }

        public double GetSensorTemperature()
        {
            double value = 0;
            DcamWrapper.GetPropertyValue(this.deviceID, DCAMIDPROP.SENSORTEMPERATURE, ref value);
            return value;
        }

        public string GetCameraID()
        {
            return DcamWrapper.GetCameraID(this.deviceID);
        }

        public void GrabStart(uint nInputNum)
        {
            DcamWrapper.GrabStart(this.deviceID, Channel, (int)nInputNum);
        }

        public void GrabStart()
        {
            DcamWrapper.GrabStart(this.deviceID, Channel);
        }

        public void GrabStop()
        {
            DcamWrapper.GrabStop(this.deviceID, Channel);
        }

        public void Close()
        {
            if (this.deviceID != Guid.Empty)
            {
                try
                {
                    DcamWrapper.Close(this.deviceID, Channel);
                }
                catch (Exception ex)
                {
                    // A close error is logged and not rethrown, so shutdown goes on.
                    FrameWorkService.Provider.Current.WriteLog(new FrameWorkService.HandledException { Information = "DcamGrabber Close", InnerException = ex });
                }
                finally
                {
                    // deviceID is cleared in finally even when Close throws, so a second Close
                    // does nothing.
                    this.deviceID = Guid.Empty;
                }
            }
        }

        public void RegistCallback(CameraFunction.CallBackDelegate fEventFunc)
        {
            this.callback = fEventFunc;
        }

        /// <summary>
        /// Copies the latest frame of the device buffer into the image (frame size, 16 bit).
        /// </summary>
        public unsafe void LockData(out YCVImage image)
        {
            // The array holds one ushort per pixel at the current frame size, and fixed pins it so
            // the device copy can write through p.
            var data = new ushort[this.FrameWidth * this.FrameHeight];
            fixed (ushort* p = data)
            {
                // The frame's buffer fields are replaced so CopyData writes into data, with rows
                // of width × 2 bytes, e.g. 2048 × 2 = 4096.
                var frame = Provider.Instance.DeviceDic[this.deviceID].GetLatestFrame(Channel);
                frame.buf = (IntPtr)p;
                frame.rowbytes = this.FrameWidth * sizeof(ushort);
                frame.width = this.FrameWidth;
                frame.height = this.FrameHeight;
                // A zero result from CopyData yields a null image, so callers must check for it.
                if (DcamWrapper.CopyData(this.deviceID, ref frame) == 0)
                {
                    image = null;
                    return;
                }
                // The image is built while data is still pinned.
                this.item.ImageCopy((IntPtr)p, out image);
            }
        }

        public void UnLockData()
        {
        }

        public void SuspendCapturing()
        {
            DcamWrapper.SuspendCapturing(this.deviceID, Channel);
        }

        public void ResumeCapturing()
        {
            DcamWrapper.ResumeCapturing(this.deviceID, Channel);
        }
    }
}
