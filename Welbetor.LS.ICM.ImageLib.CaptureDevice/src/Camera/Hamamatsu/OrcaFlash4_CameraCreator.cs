/*
 * Builds an OrcaFlash4 camera object for a 2048 by 2048 sensor. Create fills the camera parameter
 * with a fixed specification and base property, then passes that parameter to the OrcaFlash4
 * constructor together with a sub-array setting from GenSubArray and a device specification from
 * GenDeviceSpec. The one instance comes back through both out parameters, so function and property
 * calls reach the same object. The sequence method list is taken by reference but left as it is.
 */
using System.Collections.Generic;
using Welbetor.LS.ICM.ImageLib.ICaptureDevice;
using Welbetor.LS.ICM.ImageLib.CaptureDevice.Camera;
using Welbetor.LS.ICM.ImageLib.CaptureDevice.FrameGrabber.Dcam;
using Welbetor.LS.ICM.ImageLib.CaptureDevice.Camera.Hamamatsu;
using Welbetor.LS.ICM.ImageLib.CaptureDevice.Camera.Hamamatsu.OrcaFlash4;

namespace Welbetor.LS.ICM.ImageLib.CaptureDevice.Camera.Hamamatsu
{
    /// <summary>
    /// ハママツカメラ（Orca-Flash4.0系列／ICXD285）を生成します。
    /// </summary>
    internal class OrcaFlash4_CameraCreator : ICameraCrator
    {
        /// <summary>
        /// カメラを生成します。
        /// </summary>
        public void Create(CameraParameter param,
                             out IFunction iF, out IProperty iP, ref List<ICameraSequenceMethod> iSeqMethods)
        {
            // Spec and SpecDefault both receive this specification: a 2000 by 2000 effective area
            // inside the 2048 by 2048 sensor, with binnings of 1, 2 and 4 offered.
            param.Camera.SpecDefault = param.Camera.Spec = new CameraBaseSpecification()
            {
                EffectiveHorizontalPixels_pixel = 2000,
                EffectiveVerticalPixels_pixel = 2000,
                SensorHorizontalPixels = 2048,
                SensorVerticalPixels = 2048,
                HorizonalCellSize_um = 6.5M,
                VerticalCellSize_um = 6.5M,
                GainType = CameraParameter.ECameraGainType.Percent,
                AvailableBinnings = new int[] { 1, 2, 4 }
            };

            // Property and PropertyDefault both receive these base values; the dark-frame gain
            // selection holds a single empty-string entry.
            param.Camera.PropertyDefault = param.Camera.Property = new CameraBaseProperty()
            {
                Binning = 1,
                FrameTranceferTime_us = 33000,
                BitDepth = 16,
                OpticalZooms = 1.0M,
                ExposureTimesForDarkFrameAcquisition_ms = 100,
                GainSelectForDarkFrameAcquisition_percent = new string[] { string.Empty },
                DarkCharge_ADU = 100,
                ThreshLimitForFlatFieldCalibration_ADU = 500,
                IsFastTimelaps = true,
            };

            var instance = new OrcaFlash4.OrcaFlash4(param, GenSubArray(), GenDeviceSpec());
            iF = instance;
            iP = instance;
        }

        /// <summary>
        /// サブアレイ設定を生成します。
        /// </summary>
        internal static SubArray GenSubArray()
        {
            // The values 24 and 2000 place a 2000-pixel window with 24 pixels on each side of the
            // 2048 sensor (24 + 2000 + 24 = 2048), matching the effective area set in Create;
            // positions are bounded by 2048 - 4 = 2044.
            return new SubArray()
            {
                HPos = new Item.NumericSetting<int>(0, 2048 - 4, 4, 24),
                HSize = new Item.NumericSetting<int>(4, 2048, 4, 2000),
                VPos = new Item.NumericSetting<int>(0, 2048 - 4, 4, 24),
                VSize = new Item.NumericSetting<int>(4, 2048, 4, 2000),
                IsEnabled = new Item.NumericSetting<bool>(null, null, null, false),
            };
        }

        /// <summary>
        /// デバイス固有設定を生成します。
        /// </summary>
        internal static DeviceSpec GenDeviceSpec()
        {
            // Sets a cooling target of -10 °C against an ambient specification of 20 °C.
            return new DeviceSpec()
            {
                SettingCoolingTemp_degC = -10M,
                CoolingSpecAmbientTemperature_degC = 20M
            };
        }
    }
}
