namespace Welbetor.LS.ICM.Devices.DeviceInterface
{
    /// <summary>
    /// Digital sensors of the system utility board.
    /// </summary>
    public enum DigitalSensor
    {
        Revolver,
        P_18
    }

    /// <summary>
    /// Analog sensors of the system utility board.
    /// </summary>
    public enum AnalogSensor
    {
    }
}
