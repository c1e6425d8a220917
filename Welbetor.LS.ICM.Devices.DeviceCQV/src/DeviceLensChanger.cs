/*
 * Commands a lens changer over the serial link passed to the constructor, through MiscDeviceBase's
 * get and set helpers. Position, move, speed, sensor, coefficient and teach commands all address
 * channel 1 and exchange plain integers. Objective type and lens offset commands instead use the
 * lens number or objective type as the first argument. ReadObjType sends a READ set command and
 * returns nothing, while GetObjType queries the type for one lens at a time.
 */
using Welbetor.LS.ICM.Devices.DevicesCommunication;
using Welbetor.LS.ICM.Devices.DeviceInterface;

namespace Welbetor.LS.ICM.Devices.DeviceCQV 
{
    public class DeviceLensChanger : MiscDeviceBase, IMSRevolver, IRevolver
    {
        #region Constant
        #endregion

        #region Properties        

        protected override string DeviceID => "LC_";

        #endregion

        #region Constuctors            

        public DeviceLensChanger(RemoteDeviceSerial remoteDevice) : base(remoteDevice)
        {

        }

        #endregion

        #region Private methods

        #endregion


        #region IDeviceLensChanger members

        public int GetPos()
        {
            var combinedCmd = CombineGetCommandStr("POS", 1);
            return GetParameter(combinedCmd);
        }

        public void SetPos(int param)
        {
            var combinedCmd = CombineSetCommandStr("POS", 1, param);
            SetParameter(combinedCmd);
        }

        public int GetMove()
        {
            var combinedCmd = CombineGetCommandStr("MOVE", 1);
            return GetParameter(combinedCmd);
        }

        public void SetMove(int param)
        {
            var combinedCmd = CombineSetCommandStr("MOVE", 1, param);
            SetParameter(combinedCmd);
        }
        public void SetMovePlus(int param)
        {
            var combinedCmd = CombineSetCommandStr("MOVE+", 1, param);
            SetParameter(combinedCmd);
        }

        public int GetSpeed()
        {
            var combinedCmd = CombineGetCommandStr("SPEED", 1);
            return GetParameter(combinedCmd);
        }

        /// <summary>
        /// Speed is a raw int here, unlike the MotorSpeed enum used by the motor devices.
        /// </summary>
        public void SetSpeed(int param)
        {
            var combinedCmd = CombineSetCommandStr("SPEED", 1, param);
            SetParameter(combinedCmd);
        }

        /// <summary>
        /// GetSensor GetCoff
        /// </summary> 
        /// <returns>Original sensor value read by sensor</returns> 
        public int GetSensor()
        {
            // The sensor value comes back as a single integer, unlike the string list returned by
            // the motor devices' GetSensor.
            var combinedCmd = CombineGetCommandStr("SENSOR", 1);
            return GetParameter(combinedCmd);
        }

        public int GetCoff()
        {
            var combinedCmd = CombineGetCommandStr("COFF", 1);
            return GetParameter(combinedCmd);
        }

        public void SetCoff(int param)
        {
            var combinedCmd = CombineSetCommandStr("COFF", 1, param);
            SetParameter(combinedCmd);
        }

        public int GetTeachPos()
        {
            var combinedCmd = CombineGetCommandStr("TEACHPOS", 1);
            return GetParameter(combinedCmd);
        }

        public void SetTeachPos(int pos)
        {
            var combinedCmd = CombineSetCommandStr("TEACHPOS", 1, pos);
            SetParameter(combinedCmd);
        }

        public ObjType GetObjType(int lens)
        {
            var combinedCmd = CombineGetCommandStr("OBJTYPE", lens);
            // The integer reply is cast to ObjType without a range check.
            return (ObjType)GetParameter(combinedCmd);
        }
        public void ReadObjType()
        {
            // Issued as a set command with channel 1 and no value, unlike the queries in this
            // class.
            var combinedCmd = CombineSetCommandStr("READ", 1);
            SetParameter(combinedCmd);
        }        

        /// <summary>
        /// Gets the offset pulse for Lens.
        /// </summary>
        public int GetObjLensOffset(ObjType id, ObjOffset offset)
        {
            // Both enums are sent as integers, objective type first and offset kind second; the
            // setter adds offsetPulse as a third argument.
            var combinedCmd = CombineGetCommandStr("OBJOFFSET", (int)id, (int)offset);
            return GetParameter(combinedCmd);
        }

        /// <summary>
        /// Sets the offset pulse for Lens.
        /// </summary>
        public void SetObjLensOffset(ObjType id, ObjOffset offset, int offsetPulse)
        {
            var combinedCmd = CombineSetCommandStr("OBJOFFSET", (int)id, (int)offset, offsetPulse);
            SetParameter(combinedCmd);
        }       
        #endregion

    }
}
