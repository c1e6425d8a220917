using Welbetor.LS.ICM.Devices.DeviceInterface.CQV;

namespace Welbetor.LS.ICM.Devices.DeviceInterface
{
    /// <summary>
    /// ILensChanger: the members its callers use, implemented by DeviceLensChangerMt (014).
    /// </summary>
    public interface ILensChanger
    {
        Backlash GetBacklash();
        int GetBacklashPlus();
        int GetResponseDelay();
        string GetVersion();
    }
}
