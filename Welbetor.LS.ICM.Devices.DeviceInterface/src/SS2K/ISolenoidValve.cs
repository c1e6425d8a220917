/*
 * Valves switched on or off one at a time, chosen by SolenoidValveCh.
 */
namespace Welbetor.LS.ICM.Devices.DeviceInterface.SS2K
{
    public interface ISolenoidValve
    {
        void SetPosition(SolenoidValveCh ch, OnOff onOff);
        OnOff GetPosition(SolenoidValveCh ch);
    }
}
