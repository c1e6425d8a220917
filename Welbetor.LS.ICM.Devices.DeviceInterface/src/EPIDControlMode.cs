namespace Welbetor.LS.ICM.Devices.DeviceInterface
{
    /// <summary>
    /// PID (SSR) control mode sent as the on/off value of ITemperature2.SetSSRControlOn; OFF is 0,
    /// as OnOff.OFF (044 EnvironmentController stops every SSR controller with it).
    /// </summary>
    public enum EPIDControlMode
    {
        OFF = 0,
    }
}
