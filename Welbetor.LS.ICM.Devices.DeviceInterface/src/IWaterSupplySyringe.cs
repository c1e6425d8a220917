/*
 * Syringe drive settings: backlash direction as CCW, NONE or CW, a backlash pulse count and a
 * response delay in milliseconds, plus a version string.
 */
using Welbetor.LS.ICM.Devices.DeviceInterface.CQV;

namespace Welbetor.LS.ICM.Devices.DeviceInterface
{
    public interface IWaterSupplySyringe
    {
        string GetVersion();

        void SetBacklash(Backlash state);
        Backlash GetBacklash();

        void SetBacklashPlus(int pulse);
        int GetBacklashPlus();

        void SetResponseDelay(int msDelay);
        int GetResponseDelay();
    }
}
