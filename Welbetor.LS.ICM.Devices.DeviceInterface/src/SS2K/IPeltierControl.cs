 
/*
 * Peltier unit with on/off auto control, a float target temperature, a status and a read-only
 * conduction state.
 */
namespace Welbetor.LS.ICM.Devices.DeviceInterface.SS2K
{
    public interface IPeltierControl
    {

        void SetAutoControl(OnOff onOff);

        OnOff GetAutoControl();

        void SetTargetTemp(float temp);

        float GetTargetTemp();

        PeltierStatus GetStatus();

        OnOff GetConduction();
         
    }
}
