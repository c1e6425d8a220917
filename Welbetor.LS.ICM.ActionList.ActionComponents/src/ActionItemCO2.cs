/*
 * Applies gas flow and CO2 concentration targets to the stage incubator, treating zero or negative
 * values as off, and reports OK.
 */
using System;
using Welbetor.LS.ICM.Devices.DeviceInterface.CV1K;

namespace Welbetor.LS.ICM.ActionList.ActionComponents
{
    public class ActionItemCO2 : ActionItem
    {
        private int gasFlow;

        public int GasFlow
        {
            get { return gasFlow; }
            set { gasFlow = value; }
        }

        private float concentration;

        public float Concentration
        {
            get { return concentration; }
            set { concentration = value; }
        }

        private IStageIncubator deviceStageIncubator;

        public IStageIncubator DeviceStageIncubator
        {
            get { return deviceStageIncubator; }
            set { deviceStageIncubator = value; }
        }


        public ActionItemCO2() { }

        public override ExecResult Exec(int index)
        {
            try
            {
                // Positive flow turns the pump on and sets the flow target to GasFlow. Otherwise
                // the pump is turned off and the target is set to 0.
                if (gasFlow > 0)
                {
                    deviceStageIncubator.SetPumpOn(1);
                    deviceStageIncubator.SetMFCTarget(gasFlow);
                }
                else
                {
                    deviceStageIncubator.SetPumpOn(0);
                    deviceStageIncubator.SetMFCTarget(0);
                }
                // A positive concentration sets the target before enabling control; otherwise the
                // target is zeroed before control is disabled. With GasFlow 0 and Concentration 5,
                // the pump is off while CO2 control runs at target 5.
                if (concentration > 0)
                {
                    deviceStageIncubator.SetCo2Target(concentration);
                    deviceStageIncubator.SetCo2ControlOn(1);
                }
                else
                {
                    deviceStageIncubator.SetCo2Target(0);
                    deviceStageIncubator.SetCo2ControlOn(0);
                }
            }
            catch (Exception e)
            {
                // Errors reach the caller, and settings already sent before the failure are not
                // undone.
                throw e;
            }
            return base.Exec();
        }
    }
}
