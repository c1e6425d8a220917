/*
 * Drives a cover door through ICoverDoor by passing the caller's channel and value straight to the
 * inherited GetParameter or SetParameter, one call per method, with no checks or caching.
 * Position, speed, move, teaching position and COFF have get or set calls, and the sensor is
 * read-only.
 */
using Welbetor.LS.ICM.Devices.DevicesCommunication;
using Welbetor.LS.ICM.Devices.DeviceInterface;

namespace Welbetor.LS.ICM.Devices.DeviceICM
{
    public class DeviceICMCoverDoor : DeviceXXX, ICoverDoor
    {
        /// <summary>
        /// The methods take plain ints, so this enum only names a value a caller can cast:
        /// (int)Channel.CH1 is 1.
        /// </summary>
        public enum Channel
        {
            CH1 = 1
        }

        /// <summary>
        /// Origin 0, Close 1 and Open 2 are the numbers a caller would pass to SetPos after
        /// casting.
        /// </summary>
        public enum DoorPosition
        {
            Origin = 0,
            Close = 1,
            Open = 2
        }

        public DeviceICMCoverDoor(RemoteDeviceSerial remoteDevice) : base(remoteDevice)
        {
            PrimaryChar = "CD_";
        }

        public int GetPos(int ch)
        {
            return GetParameter("POS", ch);
        }

        public void SetPos(int ch, int pos)
        {
            SetParameter("POS", ch, pos);
        }

        public int GetSpeed(int ch)
        {
            return GetParameter("SPEED", ch);
        }

        public void SetSpeed(int ch, int speed)
        {
            SetParameter("SPEED", ch, speed);
        }

        public int GetMove(int ch)
        {
            return GetParameter("MOVE", ch);
        }

        public void SetMove(int ch, int move)
        {
            SetParameter("MOVE", ch, move);
        }

        /// <summary>
        /// Sends MOVE+ rather than MOVE and has no matching getter.
        /// </summary>
        public void SetMovePlus(int ch, int movePlus)
        {
            SetParameter("MOVE+", ch, movePlus);
        }

        public int GetTeachingPos(int ch)
        {
            return GetParameter("TEACHPOS", ch);
        }

        public void SetTeachingPos(int ch, int pos)
        {
            SetParameter("TEACHPOS", ch, pos);
        }

        public int GetSensor(int ch)
        {
            return GetParameter("SENSOR", ch);
        }

        public int GetCoff(int ch)
        {
            return GetParameter("COFF", ch);
        }

        public void SetCoff(int ch, int coff)
        {
            SetParameter("COFF", ch, coff);
        }
    }
}
