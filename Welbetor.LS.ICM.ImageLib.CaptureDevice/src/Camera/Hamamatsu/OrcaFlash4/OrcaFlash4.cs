/*
 * Runs a cooled sCMOS camera on top of the C4742_80_12AG base class, with every hardware call
 * going through a DcamGrabber. The constructor turns the camera parameters into
 * OrcaFlash4Parameter and derives cooling-temperature figures from the device spec. It then forces
 * several base properties. Open writes an optional frame count to DcamWrapper before the base
 * opens the device. It then applies optional feature settings while capture is suspended and
 * resets to binning 1. Binning and AOI changes both end in SetBinningAOI, which suspends the
 * grabber around the change.
 */
using System;
using System.Collections.Generic;
using Welbetor.LS.ICM.FrameWorkService;
using Welbetor.LS.ICM.ImageLib.CaptureDevice.Camera.C4742_80_12AG;
using Welbetor.LS.ICM.ImageLib.CaptureDevice.FrameGrabber.Dcam;
using Welbetor.LS.ICM.ImageLib.ICaptureDevice;
using static Welbetor.LS.ICM.ImageLib.ICaptureDevice.CameraProviderItems;

namespace Welbetor.LS.ICM.ImageLib.CaptureDevice.Camera.Hamamatsu.OrcaFlash4
{
    /// <summary>
    /// OrcaFlash4 class
    /// </summary>
    internal class OrcaFlash4 : C4742_80_12AG.C4742_80_12AG, IProperty, IFunction
    {
        protected OrcaFlash4Parameter _param;

        public OrcaFlash4(CameraParameter param ,SubArray subarray, DeviceSpec device)
        {
            _camParam = param;
            // Parsing must come first, because SetDeviceSpec and the lines below read
            // _param.OrcaFeatureSettings.
            _param  = new ParameterParser<OrcaFlash4Parameter>().Initialize(_camParam);

            SubArray = subarray;
            SetDeviceSpec(device, _param.OrcaFeatureSettings);

            // Defaults to true when the feature settings leave this unset.
            _param.CameraBaseProperty.IsDisconnectAtPowerOff = _param.OrcaFeatureSettings.IsDisconnectAtPowerOff.HasValue ? _param.OrcaFeatureSettings.IsDisconnectAtPowerOff.Value : true;
            // These three values are forced whatever the configuration says.
            _param.CameraBaseProperty.IsFPSSettingDisabled = true;
            _param.CameraBaseProperty.IsFastTimelaps = true;
            _param.CameraBaseProperty.DarkOffsetType = DarkOffsetType.Fixed;
        }

        public override void Open()
        {
            if (_param != null && _param.OrcaFeatureSettings != null)
            {
                if (_param.OrcaFeatureSettings.FrameCount.HasValue)
                {
                    // Written before base.Open() rather than after it, and only when a frame count
                    // is configured.
                    DcamWrapper.FrameCount =  (int) _param.OrcaFeatureSettings.FrameCount.Value;
                }
            }

            base.Open();

            if (_param != null && _param.OrcaFeatureSettings != null && IGrabber != null )
            {
                // The cast assumes IGrabber is a DcamGrabber; any other grabber type throws
                // InvalidCastException here.
                var grabber = (DcamGrabber) IGrabber;
                // Each correction or readout setting is sent only if it has a value, and only
                // while capture is suspended.
                grabber.SuspendCapturing();

                #region Apply Feature Settings
                if (_param.OrcaFeatureSettings.DefectCorrectMode.HasValue)
                {
                    grabber.SetDefectCorrectMode(_param.OrcaFeatureSettings.DefectCorrectMode.Value);
                }

                if (_param.OrcaFeatureSettings.HotpixelCorrectLevel.HasValue)
                {
                    grabber.SetHotpixelCorrectLevel(_param.OrcaFeatureSettings.HotpixelCorrectLevel.Value);
                }

                if (_param.OrcaFeatureSettings.ReadoutSpeed.HasValue)
                {
                    grabber.SetReadOutSpeed((int)_param.OrcaFeatureSettings.ReadoutSpeed.Value);
                }
                #endregion

                grabber.ResumeCapturing();
                // After resuming, the camera is reset to binning 1 using the stored sub-array
                // converted for bin 1.
                SetBinningAOI(1, SubArray.ConvertToSticherAOI(1));
            }
        }

        #region ICaptureDevice implementation

        /// <summary>
        /// ImagingDevice
        /// </summary>
        public new EImagingDevice ImagingDevice
        {
            get 
            { 
                return EImagingDevice.sCMOS; 
            }
        }

        public new Dictionary<int, string> AvailableGainDetails
        {
            get 
            {
                string gain16_desc = "16-bit (full resolution, standard scan)";
                // Only one gain entry, key 0, is offered.
                return new Dictionary<int, string>() { { 0, gain16_desc } };
            }
        }

        public bool IsBinningAOIEnabled
        {
            get { return true; }
        }

        public bool IsFastTimelaps
        {
            get { return true; }
        }

        private SubArray SubArray { get; set; }

        public override void SetBinning(Int32 binning)
        {
            SetBinningAOI(binning, null);
        }

        public void SetBinningAOI(Int32 bin, CameraAOI aoi)
        {
            // Without an AOI, a fresh default sub-array converted for this bin is used, so
            // SetBinning also resets the area to the default.
            if (null == aoi)
                aoi = OrcaFlash4_CameraCreator.GenSubArray().ConvertToSticherAOI(bin);

            SubArray.SetValue(bin, aoi);
            // The margin is widened after SetValue and before the sub-array goes to the grabber,
            // so the grabber receives the expanded area.
            SubArray.ExpandMargin(bin, 2);

            ((DcamGrabber)IGrabber).SuspendCapturing();
            ((DcamGrabber)IGrabber).SetBinningAOI(bin, SubArray);
            ((DcamGrabber)IGrabber).ResumeCapturing();
        }
        #endregion

        protected void SetDeviceSpec(DeviceSpec device, FeatureSettings setting)
        {
            SettingCoolingTemp_degC = device.SettingCoolingTemp_degC;

            // Falls back to 35 °C when no ambient maximum is configured.
            decimal amb_max_temp = setting.AmbientMaxTemperature.HasValue ? (decimal)setting.AmbientMaxTemperature : 35M; // [degC] means indoor temperature for the device without hesitation
            // Falls back to a 5 °C margin when none is configured.
            decimal temp_margin = setting.AlarmTemperatureMargin.HasValue ? (decimal)setting.AlarmTemperatureMargin : 5M; // [degC] the temperature margin for user setting
            // The two SettingCoolingTemp_degC terms cancel, leaving ambient max + margin − spec
            // ambient. For example, a spec ambient of 20 °C with the defaults gives 35 + 5 − 20 =
            // 20.
            decimal temp_stab = device.SettingCoolingTemp_degC - device.CoolingSpecAmbientTemperature_degC + amb_max_temp + temp_margin - device.SettingCoolingTemp_degC;
            // The result is never below the margin. With the example above it is max(5, 20) = 20;
            // with a spec ambient of 40 °C it is 5.
            TempStability_degC = temp_margin > temp_stab ? temp_margin : temp_stab;
        }

        public void GetMaxFPS(ref double fps)
        {
            fps = ((DcamGrabber)IGrabber).GetMaxFPS();
        }

        public decimal? ActualCoolingTemp_degC
        {
            get 
            {
                Decimal? decTemp = null;
                try
                {
                    // A failed read is logged and the property returns null instead of throwing.
                    decTemp = (decimal)((DcamGrabber)IGrabber).GetSensorTemperature();
                }
                catch (Exception ex)
                {
                    FrameWorkService.Provider.Current.WriteLog(new HandledException() { Information = "Error: GetSensorTemperature() ", InnerException = ex });
                }
                return decTemp;
            }
        }

        public decimal? TempStability_degC
        {
            get;
            protected set;
        }

        public decimal? SettingCoolingTemp_degC
        {
            get;
            protected set;
        }

        public string SerialNumber
        {
            get
            {
                // Callers get an empty string, not an exception, when the ID cannot be read.
                string cameraId = string.Empty;
                try
                {
                    cameraId = ((DcamGrabber)IGrabber).GetCameraID();
                }
                catch
                {
                    // 未取得オフセット時や、カメラ未起動時に取得に失敗する。
                }
                return cameraId;
            }
        }

        /// <summary>
        /// Camera Setting
        /// </summary>
        public override bool CanSetParameter(uint ulExposure, int gain_percent, int binning, ECameraAcquireMode? mode, double? fps, CameraAOI aoi)
        {
            // Only the acquire mode is checked; exposure, gain, binning, fps and AOI are accepted
            // whatever their values.
            if (mode == null || mode == ECameraAcquireMode.FreeRunning || mode == ECameraAcquireMode.External)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// SetFPS 実装なし、ここから処理を抜けても問題はない
        /// FPSの設定はカメラ、ドライバに任せる
        /// </summary>
        /// <param name="fps"></param>
        public new void SetFPS(double? fps) { }
    }
}
