/*
 * Drives one motor axis over the serial link passed to the constructor, with BoardID and AxisCh
 * overridden for this axis in MotorDeviceBase. Each method, directly or through an int overload,
 * builds a get or set command from a keyword and integer arguments and sends it. Getters return
 * the integer reply as is, as a string list, or cast to an enum, and every setter discards
 * SetParameter's success flag. The command set matches DeviceCSUDiskRefuge, but no position is
 * cached, so every SetPosition call reaches the device.
 */
using System.Collections.Generic;
using Welbetor.LS.ICM.Devices.DevicesCommunication;
using Welbetor.LS.ICM.Devices.DeviceInterface;
using Welbetor.LS.ICM.Devices.DeviceInterface.CQV;

namespace Welbetor.LS.ICM.Devices.DeviceCQV
{
    /// <summary>
    /// Device_SampleLifter
    /// </summary>
    public class DeviceSampleLifter : MotorDeviceBase, ISampleLifter
    {
        #region Properties

        /// <summary>
        /// Board 0x02, axis 0x02; DeviceCSUDiskRefuge uses the same axis number on board 0x07.
        /// </summary>
        protected override int BoardID => 0x02;
        protected override int AxisCh => 0x02;

        #endregion

        public DeviceSampleLifter(RemoteDeviceSerial remote) : base(remote)
        {

        }

        public void SetPosition(SampleLifterPosition posEnum)
        {
            // Sent even when the lifter already reports this position, because no cache
            // short-circuits it.
            var combinedCmd = CombineSetCommandStr("POS", (int)posEnum);
            _ = SetParameter(combinedCmd);
        }

        public void SetPosition(int posNumber)
        {
            // The cast accepts any int, including numbers with no matching SampleLifterPosition
            // member, and the value is sent as is.
            var enumVar = (SampleLifterPosition)posNumber;
            SetPosition(enumVar);
        }

        public SampleLifterPosition GetPosition()
        {
            var combinedCmd = CombineGetCommandStr("POS");
            // The cast has no range check, so an unexpected reading becomes an unnamed enum value
            // rather than an error.
            return (SampleLifterPosition)GetParameter(combinedCmd);
        }

        public void SetSpeed(MotorSpeed speed)
        {
            var combinedCmd = CombineSetCommandStr("SPEED", (int)speed);
            _ = SetParameter(combinedCmd);
        }

        public MotorSpeed GetSpeed()
        {
            var combinedCmd = CombineGetCommandStr("SPEED");
            return (MotorSpeed)GetParameter(combinedCmd);
        }

        public void SetMove(int absPulse)
        {
            // Absolute target in pulses; SetMovePlus sends a relative offset with MOVE+ instead.
            var combinedCmd = CombineSetCommandStr("MOVE", absPulse);
            _ = SetParameter(combinedCmd);
        }

        public void SetMovePlus(int relativePulse)
        {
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

        public void SetTeachPos(SampleLifterPosition posEnum)
        {
            var combinedCmd = CombineSetCommandStr("TEACHPOS", (int)posEnum);
            _ = SetParameter(combinedCmd);
        }

        public void SetTeachPos(int position)
        {
            var enumTemp = (SampleLifterPosition)position;
            SetTeachPos(enumTemp);
        }

        public int GetTeachPos(SampleLifterPosition posEnum)
        {
            // The position enum selects which taught value is read.
            var combinedCmd = CombineGetCommandStr("TEACHPOS", (int)posEnum);
            return GetParameter(combinedCmd);
        }

        public List<string> GetSensor()
        {
            var combinedCmd = CombineGetCommandStr("SENSOR");
            // Returned as a list of strings, not parsed into numbers.
            return GetParameterStringList(combinedCmd);
        }

        public string GetVersion()
        {
            // Uses the version-specific builder instead of CombineGetCommandStr.
            var combinedCmd = CombineGetVerCommandStr("VER");
            return GetParameterString(combinedCmd);
        }

        public void SetCPowerDS(int intensity)
        {
            // CPOWERDS and CPOWERDM are separate values, each with its own get and set pair, and
            // intensity is sent without a range check.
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
        public void SetPositionPulse(SampleLifterPosition position, int pulse)
        {
            // The position number comes first, then the pulse count.
            var combinedCmd = CombineSetCommandStr("POSPLS", (int)position, pulse);
            _ = SetParameter(combinedCmd);
        }

        /// <summary>
        /// Gets position pulse value.
        /// </summary>        
        public int GetPositionPulse(SampleLifterPosition position)
        {
            var combinedCmd = CombineGetCommandStr("POSPLS", (int)position);
            return GetParameter(combinedCmd);
        }

        public void SetBacklash(Backlash state)
        {
            // The Backlash enum is sent as its integer value.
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
            // The pulse count is sent as the single argument after the keyword.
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
            // msDelay is sent unchanged, with no range check.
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
