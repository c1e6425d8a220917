/*
 * Combines a camera's parameter set, device function interface and device property interface with
 * state that CameraFunction reads and writes. That state includes the cached settings used for
 * change detection, the status, the image buffer and two wait handles. Binning, BitDepth and
 * FrameTranceferTime_us do not cache values here; they read and write the shared parameter object
 * directly. Several getters return neutral values while the camera is closed instead of querying
 * the device.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Threading;

using Welbetor.LS.ICM.ImageLib.CaptureDevice.Camera.Dummy;
using Welbetor.LS.ICM.ImageLib.ICaptureDevice;
using Welbetor.LS.ICM.ImageLib.Images;

namespace Welbetor.LS.ICM.ImageLib.CaptureDevice
{
    /// <summary>
    /// カメラ情報　統合クラス
    /// </summary>
    public class CameraProperty : ICameraProperty
    {
        #region Public Properties

        /// <summary>
        /// Assigned only in the constructor; CameraFunction keeps the same instance for Reset.
        /// </summary>
        public CameraParameter CamParam
        {
            get;
            private set;
        }

        /// <summary>
        /// 機能クラスインスタンス
        /// </summary>
        public IFunction IFunc { get; private set; }

        /// <summary>
        /// プロパティクラスインスタンス
        /// </summary>
        public IProperty IProp { get; private set; }
        #endregion

        #region Public Constructor

        /// <summary>
        /// The buffer and both events exist once construction finishes, before any Open, so
        /// CameraFunction can reset and set them without null checks.
        /// </summary>
        public CameraProperty(CameraParameter param, IFunction iF, IProperty iP)
        {
            CamParam = param;
            IFunc = iF;
            IProp = iP;
            CreateImageBuffer();
            FlipRotateType = param.ImageRotation.ToRotateFlipType();
            // ExposureFinishEvent starts unsignaled and releases one waiter per Set.
            // CaptureIdleEvent starts signaled, meaning idle, and stays signaled until reset.
            ExposureFinishEvent = new AutoResetEvent(false);
            CaptureIdleEvent = new ManualResetEvent(true);
        }

        #endregion

        #region Set & Get
        /// <summary>
        /// 画像格納バッファ
        /// </summary>
        public ImageBuffer ImageBuffer { get; private set; }
        /// <summary>
        /// 回転画像の取得時に使用する回転方法
        /// </summary>
        public RotateFlipType FlipRotateType { get; private set; }

        /// <summary>
        /// 画像格納バッファを生成する.
        /// </summary>
        public void CreateImageBuffer()
        {
            // Creates the buffer only once, so repeated calls keep the existing buffer and its
            // contents.
            if (null == ImageBuffer)
            {
                ImageBuffer = ImageBuffer.Create(); 
            }
        }

        /// <summary>
        /// カメラステータス
        /// </summary>
        public ECameraStatus Status { get; set; }

        /// <summary>
        /// カメラ閉鎖状態
        /// </summary>
        public bool IsClosed
        {
            get
            {
                // True only when Status equals CLOSED; every other status counts as open.
                return Object.Equals(Status, ECameraStatus.CLOSED);
            }
        }

        /// <summary>
        /// 露光終了イベント
        /// </summary>
        public EventWaitHandle ExposureFinishEvent { get; private set; }
        /// <summary>
        /// 撮像シーケンス
        /// </summary>
        public EventWaitHandle CaptureIdleEvent { get; private set; }

        /// <summary>
        /// 撮像転送時間[µSec]
        /// </summary>
        public uint FrameTranceferTime_us
        {
            get
            {
                // Reads and writes the parameter object directly, so the value is shared with
                // every holder of CamParam.
                return CamParam.Camera.Property.FrameTranceferTime_us;
            }
            set
            {
                CamParam.Camera.Property.FrameTranceferTime_us = value;
            }
        }

        /// <summary>
        /// 露光時間[μs]
        /// </summary>
        public uint ExposureTime_us { get; set; }

        /// <summary>
        /// ゲイン [百分率]
        /// </summary>
        public int Gain { get; set; }

        /// <summary>
        /// ビニング値
        /// </summary>
        public int Binning
        {
            // No separate cache: SetBinning writes into the parameter object itself, so Reset
            // later passes the changed binning on through CamParam.
            get
            { return CamParam.Camera.Property.Binning; }
            set
            { CamParam.Camera.Property.Binning = value; }
        }

        /// <summary>
        /// 撮像モード
        /// </summary>
        public ECameraAcquireMode AcquireMode { get; set; }

        /// <summary>
        /// スキャンの周波数（Hz）
        /// </summary>
        public double? FPS { get; set; }

        /// <summary>
        /// デバイス設定ファイルのビニングAOI設定値
        /// </summary>
        public CameraAOI AOI { get; set; }

        /// <summary>
        /// AD変換ビット数
        /// </summary>
        public int BitDepth
        {
            // Like Binning, this goes straight through to the parameter object.
            get
            { return CamParam.Camera.Property.BitDepth; }
            set
            { CamParam.Camera.Property.BitDepth = value; }
        }
        #endregion

        #region Public Method
        /// <summary>
        /// 文字列に変換する
        /// </summary>
        /// <returns>文字列</returns>
        public override string ToString()
        {
            return Information + "Status: " +
            Status.ToString();
        }
        /// <summary>
        /// 装置情報
        /// </summary> 
        public string Information
        {
            get
            {
                // Produces text in the form "<device> 1024 x 768,<name>,S.No.<serial>," with a
                // trailing comma, so ToString can append the status.
                return IProp.ImagingDevice.ToString() +
                    " " + CamParam.Camera.Spec.EffectiveHorizontalPixels_pixel.ToString() +
                    " x " + CamParam.Camera.Spec.EffectiveVerticalPixels_pixel.ToString() +
                    "," + CamParam.Camera.Name.ToString() + ",S.No." + SerialNumber +
                    ",";
            }
        }
        /// <summary>
        /// シリアル番号
        /// </summary>
        public string SerialNumber
        {
            get
            {
                // Open中だけシリアル番号をとりに行く
                return this.IsClosed ? string.Empty : this.IProp.SerialNumber;
            }
        }
        /// <summary>
        /// 実際の冷却ターゲット温度
        /// </summary>
        public decimal? ActualCoolingTemp_degC
        {
            get
            {
                // Returns zero rather than null while closed; an open device may still return
                // null.
                return this.IsClosed ? decimal.Zero : this.IProp.ActualCoolingTemp_degC;
            }
        }
        /// <summary>
        /// 設定した冷却ターゲット温度
        /// </summary>
        public decimal? SettingCoolingTemp_degC
        {
            get
            {
                return this.IsClosed ? decimal.Zero : this.IProp.SettingCoolingTemp_degC;
            }
        }
        /// <summary>
        /// 温度安定度
        /// </summary>
        public decimal? TempStability_degC
        {
            get
            {
                // Unlike the two temperatures above, this is read from the device even when
                // closed.
                return this.IProp.TempStability_degC;
            }
        }

        /// <summary>
        /// ビニング値配列を取得する
        /// </summary>
        /// <remMethod>
        /// ソート中:CamPram.Camera.Spec.AvailableBinningsでは, int[]で初期化されたリストになることがあったため,
        /// ここではリストを再生成, CamPram.Camera.Spec.AvailableBinningsはListのままにしておく
        /// また, ビニング値 = 1, 2, 4, 8 のみが使用可能.
        /// </remMethod>
        public int[] AvailableBinnings
        {
            get
            {
                // A new array is built on each read. Only 1, 2, 4 and 8 are kept, sorted
                // ascending, and duplicates are not removed: [8, 3, 1, 2] gives [1, 2, 8]. An
                // empty result makes SetBinning's Min throw.
                return new List<int>(CamParam.Camera.Spec.AvailableBinnings).
                Where(bin => bin == 1 || bin == 2 || bin == 4 || bin == 8).
                OrderBy(bin => bin).
                ToArray();
            }
        }
        /// <summary>
        /// ダーク取得時の設定可能な露光時間候補のIndexを取得する
        /// </summary>   
        public int ExposureTimeForDarkFrameAcquisition_ms
        {
            get
            {
                return CamParam.Camera.Property.ExposureTimesForDarkFrameAcquisition_ms;
            }
        }
        /// <summary>
        /// ダーク取得時の設定可能なゲイン値候補のIndexを取得する
        /// </summary>
        /// <remMethod>
        /// ソート中:CamPram.Camera.Property.GainValueForDarkFrameAcquisition_percentでは, int[]で初期化されたリストになることがあったため,
        /// ここではリストを再生成, CamPram.Camera.Property.GainValueForDarkFrameAcquisition_percentはListのままにしておく
        /// </remMethod>
        public int[] GainForDarkFrameAcquisition_percent
        {
            get
            {
                // Keeps values from 0 to 100 inclusive in ascending order: [120, 50, -1, 0] gives
                // [0, 50].
                return new List<int>(CamParam.Camera.Property.GainValueForDarkFrameAcquisition_percent).
                Where(gain => 0 <= gain && gain <= 100).
                OrderBy(gain => gain).
                ToArray();
            }
        }

        /// <summary>
        /// フラットフィールド補正時の閾値限界を取得する
        /// </summary>        
        public int ThreshLimitForFlatFieldCalibration_ADU
        {
            get
            {
                return CamParam.Camera.Property.ThreshLimitForFlatFieldCalibration_ADU;
            }
        }

        /// <summary>
        /// デバイスが提供する取得可能なゲイン値リスト
        /// </summary>
        public Dictionary<int, string> AvailableGainDetails
        {
            get
            {
                // Passed through from the device property without copying or filtering.
                return IProp.AvailableGainDetails;
            }
        }

        /// <summary>
        /// 取込みファイルパス
        /// Dummyの時のみ指定. それ以外では, Emptyを返す.
        /// </summary>
        public string DummyImagePath
        {
            get
            {
                // Only a Dummy device has an image path; for any other device the getter returns
                // an empty string and the setter does nothing.
                if (IProp is Dummy)
                {
                    return (IProp as Dummy).DummyImagePath;
                }
                return string.Empty;
            }
            set
            {
                if (IProp is Dummy)
                {
                    (IProp as Dummy).DummyImagePath = value;
                }
            }
        }
        #endregion
    }
}
