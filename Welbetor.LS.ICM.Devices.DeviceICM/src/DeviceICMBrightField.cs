/*
 * Exposes bright-field power and intensity as plain integer reads and writes of POWER and
 * INTENSITY on channel 1, after the constructor sets PrimaryChar to "BF_". Values pass through
 * without range checks here, so any limits are left to the code behind GetParameter and
 * SetParameter.
 */
using Welbetor.LS.ICM.Devices.DeviceInterface;
using Welbetor.LS.ICM.Devices.DevicesCommunication;

namespace Welbetor.LS.ICM.Devices.DeviceICM
{
    public class DeviceICMBrightField : DeviceXXX, Welbetor.LS.ICM.Devices.DeviceInterface.IBrightField
    {
        public DeviceICMBrightField(RemoteDeviceSerial remoteDevice) : base(remoteDevice) { base.PrimaryChar = "BF_"; }

        /// <summary>
        /// No channel argument is taken; every call in this class addresses channel 1.
        /// </summary>
        public int GetPower()         { return GetParameter("POWER", 1); }
        public void SetPower(int param) { SetParameter("POWER", 1, param); }

        public int GetIntensity() { return GetParameter("INTENSITY", 1); }
        public void SetIntensity(int param) { SetParameter("INTENSITY", 1, param); }

        public void SetPos(int pos) { throw new System.NotImplementedException(); }

        public int GetMove() { throw new System.NotImplementedException(); }
        public void SetMove(int move) { throw new System.NotImplementedException(); }

        public void SetMovePlus(int movePlus) { throw new System.NotImplementedException(); }

        public int GetCoff() { throw new System.NotImplementedException(); }
        public void SetCoff(int coff) { throw new System.NotImplementedException(); }

        public int GetSensor() { throw new System.NotImplementedException(); }
    }
}
