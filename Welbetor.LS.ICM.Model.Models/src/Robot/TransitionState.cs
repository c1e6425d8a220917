using Welbetor.LS.ICM.IRobotService;

namespace Welbetor.LS.ICM.Model.Models.Robot
{
    /// <summary>
    /// Triggers of SilaStateManager's table. Each has the number of the state it leads to, the
    /// number SilaDeviceManager.Debug_SetStateValue fires ((int)State.X).
    /// </summary>
    public enum TransitionState
    {
        Reset = (int)State.Resetting,
        ResetComp = (int)State.Standby,
        Initialize = (int)State.Initializing,
        InitializeComp = (int)State.Idle,
        Pause = (int)State.Paused,
        ApplicationError = (int)State.InError,
        Busy = (int)State.Busy,
        ErrorrHandling = (int)State.ErrorHandling,
    }

    /// <summary>
    /// Triggers of SilaSubStateManager's table, numbered like TransitionState by the substate they
    /// lead to (Debug_SetSubStateValue fires (int)Substate.X).
    /// </summary>
    public enum TransitionSubstate
    {
        End = (int)Substate.AsynchPaused,
        PauseRequest = (int)Substate.PauseRequested,
        Wake = (int)Substate.Processing,
        WaitResponse = (int)Substate.ResponseWaiting,
        WaitData = (int)Substate.DataWaiting,
    }
}
