/*
 * Derives database table descriptors and the expected CSV export file names from an analysis
 * protocol. Each table method asks the shared VariableTableStructManager for the variable tables
 * built from the feature, link and detect settings. It then turns each table node or each root
 * table into a TableInfo through ObjectData, ObjectTrackingData, STAData, TimeSTAData,
 * GroupSTAData or GroupTimeSTAData, filtered by tracking settings or expanded by gate settings.
 * The GetCSVFileList overloads pick the first valid OutputFeature post-process and concatenate
 * feature, tracking and statistics names in a fixed order, each passed through the
 * underscore-inserting renamers and given a folder suffix. No result is cached, so one CSV list
 * call builds the variable tables many times.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Welbetor.LS.PFAnalysis.Model;

namespace Welbetor.LS.PFAnalysis.DBManager
{
    /// <summary>
    /// All members are static, and the only shared state is the manager held in the field below.
    /// </summary>
    public class FeatureDBStructManager
    {
        /// <summary>
        /// Shared by every table method. Each call goes through its GetTablesAndFeatures, whose
        /// items supply the RootTable and TableNameKeyTablesAddInfo entries read below.
        /// </summary>
        static VariableTableStructManager variableTableStructManager = new VariableTableStructManager();

        /// <summary>
        /// Appended as is after the folder name in every file name built when isAnalysisFolder is
        /// false. For example, folder "T01" gives the suffix "_T01_&lt;Date and Time&gt;".
        /// </summary>
        public const string FileName_Tag = "<Date and Time>";
        public const string FileNameAll = "All";
        /// <summary>
        /// The ForAll methods each emit one of these at most once: StatsAll for well-time
        /// statistics, DoseStatsAll for dose-time statistics, TrackingStatsAll for well statistics
        /// and DoseTrackingStatsAll for dose statistics.
        /// </summary>
        public const string FileNameStatsAll = "StatsAll";
        public const string FileNameDoseStatsAll = "DoseStatsAll";
        public const string FileNameTrackingStatsAll = "TrackingStatsAll";
        public const string FileNameDoseTrackingStatsAll = "DoseTrackingStatsAll";

        /// <summary>
        /// Turns a statistics table caption into its file-name form by inserting underscores.
        /// DoseSeries is tested first, so a caption holding both DoseSeries and Tracking gets only
        /// the dose rewrite. Example: "CellDoseSeriesStatistics" becomes "Cell_DoseStats",
        /// "CellTrackingStatistics" becomes "Cell_TrackingStats" and "CellStatistics" becomes
        /// "Cell_Stats".
        /// </summary>
        public static string ConvertStatsAndDoseName(string source, string gateCaption = null)
        {
            string result = source;

            if (result.Contains("DoseSeries"))
            {
                result = result.Replace("DoseSeries", "_Dose");
            }
            if (result.Contains("Statistics"))
            {
                if (source.Contains("DoseSeries"))
                {
                    result = result.Replace("Statistics", "Stats");
                }
                else if (source.Contains("Tracking"))
                {
                    result = result.Replace("Tracking", "_Tracking");
                    result = result.Replace("Statistics", "Stats");
                }
                else
                {
                    result = result.Replace("Statistics", "_Stats");
                }
            }
            // When the caption contains the gate caption, as many characters as the gate caption
            // has are cut from the end, and the gate caption is appended after an underscore. The
            // cut is always taken from the end of the string, not where the match was found.
            // Example: "CellStatisticsG1" with gate "G1" becomes "Cell_StatsG1" above, then
            // "Cell_Stats_G1" here.
            if (gateCaption != null && result.Contains(gateCaption))
            {
                result = result.Remove(result.Length - gateCaption.Length, gateCaption.Length) + "_" + gateCaption;
            }
            return result;
        }

        /// <summary>
        /// Inserts an underscore before every occurrence of Tracking, so "CellTracking" becomes
        /// "Cell_Tracking". Captions without it come back unchanged.
        /// </summary>
        private static string ConvertObjectTrackingName(string source)
        {
            string result = source;

            if (result.Contains("Tracking"))
            {
                result = result.Replace("Tracking", "_Tracking");
            }
            return result;
        }

        /// <summary>
        /// Single-link form: it builds one feature setting that targets the link itself as a
        /// link node and returns only the table infos, not their features.
        /// </summary>
        public static List<TableInfo> GetObjectTables(ObjectLinkSetting linkSetting, ObjectDetectSettingList detectList)
        {
            // Both settings are wrapped in one-element lists so the list overload below does all
            // the work. The feature setting carries only its target node and node type.
            var linkList = new ObjectLinkSettingList() { linkSetting };
            var featureList = new FeatureSettingList(){
                new FeatureSetting(){
                    TargetNode = linkSetting.Name,     TargetNodeType = NodeType.Link }
            };

            var result = new List<TableInfo>();

            // Only the dictionary keys are kept, in the dictionary's enumeration order.
            foreach (var item in GetObjectTables(featureList, linkList, detectList))
            {
                result.Add(item.Key);
            }

            return result;
        }

        /// <summary>
        /// Uses the protocol's own feature, link and detect lists. GetCSVFileListForFeature calls
        /// this once per tuple returned by its callback.
        /// </summary>
        public static Dictionary<TableInfo, List<IFeatureInfo>> GetObjectTables(ImagingAnalysisProtocol protocol)
        {
            return GetObjectTables(protocol.FeatureSettingList, protocol.ObjectLinkSettingList, protocol.ObjectDetectSettingList);
        }
        /// <summary>
        /// Restricts table building to one feature setting and one link, with the full detect list.
        /// </summary>
        public static Dictionary<TableInfo, List<IFeatureInfo>> GetObjectTables(FeatureSetting featureSetting, ObjectLinkSetting linkSetting, ObjectDetectSettingList detectList)
        {
            var linkList = new ObjectLinkSettingList() { linkSetting };
            var featureList = new FeatureSettingList() { featureSetting };

            return GetObjectTables(featureList, linkList, detectList);
        }

        /// <summary>
        /// Produces one dictionary entry per table node of every variable table. The key is a
        /// TableInfo built from the structure's table name, the node's caption and the node name.
        /// The value lists that node's feature infos in FeatureList order.
        /// </summary>
        public static Dictionary<TableInfo, List<IFeatureInfo>> GetObjectTables(FeatureSettingList featureSettingList, ObjectLinkSettingList linkList, ObjectDetectSettingList detectList)
        {
            var vartableList = variableTableStructManager.GetTablesAndFeatures(featureSettingList, linkList, detectList);
            var result = new Dictionary<TableInfo, List<IFeatureInfo>>();

            foreach (var item in vartableList)
            {
                foreach (var tableNode in item.TableNameKeyTablesAddInfo)
                {
                    // GetTableStructure is used only for its TableName. The node key serves both
                    // as input to the structure and as the node name of the TableInfo.
                    var tableInfo = ObjectData.GetTableInfo(ObjectData.GetTableStructure(tableNode.Key, tableNode.Value.FeatureList).TableName, tableNode.Value.Caption, tableNode.Key);
                    var value = new List<IFeatureInfo>();

                    foreach (var featureColumn in tableNode.Value.FeatureList)
                    {
                        // TargetObjectName is set on the object returned by Clone, not on
                        // featureColumn.Info, so each returned info names the source object of its
                        // own column.
                        var info = featureColumn.Info.Clone() as IFeatureInfo;

                        info.TargetObjectName = featureColumn.SourceObject;

                        value.Add(info);
                    }

                    // Dictionary.Add throws ArgumentException if an equal TableInfo key was
                    // already added from another node or variable table.
                    result.Add(tableInfo, value);
                }
            }
            return result;
        }

        /// <summary>
        /// Same walk as GetObjectTables, but each feature info is paired with the ColumnInfo that
        /// ObjectData.GetColumnInfo builds for its column. Callers thus get table, feature and
        /// column layout together.
        /// </summary>
        public static Dictionary<TableInfo, List<Tuple<IFeatureInfo, ColumnInfo>>> GetObjectTablesPairs(FeatureSettingList featureSettingList, ObjectLinkSettingList linkList, ObjectDetectSettingList detectList)
        {
            var vartableList = variableTableStructManager.GetTablesAndFeatures(featureSettingList, linkList, detectList);
            var result = new Dictionary<TableInfo, List<Tuple<IFeatureInfo, ColumnInfo>>>();

            foreach (var item in vartableList)
            {
                foreach (var tableNode in item.TableNameKeyTablesAddInfo)
                {
                    var tableInfo = ObjectData.GetTableInfo(ObjectData.GetTableStructure(tableNode.Key, tableNode.Value.FeatureList).TableName, tableNode.Value.Caption, tableNode.Key);
                    var value = new List<Tuple<IFeatureInfo, ColumnInfo>>();

                    foreach (var featureColumn in tableNode.Value.FeatureList)
                    {
                        var info = featureColumn.Info.Clone() as IFeatureInfo;

                        info.TargetObjectName = featureColumn.SourceObject;
                        // Called with the same constant first argument for every column of every
                        // table.
                        var column = ObjectData.GetColumnInfo(0, featureColumn);

                        value.Add(new Tuple<IFeatureInfo, ColumnInfo>(info, column));
                    }

                    result.Add(tableInfo, value);
                }
            }
            return result;
        }

        /// <summary>
        /// Lists one object tracking table per root table, not per table node, and takes the
        /// caption and name from RootTable.
        /// </summary>
        public static List<TableInfo> GetObjectTrackingTables(AnalysisProtocol protocol)
        {
            var result = new List<TableInfo>();

            var detectList = protocol.ImagingAnalysisProtocol.ObjectDetectSettingList;
            var linkList = protocol.ImagingAnalysisProtocol.ObjectLinkSettingList;
            var featureList = protocol.ImagingAnalysisProtocol.FeatureSettingList;
            var gateList = protocol.ImagingAnalysisProtocol.GateSettingList;

            var vartableList = variableTableStructManager.GetTablesAndFeatures(featureList, linkList, detectList);

            foreach (var vartableItem in vartableList)
            {
                var targetNodeName = vartableItem.RootTable.Name;
                // SingleOrDefault returns null when no tracking setting targets this root, and
                // throws InvalidOperationException when more than one does.
                ObjectTrackingSetting trackingSetting = protocol.ImagingAnalysisProtocol.ObjectTrackingSettingList.SingleOrDefault(gate => gate.TargetNode == targetNodeName);

                // A table is listed only for roots whose tracking setting exists and is not
                // TimeAnalysisType.TimeIndependent. Untracked roots produce no tracking table.
                if (trackingSetting != null && trackingSetting.TTarget != TimeAnalysisType.TimeIndependent)
                {
                    result.Add(ObjectTrackingData.GetTableInfo(vartableItem.RootTable.Caption, targetNodeName));
                }
            }
            return result;
        }

        /// <summary>
        /// Lists well time-statistics tables for every table node, whether tracked or not. Each
        /// node adds an ungated entry first, then one entry per gate of the gate setting that
        /// targets it. For example, a node with gates A and B yields three entries, in that order.
        /// </summary>
        public static List<TableInfo> GetWellTimeSTATables(AnalysisProtocol protocol)
        {
            var result = new List<TableInfo>();

            var detectList = protocol.ImagingAnalysisProtocol.ObjectDetectSettingList;
            var linkList = protocol.ImagingAnalysisProtocol.ObjectLinkSettingList;
            var featureList = protocol.ImagingAnalysisProtocol.FeatureSettingList;
            var gateList = protocol.ImagingAnalysisProtocol.GateSettingList;

            var vartableList = variableTableStructManager.GetTablesAndFeatures(featureList, linkList, detectList);

            foreach (var vartableItem in vartableList)
            {
                foreach (var table in vartableItem.TableNameKeyTablesAddInfo)
                {
                    string targetNodeName = table.Key;
                    // The ungated entry passes null for both gate name and gate caption.
                    result.Add(TimeSTAData.GetTableInfo(table.Value.Caption, targetNodeName, null, null));

                    // Throws InvalidOperationException if two gate settings target the same node.
                    // With no gate setting, only the ungated entry is added.
                    GateSetting gateSetting = gateList.SingleOrDefault(gate => gate.TargetNode == targetNodeName);

                    if (gateSetting != null)
                    {
                        foreach (var item in gateSetting.GateInfoList)
                        {
                            result.Add(TimeSTAData.GetTableInfo(table.Value.Caption, targetNodeName, item.Name, item.Caption));
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Same per-node expansion as GetWellTimeSTATables, but entries are built through
        /// GroupTimeSTAData.
        /// </summary>
        public static List<TableInfo> GetDoseTimeSTATables(AnalysisProtocol protocol)
        {
            var result = new List<TableInfo>();

            var detectList = protocol.ImagingAnalysisProtocol.ObjectDetectSettingList;
            var linkList = protocol.ImagingAnalysisProtocol.ObjectLinkSettingList;
            var featureList = protocol.ImagingAnalysisProtocol.FeatureSettingList;
            var gateList = protocol.ImagingAnalysisProtocol.GateSettingList;

            var vartableList = variableTableStructManager.GetTablesAndFeatures(featureList, linkList, detectList);

            foreach (var vartableItem in vartableList)
            {
                foreach (var table in vartableItem.TableNameKeyTablesAddInfo)
                {
                    string targetNodeName = table.Key;

                    result.Add(GroupTimeSTAData.GetTableInfo(table.Value.Caption, targetNodeName, null, null));

                    GateSetting gateSetting = gateList.SingleOrDefault(gate => gate.TargetNode == targetNodeName);

                    if (gateSetting != null)
                    {
                        foreach (var item in gateSetting.GateInfoList)
                        {
                            result.Add(GroupTimeSTAData.GetTableInfo(table.Value.Caption, targetNodeName, item.Name, item.Caption));
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Unlike the time-statistics lists, this one is per root table and has no gate expansion.
        /// A root is listed only when a tracking setting targets it and its TTarget is not
        /// TimeIndependent, the same filter as GetObjectTrackingTables.
        /// </summary>
        public static List<TableInfo> GetWellSTATables(AnalysisProtocol protocol)
        {
            var result = new List<TableInfo>();

            var detectList = protocol.ImagingAnalysisProtocol.ObjectDetectSettingList;
            var linkList = protocol.ImagingAnalysisProtocol.ObjectLinkSettingList;
            var featureList = protocol.ImagingAnalysisProtocol.FeatureSettingList;
            var gateList = protocol.ImagingAnalysisProtocol.GateSettingList;

            var vartableList = variableTableStructManager.GetTablesAndFeatures(featureList, linkList, detectList);

            foreach (var vartableItem in vartableList)
            {
                var targetNodeName = vartableItem.RootTable.Name;
                // Same lookup, with the same exception on duplicate targets, as in
                // GetObjectTrackingTables.
                ObjectTrackingSetting trackingSetting = protocol.ImagingAnalysisProtocol.ObjectTrackingSettingList.SingleOrDefault(gate => gate.TargetNode == targetNodeName);

                if (trackingSetting != null && trackingSetting.TTarget != TimeAnalysisType.TimeIndependent)
                {
                    result.Add(STAData.GetTableInfo(vartableItem.RootTable.Caption, targetNodeName));
                }
            }
            return result;
        }

        /// <summary>
        /// Mirror of GetWellSTATables using GroupSTAData. Roots pass the same tracking filter.
        /// </summary>
        public static List<TableInfo> GetDoseSTATables(AnalysisProtocol protocol)
        {
            var result = new List<TableInfo>();

            var detectList = protocol.ImagingAnalysisProtocol.ObjectDetectSettingList;
            var linkList = protocol.ImagingAnalysisProtocol.ObjectLinkSettingList;
            var featureList = protocol.ImagingAnalysisProtocol.FeatureSettingList;
            var gateList = protocol.ImagingAnalysisProtocol.GateSettingList;

            var vartableList = variableTableStructManager.GetTablesAndFeatures(featureList, linkList, detectList);

            foreach (var vartableItem in vartableList)
            {
                var targetNodeName = vartableItem.RootTable.Name;
                ObjectTrackingSetting trackingSetting = protocol.ImagingAnalysisProtocol.ObjectTrackingSettingList.SingleOrDefault(gate => gate.TargetNode == targetNodeName);

                if (trackingSetting != null && trackingSetting.TTarget != TimeAnalysisType.TimeIndependent)
                {
                    result.Add(GroupSTAData.GetTableInfo(vartableItem.RootTable.Caption, targetNodeName));
                }
            }

            return result;
        }

        /// <summary>
        /// Maps each table source name to the link that owns it. A link name maps to itself as
        /// OneToMany, and each OneToOne node in that link maps to the link as OneToOne. The first mapping
        /// wins: a repeated link name is skipped whole, and a parent already mapped keeps its
        /// earlier link.
        /// </summary>
        public static Dictionary<string, Tuple<string, RelationshipType>> GetTableSourceToLinkInfo(ObjectLinkSettingList linkSettingList)
        {
            var result = new Dictionary<string, Tuple<string, RelationshipType>>();

            foreach (var linkset in linkSettingList)
            {
                // The check covers link names and earlier OneToOne node names alike. A link whose
                // name was already mapped as a OneToOne node of an earlier link is therefore
                // skipped, with all its nodes.
                if (!result.ContainsKey(linkset.Name))
                {
                    result.Add(linkset.Name, new Tuple<string, RelationshipType>(linkset.Name, RelationshipType.OneToMany));

                    foreach (var node in linkset.GetNodeList())
                    {
                        // Nodes with any other relationship get no entry. Example: link "L" with
                        // node N1 as OneToOne and N2 as OneToMany yields L mapped to (L,
                        // OneToMany) and N1 mapped to (L, OneToOne), with nothing for N2.
                        if (node.Relationship == RelationshipType.OneToOne)
                        {
                            if (!result.ContainsKey(node.TrgetNode))
                            {
                                result.Add(node.TrgetNode, new Tuple<string, RelationshipType>(linkset.Name, RelationshipType.OneToOne));
                            }
                        }
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Takes the output feature settings of the first post-process that is of type
        /// OutputFeature and valid. If there is none, or PostProcessList is null, the result is an
        /// empty list. The time point type, the folder mode and the group functions all come from
        /// those settings.
        /// </summary>
        public static List<string> GetCSVFileList(string folder, int minTimepoint, int maxTimepoint, AnalysisProtocol protocol, bool hasExperimentFile, Func<string, int, int, AnalysisTimePoints, TimePointType, List<Tuple<string, List<int>>>> getCSVFileListForFeatureFunc)
        {
            OutputFeatureSettingList outputFeatureSettingList = null;

            if (protocol.PostProcessList != null)
            {
                foreach (var postprocess in protocol.PostProcessList)
                {
                    if (postprocess.ProcessType == PostProcessType.OutputFeature && postprocess.IsValid)
                    {
                        outputFeatureSettingList = postprocess.OutputFeatureSettingList;
                        break;
                    }
                }
            }

            if (outputFeatureSettingList == null)
            {
                return new List<string>();
            }

            bool isAnalysisFolder = outputFeatureSettingList.IsAnalysisFolder;
            var staList = new List<GroupFunctionType>();

            // Only the count of this list matters downstream: any group function at all turns on
            // every statistics file name.
            foreach (var output in outputFeatureSettingList.OutputStatisticsSetting.OutputStatisticsInfoList)
            {
                staList.Add(output.GroupFunction);
            }

            return GetCSVFileList(folder, minTimepoint, maxTimepoint, protocol, outputFeatureSettingList.TimePoint, staList, isAnalysisFolder, hasExperimentFile, getCSVFileListForFeatureFunc);
        }

        /// <summary>
        /// Same lookup as the overload above, except that the caller decides isAnalysisFolder
        /// instead of it being read from IsAnalysisFolder.
        /// </summary>
        public static List<string> GetCSVFileList(string folder, int minTimepoint, int maxTimepoint, AnalysisProtocol protocol, bool isAnalysisFolder, bool hasExperimentFile, Func<string, int, int, AnalysisTimePoints, TimePointType, List<Tuple<string, List<int>>>> getCSVFileListForFeatureFunc)
        {
            OutputFeatureSettingList outputFeatureSettingList = null;

            if (protocol.PostProcessList != null)
            {
                foreach (var postprocess in protocol.PostProcessList)
                {
                    if (postprocess.ProcessType == PostProcessType.OutputFeature && postprocess.IsValid)
                    {
                        outputFeatureSettingList = postprocess.OutputFeatureSettingList;
                        break;
                    }
                }
            }

            if (outputFeatureSettingList == null)
            {
                return new List<string>();
            }

            var staList = new List<GroupFunctionType>();

            foreach (var output in outputFeatureSettingList.OutputStatisticsSetting.OutputStatisticsInfoList)
            {
                staList.Add(output.GroupFunction);
            }

            return GetCSVFileList(folder, minTimepoint, maxTimepoint, protocol, outputFeatureSettingList.TimePoint, staList, isAnalysisFolder, hasExperimentFile, getCSVFileListForFeatureFunc);
        }

        /// <summary>
        /// Builds the full list in a fixed order: feature tables, then object tracking tables. Only
        /// when staList is non-empty do well-time, dose-time, well and dose statistics follow, then
        /// the four StatsAll names. Each dose group is added only when hasExperimentFile is true.
        /// </summary>
        public static List<string> GetCSVFileList(string folder, int minTimepoint, int maxTimepoint, AnalysisProtocol protocol, TimePointType? timePointType, List<GroupFunctionType> staList, bool isAnalysisFolder, bool hasExperimentFile, Func<string, int, int, AnalysisTimePoints, TimePointType, List<Tuple<string, List<int>>>> getCSVFileListForFeatureFunc)
        {
            var result = new List<string>();

            var analysisTimePoint = protocol.AnalysisRangeSetting.AnalysisTimePoints;

            // Only wells flagged IsAnalysis have their numbers collected.
            var validWellList = protocol.AnalysisRangeSetting.AnalysisWells.Where(item => item.IsAnalysis).ToList();

            var validWellNumberList = new List<int>();
            validWellList.ForEach(item => validWellNumberList.Add(item.Number));

            // timePointType.Value throws InvalidOperationException when the type is null, before
            // any name is added.
            result.AddRange(GetCSVFileListForFeature(protocol.ImagingAnalysisProtocol, analysisTimePoint, validWellNumberList, timePointType.Value, folder, minTimepoint, maxTimepoint, isAnalysisFolder, getCSVFileListForFeatureFunc));
            result.AddRange(GetCSVFileListForObjectTrackingTable(folder, isAnalysisFolder, protocol));

            if (staList.Count > 0)
            {
                result.AddRange(GetCSVFileListForWellTimeStatistics(folder, isAnalysisFolder, protocol));
                if (hasExperimentFile)
                {
                    result.AddRange(GetCSVFileListForDoseTimeStatistics(folder, isAnalysisFolder, protocol));
                }
                result.AddRange(GetCSVFileListForWellStatistics(folder, isAnalysisFolder, protocol));
                if (hasExperimentFile)
                {
                    result.AddRange(GetCSVFileListForDoseStatistics(folder, isAnalysisFolder, protocol));
                }
                result.AddRange(GetCSVFileListForWellTimeStatisticsForAll(folder, isAnalysisFolder, protocol));
                if (hasExperimentFile)
                {
                    result.AddRange(GetCSVFileListForDoseTimeStatisticsForAll(folder, isAnalysisFolder, protocol));
                }
                result.AddRange(GetCSVFileListForWellStatisticsForAll(folder, isAnalysisFolder, protocol));
                if (hasExperimentFile)
                {
                    result.AddRange(GetCSVFileListForDoseStatisticsForAll(folder, isAnalysisFolder, protocol));
                }
            }

            return result;
        }

        /// <summary>
        /// Calls the callback once with folder, time range, analysis time points and type. For each
        /// returned tuple, Item1 becomes a tag, and every object table caption is emitted with that
        /// tag. Example: tuples tagged "A" and "", one table captioned "Cell" and isAnalysisFolder
        /// true give "Cell_A" and "Cell".
        /// </summary>
        public static List<string> GetCSVFileListForFeature(ImagingAnalysisProtocol imagingProtocol, AnalysisTimePoints analysisTimePoint, List<int> validWellNumberList, TimePointType type, string folder, int minTimepoint, int maxTimepoint, bool isAnalysisFolder, Func<string, int, int, AnalysisTimePoints, TimePointType, List<Tuple<string, List<int>>>> getCSVFileListForFeatureFunc)
        {
            var result = new List<string>();

            // Inside an analysis folder, names carry no suffix. Otherwise "_" + folder + "_" +
            // FileName_Tag is appended, and every method below builds the same suffix.
            string timepointTag = isAnalysisFolder ? "" : "_" + folder + "_" + FileName_Tag;

            foreach (var targetList in getCSVFileListForFeatureFunc(folder, minTimepoint, maxTimepoint, analysisTimePoint, type))
            {
                string tag = targetList.Item1 == "" ? "" : "_" + targetList.Item1;


                // The object tables are rebuilt for each tuple returned by the callback.
                foreach (var table in FeatureDBStructManager.GetObjectTables(imagingProtocol))
                {
                    result.Add(table.Key.Caption + tag + timepointTag);
                }
            }
            return result;
        }

        /// <summary>
        /// Tracking captions get only the Tracking underscore rewrite, not the statistics rewrite.
        /// </summary>
        public static List<string> GetCSVFileListForObjectTrackingTable(string folder, bool isAnalysisFolder, AnalysisProtocol protocol)
        {
            var result = new List<string>();

            string timepointTag = isAnalysisFolder ? "" : "_" + folder + "_" + FileName_Tag;

            foreach (var table in FeatureDBStructManager.GetObjectTrackingTables(protocol))
            {
                result.Add(ConvertObjectTrackingName(table.Caption) + timepointTag);
            }

            return result;
        }

        /// <summary>
        /// Names go through ConvertStatsAndDoseName with each table's gate caption, so names of
        /// gated entries end in an underscore and the gate caption.
        /// </summary>
        public static List<string> GetCSVFileListForWellTimeStatistics(string folder, bool isAnalysisFolder, AnalysisProtocol protocol)
        {
            var result = new List<string>();

            string timepointTag = isAnalysisFolder ? "" : "_" + folder + "_" + FileName_Tag;

            foreach (var table in FeatureDBStructManager.GetWellTimeSTATables(protocol))
            {
                result.Add(ConvertStatsAndDoseName(table.Caption, table.GateCaption) + timepointTag);
            }

            return result;
        }

        /// <summary>
        /// Emits StatsAll once when at least one well-time statistics table exists, otherwise
        /// nothing. The tables are built here only to be counted.
        /// </summary>
        public static List<string> GetCSVFileListForWellTimeStatisticsForAll(string folder, bool isAnalysisFolder, AnalysisProtocol protocol)
        {
            var result = new List<string>();

            string timepointTag = isAnalysisFolder ? "" : "_" + folder + "_" + FileName_Tag;

            if (FeatureDBStructManager.GetWellTimeSTATables(protocol).Count > 0)
            {
                result.Add(FileNameStatsAll + timepointTag);
            }

            return result;
        }

        /// <summary>
        /// One name per node and gate entry from GetDoseTimeSTATables, rewritten the same way as
        /// the well-time names.
        /// </summary>
        public static List<string> GetCSVFileListForDoseTimeStatistics(string folder, bool isAnalysisFolder, AnalysisProtocol protocol)
        {
            var result = new List<string>();

            string timepointTag = isAnalysisFolder ? "" : "_" + folder + "_" + FileName_Tag;

            foreach (var table in FeatureDBStructManager.GetDoseTimeSTATables(protocol))
            {
                result.Add(ConvertStatsAndDoseName(table.Caption, table.GateCaption) + timepointTag);
            }

            return result;
        }

        /// <summary>
        /// Emits DoseStatsAll once when any dose-time statistics table exists.
        /// </summary>
        public static List<string> GetCSVFileListForDoseTimeStatisticsForAll(string folder, bool isAnalysisFolder, AnalysisProtocol protocol)
        {
            var result = new List<string>();

            string timepointTag = isAnalysisFolder ? "" : "_" + folder + "_" + FileName_Tag;

            if (FeatureDBStructManager.GetDoseTimeSTATables(protocol).Count > 0)
            {
                result.Add(FileNameDoseStatsAll + timepointTag);
            }

            return result;
        }

        /// <summary>
        /// One name per root table that passes the tracking filter in GetWellSTATables.
        /// </summary>
        public static List<string> GetCSVFileListForWellStatistics(string folder, bool isAnalysisFolder, AnalysisProtocol protocol)
        {
            var result = new List<string>();

            string timepointTag = isAnalysisFolder ? "" : "_" + folder + "_" + FileName_Tag;

            foreach (var table in FeatureDBStructManager.GetWellSTATables(protocol))
            {
                result.Add(ConvertStatsAndDoseName(table.Caption, table.GateCaption) + timepointTag);
            }

            return result;
        }

        /// <summary>
        /// Emits TrackingStatsAll, not StatsAll, once when GetWellSTATables finds any tracked root.
        /// </summary>
        public static List<string> GetCSVFileListForWellStatisticsForAll(string folder, bool isAnalysisFolder, AnalysisProtocol protocol)
        {
            var result = new List<string>();

            string timepointTag = isAnalysisFolder ? "" : "_" + folder + "_" + FileName_Tag;

            if (FeatureDBStructManager.GetWellSTATables(protocol).Count > 0)
            {
                result.Add(FileNameTrackingStatsAll + timepointTag);
            }

            return result;
        }

        /// <summary>
        /// One name per tracked root, built from GroupSTAData captions.
        /// </summary>
        public static List<string> GetCSVFileListForDoseStatistics(string folder, bool isAnalysisFolder, AnalysisProtocol protocol)
        {
            var result = new List<string>();

            string timepointTag = isAnalysisFolder ? "" : "_" + folder + "_" + FileName_Tag;

            foreach (var table in FeatureDBStructManager.GetDoseSTATables(protocol))
            {
                result.Add(ConvertStatsAndDoseName(table.Caption, table.GateCaption) + timepointTag);
            }

            return result;
        }

        /// <summary>
        /// Emits DoseTrackingStatsAll once when any dose statistics table exists.
        /// </summary>
        public static List<string> GetCSVFileListForDoseStatisticsForAll(string folder, bool isAnalysisFolder, AnalysisProtocol protocol)
        {
            var result = new List<string>();

            string timepointTag = isAnalysisFolder ? "" : "_" + folder + "_" + FileName_Tag;

            if (FeatureDBStructManager.GetDoseSTATables(protocol).Count > 0)
            {
                result.Add(FileNameDoseTrackingStatsAll + timepointTag);
            }

            return result;
        }

    }
}
