/*
 * Wraps the beam combiner behind IBeam. Each getter or setter becomes an inherited GetParameter or
 * SetParameter call with a fixed command name and the caller's channel. Two command prefixes share
 * the single PrimaryChar field. BC_ covers shutter, power, intensity, monitor, validity,
 * wavelength and laser enhancement, and BCND_ covers position, move, sensor and COFF. PrimaryChar
 * is instance state and the last call may have left the other prefix in it, so every device call
 * first assigns the prefix it needs.
 */
using Welbetor.LS.ICM.Devices.DevicesCommunication;
using Welbetor.LS.ICM.Devices.DeviceInterface;

namespace Welbetor.LS.ICM.Devices.DeviceCV1k
{
    public class DeviceBeamCombiner : DeviceXXX, IBeam
    {
        /// <summary>
        /// Starts with the BC_ prefix, but no method below depends on this initial value, because
        /// each one sets its own.
        /// </summary>
        public DeviceBeamCombiner(RemoteDeviceSerial remoteDevice) : base(remoteDevice)
        {
            PrimaryChar = "BC_";
        }


        public int GetSH(int ch)
        {
            PrimaryChar = "BC_";
            return GetParameter("SH", ch);
        }

        public void SetSH(int ch, int param)
        {
            PrimaryChar = "BC_";
            SetParameter("SH", ch, param);
        }

        /// <summary>
        /// Reads the shutter delay ("SHDELAY") and parses the reply as a float.
        /// </summary>
        public float GetSHDelay(int ch)
        {
            PrimaryChar = "BC_";
            return GetParameterFloat("SHDELAY", ch);
        }

        /// <summary>
        /// Writes the shutter delay ("SHDELAY"), sending a float.
        /// </summary>
        public void SetSHDelay(int ch, float param)
        {
            PrimaryChar = "BC_";
            SetParameter("SHDELAY", ch, param);
        }

        public int GetPower(int ch)
        {
            PrimaryChar = "BC_";
            return GetParameter("POWER", ch);
        }

        public void SetPower(int ch, int param)
        {
            PrimaryChar = "BC_";
            SetParameter("POWER", ch, param);
        }

        public float GetIntensity(int ch)
        {
            PrimaryChar = "BC_";
            return GetParameterFloat("INTENSITY", ch);
        }

        public void SetIntensity(int ch, float param)
        {
            PrimaryChar = "BC_";
            SetParameter("INTENSITY", ch, param);
        }

        public int GetMonitor(int ch)
        {
            PrimaryChar = "BC_";
            return GetParameter("MONITOR", ch);
        }

        public int GetISValid(int ch)
        {
            PrimaryChar = "BC_";
            return GetParameter("ISVALID", ch);
        }

        public int GetWlength(int ch)
        {
            PrimaryChar = "BC_";
            return GetParameter("WLENGTH", ch);
        }

        /// <summary>
        /// GetPos and the other BCND_ methods switch PrimaryChar away from BC_, so any later BC_
        /// call has to set it back, as each one here does.
        /// </summary>
        public int GetPos(int ch)
        {
            PrimaryChar = "BCND_";
            return GetParameter("POS", ch);
        }

        /// <summary>
        /// Clamps the position to the range 1 to 100 before sending it as a float: 0.5 becomes 1,
        /// 150 becomes 100 and 42.5 is sent as is. A NaN fails both comparisons and passes through
        /// unchanged.
        /// </summary>
        public void SetPos(int ch, float param)
        {
            PrimaryChar = "BCND_";
            if (param < 1)
            {
                param = 1;
            }
            else if (param > 100)
            {
                param = 100;
            }
            SetParameter("POS", ch, param);
        }

        public int GetMove(int ch)
        {
            PrimaryChar = "BCND_";
            return GetParameter("MOVE", ch);
        }

        public void SetMove(int ch, int param)
        {
            PrimaryChar = "BCND_";
            SetParameter("MOVE", ch, param);
        }

        public void SetMovePlus(int ch, int param)
        {
            PrimaryChar = "BCND_";
            SetParameter("MOVE+", ch, param);
        }

        public int GetSensor(int ch)
        {
            PrimaryChar = "BCND_";
            return GetParameter("SENSOR", ch);
        }

        public int GetCoff(int ch)
        {
            PrimaryChar = "BCND_";
            return GetParameter("COFF", ch);
        }

        public void SetCoff(int ch, int param)
        {
            PrimaryChar = "BCND_";
            SetParameter("COFF", ch, param);
        }

        /// <summary>
        /// Allows power-off in every case without querying the device.
        /// </summary>
        public bool CanSetPowerOFF()
        {
            return true;
        }

        /// <summary>
        /// Reports no alarm and a stable state for any channel without talking to the device,
        /// overwriting whatever values the caller passed in.
        /// </summary>
        public void Check(int ch, ref bool isAlarm, ref bool isStable)
        {
            isAlarm = false;
            isStable = true;
        }

        /// <summary>
        /// Laser enhancement on (1) or off (0); the same BC_ENHANCELASER command on channel 1 as
        /// the CQV and ICM beam combiners send.
        /// </summary>
        public void SetLaserEnhancement(int param)
        {
            PrimaryChar = "BC_";
            SetParameter("ENHANCELASER", 1, param);
        }
    }
}
