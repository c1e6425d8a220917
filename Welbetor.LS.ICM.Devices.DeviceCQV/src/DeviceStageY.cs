/*
 * Talks to the Y-stage motor axis on board 2 axis 1 through IStageY. It uses the same VER,
 * BACKLASH, BACKLASHPLS and RESDLY requests as the other motor classes here. Each call builds a
 * command, sends it, and either returns nothing or parses the reply. This class is separate from
 * DeviceStage, which uses the "ST_" prefix commands instead of a board and axis.
 */
namespace Welbetor.LS.ICM.Devices.DeviceCQV
{
    using Welbetor.LS.ICM.Devices.DevicesCommunication;
    using Welbetor.LS.ICM.Devices.DeviceInterface;
    using Welbetor.LS.ICM.Devices.DeviceInterface.CQV;

    public class DeviceStageY : MotorDeviceBase, IStageY
    {
        /// <summary>
        /// Board 2, axis 1. No other class in this set uses board 2.
        /// </summary>
        protected override int BoardID { get { return 2; } }
        protected override int AxisCh { get { return 1; } }

        #region constructor

        /// <summary>
        /// Only forwards the serial link to the base class.
        /// </summary>
        public DeviceStageY(RemoteDeviceSerial remote) : base(remote) { }

        #endregion

        #region IStageY メンバ

        public string GetVersion()
        {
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
            // The enum cast does not check the reply value.
            return (Backlash)this.GetParameter(cmd);
        }

        public void SetBacklashPlus(int pulse)
        {
            var cmd = this.CombineSetCommandStr("BACKLASHPLS", pulse);
            // The pulse count is sent unchanged.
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
