using Welbetor.LS.ICM.Devices.DeviceInterface.CQV;

namespace Welbetor.LS.ICM.Devices.DeviceInterface
{
    /// <summary>
    /// IFilterWheelFirst: the members its callers use, implemented by DeviceFilterWheelFirst (014).
    /// </summary>
    public interface IFilterWheelFirst
    {
        Backlash GetBacklash();
        int GetBacklashPlus();
        int GetResponseDelay();
        string GetVersion();
    }
}
