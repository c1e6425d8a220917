namespace Welbetor.LS.ICM.Devices.DeviceInterface.SS2K
{
    /// <summary>
    /// Origin is 0, TspUnder is 1 and Error is -1.
    /// </summary>
    public enum TSHPosition
    {
        Origin,
        TspUnder,
        Error = -1
    }
}
