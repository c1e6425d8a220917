/*
 * Read-only camera state: the image buffer, wait handles for exposure end and capture idle,
 * current exposure, gain, binning and bit depth, identification strings, cooling temperatures, and
 * the binning and gain choices offered. Cooling temperatures are nullable, so a camera without
 * that reading can return null. The last three members give the exposure and gains for dark frame
 * acquisition and an ADU limit for flat field calibration.
 */
using System.Collections.Generic;
using System.Threading;
using Welbetor.LS.ICM.ImageLib.Images;
using Welbetor.LS.ICM.Models.ModelData.Primitive;

namespace Welbetor.LS.ICM.ImageLib.ICaptureDevice
{
	public interface ICameraProperty
	{
		bool				      	IsClosed					{ get; }
		ImageBuffer			      	ImageBuffer			      	{ get; }
		/// <summary>
		/// As EventWaitHandle objects, these let a capture thread block until exposure ends or the
		/// camera goes idle instead of polling.
		/// </summary>
		EventWaitHandle				ExposureFinishEvent         { get; }
		EventWaitHandle				CaptureIdleEvent            { get; }
		/// <summary>
		/// Times here are in microseconds; the dark frame exposure below is in milliseconds.
		/// </summary>
		uint						ExposureTime_us		      	{ get; }
		uint						FrameTranceferTime_us     	{ get; }
		int					      	Gain				      	{ get; }
		int					      	Binning				      	{ get; }
		int					      	BitDepth			      	{ get; }
		string                      Information                 { get; }
		string				      	SerialNumber				{ get; }
		decimal?                    ActualCoolingTemp_degC      { get; }
		decimal?                    TempStability_degC          { get; }
		decimal?                    SettingCoolingTemp_degC     { get; }
		int[]						AvailableBinnings			{ get; }
		Dictionary<int, string>		AvailableGainDetails		{ get; }
		int				     	    ExposureTimeForDarkFrameAcquisition_ms	{ get; }
		int[]						GainForDarkFrameAcquisition_percent { get; }
		int							ThreshLimitForFlatFieldCalibration_ADU { get; }
	}
}
