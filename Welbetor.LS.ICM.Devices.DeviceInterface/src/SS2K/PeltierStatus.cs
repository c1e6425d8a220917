namespace Welbetor.LS.ICM.Devices.DeviceInterface.SS2K
{
    /// <summary>
    /// NoError is the only member, so its underlying value is 0.
    /// </summary>
    public enum PeltierStatus
    {
        NoError
    }
}
