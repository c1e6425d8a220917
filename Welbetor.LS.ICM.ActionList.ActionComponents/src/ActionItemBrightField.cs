/*
 * Turns the bright-field light on or off according to IsStart and reports OK. Device errors
 * propagate to the caller.
 */
using System;
using Welbetor.LS.ICM.Devices.DeviceInterface;

namespace Welbetor.LS.ICM.ActionList.ActionComponents
{
    public class ActionItemBrightField : ActionItem
    {
        private bool isStart;
        private IBrightField deviceBF;

        public bool IsStart
        {
            get { return isStart; }
            set { isStart = value; }
        }

        public IBrightField DeviceBF
        {
            get { return deviceBF; }
            set { deviceBF = value; }
        }
     
        public ActionItemBrightField() { }
        public override ExecResult Exec(int index)
        {
            try
            {
                if (isStart)
                {
                    // Start sets power 1 before intensity 100; stop sets power 0 and then
                    // intensity 0. DeviceBF must be set before Exec.
                    deviceBF.SetPower(1);
                    deviceBF.SetIntensity(100);
                }
                else
                {
                    deviceBF.SetPower(0);
                    deviceBF.SetIntensity(0);
                }
            }
            catch (Exception e)
            {
                throw e;
            }
            // Returns the shared ExecResult.OK; the index is not used.
            return base.Exec();
        }
    }
}
