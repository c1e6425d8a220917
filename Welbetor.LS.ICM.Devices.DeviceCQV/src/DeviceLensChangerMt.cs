/*
 * Exposes the lens changer's motor axis through ILensChanger. It shares board 3 with
 * DeviceMicroscope, but on axis 2 instead of axis 1. Every member is a single request: build the
 * command string, then either send it with SetParameter or read an int or string reply. The base
 * class does all of the transport.
 */
namespace Welbetor.LS.ICM.Devices.DeviceCQV
{
    using Welbetor.LS.ICM.Devices.DevicesCommunication;
    using Welbetor.LS.ICM.Devices.DeviceInterface;
    using Welbetor.LS.ICM.Devices.DeviceInterface.CQV;

    public class DeviceLensChangerMt : MotorDeviceBase, ILensChanger
    {
        /// <summary>
        /// Board 3 is also used by DeviceMicroscope. The axis channel, 2 here and 1 there, is the
        /// only number that tells the two apart.
        /// </summary>
        protected override int BoardID { get { return 3; } }
        protected override int AxisCh { get { return 2; } }
        #region constructor

        public DeviceLensChangerMt(RemoteDeviceSerial remote) : base(remote) { }

        #endregion

        #region ILensChanger メンバ

        public string GetVersion()
        {
            // Uses the version-specific builder rather than CombineGetCommandStr, and reads the
            // reply as a string.
            var cmd = this.CombineGetVerCommandStr("VER");
            return this.GetParameterString(cmd);
        }

        public void SetBacklash(Backlash state)
        {
            var cmd = this.CombineSetCommandStr("BACKLASH", (int)state);
            this.SetParameter(cmd);
        }

        public Backlash GetBacklash()
        {
            var cmd = this.CombineGetCommandStr("BACKLASH");
            return (Backlash)this.GetParameter(cmd);
        }

        public void SetBacklashPlus(int pulse)
        {
            var cmd = this.CombineSetCommandStr("BACKLASHPLS", pulse);
            // The pulse value goes out unchanged; no range check happens in this class.
            this.SetParameter(cmd);
        }

        public int GetBacklashPlus()
        {
            var cmd = this.CombineGetCommandStr("BACKLASHPLS");
            return this.GetParameter(cmd);
        }

        public void SetResponseDelay(int msDelay)
        {
            var cmd = this.CombineSetCommandStr("RESDLY", msDelay);
            // msDelay is sent as given; any check on its range is left to the device or the base
            // class.
            this.SetParameter(cmd);
        }

        public int GetResponseDelay()
        {
            var cmd = this.CombineGetCommandStr("RESDLY");
            return this.GetParameter(cmd);
        }

        #endregion
    }
}
