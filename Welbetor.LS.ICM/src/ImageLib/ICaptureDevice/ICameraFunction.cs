/*
 * Camera control contract: open and close the device, start and stop capture, and set exposure,
 * gain percent and binning, optionally with acquire mode, frame rate and area of interest.
 * CanSetParameter lets a caller check a combination before applying it. Temperature status and
 * maximum frame rate come back through ref parameters rather than return values.
 */
using System;
using Welbetor.LS.ICM.Models.ModelData.Primitive;

namespace Welbetor.LS.ICM.ImageLib.ICaptureDevice
{
    /// <summary>
    /// Plain sender and EventArgs signature for capture notifications, so no capture data travels
    /// with the event.
    /// </summary>
    public delegate void CaptureEventHandler(object sender, EventArgs e);

	public interface ICameraFunction
	{
		void				Open();
		void				Close();
		ECameraStatus		GetStatus();
		CameraAccessor		Reset();
		void				CaptureStart( uint number ) ;
		void				CaptureStart() ;
		void				CaptureStop() ;
		void				SetParameter( uint ulExposure, int gain_percent, int binning ) ;
        void				SetParameter( uint ulExposure, int gain_percent, int binning, ECameraAcquireMode mode, double? fps, CameraAOI aoi);
		bool                CanSetParameter(uint ulExposure, int gain_percent, int binning, ECameraAcquireMode? mode, double? fps, CameraAOI aoi);
		void                GetTemperatureStatus(ref string info, ref ECameraTemperatureStatus status);
        void                GetMaxFPS(ref double fps);
	}
}
