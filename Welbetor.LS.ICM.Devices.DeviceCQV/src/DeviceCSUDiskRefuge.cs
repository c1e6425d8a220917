/*
 * Drives one motor axis over the serial link passed to the constructor, with BoardID and AxisCh
 * overridden for this axis in MotorDeviceBase. Each method, directly or through an int overload,
 * builds a get or set command from a keyword and integer arguments and sends it. Getters return
 * the integer reply as is, as a string list, or cast to an enum, and every setter except
 * SetPosition discards the success flag. A session-only position cache lets SetPosition skip a
 * write the device already matches: a successful SetPosition or any GetPosition fills it, and MOVE
 * or MOVE+ clears it.
 */
using System.Collections.Generic;
using Welbetor.LS.ICM.Devices.DevicesCommunication;
using Welbetor.LS.ICM.Devices.DeviceInterface;
using Welbetor.LS.ICM.Devices.DeviceInterface.CQV;

namespace Welbetor.LS.ICM.Devices.DeviceCQV
{
    public class DeviceCSUDiskRefuge : MotorDeviceBase, ICSUDiskRefuge
    {
        #region Properties

        /// <summary>
        /// Board and axis numbers are fixed per class; DeviceSampleLifter uses the same axis number
        /// on a different board.
        /// </summary>
        protected override int BoardID => 0x07;
        protected override int AxisCh => 0x02;
        /// <summary>
        /// NOT Device Last Setting State !!! Only session Stack !!!!!
        /// </summary>
        private CSUDiskRefugePosition? CachedPosition { get; set; }
        #endregion

        public DeviceCSUDiskRefuge(RemoteDeviceSerial remote) : base(remote)
        {
        }

        public void SetPosition(int posNumber)
        {
            // Casting an int to an enum does not check that it names a defined member, so any
            // number reaches the device unchanged.
            var enumVar = (CSUDiskRefugePosition)posNumber;
            SetPosition(enumVar);
        }

        public void SetPosition(CSUDiskRefugePosition posEnum)
        {
            // Skips the serial round trip when the cache already holds this position. A null cache
            // never equals a value, so after construction or a MOVE the command is sent. Example:
            // SetPosition(X) succeeds, and a second SetPosition(X) then returns at once without
            // sending.
            if (CachedPosition == posEnum)
            {
                return;
            }
            var combinedCmd = CombineSetCommandStr("POS", (int)posEnum);
            // The cache is updated only on success, so a failed write leaves the previous cached
            // value in place.
            var success = SetParameter(combinedCmd);
            if(success)
                 CachedPosition = posEnum;
        }

        public CSUDiskRefugePosition GetPosition()
        {
            var combinedCmd = CombineGetCommandStr("POS");
            // The reading overwrites the cache, so a later SetPosition with the same position
            // skips the write.
            var iPos = GetParameter(combinedCmd);
            var stdata = (CSUDiskRefugePosition)iPos ;
            // caching 
            CachedPosition = (CSUDiskRefugePosition)iPos;
            return stdata;
        }

        public void SetSpeed(MotorSpeed speed)
        {
            var combinedCmd = CombineSetCommandStr("SPEED", (int)speed);
            // Speed and the other settings leave the cache alone; only POS, MOVE and MOVE+ writes
            // affect it.
            _ = SetParameter(combinedCmd);
        }

        public MotorSpeed GetSpeed()
        {
            var combinedCmd = CombineGetCommandStr("SPEED");
            return (MotorSpeed)GetParameter(combinedCmd);
        }

        public void SetMove(int absPulse)
        {
            // An absolute move leaves the cached position unknown.
            CachedPosition = null;
            var combinedCmd = CombineSetCommandStr("MOVE", absPulse);
            _ = SetParameter(combinedCmd);
        }

        public void SetMovePlus(int relativePulse)
        {
            // A relative move leaves the cached position unknown as well.
            CachedPosition = null;
            var combinedCmd = CombineSetCommandStr("MOVE+", relativePulse);
            _ = SetParameter(combinedCmd);
        }

        public int GetMove()
        {
            var combinedCmd = CombineGetCommandStr("MOVE");
            return GetParameter(combinedCmd);
        }

        public void SetCoff(MotorCoff coff)
        {
            var combinedCmd = CombineSetCommandStr("COFF", (int)coff);
            _ = SetParameter(combinedCmd);
        }

        public MotorCoff GetCoff()
        {
            var combinedCmd = CombineGetCommandStr("COFF");
            return (MotorCoff)GetParameter(combinedCmd);
        }

        public void SetTeachPos(CSUDiskRefugePosition posEnum)
        {
            var combinedCmd = CombineSetCommandStr("TEACHPOS", (int)posEnum);
            _ = SetParameter(combinedCmd);
        }

        public void SetTeachPos(int position)
        {
            var enumTemp = (CSUDiskRefugePosition)position;
            SetTeachPos(enumTemp);
        }

        /// <summary>
        /// The position enum is sent as the argument, so this reads the taught value for that one
        /// position.
        /// </summary>
        public int GetTeachPos(CSUDiskRefugePosition posEnum)
        {
            var combinedCmd = CombineGetCommandStr("TEACHPOS", (int)posEnum);
            return GetParameter(combinedCmd);
        }

        public List<string> GetSensor()
        {
            var combinedCmd = CombineGetCommandStr("SENSOR");
            // The reply is returned as a list of strings rather than parsed into a single number.
            return GetParameterStringList(combinedCmd);
        }

        public string GetVersion()
        {
            // Version uses a separate helper, CombineGetVerCommandStr, instead of the ordinary get
            // command builder.
            var combinedCmd = CombineGetVerCommandStr("VER");
            return GetParameterString(combinedCmd);
        }

        public void SetCPowerDS(int intensity)
        {
            var combinedCmd = CombineSetCommandStr("CPOWERDS", intensity);
            _ = SetParameter(combinedCmd);
        }

        public int GetCPowerDS()
        {
            var combinedCmd = CombineGetCommandStr("CPOWERDS");
            return GetParameter(combinedCmd);
        }

        public void SetCPowerDM(int intensity)
        {
            var combinedCmd = CombineSetCommandStr("CPOWERDM", intensity);
            _ = SetParameter(combinedCmd);
        }

        public int GetCPowerDM()
        {
            var combinedCmd = CombineGetCommandStr("CPOWERDM");
            return GetParameter(combinedCmd);
        }

        /// <summary>
        /// Sets position pulse value.
        /// </summary>        
        public void SetPositionPulse(CSUDiskRefugePosition position, int pulse)
        {
            // Two arguments follow the keyword: the position number first, then the pulse count.
            var combinedCmd = CombineSetCommandStr("POSPLS", (int)position, pulse);
            _ = SetParameter(combinedCmd);
        }

        /// <summary>
        /// Gets position pulse value.
        /// </summary>        
        public int GetPositionPulse(CSUDiskRefugePosition position)
        {
            var combinedCmd = CombineGetCommandStr("POSPLS", (int)position);
            return GetParameter(combinedCmd);
        }

        public void SetBacklash(Backlash state)
        {
            var combinedCmd = CombineSetCommandStr("BACKLASH", (int)state);
            _ = SetParameter(combinedCmd);

        }

        public Backlash GetBacklash()
        {
            var combinedCmd = CombineGetCommandStr("BACKLASH");

            return (Backlash)GetParameter(combinedCmd);
        }

        public void SetBacklashPlus(int pulse)
        {
            var combinedCmd = CombineSetCommandStr("BACKLASHPLS", pulse);
            _ = SetParameter(combinedCmd);
        }

        public int GetBacklashPlus()
        {
            var combinedCmd = CombineGetCommandStr("BACKLASHPLS");

            return GetParameter(combinedCmd);
        }

        public void SetResponseDelay(int msDelay)
        {
            var combinedCmd = CombineSetCommandStr("RESDLY", msDelay);
            _ = SetParameter(combinedCmd);
        }

        public int GetResponseDelay()
        {
            var combinedCmd = CombineGetCommandStr("RESDLY");
            return GetParameter(combinedCmd);
        }
    }
}
