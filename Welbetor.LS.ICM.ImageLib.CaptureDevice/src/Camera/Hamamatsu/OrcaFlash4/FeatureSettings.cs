/*
 * Holds one set of camera feature values, each a nullable double or bool preset to a default, such
 * as a frame count of 450 and an alarm temperature margin of 5. The class is marked serializable
 * and derives from ElementsConvertible; numeric items, counts included, are typed as double?.
 */
using System;
using W = System.Windows;
using IUT = Welbetor.LS.ICM.Util;

namespace Welbetor.LS.ICM.ImageLib.CaptureDevice.Camera.Hamamatsu.OrcaFlash4
{
    /// <summary>
    /// 機能構成用のプロパティをもたせるクラス
    /// </summary>
    [Serializable]
    public class FeatureSettings : IUT.ElementsConvertible
    {
        public double? DefectCorrectMode { get; set; } = 2;

        public double? HotpixelCorrectLevel { get; set; } = 1;

        public double? ReadoutSpeed { get; set; } = 2;

        public double? FrameCount { get; set; } = 450;
        
        public bool? InterprocessCommunication { get; set; } = true;

        public double? AmbientMaxTemperature { get; set; } = 30;
        
        public double? AlarmTemperatureMargin { get; set; } = 5;

        public bool? IsDisconnectAtPowerOff { get; set; } = false;
    }
}
