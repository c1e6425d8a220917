/*
 * Controls the CSU unit and its disk behind ICSU through the inherited GetParameter and
 * SetParameter calls, always on channel 1. Motor, unit and disk-type commands use the CSU_ prefix,
 * while disk position, move, sensor and COFF use CSUDISK_. Each method writes its prefix to the
 * shared PrimaryChar field before the call, so the result does not depend on which method ran
 * last.
 */
using Welbetor.LS.ICM.Devices.DevicesCommunication;
using Welbetor.LS.ICM.Devices.DeviceInterface;

namespace Welbetor.LS.ICM.Devices.DeviceCV1k
{
    public class DeviceCSU : DeviceXXX, ICSU
    {
        public DeviceCSU(RemoteDeviceSerial remoteDevice) : base(remoteDevice)
        {
            PrimaryChar = "CSU_";
        }

        public int GetMS()
        {
            PrimaryChar = "CSU_";
            return GetParameter("MS", 1);
        }

        public void SetMS(int param)
        {
            PrimaryChar = "CSU_";
            SetParameter("MS", 1, param);
        }

        /// <summary>
        /// MS+ is sent as its own command beside MS, with the value passed through unchanged.
        /// </summary>
        public void SetMSPlus(int param)
        {
            PrimaryChar = "CSU_";
            SetParameter("MS+", 1, param);
        }

        public int GetUnitType()
        {
            PrimaryChar = "CSU_";
            return GetParameter("UNITTYPE", 1);
        }

        public int GetDiskType(int ch)
        {
            PrimaryChar = "CSU_";
            return GetParameter("DISKTYPE", 1);
        }

        /// <summary>
        /// Run and Stop send MSRUN and MSSTOP through the SetParameter form that takes only a
        /// channel and no value.
        /// </summary>
        public void Run()
        {
            PrimaryChar = "CSU_";
            SetParameter("MSRUN", 1);
        }

        public void Stop()
        {
            PrimaryChar = "CSU_";
            SetParameter("MSSTOP", 1);
        }

        /// <summary>
        /// The disk methods switch PrimaryChar to CSUDISK_; the CSU_ methods above set it back
        /// themselves.
        /// </summary>
        public int GetDiskPos()
        {
            PrimaryChar = "CSUDISK_";
            return GetParameter("POS", 1);
        }

        public void SetDiskPos(int param)
        {
            PrimaryChar = "CSUDISK_";
            SetParameter("POS", 1, param);
        }

        public int GetDiskMove()
        {
            PrimaryChar = "CSUDISK_";
            return GetParameter("MOVE", 1);
        }

        public void SetDiskMove(int param)
        {
            PrimaryChar = "CSUDISK_";
            SetParameter("MOVE", 1, param);
        }

        public void SetDiskMovePlus(int param)
        {
            PrimaryChar = "CSUDISK_";
            SetParameter("MOVE+", 1, param);
        }

        public int GetSensor()
        {
            PrimaryChar = "CSUDISK_";
            return GetParameter("SENSOR", 1);
        }

        public int GetCoff()
        {
            PrimaryChar = "CSUDISK_";
            return GetParameter("COFF", 1);
        }

        public void SetCoff(int param)
        {
            PrimaryChar = "CSUDISK_";
            SetParameter("COFF", 1, param);
        }
    }
}
