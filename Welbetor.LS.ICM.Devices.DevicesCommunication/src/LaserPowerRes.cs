/*
 * Pairs an AUD reading with a power in millivolts, both integers.
 */
namespace Welbetor.LS.ICM.Devices.DevicesCommunication
{
	public class LaserPowerRes
	{
		public int AUD { get; set; }
		public int Power_mv { get; set; }
	}
}
