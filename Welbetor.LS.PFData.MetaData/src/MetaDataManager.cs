/*
 * Supplies the shared pieces of metadata conversion: parameter holders, a stop exception, and
 * static helpers in MetaDataManager. The static constructor registers the known converters once,
 * and GetConvertor hands out a copy of the first one that accepts a path. MetaDataConvertParameter
 * turns an optional extra relative path into the output folder, and into the number of levels that
 * folder sits below the base folder. The file-name helpers build names of the form
 * prefix_version_timestamp plus extension, for both the measurement metadata file and the extra
 * information file.
 */
using System;
using System.Collections.Generic;
using System.IO;

using Welbetor.LS.PF.Utility;
using Welbetor.LS.Utility;
using Welbetor.LS.Utility.SQLite;
using Welbetor.LS.PFData.MetaData.CQ1;
using Welbetor.LS.PFData.MetaData.CV7_8k;
using Welbetor.LS.PFData.CQ1Model;
using Welbetor.LS.PFData.CV7_8kModel;


namespace Welbetor.LS.PFData.MetaData
{
    /// <summary>
    /// Plain holder grouping what creating one metadata database needs: target file name,
    /// conversion start time, data hash and conversion parameters. It does no validation.
    /// </summary>
    internal class DatabaseCreateParameter
    {
        /// <summary>
        /// 測定メタデータファイル名 （フルパス）
        /// </summary>
        string metadataFileName;
        public string MetadataFileName
        {
            get
            {
                return this.metadataFileName;
            }
            set
            {
                this.metadataFileName = value;
            }
        }

        /// <summary>
        /// メタデータ変換開始日時
        /// </summary>
        DateTimeOffset convertStartTime;
        public DateTimeOffset ConvertStartTime
        {
            get
            {
                return this.convertStartTime;
            }
            set
            {
                this.convertStartTime = value;
            }
        }

        /// <summary>
        /// データのハッシュ値（SHA256形式，64文字の16進数で表現）
        /// </summary>
        string hash;
        public string Hash
        {
            get
            {
                return this.hash;
            }
            set
            {
                this.hash = value;
            }
        }

        /// <summary>
        /// 計測メタデータ変換パラメータ
        /// </summary>
        MetaDataConvertParameter metaDataConvertParameter;
        public MetaDataConvertParameter MetaDataConvertParameter
        {
            get
            {
                return this.metaDataConvertParameter;
            }
            set
            {
                this.metaDataConvertParameter = value;
            }
        }
    }

    /// <summary>
    /// 読込停止をシステムが行ったときにスローする例外
    /// </summary>
    public class StopException : System.Exception
    {
        public StopException()
        {

        }
        /// <summary>
        /// The message is passed straight to the base Exception.
        /// </summary>
        public StopException(string message) : base(message) { }
    }

    /// <summary>
    /// 計測メタデータ変換パラメータ
    /// </summary>
    public class MetaDataConvertParameter
    {
        /// <summary>
        /// メタデータ変換ユーザー
        /// </summary>
        string convertUser;
        public string ConvertUser
        {
            get
            {
                return this.convertUser;
            }
            set
            {
                this.convertUser = value;
            }
        }

        /// <summary>
        /// メタデータ変換マシンIP
        /// </summary>
        string convertMachineIP;
        public string ConvertMachineIP
        {
            get
            {
                return this.convertMachineIP;
            }
            set
            {
                this.convertMachineIP = value;
            }
        }

        /// <summary>
        /// 計測メタデータファイルを格納するフォルダへの追加パス
        /// </summary>
        string addMetadataPath;
        public string AddMetadataPath
        {
            get
            {
                return this.addMetadataPath;
            }
            set
            {
                this.addMetadataPath = value;
            }
        }

        /// <summary>
        /// Returns a new parameter object with user and IP filled by SetDefault. AddMetadataPath
        /// stays null, so GetMetadataFolderPath returns the base path unchanged.
        /// </summary>
        internal static MetaDataConvertParameter GenDefault()
        {
            var instance = new MetaDataConvertParameter();
            SetDefault(instance);
            return instance;
        }

        internal static void SetDefault(MetaDataConvertParameter instance)
        {
            // The user is the current account name with (Windows) appended, and the IP is the
            // literal text not set. An existing AddMetadataPath is left as it was.
            instance.convertUser = Environment.UserName + "(Windows)";
            instance.convertMachineIP = "not set";
        }

        /// <summary>
        /// 計測メタデータを出力するフォルダのパスを取得する。
        /// </summary>
        /// <param name="basePath">Bptml(data.xml)のフォルダパス</param>
        internal string GetMetadataFolderPath(string basePath)
        {
            // Null or empty means no extra folder. Path.Combine returns AddMetadataPath alone when
            // it is rooted, so an absolute value replaces basePath rather than extending it.
            if (AddMetadataPath != null && AddMetadataPath != string.Empty)
            {
                return Path.Combine(basePath, AddMetadataPath);
            }
            else
            {
                return basePath;
            }
        }
        /// <summary>
        /// メタデータファイル用フォルダパスと、data.xmlフォルダパスの差から、data.xmlフォルダからの差分フォルダ数を取得する。
        /// </summary>
        /// <param name="basePath">data.xmlフォルダのフルパス</param>
        /// <returns>メタデータファイル用フォルダからbasePathまでの階層数</returns>
        internal int GetBaseFolderUpperCount(string basePath)
        {
            // Counts parent steps from the metadata folder back to basePath. Example: basePath
            // C:\data with AddMetadataPath meta\v1 gives C:\data\meta\v1, whose parents are
            // C:\data\meta (count 1) and C:\data (count 2), so 2 is returned.
            string metaFullPath = GetMetadataFolderPath(basePath);
            if (metaFullPath == basePath)
            {
                return 0;
            }

            int count = 0;
            DirectoryInfo di = new DirectoryInfo(metaFullPath);
            // Matching is exact string equality against DirectoryInfo.FullName, so basePath must
            // be a full path spelled the same way, including case and separators. If it is never
            // met, the walk reaches the root and throws.
            while (di.FullName != basePath)
            {
                if (di.Parent == null)
                {
                    throw new Exception("Invalid path");
                }
                di = di.Parent;
                count++;
            }

            return count;
        }
    }

    /// <summary>
    /// 計測メタデータを取り扱うラッパークラス
    /// </summary>
    public class MetaDataManager
    {
        #region MetaData files
        /// <summary>
        /// 計測メタデータのファイル名プレフィクス
        /// </summary>
        const string metaDataPrefix = "MeasurementMeta";

        /// <summary>
        /// 計測メタデータのファイル名拡張子
        /// </summary>
        const string metadataExtension = ".mmd";

        /// <summary>
        /// 計測メタデータのファイル名プレフィクス
        /// </summary>
        public static string MetaDataPrefix
        {
            get { return metaDataPrefix; }
        }

        /// <summary>
        /// 計測メタデータのファイル名拡張子
        /// </summary>
        public static string MetaDataExtension
        {
            get { return metadataExtension; }
        }

        const string exMetaDataPrefix = "ExMeta";
        const string exMetadataExtension = ".emd";

        /// <summary>
        /// 付加情報ファイルのファイル名のプレフィックス
        /// </summary>
        public static string ExMetaDataPrefix
        {
            get { return exMetaDataPrefix; }
        }

        /// <summary>
        /// 付加情報ファイルの拡張子
        /// </summary>
        public static string ExMetadataExtension
        {
            get { return exMetadataExtension; }
        }
        #endregion MetaData files

        /// <summary>
        /// Shared by all callers and filled only in the static constructor; the public getter
        /// returns this same mutable list.
        /// </summary>
        static List<IMetaDataConvertor> convertorList = new List<IMetaDataConvertor>();

        /// <summary>
        /// サポートする装置一覧
        /// </summary>
        public static List<IMetaDataConvertor> ConvertorList { get { return convertorList; } }

        /// <summary>
        /// 静的コンストラクタ
        /// </summary>
        static MetaDataManager()
        {
            // Each converter is constructed in its own try, so a constructor that throws only
            // leaves that converter out. The list can end up with two, one or no entries, and CQ1
            // is tried first when present.
            try
            {
                convertorList.Add(new CQ1MetaDataConvertor());
            }
            catch { }

            try
            {
                convertorList.Add(new CV7_8kMetaDataConvertor());
            }
            catch { }
        }

        /// <summary>
        /// 市版用変換要否確認と変換器のファクトリー
        /// </summary>
        /// <param name="path">MEASUREMENT.htmlおよびusermeasurement.html、もしくはそれらが存在するフォルダのフルパス。</param>
        public static IMetaDataConvertor GetConvertor(string path)
        {
            // Converters are asked in list order, and the first whose CanConvert(path).Result is
            // true wins; a copy from CopyInstance is returned, not the registered instance. Null
            // means no converter accepted the path, including when the list is empty.
            IMetaDataConvertor convertor = null;

            foreach (var item in convertorList)
            {
                if (item.CanConvert(path).Result)
                {
                    convertor = item.CopyInstance();
                    break;
                }
            }

            return convertor;
        }

        #region 計測メタデータ出力パス取得

        /// <summary>
        /// Returns null when the combined path is not an existing file.
        /// </summary>
        internal static System.IO.FileInfo GetFile(string path, string name)
        {
            string fileName = Path.Combine(path, name);
            if (File.Exists(fileName))
            {
                return new FileInfo(fileName);
            }
            return null;
        }

        internal static System.IO.FileInfo GetFile(string path, List<string> contains)
        {
            System.IO.FileInfo fileInfo = null;
            // Candidates are checked in list order and the first existing one wins; null if none
            // exists or the list is empty.
            foreach (var item in contains)
            {
                string fileName = Path.Combine(path, item);
                if (File.Exists(fileName))
                {
                    fileInfo = new FileInfo(fileName);
                    break;
                }
            }
            return fileInfo;
        }
        #endregion 計測メタデータ出力パス取得

        //--------------------------------------------------
        internal static void DeleteFile(string path)
        {
            // The error from FileUtil.DeleteFile and any exception are both discarded, so the
            // caller gets no signal about whether the file was removed.
            try
            {
                Exception err = null;
                FileUtil.DeleteFile(path, out err);
            }
            catch
            {

            }
        }
        //--------------------------------------------------
        internal static string CreateMetaDataFileName(IMetaDataConvertor conv, DateTimeOffset time)
        {
            // Builds MeasurementMeta_<Version>_<yyyyMMdd>_<HHmmss>.mmd. The timestamp uses the
            // clock time in time's own offset with a 24-hour hour and one-second resolution, so
            // two names made in the same second for the same version are equal.
            return MetaDataPrefix + "_" + conv.Version + "_" + time.ToString("yyyyMMdd_HHmmss") + MetaDataExtension;
        }
        //--------------------------------------------------
        /// <summary>
        /// 付加情報ファイル名生成
        /// </summary>
        /// <param name="ver">計測メタデータのバージョン</param>
        /// <param name="time">付加情報ファイル生成時刻</param>
        public static string CreateExMetaDataFileName(string ver, DateTimeOffset time)
        {
            // Same pattern with the ExMeta prefix and the .emd extension, using the given version
            // string instead of a converter's Version.
            return ExMetaDataPrefix + "_" + ver + "_" + time.ToString("yyyyMMdd_HHmmss") + ExMetadataExtension;
        }
    }
}
