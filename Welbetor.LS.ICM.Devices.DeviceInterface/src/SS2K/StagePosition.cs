namespace Welbetor.LS.ICM.Devices.DeviceInterface.SS2K
{
    /// <summary>
    /// Error is -1, which keeps it apart from Origin at 0 and the named stops.
    /// </summary>
    public enum StagePosition
    {
        Origin,
        DEJEWS1D,
        DEJEWS2D,
        Error = -1
    }
}
