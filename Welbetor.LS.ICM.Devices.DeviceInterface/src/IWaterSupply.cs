/*
 * Water supply control: one shared interval, a duration per int channel, a pump switch and an
 * auto-control flag, each as a Get/Set pair.
 */
namespace Welbetor.LS.ICM.Devices.DeviceInterface
{
    public interface IWaterSupply
    {
        int GetInterval();
        void SetInterval(int intervalTime);

        int GetTime(int ch);
        void SetTime(int ch, int durationTime);

        OnOff GetWaterPump();
        void SetWaterPump(OnOff onOff);

        OnOff GetAutoControl();
        void SetAutoControl(OnOff onOff);
    }
}
