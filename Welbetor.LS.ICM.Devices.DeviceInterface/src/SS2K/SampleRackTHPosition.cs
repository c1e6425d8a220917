namespace Welbetor.LS.ICM.Devices.DeviceInterface.SS2K
{
    /// <summary>
    /// Error is -1, which keeps it apart from Origin at 0 and Sampling at 1.
    /// </summary>
    public enum SampleRackTHPosition
    {
        Origin,
        Sampling,
        Error = -1
    }
}
