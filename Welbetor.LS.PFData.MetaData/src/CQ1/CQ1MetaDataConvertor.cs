/*
 * Connects CQ1 data folders to IMetaDataConvertor. CanConvert checks for an imaging-result file.
 * Convert opens the folder's files, hashes that file, and passes them to a CQ1DatabaseCreator that
 * builds the metadata database. The creator's progress reaches subscribers through ProgressChanged
 * only while Convert runs. Stop sets the creator's stop flag, and Convert clears it when it
 * starts. The static constructor sets canConverting once: if constructing a schema
 * MeasurementProtocol throws, CanConvert returns false for every path.
 */
namespace Welbetor.LS.PFData.MetaData.CQ1 {
  using System;
  using System.IO;

  using Welbetor.LS.PF.Utility;
  using Welbetor.LS.Utility.SQLite;

  /// <summary>
  /// CQ1データをImageProcess用データに変換するクラス
  /// </summary>
  public class CQ1MetaDataConvertor : IMetaDataConvertor {

    /// <summary>
    /// コンストラクター
    /// </summary>
    static CQ1MetaDataConvertor() {
      try {
        // A newly constructed object is never null, so this evaluates to true whenever the
        // constructor succeeds. Only a thrown exception leaves canConverting false.
        canConverting = new ICM.Models.ModelData.Schema.MeasurementProtocol() != null;
      }
      catch {
        canConverting = false;
      }
    }

    /// <summary>
    /// Starts with an empty handler, so invoking the event never needs a null check.
    /// </summary>
    public event Action<int, int, string> ProgressChanged = (count, maxCount, message) => { };

    /// <summary>
    /// 変換クラス識別名
    /// </summary>
    public const string name = "CQ1MetaDataConvertor";

    /// <summary>
    /// 変換対象メーカー
    /// </summary>
    public const string target = "CQ1";

    /// <summary>
    /// 変換プログラムバージョン
    /// </summary>
    public const string version = "001";

    public static bool canConverting;

    /// <summary>
    /// 変換対象メーカー
    /// </summary>
    public string Target {
      get {
        return target;
      }
    }

    public string Version {
      get {
        return version;
      }
    }

    /// <summary>
    /// Stays LastModifiedDate, the enum's zero value, until it is set. CreateParameter reads it for
    /// every new parameter.
    /// </summary>
    private static CQ1MetaDataConvertParameter.ImagingTimeMode defaultTimeMode;

    /// <summary>
    /// 既定のタイムモード
    /// </summary>
    public static CQ1MetaDataConvertParameter.ImagingTimeMode DefaultTimeMode {
      get { return CQ1MetaDataConvertor.defaultTimeMode; }
      set { CQ1MetaDataConvertor.defaultTimeMode = value; }
    }

    /// <summary>
    /// Each instance owns its own creator, so instances made by CopyInstance can convert
    /// concurrently without sharing a stop flag or progress handlers.
    /// </summary>
    private CQ1DatabaseCreator creator = new CQ1DatabaseCreator();

    #region インスタンス生成
    /// <summary>
    /// 画像インポート用のインスタンスを生成する
    /// </summary>
    /// <returns>画像インポートクラス</returns>
    public IMetaDataConvertor CopyInstance() {
      return new CQ1MetaDataConvertor();
    }
    #endregion

    /// <summary>
    /// 対象フォルダのフルパスを指定し、変換が可能かどうかチェック
    /// </summary>
    /// <param name="path">対象フォルダのフルパス</param>
    /// <returns>同フォルダが変換可能ならtrue、不可能ならfalse</returns>
    public ResultObj CanConvert(string path) {
      // Starts as false, so both the early return and a missing folder report "cannot convert".
      ResultObj result = new ResultObj(false, DateTimeOffset.Now);
      if (!canConverting) {
        return result;
      }

      DirectoryInfo directoryInfo = new DirectoryInfo(path);
      if (Directory.Exists(path)) {
        // True only when GetFile finds one of the Imaging_Result_Names files in the folder.
        result.Result = MetaDataManager.GetFile(path, CQ1DataFiles.Imaging_Result_Names) != null;
      }
      result.ReturnTime = DateTimeOffset.Now;
      return result;
    }

    /// <summary>
    /// 変換処理を開始する
    /// </summary>
    /// <returns>true = 成功、false = 失敗</returns>
    public ResultObj Convert(string path, MetaDataConvertParameter parameter) {
      // The same instant is used for ConvertStartTime, the metadata file name and the initial
      // result time.
      DateTimeOffset time = DateTimeOffset.Now;
      ResultObj result = new ResultObj(true, time);
      // 生成時リソース
      DatabaseCreateParameter dbCreateParameter = new DatabaseCreateParameter() {
        ConvertStartTime = time,
        MetaDataConvertParameter = parameter != null ? parameter : CQ1MetaDataConvertParameter.GenDefault(),
        MetadataFileName = MetaDataManager.CreateMetaDataFileName(this, time),
      };

      try {
        // Subscribes before any work starts so creator progress is forwarded. The finally block
        // removes the handler so repeated Convert calls do not stack duplicate handlers.
        this.creator.ProgressChanged += Creator_ProgressChanged;
        // Clearing the flag here means a Stop issued before or between runs does not abort this
        // run.
        this.creator.IsStopFlag = false;
        ProgressChanged(0, 1, "Open files.");

        CQ1DataFiles files = new CQ1DataFiles();
        files.Open(path);
        files.UpdateFileInfos();

        // The hash may be null, because CreateHash turns every error into null.
        dbCreateParameter.Hash = this.CreateHash(path);
        this.creator.CreateDatabase(files, path, dbCreateParameter);
      }
      catch (Exception e) {
        result.Exception = e;
        result.Result = false;
      }
      finally {
        this.creator.ProgressChanged -= Creator_ProgressChanged;
      }
      result.ReturnTime = DateTimeOffset.Now;
      return result;
    }

    /// <summary>
    /// Re-raises the creator's progress on this instance's event with the arguments unchanged.
    /// </summary>
    private void Creator_ProgressChanged(int count, int maxCount, string message) {
        ProgressChanged(count, maxCount, message);
    }

    /// <summary>
    /// 中断命令
    /// </summary>
    public void Stop() {
      // Only sets a flag; the creator decides when to check it, so the stop is not immediate.
      this.creator.IsStopFlag = true;
    }

    /// <summary>
    /// ハッシュ値計算を行います
    /// </summary>
    /// <param name="path"></param>
    /// <returns></returns>
    public string CreateHash(string path) {
      // Returns null on any error, including GetFile returning null, which makes fileInfo.Exists
      // throw inside the try. Single quotes are removed from the whole file text before hashing,
      // so two files that differ only in apostrophes hash the same.
      string hash = null;
      try {
        FileInfo fileInfo = MetaDataManager.GetFile(path, CQ1DataFiles.Imaging_Result_Names);
        if (fileInfo.Exists) {
          using (FileStream fs = new FileStream(fileInfo.FullName, FileMode.Open, FileAccess.Read)) {
            using (StreamReader sr = new StreamReader(fs)) {
              hash = PF.Utility.DataRegister.CreateHash(sr.ReadToEnd().Replace("'", ""));
              sr.Close();
            }
            fs.Close();
          }
        }
      }
      catch {
        // エラーが出ても無視する
      }
      return hash;
    }

    /// <summary>
    /// TimeMode comes from DefaultTimeMode unless convParam[0] is given. That value must be a boxed
    /// ImagingTimeMode or int, and any other type makes the cast throw InvalidCastException.
    /// </summary>
    public MetaDataConvertParameter CreateParameter(string convertUser, string convertMachineIP, object[] convParam) {
      CQ1MetaDataConvertParameter parameter = new CQ1MetaDataConvertParameter() {
        ConvertUser = convertUser,
        ConvertMachineIP = convertMachineIP,
        AddMetadataPath = "PFCommon" + PF.ModelCommon.FolderUtil.DSC + "Metadata",
        TimeMode = CQ1MetaDataConvertor.DefaultTimeMode,
      };

      if (convParam != null && convParam.Length > 0) {
        parameter.TimeMode = (CQ1MetaDataConvertParameter.ImagingTimeMode)convParam[0];
      }
      return parameter;
    }

    /// <summary>
    /// Returns true when there is no path or no existing metadata file. Otherwise returns true only
    /// if some block in that metadata has TMax greater than 1, and an empty block list gives false.
    /// </summary>
    public bool CheckReConvert(string path, string metaDataPath, object[] convParam) {
      if (path == null || metaDataPath == null || !File.Exists(metaDataPath)) { return true; }

      MeasurementMetaData metaData = MeasurementMetaData.Open(metaDataPath);
      bool result = false;
      foreach (MeasurementBlock block in metaData.MeasurementBlockList) {
        result = (block.TMax > 1);
        if (result) { break; }
      }
      metaData.Dispose();
      return result;
    }

    /// <summary>
    /// Returns null when there is no source path, true when the metadata file is absent, and false
    /// otherwise.
    /// </summary>
    public bool? CheckReConvertFromTile(string path, string metaDataPath) {
      if (path == null) { return null; }
      if (metaDataPath == null || !File.Exists(metaDataPath)) { return true; }

      return false;
    }

  }
}
