/*
 * Drives the drainage syringe's motor axis on board 6 axis 1 through IDrainageSyringe. It uses the
 * same VER, BACKLASH, BACKLASHPLS and RESDLY commands as the water-supply syringe. Setters send
 * one formatted command, and getters send a query and parse the reply. No state is kept between
 * calls, so each getter asks the device again.
 */
namespace Welbetor.LS.ICM.Devices.DeviceCQV
{
    using Welbetor.LS.ICM.Devices.DevicesCommunication;
    using Welbetor.LS.ICM.Devices.DeviceInterface;
    using Welbetor.LS.ICM.Devices.DeviceInterface.CQV;

    public class DrainageSyringe : MotorDeviceBase, IDrainageSyringe
    {
        /// <summary>
        /// Board 6, axis 1. This differs from the water-supply syringe's board 5, and that number
        /// is the only other difference between the two classes.
        /// </summary>
        protected override int BoardID { get { return 6; } }
        protected override int AxisCh { get { return 1; } }

        #region constructor

        /// <summary>
        /// Nothing is initialised beyond passing the serial link to the base class.
        /// </summary>
        public DrainageSyringe(RemoteDeviceSerial remote) : base(remote) { }

        #endregion

        #region IDrainageSyringe メンバ

        public string GetVersion()
        {
            var cmd = this.CombineGetVerCommandStr("VER");
            // Uses CombineGetVerCommandStr rather than CombineGetCommandStr, and reads a string
            // reply.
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
            // The cast does not check that the reply is a defined Backlash member.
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
