/*
 * Controls the water-supply syringe's motor axis on board 5 axis 1 through IWaterSupplySyringe.
 * Each member makes one request. A setter formats the command and sends it with SetParameter, and
 * a getter sends a query and returns the reply parsed as an int, a Backlash value or a string. The
 * class caches nothing, and the board and axis numbers are all that set it apart from the other
 * motor classes.
 */
namespace Welbetor.LS.ICM.Devices.DeviceCQV
{
    using Welbetor.LS.ICM.Devices.DevicesCommunication;
    using Welbetor.LS.ICM.Devices.DeviceInterface;
    using Welbetor.LS.ICM.Devices.DeviceInterface.CQV;

    public class DeviceWaterSupplySyringe : MotorDeviceBase, IWaterSupplySyringe
    {
        /// <summary>
        /// Board 5, axis 1. No other class in this set uses board 5.
        /// </summary>
        protected override int BoardID { get { return 5; } }
        protected override int AxisCh { get { return 1; } }

        #region constructor

        /// <summary>
        /// The serial link is handed straight to the base class.
        /// </summary>
        public DeviceWaterSupplySyringe(RemoteDeviceSerial remote) : base(remote) { }

        #endregion

        #region IWaterSupplySyringe メンバ

        public string GetVersion()
        {
            var cmd = this.CombineGetVerCommandStr("VER");
            // The version comes back as a string, built with the version-specific builder.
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
            // A reply integer outside Backlash is returned as a raw enum value without error.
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
            // The delay value is sent as given, with no check on its range here.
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
