using Welbetor.LS.ICM.Devices.DeviceInterface.CQV;

namespace Welbetor.LS.ICM.Devices.DeviceInterface
{
    /// <summary>
    /// IFilterWheelSecond: the members its callers use, implemented by DeviceFilterWheelSecond (014).
    /// </summary>
    public interface IFilterWheelSecond
    {
        Backlash GetBacklash();
        int GetBacklashPlus();
        int GetResponseDelay();
        string GetVersion();
    }
}
