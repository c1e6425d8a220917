/*
 * Four PID control device kinds, numbered 0 to 3 in declared order.
 */
namespace Welbetor.LS.ICM.Model.Models.ECParam
{
    public enum EPIDControlDeviceType
    {
        DA,
        SSR,
        TDU,
        HeaterControl
    }
}
