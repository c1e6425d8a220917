/*
 * Drives one camera through the DeviceFunction layer and exposes it as an IFrameGrabber. The
 * constructor opens the device, keeping the handle in deviceID and the frame size and bit depth in
 * a CommonItem, and every later call passes deviceID and channel 0 back to DeviceFunction. Setting
 * changes for exposure, binning, AOI, acquire mode and frame rate are pushed to the device and
 * then followed by UpdateGrabTimeOut, so GrabTimeOut_ms tracks the latest settings. Frames come
 * out through device events forwarded by CallBack and through LockData/UnLockData. A failed open,
 * grab start or grab stop closes the device and throws InvalidOperationException.
 */
using System;
using System.Diagnostics;
using System.Windows;
using Welbetor.LS.ICM.FrameWorkService;
using Welbetor.LS.ICM.ImageLib.CaptureDevice.Camera.Zyla;
using Welbetor.LS.ICM.ImageLib.CaptureDevice.FrameGrabber.Item;
using Welbetor.LS.ICM.ImageLib.ICaptureDevice;
using Welbetor.LS.ICM.ImageLib.Images;
using Welbetor.LS.ICM.LocalizeResource.Properties;

namespace Welbetor.LS.ICM.ImageLib.CaptureDevice.FrameGrabber.AndorSDK3
{
    internal class FrameGrabber : IFrameGrabber
    {
        /// <summary>
        /// Per-grabber state: frame size, bits per pixel, flip/rotate type and the grab counters
        /// used with ImageCopy.
        /// </summary>
        private CommonItem item;
        /// <summary>
        /// Written by DeviceFunction.Open through the ref argument; Guid.Empty means no device is
        /// open, which Close checks before releasing anything.
        /// </summary>
        private Guid deviceID = Guid.Empty;
        /// <summary>
        /// Set to 0 in the constructor and never changed, so every channel-based call targets
        /// channel 0.
        /// </summary>
        private int channel;
        /// <summary>
        /// Set by RegistCallback; CallBack invokes it with no null check, so it must be assigned
        /// before the device raises event 1 or 2.
        /// </summary>
        CameraFunction.CallBackDelegate callback;
        private Stopwatch stopWatch = new Stopwatch();

        /// <summary>
        /// Returns the size last read by GetDataSize in Open, SetBinning or SetBinningAOI; it is
        /// not re-read on access.
        /// </summary>
        public int FrameHeight
        {
            get { return this.item.frameHeight; }
        }

        public int FrameWidth
        {
            get { return this.item.frameWidth; }
        }

        internal FrameGrabber(CameraParameter param)
        {
            this.channel = 0;
            // 共通フィールド初期化
            this.Initialize(param);
        }

        private void Initialize(CameraParameter param)
        {
            this.item = new CommonItem();

            this.InitializeGrabber(param);
        }

        /// <summary>
        /// Close runs first so reinitialising releases any handle already held; on a new instance
        /// deviceID is Guid.Empty and Close does nothing.
        /// </summary>
        private void InitializeGrabber(CameraParameter param)
        {
            // 共通処理
            this.Close();

            // 反転・回転設定
            this.item.FlipRotateType = param.ImageRotation.ToRotateFlipType();

            // カメラオープン
            this.Open(param);
        }

        /// <summary>
        /// Three checks must pass in turn: Open must return Success, GetImageBitDepth must return
        /// Success, and RegistCallback must return anything other than Failure. Any other outcome
        /// falls through to ErrorHandling.
        /// </summary>
        private void Open(CameraParameter param)
        {
            FeatureSettings featureSettings = Parameter.Initialize(param).FeatureSettings;

            // デフォルトのカメラファイル開く。
            if (DeviceFunction.Open(param.Grabber.AndorSDK3.information, ref this.deviceID, featureSettings) == EErrorCode.Success)
            {
                int height = 0;
                int width = 0;
                DeviceFunction.GetDataSize(this.deviceID, out width, out height);
                this.item.frameHeight = height;
                this.item.frameWidth = width;
                if (DeviceFunction.GetImageBitDepth(this.deviceID, ref this.item.frameBitPerPix) == EErrorCode.Success)
                {
                    // Passed as-is to RegistCallback; CallBack forwards only event codes 1 and 2.
                    uint ulEvent = 3u;
                    if (DeviceFunction.RegistCallback(this.deviceID, this.channel, ulEvent,CallBack) != EErrorCode.Failure)
                    {
                        return;
                    }
                }
            }

            this.ErrorHandling(this.GetType() + " LocalizeResource.Properties.Resources.EXEC_FrameGrabber_Open");
        }

        /// <summary>
        /// Errors from DeviceFunction.Close are swallowed and deviceID is cleared in finally, so
        /// Close can be called repeatedly and always ends in the closed state.
        /// </summary>
        public void Close()
        {
            if (this.deviceID != Guid.Empty)
            {
                try
                {
                    DeviceFunction.Close(this.deviceID, this.channel);
                }
                catch
                {
                    // 失敗しても気にしない
                }
                finally
                {
                    this.deviceID = Guid.Empty;
                }
            }
        }

        /// <summary>
        /// Closing before throwing means a failed open or grab start/stop leaves no device handle
        /// held.
        /// </summary>
        private void ErrorHandling(string message)
        {
            this.Close();
            this.CauseInvalidOperationException(message);
        }

        private void CauseInvalidOperationException(string message)
        {
            throw new InvalidOperationException(message);
        }

        /// <summary>
        /// ulExposure is divided by 1,000,000 in single precision before widening, so 50000 becomes
        /// 0.05.
        /// </summary>
        public void SetExternalTriggerParameter(uint ulExpCycle, uint ulExposure, int level)
        {
            // ulExposureを1000000で割ってAndorの単位に変換する
            double val = ulExposure / 1000000f;
            DeviceFunction.SetExposureTime(this.deviceID, this.channel, val);

            this.UpdateGrabTimeOut();
        }

        /// <summary>
        /// Has the device refresh its timeout first, then reads the computed value; if
        /// CalcGrabTimeOut writes nothing, GrabTimeOut_ms becomes 0.
        /// </summary>
        private void UpdateGrabTimeOut()
        {
            DeviceFunction.UpdateGrabTimeOut(this.deviceID, this.channel);
            int grabTimeOut = 0;
            DeviceFunction.CalcGrabTimeOut(this.deviceID, this.channel, ref grabTimeOut);
            this.GrabTimeOut_ms = grabTimeOut;
        }

        /// <summary>
        /// Binning changes the output size, so the dimensions are read back from the device rather
        /// than derived from the factor.
        /// </summary>
        public void SetBinning(int binning)
        {
            DeviceFunction.SetBinning(this.deviceID, binning);
            int height = 0;
            int width = 0;
            DeviceFunction.GetDataSize(this.deviceID, out width, out height);
            this.item.frameHeight = height;
            this.item.frameWidth = width;

            this.UpdateGrabTimeOut();
        }

        public void SetBinningAOI(int binning, CameraAOI aoi)
        {
            DeviceFunction.SetBinning(this.deviceID, binning);
            DeviceFunction.SetAOI(this.deviceID, aoi);

            int height = 0;
            int width = 0;
            DeviceFunction.GetDataSize(this.deviceID, out width, out height);
            this.item.frameHeight = height;
            this.item.frameWidth = width;

            this.UpdateGrabTimeOut();
        }

        /// <summary>
        /// The mode is sent to the device before the switch, so an unsupported mode throws
        /// NotImplementedException after SetAcquireMode has already run. PcTrigger turns overlap
        /// off and FreeRunning turns it on.
        /// </summary>
        public void SetAcquireMode(ECameraAcquireMode acqMode)
        {
            DeviceFunction.SetAcquireMode(this.deviceID, acqMode);

            bool overlap = false;
            switch (acqMode)
            {
                case ECameraAcquireMode.PcTrigger:
                    overlap = false;
                    break;

                case ECameraAcquireMode.FreeRunning:
                    overlap = true;
                    break;

                default:
                    throw new NotImplementedException();
            }

            DeviceFunction.SetOverlap(this.deviceID, overlap);

            this.UpdateGrabTimeOut();
        }

        /// <summary>
        /// Reports the lower of the two limits; a camera limit of 100 with an interface limit of 40
        /// gives 40. Both start at 0.0, so a limit the device does not write yields 0.
        /// </summary>
        public void GetMaxFPS(ref double fps)
        {
            double camFps = 0.0;
            double interfaceFps = 0.0;

            DeviceFunction.GetMaxInterfaceTransferRate(this.deviceID, ref interfaceFps);
            DeviceFunction.GetMaxFPS(this.deviceID, ref camFps);

            fps = Math.Min(interfaceFps, camFps);
        }

        /// <summary>
        /// Acts only in free-running mode: a given rate turns overlap off and applies that rate,
        /// while null turns overlap on and applies the GetMaxFPS value. Other modes only refresh
        /// the timeout, and if the mode cannot be read the method returns before that refresh.
        /// </summary>
        public void SetFPS(double? fps)
        {
            ECameraAcquireMode? mode = null;
            EErrorCode result = DeviceFunction.GetAcquireMode(this.deviceID, ref mode);
            if (result != EErrorCode.Success)
            {
                return;
            }

            if (mode.HasValue && mode == ECameraAcquireMode.FreeRunning)
            {
                if (fps.HasValue)
                {
                    DeviceFunction.SetOverlap(this.deviceID, false);
                    DeviceFunction.SetFPS(this.deviceID, fps.Value);
                }
                else
                {
                    DeviceFunction.SetOverlap(this.deviceID, true);
                    double val = 0;
                    this.GetMaxFPS(ref val);
                    DeviceFunction.SetFPS(this.deviceID, val);
                }
            }

            this.UpdateGrabTimeOut();
        }

        public void ChangeFrameInfo(uint reductionRatio)
        {
        }

        public void ResumeCapturing()
        {
            DeviceFunction.ResumeCapturing(this.deviceID, this.channel);
        }

        public void SuspendCapturing()
        {
            DeviceFunction.SuspendCapturing(this.deviceID, this.channel);
        }

        /// <summary>
        /// CurrentNumber and GrabEndNumber are set before validation, so a count above 0x270F
        /// (9999) leaves them changed and then throws ArgumentOutOfRangeException. The logged time
        /// is how long DeviceFunction.GrabStart took.
        /// </summary>
        public void GrabStart(uint inputNumber)
        {
            this.item.CurrentNumber = 0u;
            this.item.GrabEndNumber = inputNumber;

            if (0 <= inputNumber && inputNumber <= 0x270F)
            {
                this.stopWatch.Reset();
                this.stopWatch.Start();
            }

            if (inputNumber <= 0x270F)
            {
                if (DeviceFunction.GrabStart(this.deviceID, this.channel, (int)inputNumber) == EErrorCode.Failure)
                {
                    this.ErrorHandling(Resources.EXEC_FrameGrabber_AndorGrabStart);
                }
                this.stopWatch.Stop();
                Provider.Current.WriteLog(new TraceLog() { Information = "Andor Grab Started:" + this.stopWatch.ElapsedMilliseconds });
                this.stopWatch.Start();
            }
            else
            {
                throw new ArgumentOutOfRangeException(string.Format(Resources.COMMON_ERR_InputNumber, inputNumber, 0x270F));
            }
        }

        /// <summary>
        /// Same start sequence as the counted overload, but with no frame count or range check; the
        /// grab counters are left as they are.
        /// </summary>
        public void GrabStart()
        {
            this.stopWatch.Reset();
            this.stopWatch.Start();
            if (DeviceFunction.GrabStart(this.deviceID, this.channel) == EErrorCode.Failure)
            {
                this.ErrorHandling(Resources.EXEC_FrameGrabber_AndorGrabStart);
            }
            this.stopWatch.Stop();
            Provider.Current.WriteLog(new TraceLog() { Information = "Andor Grab Started:" + this.stopWatch.ElapsedMilliseconds });
            this.stopWatch.Start();
        }

        /// <summary>
        /// Only an explicit Failure result counts as an error.
        /// </summary>
        public void GrabStop()
        {
            if (DeviceFunction.GrabStop(this.deviceID, this.channel) == EErrorCode.Failure)
            {
                this.ErrorHandling(Resources.EXEC_FrameGrabber_AndorGrabStop);
            }
        }

        public int GrabTimeOut_ms
        {
            get;
            set;
        }


        public void RegistCallback(CameraFunction.CallBackDelegate fEventFunc)
        {
            callback = fEventFunc;
        }

        /// <summary>
        /// Registered with the device in Open; events 1 and 2 are passed to the receiver from
        /// RegistCallback and every other code is dropped.
        /// </summary>
        void CallBack(uint ulEvent)
        {
            switch (ulEvent)
            {
                case 1:
                    callback(1u);
                    break;

                case 2:
                    callback(2u);
                    break;

                default:
                    // 現状CSWに不要
                    break;
            }
        }

        /// <summary>
        /// Builds image from the locked buffer through item.ImageCopy, and replaces its timestamp
        /// with the device's only when metadata is enabled. UnLockData releases the same deviceID
        /// and channel.
        /// </summary>
        public void LockData(out YCVImage image)
        {
            IntPtr imagePointer = IntPtr.Zero;
            DeviceFunction.LockData(this.deviceID, channel, ref imagePointer);
            this.item.ImageCopy(imagePointer, out image);

            bool IsMetaDataEnabled = false;
            DeviceFunction.GetIsMetaDataEnabled(this.deviceID, this.channel, ref IsMetaDataEnabled);
            if (IsMetaDataEnabled)
            {
                DateTime timeStamp = DateTime.MinValue;
                DeviceFunction.GetActualImageTimeStamp(this.deviceID, this.channel, ref timeStamp);
                image.Description.TimeStamp = timeStamp;
            }
        }

        public void UnLockData()
        {
            DeviceFunction.UnLockData(this.deviceID, channel);
        }

        /// <summary>
        /// Returns string.Empty if the device call leaves the reference unchanged.
        /// </summary>
        public string GetSerialNumber()
        {
            string serialnumber = string.Empty;
            DeviceFunction.GetSerialNumber(this.deviceID, ref serialnumber);

            return serialnumber;
        }

        public void GetTemperatureStatus(ref string statusStr)
        {
            DeviceFunction.GetTemperatureStatus(this.deviceID, ref statusStr);
        }

        public decimal GetSensorTemperature()
        {
            decimal value = 0;
            DeviceFunction.GetSensorTemperature(this.deviceID, ref value);
             
            return value;
        }
    }
}
