using System;
using System.Xml.Serialization;
using Welbetor.LS.ICM.ImageLib.ICaptureDevice;
using Welbetor.LS.ICM.Util;

namespace Welbetor.LS.ICM.ImageLib.CaptureDevice.Camera.ImagEM
{
  /// <summary>
  /// ImagEMのパラメータ
  /// </summary>
  [Serializable]
  public class Parameter
  {
    public static readonly string CurrentFileVersion = "2011-02-24";
    public String FileVersion { get; set; }

    internal static Parameter Initialize(ICM.ImageLib.ICaptureDevice.CameraParameter param)
    {
      Parameter instance = Util.Serializer<Parameter>.Load(param.Camera.CamIniFile);
      // A missing file or a changed version replaces the file with defaults, so edits made under
      // another version are lost. The save is unconditional, so an empty or bad path will fail
      // here.
      if (instance == null || instance.FileVersion != CurrentFileVersion)
      {
        instance = GenDefault(param);
        instance.FileVersion = CurrentFileVersion;
        // 書込みパラメータを上書きする
        new Util.Serializer<Parameter>(instance).Save(param.Camera.CamIniFile);
      }
      // The C914 changes are applied after load or default on every start and are not saved, so
      // they override those three values whatever the file holds.
      if (param.Camera.Name == CameraProviderItems.CameraName.C9100_14)
      {
        ChangeToC9100_14Setting(instance);//カメラを切り替え
      }
      // カメラスペックとカメラプロパティは、パラメータの値で上書きする
      param.Camera.Spec = instance.CameraBaseSpecification;
      param.Camera.Property = instance.CameraBaseProperty;
      return instance;
    }

    /// <summary>
    /// 機種例
    /// </summary>
    public CameraProviderItems.CameraName Name { get; set; }
    /// <summary>
    /// リードアウトモードグループ
    /// </summary>
    public ModeSettingCommands ModeSettingCommands { get; set; }
    /// <summary>
    /// パラメータ設定グループ
    /// </summary>
    public ParameterSettingCommands ParameterSettingCommands { get; set; }
    /// <summary>
    /// Background/Shading correction settings group
    /// </summary>
    public ImageProcessingCommands ImageProcessingCommands { get; set; }
    /// <summary>
    /// グループ
    /// </summary>
    public OtherSettingCommands OtherSettingCommands { get; set; }
    /// <summary>
    /// カメラとの接続設定
    /// </summary>
    public CameraLinkSetting CameraLinkSetting { get; set; }
    /// <summary>
    /// ImagEMのスペック
    /// </summary>
    public ImagEMBaseSpecification ImagEMBaseSpecification { get; set; }

    public ICM.ImageLib.ICaptureDevice.CameraBaseSpecification CameraBaseSpecification { get; set; }

    public ICM.ImageLib.ICaptureDevice.CameraBaseProperty CameraBaseProperty { get; set; }

    public static Parameter GenDefault(ICM.ImageLib.ICaptureDevice.CameraParameter param)
    {
      return new Parameter()
      {
        Name = param.Camera.Name,
        ModeSettingCommands = new ModeSettingCommands(),
        ParameterSettingCommands = new ParameterSettingCommands(),
        ImageProcessingCommands = new ImageProcessingCommands(),
        OtherSettingCommands = new OtherSettingCommands(),
        CameraLinkSetting = new CameraLinkSetting(),
        ImagEMBaseSpecification = new ImagEMBaseSpecification(),
        CameraBaseSpecification = param.Camera.SpecDefault,
        CameraBaseProperty = param.Camera.PropertyDefault
      };
    }

    private static void ChangeToC9100_14Setting(Parameter instance)
    {
      // These three values replace the C9100-13 defaults of SVW 512, SHW 512 and AET 0.03052.
      instance.ParameterSettingCommands.ScanVWidth = "SVW 1024";
      instance.ParameterSettingCommands.ScanHWidth = "SHW 1024";
      instance.ParameterSettingCommands.AcquirExposureTime = "AET 0.10330";
    }
  }
  #region カメラスペック
  /// <summary>
  /// ImagEMのスペック
  /// </summary>
  [Serializable]
  public class ImagEMBaseSpecification
  {
    /// <summary>
    /// All fields are XmlIgnore, so the file keeps none of them and they always take the values set
    /// in code.
    /// </summary>
    public ImagEMBaseSpecification()
    {
    }
    /// <summary>
    /// 温度安定性
    /// </summary>
    [XmlIgnore]
    public decimal TempStability_degC = 0.5m;

    /// <summary>
    /// 外部トリガのパルス長
    /// </summary>
    [XmlIgnore]
    public uint ExternalTriggerPulseWidth_us = 2000;
  }
  #endregion
  #region カメラ命令設定
  /// <summary>
  /// カメラとの接続設定
  /// </summary>
  [Serializable]
  public class CameraLinkSetting
  {
    /// <summary>
    /// シリアルポート接続設定
    /// </summary>
    [XmlIgnore]
    public SerialPortSetting ComSetting { get; set; }
    /// <summary>
    /// The serial settings are XmlIgnore, so these code defaults always apply, whatever the file
    /// holds.
    /// </summary>
    public CameraLinkSetting()
    {
      ComSetting = new SerialPortSetting();
    }
  }
  /// <summary>
  /// xml設定ファイルに、コムボート通信書くハードウェアの接続情報を読み込む
  /// </summary>
  [Serializable]
  public class SerialPortSetting
  {
    /// <summary>
    /// 通信速度
    /// </summary>
    [XmlIgnore]
    public int BaudRate = 38400;
    /// <summary>
    /// 行区切記号
    /// </summary>
    [XmlIgnore]
    public string NewLine = "\r";
    /// <summary>
    /// パリティ制御
    /// </summary>
    [XmlIgnore]
    public string Parity = "None";
    /// <summary>
    /// データビット長
    /// </summary>
    [XmlIgnore]
    public int DataBits = 8;
    /// <summary>
    /// ストップビット長
    /// </summary>
    [XmlIgnore]
    public string StopBitsStr = "One";
    /// <summary>
    /// 読み込みタイムアウト(ミリ秒)
    /// </summary>
    [XmlIgnore]
    public int ReadTimeOut = 1000;
    /// <summary>
    /// 書くタイムアウト(ミリ秒)
    /// </summary>
    [XmlIgnore]
    public int WriteTimeOut = 1000;
    /// <summary>
    /// リトライ回数
    /// </summary>
    [XmlIgnore]
    public int RetryValue = 5;
  }
  /// <summary>
	/// リードアウトモード グループのコマンド
  /// </summary>
  [Serializable]
  public class ModeSettingCommands
  {
    /// <summary>
    /// ウィンドウ
    /// </summary>
    [XmlIgnore]
    public string AcquireMoDe = "AMD E";
    /// <summary>
    /// IMAGEEM1000のトリガ
    /// </summary>
    [XmlIgnore]
    public string ExternalMoDe = "EMD E";
    /// <summary>
    /// C9100-13
    /// </summary>
    [XmlIgnore]
    public string ScanMoDe = "SMD N";
    /// <summary>
    /// AmpSelect EM 
    /// ITEMDLA1001
    /// </summary>
    [XmlIgnore]
    public string AmpSelect = "ASL G";
    /// <summary>
    /// スピード
    /// ITEMDLA1001
    /// </summary>
    [XmlIgnore]
    public string ScanSPeed = "SSP H";
  }
  /// <summary>
  /// パラメータ設定グループ
  /// </summary>
  [Serializable]
  public class ParameterSettingCommands
  {
    /// <summary>
    /// Bin
    /// </summary>
    [XmlIgnore]
    public string LowLightSensitivitymode = "LLS 0";
    /// <summary>
    /// st-16
    /// </summary>
    [XmlIgnore]
    public string cameraACTion = "ACT I";
    /// <summary>
    /// フレーム取得ごとにトリガー必要
    /// </summary>
    [XmlIgnore]
    public string AcquirTriggerNumber = "ATN 1";
    /// <summary>
    /// Most command fields are XmlIgnore, so changing them in the file has no effect.
    /// ContrastEnhancementGain and the three EM gain warning fields are serialized and can be
    /// changed there.
    /// </summary>
    [XmlIgnore]
    public string AcquirCycleNumber = "ACN 0";
    [XmlIgnore]
    public string AcquirTriggerPolarity = "ATP N";
    /// <summary>
    /// 露光時間(msec)ITEMDLA1001=100us
    /// </summary>
    [XmlIgnore]
    public string AcquirExposureTime = "AET 0.03052";
    /// <summary>
    /// EM255?
    /// </summary>
    [XmlIgnore]
    public string EMGain = "EMG 0";
    /// <summary>
    /// EM HI GAIN(Ver20～)
    /// </summary>
    public string ContrastEnhancementGain = "CEG 1";
    /// <summary>
    /// 解像度倍数
    /// </summary>
    [XmlIgnore]
    public string SuperPixelX = "SPX 1";
    /// <summary>
    /// Vertical start line position
    /// </summary>
    [XmlIgnore]
    public string ScanVOffset = "SVO 0";
    /// <summary>
    /// 1024lines(C9100-13)
    /// </summary>
    [XmlIgnore]
    public string ScanVWidth = "SVW 512";
    /// <summary>
    /// Horizontal start line position
    /// </summary>
    [XmlIgnore]
    public string ScanHOffset = "SHO 0";
    /// <summary>
    /// 1140 pixels
    /// </summary>
    [XmlIgnore]
    public string ScanHWidth = "SHW 512";
    /// <summary>
    /// DC-12
    /// </summary>
    [XmlIgnore]
    public string ExternaltriggerSourCe = "ESC I";
    /// <summary>
    /// Positive Magnification
    /// </summary>
    [XmlIgnore]
    public string OutputTriggerPolarity = "OTP N";
    /// <summary>
    /// 0s
    /// </summary>
    [XmlIgnore]
    public string OutputTriggerDelay = "OTD 00S";
    /// <summary>
    /// 100us
    /// </summary>
    [XmlIgnore]
    public string OutputTriggerWidth = "OTW 0.03052";
  }

  /// <summary>
  /// Background/Shading correction settings group
  /// </summary>
  [Serializable]
  public class ImageProcessingCommands
  {
    /// <summary>
    /// Sent only to firmware 2.0 and later, together with frameAVeragingNumbers; RECursiveFilter is
    /// used only below that version.
    /// </summary>
    [XmlIgnore]
    public string ImagePRocessingmode = "IPR F";
    /// <summary>
    /// Recursive filter setting
    /// </summary>
    [XmlIgnore]
    public string RECursiveFilter = "REC F";
    /// <summary>
    /// Recursive filter number
    /// </summary>
    [XmlIgnore]
    public string RCursivefilterNumbers = "RCN 2";
    /// <summary>
    /// Frame averaging　1-255
    /// </summary>
    [XmlIgnore]
    public string frameAVeragingNumbers = "AVN 2";
    /// <summary>
    /// Background subtraction OFF
    /// </summary>
    [XmlIgnore]
    public string BackGroundsubtractionControl = "BGC F";
    /// <summary>
    /// Data Page of Background subtraction? 
    /// </summary>
    [XmlIgnore]
    public string BackGroundsubtractiondataPage = "BGP 1";
    /// <summary>
    /// Offset
    /// </summary>
    [XmlIgnore]
    public string BackGroundsubtractionOffset = "BGO 0";
    /// <summary>
    /// Shading correction OFF
    /// </summary>
    [XmlIgnore]
    public string SHadingCorrection = "SHC F";
    /// <summary>
    /// Shading correction Data page
    /// </summary>
    [XmlIgnore]
    public string SHadingdataPage = "SHP 1";
  }

  /// <summary>
  /// そのた命令
  /// </summary>
  [Serializable]
  public class OtherSettingCommands
  {
    /// <summary>
    /// クリアシール閉じる
    /// </summary>
    [XmlIgnore]
    public string ColerSWitch = "CSW O";
    /// <summary>
    /// 冷却オン
    /// </summary>
    [XmlIgnore]
    public string FANcontrol = "FAN O";
    /// <summary>
    /// Superpixelカリブレーション　OFF
    /// </summary>
    [XmlIgnore]
    public string EMgainCalibration = "EMC F";
    /// <summary>
    /// 型式表示ON
    /// </summary>
    [XmlIgnore]
    public string RESponse = "RES Y";
    /// <summary>
    /// カメラを初期化する命令
    /// </summary>
    [XmlIgnore]
    public string INItialize = "INI";
    /// <summary>
    /// EM Multiplication警告設定	定格のゲイン70%を超えたら、動作に影響を及ぼすことがある	"EMA F"
    /// </summary>
    public string EMgainwarningAlarm = "EMA F";

    /// <summary>
    /// Sent only to firmware 2.0 and later, together with EMgainwarningAlarm and EMgainProtect;
    /// serialized, so it can be set in the file.
    /// </summary>
    public string EMgainwarningLevel = "EML 3";

    /// <summary>
    /// EM Multiplication頻繁にゲイン変更するかどうか?	"EMP 0"
    /// </summary>
    public string EMgainProtect = "EMP 0";
  }
  #endregion
}
