/*
 * Holds the dummy camera settings that Util.Serializer saves to and loads from the camera ini
 * file, plus defaults for when no usable file exists. Initialize is the loading path, and it also
 * pushes the loaded spec, property and flags into the caller's CameraParameter. GenDefault only
 * builds values from the system root folder and the camera's default spec and property.
 */
using System;

namespace Welbetor.LS.ICM.ImageLib.CaptureDevice.Camera.Dummy
{
  [Serializable]

  /// <summary>
  /// ダミーカメラのパラメータ
  /// </summary>
  public class Parameter
  {
    /// <summary>
    /// A loaded file is kept only if its FileVersion equals this string exactly. Any other value,
    /// or none, makes Initialize replace the file with defaults.
    /// </summary>
    public static readonly string CurrentFileVersion = "2012-12-17";
    public string FileVersion { get; set; }
    internal static Parameter Initialize(ICM.ImageLib.ICaptureDevice.CameraParameter param)
    {
      Parameter instance = Util.Serializer<Parameter>.Load(param.Camera.CamIniFile);
      // A failed load (null) and a version mismatch are handled the same way: defaults are stamped
      // with the current version and written back, so the next load finds a matching file.
      if (instance == null || instance.FileVersion != CurrentFileVersion)
      {
        instance = GenDefault(param);
        instance.FileVersion = CurrentFileVersion;
        if (param.Camera.CamIniFile != string.Empty)
        {
          new Util.Serializer<Parameter>(instance).Save(param.Camera.CamIniFile);
        }
      }
      // カメラスペックとカメラプロパティは、パラメータの値で上書きする
      param.Camera.Spec = instance.CameraBaseSpecification;
      param.Camera.Property = instance.CameraBaseProperty;
      param.Camera.Property.IsFPSSettingDisabled = instance.IsFPSSettingDisabled;
      param.Camera.Property.IsFastTimelaps = true;// ダミーファイルのため固定
      param.Camera.Property.IsDisconnectAtPowerOff = instance.IsDisconnectAtPowerOff;
      return instance;
    }

    /// <summary>
    /// FileVersion is left unset here, so a Parameter used straight from GenDefault carries no
    /// version; only Initialize stamps one.
    /// </summary>
    public static Parameter GenDefault(ICM.ImageLib.ICaptureDevice.CameraParameter spec)
    {
      Parameter param = new Parameter();

      string workFolder = Util.FolderUtil.GetSystemRootFolder();

      // Dummy images are looked for in YRoot/DummyCamImages below the system root folder.
      param.ImageFolderPath = System.IO.Path.Combine(workFolder, "YRoot", "DummyCamImages");
      param.ActualCoolingTemp_degC = 0.0m;
      param.TempStability_degC = 1m;
      param.SettingCoolingTemp_degC = 0.0m;
      param.CameraBaseSpecification = spec.Camera.SpecDefault;
      param.CameraBaseProperty = spec.Camera.PropertyDefault;
      param.IsDrawingTextEnabled = true;
      param.DummyFileSortMode = FileSortMode.Name;
      param.IsFPSSettingDisabled = true;
      param.IsFastTimelaps = true;//高速タイムラプス
      param.IsDisconnectAtPowerOff = false;
      return param;
    }

    public enum FileSortMode
    {
      Name, Modify_DateTime
    }

    public ICM.ImageLib.ICaptureDevice.CameraBaseSpecification CameraBaseSpecification { get; set; }
    public ICM.ImageLib.ICaptureDevice.CameraBaseProperty CameraBaseProperty { get; set; }
    /// <summary>
    /// ファイルキャプチャのファイルフォルダ
    /// </summary>
    public string ImageFolderPath { get; set; }
    /// <summary>
    /// 実際のカメラ温度(℃)
    /// </summary>
    public decimal ActualCoolingTemp_degC { get; set; }
    /// <summary>
    /// 温度安定性(±℃)
    /// </summary>
    public decimal TempStability_degC { get; set; }
    /// <summary>
    /// 設定温度(℃)
    /// </summary>
    public decimal SettingCoolingTemp_degC { get; set; }
    /// <summary>
    /// テキスト情報を描画するかどうか
    /// </summary>
    public bool IsDrawingTextEnabled { get; set; }
    /// <summary>
    /// 【ダミー】ファイルの並び
    /// </summary>
    public FileSortMode DummyFileSortMode { get; set; }
    /// <summary>
    /// FPS設定無効かどうか
    /// </summary>
    public bool IsFPSSettingDisabled { get; set; }

    public bool IsDisconnectAtPowerOff { get; set; }

    public bool IsFastTimelaps { get; set; }
  }
}
