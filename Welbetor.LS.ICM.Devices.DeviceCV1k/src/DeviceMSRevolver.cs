/*
 * Drives the revolver behind IMSRevolver by sending fixed command names to the inherited
 * GetParameter and SetParameter on channel 1. The MSREV_ prefix is set once in the constructor and
 * no method changes it.
 */
using Welbetor.LS.ICM.Devices.DevicesCommunication;
using Welbetor.LS.ICM.Devices.DeviceInterface;

namespace Welbetor.LS.ICM.Devices.DeviceCV1k
{
    public class DeviceMSRevolver : DeviceXXX, IMSRevolver
    {
        public DeviceMSRevolver(RemoteDeviceSerial remoteDevice) : base(remoteDevice)
        {
            PrimaryChar = "MSREV_";
        }

        /// <summary>
        /// The revolver has a single channel, so callers pass no channel and 1 is always sent.
        /// </summary>
        public int GetPos()
        {
            return GetParameter("POS", 1);
        }

        public void SetPos(int param)
        {
            SetParameter("POS", 1, param);
        }

        public int GetMove()
        {
            return GetParameter("MOVE", 1);
        }

        public void SetMove(int param)
        {
            SetParameter("MOVE", 1, param);
        }

        /// <summary>
        /// MOVE+ is sent as its own command beside MOVE, with the value passed through unchanged.
        /// </summary>
        public void SetMovePlus(int param)
        {
            SetParameter("MOVE+", 1, param);
        }

        public int GetSpeed()
        {
            return GetParameter("SPEED", 1);
        }

        public void SetSpeed(int param)
        {
            SetParameter("SPEED", 1, param);
        }

        public int GetSensor()
        {
            return GetParameter("SENSOR", 1);
        }

        public int GetCoff()
        {
            return GetParameter("COFF", 1);
        }

        public void SetCoff(int param)
        {
            SetParameter("COFF", 1, param);
        }
    }
}
