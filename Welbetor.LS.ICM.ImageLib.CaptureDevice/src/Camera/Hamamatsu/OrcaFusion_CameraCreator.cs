/*
 * Builds an ORCA-Fusion camera from fixed sensor, property, subarray and cooling values, and hands
 * back one device object as both its function and property interfaces. Each spec and property is
 * also stored as its own default by sharing one instance. The method then appends a
 * capture-initialize step to the caller's sequence list, so that list must not be null when it is
 * passed in.
 */
using System.Collections.Generic;

using Welbetor.LS.ICM.ImageLib.ICaptureDevice;
using Welbetor.LS.ICM.ImageLib.CaptureDevice.Camera;
using Welbetor.LS.ICM.ImageLib.CaptureDevice.Camera.Hamamatsu.OrcaFlash4;

namespace Welbetor.LS.ICM.ImageLib.CaptureDevice.Camera.Hamamatsu
{
    /// <summary>
    /// ハママツカメラ（ORCA-Fusion 1216）を生成します。
    /// </summary>
    /// <seealso cref="Camera.Hamamatsu.OrcaFlash4_CameraCreator" />
    internal class OrcaFusion_CameraCreator : ICameraCrator
    {
        /// <summary>
        /// カメラを生成します。
        /// </summary>
        public void Create(CameraParameter param,
                             out IFunction iF, out IProperty iP, ref List<ICameraSequenceMethod> iSeqMethods)
        {
            // The effective area equals the full sensor, so the default subarray starts at 0 and
            // covers all 2304 pixels.
            param.Camera.SpecDefault = param.Camera.Spec = new CameraBaseSpecification()
            {
                EffectiveHorizontalPixels_pixel = 2304,
                EffectiveVerticalPixels_pixel = 2304,
                SensorHorizontalPixels = 2304,
                SensorVerticalPixels = 2304,
                HorizonalCellSize_um = 6.5M,
                VerticalCellSize_um = 6.5M,
                GainType = CameraParameter.ECameraGainType.Percent,
                AvailableBinnings = new int[] { 1, 2, 4 }
            };

            // Property and PropertyDefault share one instance. Unlike the Flash4 creator,
            // IsFastTimelaps is not set here, so it keeps whatever CameraBaseProperty gives it.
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
            };

            // The subarray and device spec are built fresh on each call, so no two cameras share
            // those settings.
            var instance = new Hamamatsu.OrcaFusion.OrcaFusion(param, GenSubArray(), GenDeviceSpec());
            // The same object fills both out parameters.
            iF = instance;
            iP = instance;

            // An extra capture-initialize step is added only for this camera.
            iSeqMethods.Add(new CameraInitializeCaptureForORCAFusion());
        }

        /// <summary>
        /// サブアレイ設定を生成します。
        /// </summary>
        internal static SubArray GenSubArray()
        {
            // Positions and sizes step by 4. The highest position, 2300, still leaves room for the
            // 4-pixel minimum size, and the defaults of position 0 and size 2304 cover the whole
            // sensor.
            return new SubArray()
            {
                HPos = new Item.NumericSetting<int>(0, 2304 - 4, 4, 0),
                HSize = new Item.NumericSetting<int>(4, 2304, 4, 2304),
                VPos = new Item.NumericSetting<int>(0, 2304 - 4, 4, 0),
                VSize = new Item.NumericSetting<int>(4, 2304, 4, 2304),
                IsEnabled = new Item.NumericSetting<bool>(null, null, null, false),
            };
        }

        /// <summary>
        /// デバイス固有設定を生成します。
        /// </summary>
        internal static DeviceSpec GenDeviceSpec()
        {
            // The cooling target is -5 °C against a 25 °C ambient, where the Flash4 uses -10 °C
            // against 20 °C.
            return new DeviceSpec()
            {
                SettingCoolingTemp_degC = -5M,
                CoolingSpecAmbientTemperature_degC = 25M,
            };
        }

    }
}
