namespace Welbetor.LS.ICM.Devices.DeviceInterface.CQV
{
    /// <summary>
    /// ISolenoidValve: the members its callers use, implemented by DeviceSolenoidValve (014).
    /// </summary>
    public interface ISolenoidValve
    {
        SolenoidValvePort GetPos(SolenoidValveCh ch);
        void SetPos(SolenoidValveCh ch, SolenoidValvePort port);
    }
}
