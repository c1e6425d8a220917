/*
 * Writes the configured Speed to the stage device, with 0 as the first argument, and then
 * completes as a normal action item; DeviceStage must be set before Exec, and Speed defaults to 0.
 */
using Welbetor.LS.ICM.Devices.DeviceInterface;
using System;

namespace Welbetor.LS.ICM.ActionList.ActionComponents
{
    public class ActionItemStageSpeed :
        ActionItem
    {
        public IStage DeviceStage { get; set; }
        public int Speed { get; set; }
        public ActionItemStageSpeed() : base()
        {
        }

        public override ExecResult Exec(int index)
        {
            try
            {
                this.DeviceStage.SetSpeed(0, this.Speed);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return base.Exec();
        }
    }
}
