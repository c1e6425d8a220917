/*
 * Wraps filter-wheel position, speed, speed limits, acceleration, deceleration, sensor and COFF as
 * integer parameters on channel 1, with PrimaryChar set to "FW_". Every getter and setter forwards
 * one parameter unchanged, so callers own any validation.
 */
using Welbetor.LS.ICM.Devices.DeviceInterface;
using Welbetor.LS.ICM.Devices.DevicesCommunication;

namespace Welbetor.LS.ICM.Devices.DeviceICM
{
    public class DeviceICMFW : DeviceXXX, Welbetor.LS.ICM.Devices.DeviceInterface.IFilterWheel
    {
        public DeviceICMFW(RemoteDeviceSerial remoteDevice) : base(remoteDevice) { base.PrimaryChar = "FW_"; }

        /// <summary>
        /// Plain flag, false until a caller sets it; GetPos queries POS on every call regardless of
        /// its value.
        /// </summary>
        private bool isCachedFilterWheelPosition = false;
        public bool IsCachedFilterWheelPosition { get { return isCachedFilterWheelPosition; } set { isCachedFilterWheelPosition = value; } }

        public int GetPos() { return GetParameter("POS", 1); }
        /// <summary>
        /// The position goes straight to POS with no range check here.
        /// </summary>
        public void SetPos(int param) { SetParameter("POS", 1, param); }
        public int GetSpeed() { return GetParameter("SPEED", 1); }
        public void SetSpeed(int param) { SetParameter("SPEED", 1, param); }
        public int GetSpeedMin() { return GetParameter("SPEEDMIN", 1); }
        public void SetSpeedMin(int param) { SetParameter("SPEEDMIN", 1, param); }
        public int GetSpeedMax() { return GetParameter("SPEEDMAX", 1); }
        public void SetSpeedMax(int param) { SetParameter("SPEEDMAX", 1, param); }
        public int GetAcceleration() { return GetParameter("ACCELERATION", 1); }
        public void SetAcceleration(int param) { SetParameter("ACCELERATION", 1, param); }
        public int GetDeceleration() { return GetParameter("DECELERATION", 1); }
        public void SetDeceleration(int param) { SetParameter("DECELERATION", 1, param); }
        public int GetSensor() { return GetParameter("SENSOR", 1); }
        public int GetCoff() { return GetParameter("COFF", 1); }
        public void SetCoff(int param) { SetParameter("COFF", 1, param); }
    }
}
