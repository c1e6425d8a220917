using System;
using System.IO;
using System.Reflection;

namespace Welbetor.LS.ICM.Util
{
  /// <summary>
  /// システムのフォルダ位置を返します。
  /// Written for the build (no part holds it): only the members that Util and FrameWorkService
  /// call.
  /// </summary>
  public class FolderUtil
  {
    public static readonly char DSC = Path.DirectorySeparatorChar;
    public static string Company = "Welbetor";
    public static string Software_Name = "ICM";
    public static string System_Log = "SystemLog";
    public static string System_Temporary = "Temp";
    public static string System_Configuration = "SystemConfiguration";

    /// <summary>
    /// システムのルートドライブ (例 C:\) を返す
    /// </summary>
    public static string GetSystemRootFolder()
    {
      return Environment.GetEnvironmentVariable("SystemDrive") + DSC.ToString();
    }

    /// <summary>
    /// 実行ファイルが格納されたフォルダを返す。
    /// </summary>
    public static string GetAppStartupFolder()
    {
      Assembly asm = Assembly.GetEntryAssembly();
      if (asm == null)
      {
        return string.Empty;
      }
      return Path.GetDirectoryName(asm.Location);
    }

    /// <summary>
    /// システムログの出力先フォルダを返す (作成はログ側で行う)
    /// </summary>
    public static string GetSystemLog()
    {
      return Path.Combine(GetSystemFolder(), System_Log);
    }

    /// <summary>
    /// テンポラリフォルダを返す。無ければ作成する。
    /// </summary>
    public static string GetTemporaryFolder()
    {
      string path = Path.Combine(GetSystemFolder(), System_Temporary);
      if (!Directory.Exists(path))
      {
        Directory.CreateDirectory(path);
      }
      return path;
    }

    /// <summary>
    /// システム構成ファイルのフォルダを返す。isAbsolutePath が偽ならシステムフォルダからの相対パス。
    /// </summary>
    public static string GetSystemConfiguration(bool isAbsolutePath)
    {
      return isAbsolutePath ? Path.Combine(GetSystemFolder(), System_Configuration) : System_Configuration;
    }

    /// <summary>
    /// ユーザー設定ファイルのフォルダ (ユーザーごとのアプリケーションデータの下) を返す。無ければ作成する。
    /// </summary>
    public static string GetUserSettingFolder()
    {
      string path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), Company, Software_Name);
      if (!Directory.Exists(path))
      {
        Directory.CreateDirectory(path);
      }
      return path;
    }

    public static string System_Setting = "SystemSetting";
    public static string Calibration = "Calibration";
    public static string SS2000_Setting = "SS2000Setting";
    public static string Laser_Log = "LaserLog";
    public static string Camera_Log = "CameraLog";

    /// <summary>
    /// システム設定ファイル (SystemSetting.xml, EquipmentConfiguration.xml) のフォルダを返す。isAbsolutePath が偽ならシステムフォルダからの相対パス。
    /// </summary>
    public static string GetSystemSettingFolder(bool isAbsolutePath)
    {
      return isAbsolutePath ? Path.Combine(GetSystemFolder(), System_Setting) : System_Setting;
    }

    /// <summary>
    /// 校正ファイルのフォルダを返す。
    /// </summary>
    public static string GetCalibrationFolder()
    {
      return Path.Combine(GetSystemFolder(), Calibration);
    }

    /// <summary>
    /// SS2000 の設定ファイルのフォルダを返す。
    /// </summary>
    public static string GetSS2000SettingFolder()
    {
      return Path.Combine(GetSystemFolder(), SS2000_Setting);
    }

    /// <summary>
    /// レーザーログのフォルダ (システムログの下) を返す。
    /// </summary>
    public static string GetLaserLogFolder()
    {
      return Path.Combine(GetSystemLog(), Laser_Log);
    }

    /// <summary>
    /// カメラログのフォルダ (システムログの下) を返す。無ければ作成する。
    /// </summary>
    public static string GetCameraLog()
    {
      string path = Path.Combine(GetSystemLog(), Camera_Log);
      if (!Directory.Exists(path))
      {
        Directory.CreateDirectory(path);
      }
      return path;
    }

    private static string GetSystemFolder()
    {
      return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), Company, Software_Name);
    }
  }
}
