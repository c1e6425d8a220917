/*
 * Converts an image folder into a metadata database through a ManualDatabaseCreator.
 * CreateParameter produces the ManualMetaDataConvertParameter, and Convert wraps it in a
 * DatabaseCreateParameter with a start time, a file name and a folder hash before handing it to
 * the creator. Progress from the creator is forwarded through ProgressChanged for as long as the
 * run lasts. Stop sets a flag on the same creator, and failures come back inside the ResultObj
 * instead of as exceptions.
 */
using System;
using System.Linq;
using System.Text;
using System.IO;

using Welbetor.LS.Utility.SQLite;

namespace Welbetor.LS.PFData.MetaData.Manual
{
    /// <summary>
    /// メタデータ変換クラスの実装の１つで、画像フォルダの画像を変換する。
    /// </summary>
    public class ManualMetaDataConvertor : IMetaDataConvertor
    {
        public const string name = "ManualMetaDataConvertor";
        /// <summary>
        /// パスから画像データを取得する
        /// </summary>
        public const string target = "Image Folder";

        public const string version = "001";


        /// <summary>
        /// One creator per instance, shared by Convert and Stop; CopyInstance gives a new convertor
        /// with its own creator, so stopping one leaves another running.
        /// </summary>
        ManualDatabaseCreator creator = new ManualDatabaseCreator();
        /// <summary>
        /// Static and public, so every instance sees the same value; the static constructor sets it
        /// to true.
        /// </summary>
        public static bool canConverting;

        static ManualMetaDataConvertor()
        {
            canConverting = true;
        }
        public string Target
        {
            get { return target; }
        }

        public string Version
        {
            get { return version; }
        }

        public IMetaDataConvertor CopyInstance()
        {
            return new ManualMetaDataConvertor();
        }

        public ResultObj CanConvert(string path)
        {
            // The result is true on both paths; when canConverting is false, only the ReturnTime
            // refresh is skipped.
            ResultObj result = new ResultObj(true, DateTimeOffset.Now);

            if (!canConverting)
                return result;

            result.ReturnTime = DateTimeOffset.Now;
            return result;
        }

        public ResultObj Convert(string path, MetaDataConvertParameter parameter)
        {

            //------------- Manual Only --------------
            DateTimeOffset convTime = DateTimeOffset.Now;

            ResultObj result = new ResultObj(true, convTime);

            //変換情報

            DatabaseCreateParameter parameters = new DatabaseCreateParameter
            {
                ConvertStartTime = convTime,
                MetaDataConvertParameter = parameter,
                MetadataFileName = MetaDataManager.CreateMetaDataFileName(this, convTime)
            };

            try
            {
                creator.ProgressChanged += new Action<int, int, string>(Creator_ProgressChanged);
                // Reset before each run so that a Stop issued during an earlier conversion does
                // not end this one.
                creator.IsStopFlag = false;
                // CreateHash catches its own errors and returns null, so a path that is not an
                // existing directory leaves Hash null rather than failing the conversion.
                parameters.Hash = CreateHash(path);
                //変換関数を実行
                creator.CreateDatabase(path, parameters);
            }
            catch (Exception ex)
            {
                // Any exception from hashing or from the creator is returned in the result with
                // Result false instead of propagating to the caller.
                result.Exception = ex;
                result.Result = false;
            }
            finally
            {
                // A new delegate for the same method and instance compares equal to the one added,
                // so this removes the subscription even when CreateDatabase throws.
                creator.ProgressChanged -= new Action<int, int, string>(Creator_ProgressChanged);
            }
            //------------- Manual Only --------------
            result.ReturnTime = DateTimeOffset.Now;

            return result;
    
        }

        void Creator_ProgressChanged(int count, int maxCount, string message)
        {
            // ProgressChanged starts with an empty handler, so Invoke has a target even when
            // nothing has subscribed.
            ProgressChanged.Invoke(count, maxCount, message);
        }

        /// <summary>
        /// ProgressBar表示を実装する場合はこのイベントを実装してください。
        /// </summary>
        public event Action<int, int, string> ProgressChanged = (count, maxCount, message) => { return; };

        public void Stop()
        {
            creator.IsStopFlag = true;
        }

        public string CreateHash(string path)
        {
            string hash = null;

            try
            {
                if (Directory.Exists(path))
                {
                    StringBuilder str = new StringBuilder();
                    // A new GUID comes first, so each call yields a different hash for the same
                    // folder.
                    str.Append(Guid.NewGuid().ToString());
                    // Path.GetDirectoryName returns the parent of path rather than the folder
                    // itself; for a path a\b it appends a.
                    String folderName = Path.GetDirectoryName(path);
                    str.Append(folderName);

                    hash = Welbetor.LS.PF.Utility.DataRegister.CreateHash(str.ToString());

                }
            }
            catch
            { 
            }
            // Null when path is not an existing directory or when hashing threw.
            return hash;
        }

        /// <summary>
        /// The manual settings (plate, optics, image layout) come from the caller as the first
        /// conversion argument; without one the defaults of ManualMetaDataConvertParameter are used.
        /// </summary>
        public MetaDataConvertParameter CreateParameter(string convertUser, string convertMachineIP, object[] convParam)
        {
            ManualMetaDataConvertParameter parameter = null;
            if (convParam != null && convParam.Length > 0)
            {
                // A first argument of another type yields null from as and falls back to the
                // defaults; a matching one is used as is, not copied, so the next two lines change
                // the caller's object.
                parameter = convParam[0] as ManualMetaDataConvertParameter;
            }
            if (parameter == null)
            {
                parameter = new ManualMetaDataConvertParameter();
            }
            parameter.ConvertUser = convertUser;
            parameter.ConvertMachineIP = convertMachineIP;
            return parameter;
        }

        /// <summary>
        /// メタデータ再変換可否
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public bool CheckReConvert(string path, string metaDataPath, object[] convParam)
        {
            //未実装
            return false;
        }

        /// <summary>
        /// メタデータ再変換可否
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public bool? CheckReConvertFromTile(string path, string metaDataPath)
        {
            //損傷・データ不正の場合判定不能
            if (path == null)
                return null;
            if (metaDataPath == null)
                return null;
            // With both paths given and the metadata file present, the answer is false; no further
            // check is made.
            if (!File.Exists(metaDataPath))
                return null;

            //未実装
            return false;
        }

    }
}
