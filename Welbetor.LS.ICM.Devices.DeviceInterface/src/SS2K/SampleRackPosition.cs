namespace Welbetor.LS.ICM.Devices.DeviceInterface.SS2K
{
    /// <summary>
    /// Error is -1, which keeps it apart from Origin at 0.
    /// </summary>
    public enum SampleRackPosition
    {
        Origin,
        DEW1S1,
        DispensePosition_1,
        Error = -1
    }
}
