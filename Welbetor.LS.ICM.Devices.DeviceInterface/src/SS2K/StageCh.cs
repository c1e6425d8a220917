namespace Welbetor.LS.ICM.Devices.DeviceInterface.SS2K
{
    /// <summary>
    /// Stage channels one and two; ALL addresses both.
    /// </summary>
    public enum StageCh
    {
        CH1 = 1,
        CH2 = 2,
        ALL = 3
    }
}
