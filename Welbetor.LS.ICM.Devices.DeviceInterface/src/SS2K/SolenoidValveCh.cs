namespace Welbetor.LS.ICM.Devices.DeviceInterface.SS2K
{
    /// <summary>
    /// Each member equals its channel number. 7 and 8 have no member.
    /// </summary>
    public enum SolenoidValveCh
    {
        Valve1 = 1,
        Valve2 = 2,
        Valve3 = 3,
        Valve4 = 4,
        Valve5 = 5,
        SV_6 = 6,
        SV_9 = 9
    }
}
