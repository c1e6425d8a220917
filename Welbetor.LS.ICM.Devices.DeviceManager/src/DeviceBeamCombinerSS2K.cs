/*
 * Wraps a beam-combiner unit as named getter and setter calls, and each call becomes one command
 * string and one exchange through the inherited MiscDeviceBase helpers. A getter builds its query
 * with CombineGetCommandStr from a command name and a channel number, then reads the reply as an
 * integer, float, string or list of strings. A setter builds its command with
 * CombineSetCommandStr, passes the value as a third argument, and sends it with SetParameter.
 * Per-laser and per-shutter calls take the channel from an enum cast to int, while unit-wide
 * settings pass the inherited ch field. The class declares no fields of its own, so calls share no
 * state here.
 */
using System.Collections.Generic;
using Welbetor.LS.ICM.Devices.DeviceInterface;
using Welbetor.LS.ICM.Devices.DevicesCommunication;
using Welbetor.LS.ICM.Devices.DeviceInterface.SS2K;

namespace Welbetor.LS.ICM.Devices.DeviceManager
{
    public class DeviceBeamCombinerSS2K : MiscDeviceBase, IBeamCombiner
    {
        /// <summary>
        /// This overrides the base's DeviceID for this unit. Command names such as POWER and
        /// INTENSITY recur across the device classes, and this value is what differs between them.
        /// </summary>
        protected override string DeviceID { get { return "BC_"; } }
        /// <summary>
        /// Takes the remote link and hands it to MiscDeviceBase; nothing else is set up here.
        /// </summary>
        public DeviceBeamCombinerSS2K(RemoteDeviceSerial remote) : base(remote) { }


        /// <summary>
        /// The shutter enum's integer value is the channel. The integer reply is cast to OpenClose
        /// without a range check, so an unlisted number yields an enum value with no name.
        /// </summary>
        public OpenClose GetSH(BCShutterCh shutterCh)
        {
            string cmd = CombineGetCommandStr("SH", (int)shutterCh);
            return (OpenClose)GetParameter(cmd);
        }
        public void SetSH(BCShutterCh shutterCh, OpenClose openClose)
        {
            string cmd = CombineSetCommandStr("SH", (int)shutterCh, (int)openClose);
            SetParameter(cmd);
        }
        /// <summary>
        /// This is a unit-wide query, so it uses the inherited ch rather than a per-laser channel.
        /// The reply is cast to BCPower.
        /// </summary>
        public BCPower GetPower()
        {
            string cmd = CombineGetCommandStr("POWER", ch);
            return (BCPower)GetParameter(cmd);
        }
        public void SetPower(BCPower power)
        {
            string cmd = CombineSetCommandStr("POWER", ch, (int)power);
            SetParameter(cmd);
        }
        /// <summary>
        /// Returns the reply as parsed by GetParameterFloat for one laser channel. SetIntensity
        /// sends the same INTENSITY name with the float as the value.
        /// </summary>
        public float GetIntensity(BCLaserCh laserCh)
        {
            string cmd = CombineGetCommandStr("INTENSITY", (int)laserCh);
            return GetParameterFloat(cmd);
        }
        public void SetIntensity(BCLaserCh laserCh, float intensity)
        {
            string cmd = CombineSetCommandStr("INTENSITY", (int)laserCh, intensity);
            SetParameter(cmd);
        }
        /// <summary>
        /// Reads the CHECK reply as a list and fills both ref outputs from its first two entries.
        /// Each flag is true only on an exact match, so "ALARM:0", "ALARM:2" or different casing
        /// all give false. With fewer than two entries the list indexer throws
        /// ArgumentOutOfRangeException, and if only the second entry is missing, isAlarm has
        /// already been set.
        /// </summary>
        public void GetSignal(BCLaserCh laserCh, ref bool isAlarm, ref bool isStable)
        {
            string cmd = CombineGetCommandStr("CHECK", (int)laserCh);
            List<string> rtVals = GetParameterStringList(cmd);
            isAlarm = ((rtVals[0] == "ALARM:1") ? true : false);
            isStable = ((rtVals[1] == "STABLE:1") ? true : false);
        }
        /// <summary>
        /// This is read-only, since no INTERLOCK setter appears here. The integer reply is cast to
        /// OnOff.
        /// </summary>
        public OnOff GetInterLock()
        {
            string cmd = CombineGetCommandStr("INTERLOCK", ch);
            return (OnOff)GetParameter(cmd);
        }
        public void SetLaserType(BCLaserCh laserCh, BCLaserType laserType)
        {
            string cmd = CombineSetCommandStr("LASERTYPE", (int)laserCh, (int)laserType);
            SetParameter(cmd);
        }
        public BCLaserType GetLaserType(BCLaserCh laserCh)
        {
            string cmd = CombineGetCommandStr("LASERTYPE", (int)laserCh);
            return (BCLaserType)GetParameter(cmd);
        }
        /// <summary>
        /// The serial text is passed on unchanged as the value, and GetLaserSN reads it back as a
        /// string.
        /// </summary>
        public void SetLaserSN(BCLaserCh laserCh, string serial)
        {
            string cmd = CombineSetCommandStr("LASERSN", (int)laserCh, serial);
            SetParameter(cmd);
        }

        public string GetLaserSN(BCLaserCh laserCh)
        {
            string cmd = CombineGetCommandStr("LASERSN", (int)laserCh);
            return GetParameterString(cmd);
        }
        /// <summary>
        /// Upper and lower thresholds use separate command names, LASERTHRESHH and LASERTHRESHL,
        /// and integer values. Nothing here checks that the upper threshold is above the lower.
        /// </summary>
        public void SetThreshUpper(BCLaserCh laserCh, int thresholdUpper)
        {
            string cmd = CombineSetCommandStr("LASERTHRESHH", (int)laserCh, thresholdUpper);
            SetParameter(cmd);
        }
        public int GetThreshUpper(BCLaserCh laserCh)
        {
            string cmd = CombineGetCommandStr("LASERTHRESHH", (int)laserCh);
            return GetParameter(cmd);
        }
        public void SetThreshLower(BCLaserCh laserCh, int thresholdLower)
        {
            string cmd = CombineSetCommandStr("LASERTHRESHL", (int)laserCh, thresholdLower);
            SetParameter(cmd);
        }
        public int GetThreshLower(BCLaserCh laserCh)
        {
            string cmd = CombineGetCommandStr("LASERTHRESHL", (int)laserCh);
            return GetParameter(cmd);
        }
        public float GetPowerLevel(BCLaserCh laserCh)
        {
            string cmd = CombineGetCommandStr("LEVEL", (int)laserCh);
            return GetParameterFloat(cmd);
        }
        public float GetBPPowerLevel(BCLaserCh laserCh)
        {
            string cmd = CombineGetCommandStr("BPTEMP", (int)laserCh);
            return GetParameterFloat(cmd);
        }
        /// <summary>
        /// Returns the alarm details as raw text, whereas GetSignal reduces CHECK to two booleans.
        /// </summary>
        public string GetAlarm(BCLaserCh laserCh)
        {
            string cmd = CombineGetCommandStr("ALM", (int)laserCh);
            return GetParameterString(cmd);
        }
		/// <summary>
		/// This is a unit-wide on/off setting on the inherited ch, and GetLaserEnhancement reads
		/// the same ENHANCELASER name back.
		/// </summary>
		public void SetLaserEnhancement(OnOff onOff)
		{
			string cmd = CombineSetCommandStr("ENHANCELASER", ch, (int)onOff);
			SetParameter(cmd);
		}
		public OnOff GetLaserEnhancement()
		{
			string cmd = CombineGetCommandStr("ENHANCELASER", ch);
			return (OnOff)GetParameter(cmd);
		}
	}
}
