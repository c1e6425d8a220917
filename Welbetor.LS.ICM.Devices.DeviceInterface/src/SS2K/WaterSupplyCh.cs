namespace Welbetor.LS.ICM.Devices.DeviceInterface.SS2K
{
    /// <summary>
    /// SupplyCh1 is 1 and SupplyCh2 is 2. 0 has no name.
    /// </summary>
    public enum WaterSupplyCh
    {
        SupplyCh1 = 1,
        SupplyCh2
    }
}
