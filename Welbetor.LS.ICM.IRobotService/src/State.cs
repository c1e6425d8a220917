using System.ServiceModel;

namespace Welbetor.LS.ICM.IRobotService
{
    /// <summary>
    /// Holds Resetting, which Status lacks, so the two enums' values differ past Startup.
    /// </summary>
    public enum State
    {
        Startup,
        Resetting,
        Standby,
        Initializing,
        Idle,
        Paused,
        InError,
        Busy,
        ErrorHandling,
        // No state read yet (044 SilaInternalDeviceService.GetStatus pre-fills its out state with it); a
        // value of its own, outside the states above.
        None = -1,
    }
}
