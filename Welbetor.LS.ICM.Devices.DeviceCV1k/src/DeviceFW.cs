/*
 * Exposes the filter wheel through IFilterWheel, mapping each getter and setter to an inherited
 * GetParameter or SetParameter call on channel 1 with a fixed command name. The FW_ prefix is
 * written to PrimaryChar only once, in the constructor, and no method here changes it. Every call
 * therefore relies on nothing else resetting that field on this instance.
 */
using Welbetor.LS.ICM.Devices.DevicesCommunication;
using Welbetor.LS.ICM.Devices.DeviceInterface;

namespace Welbetor.LS.ICM.Devices.DeviceCV1k
{
    public class DeviceFW : DeviceXXX, IFilterWheel
    {
        /// <summary>
        /// Starts false; the property below reads and writes it directly without touching the
        /// device.
        /// </summary>
        private bool isCachedFilterWheelPosition = false;
        public bool IsCachedFilterWheelPosition
        {
            get
            {
                return isCachedFilterWheelPosition;
            }
            set
            {
                isCachedFilterWheelPosition = value;
            }
        }

        public DeviceFW(RemoteDeviceSerial remoteDevice) : base(remoteDevice)
        {
            PrimaryChar = "FW_";
        }

        /// <summary>
        /// Unlike the beam combiner and CSU wrappers, the methods here do not reassign PrimaryChar
        /// before each call.
        /// </summary>
        public int GetPos()
        {
            return GetParameter("POS", 1);
        }

        public void SetPos(int param)
        {
            SetParameter("POS", 1, param);
        }

        public int GetSpeed()
        {
            return GetParameter("SPEED", 1);
        }

        public void SetSpeed(int param)
        {
            SetParameter("SPEED", 1, param);
        }

        /// <summary>
        /// The speed limits, acceleration and deceleration are separate commands, each read and
        /// written as an int on channel 1.
        /// </summary>
        public int GetSpeedMin()
        {
            return GetParameter("SPEEDMIN", 1);
        }

        public void SetSpeedMin(int param)
        {
            SetParameter("SPEEDMIN", 1, param);
        }

        public int GetSpeedMax()
        {
            return GetParameter("SPEEDMAX", 1);
        }

        public void SetSpeedMax(int param)
        {
            SetParameter("SPEEDMAX", 1, param);
        }

        public int GetAcceleration()
        {
            return GetParameter("ACCELERATION", 1);
        }

        public void SetAcceleration(int param)
        {
            SetParameter("ACCELERATION", 1, param);
        }

        public int GetDeceleration()
        {
            return GetParameter("DECELERATION", 1);
        }

        public void SetDeceleration(int param)
        {
            SetParameter("DECELERATION", 1, param);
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
