/*
 * Reads the X and Y stage motor positions through the utility device, converts them from pulses to
 * millimetres and stores the result as the shared StageCenter_mm on FieldStageWrap, then finishes
 * as a normal action item. DeviceUtility must be set before Exec runs.
 */
using System;

using Welbetor.LS.ICM.Devices.DeviceInterface;
using Welbetor.LS.ICM.Model.Models;
using Welbetor.LS.ICM.Models.ModelData.Primitive;

namespace Welbetor.LS.ICM.ActionList.ActionComponents
{
    public class ActionItemStage :
        ActionItem
    {
        IUtility deviceUtility;
        public IUtility DeviceUtility
        {
            get
            {
                return this.deviceUtility;
            }
            set
            {
                this.deviceUtility = value;
            }
        }
        public ActionItemStage() : base()
        {
        }

        public override ExecResult Exec(int index)
        {
            try
            {
                // Motor 1 gives X and motor 2 gives Y, both read with 1 as the second argument.
                int xPos = this.deviceUtility.GetMotorPosPulse(1, 1);
                int yPos = this.deviceUtility.GetMotorPosPulse(2, 1);
                // Casting to decimal before multiplying keeps the fraction: 2000 pulses at 0.5
                // microns per pulse gives 1000 microns, and dividing by 1000 gives 1.0 mm.
                decimal sx = (decimal)xPos * FieldStageWrap.MicronParPulse / 1000;
                decimal sy = (decimal)yPos * FieldStageWrap.MicronParPulse / 1000;
                FieldStageWrap.StageCenter_mm = new Coord()
                {
                    X = sx,
                    Y = sy
                };
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return base.Exec();
        }
    }
}
