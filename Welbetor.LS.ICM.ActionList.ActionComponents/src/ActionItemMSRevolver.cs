/*
 * Moves the motorized revolver to the objective lens held by this action item, as one step of an
 * action list. Exec compares the lens's revolver position with the device's current position. Only
 * when they differ does it send Z to the revolver escape position, turn the revolver, and
 * optionally return Z to its first position. When a temperature control unit is mounted, it also
 * points temperature reference channel 1 at the new position. On any failure the shared revolver
 * model's current lens is cleared and the exception is rethrown; otherwise the lens is recorded
 * there unless IsAllowChangingModel is false.
 */
using System;
using Welbetor.LS.ICM.Devices.DeviceInterface;
using Welbetor.LS.ICM.Devices.DeviceManager;
using Welbetor.LS.ICM.Models.ModelData.Schema;

namespace Welbetor.LS.ICM.ActionList.ActionComponents
{
    public class ActionItemMSRevolver : ActionItem
    {
        private ObjectiveLens objectiveLens;
        private MSRevolverModel revolverModel;
        private IMSRevolver deviceMSRevolver;
        private IZMotor deviceZMotor;
        private ITemperature deviceTempetature;
        private bool temperatureControlUnitMounted;

        public ObjectiveLens ObjectiveLens { get => objectiveLens; set => objectiveLens = value; }
        public MSRevolverModel RevolverModel { get => revolverModel; set => revolverModel = value; }
        public IMSRevolver DeviceMSRevolver { get => deviceMSRevolver; set => deviceMSRevolver = value; }
        public IZMotor DeviceZMotor { get => deviceZMotor; set => deviceZMotor = value; }
        public ITemperature DeviceTempetature { get => deviceTempetature; set => deviceTempetature = value; }
        public bool TemperatureControlUnitMounted { get => temperatureControlUnitMounted; set => temperatureControlUnitMounted = value; }
        public bool IsAllowMovingZFirstPos { get; set; } = false;
        public bool IsAllowChangingModel { get; set; } = true;

        public override ExecResult Exec(int index)
        {
            try
            {
                // When the lens is already in place, no motor moves, but the model is still
                // updated below.
                if (ObjectiveLens.RevolverPosition != DeviceMSRevolver.GetPos())
                {
                    // Z is sent to the revolver's turning position before turning so the lens is
                    // not rotated at the focus height.
                    DeviceZMotor.SetPos(IZMotor_Pos.ESCAPE_FOR_REVOLVER);
                    DeviceMSRevolver.SetPos(ObjectiveLens.RevolverPosition.Value);
                    if (IsAllowMovingZFirstPos)
                    {
                        DeviceZMotor.SetPos(IZMotor_Pos.FIRST);
                    }

                    if (temperatureControlUnitMounted)
                    {
                        DeviceTempetature.SetDARefTemperatureChannel(1, objectiveLens.RevolverPosition.Value);
                    }
                }
            }
            catch (Exception err)
            {
                // Clearing the current lens leaves later steps that read it, such as the autofocus
                // parameter send, without a lens rather than with a wrong one.
                RevolverModel.CurrentObjectiveLens = null;
                throw err;
            }

            if (IsAllowChangingModel)
            {
                // This runs even when no motor moved, so the model ends up matching the requested
                // lens.
                RevolverModel.CurrentObjectiveLens = ObjectiveLens;
            }

            return base.Exec();
        }
    }
}
