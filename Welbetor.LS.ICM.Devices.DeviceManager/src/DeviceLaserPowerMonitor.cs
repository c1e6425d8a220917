/*
 * Reads laser power per channel and stores a slope and intercept pair per channel under FIXEDNUMA
 * and FIXEDNUMB. All values are floats passed through the MiscDeviceBase get and set helpers.
 */
using Welbetor.LS.ICM.Devices.DeviceInterface;
using Welbetor.LS.ICM.Devices.DevicesCommunication;
using Welbetor.LS.ICM.Devices.DeviceInterface.SS2K;

namespace Welbetor.LS.ICM.Devices.DeviceManager
{
    public class DeviceLaserPowerMonitor : MiscDeviceBase, ILaserPowerMonitorSS2K
    {
        protected override string DeviceID { get { return "LS_"; } }
		public DeviceLaserPowerMonitor(RemoteDeviceSerial remote) : base(remote) { }


		/// <summary>
		/// Power is read-only, and the LaserCh value cast to int picks the channel.
		/// </summary>
		public float GetPower(LaserCh laserCh)
		{
			string cmd = CombineGetCommandStr("POWER", (int)laserCh);
			return GetParameterFloat(cmd);
		}
		/// <summary>
		/// Slope goes under FIXEDNUMA and intercept under FIXEDNUMB; swapping the names would store
		/// each value in the other's slot.
		/// </summary>
		public void SetSlope(LaserCh laserCh, float slope)
		{
			string cmd = CombineSetCommandStr("FIXEDNUMA", (int)laserCh, slope);
			SetParameter(cmd);
		}
		public float GetSlope(LaserCh laserCh)
		{
			string cmd = CombineGetCommandStr("FIXEDNUMA", (int)laserCh);
			return GetParameterFloat(cmd);
		}
		public void SetIntercept(LaserCh laserCh, float intercept)
		{
			string cmd = CombineSetCommandStr("FIXEDNUMB", (int)laserCh, intercept);
			SetParameter(cmd);
		}
		public float GetIntercept(LaserCh laserCh)
		{
			string cmd = CombineGetCommandStr("FIXEDNUMB", (int)laserCh);
			return GetParameterFloat(cmd);
		}



	}
}
