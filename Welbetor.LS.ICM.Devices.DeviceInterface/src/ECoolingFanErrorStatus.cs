namespace Welbetor.LS.ICM.Devices.DeviceInterface
{
    /// <summary>
    /// Cooling fan status: the boards report 0 (normal, or power off for the temperature
    /// controller's fans) and 1 (alarm); any other reply is an error of unknown state.
    /// </summary>
    public enum ECoolingFanErrorStatus
    {
        NORMAL = 0,
        ALARM = 1,
        ERR = 2,
        CF_STATE_NORMAL = NORMAL,
        CF_STATE_ABNORMAL = ALARM,
        CF_STATE_UNKNOWN = ERR,
        ABNORMAL = ERR,
        PowerOff = NORMAL,
        OutOfAssumption = ALARM,
        None = ERR
    }
}
