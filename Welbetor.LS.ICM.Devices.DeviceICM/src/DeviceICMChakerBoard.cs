/*
 * Reads the CO2, O2, RH, TEMP and TP parameters as floats and sends a RESET command, with
 * PrimaryChar set to "CB_". Only the per-point temperature takes a channel; everything else uses
 * channel 1.
 */
using Welbetor.LS.ICM.Devices.DevicesCommunication;
using Welbetor.LS.ICM.Devices.DeviceInterface.ICM;

namespace Welbetor.LS.ICM.Devices.DeviceICM
{
    public class DeviceICMChakerBoard : DeviceXXX, Welbetor.LS.ICM.Devices.DeviceInterface.ICM.IChakerBoard
    {
        public DeviceICMChakerBoard(RemoteDeviceSerial remoteDevice) : base(remoteDevice) { base.PrimaryChar = "CB_"; }

        public float GetCO2() { return GetParameterFloat("CO2", 1); }
        public float GetO2() { return GetParameterFloat("O2", 1); }
        public float GetRelativeHumidity() { return GetParameterFloat("RH", 1); }
        public float GetTemperature() { return GetParameterFloat("TEMP", 1); }
        public float GetTestPointTemperature(int ch)
        {
            int CH_MIN = 1;
            int CH_MAX = 5;
            // Channels 1 to 5 are accepted; any other value, e.g. 0 or 6, throws
            // IndexOutOfRangeException before the device is queried.
            if (ch < CH_MIN || CH_MAX < ch) { throw new System.IndexOutOfRangeException("Ch" + ch.ToString() + " is out of range. Range " + CH_MIN.ToString() + "-" + CH_MAX.ToString() + "."); }
            return GetParameterFloat("TP", ch);
        }
        public void Reset() { SetParameter("RESET", 1, 1); }
    }
}
