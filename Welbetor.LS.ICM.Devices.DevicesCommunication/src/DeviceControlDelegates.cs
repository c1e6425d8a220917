namespace Welbetor.LS.ICM.Devices.DevicesCommunication
{
    /// <summary>
    /// Called when a device control is cancelled or times out.
    /// </summary>
    public delegate void DeviceControlInterruption();

    /// <summary>
    /// Gives the expected time in ms of a period from its description and cookie.
    /// </summary>
    public delegate long DeviceControlTimeCompute(string description, object cookie);
}
