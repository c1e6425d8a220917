namespace Welbetor.LS.ICM.Devices.DeviceInterface.SS2K
{
    public enum SolenoidValveCh
    {
        Ch1 = 1,
        Ch5 = 5,
        Valve1 = 1,
        Valve2 = 2,
        Valve3 = 3,
        Valve4 = 4,
        Valve5 = 5,
        SV_2 = 2,
        SV_3 = 3,
        SV_6 = 6,
        SV_9 = 9
    }
}
