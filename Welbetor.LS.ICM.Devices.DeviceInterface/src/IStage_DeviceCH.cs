namespace Welbetor.LS.ICM.Devices.DeviceInterface
{
    /// <summary>
    /// Stage axes.
    /// </summary>
    public enum IStage_DeviceCH
    {
        X = 1,
        Y = 2
    }
}
