/*
 * Reads the current stage speed, passing 0 as the argument, and hands it to the
 * CurrentSpeedObtained callback before completing as a normal action item.
 */
using Welbetor.LS.ICM.Devices.DeviceInterface;
using System;

namespace Welbetor.LS.ICM.ActionList.ActionComponents
{
    public class ActionItemStageSpeedRead :
        ActionItem
    {
        public IStage DeviceStage { get; set; }
        public Action<int> CurrentSpeedObtained { get; set; }
        public ActionItemStageSpeedRead() : base()
        {
        }

        public override ExecResult Exec(int index)
        {
            try
            {
                int speed = this.DeviceStage.GetSpeed(0);
                // Invoke is called directly, so a null callback throws after the speed has already
                // been read.
                this.CurrentSpeedObtained.Invoke(speed);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return base.Exec();
        }
    }
}
