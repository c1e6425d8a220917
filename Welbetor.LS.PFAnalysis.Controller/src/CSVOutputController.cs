using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using Welbetor.LS.PFAnalysis.DBManager;
using Welbetor.LS.PFAnalysis.Model;
using Welbetor.LS.PFData.MetaData;

namespace Welbetor.LS.PFAnalysis.Controller
{
    /// <summary>
    /// 解析結果(FeatureDB)のCSV出力
    /// Written from its callers (AnalysisDataProvider, ProtocolProvider, AnalysisProtocolUtility).
    /// The file names are the ones FeatureDBStructManager lists, with the date and time put in place
    /// of its tag. Each file holds the measurement name, the sample container and the well, then
    /// every column of the table by its caption.
    /// </summary>
    public class CSVOutputController
    {
        /// <summary>
        /// FeatureDBの測定ID (ビューと同じく 1)
        /// </summary>
        private const int MeasurementID = 1;

        /// <summary>
        /// ファイル名の日時の書式
        /// </summary>
        private const string DateTimeFormat = "yyyyMMdd'T'HHmmss";

        public FeatureDB FeatureDB { get; set; }

        public MeasurementBlock MeasurementBlock { get; set; }

        public AnalysisProtocol AnalysisProtocol { get; set; }

        /// <summary>
        /// ファイル名に入る測定フォルダ名
        /// </summary>
        public string MeasurementFolder { get; set; }

        /// <summary>
        /// CSVの測定名の列
        /// </summary>
        public string MeasurementFolderCSV { get; set; }

        /// <summary>
        /// CSVのサンプル容器名の列
        /// </summary>
        public string SampleContainerNameCSV { get; set; }

        #region ファイルリスト

        /// <summary>
        /// Whether the feature DB holds experiment information (the Dose files are offered only then).
        /// </summary>
        public static bool HasExperimentInfo(FeatureDB featureDB)
        {
            // SingleOrDefault throws if more than one table is of type Experiment. With none, the
            // result is false.
            var table = featureDB.GetTableInfo().SingleOrDefault(item => { return item.OriginalType == EOriginalTableType.ReagentInfo; });
            if (table == null)
            {
                return false;
            }

            // An Experiment table with no rows counts as having no experiment info.
            return featureDB.GetRowCount(table.Name) > 0;
        }

        /// <summary>
        /// 出力されるファイルのリストを返す
        /// </summary>
        public static List<string> GetCSVFileList(string measurementFolder, int minT, int maxT, AnalysisProtocol protocol, bool hasExperimentFile)
        {
            // GetTimePointGroupList is passed in so listed names follow the same time point
            // grouping as the written files.
            return FeatureDBStructManager.GetCSVFileList(measurementFolder, minT, maxT, protocol, hasExperimentFile, GetTimePointGroupList);
        }

        /// <summary>
        /// 出力されるファイルのリストを返す
        /// </summary>
        public static List<string> GetCSVFileList(string measurementFolder, int minT, int maxT, AnalysisProtocol protocol, List<GroupFunctionType> staList, TimePointType timePointType, bool isAnalysisFolder, bool hasExperimentFile)
        {
            return FeatureDBStructManager.GetCSVFileList(measurementFolder, minT, maxT, protocol, timePointType, staList, isAnalysisFolder, hasExperimentFile, GetTimePointGroupList);
        }

        /// <summary>
        /// 特徴量ファイルのタイムポイントのまとまり: Total はすべてのタイムポイントを 1 ファイルに (名前の追加なし)、
        /// それ以外はタイムポイントごとに 1 ファイル ("T" + タイムポイント)。
        /// </summary>
        private static List<Tuple<string, List<int>>> GetTimePointGroupList(string folder, int minT, int maxT, AnalysisTimePoints analysisTimePoints, TimePointType type)
        {
            // Duplicates are removed. Without protocol time points the range is minT..maxT
            // inclusive: 1 and 3 give 1, 2, 3, and maxT below minT gives none.
            List<int> timePoints = analysisTimePoints != null
                ? analysisTimePoints.GetTimePointList(minT, maxT).Distinct().ToList()
                : Enumerable.Range(minT, Math.Max(0, maxT - minT + 1)).ToList();

            if (type == TimePointType.Total)
            {
                // Total always gives one group with an empty name, even when it has no time
                // points.
                return new List<Tuple<string, List<int>>> { Tuple.Create("", timePoints) };
            }
            // Time points [1, 3] give ("T1", [1]) and ("T3", [3]).
            return timePoints.Select(t => Tuple.Create("T" + t.ToString(CultureInfo.InvariantCulture), new List<int> { t })).ToList();
        }

        #endregion

        #region 解析結果の出力

        /// <summary>
        /// プロトコルの特徴量出力設定(OutputFeature)に従い、特徴量、トラッキング、統計のCSVを出力する。
        /// 出力するのはファイルリスト(GetCSVFileList、Dose は実験情報があるときだけ)のファイルで、出力除外に登録されたファイルは出力しない。
        /// "All" の統計ファイルは同じ種類の統計表すべての行を 1 ファイルに、各行に表の名前をつけて出力する。
        /// </summary>
        public void OutputAnalysisData(AnalysisProtocol protocol, WellRangeType wellRangeType, string reportFolderPath, string measurementName)
        {
            var settingList = GetOutputFeatureSettingList(protocol);
            // Nothing is written unless a valid OutputFeature post-process exists and asks for
            // CSV.
            if (settingList == null || !settingList.IsOutputCSV) return;

            Directory.CreateDirectory(reportFolderPath);
            // One timestamp for the whole run, so all files of one call share the same time in
            // their names.
            string archiveTime = DateTime.Now.ToString(DateTimeFormat);
            string folder = string.IsNullOrEmpty(MeasurementFolder) ? measurementName : MeasurementFolder;
            // Outside the analysis folder, "_<folder>_<tag>" is added and the tag later becomes
            // archiveTime; in the analysis folder the names carry neither, so the Replace leaves
            // them unchanged.
            string timepointTag = settingList.IsAnalysisFolder ? "" : "_" + folder + "_" + FeatureDBStructManager.FileName_Tag;
            var excludeSet = new HashSet<string>(settingList.OutputExcludeSetting != null
                ? settingList.OutputExcludeSetting.OutputExcludeInfoList.Select(item => item.ExcludeFileName)
                : Enumerable.Empty<string>());
            var tableInfos = FeatureDB.GetTableInfo();
            var tableNames = new HashSet<string>(tableInfos.Select(item => item.Name));
            // Without a measurement block the range is 1..1.
            int minT = MeasurementBlock != null ? MeasurementBlock.TMin : 1;
            int maxT = MeasurementBlock != null ? MeasurementBlock.TMax : 1;
            bool hasExperimentInfo = HasExperimentInfo(FeatureDB);
            // A built name is written only if it exactly matches one of these, including
            // timepointTag.
            var offered = new HashSet<string>(GetCSVFileList(folder, minT, maxT, protocol, hasExperimentInfo));

            var wells = GetWellInfoList(protocol, wellRangeType);
            var wellIDs = wells.Select(item => item.ID).ToList();
            var wellIDSet = new HashSet<int>(wellIDs);

            Action<string, TableInfo, Func<IEnumerable<IFeatureData>>, Func<ColumnInfo, bool>> writeColumns = (name, table, rows, isOutput) =>
            {
                // Skipped when excluded, not offered, or its table is not in the DB.
                if (excludeSet.Contains(name) || !offered.Contains(name) || !tableNames.Contains(table.Name)) return;
                string path = Path.Combine(reportFolderPath, name.Replace(FeatureDBStructManager.FileName_Tag, archiveTime) + ".csv");
                // The rows are passed as a function so the DB query runs only after the checks
                // pass.
                WriteCSV(path, FeatureDB.GetColumnInfo(table.Name, false).Where(isOutput).ToList(), rows(), wells);
            };
            Action<string, TableInfo, Func<IEnumerable<IFeatureData>>> write = (name, table, rows) => writeColumns(name, table, rows, column => true);

            // 統計表の全行を 1 ファイルに (列はすべての表の列、先頭の Table 列に表のファイル名)
            Action<string, List<TableInfo>, Func<TableInfo, IEnumerable<IFeatureData>>> writeAll = (name, tables, rows) =>
            {
                // Tables missing from the DB are dropped first; if none remain, an offered file
                // still gets its header.
                tables = tables.Where(table => tableNames.Contains(table.Name)).ToList();
                if (excludeSet.Contains(name) || !offered.Contains(name)) return;
                var columns = new List<ColumnInfo> { new ColumnInfo { Name = "Table", Caption = "Table" } };
                // Columns shared by several tables appear once, with the first table's column
                // info.
                columns.AddRange(tables.SelectMany(table => FeatureDB.GetColumnInfo(table.Name, false)).GroupBy(column => column.Name).Select(item => item.First()));
                string path = Path.Combine(reportFolderPath, name.Replace(FeatureDBStructManager.FileName_Tag, archiveTime) + ".csv");
                WriteCSV(path, columns, tables.SelectMany(table => rows(table).Select(row =>
                {
                    // The Table value is written into the row's own DataDic.
                    row.DataDic["Table"] = FeatureDBStructManager.ConvertStatsAndDoseName(table.Caption, table.GateCaption);
                    return row;
                })), wells);
            };

            // 特徴量 (出力設定で選ばれた特徴量の列だけ)
            var imaging = protocol.ImagingAnalysisProtocol;
            var objectTables = FeatureDBStructManager.GetObjectTablesPairs(imaging.FeatureSettingList, imaging.ObjectLinkSettingList, imaging.ObjectDetectSettingList);
            foreach (var group in GetTimePointGroupList(folder, minT, maxT, protocol.AnalysisRangeSetting.AnalysisTimePoints, settingList.TimePoint))
            {
                // The Total group's empty name adds no "_".
                string tag = group.Item1 == "" ? "" : "_" + group.Item1;
                foreach (var table in objectTables)
                {
                    var outputColumns = GetOutputColumnNames(settingList, table.Key.SourceName, table.Value);
                    writeColumns(table.Key.Caption + tag + timepointTag, table.Key,
                        () => FeatureDB.SelectObjectMultiInTimeInWell(table.Key.SourceName, MeasurementID, wellIDs, group.Item2).Cast<IFeatureData>(),
                        column => !column.IsFeature || outputColumns == null || outputColumns.Contains(column.Name));
                }
            }

            // トラッキング
            foreach (var table in FeatureDBStructManager.GetObjectTrackingTables(protocol))
            {
                // Every "Tracking" in the caption becomes "_Tracking", so "CellTracking" gives
                // "Cell_Tracking".
                write(table.Caption.Replace("Tracking", "_Tracking") + timepointTag, table,
                    () => FeatureDB.SelectTrackingObjectMultiInWell(table.SourceName, MeasurementID, wellIDs).Cast<IFeatureData>());
            }

            // 統計
            if (settingList.OutputStatisticsSetting.OutputStatisticsInfoList.Count > 0)
            {
                var statistics = new[]
                {
                    Tuple.Create(FeatureDBStructManager.GetWellTimeSTATables(protocol), FeatureDBStructManager.FileNameStatsAll, new Func<TableInfo, IEnumerable<IFeatureData>>(table =>
                        FeatureDB.SelectTimeSTAData(table.SourceName, table.GateName, MeasurementID).Where(item => wellIDSet.Contains(item.WellID)).Cast<IFeatureData>())),
                    Tuple.Create(FeatureDBStructManager.GetDoseTimeSTATables(protocol), FeatureDBStructManager.FileNameDoseStatsAll, new Func<TableInfo, IEnumerable<IFeatureData>>(table =>
                        FeatureDB.SelectGroupTimeSTAData(table.SourceName, table.GateName, MeasurementID).Cast<IFeatureData>())),
                    Tuple.Create(FeatureDBStructManager.GetWellSTATables(protocol), FeatureDBStructManager.FileNameTrackingStatsAll, new Func<TableInfo, IEnumerable<IFeatureData>>(table =>
                        FeatureDB.SelectSTAData(table.SourceName, MeasurementID).Where(item => wellIDSet.Contains(item.WellID)).Cast<IFeatureData>())),
                    Tuple.Create(FeatureDBStructManager.GetDoseSTATables(protocol), FeatureDBStructManager.FileNameDoseTrackingStatsAll, new Func<TableInfo, IEnumerable<IFeatureData>>(table =>
                        FeatureDB.SelectGroupSTAData(table.SourceName, MeasurementID).Cast<IFeatureData>())),
                };
                foreach (var kind in statistics)
                {
                    foreach (var table in kind.Item1)
                    {
                        write(FeatureDBStructManager.ConvertStatsAndDoseName(table.Caption, table.GateCaption) + timepointTag, table, () => kind.Item3(table));
                    }
                    // The All file for each kind is written besides its per-table files, under the
                    // same list and exclude checks.
                    writeAll(kind.Item2 + timepointTag, kind.Item1, kind.Item3);
                }
            }
        }

        #endregion

        #region 選択したデータの出力

        /// <summary>
        /// 指定IDのオブジェクトを出力する。isTrackID が true なら IDs はトラックIDで、そのトラックのオブジェクトを出力する。
        /// </summary>
        public void SaveObjectData(string folder, string fileName, string archiveTime, List<long> IDs, TableInfo info, bool isTrackID = false)
        {
            if (info == null || IDs == null || IDs.Count == 0) return;

            var rows = isTrackID
                ? FeatureDB.SelectObjectMultiInTrackId(info.SourceName, IDs)
                : FeatureDB.SelectObjectMultiInId(info.SourceName, IDs);
            // Object columns come from the source name plus the object suffix, not from info.Name.
            string objectTableName = info.SourceName + ObjectData.Suffix_Table_Name;
            WriteCSV(GetFilePath(folder, fileName, info.Caption, archiveTime), FeatureDB.GetColumnInfo(objectTableName, false), rows.Cast<IFeatureData>(), GetAllWellInfoList());
        }

        /// <summary>
        /// 指定IDのトラックを出力し、そのルートのトラックIDを返す。
        /// </summary>
        public List<long> SaveTrackingData(string folder, string fileName, string archiveTime, List<long> IDs, TableInfo info)
        {
            if (info == null || IDs == null || IDs.Count == 0) return new List<long>();

            var rows = FeatureDB.SelectTrackingObjectMultiInId(info.SourceName, IDs);
            WriteCSV(GetFilePath(folder, fileName, info.Caption, archiveTime), FeatureDB.GetColumnInfo(info.Name, false), rows.Cast<IFeatureData>(), GetAllWellInfoList());
            // One ID per root, even when several selected tracks share it.
            return rows.Select(item => item.RootID).Distinct().ToList();
        }

        /// <summary>
        /// 指定IDの統計を出力する。gateName を指定したときは、同じ種類・同じ対象のそのゲートの統計表を出力する。
        /// </summary>
        public void SaveStatisticsData(string folder, string fileName, string archiveTime, List<long> IDs, TableInfo info, string gateName = null, string gateCaption = null)
        {
            if (info == null || IDs == null || IDs.Count == 0) return;

            // SingleOrDefault throws if more than one table matches; with none, nothing is
            // written.
            var table = gateName == null ? info : FeatureDB.GetTableInfo().SingleOrDefault(item =>
                item.OriginalType == info.OriginalType && item.SourceName == info.SourceName && item.GateName == gateName);
            if (table == null) return;

            IEnumerable<IFeatureData> rows;
            switch (table.OriginalType)
            {
                case EOriginalTableType.WellGroupTimeDataStatistics:
                    rows = FeatureDB.SelectGroupTimeSTAData(table.SourceName, table.GateName, MeasurementID, IDs).Cast<IFeatureData>();
                    break;
                case EOriginalTableType.WellDataStatistics:
                    rows = FeatureDB.SelectSTAData(table.SourceName, MeasurementID, IDs).Cast<IFeatureData>();
                    break;
                case EOriginalTableType.WellGroupDataStatistics:
                    rows = FeatureDB.SelectGroupSTAData(table.SourceName, MeasurementID, IDs).Cast<IFeatureData>();
                    break;
                // Time statistics and any other type use the time statistics query.
                default:
                    rows = FeatureDB.SelectTimeSTAData(table.SourceName, table.GateName, MeasurementID, IDs).Cast<IFeatureData>();
                    break;
            }
            WriteCSV(GetFilePath(folder, fileName, table.Caption, archiveTime), FeatureDB.GetColumnInfo(table.Name, false), rows, GetAllWellInfoList());
        }

        #endregion

        #region 書き込み

        private static OutputFeatureSettingList GetOutputFeatureSettingList(AnalysisProtocol protocol)
        {
            if (protocol.PostProcessList == null) return null;
            // Only the first valid OutputFeature entry is used.
            var postProcess = protocol.PostProcessList.FirstOrDefault(item => item.ProcessType == PostProcessType.OutputFeature && item.IsValid);
            return postProcess != null ? postProcess.OutputFeatureSettingList : null;
        }

        /// <summary>
        /// 対象の出力設定で出力(IsOutput)とされた特徴量の列名。対象の出力設定がなければ null (すべての列)。
        /// 出力設定の特徴量は、対象オブジェクト、名称、統計関数、チャンネルで特徴量と対応づける。
        /// </summary>
        private static HashSet<string> GetOutputColumnNames(OutputFeatureSettingList settingList, string targetNode, List<Tuple<IFeatureInfo, ColumnInfo>> features)
        {
            var setting = settingList.FirstOrDefault(item => item.TargetNode == targetNode);
            if (setting == null) return null;

            var result = new HashSet<string>();
            foreach (var feature in features)
            {
                var featureInfo = feature.Item1 as FeatureInfo;
                // Only FeatureInfo carries a channel; other features match only output entries
                // whose channel is null.
                int? targetChannel = featureInfo != null ? featureInfo.TargetChannel : null;
                if (setting.OutputFeatureInfoList.Any(output => output.IsOutput
                    && output.TargetObjectName == feature.Item1.TargetObjectName
                    && (output.Name ?? "") == (feature.Item1.Name ?? "")
                    && output.GroupFunction == feature.Item1.GroupFunction
                    && output.TargetChannel == targetChannel))
                {
                    result.Add(feature.Item2.Name);
                }
            }
            return result;
        }

        /// <summary>
        /// 出力対象のウェル: All はすべて、それ以外はプロトコルで解析対象のウェル
        /// </summary>
        private List<WellInfo> GetWellInfoList(AnalysisProtocol protocol, WellRangeType wellRangeType)
        {
            var wells = GetAllWellInfoList();
            // With no analysis wells set, all wells are output.
            if (wellRangeType == WellRangeType.All || protocol.AnalysisRangeSetting.AnalysisWells == null) return wells;

            var validWells = protocol.AnalysisRangeSetting.AnalysisWells.Where(item => item.IsAnalysis).ToList();
            // Wells are matched by column and row, not by ID.
            return wells.Where(well => validWells.Any(item => item.Column == well.Column && item.Row == well.Row)).ToList();
        }

        private List<WellInfo> GetAllWellInfoList()
        {
            // A null well list from the DB becomes empty, so every well name is left blank.
            return FeatureDB.GetWellInfoList(MeasurementID) ?? new List<WellInfo>();
        }

        private static string GetFilePath(string folder, string fileName, string caption, string archiveTime)
        {
            Directory.CreateDirectory(folder);
            // fileName "Sel", caption "Cell" and time t give "Sel_Cell_t.csv".
            return Path.Combine(folder, fileName + "_" + caption + "_" + archiveTime + ".csv");
        }

        /// <summary>
        /// 1 行目は列名(測定名、サンプル容器、ウェル、各カラムのキャプション)、2 行目以降が 1 データ 1 行。
        /// </summary>
        private void WriteCSV(string path, List<ColumnInfo> columns, IEnumerable<IFeatureData> rows, List<WellInfo> wells)
        {
            // For a duplicated well ID the first caption wins.
            var wellDic = wells.GroupBy(item => item.ID).ToDictionary(item => item.Key, item => item.First().Caption);

            // Overwrites any existing file; UTF-8 without a byte order mark.
            using (var writer = new StreamWriter(path, false, new UTF8Encoding(false)))
            {
                var header = new List<string> { "MeasurementName", "SampleContainer", "Well" };
                header.AddRange(columns.Select(column => string.IsNullOrEmpty(column.Caption) ? column.Name : column.Caption));
                writer.WriteLine(string.Join(",", header.Select(Escape)));

                foreach (var row in rows)
                {
                    object wellID;
                    string wellName = "";
                    // A missing, null or unknown WellID leaves the well column empty.
                    if (row.DataDic.TryGetValue("WellID", out wellID) && wellID != null && wellDic.ContainsKey(Convert.ToInt32(wellID, CultureInfo.InvariantCulture)))
                    {
                        wellName = wellDic[Convert.ToInt32(wellID, CultureInfo.InvariantCulture)];
                    }
                    var values = new List<string> { MeasurementFolderCSV ?? "", SampleContainerNameCSV ?? "", wellName };
                    foreach (var column in columns)
                    {
                        object value;
                        // A column missing from the row is written as empty.
                        values.Add(row.DataDic.TryGetValue(column.Name, out value) ? Format(value) : "");
                    }
                    writer.WriteLine(string.Join(",", values.Select(Escape)));
                }
            }
        }

        private static string Format(object value)
        {
            if (value == null || value is DBNull) return "";
            // Invariant culture keeps numbers with "." whatever the locale.
            if (value is IFormattable) return ((IFormattable)value).ToString(null, CultureInfo.InvariantCulture);
            return value.ToString();
        }

        private static string Escape(string value)
        {
            // Only values with a comma, quote, CR or LF are quoted, with quotes doubled: a"b
            // becomes "a""b".
            if (value.IndexOfAny(new[] { ',', '"', '\r', '\n' }) < 0) return value;
            return "\"" + value.Replace("\"", "\"\"") + "\"";
        }

        #endregion
    }
}
