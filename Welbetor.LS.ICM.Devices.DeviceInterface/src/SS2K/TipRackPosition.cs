namespace Welbetor.LS.ICM.Devices.DeviceInterface.SS2K
{
    /// <summary>
    /// Values run from Origin at 0 to BottomRightY at 12, and Error is -1.
    /// </summary>
    public enum TipRackPosition
    {
        Origin,
        Rack2,
        Rack4,
        Rack6,
        TipSetup,
        TopLeftX,
        TopLeftY,
        TopRightX,
        TopRightY,
        BottomLeftX,
        BottomLeftY,
        BottomRightX,
        BottomRightY,
        Error = -1
    }
}
