/*
 * On/off switch; ON is zero, so an unset value means ON.
 */
using Welbetor.LS.ICM.EngineeringTool.Model;

namespace Welbetor.LS.ICM.EngineeringTool.ViewModel
{
    public enum CQ1SSRCTRL
    {
        ON,
        OFF,
    }
}
