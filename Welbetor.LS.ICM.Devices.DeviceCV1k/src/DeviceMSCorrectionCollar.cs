/*
 * Drives the correction collar behind IMSCorrectionCollar, forwarding the caller's channel and
 * value to the inherited GetParameter and SetParameter with a fixed command name per method. The
 * MSCC_ prefix is set once in the constructor and never reassigned, so every command on this
 * instance goes out with it. All values are read and written as int.
 */
using Welbetor.LS.ICM.Devices.DevicesCommunication;
using Welbetor.LS.ICM.Devices.DeviceInterface;

namespace Welbetor.LS.ICM.Devices.DeviceCV1k
{
    public class DeviceMSCorrectionCollar : DeviceXXX, IMSCorrectionCollar
    {
        public DeviceMSCorrectionCollar(RemoteDeviceSerial remoteDevice) : base(remoteDevice)
        {
            PrimaryChar = "MSCC_";
        }

        /// <summary>
        /// The channel is forwarded exactly as given; this class performs no range check on it.
        /// </summary>
        public int GetPos(int ch)
        {
            return GetParameter("POS", ch);
        }

        public void SetPos(int ch, int param)
        {
            SetParameter("POS", ch, param);
        }

        public int GetMove(int ch)
        {
            return GetParameter("MOVE", ch);
        }

        public void SetMove(int ch, int param)
        {
            SetParameter("MOVE", ch, param);
        }

        /// <summary>
        /// MOVE+ is a command distinct from MOVE; both take the channel and value straight through.
        /// </summary>
        public void SetMovePlus(int ch, int param)
        {
            SetParameter("MOVE+", ch, param);
        }

        /// <summary>
        /// SPEED, SPEEDMIN, SPEEDMAX, ACCELERATION and DECELERATION form get and set pairs that
        /// differ only in the command name.
        /// </summary>
        public int GetSpeed(int ch)
        {
            return GetParameter("SPEED", ch);
        }

        public void SetSpeed(int ch, int param)
        {
            SetParameter("SPEED", ch, param);
        }

        public int GetSpeedMin(int ch)
        {
            return GetParameter("SPEEDMIN", ch);
        }

        public void SetSpeedMin(int ch, int param)
        {
            SetParameter("SPEEDMIN", ch, param);
        }

        public int GetSpeedMax(int ch)
        {
            return GetParameter("SPEEDMAX", ch);
        }

        public void SetSpeedMax(int ch, int param)
        {
            SetParameter("SPEEDMAX", ch, param);
        }

        public int GetAcceleration(int ch)
        {
            return GetParameter("ACCELERATION", ch);
        }

        public void SetAcceleration(int ch, int param)
        {
            SetParameter("ACCELERATION", ch, param);
        }

        public int GetDeceleration(int ch)
        {
            return GetParameter("DECELERATION", ch);
        }

        public void SetDeceleration(int ch, int param)
        {
            SetParameter("DECELERATION", ch, param);
        }

        public int GetSensor(int ch)
        {
            return GetParameter("SENSOR", ch);
        }

        /// <summary>
        /// COFF is read and written per channel in the same way as the motion settings.
        /// </summary>
        public int GetCoff(int ch)
        {
            return GetParameter("COFF", ch);
        }

        public void SetCoff(int ch, int param)
        {
            SetParameter("COFF", ch, param);
        }
    }
}
