/*
 * Wraps the sample door's motor axis on board 1 axis 2 behind ISampleDoor. Each method sends one
 * VER, BACKLASH, BACKLASHPLS or RESDLY command through the base class and returns the parsed reply
 * where there is one. Nothing is stored between calls. DeviceSampleLoader does not use this class
 * and opens the door through DeviceUtility instead.
 */
namespace Welbetor.LS.ICM.Devices.DeviceCQV
{
    using Welbetor.LS.ICM.Devices.DevicesCommunication;
    using Welbetor.LS.ICM.Devices.DeviceInterface;
    using Welbetor.LS.ICM.Devices.DeviceInterface.CQV;

    public class DeviceSampleDoor : MotorDeviceBase, ISampleDoor
    {
        /// <summary>
        /// Board 1, axis 2. No other class in this set uses board 1.
        /// </summary>
        protected override int BoardID { get { return 1; } }
        protected override int AxisCh { get { return 2; } }

        #region constructor

        /// <summary>
        /// The serial link is handed to the base class, and nothing else is initialised.
        /// </summary>
        public DeviceSampleDoor(RemoteDeviceSerial remote) : base(remote) { }

        #endregion

        #region ISampleDoor メンバ

        public string GetVersion()
        {
            var cmd = this.CombineGetVerCommandStr("VER");
            return this.GetParameterString(cmd);
        }

        public void SetBacklash(Backlash state)
        {
            // The Backlash value is sent as its underlying integer.
            var cmd = this.CombineSetCommandStr("BACKLASH", (int)state);
            this.SetParameter(cmd);
        }

        public Backlash GetBacklash()
        {
            var cmd = this.CombineGetCommandStr("BACKLASH");
            // An integer with no matching Backlash member is returned without error as an unnamed
            // enum value.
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
