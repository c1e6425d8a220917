namespace Welbetor.LS.ICM.Devices.DeviceInterface.SS2K
{
    /// <summary>
    /// Numbering starts at 1, so Heater9 is 9 and 0 has no name.
    /// </summary>
    public enum SSRHeaterID
    {
        Heater1 = 1,
        Heater2,
        Heater3,
        Heater4,
        Heater5,
        Heater6,
        Heater7,
        Heater8,
        Heater9
    }
}
