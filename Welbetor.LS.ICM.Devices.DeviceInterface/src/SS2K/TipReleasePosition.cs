namespace Welbetor.LS.ICM.Devices.DeviceInterface.SS2K
{
    /// <summary>
    /// TrashCan is 0, the value a new field of this type holds.
    /// </summary>
    public enum TipReleasePosition
    {
        TrashCan,
        RackPosition,
        MSOption
    }
}
