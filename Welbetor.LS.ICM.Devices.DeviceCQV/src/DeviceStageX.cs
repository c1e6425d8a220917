/*
 * Exposes a reduced command set for one motor axis, with BoardID and AxisCh both overridden to
 * 0x01: version, backlash mode, backlash pulse count and response delay. Each setter builds a
 * command with MotorDeviceBase's helpers, sends it and discards the success flag. Each getter
 * returns the integer reply, cast to Backlash where needed.
 */
using Welbetor.LS.ICM.Devices.DevicesCommunication;
using Welbetor.LS.ICM.Devices.DeviceInterface;
using Welbetor.LS.ICM.Devices.DeviceInterface.CQV;

namespace Welbetor.LS.ICM.Devices.DeviceCQV
{
    public class DeviceStageX : MotorDeviceBase, IStageX
    {
        #region Properties

        protected override int BoardID => 0x01;
        protected override int AxisCh => 0x01;

        #endregion

        public DeviceStageX(RemoteDeviceSerial remote) : base(remote)
        {
        }

        public string GetVersion()
        {
            // Version goes through CombineGetVerCommandStr rather than the ordinary get builder,
            // as on the other motor devices.
            var combinedCmd = CombineGetVerCommandStr("VER");
            return GetParameterString(combinedCmd);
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
