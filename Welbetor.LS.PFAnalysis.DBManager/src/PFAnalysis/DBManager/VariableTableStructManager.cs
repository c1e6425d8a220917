/*
 * Builds variable-table structures from feature, link and detection settings, and derives
 * analysis-result columns from existing column definitions. GetTablesAndFeatures first maps
 * detection names to reference channels, and prefixed detection and link names to captions. It
 * then builds one VariableTables per feature setting: a flat table for a single-object target, or,
 * for a link target, a table tree from SetVariableTables followed by feature placement in
 * SetFeatures. SetVariableTables takes sub-links in parent-first order from
 * SortedHierarchicalSubLinkSetting, so each parent's table exists before its children look it up.
 * GetTablesAndGateScores turns DeepImage gates into score tables, and the static GetSTATime
 * methods expand column lists into statistic columns, visiting tables by ascending ID.
 */
using Welbetor.LS.PFAnalysis.Model;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Welbetor.LS.PFAnalysis.DBManager
{
    /// <summary>
    /// 探検データ・フィーチャの変数テーブル及びフィーチャ情報を、特徴量設定から生成するためのクラス
    /// </summary>
    partial class VariableTableStructManager
    {
        #region 定数
        /// <summary>
        /// The prefixes keep detection and link names apart in the caption map: an object "Cell"
        /// and a link "Cell" become the keys "DCell" and "LCell" and do not collide.
        /// </summary>
        internal const string DetectNameKeyPrefix = "D";
        internal const string LinkNameKeyPrefix = "L";
        #endregion 定数

        /// <summary>
        /// 変数テーブル・フィーチャ情報顛末取得関数
        /// </summary>
        /// <param name="featureSettingList">特徴量設定リスト</param>
        /// <param name="linkSettingList">対象物設定リスト</param>
        /// <param name="detectSettingList">検出全体設定リスト</param>
        /// <returns>変数テーブル・フィーチャ情報リスト</returns>
        public List<VariableTables> GetTablesAndFeatures(FeatureSettingList featureSettingList, ObjectLinkSettingList linkSettingList, List<ObjectDetectSetting> detectSettingList)
        {
            // Keyed by the bare detection name; a repeated name makes Dictionary.Add throw
            // ArgumentException.
            var objectNameToRefChannel = new Dictionary<string, int>();
            foreach (var detectSetting in detectSettingList)
            {
                objectNameToRefChannel.Add(detectSetting.Name, detectSetting.ReferenceChannel);
            }

            var objectNameToCaption = new Dictionary<string, string>();
            foreach (var detectSetting in detectSettingList)
            {
                // The caption falls back to the name when it is null or empty; links below follow
                // the same rule.
                var caption = detectSetting.Caption != null && detectSetting.Caption != "" ? detectSetting.Caption : detectSetting.Name;
                objectNameToCaption.Add(DetectNameKeyPrefix + detectSetting.Name, caption);
            }

            // A null link list works only when every feature setting targets a single object,
            // because link targets are looked up in this list further down.
            if (linkSettingList != null)
            {
                foreach (var linkSetting in linkSettingList)
                {
                    var linkCaption = linkSetting.Caption != null && linkSetting.Caption != "" ? linkSetting.Caption : linkSetting.Name;
                    objectNameToCaption.Add(LinkNameKeyPrefix + linkSetting.Name, linkCaption);
                    // The root link and every sub-link name are added with Add, so each must be
                    // unique across all link settings, or ArgumentException is thrown.
                    var rootCaption = linkSetting.RootLinkSetting.Caption != null && linkSetting.RootLinkSetting.Caption != "" ? linkSetting.RootLinkSetting.Caption : linkSetting.RootLinkSetting.Name;
                    objectNameToCaption.Add(LinkNameKeyPrefix + linkSetting.RootLinkSetting.Name, rootCaption);

                    foreach (var subLinkSetting in linkSetting.SubLinkSettingList)
                    {
                        var subCaption = subLinkSetting.Caption != null && subLinkSetting.Caption != "" ? subLinkSetting.Caption : subLinkSetting.Name;
                        objectNameToCaption.Add(LinkNameKeyPrefix + subLinkSetting.Name, subCaption);
                    }
                }
            }

            // A null feature list returns null, after the maps above have already been built.
            if (featureSettingList == null) return null;

            var tableAndFeatures = new List<VariableTables>();
            foreach (var featuresetting in featureSettingList)
            {
                // A single-object target gets one flat table; every other node type is handled as
                // a link setting.
                if (featuresetting.TargetNodeType == NodeType.Single)
                {
                    tableAndFeatures.Add(GetTablesAndFeatures_ObjectNode(featuresetting, objectNameToRefChannel, objectNameToCaption));
                }
                else
                {
                    // Single throws InvalidOperationException unless exactly one link setting has
                    // the target's name.
                    var linkSetting = linkSettingList.Single(setting => setting.Name == featuresetting.TargetNode);
                    tableAndFeatures.Add(GetTablesAndFeatures_LinkNode(featuresetting, linkSetting, objectNameToRefChannel, objectNameToCaption));
                }
            }
            // The result holds one entry per feature setting, in the same order.
            return tableAndFeatures;
        }

        /// <summary>
        /// 変数テーブル・フィーチャ情報顛末取得関数 対象物限定
        /// </summary>
        /// <param name="featureSetting">設定中の特徴量設定</param>
        /// <param name="objectNameToRefChannel">対象物の参照チャンネルを取得するために使われる</param>
        /// <param name="objectNameToCaption">対象物のキャプションを取得するために使われる</param>
        /// <returns>変数テーブル・フィーチャ情報</returns>
        private VariableTables GetTablesAndFeatures_ObjectNode(FeatureSetting featureSetting, Dictionary<string, int> objectNameToRefChannel, Dictionary<string, string> objectNameToCaption)
        {
            VariableTables variableTables = new VariableTables();

            // The caption uses the "D" key, so the target must be one of the detection settings,
            // or KeyNotFoundException is thrown.
            TableNode rootTable = new TableNode { Name = featureSetting.TargetNode, Caption = objectNameToCaption[DetectNameKeyPrefix + featureSetting.TargetNode] };

            #region featureSet
            // Plain features come first and expression features after, each with the target's
            // reference channel and no link name.
            foreach (var featureset in featureSetting.FeatureInfoList)
            {
                rootTable.FeatureList.Add(new FeatureColumn
                {
                    Info = featureset,
                    IsStatistics = false,
                    SourceObject = featureSetting.TargetNode,
                    SourceImageChannel = objectNameToRefChannel[featureSetting.TargetNode]
                });
            }
            foreach (var exFeatureset in featureSetting.ExpressionFeatureInfoList)
            {
                rootTable.FeatureList.Add(new FeatureColumn
                {
                    Info = exFeatureset,
                    IsStatistics = false,
                    SourceObject = featureSetting.TargetNode,
                    SourceImageChannel = objectNameToRefChannel[featureSetting.TargetNode]
                });
            }
            #endregion

            variableTables.RootTable = rootTable;
            // Only the name dictionary is filled and no link is stored, so
            // GetTableNodeFromObjectName finds nothing on this result.
            variableTables.TableNameKeyTablesAddInfo.Add(featureSetting.TargetNode, rootTable);
            return variableTables;
        }

        /// <summary>
        /// 変数テーブル・フィーチャ情報顛末取得関数 連結対象物限定
        /// </summary>
        /// <param name="featureSetting">設定中の特徴量設定</param>
        /// <param name="linkSetting">連結情報設定</param>
        /// <param name="objectNameToRefChannel">対象物の参照チャンネルを取得するために使われる</param>
        /// <param name="objectNameToCaption">対象物のキャプションを取得するために使われる</param>
        /// <returns>変数テーブル・フィーチャ情報</returns>
        private VariableTables GetTablesAndFeatures_LinkNode(FeatureSetting featureSetting, ObjectLinkSetting linkSetting, Dictionary<string, int> objectNameToRefChannel, Dictionary<string, string> objectNameToCaption)
        {
            VariableTables variableTables = new VariableTables();
            // The tables must be built first: SetFeatures queries GetTableNodeFromObjectName,
            // which caches its result per object name and would miss tables added later.
            SetVariableTables(ref variableTables, featureSetting, linkSetting, objectNameToCaption);
            SetFeatures(ref variableTables, featureSetting, objectNameToRefChannel);
            return variableTables;
        }

        private void SetVariableTables(ref VariableTables tableInfo, FeatureSetting featureSetting, ObjectLinkSetting linkSetting, Dictionary<string, string> objectNameToCaption)
        {
            #region Add tableInfo.RootTable.LinkSettingList
            // The root table is named after the link setting and gets its caption through the "L"
            // key.
            tableInfo.RootTable = new TableNode { Name = linkSetting.Name, Caption = objectNameToCaption[LinkNameKeyPrefix + linkSetting.Name] };
            tableInfo.RootTable.LinkSettingList.Add(linkSetting.RootLinkSetting);
            // Mapping the root link's name to the root table lets sub-links whose ParentNode is
            // the root link find their table.
            tableInfo.LinkKeyObjectTablesAddInfo.Add(linkSetting.RootLinkSetting.Name, tableInfo.RootTable);
            tableInfo.TableNameKeyTablesAddInfo.Add(linkSetting.Name, tableInfo.RootTable);
            #endregion

            // Parent-first order guarantees that the ParentNode lookups below find an entry;
            // sub-links left out by the sort are not processed.
            foreach (var subLinkSetting in SortedHierarchicalSubLinkSetting(linkSetting))
            {
                // A one-to-one link adds no table: it joins its parent's table and maps its own
                // name there, so its own children resolve to that same table.
                if (subLinkSetting.Relationship == RelationshipType.OneToOne)
                {
                    #region 一対一の場合
                    var parentTable = tableInfo.LinkKeyObjectTablesAddInfo[subLinkSetting.ParentNode];
                    parentTable.LinkSettingList.Add(subLinkSetting);
                    tableInfo.LinkKeyObjectTablesAddInfo.Add(subLinkSetting.Name, parentTable);
                    #endregion
                }
                else //一対多 越えの場合
                {
                    #region Add TableNode
                    var linkNodeName = subLinkSetting.LinkNode;
                    // A table is created only for the first link to a given LinkNode object, and
                    // later links to the same object join that table. For example, with two
                    // one-to-many sub-links that both point at object "Nucleus", the first creates
                    // the "Nucleus" table under its parent and the second only adds its link, so
                    // Parent stays the first link's table.
                    if (!(tableInfo.TableNameKeyTablesAddInfo.ContainsKey(linkNodeName) || tableInfo.ObjectLinkTablesAddInfoList.ContainsKey(linkNodeName)))
                    {
                        var parentTable = tableInfo.LinkKeyObjectTablesAddInfo[subLinkSetting.ParentNode];

                        #region Create New TableNode
                        // The caption uses the "D" key, so LinkNode must be a detection name.
                        var tableNode = new TableNode { Name = linkNodeName, Caption = objectNameToCaption[DetectNameKeyPrefix + linkNodeName], Parent = parentTable };
                        tableNode.LinkSettingList.Add(subLinkSetting);
                        parentTable.Child.Add(tableNode);
                        tableInfo.LinkKeyObjectTablesAddInfo.Add(subLinkSetting.Name, tableNode);
                        tableInfo.TableNameKeyTablesAddInfo.Add(linkNodeName, tableNode);
                        #endregion

                        // For example, the caption "Nucleus" gives "NucleusLinkData".
                        var newObjectLinkTableAddInfo = new ObjectLinkTablesAddInfo { TableCaption = tableNode.Caption + "LinkData" };
                        tableInfo.ObjectLinkTablesAddInfoList.Add(linkNodeName, newObjectLinkTableAddInfo);
                    }
                    else
                    {
                        var tableNode = tableInfo.TableNameKeyTablesAddInfo[linkNodeName];
                        tableInfo.LinkKeyObjectTablesAddInfo.Add(subLinkSetting.Name, tableNode);
                        tableNode.LinkSettingList.Add(subLinkSetting);
                    }
                    #endregion

                    #region Add ObjectLinkTable, LinkInfo
                    // Each sub-link that is not one-to-one adds one link ID column to its object's
                    // link-data table: with root caption "Pair" and sub-link caption "N1", the
                    // column caption is "LinkID [Pair] N1".
                    var objectLinkTableAddInfo = tableInfo.ObjectLinkTablesAddInfoList[linkNodeName];
                    var linkColumnCaption = "LinkID [" + tableInfo.RootTable.Caption + "] " + subLinkSetting.Caption;
                    objectLinkTableAddInfo.LinkNodeInfoList.Add(new Tuple<string, string>(subLinkSetting.Name, linkColumnCaption));

                    // Ties the link-data table (e.g. "NucleusLinkData") to the feature target's
                    // object table (e.g. "PairObjectData" for target "Pair") through a column
                    // named after the sub-link.
                    var linkInfo = new LinkInfo
                    {
                        ObjectLinkTableName = linkNodeName + "LinkData",
                        TargetObjectTableName = featureSetting.TargetNode + "ObjectData",
                        LinkColumnName = subLinkSetting.Name
                    };
                    tableInfo.LinkInfoList.Add(linkInfo);
                    #endregion
                }
            }
        }

        /// <summary>
        /// Orders sub-links so that each comes after its parent, using repeated passes. The root
        /// link has depth 0, and each pass moves every sub-link whose parent is already placed,
        /// recording the parent's depth plus 1. Example: for root R with subs A (parent B) and B
        /// (parent R), pass 1 skips A and places B, and pass 2 places A, giving [B, A]. Sub-links
        /// whose parent is never placed are left out.
        /// </summary>
        private List<SubLinkSetting> SortedHierarchicalSubLinkSetting(ObjectLinkSetting setting)
        {
            var sortedList = new List<SubLinkSetting>();
            var objectTypeDic = new Dictionary<string, int> { { setting.RootLinkSetting.Name, 0 } };

            var notSortedList = new List<SubLinkSetting>(setting.SubLinkSettingList);
            var beforeSortCount = 0;
            do
            {
                beforeSortCount = notSortedList.Count;
                // Iterating a snapshot allows Remove during the pass, and a sub-link placed
                // earlier in a pass can already act as parent to a later one.
                foreach (var subSetting in notSortedList.ToArray())
                {
                    if (objectTypeDic.ContainsKey(subSetting.ParentNode))
                    {
                        var hierarchicalNumber = objectTypeDic[subSetting.ParentNode];
                        // Add throws ArgumentException if two sub-links share a name or one
                        // repeats the root link's name.
                        objectTypeDic.Add(subSetting.Name, hierarchicalNumber + 1);
                        notSortedList.Remove(subSetting);
                        sortedList.Add(subSetting);
                    }
                }
            } while (notSortedList.Count > 0 && beforeSortCount != notSortedList.Count);

            return sortedList;
        }

        private void SetFeatures(ref VariableTables tableInfo, FeatureSetting featureSetting, Dictionary<string, int> objectNameToRefChannel)
        {
            // Plain features are placed before expression features, so the columns in each table
            // keep that order.
            foreach (var featureInfo in featureSetting.FeatureInfoList)
            {
                SetFeatures(tableInfo, objectNameToRefChannel, featureInfo);
            }
            foreach (var expressionFeatureInfo in featureSetting.ExpressionFeatureInfoList)
            {
                SetFeatures(tableInfo, objectNameToRefChannel, expressionFeatureInfo);
            }
        }

        private static void SetFeatures(VariableTables tableInfo, Dictionary<string, int> objectNameToRefChannel, IFeatureInfo feature)
        {
            // Visits each table that holds links targeting the feature's object, together with
            // those links; a feature whose object has no link in this structure adds no column.
            foreach (var tableAndLinks in tableInfo.GetTableNodeFromObjectName(feature.TargetObjectName))
            {
                // Groups the table's matching links into a dictionary keyed by Relationship, and
                // each entry keeps its links in grouping.
                var linkGroupByRelationship = tableAndLinks.Item2.GroupBy(link => new { link.Relationship }).Select(grouping => new { grouping.Key.Relationship, grouping }).ToDictionary(item => item.Relationship);
                // Without a group function, each one-to-one link gives its own column,
                // distinguished by LinkName, with the reference channel of the link's target
                // object.
                if (!feature.GroupFunction.HasValue && linkGroupByRelationship.ContainsKey(RelationshipType.OneToOne))
                {
                    foreach (var linkNode in linkGroupByRelationship[RelationshipType.OneToOne].grouping)
                    {
                        // Each column gets its own clone instead of sharing the feature instance.
                        var featuresetitem = (IFeatureInfo)feature.Clone();
                        var featureColumn = new FeatureColumn
                        {
                            Info = featuresetitem,
                            LinkName = linkNode.Name,
                            LinkCaption = linkNode.Caption != null && linkNode.Caption != "" ? linkNode.Caption : linkNode.Name,
                            IsStatistics = false,
                            SourceObject = linkNode.Name,
                            SourceImageChannel = objectNameToRefChannel[linkNode.TrgetNode]
                        };
                        tableAndLinks.Item1.FeatureList.Add(featureColumn);
                    }
                }
                // Without a group function, a table reached through one-to-many links gets a
                // single column for the linked object, built from the first such link only and
                // with no link name.
                if (!feature.GroupFunction.HasValue && linkGroupByRelationship.ContainsKey(RelationshipType.OneToMany))
                {
                    //所属対象物テーブル
                    var featuresetitem = (IFeatureInfo)feature.Clone();
                    var link = linkGroupByRelationship[RelationshipType.OneToMany].grouping.First();
                    var belongsTableFeature = new FeatureColumn
                    {
                        Info = featuresetitem,
                        IsStatistics = false,
                        SourceObject = link.TrgetNode,
                        SourceImageChannel = objectNameToRefChannel[link.TrgetNode],
                    };
                    tableAndLinks.Item1.FeatureList.Add(belongsTableFeature);
                }
                // With a group function, each one-to-many link yields a statistics column in the
                // parent table. Links of other relationship types add nothing, and neither do
                // one-to-one links when a group function is set.
                if (feature.GroupFunction.HasValue && linkGroupByRelationship.ContainsKey(RelationshipType.OneToMany))
                {
                    foreach (var linkNode in linkGroupByRelationship[RelationshipType.OneToMany].grouping)
                    {
                        var featuresetitem = (IFeatureInfo)feature.Clone();
                        // A one-to-many table always has a Parent set at creation, but the root
                        // table has none, so a one-to-many link held by the root puts its
                        // column in the root table itself.
                        var parentTable = tableAndLinks.Item1.Parent ?? tableAndLinks.Item1;

                        var featureColumn = new FeatureColumn
                        {
                            Info = featuresetitem,
                            LinkName = linkNode.Name,
                            LinkCaption = linkNode.Caption != null && linkNode.Caption != "" ? linkNode.Caption : linkNode.Name,
                            IsStatistics = true,
                            SourceObject = linkNode.Name,
                            SourceImageChannel = objectNameToRefChannel[linkNode.TrgetNode]
                        };
                        parentTable.FeatureList.Add(featureColumn);
                    }
                }
            }
        }

        /// <summary>
        /// GateScore変数テーブル取得関数
        /// </summary>
        /// <param name="gateSettingList">ゲート設定リスト</param>
        /// <param name="linkSettingList">対象物設定リスト</param>
        /// <returns>GateScore変数テーブルリスト</returns>
        public List<GateScoreVariableTable> GetTablesAndGateScores(GateSettingList gateSettingList, ObjectLinkSettingList linkSettingList)
        {
            var gateTables = new List<GateScoreVariableTable>();
            foreach (var gateSetting in gateSettingList)
            {
                // Only DeepImage gates produce score columns.
                var scoreGates = gateSetting.GateInfoList.Where(gate => gate.GateAnalysis == GateAnalysisType.DeepImage);
                // Gate settings with no DeepImage (score) gates produce no table.
                if (scoreGates == null || scoreGates.Count() == 0) continue;

                // The caption comes from the link setting named after the gate setting's target;
                // Single throws unless exactly one setting matches.
                var caption = linkSettingList.Single(item => item.Name == gateSetting.TargetNode).Caption;
                var columns = new List<GateScoreColumn>();
                foreach (var gateInfo in scoreGates)
                {
                    // One column per score gate, in gate order, carrying the target's link name
                    // and caption plus the gate's parent, name and caption.
                    var column = new GateScoreColumn(gateSetting.TargetNode, caption, gateInfo.ParentNode, gateInfo.Name, gateInfo.Caption);
                    columns.Add(column);
                }

                var gateScoreVariableTable = new GateScoreVariableTable();
                gateScoreVariableTable.GateScoreColumns = columns;
                gateScoreVariableTable.TargetNodeName = gateSetting.TargetNode;
                gateTables.Add(gateScoreVariableTable);
            }
            return gateTables;
        }

        #region 解析結果テーブル用メソッド
        /// <summary>
        /// ColumnInfoから解析結果テーブルのフィーチャカラムを生成するメソッド
        /// </summary>
        /// <param name="tableAndColumnDic">元のフィーチャカラム群をテーブル毎にまとめたDictionary</param>
        /// <param name="functionList">統計量の種類</param>
        /// <returns>生成したフィーチャカラム情報</returns>
        public static List<ColumnInfo> GetSTATimeFeatureColumns(Dictionary<TableInfo, List<ColumnInfo>> tableAndColumnDic, List<GroupFunctionType> functionList)
        {
            // Tables are visited by ascending ID, and each gets a count column first, named from
            // the source name and "Count". For source Cell captioned Cells, that is "Cell_Count"
            // with caption "[Cells] Count". It points at the table's lowest-ID primary key column,
            // and First throws InvalidOperationException if the table has none. Statistic columns
            // for each feature follow.
            var columns = new List<ColumnInfo>();
            foreach (var tableAndColumn in SortTableAndColumnDic(tableAndColumnDic))
            {
                var sorceName = tableAndColumn.Key.SourceName;
                var targetCaption = tableAndColumn.Key.Caption;
                var targetColumns = tableAndColumn.Value;

                //要素数カラムを追加
                GetSTATimeFeatureColumnsCount(columns, sorceName, targetCaption, targetColumns);

                //基本フィーチャカラムを追加
                GetSTATimeFeatureColumnsBase(functionList, columns, sorceName, targetCaption, targetColumns);
            }

            return columns;
        }

        /// <summary>
        /// ColumnInfoから解析結果テーブルのゲートスコアカラムを生成するメソッド
        /// </summary>
        /// <param name="tableAndColumnDic">元のゲートスコアカラム群をテーブル毎にまとめたDictionary</param>
        /// <param name="functionList">統計量の種類</param>
        /// <param name="connectionTableDic">接続させている外部テーブル</param>
        /// <returns>生成したゲートスコアカラム情報</returns>
        public static List<ColumnInfo> GetSTATimeGateScoreColumns(Dictionary<TableInfo, List<ColumnInfo>> tableAndColumnDic, List<GroupFunctionType> functionList, Dictionary<int, TableInfo> connectionTableDic)
        {
            // A null dictionary gives an empty list; unlike the feature columns, no count column
            // is added here.
            var columns = new List<ColumnInfo>();
            if (tableAndColumnDic != null)
            {
                foreach (var table in SortTableAndColumnDic(tableAndColumnDic))
                {
                    var sorceName = table.Key.SourceName;
                    // The entry is found by source name, so source names must be unique. The
                    // caption then comes from the connected table with that entry's ID, and a
                    // missing ID throws KeyNotFoundException.
                    var sourceTable = tableAndColumnDic.Single(item => item.Key.SourceName == table.Key.SourceName);
                    var targetCaption = connectionTableDic[sourceTable.Key.ID].Caption;
                    var targetColumns = table.Value;

                    //基本フィーチャカラムを追加
                    GetSTATimeFeatureColumnsBase(functionList, columns, sorceName, targetCaption, targetColumns);
                }
            }

            return columns;
        }

        /// <summary>
        /// 特徴量設定で設定した順にカラムがソートされたDictionaryを取得するメソッド
        /// </summary>
        /// <param name="tableAndColumnDic">ソートするDictionary</param>
        /// <returns>ソートしたDictionary</returns>
        private static List<KeyValuePair<TableInfo, List<ColumnInfo>>> SortTableAndColumnDic(Dictionary<TableInfo, List<ColumnInfo>> tableAndColumnDic)
        {
            // OrderBy is stable, so entries with equal IDs keep their dictionary order.
            return tableAndColumnDic.OrderBy(tableAndColumn => tableAndColumn.Key.ID).ToList();
        }

        /// <summary>
        /// 要素数カラム(ColumnInfo)を生成するメソッド
        /// </summary>
        /// <param name="list">生成結果を格納するリスト</param>
        /// <param name="tableSoruceName">追加するテーブルのソース名</param>
        /// <param name="tableCaption">追加するテーブルのキャプション</param>
        /// <param name="targetColumnInfos">統計量計算するカラム</param>
        private static void GetSTATimeFeatureColumnsCount(List<ColumnInfo> list, string tableSoruceName, string tableCaption, List<ColumnInfo> targetColumnInfos)
        {
            //対象カラムのうちPrimaryKeyであるものを取得
            var primaryColumn = targetColumnInfos.Where(column => column.IsPrimary)
                                                 .OrderBy(column => column.ID)
                                                 .First();

            //要素数用のカラムを新規作成
            var countFeatureColumn = new ColumnInfo
            {
                Name = tableSoruceName + "_" + GroupFunctionType.Count.ToString(),
                Caption = "[" + tableCaption + "] " + GroupFunctionType.Count.ToString(),
                Type = typeof(int),
                GroupFunction = GroupFunctionType.Count,
                DataFlags = EDataFlags.Fixed,
                IsFeature = true,
                IsStatistics = true,
                STATargetTableID = primaryColumn.TableID,
                STATargetColumnID = primaryColumn.ID,
                SourceObject = tableSoruceName,
            };

            //生成した要素数カラム情報を格納
            list.Add(countFeatureColumn);
        }

        /// <summary>
        /// 基本フィーチャカラム(ColumnInfo)を生成するメソッド
        /// </summary>
        /// <param name="functionList">統計量の種類</param>
        /// <param name="list">生成結果を格納するリスト</param>
        /// <param name="tableSoruceName">統計量計算テーブルのソース名</param>
        /// <param name="tableCaption">統計量計算テーブルのキャプション</param>
        /// <param name="targetColumnInfos">統計量計算する対象のカラム</param>
        private static void GetSTATimeFeatureColumnsBase(List<GroupFunctionType> functionList, List<ColumnInfo> list, string tableSoruceName, string tableCaption, List<ColumnInfo> targetColumnInfos)
        {
            //指定された特徴量カラムから元カラムを生成しリストに格納
            foreach (var baseColumn in targetColumnInfos.Where(column => column.IsFeature)
                                         .OrderBy(column => column.ID))
            {
                //指定された集計関数に対して
                foreach (var function in functionList)
                {
                    // The output lists feature columns by ascending ID, each repeated for every
                    // function in functionList order. The clone's own IDs are reset to 0, while
                    // the STATarget fields keep pointing at the source column.
                    var createColumn = (ColumnInfo)baseColumn.Clone();
                    createColumn.ID = 0;
                    createColumn.TableID = 0;//ここのIDは本当はテーブルのID

                    // With source Cell, caption Cells, column Area and a function whose short name
                    // is S, this gives the name "Cell_Area_S" and the caption "[Cells] Area (S)";
                    // a function missing from the map throws KeyNotFoundException.
                    createColumn.Name = tableSoruceName + "_" + createColumn.Name + "_" + FeatureInfo.GroupFunctionTypeToShortName[function];
                    createColumn.Caption = "[" + tableCaption + "] " + createColumn.Caption + " (" + FeatureInfo.GroupFunctionTypeToShortName[function] + ")";
                    createColumn.IsStatistics = true;
                    createColumn.GroupFunction = function;
                    createColumn.IsFeature = true;

                    createColumn.STATargetTableID = baseColumn.TableID;
                    createColumn.STATargetColumnID = baseColumn.ID;

                    // The parameters' own IDs and column IDs are cleared as well, so the copy
                    // carries none of the source column's IDs.
                    foreach (var parameter in createColumn.ParameterDic)
                    {
                        parameter.Value.ID = 0;
                        parameter.Value.ColumnID = 0;
                    }

                    // Averages and medians become double with two more decimal places (1 becomes
                    // 3), and standard deviation gets one more (1 becomes 2). Count becomes int
                    // with no decimal places, and any other function keeps the source column's
                    // type and places.
                    if (function == GroupFunctionType.Median || function == GroupFunctionType.Average)
                    {
                        createColumn.Type = typeof(double);
                        createColumn.DecimalPlaces = createColumn.DecimalPlaces + 2;
                    }
                    else if (function == GroupFunctionType.StandardDeviation)
                    {
                        createColumn.Type = typeof(double);
                        createColumn.DecimalPlaces = createColumn.DecimalPlaces + 1;
                    }
                    else if (function == GroupFunctionType.Count)
                    {
                        createColumn.Type = typeof(int);
                        createColumn.DecimalPlaces = 0;
                    }

                    //生成したフィーチャカラム情報を格納
                    list.Add(createColumn);
                }
            }
        }
        #endregion
    }
}
