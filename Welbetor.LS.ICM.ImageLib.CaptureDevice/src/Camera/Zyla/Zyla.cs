using System.Collections.Generic;
using Welbetor.LS.ICM.ImageLib.ICaptureDevice;

namespace Welbetor.LS.ICM.ImageLib.CaptureDevice.Camera.Zyla
{
    /// <summary>
    /// Andor Zyla sCMOS camera; every setting goes to its Andor SDK3 frame grabber.
    /// </summary>
    internal class Zyla : IFunction, IProperty
    {
        private readonly CameraParameter _param;
        private readonly FrameGrabber.AndorSDK3.FrameGrabber grabber;

        public Zyla(CameraParameter param)
        {
            _param = param;
            // The parameters are parsed before the grabber is created. The cast throws
            // InvalidCastException if the provider returns another grabber type.
            Parameter.Initialize(param);
            grabber = (FrameGrabber.AndorSDK3.FrameGrabber)FrameGrabberProvider.CreateFrameGrabber(param);
        }

        public IFrameGrabber IGrabber => grabber;

        public ECameraStatus Status { get; set; }

        public EImagingDevice ImagingDevice => EImagingDevice.sCMOS;

        public string SerialNumber => grabber.GetSerialNumber();

        public decimal? ActualCoolingTemp_degC => grabber.GetSensorTemperature();

        public decimal? TempStability_degC => null;

        public decimal? SettingCoolingTemp_degC => null;

        /// <summary>
        /// A new dictionary is built on every read, with only gain 0, which is the same option
        /// FeatureSettings uses by default.
        /// </summary>
        public Dictionary<int, string> AvailableGainDetails => new Dictionary<int, string>
        {
            { 0, FrameGrabber.AndorSDK3.NativeDLLWrapper.AtFeatures.SimplePreAmpGainControlAvailableOptions._16_bit_low_noise_and_high_well_capacity },
        };

        public bool IsBinningAOIEnabled => true;

        public bool IsFastTimelaps => _param.Camera.Property.IsFastTimelaps;

        public void Open()
        {
        }

        public void Close()
        {
            grabber.Close();
        }

        public void CaptureStart(uint number)
        {
            grabber.GrabStart(number);
        }

        public void CaptureStart()
        {
            grabber.GrabStart();
        }

        public void CaptureStop()
        {
            grabber.GrabStop();
        }

        public void SetExposureTime_us(uint exposureTime_um)
        {
            // The cycle is exposure plus frame transfer time, e.g. 10000 + 500 gives 10500 µs; the
            // level is always 0.
            grabber.SetExternalTriggerParameter(exposureTime_um + _param.Camera.Property.FrameTranceferTime_us, exposureTime_um, 0);
        }

        public void SetGain(int percent)
        {
        }

        public void SetBinning(int binning)
        {
            grabber.SetBinning(binning);
        }

        public void SetAcquireMode(ECameraAcquireMode acqMode)
        {
            grabber.SetAcquireMode(acqMode);
        }

        public void SetFPS(double? fps)
        {
            grabber.SetFPS(fps);
        }

        public void SetBinningAOI(int binning, CameraAOI aoi)
        {
            grabber.SetBinningAOI(binning, aoi);
        }

        public void GetMaxFPS(ref double fps)
        {
            grabber.GetMaxFPS(ref fps);
        }

        public bool CanSetParameter(uint ulExposure, int gain_percent, int binning, ECameraAcquireMode? mode, double? fps, CameraAOI aoi)
        {
            return true;
        }

        /// <summary>
        /// The SDK's temperature status text ("Cooler Off", "Stabilised", ...) names the status
        /// once the blanks are dropped; any other text is Undefined.
        /// </summary>
        public void GetTemperatureStatus(ref string info, ref ECameraTemperatureStatus status)
        {
            grabber.GetTemperatureStatus(ref info);
            // Blanks are dropped so that "Cooler Off" matches a name without the space; a null
            // text counts as empty.
            if (!System.Enum.TryParse((info ?? string.Empty).Replace(" ", string.Empty), out status))
            {
                // TryParse leaves the default value on failure, so Undefined is set explicitly.
                status = ECameraTemperatureStatus.Undefined;
            }
        }
    }
}
