/*
 * Drives the motor axis behind IFilterWheelSecond with the same command set as the first filter
 * wheel: VER, BACKLASH, BACKLASHPLS and RESDLY. Setters build a command and send it with
 * SetParameter, and getters send a query and parse the reply. The class keeps nothing between
 * calls, so every getter asks the device again.
 */
namespace Welbetor.LS.ICM.Devices.DeviceCQV
{
    using Welbetor.LS.ICM.Devices.DevicesCommunication;
    using Welbetor.LS.ICM.Devices.DeviceInterface;
    using Welbetor.LS.ICM.Devices.DeviceInterface.CQV;

    public class DeviceFilterWheelSecond : MotorDeviceBase, IFilterWheelSecond
    {
        /// <summary>
        /// Board 4, axis 1. Apart from the interface, these two numbers are the only difference
        /// from DeviceFilterWheelFirst, whose members are otherwise the same.
        /// </summary>
        protected override int BoardID { get { return 4; } }
        protected override int AxisCh { get { return 1; } }

        #region constructor

        /// <summary>
        /// The serial link goes straight to the base class; no other setup is done.
        /// </summary>
        public DeviceFilterWheelSecond(RemoteDeviceSerial remote) : base(remote) { }

        #endregion

        #region IFilterWheelSecond メンバ

        public string GetVersion()
        {
            var cmd = this.CombineGetVerCommandStr("VER");
            return this.GetParameterString(cmd);
        }

        public void SetBacklash(Backlash state)
        {
            // The enum is sent as its integer value, so the device receives the number behind the
            // Backlash member.
            var cmd = this.CombineSetCommandStr("BACKLASH", (int)state);
            this.SetParameter(cmd);
        }

        public Backlash GetBacklash()
        {
            var cmd = this.CombineGetCommandStr("BACKLASH");
            // An undefined integer in the reply still casts without error and comes back as an
            // unnamed Backlash value.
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
