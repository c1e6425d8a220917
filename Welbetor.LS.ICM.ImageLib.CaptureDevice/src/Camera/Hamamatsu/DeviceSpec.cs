namespace Welbetor.LS.ICM.ImageLib.CaptureDevice.Camera.Hamamatsu
{
    /// <summary>
    /// Cooling specification of a Hamamatsu camera: the sensor temperature it holds at the given
    /// ambient temperature.
    /// </summary>
    internal class DeviceSpec
    {
        public decimal SettingCoolingTemp_degC { get; set; }

        public decimal CoolingSpecAmbientTemperature_degC { get; set; }
    }
}
