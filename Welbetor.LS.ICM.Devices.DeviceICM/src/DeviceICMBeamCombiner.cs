/*
 * Maps beam-combiner operations onto named parameter reads and writes inherited from DeviceXXX,
 * after the constructor sets PrimaryChar to "BC_". Per-channel calls pass the caller's ch through
 * unchanged, while power, interlock and laser enhancement always address channel 1. SetIntensity
 * and Check are the only members that combine or interpret values rather than forward a single
 * parameter.
 */
using System.Collections.Generic;
using Welbetor.LS.ICM.Devices.DeviceInterface;
using Welbetor.LS.ICM.Devices.DevicesCommunication;

namespace Welbetor.LS.ICM.Devices.DeviceICM
{
    public class DeviceICMBeamCombiner : DeviceXXX, Welbetor.LS.ICM.Devices.DeviceInterface.IBeam
    {
        public DeviceICMBeamCombiner(RemoteDeviceSerial remoteDevice) : base(remoteDevice) { base.PrimaryChar = "BC_"; }
        public int GetSH(int ch) { return GetParameter("SH", ch); }
        public void SetSH(int ch, int param) { }

        public float GetSHDelay(int ch) { return GetParameterFloat("SHDELAY", ch); }
        public void SetSHDelay(int ch, float param) { SetParameter("SHDELAY", ch, param); }

        /// <summary>
        /// The ch argument is ignored; power is one setting, read from POWER on channel 1 through
        /// GetMainPower.
        /// </summary>
        public int GetPower(int ch) { return GetMainPower(); }
        /// <summary>
        /// A request of 0 is forwarded only when CanSetPowerOFF returns true, and it returns false,
        /// so SetPower(ch, 0) sends nothing while any non-zero value reaches POWER on channel 1.
        /// </summary>
        public void SetPower(int ch, int param) { if (param != 0 || CanSetPowerOFF()) { SetMainPower(param); } }

        public float GetIntensity(int ch) { return GetParameterFloat("INTENSITY", ch); }
        public void SetIntensity(int ch, float param)
        {
            // For a positive value INTENSITY is written before SH is set to 1; for zero or a
            // negative value SH is cleared to 0 before INTENSITY is written, so within this method
            // SH goes to 1 only after a positive intensity has been sent.
            if (0 < param) { SetParameter("INTENSITY", ch, param); SetParameter("SH", ch, 1); }
            else { SetParameter("SH", ch, 0); SetParameter("INTENSITY", ch, param); }
        }

        public int GetMonitor(int ch) { return GetParameter("MONITOR", ch); }
        public int GetISValid(int ch) { return GetParameter("ISVALID", ch); }
        public int GetWlength(int ch) { return GetParameter("WLENGTH", ch); }

        public int GetPos(int ch) { throw new System.NotImplementedException(); }
        public void SetPos(int ch, float param) { throw new System.NotImplementedException(); }
        public int GetMove(int ch) { throw new System.NotImplementedException(); }
        public void SetMove(int ch, int param) { throw new System.NotImplementedException(); }
        public void SetMovePlus(int ch, int param) { throw new System.NotImplementedException(); }
        public int GetSensor(int ch) { throw new System.NotImplementedException(); }
        public int GetCoff(int ch) { throw new System.NotImplementedException(); }
        public void SetCoff(int ch, int param) { throw new System.NotImplementedException(); }

        public int GetInterLock() { return GetParameter("INTERLOCK", 1); }

        public void SetLaserType(int ch, int param) { SetParameter("LASERTYPE", ch, param); }
        public int GetLaserType(int ch) { return GetParameter("LASERTYPE", ch); }
        public void SetLaserSn(int ch, string param) { SetParameter("LASERSN", ch, param); }
        public string GetLaserSn(int ch) { return GetParameterString("LASERSN", ch); }
        public void SetLaserThreshH(int ch, int param) { SetParameter("LASERTHRESHH", ch, param); }
        public int GetLaserThreshH(int ch) { return GetParameter("LASERTHRESHH", ch); }
        public void SetLaserThreshL(int ch, int param) { SetParameter("LASERTHRESHL", ch, param); }
        public int GetLaserThreshL(int ch) { return GetParameter("LASERTHRESHL", ch); }

        private int GetMainPower() { return GetParameter("POWER", 1); }
        private void SetMainPower(int param) { SetParameter("POWER", 1, param); }
        public bool CanSetPowerOFF() { return false; }

        public void Check(int ch, ref bool isAlarm, ref bool isStable)
        {
            // The reply must have at least two entries, or the indexing below throws
            // ArgumentOutOfRangeException. Each flag is true only on an exact match, so "ALARM:0",
            // an added space or different letter case all give false.
            List<string> ret = GetParameterStringList("CHECK", ch);
            isAlarm  = (ret[0] == "ALARM:1")  ? true : false;
            isStable = (ret[1] == "STABLE:1") ? true : false;
        }

        public void SetLaserEnhancement(int param) { SetParameter("ENHANCELASER", 1, param); }
    }
}
