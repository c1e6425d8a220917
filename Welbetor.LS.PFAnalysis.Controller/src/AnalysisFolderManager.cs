/*
 * Creates an analysis folder under a measurement folder and fills it with the files that mark the
 * start and end of an analysis run. The folder is named either by a time stamp or by a given name.
 * A caller first gets the folder and the start time, then calls a SaveFilesOfAnalysisStart
 * overload. That overload builds the feature and region databases, either new or copied from an
 * earlier analysis folder, and then writes the protocol, the begin result file, a copy of the
 * extra metadata file and the view setting. SaveFilesOfAnalysisEnd later writes the end result
 * file and stamps the end time into the feature database. The class keeps no state; everything
 * passes through parameters and returned tuples.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Threading;
using Welbetor.LS.PFAnalysis.Model;
using Welbetor.LS.PFAnalysis.DBManager;
using Welbetor.LS.PFAnalysis.Region;
using Welbetor.LS.PF.Utility;
using Welbetor.LS.PFData.MetaData;
using Welbetor.LS.PFData.MetaData.Ex;
using Welbetor.LS.PF.ModelCommon;
using DBInfo = Welbetor.LS.PFAnalysis.DBManager.DBInfo;

namespace Welbetor.LS.PFAnalysis.Controller
{
    /// <summary>解析用フォルダの作成を行う</summary>
    public class AnalysisFolderManager
    {
        #region 解析用フォルダ作成

        /// <summary>解析用フォルダ名を取得する</summary>
        /// <param name="startAnalysisTime"></param>
        public static string GetAnalysisFolderName(DateTimeOffset startAnalysisTime, string suffix)
        {
            // The 14-digit year-to-second form makes folder names sort in time order as plain
            // strings. It also means two runs started within the same second get the same name,
            // which the retry loop in CreateAnalysisFolderInsertDateTime has to handle.
            var defaultFileName = startAnalysisTime.ToString("yyyyMMddHHmmss");

            // suffixが与えられたとき
            if (suffix != null)
            {
                // A null suffix leaves only the 14 digits; a suffix "Run" gives the 14 digits
                // followed by "_Run".
                defaultFileName = defaultFileName + "_" + suffix;
            }

            return defaultFileName;
        }

        /// <summary>デフォルトの解析フォルダを生成する(解析開始時刻挿入型)</summary>
        /// <remarks>解析開始時刻その後の数字がディレクトリとして生成されるより優先的に配置されるためDo-While回避ロジック入れて、解析開始時刻更新する</remarks>
        /// <param name="tagetFolder">測定フォルダパス</param>
        /// <param name="startAnalysisTime">解析開始時刻</param>
        /// <param name="suffix">解析信号フォルダ名のサフィックス</param>
        public string CreateAnalysisFolderInsertDateTime(string tagetFolder, out DateTimeOffset startAnalysisTime, string suffix, bool isCreating)
        {
            // フォルダが作成できないときは計5回まで再実行
            var isSuccessCreateFolder = false;
            // There are five attempts, with a 250 ms wait after each name clash. Since the name
            // changes only once per second, a clash usually needs several waits before the clock
            // reaches a new second, and five clashes in a row end the loop with no name.
            const int numOfRetry = 5;
            const int waitTimeMs = 250;
            // This stays null unless an attempt succeeds, so null is the failure result the caller
            // has to check.
            string analysisFolderName = null;

            // 解析開始時刻の整形
            startAnalysisTime = DateTimeOffset.Now;

            // Each attempt rebuilds the name from startAnalysisTime, which changes only after a
            // clash, so on success the out time matches the returned name. After a final clash it
            // holds the time taken after the last wait, which names no folder.
            for (int i = 0; i < numOfRetry; i++)
            {
                // 解析用フォルダ名の新バージョン(数字でソートしやすいように、解析開始時刻をyyyyMMddHHmmss形式で表現する)
                var defaultFileName = GetAnalysisFolderName(startAnalysisTime, suffix);

                // 解析フォルダの作成
                var analysisFolderPath = Path.Combine(tagetFolder, defaultFileName);
                try
                {
                    // Directory.CreateDirectory does not fail on a directory that already exists,
                    // so this check is what stops two runs in the same second from sharing one
                    // folder.
                    if (Directory.Exists(analysisFolderPath))
                    {
                        Thread.Sleep(waitTimeMs);       // 他に同じファイル名があった場合は一定時間待機する
                        startAnalysisTime = DateTimeOffset.Now;     // 解析開始時刻はフォルダ名よじつ渡すものに渡すべきのでここで時間更新する。
                    }
                    else
                    {
                        // With isCreating false nothing is written, yet the attempt still counts
                        // as a success, so the method then only picks a free name and its time.
                        if (isCreating) Directory.CreateDirectory(analysisFolderPath);
                        isSuccessCreateFolder = true;   // 第二引数指定によって作成したやつを返すのか作成していないのを返すのか切り替え
                    }
                }
                catch
                {
                    // A file-system exception counts as a failed attempt. Unlike a clash, the loop
                    // neither waits nor refreshes the time, so the next attempt retries the same
                    // name at once.
                    isSuccessCreateFolder = false;                    
                }
               

                // 設定が終わったらForループを抜ける
                if (isSuccessCreateFolder)
                {
                    // Only the folder name is returned, not the path combined with tagetFolder.
                    analysisFolderName = defaultFileName;
                    break;
                }
            }

            return analysisFolderName;
        }

        /// <summary>デフォルトの解析フォルダを生成する(指定フォルダ名)</summary>
        /// <param name="tagetFolder">測定フォルダパス</param>
        /// <param name="startAnalysisTime">解析開始時刻</param>
        /// <param name="folderName">解析信号フォルダ名</param>
        public string CreateAnalysisFolder(string tagetFolder, out DateTimeOffset startAnalysisTime, string folderName, bool isCreating)
        {
            // Unlike the time-stamped variant, this start time has no part in the folder name; it
            // is only the current time handed back.
            startAnalysisTime = DateTimeOffset.Now;
            var analysisFolderPath = Path.Combine(tagetFolder, folderName);


            try
            {
                // There is no retry here: an existing folder or any exception yields null, while
                // success returns the full combined path rather than just the name.
                if (System.IO.Directory.Exists(analysisFolderPath))
                {
                    analysisFolderPath = null;       // 他に同じファイル名があった場合は、エラーが起こるので戻り値はnullにして呼び出し側に対処をゆだねる。
                }
                else
                {
                    // With isCreating false the path is returned without creating anything; it
                    // only confirms the folder did not exist when checked.
                    if (isCreating) System.IO.Directory.CreateDirectory(analysisFolderPath);
                }
            }
            catch
            {
                analysisFolderPath = null;
            }

            return analysisFolderPath;
        }

        #endregion

        #region 解析開始時ファイル保存

        /// <summary>解析開始時のファイル群を保存する(flow2000との互換なし)</summary>
        /// <param name="analysisPath">解析ファイルの格納パス</param>
        /// <param name="protocol">解析プロトコル</param>
        public Tuple<Tuple<FeatureDB, DBInfo, List<ReagentInfo>>, RegionDB, AnalysisResult, string> SaveFilesOfAnalysisStart(string userName, string analysisPath, MeasurementMetaData metadata, ExMeasurementMetaData exMetadata, MeasurementBlock block, AnalysisProtocol protocol, AnalysisViewSetting analysisViewSetting, DateTimeOffset startTime, ExperimentInfo experimentInfo)
        {
            // 特徴量データベースを作成する
            var fdb = CreateFeatureDB(userName, analysisPath, block, protocol, startTime, experimentInfo);

            // 領域データベースを作成する
            var rdb = CreateRegionDB(userName, analysisPath, protocol, startTime);

            // ファイル内容を保存する
            return SaveFilesOfAnalysisStart(fdb, rdb, userName, analysisPath, metadata, exMetadata, block, protocol, analysisViewSetting, startTime, experimentInfo);
        }

        /// <summary>解析開始時のファイル群を保存する(flow2000との互換なし)</summary>
        /// <param name="fdb">特徴量データベースの情報</param>
        /// <param name="rdb">領域データベース情報</param>
        /// <param name="analysisPath">解析ファイルの格納パス</param>
        /// <param name="metadata">測定方法情報</param>
        /// <param name="protocol">解析プロトコル</param>
        private Tuple<Tuple<FeatureDB, DBInfo, List<ReagentInfo>>, RegionDB, AnalysisResult, string> SaveFilesOfAnalysisStart(Tuple<FeatureDB, DBInfo, List<ReagentInfo>> fdb, RegionDB rdb, string userName, string analysisPath, MeasurementMetaData metadata, ExMeasurementMetaData exMetadata, MeasurementBlock block, AnalysisProtocol protocol, AnalysisViewSetting analysisViewSetting, DateTimeOffset startTime, ExperimentInfo experimentInfo)
        {
            // 解析プロトコルのファイル名
            var analysisProtocol = "AnalysisProtocol.ptl";

            // 解析開始時の解析プロトコルを保存する
            protocol.Save(Path.Combine(analysisPath, analysisProtocol));

            // 解析結果を作成する
            var pr = CreateAnalysisResult(ResultType.Started, analysisProtocol, metadata, exMetadata, protocol, startTime, null);

            // 解析結果を保存する
            pr.Save(Path.Combine(analysisPath, "AnalysisResultBegin" + ".arf"), userName);

            // 追加測定データのメタデータをコピーする
            if ((pr.ResultInfo.ExMetaDataName != null) && (pr.ResultInfo.ExMetaDataName.Value != null))
            {
                // ExMetaDataName is set only when exMetadata is non-null and FTarget is not
                // Single, so exMetadata.Path is available here. File.Copy throws if the file
                // already exists in the analysis folder.
                File.Copy(exMetadata.Path, Path.Combine(analysisPath, Path.GetFileName(exMetadata.Path)));
            }

            // 解析表示に関する設定値を保存内容
            SaveAnalysisViewSetting(analysisPath, analysisViewSetting, startTime, userName);

            // Tuple items in order are: the feature database with its DBInfo and reagent list, the
            // region database, the begin result, and the protocol file name relative to the
            // analysis folder, which is the same value stored in the result's ProtocolPath.
            return new Tuple<Tuple<FeatureDB, DBInfo, List<ReagentInfo>>, RegionDB, AnalysisResult, string>(fdb, rdb, pr, analysisProtocol);
        }

        /// <summary>特徴量データベースを作成する</summary>
        /// <param name="protocol">解析プロトコル</param>
        private Tuple<FeatureDB, DBInfo, List<ReagentInfo>> CreateFeatureDB(string userName, string analysisPath, MeasurementBlock block, AnalysisProtocol protocol, DateTimeOffset startTime, ExperimentInfo experimentInfo)
        {
            // A new database file is created in the analysis folder. The shared overload below
            // builds a DBInfo for it but does not write it into fdb; it is handed back in the
            // tuple.
            var fdb = FeatureDB.Create(Path.Combine(analysisPath, "Feature.fdb"));
            return CreateFeatureDB(fdb, userName, analysisPath, block, protocol, startTime, experimentInfo);
        }

        /// <summary>特徴量データベースを作成する</summary>
        /// <param name="fdb">特徴量データベース情報</param>
        /// <param name="protocol">解析プロトコル</param>
        private Tuple<FeatureDB, DBInfo, List<ReagentInfo>> CreateFeatureDB(FeatureDB fdb, string userName, string analysisPath, MeasurementBlock block, AnalysisProtocol protocol, DateTimeOffset startTime, ExperimentInfo experimentInfo)
        {
            // DBVersion is fixed at "3". EndAnalysisTime starts equal to the begin time and is
            // replaced by SaveFilesOfAnalysisEnd.
            var dbInfo = new DBInfo()
            {
                DBVersion = "3",
                SoftwareVersion = VersionInfoCollecter.AssemblyVersion,
                AnalysisUser = userName,
                BeginAnalysisTime = startTime,
                EndAnalysisTime = startTime,
                ProtocolName = protocol.ProtocolInformation.Name,
                AnalysisProtocol = AnalysisProtocol.GetInstance(protocol.GetElement(true), false)
            };

            #region EnabledRange

            // 有効な時間成分
            var times = protocol.AnalysisRangeSetting.AnalysisTimePoints.GetTimePointList(block.TMin, block.TMax).ToList();
            // Enabled time points are those the protocol selects inside the block's TMin..TMax
            // range.
            dbInfo.EnabledTimeIndexes = times;

            // 有効なウェル
            var wells = protocol.AnalysisRangeSetting.AnalysisWells.Where(p => p.IsAnalysis).Select(p => p.Number).ToList();
            // Wells are selected by their IsAnalysis flag and stored by Number.
            dbInfo.EnabledWellIndexes = wells;

            // 有効な視野
            var fields = new List<int>();
            // Fields count from 1 to FMax. For example, FMax 4 with SameIgnoreFields {2} gives [1,
            // 3, 4], and FMax 0 gives an empty list.
            for (var field = 1; field <= block.FMax; field++)
            {
                var sameIgnoreFields = protocol.AnalysisRangeSetting.AnalysisFields.SameIgnoreFields;
                // Comparing with != true lets a null SameIgnoreFields mean no field is ignored,
                // since the null-conditional result is then null rather than true.
                if (sameIgnoreFields?.Contains(field) != true)
                {
                    fields.Add(field);
                }
            }
            dbInfo.EnabledFieldIndexes = fields;

            // 有効なZ層
            var zs = protocol.AnalysisRangeSetting.AnalysisZStack.GetZList(block.ZMin, block.ZMax).ToList();
            // Enabled Z layers are those the protocol selects inside the block's ZMin..ZMax range.
            dbInfo.EnabledZIndexes = zs;
            dbInfo.ZTargetEnum = protocol.ChannelSetting.ZTarget;

            #endregion
            #region 試薬注入量

            // This stays null when experimentInfo is null, so the third tuple item may be null.
            List<ReagentInfo> reagentInfoList = null;
            if (experimentInfo != null)
            {
                reagentInfoList = new List<ReagentInfo>();
                // IDs run 1, 2, 3… in WellDataList order, independent of well position.
                int id = 1;
                foreach(WellData wellData in experimentInfo.WellDataList)
                {
                    // WellID turns a 1-based row and column into a row-major 1-based index. With
                    // ColumnCount 12, Row 2 and Column 3 it is 12 × 1 + 3 = 15.
                    var reagentInfo = new ReagentInfo()
                    {
                        ID = id,
                        WellID = experimentInfo.WellDataList.ColumnCount * (wellData.Row - 1) + wellData.Column,
                        CellName = wellData.CellName,
                        DoseAmount = (decimal)wellData.DoseAmount,
                        ReagentName = wellData.ReagentName,
                        Unit = experimentInfo.WellDataList.DensityUnit,
                        WellGroupID = wellData.GroupNo,
                        WellSeries = wellData.SeriesNo,
                        ControlType = wellData.ControlType,
                        SampleVolume = (decimal?)wellData.SampleVolume,
                        ReagentVolume = (decimal?)wellData.ReagentVolume
                    };
                    // Concentration is set only when both volumes are present; otherwise it keeps
                    // the ReagentInfo default.
                    if ((wellData.ReagentVolume != null) && (wellData.SampleVolume != null))
                    {
                        var totalVolume = wellData.SampleVolume.Value + wellData.ReagentVolume.Value;
                        // Concentration is the reagent's share of the total volume: sample 90 and
                        // reagent 10 give 10 / 100 = 0.1. A zero total gives 0 instead of a
                        // division by zero.
                        reagentInfo.Concentration = (totalVolume != 0d) ? (decimal)(wellData.ReagentVolume.Value / totalVolume) : decimal.Zero;
                    }
                    reagentInfoList.Add(reagentInfo);
                    id++;
                }
            }

            #endregion

            return new Tuple<FeatureDB, DBInfo, List<ReagentInfo>>(fdb, dbInfo, reagentInfoList);
        }

        /// <summary>領域データベースを作成する</summary>
        /// <param name="protocol">解析プロトコル</param>
        private RegionDB CreateRegionDB(string userName, string analysisPath, AnalysisProtocol protocol, DateTimeOffset startTime)
        {
            // A new region database file is created, and the shared overload below then fills in
            // its info and range.
            var rdb = RegionDB.Create(Path.Combine(analysisPath, "Region.rdb"));
            return CreateRegionDB(rdb, userName, analysisPath, protocol, startTime);
        }

        /// <summary>領域データベースを作成する</summary>
        /// <param name="rdb">領域データベース情報</param>
        /// <param name="protocol">解析プロトコル</param>
        private RegionDB CreateRegionDB(RegionDB rdb, string userName, string analysisPath, AnalysisProtocol protocol, DateTimeOffset startTime)
        {
            // 領域DBの情報を登録する
            var dbInfo = new Welbetor.LS.PFAnalysis.Region.DBInfo
            {
                SoftName = VersionInfoCollecter.AssemblyTitle,
                SoftVersion = VersionInfoCollecter.AssemblyVersion,
                CreateUser = userName,
                CreateDate = startTime,
                MeasurementBlock = protocol.AnalysisRangeSetting.MeasurementBlockIndex,
                EnabledZIndex = protocol.ChannelSetting.ZTarget == ZTargetEnum.Slice
            };

            // EnabledZIndex is true only for ZTargetEnum.Slice. Unlike the feature DBInfo, which
            // is only returned, this info is written straight into rdb.
            rdb.SetDBInfo(dbInfo);

            // 解析を行っている範囲の情報
            var analysisRange = new Welbetor.LS.PFAnalysis.Region.AnalysisRange();

            // Z層の解析を行う範囲の情報
            var z = protocol.AnalysisRangeSetting.AnalysisZStack;
            // The Z range is recorded only when a Z sub-range is analysed (All carries no range);
            // otherwise the range keeps its defaults. The reader checks Z against the bounds
            // only, so the step is stored as 1.
            if ((z != null) && (z.ZStackTarget == ZStackTargetType.Range))
            {
                analysisRange.MinZ = z.ZStackRange.Min;
                analysisRange.MaxZ = z.ZStackRange.Max;
                analysisRange.StepZ = 1;
            }

            // タイムポイントの解析を行う範囲の情報
            var t = protocol.AnalysisRangeSetting.AnalysisTimePoints;
            // The time range is recorded only when a time sub-range is analysed (All carries no
            // range), and it uses the protocol's own step.
            if ((t != null) && (t.TimePointTarget == TimePointTargetType.Range))
            {
                analysisRange.MinTimepoint = t.TimePointRange.Min;
                analysisRange.MaxTimepoint = t.TimePointRange.Max;
                analysisRange.StepTimepoint = t.Step;
            }

            // This is written even when neither Z nor time is a Range, in which case the default
            // AnalysisRange is stored.
            rdb.SetAnalysisRange(analysisRange);

            return rdb;
        }

        /// <summary>解析開始時のファイル群を保存する(flow2000との互換なし)</summary>
        /// <param name="analysisPath">解析ファイルの格納パス</param>
        /// <param name="protocol">解析プロトコル</param>
        public Tuple<Tuple<FeatureDB, DBInfo, List<ReagentInfo>>, RegionDB, AnalysisResult, string> SaveFilesOfAnalysisStart(string userName, string analysisPath, MeasurementMetaData metadata, ExMeasurementMetaData exMetadata, MeasurementBlock block, AnalysisProtocol protocol, AnalysisViewSetting analysisViewSetting, DateTimeOffset startTime, ExperimentInfo experimentInfo, string preAnalysisFolder)
        {
            // This overload reuses the databases of an earlier analysis. Both files are copied
            // from preAnalysisFolder and opened rather than created, and then the same
            // info-building steps run as for a new analysis.
            var fdb = CreateFeatureDB(userName, analysisPath, block, protocol, startTime, experimentInfo, preAnalysisFolder);
            var rdb = CreateRegionDB(userName, analysisPath, protocol, startTime, preAnalysisFolder);

            return SaveFilesOfAnalysisStart(fdb, rdb, userName, analysisPath, metadata, exMetadata, block, protocol, analysisViewSetting, startTime, experimentInfo);
        }

        /// <summary>特徴量データベースを作成する</summary>
        /// <param name="protocol">解析プロトコル</param>
        private Tuple<FeatureDB, DBInfo, List<ReagentInfo>> CreateFeatureDB(string userName, string analysisPath, MeasurementBlock block, AnalysisProtocol protocol, DateTimeOffset startTime, ExperimentInfo experimentInfo, string preAnalysisFolder)
        {
            // File.Copy without overwrite throws if Feature.fdb already exists in analysisPath or
            // is absent from preAnalysisFolder. The copy keeps its earlier contents, and the
            // DBInfo built next is only returned, not written into it.
            File.Copy(Path.Combine(preAnalysisFolder, "Feature.fdb"), Path.Combine(analysisPath, "Feature.fdb"));
            var fdb = FeatureDB.Open(Path.Combine(analysisPath, "Feature.fdb"));
            return CreateFeatureDB(fdb, userName, analysisPath, block, protocol, startTime, experimentInfo);
        }

        /// <summary>領域データベースを作成する</summary>
        /// <param name="protocol">解析プロトコル</param>
        private RegionDB CreateRegionDB(string userName, string analysisPath, AnalysisProtocol protocol, DateTimeOffset startTime, string preAnalysisFolder)
        {
            // The same copy rules apply to Region.rdb. Here the shared overload then overwrites
            // the region info and analysis range inside the copy.
            File.Copy(Path.Combine(preAnalysisFolder, "Region.rdb"), Path.Combine(analysisPath, "Region.rdb"));
            var rdb = RegionDB.Open(Path.Combine(analysisPath, "Region.rdb"));
            return CreateRegionDB(rdb, userName, analysisPath, protocol, startTime);
        }
        #endregion

        #region 解析終了時ファイル保存


        /// <summary>解析終了時のファイル群を保存する(flow2000との互換性なし)</summary>
        /// <param name="analysisPath">解析フォルダのパス</param>
        /// <param name="protocolName">解析プロトコル名</param>
        /// <param name="metadata">測定方法情報</param>
        /// <param name="protocol">解析プロトコル</param>
        /// <param name="fdb">特徴量データベースオブジェクト</param>
        /// <param name="startTime">解析開始時刻</param>
        /// <param name="type">解析結果のタイプ</param>
        /// <param name="endTime">解析終了時刻</param>
        /// <returns>解析結果オブジェクト</returns>
        public Tuple<AnalysisResult> SaveFilesOfAnalysisEnd(string userName, string analysisPath, string protocolName, MeasurementMetaData metadata, ExMeasurementMetaData exMetadata, AnalysisProtocol protocol, FeatureDB fdb, DateTimeOffset startTime, ResultType type, DateTimeOffset endTime)
        {
            /// 解析結果のファイルを更新する
            var ar = CreateAnalysisResult(type, protocolName, metadata, exMetadata, protocol, startTime, endTime);
            // The end result goes to its own AnalysisResultEnd.arf, so the AnalysisResultBegin.arf
            // written at start stays beside it.
            ar.Save(Path.Combine(analysisPath, "AnalysisResultEnd" + ".arf"), userName);

            // データベース情報を保存する
            var dbInfo = fdb.GetFeatureDBInfo();
            // The stored info is read, one field is changed and the info is written back, so its
            // other fields keep the values stored at start. The end time used is the clock at this
            // call, not the endTime argument.
            dbInfo.EndAnalysisTime = DateTimeOffset.Now;
            fdb.SetFeatureDBInfo(dbInfo);

            return new Tuple<AnalysisResult>(ar);
        }

        /// <summary>解析プロトコルの解析結果オブジェクトを作成する</summary>
        /// <param name="type">解析結果のタイプ</param>
        /// <param name="protocolName">解析プロトコル名</param>
        /// <param name="metadata">測定方法情報</param>
        /// <param name="protocol">解析プロトコル</param>
        /// <param name="startTime">解析開始時刻</param>
        /// <param name="endTime">解析終了時刻</param>
        /// <returns>解析プロトコルの解析結果</returns>
        private AnalysisResult CreateAnalysisResult(ResultType type, string protocolName, MeasurementMetaData metadata, ExMeasurementMetaData exMetadata, AnalysisProtocol protocol, DateTimeOffset startTime, DateTimeOffset? endTime)
        {
            // Only file names are recorded, not paths, which matches the extra metadata file being
            // copied into the analysis folder under its own file name.
            var fileName = Path.GetFileName(metadata.Path);
            var exFileName = (exMetadata != null) ? Path.GetFileName(exMetadata.Path) : null;
            var result = AnalysisResult.GenDefault();
            // The begin result is built with ResultType.Started and a null endTime; the end result
            // uses the given type and time.
            result.ResultInfo.Result = type;

            result.ResultInfo.BeginTime = startTime;
            result.ResultInfo.EndTime = endTime;
            result.ResultInfo.ProtocolPath.Value = protocolName;
            result.ResultInfo.MetaDataName.Value = fileName;
            // Only this branch sets ExMetaDataName; otherwise it keeps whatever GenDefault gave
            // it.
            if ((protocol.ChannelSetting.FTarget != FTargetEnum.Single)
                && (exFileName != null))
            {
                result.ResultInfo.ExMetaDataName = new ValueData<string>
                                                   {
                                                       Value = exFileName
                                                   };
            }

            return result;
        }

        /// <summary>解析表示用の設定内容をファイルヘ保存する</summary>
        /// <param name="analysisPath">解析フォルダパス</param>
        /// <param name="analysisViewSetting">解析表示用の設定一覧</param>
        /// <param name="startTime">解析開始時間</param>
        /// <param name="userName">ユーザー名</param>
        private void SaveAnalysisViewSetting(string analysisPath, AnalysisViewSetting analysisViewSetting, DateTimeOffset startTime, string userName)
        {
            // 作成時刻/ ファイルユーザー名の記載
            analysisViewSetting.FileInformation.CreateUser = userName;
            analysisViewSetting.FileInformation.CreateTime = startTime;

            // The file goes into an AnalysisViewSetting subfolder and its name uses the same
            // 14-digit stamp as GetAnalysisFolderName, so a save with a different start time
            // creates a separate file instead of replacing this one.
            var file = Path.Combine(analysisPath, "AnalysisViewSetting", "AnalysisViewSetting_" + startTime.ToString("yyyyMMddHHmmss") + ".xml");
            analysisViewSetting.Save(file, userName);
        }


        #endregion
    }
}
