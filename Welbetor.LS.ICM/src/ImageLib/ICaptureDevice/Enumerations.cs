/*
 * Enumerations describing a camera: how an acquisition is triggered, its connection status, its
 * cooler temperature state, and which sensor kind or dummy device is in use.
 */
namespace Welbetor.LS.ICM.ImageLib.ICaptureDevice
{
	public enum ECameraAcquireMode
	{
		PcTrigger,
		FreeRunning,
		External,
	}
	public enum ECameraStatus
	{
		INIT,
		OK,
		ERROR,
		GAIN_PROTECTED,
		CLOSED,
	}
	public enum ECameraTemperatureStatus
	{
		CoolerOff,
		Stabilised,
		Cooling,
		Drift,
		NotStabilised,
		Fault,
		Undefined,
	}
	public enum EImagingDevice
	{
		EMCCD,
		Cooled_CCD,
		DUMMY,
		sCMOS,
	}
}
