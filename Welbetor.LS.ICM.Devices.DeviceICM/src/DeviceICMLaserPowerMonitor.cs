/*
 * Exposes a laser power monitor as ILaserPowerMonitor. Power and the FIXEDNUMA and FIXEDNUMB
 * values are read per channel through GetParameterFloat, and the two values are written through
 * the SetParameter overload that takes a float; POWER has no setter.
 */
using Welbetor.LS.ICM.Devices.DevicesCommunication;
using Welbetor.LS.ICM.Devices.DeviceInterface;

namespace Welbetor.LS.ICM.Devices.DeviceICM
{
    public class DeviceICMLaserPowerMonitor : DeviceXXX, ILaserPowerMonitor
    {
        public DeviceICMLaserPowerMonitor(RemoteDeviceSerial remoteDevice) : base(remoteDevice)
        {
            PrimaryChar = "LS_";
        }

        public float GetPower(int ch)
        {
            return GetParameterFloat("POWER", ch);
        }
        public void SetFIXEDNUMA(int ch, float num)
        {
            this.SetParameter("FIXEDNUMA", ch, num);
        }
        public float GetFIXEDNUMA(int ch)
        {
            return this.GetParameterFloat("FIXEDNUMA", ch);
        }
        public void SetFIXEDNUMB(int ch, float num)
        {
            this.SetParameter("FIXEDNUMB", ch, num);
        }
        public float GetFIXEDNUMB(int ch)
        {
            return this.GetParameterFloat("FIXEDNUMB", ch);
        }
    }
}
