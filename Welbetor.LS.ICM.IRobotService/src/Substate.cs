using System.ServiceModel;

namespace Welbetor.LS.ICM.IRobotService
{
    /// <summary>
    /// Refines the main device state; no member means "none", so default is AsynchPaused.
    /// </summary>
    public enum Substate
    {
        AsynchPaused,
        PauseRequested,
        Processing,
        ResponseWaiting,
        DataWaiting,
        // The error substate the instrument model's debug setter (044 SilaDeviceManager) names.
        InError,
    }
}
