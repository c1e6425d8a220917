/*
 * Outcome codes for an action, ranging from normal completion through retry and abort cases.
 */
namespace Welbetor.LS.ICM.ActionList.ActionComponents
{
    public enum EResult
    {
        OK = 0,
        ExecRetry = 1,
        ErrRetry = 2,
        AbortSequence = 3,
        ReturnToSequenceTop = 4,
        Unadministered = 5
    }
}
