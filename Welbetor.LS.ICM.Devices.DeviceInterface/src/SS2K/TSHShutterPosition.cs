namespace Welbetor.LS.ICM.Devices.DeviceInterface.SS2K
{
    /// <summary>
    /// Origin is 0, Up is 1 and Dwon is 2. Error stays at -1.
    /// </summary>
    public enum TSHShutterPosition
    {
        Origin,
        Up,
        Dwon,
        Error = -1
    }
}
