/*
 * Drives the CSU's MS setting and its run and stop commands through DeviceXXX parameter calls on
 * channel 1, with PrimaryChar set to "CSU_". Only SetMS validates its input; SetMSPlus, Run and
 * Stop forward directly.
 */
using Welbetor.LS.ICM.Devices.DeviceInterface;
using Welbetor.LS.ICM.Devices.DevicesCommunication;

namespace Welbetor.LS.ICM.Devices.DeviceICM
{
    public class DeviceICMCSU : DeviceXXX, Welbetor.LS.ICM.Devices.DeviceInterface.ICSU
    {
        public DeviceICMCSU(RemoteDeviceSerial remoteDevice) : base(remoteDevice) { base.PrimaryChar = "CSU_"; }

        /// <summary>
        /// Inclusive bounds checked by SetMS: 1800 and 4000 are accepted, 1799 and 4001 are
        /// rejected.
        /// </summary>
        private const int MIN_MS = 1800;
        private const int MAX_MS = 4000;
        public int GetMS() { return GetParameter("MS", 1); }
        public void SetMS(int param)
        {
            // An out-of-range value throws before anything is sent, with a message carrying the
            // value and both bounds, e.g. 5000 gives value=5000, min=1800, max=4000.
            if (MIN_MS <= param && param <= MAX_MS) {
                SetParameter("MS", 1, param);
            } else {
                throw new System.ArgumentOutOfRangeException("不正な値です。 value=" + param.ToString() +
                    ", min=" + MIN_MS.ToString() + ", max=" + MAX_MS.ToString());
            }
        }
        /// <summary>
        /// Unlike SetMS, no bounds check is applied; the value goes to MS+ as given.
        /// </summary>
        public void SetMSPlus(int param) { SetParameter("MS+", 1, param); }
        public void Run() { SetParameter("MSRUN", 1); }
        public void Stop() { SetParameter("MSSTOP", 1); }

        public int GetUnitType() { throw new System.NotImplementedException(); }

        public int GetDiskType(int ch) { throw new System.NotImplementedException(); }
        public int GetDiskPos() { throw new System.NotImplementedException(); }
        public void SetDiskPos(int pos) { throw new System.NotImplementedException(); }
        public int GetDiskMove() { throw new System.NotImplementedException(); }
        public void SetDiskMove(int move) { throw new System.NotImplementedException(); }
        public void SetDiskMovePlus(int movePlus) { throw new System.NotImplementedException(); }
        public int GetSensor() { throw new System.NotImplementedException(); }
        public int GetCoff() { throw new System.NotImplementedException(); }
        public void SetCoff(int coff) { throw new System.NotImplementedException(); }
    }
}
