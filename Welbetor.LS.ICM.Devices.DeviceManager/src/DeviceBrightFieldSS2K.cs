/*
 * Drives a bright-field unit through two unit-wide settings, power and an integer intensity. Each
 * is read with an integer query and written with a set command on the inherited ch channel, using
 * the MiscDeviceBase helpers.
 */
using Welbetor.LS.ICM.Devices.DeviceInterface;
using Welbetor.LS.ICM.Devices.DeviceInterface.SS2K;
using Welbetor.LS.ICM.Devices.DevicesCommunication;

namespace Welbetor.LS.ICM.Devices.DeviceManager
{
    public class DeviceBrightFieldSS2K : MiscDeviceBase, IBrightFieldSS2K
    {
        protected override string DeviceID { get { return "BF_"; } }
        public DeviceBrightFieldSS2K(RemoteDeviceSerial remote) : base(remote) { }


        /// <summary>
        /// The integer reply is cast to OnOff with no range check.
        /// </summary>
        public OnOff GetPower()
        {
            string cmd = CombineGetCommandStr("POWER", ch);
            return (OnOff)GetParameter(cmd);
        }

        public void SetPower(OnOff onOff)
        {
            string cmd = CombineSetCommandStr("POWER", ch, (int)onOff);
            SetParameter(cmd);
        }
        /// <summary>
        /// Intensity here is one integer for the whole unit, while the beam combiner's intensity is
        /// a float per laser.
        /// </summary>
        public int GetIntensity()
        {
            string cmd = CombineGetCommandStr("INTENSITY", ch);
            return GetParameter(cmd);
        }
        public void SetIntensity(int intensity)
        {
            string cmd = CombineSetCommandStr("INTENSITY", ch, intensity);
            SetParameter(cmd);
        }
    }
}
