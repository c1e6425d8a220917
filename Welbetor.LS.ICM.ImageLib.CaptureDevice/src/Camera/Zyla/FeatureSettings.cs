using System;
using Welbetor.LS.ICM.ImageLib.CaptureDevice.FrameGrabber.AndorSDK3.NativeDLLWrapper;
using IUT = Welbetor.LS.ICM.Util;

namespace Welbetor.LS.ICM.ImageLib.CaptureDevice.Camera.Zyla
{
    /// <summary>
    /// Andor SDK3 features set when the camera opens; the values are the SDK's option texts.
    /// </summary>
    [Serializable]
    public class FeatureSettings : IUT.ElementsConvertible
    {
        /// <summary>
        /// Each string default is taken from its AtFeatures option class; a replacement should come
        /// from the same class so it stays one of the SDK's option texts.
        /// </summary>
        public string ElectronicShutteringMode { get; set; } = AtFeatures.ElectronicShutteringModeAvailableOptions.Rolling;

        public bool SpuriousNoiseFilter { get; set; } = true;

        public string PixelReadoutRate { get; set; } = AtFeatures.PixelReadoutRateAvailableOptions._280MHz;

        /// <summary>
        /// Zyla.AvailableGainDetails lists only this option, whatever value is set here.
        /// </summary>
        public string SimplePreAmpGainControl { get; set; } = AtFeatures.SimplePreAmpGainControlAvailableOptions._16_bit_low_noise_and_high_well_capacity;

        public string FanSpeed { get; set; } = AtFeatures.FanSpeedAvailableOptions.On;

        public bool SensorCooling { get; set; } = true;

        public int QueueBufferCount { get; set; } = 10;

        public bool IsExecTestPreview { get; set; } = false;

        public bool InterprocessCommunication { get; set; } = true;
    }
}
