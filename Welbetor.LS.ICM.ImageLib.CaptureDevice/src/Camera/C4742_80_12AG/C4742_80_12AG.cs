using System;
using System.Collections.Generic;
using Welbetor.LS.ICM.ImageLib.ICaptureDevice;

namespace Welbetor.LS.ICM.ImageLib.CaptureDevice.Camera.C4742_80_12AG
{
    /// <summary>
    /// Hamamatsu C4742-80-12AG cooled CCD camera, and the base of the ORCA cameras: the frame
    /// grabber of the camera parameter is made when the camera opens, and exposure, binning and
    /// capture go to it.
    /// </summary>
    internal class C4742_80_12AG : IFunction, IProperty
    {
        protected CameraParameter _camParam;

        /// <summary>
        /// This constructor leaves _camParam null. A derived class must set it before Open or
        /// IsFastTimelaps is used.
        /// </summary>
        protected C4742_80_12AG()
        {
        }

        public C4742_80_12AG(CameraParameter param)
        {
            _camParam = param;
        }

        public IFrameGrabber IGrabber { get; private set; }

        public ECameraStatus Status { get; set; }

        public EImagingDevice ImagingDevice => EImagingDevice.Cooled_CCD;

        public string SerialNumber => string.Empty;

        public decimal? ActualCoolingTemp_degC => null;

        public decimal? TempStability_degC => null;

        public decimal? SettingCoolingTemp_degC => null;

        public Dictionary<int, string> AvailableGainDetails => new Dictionary<int, string>();

        public bool IsBinningAOIEnabled => false;

        public bool IsFastTimelaps => _camParam.Camera.Property.IsFastTimelaps;

        public virtual void Open()
        {
            // A second Open keeps the existing grabber rather than creating another.
            if (IGrabber == null)
            {
                IGrabber = FrameGrabberProvider.CreateFrameGrabber(_camParam);
            }
        }

        public void Close()
        {
            // This also works when Open never ran. Clearing IGrabber lets the next Open create a
            // fresh grabber.
            IGrabber?.Close();
            IGrabber = null;
        }

        public void CaptureStart(uint number)
        {
            // Requires Open first. Until then IGrabber is null and this throws
            // NullReferenceException. The same applies to CaptureStop, SetExposureTime_us and
            // SetBinning.
            IGrabber.GrabStart(number);
        }

        public void CaptureStart()
        {
            IGrabber.GrabStart();
        }

        public void CaptureStop()
        {
            IGrabber.GrabStop();
        }

        /// <summary>
        /// Example: exposureTime_um 1000 with FrameTranceferTime_us 200 gives a trigger period of
        /// 1200 and an exposure of 1000.
        /// </summary>
        public void SetExposureTime_us(uint exposureTime_um)
        {
            // The trigger period is the exposure plus the frame transfer time.
            IGrabber.SetExternalTriggerParameter(exposureTime_um + _camParam.Camera.Property.FrameTranceferTime_us, exposureTime_um, 0);
        }

        public void SetGain(int percent)
        {
        }

        public virtual void SetBinning(int binning)
        {
            // A negative binning becomes a very large value after the uint cast.
            IGrabber.ChangeFrameInfo((uint)binning);
        }

        public void SetAcquireMode(ECameraAcquireMode acqMode)
        {
        }

        public void SetFPS(double? fps)
        {
        }

        public void SetBinningAOI(int binning, CameraAOI aoi)
        {
            throw new NotSupportedException();
        }

        public void GetMaxFPS(ref double fps)
        {
            // A maximum frame rate is never reported. The result is always 0.
            fps = 0;
        }

        public virtual bool CanSetParameter(uint ulExposure, int gain_percent, int binning, ECameraAcquireMode? mode, double? fps, CameraAOI aoi)
        {
            // Only the AOI is checked. Exposure, gain, binning, mode and fps are accepted as
            // given, and any AOI is refused, as SetBinningAOI throws.
            return aoi == null;
        }

        public void GetTemperatureStatus(ref string info, ref ECameraTemperatureStatus status)
        {
        }
    }
}
