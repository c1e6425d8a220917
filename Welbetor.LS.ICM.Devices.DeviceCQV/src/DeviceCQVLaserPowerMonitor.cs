/*
 * Reads and writes per-channel values on a serial device through MiscDeviceBase's command helpers,
 * using the link passed to the constructor. Each method builds a command from a keyword, the
 * channel number and, for setters, the value, then sends it. Getters return the reply parsed as a
 * float.
 */
using Welbetor.LS.ICM.Devices.DevicesCommunication;
using Welbetor.LS.ICM.Devices.DeviceInterface;

namespace Welbetor.LS.ICM.Devices.DeviceCQV
{
    /// <summary>
    /// Laser-Powermeter
    /// </summary>
    public class DeviceCQVLaserPowerMonitor : MiscDeviceBase, ILaserPowerMonitor
    {
        protected override string DeviceID => "LS_";

        public DeviceCQVLaserPowerMonitor(RemoteDeviceSerial remoteDevice) : base(remoteDevice)
        {

        }

        /// <summary>
        /// Measure current power
        /// </summary>
        public float GetPower(int ch)
        {
            // Same pattern as the FIXEDNUMA and FIXEDNUMB getters below: only the keyword differs,
            // and ch is passed through without any range check.
            var combinedCmd = CombineGetCommandStr("POWER", ch);
            return GetParameterFloat(combinedCmd);
        }

        public void SetFIXEDNUMA(int ch, float num)
        {
            var combinedCmd = base.CombineSetCommandStr("FIXEDNUMA", ch, num);
            // The reply is not checked, so a failed write goes unreported to the caller.
            base.SetParameter(combinedCmd);
        }
        public float GetFIXEDNUMA(int ch)
        {
            var combinedCmd = base.CombineGetCommandStr("FIXEDNUMA", ch);
            return GetParameterFloat(combinedCmd);
        }
        public void SetFIXEDNUMB(int ch, float num)
        {
            var combinedCmd = base.CombineSetCommandStr("FIXEDNUMB", ch, num);
            // The reply is not checked here either.
            base.SetParameter(combinedCmd);
        }
        public float GetFIXEDNUMB(int ch)
        {
            var combinedCmd = base.CombineGetCommandStr("FIXEDNUMB", ch);
            return GetParameterFloat(combinedCmd);
        }
    }
}
