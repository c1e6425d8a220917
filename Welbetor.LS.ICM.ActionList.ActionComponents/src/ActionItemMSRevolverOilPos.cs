/*
 * Computes a target revolver slot from the objective lens's slot, lowers the Z motor, then turns
 * the revolver to that slot. The target is the lens slot plus three, wrapped into the range 1 to
 * 6. If either device call throws, the revolver model's current lens is cleared before the
 * exception is rethrown, so the model records no lens rather than the one from before the move.
 * All four properties must be set before Exec is called.
 */
using Welbetor.LS.ICM.Model.Models;
using Welbetor.LS.ICM.Devices.DeviceManager;
using Welbetor.LS.ICM.Models.ModelData.Schema;
using Welbetor.LS.ICM.Devices.DeviceInterface;
using System;

namespace Welbetor.LS.ICM.ActionList.ActionComponents
{
    public class ActionItemMSRevolverOilPos : ActionItem
    {
        private ObjectiveLens objectiveLens = null;
        public ObjectiveLens ObjectiveLens { get => objectiveLens; set => objectiveLens = value; }

        private MSRevolverModel revolverModel = null;
        public MSRevolverModel RevolverModel { get => revolverModel; set => revolverModel = value; }

        private IMSRevolver deviceMSRevolver = null;
        public IMSRevolver DeviceMSRevolver { get => deviceMSRevolver; set => deviceMSRevolver = value; }

        private IZMotor deviceZMotor = null;
        public IZMotor DeviceZMotor { get => deviceZMotor; set => deviceZMotor = value; }

        public ActionItemMSRevolverOilPos()
        {
        }

        public override ExecResult Exec(int index)
        {
            // Example: slot 1 gives (1 + 3) % 6 = 4, and slot 3 gives 6 % 6 = 0, which the branch
            // below turns into 6.
            int targetRevolverPos = (ObjectiveLens.RevolverPosition.Value + 3) % 6;
            if (targetRevolverPos == 0)
            {
                targetRevolverPos = 6;
            }

            try
            {
                // The revolver is only turned after the Z call returns without throwing.
                DeviceZMotor.SetPos(IZMotor_Pos.Lo);
                DeviceMSRevolver.SetPos(targetRevolverPos);
            }
            catch (Exception ex)
            {
                RevolverModel.CurrentObjectiveLens = null;
                throw ex;
            }
            // The index argument is not used; the result comes from the parameterless base Exec.
            return base.Exec();
        }
    }
}
