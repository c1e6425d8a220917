/*
 * Drives a utility box through unit-wide settings and identity queries on the inherited ch
 * channel, plus per-channel cooling-fan status and LED control. Each operation is one command
 * built with the MiscDeviceBase helpers. Serial number and product ID are written and read as
 * plain strings, while version and build time are read-only strings. SaveMemory, LoadMemory and
 * LoadInit send a command name with no value.
 */
using Welbetor.LS.ICM.Devices.DeviceInterface;
using Welbetor.LS.ICM.Devices.DevicesCommunication;
using Welbetor.LS.ICM.Devices.DeviceInterface.SS2K;

namespace Welbetor.LS.ICM.Devices.DeviceManager
{
    public class DeviceUtilityBox : MiscDeviceBase, IUtilityBoxSS2K
    {
        protected override string DeviceID { get { return "UB_"; } }
        public DeviceUtilityBox(RemoteDeviceSerial remote)
            : base(remote) { }


        /// <summary>
        /// Returns the raw integer status for one fan channel without casting it to an enum, so
        /// callers must interpret the number themselves.
        /// </summary>
        public int GetCoolingFanStatus(CoolingFanStatusCh statusCh)
        {
            string cmd = CombineGetCommandStr("CFSTATUS", (int)statusCh);
            return GetParameter(cmd);
        }

        /// <summary>
        /// This is a unit-wide setting, so the channel is the inherited ch rather than a parameter.
        /// </summary>
        public void SetSafeMode(OnOff onOff)
        {
            string cmd = CombineSetCommandStr("SAFEMODE", ch, (int)onOff);
            SetParameter(cmd);
        }
        /// <summary>
        /// The integer reply is cast to OnOff with no range check.
        /// </summary>
        public OnOff GetSafeMode()
        {
            string cmd = CombineGetCommandStr("SAFEMODE", ch);
            return (OnOff)GetParameter(cmd);
        }
        public void SetLED(LedCh ledCh, OnOff onOff)
        {
            string cmd = CombineSetCommandStr("LEDON", (int)ledCh, (int)onOff);
            SetParameter(cmd);
        }
        public OnOff GetLED(LedCh ledCh)
        {
            string cmd = CombineGetCommandStr("LEDON", (int)ledCh);
            return (OnOff)GetParameter(cmd);
        }
        /// <summary>
        /// The string is passed through unchanged as the value. SAVEMEM is a separate call through
        /// SaveMemory, so this setter does not send it.
        /// </summary>
        public void SetSerialNumber(string serial)
        {
            string cmd = CombineSetCommandStr("SN", ch, serial);
            SetParameter(cmd);
        }
        public string GetSerialNumber()
        {
            string cmd = CombineGetCommandStr("SN", ch);
            return GetParameterString(cmd);
        }
        public void SetProductID(string id)
        {
            string cmd = CombineSetCommandStr("PRODUCTID", ch, id);
            SetParameter(cmd);
        }
        public string GetProductID()
        {
            string cmd = CombineGetCommandStr("PRODUCTID", ch);
            return GetParameterString(cmd);
        }
        /// <summary>
        /// This command and the two below pass only the name and ch, with no value.
        /// </summary>
        public void SaveMemory()
        {
            string cmd = CombineSetCommandStr("SAVEMEM", ch);
            SetParameter(cmd);
        }
        public void LoadMemory()
        {
            string cmd = CombineSetCommandStr("LOADMEM", ch);
            SetParameter(cmd);
        }
        public void LoadInit()
        {
            string cmd = CombineSetCommandStr("LOADINIT", ch);
            SetParameter(cmd);
        }
        public string GetVersion()
        {
            string cmd = CombineGetCommandStr("VER", ch);
            return GetParameterString(cmd);
        }
        public string GetBuildTime()
        {
            string cmd = CombineGetCommandStr("BUILDTIME", ch);
            return GetParameterString(cmd);
        }
    }
}
