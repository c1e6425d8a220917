/*
 * Single solenoid switched on or off, with its sensor state as text.
 */
namespace Welbetor.LS.ICM.Devices.DeviceInterface.SS2K
{
    public interface ISolenoid
    {
        void SetPosition(OnOff onOff);
        OnOff GetPosition();
        string GetSensor();
    }
}
