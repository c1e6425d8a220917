/*
 * Converts a measurement folder into a metadata database by handing the opened data files and a
 * parameter set to a database creator, and decides whether an existing metadata file must be
 * rebuilt. CanConvert checks which files the folder holds. Convert opens them, hashes the detail
 * file plus the start of the correction log, and runs the creator while relaying its progress;
 * Stop sets the creator's stop flag. CheckReConvert and CheckReConvertFromTile read the convertor
 * name and version stored in an existing metadata file, and for files made at version 001 they
 * inspect the measurement settings for lens or tiling changes.
 */
using System;
using System.Linq;
using System.Text;
using Welbetor.LS.Utility.SQLite;
using System.IO;
using Welbetor.LS.BTS.Measurement.Data;

using Welbetor.LS.PF.Utility;
using Welbetor.LS.PF.ModelCommon;

namespace Welbetor.LS.PFData.MetaData.CV7_8k
{
    /// <summary>
    /// MeasurementMetaDataManager名前空間で所有しているIMetaDataConvertorインターフェースの
    /// CV7000/CV8000バージョンを実装するクラスです。
    /// 
    /// このクラスは、MeasurementMetaDataManager機能のスレーブ側です。
    /// 本クラスがマスター側の参照を行うことは原則ありません。
    /// スレーブクラスがマスタークラスの参照を行ってしまうと、機能が肥大化し
    /// クラス間の結合度が大きくなる事になります。
    /// 
    /// MeasurementMetaDataManager機能からスレーブ側の参照を行う場合は、
    /// 毎回、新しいインスタンスを生成した参照を行ってください。
    /// </summary>

    public class CV7_8kMetaDataConvertor : IMetaDataConvertor
    {

        /// <summary>
        /// このIMetaDataConvertorの名称（定数）
        /// </summary>
        public const string name = "CV7-8kMetaDataConvertor";
        /// <summary>
        /// Target and version are returned by the Target and Version properties, and HasError
        /// compares the version stored in a metadata file against version.
        /// </summary>
        public const string target = "CV7000 or CV8000";
        public const string version = "002";

        //Hash値の変更で変換済み判断を変更するためのバージョンを用意（変更前）
        private const string oldVersion_001 = "001";

        //変換処理が可能かどうか
        public static bool canConverting = false;
        /// <summary>
        /// Conversion is allowed only if constructing a MeasurementDetail succeeds. Any exception
        /// leaves canConverting false, which makes CanConvert always report false.
        /// </summary>
        static CV7_8kMetaDataConvertor()
        {
            try
            {
                canConverting = new MeasurementDetail() != null;
            }
            catch { canConverting = false; }
        }

        /// <summary>
        /// 変換を実行するクラスの本体
        /// </summary>
        private CV7_8kDatabaseCreator creator = new CV7_8kDatabaseCreator();

        /// <summary>
        /// 現在変換しているターゲット名
        /// 
        /// 例)"CV7000" or "CV8000"
        /// </summary>
        public string Target
        {
            get
            {
                return target;
            }
        }

        /// <summary>
        /// 現在データベース作成に使用しているバージョン番号。
        /// </summary>
        public string Version
        {
            get
            {
                return version;
            }
        }

        /// <summary>
        /// 現在変換中の進捗を通知します。
        /// 第1引数：現在の処理位置
        /// 第2引数：最大処理値
        /// 第3引数：現在の作業状況
        /// </summary>
        public event Action<int, int, string> ProgressChanged = delegate { };

        /// <summary>
        /// A fresh instance has its own creator, so its stop flag and progress subscriptions are
        /// not shared with this one.
        /// </summary>
        public IMetaDataConvertor CopyInstance()
        {
            return new CV7_8kMetaDataConvertor();
        }

        /// <summary>
        /// 指定された測定フォルダをメタデータ変換するための事前チェックを行います。
        /// </summary>
        /// <param name="path">対象の測定フォルダ</param>
        /// <returns>変換可能であればTrue</returns>
        public ResultObj CanConvert(string path)
        {
			ResultObj resObj = new ResultObj(false, DateTimeOffset.Now);

			// The result stays false when conversion is not possible or when the folder does not
			// exist.
			if (!canConverting) return resObj;

			var dir = new DirectoryInfo(path);
			if (Directory.Exists(path) == true)
			{
				bool existsDetail = MetaDataManager.GetFile(path, "MeasurementDetail.mrf") != null;
				bool existsResult = MetaDataManager.GetFile(path, "MeasurementResult.xml") != null;
				// The folder is convertible only when the detail file exists and the result file
				// does not; a folder with both returns false.
				resObj.Result = (existsDetail && !existsResult);
			}

            resObj.ReturnTime = DateTimeOffset.Now;
            return resObj;
        }

        /// <summary>
        /// メタデータ変換を行います。
        /// 
        /// 第1引数：計測データフォルダのパス
        /// 
        /// 例) @"C:\CytoTron_C\20101215145555";
        /// </summary>
        public ResultObj Convert(string path, MetaDataConvertParameter parameter)
        {
            DateTimeOffset returnTime = DateTimeOffset.Now;

            // Starts as success and is set to false only if a step below throws. The same start
            // time feeds both ConvertStartTime and the metadata file name.
            var resObj = new ResultObj(true ,returnTime);

            // DBへ変換した時刻を保存する必要があるので、変換開始したこの時刻でデータを
            // 作成しているGUIDを作成する。
            // このとき、メタデータファイル名も作成しておくと作業がしやすい。
            var dbParam = new DatabaseCreateParameter()
            {
                ConvertStartTime = returnTime,
                MetaDataConvertParameter = parameter != null ? parameter : MetaDataConvertParameter.GenDefault(),
                MetadataFileName = MetaDataManager.CreateMetaDataFileName(
                                    this, returnTime)
            };

            try
            {
                // The handler is added here and removed in finally, so repeated calls do not relay
                // each progress event more than once.
                creator.ProgressChanged += Creator_ProgressChanged;

                // Clears any stop request left over from an earlier Stop, so this run is not cut
                // short.
                creator.IsStopFlag = false;

                ProgressChanged(0, 1, "Open files.");

                // データベースを作成するプロセスを作る
                var dataFiles = new CV7_8kDataFiles();
                // The files are opened before the hash is made and before the creator runs. A
                // failure here skips both steps and is reported through the result.
                dataFiles.Open(path);

                // データファイルハッシュ値を作成
                dbParam.Hash = CreateHash(path);

                //コンバート処理
                creator.CreateDatabase(dataFiles, path, dbParam);
            }
            catch (Exception exc)
            {
                // Exceptions are not rethrown; callers see them only in the returned result.
                resObj.Exception = exc;
                resObj.Result = false;
            }
            finally
            {
                creator.ProgressChanged -= Creator_ProgressChanged;
            }

            resObj.ReturnTime = DateTimeOffset.Now;

            return resObj;
        }

        /// <summary>
        /// 作成中のプログレスイベントを中継します。
        /// </summary>
        /// <param name="count"></param>
        /// <param name="maxCount"></param>
        /// <param name="message"></param>
        private void Creator_ProgressChanged(int count, int maxCount, string message)
        {
            ProgressChanged(count, maxCount, message);
        }

        /// <summary>
        /// 現在の変換作業を停止させます。
        /// </summary>
        public void Stop()
        {
            creator.IsStopFlag = true;
        }

        /// <summary>
        /// Hashes the detail file's text with apostrophes removed, followed by the first ten lines
        /// of the correction log. All exceptions are swallowed, so the result is null if the detail
        /// file cannot be found or read.
        /// </summary>
        public string CreateHash(string path)
        {
            string hash = null;
            try
            {
                FileInfo detailFile = MetaDataManager.GetFile(path, "MeasurementDetail.mrf");
                if (detailFile.Exists)
                {
                    using (var fs = new FileStream(detailFile.FullName, FileMode.Open, FileAccess.Read))
                    using (var sr = new StreamReader(fs))
                    {
                        StringBuilder sb = new StringBuilder();
                        sb.Append(sr.ReadToEnd().Replace("'",""));
                        sb.Append(ReadSubHashValue(path, 10).Replace("'", ""));
                        hash = DataRegister.CreateHash(sb.ToString());
                        sr.Close();
                    }
                }

            }
            catch { }

            return hash;
        }

        /// <summary>
        /// 測定フォルダからハッシュを作るためにデータを取得する。
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        private string ReadSubHashValue(string path, int maxLine)
        {
            // Returns an empty string when no log file is found, so the hash then depends on the
            // detail file alone.
            var ans = "";

            //測定時にハッシュ値を作成
            FileInfo logFile = MetaDataManager.GetFile(path, CV7_8kDataFiles.Image_Correction_Log_Names);
            if (logFile != null && logFile.Exists)
            {
                using (var fs = new FileStream(logFile.FullName, FileMode.Open, FileAccess.Read))
                using (var sr = new StreamReader(fs))
                {
                    StringBuilder sb = new StringBuilder();
                    // Reads at most maxLine lines, stopping early at the end of the file, and
                    // joins them with no separator.
                    for (int i = 0; sr.Peek() > -1 && i < maxLine; i++)
                    {
                        sb.Append(sr.ReadLine());
                    }
                    ans = sb.ToString();
                }
            }

            return ans;

        }

        /// <summary>
        /// 変換に必要なパラメータを生成する
        /// 
        /// 引数 convParam には何も使用していないのでnullを指定します。
        /// </summary>
        /// <param name="convertUser"></param>
        /// <param name="convertMachineIP"></param>
        /// <param name="convParam"></param>
        /// <returns></returns>
        public MetaDataConvertParameter CreateParameter(string convertUser, string convertMachineIP, object[] convParam)
        {
            // convParam is not read. AddMetadataPath is PFCommon and Metadata joined by the folder
            // separator.
            var param = new MetaDataConvertParameter()
            {
                ConvertUser = convertUser,
                ConvertMachineIP = convertMachineIP,
                AddMetadataPath = "PFCommon" +
                    FolderUtil.DSC + "Metadata"
            };
            return param;
        }

        public bool CheckReConvert(string path, string metaDataPath, object[] convParam)
        {

            // Missing inputs or a missing metadata file mean a conversion is needed; otherwise the
            // answer is HasError's result.
            if (path == null || metaDataPath == null || File.Exists(metaDataPath) == false) return true;

            string convertName;
            string convertVersion;
            MeasurementSetting mes;
            return HasError(path, metaDataPath, out convertName,out convertVersion,out mes);

        }

		/// <summary>
		/// タイル撮像の有無から再変換が必要かどうかを判定します。
		/// </summary>
		/// <param name="path"></param>
		/// <param name="metaDataPath"></param>
		/// <returns>true : 再変換をしたい false : 再変換不要 null : 判定が出来ない (処理不能)</returns>
        public bool? CheckReConvertFromTile(string path, string metaDataPath)
        {
            //タイル対応：CV7000とCV8000のみ再変換チェックを行う
            if (path == null) return null;// I don't know

            // null is returned only for a null path. A missing metadata file means the folder
            // should be reconverted.
            if (metaDataPath == null || File.Exists(metaDataPath) == false) return true;

            string convertName;
            string convertVersion;
            MeasurementSetting mes = null;
            if (HasError(path, metaDataPath, out convertName, out convertVersion, out mes)) return true;// true means reconvert!!

            bool ans = false;
            // Only files made by this convertor at version 001 are checked for tiling; any other
            // name or version returns false here.
            if (convertName == CV7_8kMetaDataConvertor.name && convertVersion == CV7_8kMetaDataConvertor.oldVersion_001)
            {
                // Settings already loaded by HasError are reused; they are read here only when
                // HasError left mes null.
                if (mes == null)
                {
                    var dataFiles = new CV7_8kDataFiles();
                    MeasurementDetail measurementDetail = dataFiles.ReadMeasurementDetail(path);
                    mes = dataFiles.ReadMeasurementSetting(path, measurementDetail.MeasurementSettingFileName);
                }

                //メジャー設定を調べて、タイル撮像している場合は再変換する
                foreach (var timeline in mes.Timelapse.Timeline)
                {
                    // A single timeline that uses the TiledPosition method is enough to ask for
                    // reconversion.
                    ans = timeline.PointSequence.Method == "TiledPosition";
                    if (ans) break;
                }

            }

            return ans;
        }

		/// <summary>
		/// Returns true when the metadata file cannot be opened or read, or when it was made at
		/// version 001 and a channel's water lens setting has changed. Unlike CheckReConvert, it
		/// returns false for null inputs or a missing file. The out values stay null unless the
		/// file was read.
		/// </summary>
		private bool HasError(string path, string metaDataPath, out string convertorName, out string convetorVersion, out MeasurementSetting mes)
		{
			bool ans = false;
			convertorName = null;
			convetorVersion = null;
			mes = null;
			if (path == null || metaDataPath == null || File.Exists(metaDataPath) == false) return ans;

			try
			{

				var metaData = MeasurementMetaData.Open(metaDataPath);
				convertorName = metaData.DBInfo.ConvertorName;
				convetorVersion = metaData.DBInfo.ConvertorVersion;
				var ok = convertorName == CV7_8kMetaDataConvertor.name
							&& convetorVersion == CV7_8kMetaDataConvertor.version;

				metaData.Dispose();

				// Only the version is checked here, not the convertor name. A file at any other
				// version that does not match returns false without further checks.
				if (ok == false && convetorVersion == CV7_8kMetaDataConvertor.oldVersion_001)
				{
					var dataFiles = new CV7_8kDataFiles();
					MeasurementDetail measurementDetail = dataFiles.ReadMeasurementDetail(path);
					mes = dataFiles.ReadMeasurementSetting(path, measurementDetail.MeasurementSettingFileName);

					foreach (var ch in mes.ChannelList.Channel)
					{
						//防水の切り替えがあった場合は再変換する
						if (ch.IsWaterLens != ch.IsWaterLensOld)
						{
							ans = true;
							break;
						}
					}

				}
			}
			catch
			{
				// Any failure while reading counts as needing reconversion.
				ans = true;
			}

			return ans;
		}

	}
}
