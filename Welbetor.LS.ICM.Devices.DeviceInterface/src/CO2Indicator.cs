namespace Welbetor.LS.ICM.Devices.DeviceInterface
{
    /// <summary>
    /// Indicators of the gas mixer, sent as their number.
    /// </summary>
    public enum CO2Indicator
    {
    }

    /// <summary>
    /// State of a gas mixer indicator, as the device reports it.
    /// </summary>
    public enum CO2IndicatorState
    {
    }
}
