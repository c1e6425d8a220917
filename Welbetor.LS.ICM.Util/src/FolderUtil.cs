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
    /// <summary>
    /// These names are plain static fields. Assigning one at run time moves every folder built from
    /// it from then on.
    /// </summary>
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
      // With SystemDrive "C:" this gives "C:\". If the variable is unset, the result is just "\".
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
        // The entry assembly is null when the process was not started from a managed executable.
        // Callers then get an empty string.
        return string.Empty;
      }
      return Path.GetDirectoryName(asm.Location);
    }

    /// <summary>
    /// システムログの出力先フォルダを返す (作成はログ側で行う)
    /// </summary>
    public static string GetSystemLog()
    {
      // This folder is not created here. CreateDirectory in GetCameraLog and
      // GetCalibrationLogFolder creates it along with their subfolders.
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
        // CreateDirectory also creates missing parents, including the ICM root itself.
        Directory.CreateDirectory(path);
      }
      return path;
    }

    /// <summary>
    /// システム構成ファイルのフォルダを返す。isAbsolutePath が偽ならシステムフォルダからの相対パス。
    /// </summary>
    public static string GetSystemConfiguration(bool isAbsolutePath)
    {
      // false gives just "SystemConfiguration", for the caller to combine with the system folder.
      return isAbsolutePath ? Path.Combine(GetSystemFolder(), System_Configuration) : System_Configuration;
    }

    /// <summary>
    /// ユーザー設定ファイルのフォルダ (ユーザーごとのアプリケーションデータの下) を返す。無ければ作成する。
    /// </summary>
    public static string GetUserSettingFolder()
    {
      // This is per-user roaming application data, separate from the machine-wide system folder.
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
    /// システム設定ファイル (SystemSetting.xml, EquipmentConfiguration.xml) のフォルダを返す。isCreate が真なら無ければ作成する。
    /// </summary>
    public static string GetSystemSettingFolder(bool isCreate)
    {
      // The folder is created only on request. Readers can pass false and check existence
      // themselves.
      return GetFolder(Path.Combine(GetSystemFolder(), System_Setting), isCreate);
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
      // This is not created here, unlike the camera log folder.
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

    public static string Calibration_Log = "CalibrationLog";

    /// <summary>
    /// 校正ログのフォルダ (システムログの下、レーザーパワー校正の作業フォルダ) を返す。無ければ作成する。
    /// </summary>
    public static string GetCalibrationLogFolder()
    {
      string path = Path.Combine(GetSystemLog(), Calibration_Log);
      if (!Directory.Exists(path))
      {
        Directory.CreateDirectory(path);
      }
      return path;
    }

    public static string Configuration_Attachment = "Attachment";
    public static string Configuration_CollectionAttachment = "CollectionAttachment";

    /// <summary>
    /// システム構成のアタッチメント定義ファイルのフォルダ (システム構成フォルダの下) を返す。
    /// </summary>
    public static string GetSystemConfigurationAttachment()
    {
      return Path.Combine(GetSystemConfiguration(true), Configuration_Attachment);
    }

    /// <summary>
    /// システム構成のコレクションアタッチメント (ハンドリング装置用) 定義ファイルのフォルダを返す。
    /// </summary>
    public static string GetSystemConfigurationCollectionAttachment()
    {
      return Path.Combine(GetSystemConfiguration(true), Configuration_CollectionAttachment);
    }

    public static string Simple_Diagnosis = "SimpleDiagnosis";

    /// <summary>
    /// 簡易診断の結果フォルダ (結果ごとのサブフォルダを持つ) を返す。isCreate が真なら無ければ作成する。
    /// </summary>
    public static string GetSimpleDiagnosisFolder(bool isCreate)
    {
      string path = Path.Combine(GetSystemFolder(), Simple_Diagnosis);
      // The folder is created only when asked. With false, the caller gets the path even if it is
      // absent.
      if (isCreate && !Directory.Exists(path))
      {
        Directory.CreateDirectory(path);
      }
      return path;
    }

    public static string PDCalibration_Tool = "PDCalibrationTool";

    /// <summary>
    /// PDCalibrationTool の設定ファイル (SerialComToolSetting) のフォルダを返す。無ければ作成する。
    /// </summary>
    public static string GetPDCalibrationTool()
    {
      string path = Path.Combine(GetSystemFolder(), PDCalibration_Tool);
      if (!Directory.Exists(path))
      {
        Directory.CreateDirectory(path);
      }
      return path;
    }

    public static string Engineering_Tool = "Tool";

    /// <summary>
    /// EngineeringTool の設定ファイル (SerialComToolSetting など) のフォルダを返す。
    /// </summary>
    public static string GetTool()
    {
      return Path.Combine(GetSystemFolder(), Engineering_Tool);
    }

    /// <summary>
    /// ユーザー設定フォルダの下の EngineeringTool のフォルダ (カメラツールのスナップ保存先) を返す。無ければ作成する。
    /// </summary>
    public static string GetUserTool()
    {
      string path = Path.Combine(GetUserSettingFolder(), Engineering_Tool);
      if (!Directory.Exists(path))
      {
        Directory.CreateDirectory(path);
      }
      return path;
    }

    public static string Buffer_Template = "BufferTemplate";

    /// <summary>
    /// ユーザー設定フォルダの下のバッファ検出用テンプレート画像のフォルダを返す。無ければ作成する。
    /// </summary>
    public static string GetUserBufferTemplateFolder()
    {
      string path = Path.Combine(GetUserSettingFolder(), Buffer_Template);
      if (!Directory.Exists(path))
      {
        Directory.CreateDirectory(path);
      }
      return path;
    }

    public static string Firmware_Parameter = "FirmwareParameter";

    /// <summary>
    /// ファームウェアパラメータ (バックアップ) のフォルダを返す。
    /// </summary>
    public static string GetFirmwareParameterFolder()
    {
      return Path.Combine(GetSystemFolder(), Firmware_Parameter);
    }

    public static string Administration_Tool = "AdministrationTool";
    public static string System_Condition = "SystemCondition";
    public static string Configuration_Container = "Container";
    public static string User_Configuration = "UserConfiguration";
    public static string Calibration_Protocol = "CalibrationProtocol";
    public static string Calibration_Setting = "CalibrationSetting";
    public static string Preset_Channel = "PresetChannel";

    /// <summary>
    /// AdministrationTool の作業フォルダを返す。無ければ作成する。
    /// </summary>
    public static string GetAdministrationTool()
    {
      string path = Path.Combine(GetSystemFolder(), Administration_Tool);
      if (!Directory.Exists(path))
      {
        Directory.CreateDirectory(path);
      }
      return path;
    }

    /// <summary>
    /// システム条件ファイル (AutoFocusParameterList.xml, LaserCalibrationList.xml, AdjustmentParameter.xml) のフォルダを返す。
    /// </summary>
    public static string GetSystemCondition()
    {
      return Path.Combine(GetSystemFolder(), System_Condition);
    }

    /// <summary>
    /// システム構成の容器定義ファイルのフォルダ (システム構成フォルダの下) を返す。isCreate が真なら無ければ作成する。
    /// </summary>
    public static string GetSystemConfigurationContainer(bool isCreate)
    {
      return GetFolder(Path.Combine(GetSystemConfiguration(true), Configuration_Container), isCreate);
    }

    /// <summary>
    /// ユーザー構成の容器定義ファイルのフォルダ (ユーザー設定フォルダの UserConfiguration の下) を返す。無ければ作成する。
    /// </summary>
    public static string GetUserConfigurationContainer()
    {
      // This is always created, together with its UserConfiguration parent.
      return GetFolder(Path.Combine(GetUserSettingFolder(), User_Configuration, Configuration_Container), true);
    }

    /// <summary>
    /// 校正プロトコルのフォルダを返す。
    /// </summary>
    public static string GetCalibrationProtocolFolder()
    {
      return Path.Combine(GetSystemFolder(), Calibration_Protocol);
    }

    /// <summary>
    /// 校正設定ファイル (FlatFieldCalibrationParameter.xml) のフォルダを返す。
    /// </summary>
    public static string GetCalibrationSettingFolder()
    {
      return Path.Combine(GetSystemFolder(), Calibration_Setting);
    }

    /// <summary>
    /// システムのチャンネルプリセットのフォルダを返す。無ければ作成する。
    /// </summary>
    public static string GetSystemPresetChannel()
    {
      return GetFolder(Path.Combine(GetSystemFolder(), Preset_Channel), true);
    }

    public static string Template_AnalysisProtocol = "TemplateAnalysisProtocol";
    public static string System_Application = "SystemApplication";
    public static string PostProcess_Setting = "PostProcessSetting";

    /// <summary>
    /// システムのテンプレート解析プロトコルのフォルダを返す。
    /// </summary>
    public static string GetSystemTemplateAnalysisProtocolFolder()
    {
      return Path.Combine(GetSystemFolder(), Template_AnalysisProtocol);
    }

    /// <summary>
    /// システムのテンプレートアプリケーションのフォルダを返す。isCreate が真なら無ければ作成する。
    /// </summary>
    public static string GetSystemTemplateApplicationFolder(bool isCreate)
    {
      return GetFolder(Path.Combine(GetSystemFolder(), System_Application), isCreate);
    }

    /// <summary>
    /// CV 後処理のシステム設定のフォルダを返す。isCreate が真なら無ければ作成する。
    /// </summary>
    public static string GetCVPostProcessSystemSettingFolder(bool isCreate)
    {
      return GetFolder(Path.Combine(GetSystemFolder(), PostProcess_Setting), isCreate);
    }

    /// <summary>
    /// システム構成ファイルのフォルダ (絶対パス) を返す。
    /// </summary>
    public static string GetSystemConfiguration()
    {
      // Same as GetSystemConfiguration(true).
      return GetSystemConfiguration(true);
    }

    public static string Configuration_CollectionContainer = "CollectionContainer";

    /// <summary>
    /// システム構成のコレクション容器 (ハンドリング装置用) 定義ファイルのフォルダ (システム構成フォルダの下) を返す。無ければ作成する。
    /// </summary>
    public static string GetSystemConfigurationCollectionContainer()
    {
      return GetFolder(Path.Combine(GetSystemConfiguration(true), Configuration_CollectionContainer), true);
    }

    /// <summary>
    /// フォルダの存在チェックと作成
    /// </summary>
    public static void CheckDirectory(string target)
    {
      if (!Directory.Exists(target))
      {
        Directory.CreateDirectory(target);
      }
    }

    /// <summary>
    /// パスがドライブ (またはルート) から始まる絶対パスか
    /// </summary>
    public static bool CheckIsPathRooted(string path)
    {
      // Blank input is false without calling IsPathRooted. "\data" counts as rooted even though it
      // names no drive.
      return !string.IsNullOrWhiteSpace(path) && Path.IsPathRooted(path);
    }

    /// <summary>
    /// フォルダにファイルを書けるか、試しに書いて確かめる。書けなければ message に理由を返す。
    /// </summary>
    public static bool CheckAccessFolder(string path, out string message)
    {
      // Because the name is fixed, an existing file with this name in the folder is overwritten
      // and then deleted.
      string testFileName = @"file_writing_test._txt_";
      // Only access denial becomes false. Other errors, such as a missing folder, propagate to the
      // caller.
      try
      {
        string testFilePath = Path.Combine(path, testFileName);
        using (StreamWriter sw = File.CreateText(testFilePath))
          sw.WriteLine("test");
        System.Threading.Thread.Sleep(10); //直後に削除するとエラーになることがあるため少し待つ
        File.Delete(testFilePath);
      }
      catch (UnauthorizedAccessException e)
      {
        // The test file name is stripped so the message names the folder, not the test file.
        message = e.Message.Replace(testFileName, "");
        return false;
      }

      message = null;
      return true;
    }

    /// <summary>
    /// フォルダを中身ごと削除する。消えたのを確かめられなければ false (例外は exception に返す)。
    /// </summary>
    public static bool DeleteFolder(string path, out Exception exception)
    {
      // This waits up to 5 × 50 ms = 250 ms for the folder to vanish after the delete call
      // returns.
      int retryMax = 5;
      int retryCount = 0;
      bool result = true;
      exception = null;

      try
      {
        Directory.Delete(path, true);
        result = !Directory.Exists(path);

        //削除完了チェック
        while (result == false && retryMax > retryCount)
        {
          System.Threading.Thread.Sleep(50);
          retryCount++;
          result = !Directory.Exists(path);
        }
      }
      catch (Exception ex)
      {
        // A missing folder also lands here, as DirectoryNotFoundException, and returns false.
        result = false;
        exception = ex;
      }

      return result;
    }

    /// <summary>
    /// フォルダを返す。isCreate が真なら無ければ作成する。
    /// </summary>
    private static string GetFolder(string path, bool isCreate)
    {
      // When isCreate is false, the path is returned whether or not it exists.
      if (isCreate)
      {
        CheckDirectory(path);
      }
      return path;
    }

    private static string GetSystemFolder()
    {
      // This is the machine-wide folder shared by all users, e.g. C:\ProgramData\Welbetor\ICM on a
      // default Windows install.
      return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), Company, Software_Name);
    }
  }
}
