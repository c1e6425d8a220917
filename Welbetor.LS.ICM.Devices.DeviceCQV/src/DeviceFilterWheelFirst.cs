/*
 * Sends backlash, backlash-pulse and response-delay settings to one motor axis over a serial link,
 * and reads them and a version string back. Each method builds one command string with a
 * base-class builder and then passes it to SetParameter or to a GetParameter variant. The class
 * holds no state of its own.
 */
namespace Welbetor.LS.ICM.Devices.DeviceCQV
{
    using Welbetor.LS.ICM.Devices.DevicesCommunication;
    using Welbetor.LS.ICM.Devices.DeviceInterface;
    using Welbetor.LS.ICM.Devices.DeviceInterface.CQV;

    public class DeviceFilterWheelFirst : MotorDeviceBase, IFilterWheelFirst
    {
        /// <summary>
        /// Board 7, axis 1; no other class in this set uses board 7. The methods below pass only a
        /// command name and a value, never these numbers.
        /// </summary>
        protected override int BoardID { get { return 7; } }
        protected override int AxisCh { get { return 1; } }

        #region constructor

        /// <summary>
        /// Nothing is set up here beyond handing the serial link to the base class.
        /// </summary>
        public DeviceFilterWheelFirst(RemoteDeviceSerial remote) : base(remote) { }

        #endregion

        #region IFilterWheelFirst メンバ

        public string GetVersion()
        {
            // The version query uses its own builder, CombineGetVerCommandStr, rather than
            // CombineGetCommandStr.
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
            // The enum cast does not validate: a reply integer that matches no Backlash member is
            // returned as that raw value.
            return (Backlash)this.GetParameter(cmd);
        }

        public void SetBacklashPlus(int pulse)
        {
            var cmd = this.CombineSetCommandStr("BACKLASHPLS", pulse);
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
