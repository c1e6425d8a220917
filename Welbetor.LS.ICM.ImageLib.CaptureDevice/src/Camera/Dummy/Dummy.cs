/*
 * Stands in for a camera without hardware. It meets IFunction and IProperty by keeping status,
 * exposure and settings in memory, and forwards capture, exposure and binning calls to a frame
 * grabber built from the same CameraParameter. The constructor loads or generates a Parameter,
 * then creates the grabber, which the capture, exposure and binning methods all rely on. Open and
 * Close only change the status field. Temperature queries give fixed answers for the DUMMY camera
 * name.
 */
using System;
using Welbetor.LS.ICM.ImageLib.ICaptureDevice;

namespace Welbetor.LS.ICM.ImageLib.CaptureDevice.Camera.Dummy
{
  /// <summary>
  /// ダミーカメラ
  /// </summary>
  class Dummy: IFunction ,IProperty
  {
    //Friterカメラ
    IFrameGrabber grabber = null;
    //カメラのパラメータ
    Parameter _camParam;
    CameraParameter _param;

    /// <summary>
    /// Last exposure in microseconds passed to SetExposureTime_us. It stays 0 until then, and
    /// GetMaxFPS reports 0 in that case.
    /// </summary>
    uint exposureTimeCache = 0;
    private ECameraStatus _status;

    /// <summary>
    /// Friterのコンストラクタ
    /// </summary>
    public Dummy(ICM.ImageLib.ICaptureDevice.CameraParameter param)
    {
      Initialize(param);
    }
    #region 初期化
    /// <summary>
    /// With a non-empty ini path the values come from that file, and Parameter.Initialize also
    /// overwrites param.Camera.Spec and Property. Otherwise defaults are built and param is left as
    /// it is. The grabber is created afterwards, from param as updated by that step.
    /// </summary>
    private void Initialize(CameraParameter param)
    {
      _param = param;
      //カメラのスペック
      if (param.Camera.CamIniFile != string.Empty)
      {
        _camParam = Parameter.Initialize(param);
      }
      else
      {
        _camParam = Parameter.GenDefault(param);
      }
      //Friterイメージグラバーを生成する
      grabber = FrameGrabberProvider.CreateFrameGrabber(param);
    }
    #endregion
    #region Open&Close
    public void Open()
    {
      _status = ECameraStatus.OK;
    }

    public void Close()
    {
      _status = ECameraStatus.CLOSED;
    }
    #endregion
    #region 温度
    /// <summary>
    /// 実際のカメラの冷却温度を取得
    /// </summary>
    /// <returns></returns>
    public string GetActualCoolingTemp_degC()
    {
      return "";
    }

    /// <summary>
    /// 設定温度
    /// </summary>
    public decimal? SettingCoolingTemp_degC
    {
      get 
      {
        // MicroManagerカメラは-10からであるが、ダミーカメラの場合と気象カメラは0固定して、冷却しない
        if (_param.Camera.Name == ICaptureDevice.CameraProviderItems.CameraName.DUMMY)
        {
          return 0m;
        }
        else
        {
          return _camParam.SettingCoolingTemp_degC;
        }
      }
    }

    /// <summary>
    /// カメラの温度ステータスを取得する。
    /// </summary>
    public void GetTemperatureStatus(ref string info, ref ECameraTemperatureStatus status)
    {
      info = ECameraTemperatureStatus.Stabilised.ToString();
      status = ECameraTemperatureStatus.Stabilised;
    }
    #endregion
    #region ファイル画像取得開始
    /// <summary>
    /// Friterによるファイル画像取得開始
    /// </summary>
    public void CaptureStart()
    {
      grabber.GrabStart();
    }

    public void CaptureStart(uint number)
    {
      //Friterによるファイル画像取得開始
      grabber.GrabStart(number);
    }
    #endregion
    /// <summary>
    /// ファイル画像取得停止
    /// </summary>
    public void CaptureStop()
    {
      grabber.GrabStop();
      if (_status == ECameraStatus.OK) // キャプチャ停止により完了する
      {
        _status = ECameraStatus.OK;
      }
    }

    public void SetExposureTime_us(uint exposureTime_um)
    {
      exposureTimeCache = exposureTime_um;
      // The grabber's first argument is the exposure plus the configured frame transfer time. For
      // example, a 10000 us exposure with a 500 us transfer time gives 10500 us; the exposure
      // alone goes in the second argument.
      grabber.SetExternalTriggerParameter(exposureTime_um + _camParam.CameraBaseProperty.FrameTranceferTime_us, exposureTime_um, 0);
    }

    public void SetGain(int percent)
    {
    }

    public void SetBinning(int binning)
    {
      grabber.ChangeFrameInfo((uint)binning);
    }
    #region パラメータ
    /// <summary>
    /// カメラのパラメータをセットする
    /// </summary>
    /// <param name="ulExposure"></param>
    /// <param name="gainPercent"></param>
    /// <param name="binning"></param>
    public void SetParameter(uint ulExposure, int gainPercent, int binning)
    {
      // Only the exposure is applied. Gain and binning passed here are ignored, although
      // SetBinning on its own does reach the grabber.
      SetExposureTime_us(ulExposure);
    }

    public string Infomation
    {
      get { return this.ToString(); }
    }

    public IFrameGrabber IGrabber
    {
      get { return grabber; }
    }

    public string SerialNumber
    {
      get { return "xxx"; }
    }

    public decimal? ActualCoolingTemp_degC
    {
      get
      {
        // MicroManagerカメラは冷却が無い
        if (_param.Camera.Name == ICaptureDevice.CameraProviderItems.CameraName.DUMMY)
        {
          return null;
        }
        else
        {
          // Rounds the configured temperature to a whole degree by formatting it with F0 and
          // parsing it back, so 12.6 becomes 13.
          return Convert.ToDecimal((_camParam.ActualCoolingTemp_degC).ToString("F0"));
        }
      }
    }

    public decimal? TempStability_degC
    {
      get { return _camParam.TempStability_degC; }
    }

    public ECameraStatus Status
    {
      get { return _status; }
      set { _status = value; }
    }

    public EImagingDevice ImagingDevice
    {
      get { return EImagingDevice.DUMMY; }
    }

    /// <summary>
    /// CCDゲインの詳細設定
    /// </summary>
    public System.Collections.Generic.Dictionary<int, string> AvailableGainDetails
    {
      get 
      {
        // A new dictionary with keys 0 to 2 is built on every read, so a caller's changes to it do
        // not persist.
        return new System.Collections.Generic.Dictionary<int, string> 
        {
            { 0, "16-bit (low noise & high well capacity)" },
            { 1, "11-bit (low noise)" },
            { 2, "11-bit (high well capacity)" }                        
        };
      }
    }

    public void SetAcquireMode(ECameraAcquireMode acqMode)
    {
    }
    public void SetFPS(double? fps)
    {
    }

    public void GetMaxFPS(ref double fps)
    {
      // Frames per second are one million microseconds divided by the cached exposure, so 20000 us
      // gives 50. With no exposure set the result is 0, which avoids dividing by zero.
      fps = exposureTimeCache != 0 ? (double)1000 * 1000 / exposureTimeCache : 0;
    }

    public bool CanSetParameter(uint ulExposure, int gain_percent, int binning, ECameraAcquireMode? mode, double? fps, CameraAOI aoi)
    {
      // Only the AOI decides the result: any exposure, gain, binning, mode or fps is accepted as
      // long as no AOI is given.
      return aoi == null;
    }

    public void SetBinningAOI(int bin, CameraAOI aoi)
    {
      throw new System.NotSupportedException();
    }

    public bool IsBinningAOIEnabled
    {
      get { return false; }
    }

    public bool IsFastTimelaps
    {
      get { return true; }
    }

    public string DummyImagePath
    {
      get
      {
        // The image path exists only on the DummyDevice grabber. With any other grabber the getter
        // returns an empty string and the setter does nothing.
        ICM.ImageLib.CaptureDevice.FrameGrabber.Dummy.DummyDevice grabber = IGrabber as ICM.ImageLib.CaptureDevice.FrameGrabber.Dummy.DummyDevice;
        if (grabber != null)
        {
          return ((ICM.ImageLib.CaptureDevice.FrameGrabber.Dummy.DummyDevice)IGrabber).ImagePath;
        }
        return string.Empty;
      }
      set
      {
        // ダミーカメラでか気象カメラの場合に有効
        ICM.ImageLib.CaptureDevice.FrameGrabber.Dummy.DummyDevice grabber = IGrabber as ICM.ImageLib.CaptureDevice.FrameGrabber.Dummy.DummyDevice;
        if (grabber != null)
        {
          grabber.ImagePath = value;
        }

      }
    }


    #endregion
  }
}
