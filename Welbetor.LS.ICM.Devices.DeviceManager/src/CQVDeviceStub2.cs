/*
 * Keeps CO2 control state in memory, so each CO2, MFC and pump getter returns whatever its setter
 * last stored, and zero before any set. GetCurrentCo2 reports the stored target, so the reading
 * matches the target immediately.
 */
using Welbetor.LS.ICM.Devices.DeviceInterface;

namespace Welbetor.LS.ICM.Devices.DeviceManager
{
    public class CQVDeviceStub2 : DeviceStub, Welbetor.LS.ICM.Devices.DeviceInterface.CV1K.IStageIncubator
    {

        int co2controlOn;
        float co2;
        int mfc;
        int pump;


        #region IStageIncubator メンバ

        public int GetCo2ControlOn()
        {
            return co2controlOn;
        }
        public void SetCo2ControlOn(int control)
        {
            co2controlOn = control;
        }
        public float GetCo2Target()
        {
            return co2;
        }
        public void SetCo2Target(float co2)
        {
            this.co2 = co2;
        }

        public int GetMFCTarget()
        {
            return mfc;
        }
        public void SetMFCTarget(int value)
        {
            mfc = value;
        }
        public int GetPumpOn()
        {
            return pump;
        }
        public void SetPumpOn(int pump)
        {
            this.pump = pump;
        }
        /// <summary>
        /// Reads the same field as GetCo2Target; there is no separate measured value.
        /// </summary>
        public float GetCurrentCo2()
        {
            return co2;
        }
        #endregion
    }
}
