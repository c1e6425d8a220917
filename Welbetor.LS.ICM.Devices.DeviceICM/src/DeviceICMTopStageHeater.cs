/*
 * Controls a top stage heater through ITopStageHeater with the same parameter names as the cover
 * door class (POS, SPEED, MOVE, MOVE+, TEACHPOS, SENSOR, COFF), but every call is fixed to channel
 * 1, so the methods take only the value. Each method is one inherited GetParameter or SetParameter
 * call, with no checks, waits or caching.
 */
using Welbetor.LS.ICM.Devices.DevicesCommunication;
using Welbetor.LS.ICM.Devices.DeviceInterface.ICM;

namespace Welbetor.LS.ICM.Devices.DeviceICM
{
    public class DeviceICMTopStageHeater : DeviceXXX, ITopStageHeater
    {
        public DeviceICMTopStageHeater(RemoteDeviceSerial remoteDevice) : base(remoteDevice)
        {
            PrimaryChar = "TSH_";
        }

        public int GetPos()
        {
            return GetParameter("POS", 1);
        }

        public void SetPos(int pos)
        {
            SetParameter("POS", 1, pos);
        }

        public int GetSpeed()
        {
            return GetParameter("SPEED", 1);
        }

        public void SetSpeed(int speed)
        {
            SetParameter("SPEED", 1, speed);
        }

        public int GetMove()
        {
            return GetParameter("MOVE", 1);
        }

        public void SetMove(int move)
        {
            SetParameter("MOVE", 1, move);
        }

        /// <summary>
        /// MOVE+ can only be written here, as in the cover door class.
        /// </summary>
        public void SetMovePlus(int movePlus)
        {
            SetParameter("MOVE+", 1, movePlus);
        }

        public int GetTeachingPos()
        {
            return GetParameter("TEACHPOS", 1);
        }

        public void SetTeachingPos(int pos)
        {
            SetParameter("TEACHPOS", 1, pos);
        }

        public int GetSensor()
        {
            return GetParameter("SENSOR", 1);
        }

        public int GetCoff()
        {
            return GetParameter("COFF", 1);
        }

        public void SetCoff(int coff)
        {
            SetParameter("COFF", 1, coff);
        }
    }
}
