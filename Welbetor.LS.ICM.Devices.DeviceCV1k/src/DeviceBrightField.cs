/*
 * Drives the bright-field light and its iris behind IBrightField, each method calling the
 * inherited GetParameter or SetParameter with a fixed command name on channel 1. Lamp commands use
 * the BF_ prefix and iris commands use BFIRIS_. Both live in the one PrimaryChar field, so each
 * method sets the prefix it needs before calling, and the methods can be called in any order.
 */
using Welbetor.LS.ICM.Devices.DevicesCommunication;
using Welbetor.LS.ICM.Devices.DeviceInterface;

namespace Welbetor.LS.ICM.Devices.DeviceCV1k
{
    public class DeviceBrightField : DeviceXXX, IBrightField
    {
        public DeviceBrightField(RemoteDeviceSerial remoteDevice) : base(remoteDevice)
        {
            PrimaryChar = "BF_";
        }

        public int GetPower()
        {
            PrimaryChar = "BF_";
            return GetParameter("POWER", 1);
        }

        public void SetPower(int param)
        {
            PrimaryChar = "BF_";
            SetParameter("POWER", 1, param);
        }

        public int GetIntensity()
        {
            PrimaryChar = "BF_";
            return GetParameter("INTENSITY", 1);
        }

        public void SetIntensity(int param)
        {
            PrimaryChar = "BF_";
            SetParameter("INTENSITY", 1, param);
        }

        public int GetISValid()
        {
            PrimaryChar = "BF_";
            return GetParameter("ISVALID", 1);
        }

        /// <summary>
        /// From here on the iris commands switch PrimaryChar to BFIRIS_; the lamp methods above
        /// restore BF_ for themselves.
        /// </summary>
        public int GetPos()
        {
            PrimaryChar = "BFIRIS_";
            return GetParameter("POS", 1);
        }

        public void SetPos(int param)
        {
            PrimaryChar = "BFIRIS_";
            SetParameter("POS", 1, param);
        }

        public int GetMove()
        {
            PrimaryChar = "BFIRIS_";
            return GetParameter("MOVE", 1);
        }

        public void SetMove(int param)
        {
            PrimaryChar = "BFIRIS_";
            SetParameter("MOVE", 1, param);
        }

        /// <summary>
        /// MOVE+ is sent as its own command name next to MOVE, with the value passed through
        /// unchanged.
        /// </summary>
        public void SetMovePlus(int param)
        {
            PrimaryChar = "BFIRIS_";
            SetParameter("MOVE+", 1, param);
        }

        public int GetSensor()
        {
            PrimaryChar = "BFIRIS_";
            return GetParameter("SENSOR", 1);
        }

        public int GetCoff()
        {
            PrimaryChar = "BFIRIS_";
            return GetParameter("COFF", 1);
        }

        public void SetCoff(int param)
        {
            PrimaryChar = "BFIRIS_";
            SetParameter("COFF", 1, param);
        }
    }
}
