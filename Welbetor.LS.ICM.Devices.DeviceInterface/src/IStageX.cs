using Welbetor.LS.ICM.Devices.DeviceInterface.CQV;

namespace Welbetor.LS.ICM.Devices.DeviceInterface
{
    /// <summary>
    /// IStageX: the members its callers use, implemented by DeviceStageX (014).
    /// </summary>
    public interface IStageX
    {
        Backlash GetBacklash();
        int GetBacklashPlus();
        int GetResponseDelay();
        string GetVersion();
    }
}
