/*
 * Defines the camera abstraction for the capture layer: a link-state enum, a grabber event
 * delegate, and interfaces that split a camera into a factory, a frame grabber, a control function
 * set and a property set. A creator builds an IFunction and an IProperty from a CameraParameter
 * and adds sequence methods to a list the caller supplies. IProperty exposes the IFrameGrabber,
 * which starts and stops grabbing and hands out frames through LockData and UnLockData.
 */
using System;
using Welbetor.LS.ICM.ImageLib.ICaptureDevice;
using Welbetor.LS.ICM.ImageLib.Images;

namespace Welbetor.LS.ICM.ImageLib.CaptureDevice
{
    public enum EDeviceLink
    {
        Connected = 0,
        Disconnected = 1
    }


    public delegate void GrabberEventHandler(object sender, EventArgs e);

    internal interface ICameraCrator
    {
        /// <summary>
        /// Returns the function and property objects as out values; the list is passed by ref, so
        /// an implementation can add to it or replace it.
        /// </summary>
        void Create(CameraParameter param, out IFunction iF, out IProperty iP, ref System.Collections.Generic.List<ICameraSequenceMethod> iSeqMethods);
    }

    public interface IFrameGrabber
    {
        int FrameWidth { get; }
        int FrameHeight { get; }
        int GrabTimeOut_ms { get; set; }

        void SetExternalTriggerParameter(uint ulExpCycle, uint ulExposure, int level);

        void ChangeFrameInfo(uint reductionRatio);

        void GrabStart(uint nInputNum);

        void GrabStart();

        void GrabStop();

        void Close();

        void RegistCallback(CameraFunction.CallBackDelegate fEventFunc);

        void LockData(out YCVImage image);

        void UnLockData();

        void SuspendCapturing();

        void ResumeCapturing();
    }

    public interface IFunction
    {
        void Open();

        void Close();

        void CaptureStart(uint number);

        void CaptureStart();

        void CaptureStop();

        void SetExposureTime_us(uint exposureTime_um);

        void SetGain(int percent);

        void SetBinning(int binning);

        void SetAcquireMode(ECameraAcquireMode acqMode);
        void SetFPS(double? fps);

        void SetBinningAOI(int binning, CameraAOI aoi);
        /// <summary>
        /// The result comes back through the ref parameter, not as a return value, and the same
        /// holds for GetTemperatureStatus.
        /// </summary>
        void GetMaxFPS(ref double fps);
        /// <summary>
        /// Checks a whole parameter set at once; mode and fps are nullable, so a caller can pass
        /// null for those two.
        /// </summary>
        bool CanSetParameter(uint ulExposure, int gain_percent, int binning, ECameraAcquireMode? mode, double? fps, CameraAOI aoi);
        void GetTemperatureStatus(ref string info, ref ECameraTemperatureStatus status);
    }

    public interface IProperty
    {
        IFrameGrabber IGrabber { get; }

        ECameraStatus Status { get; set; }

        EImagingDevice ImagingDevice { get; }

        string SerialNumber { get; }

        decimal? ActualCoolingTemp_degC { get; }

        decimal? TempStability_degC { get; }

        decimal? SettingCoolingTemp_degC { get; }

        /// <summary>
        /// ゲイン設定値一覧
        /// キー：ゲイン設定値0-100、値：表示名
        /// </summary>
        System.Collections.Generic.Dictionary<int /* Setting-Value of Gain */, string /* Display-Name */> AvailableGainDetails { get; }
        /// <summary>
        /// Binning+AOIが有効
        /// </summary>
        bool IsBinningAOIEnabled { get; }
        /// <summary>
        /// FastTimelapsが有効
        /// </summary>
        bool IsFastTimelaps { get; }
    }
}
