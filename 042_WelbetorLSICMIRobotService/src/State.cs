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
    }
}
