/*
 * Controls the microscope's motor axis, which is board 3 axis 1 and shares its board with the lens
 * changer on axis 2. Setters format a command and hand it to SetParameter, and getters format a
 * query and parse the device reply as an int, a Backlash value or a string. No values are cached,
 * so each getter makes a round trip.
 */
namespace Welbetor.LS.ICM.Devices.DeviceCQV
{
    using Welbetor.LS.ICM.Devices.DevicesCommunication;
    using Welbetor.LS.ICM.Devices.DeviceInterface;
    using Welbetor.LS.ICM.Devices.DeviceInterface.CQV;

    public class DeviceMicroscope : MotorDeviceBase, IMicroscope
    {
        /// <summary>
        /// Board 3, axis 1. DeviceLensChangerMt uses the same board with axis 2.
        /// </summary>
        protected override int BoardID { get { return 3; } }
        protected override int AxisCh { get { return 1; } }

        #region constructor

        /// <summary>
        /// Only passes the serial link on to the base class.
        /// </summary>
        public DeviceMicroscope(RemoteDeviceSerial remote) : base(remote) { }

        #endregion

        #region IMicroscope メンバ

        public string GetVersion()
        {
            var cmd = this.CombineGetVerCommandStr("VER");
            // The version is read as a string, not parsed as a number like the other getters.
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
            // The integer reply is cast to Backlash without a check, so values outside the enum
            // pass through.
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
