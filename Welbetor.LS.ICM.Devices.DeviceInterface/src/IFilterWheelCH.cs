namespace Welbetor.LS.ICM.Devices.DeviceInterface
{
    /// <summary>
    /// Filter wheels of the extended filter unit; BFW addresses both wheels.
    /// </summary>
    public enum IFilterWheelCH
    {
        CH1 = 1,
        CH2 = 2,
        BFW = 3
    }
}
