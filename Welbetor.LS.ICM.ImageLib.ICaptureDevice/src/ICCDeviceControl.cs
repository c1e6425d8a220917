/*
 * Declares the contracts for working with a camera. ICameraAccessor ties together a command
 * interface, a read-only property interface and a sequence provider, and adds sensor geometry and
 * dark-frame settings. Sequence methods are named steps tagged with a RequestTiming, and each one
 * runs against a whole accessor. The provider's ExecAll takes an accessor and a predicate over
 * RequestTiming. The property interface hands out EventWaitHandles for the end of exposure and for
 * capture idle, which callers can wait on.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Welbetor.LS.ICM.ImageLib.Images;
using System.Diagnostics.CodeAnalysis;

namespace Welbetor.LS.ICM.ImageLib.ICaptureDevice
{
    /// <summary>
    /// カメラへアクセスして様々な情報を取得するアクセサへのインタフェイスです。
    /// </summary>
    public interface ICameraAccessor
    {
        /// <summary>
        /// カメラにコマンドを発行するインタフェイスを取得します。
        /// </summary>
        ICameraFunction IFunction
        {
            get;
        }

        /// <summary>
        /// カメラのプロパティを参照するインタフェイスを取得します。
        /// </summary>
        ICameraProperty IProperty
        {
            get;
        }

        /// <summary>
        /// カメラのシーケンスメソッドのプロバイダを取得します。
        /// </summary>
        ICameraSequenceProvider ISequenceProvider
        {
            get;
        }

        /// <summary>
        /// 文字列に変換します。
        /// </summary>
        string ToString();

        int EffectiveHorizontalPixels_pixel { get; }

        int EffectiveVerticalPixels_pixel { get; }

        Decimal VerticalCellSize_um { get; }

        /// <summary>
        /// 水平セルサイズを取得します。
        /// </summary>
        Decimal HorizonalCellSize_um { get; }

        /// <summary>
        /// センサ水平セルサイズを取得します。
        /// </summary>
        int SensorHorizontalPixels { get; }
        /// <summary>
        /// センサ垂直セルサイズを取得します。
        /// </summary>
        int SensorVerticalPixels { get; }

        /// <summary>
        /// ダークチャージを取得します。
        /// </summary>
        int DarkCharge_ADU { get; }

        /// <summary>
        /// カメラのFPS設定が実施できないかどうか
        /// </summary>
        bool IsFPSSettingDisabled { get; }

        /// <summary>
        /// たいむラプスFrameSkip有無
        /// </summary>
        bool IsFastTimelaps { get; }

        /// <summary>
        /// ダーク取得用の下限値加算タイプ
        /// </summary>
        CameraProviderItems.DarkOffsetType DarkOffsetType { get; }

        /// <summary>
        /// 装置のパワーオフ時に、切断が必要かどうか
        /// </summary>
        bool IsDisconnectAtPowerOff { get; }
    }

    /// <summary>
    /// カメラのコマンドを発行するインタフェイスです。
    /// </summary>
    public interface ICameraFunction
    {
        /// <summary>
        /// カメラと接続をひらきます。
        /// </summary>
        void Open();
        /// <summary>
        /// カメラと接続を閉じます。
        /// </summary>
        void Close();

        /// <summary>
        /// カメラの状態を取得します。
        /// </summary>
        ECameraStatus GetStatus();

        /// <summary>
        /// カメラをリセットします。
        /// </summary>
        CameraAccessor Reset(Func<bool> function);

        void CaptureStart(uint number);
        void CaptureStart();
        void CaptureStop();


        /// <summary>
        /// The short form sets exposure, gain percentage and binning only; the long form adds an
        /// acquire mode, an optional fps and an area of interest. CanSetParameter takes the same
        /// values with a nullable mode and returns a bool, so a combination can be checked before
        /// it is applied.
        /// </summary>
        void SetParameter(uint ulExposure, int gain_percent, int binning);
        void SetParameter(uint ulExposure, int gain_percent, int binning, ECameraAcquireMode mode, double? fps, CameraAOI aoi);
        bool CanSetParameter(uint ulExposure, int gain_percent, int binning, ECameraAcquireMode? mode, double? fps, CameraAOI aoi);

        /// <summary>
        /// Both arguments are ref, so the caller must initialise them before the call and reads the
        /// results from the same variables afterwards.
        /// </summary>
        void GetTemperatureStatus(ref string info, ref ECameraTemperatureStatus status);


        /// <summary>
        /// The maximum rate comes back through the ref argument, not through a return value.
        /// </summary>
        void GetMaxFPS(ref double fps);
    }

    /// <summary>
    /// カメラのプロパティを参照するインタフェイスです
    /// </summary>
    public interface ICameraProperty
    {
        /// <summary>
        /// カメラと切断されているかどうかを取得します。
        /// </summary>
        bool IsClosed { get; }

        /// <summary>
        /// イメージバッファへのアクセスを取得します。
        /// </summary>
        ImageBuffer ImageBuffer { get; }

        /// <summary>
        /// 露光終了のイベントオブジェクトを取得します。
        /// </summary>
        EventWaitHandle ExposureFinishEvent { get; }

        /// <summary>
        /// Captureが終了状態かどうかを取得します。
        /// </summary>
        EventWaitHandle CaptureIdleEvent { get; }

        /// <summary>
        /// The value is stored as unsigned microseconds, so the longest exposure it can express is
        /// 4,294,967,295 us, about 71.6 minutes.
        /// </summary>
        uint ExposureTime_us { get; }

        uint FrameTranceferTime_us { get; }

        int Gain { get; }

        int Binning { get; }

        int BitDepth { get; }

        string Information { get; }

        string SerialNumber { get; }

        /// <summary>
        /// These three temperatures are nullable, so a caller must handle null before comparing
        /// them.
        /// </summary>
        decimal? ActualCoolingTemp_degC { get; }

        decimal? TempStability_degC { get; }

        decimal? SettingCoolingTemp_degC { get; }

        int[] AvailableBinnings { get; }

        Dictionary<int, string> AvailableGainDetails { get; }

        /// <summary>
        /// This value is in milliseconds while ExposureTime_us is in microseconds, so 200 here
        /// corresponds to 200,000 there.
        /// </summary>
        int ExposureTimeForDarkFrameAcquisition_ms { get; }

        int[] GainForDarkFrameAcquisition_percent { get; }

        int ThreshLimitForFlatFieldCalibration_ADU { get; }

    }

    public interface ICameraSequenceMethod
    {
        /// <summary>
        /// メソッドの名称を取得します
        /// </summary>
        string Name { get; }

        /// <summary>
        /// メソッドの要求タイミングを取得します
        /// </summary>
        RequestTiming RequestTiming { get; }

        /// <summary>
        /// The method receives the whole accessor, so a step can issue commands and read properties
        /// through it.
        /// </summary>
        void Exec(ICameraAccessor camera);
    }

    public interface ICameraSequenceProvider
    {
        List<ICameraSequenceMethod> List { get; }

        void ExecAll(ICameraAccessor cam, Func<RequestTiming, bool> method);
    }

    /// <summary>
    /// None is the first member and so the default value, which an uninitialised RequestTiming
    /// field holds.
    /// </summary>
    public enum RequestTiming
    {
        None,
        Opened
    }

}
