namespace Welbetor.LS.ICM.Devices.DeviceInterface.SystemUtility
{
    /// <summary>
    /// Marks the SS2K machine where a call is chosen by machine type.
    /// </summary>
    public sealed class SS2K
    {
    }
}
