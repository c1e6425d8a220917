namespace Welbetor.LS.ICM.Devices.DeviceInterface.SS2K
{
    /// <summary>
    /// Starts at 1, so 0 is not a named board.
    /// </summary>
    public enum ThermoBoardID
    {
        ThermoBoard1 = 1
    }
}
