/*
 * Busy and run states and language choices; Lang starts at one, so zero names no member.
 */
namespace Welbetor.LS.ICM.EngineeringTool.Model
{
    public enum EStatus
    {
        Idle = 0,
        Busy = 1,
    }

    public enum Status
    {
        Idle = 0,
        Run = 1,
    }

    public enum Lang
    {
        JP = 1,
        EN = 2,
        OFF = 3,
    }
}
