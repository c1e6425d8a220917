/*
 * Motor operation outcome, with OK as zero and NG as one.
 */
namespace Welbetor.LS.ICM.EngineeringTool.View
{
    public enum MotorResult
    {
        OK = 0,
        NG = 1,
    }
}
