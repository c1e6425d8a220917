/*
 * Turns feature, object-link and detection settings into a tree of output tables and the feature
 * columns each table carries, and derives statistics columns from stored table and column
 * descriptions. GetTablesAndFeatures first builds two lookups from the detection and link
 * settings: a reference channel per detected object, and a caption per prefixed name. It then
 * takes either the single-object path or the link path. The link path lays out tables from the
 * sublinks in parent-before-child order, then places feature columns by asking VariableTables
 * which tables hold links to each feature's target object. That lookup is cached per object name,
 * so all tables must exist before features are placed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Welbetor.LS.ICM.Models.ModelData.Schema;

namespace Welbetor.LS.ICM.Analysis.DBManager
{
    class VariableTableStructManager
    {
        /// <summary>
        /// Result of one layout pass. It holds the root table, two indexes over the same TableNode
        /// instances (one by table name, one by link name), link-data captions per link table,
        /// LinkInfo records, and a cache of object-name lookups.
        /// </summary>
        internal class VariableTables
        {
            /// <summary>
            /// Set only on the link path. The single-object path leaves it null.
            /// </summary>
            private TableNode rootTable = null;
            public TableNode RootTable
            {
                get
                {
                    return this.rootTable;
                }
                set
                {
                    this.rootTable = value;
                }
            }

            internal Dictionary<string, TableNode> TableNameKeyTablesAddInfo
            {
                get
                {
                    return this.tableNameKeyTablesAddInfo;
                }
                set
                {
                    this.tableNameKeyTablesAddInfo = value;
                }
            }
            /// <summary>
            /// On the link path, the root table is stored under the link setting's Name and every
            /// other table under the LinkNode it was created for.
            /// </summary>
            Dictionary<string, TableNode> tableNameKeyTablesAddInfo = new Dictionary<string, TableNode>();

            internal Dictionary<string, TableNode> LinkKeyObjectTablesAddInfo
            {
                get
                {
                    return this.linkKeyTablesAddInfo;
                }
                set
                {
                    this.linkKeyTablesAddInfo = value;
                }
            }
            /// <summary>
            /// Keyed by root or sublink Name. One-to-one sublinks and sublinks that reuse a table
            /// map to an existing table, so several keys can share one value.
            /// </summary>
            Dictionary<string, TableNode> linkKeyTablesAddInfo = new Dictionary<string, TableNode>();

            /// <summary>
            /// Filled by GetTableNodeFromObjectName and never cleared. An entry reflects the tables
            /// as they stood on the first request for that object name.
            /// </summary>
            private Dictionary<string, List<Tuple<TableNode, List<ITargetNode>>>> objectKeyTablesAddInfo = new Dictionary<string, List<Tuple<TableNode, List<ITargetNode>>>>();

            internal List<LinkInfo> LinkInfoList
            {
                get
                {
                    return this.linkInfoList;
                }
                set
                {
                    this.linkInfoList = value;
                }
            }
            /// <summary>
            /// Gets one entry for each sublink that is not one-to-one, in the order the sublinks
            /// are processed.
            /// </summary>
            List<LinkInfo> linkInfoList = new List<LinkInfo>();

            internal Dictionary<string, ObjectLinkTablesAddInfo> ObjectLinkTablesAddInfoList
            {
                get
                {
                    return this.objectLinkTablesAddInfoList;
                }
                set
                {
                    this.objectLinkTablesAddInfoList = value;
                }
            }
            /// <summary>
            /// Uses the same keys as the non-root tables (their LinkNode). The root table has no
            /// entry here.
            /// </summary>
            Dictionary<string, ObjectLinkTablesAddInfo> objectLinkTablesAddInfoList = new Dictionary<string, ObjectLinkTablesAddInfo>();

            /// <summary>
            /// Finds every table whose link settings point at objectName and returns each such
            /// table with its matching links. For example, if tables Root and Cell both hold a link
            /// whose TrgetNode is "Nuc", the result has two pairs.
            /// </summary>
            internal List<Tuple<TableNode, List<ITargetNode>>> GetTableNodeFromObjectName(string objectName)
            {
                // Cached results are returned as they are, including an empty list for a name that
                // matched nothing.
                if (this.objectKeyTablesAddInfo.ContainsKey(objectName))
                {
                    return this.objectKeyTablesAddInfo[objectName];
                }

                List<Tuple<TableNode, List<ITargetNode>>> list = new List<Tuple<TableNode, List<ITargetNode>>>();
                foreach (TableNode table in this.tableNameKeyTablesAddInfo.Values)
                {
                    List<ITargetNode> linkTargets = new List<ITargetNode>();
                    foreach (ITargetNode link in table.LinkSettingList)
                    {
                        if (link.TrgetNode == objectName)
                        {
                            linkTargets.Add(link);
                        }
                    }

                    // Tables with no link to the object are left out, so every returned pair has
                    // at least one link.
                    if (linkTargets.Count > 0)
                    {
                        list.Add(new Tuple<TableNode, List<ITargetNode>>(table, linkTargets));;
                    }
                }
                // The key was checked as absent above, so this Add cannot hit a duplicate.
                this.objectKeyTablesAddInfo.Add(objectName, list);

                return list;
            }
        }

        /// <summary>
        /// One output column. It records the feature it computes and where its values come from
        /// (SourceObject and SourceImageChannel). Per-link columns also carry a link name and
        /// caption. These stay empty for the single unnamed one-to-many column.
        /// </summary>
        internal class FeatureColumn
        {
            public string LinkName
            {
                get
                {
                    return this.linkName;
                }
                set
                {
                    this.linkName = value;
                }
            }
            string linkName = "";
            public string LinkCaption
            {
                get
                {
                    return this.linkCaption;
                }
                set
                {
                    this.linkCaption = value;
                }
            }
            string linkCaption = "";
            public string SourceObject
            {
                get
                {
                    return this.sourceObject;
                }
                set
                {
                    this.sourceObject = value;
                }
            }
            string sourceObject = "";
            public int SourceImageChannel
            {
                get
                {
                    return this.sourceImageChannel;
                }
                set
                {
                    this.sourceImageChannel = value;
                }
            }
            int sourceImageChannel;
            public bool IsStatistics
            {
                get
                {
                    return this.isStatistics;
                }
                set
                {
                    this.isStatistics = value;
                }
            }
            bool isStatistics;
            public FeatureInfo Info
            {
                get
                {
                    return this.info;
                }
                set
                {
                    this.info = value;
                }
            }
            FeatureInfo info;
        }

        /// <summary>
        /// A table in the layout tree. LinkSettingList holds every link setting that maps to this
        /// table. Parent is null for the root table and for the single-object table.
        /// </summary>
        internal class TableNode
        {
            public string Name
            {
                get
                {
                    return this.name;
                }
                set
                {
                    this.name = value;
                }
            }
            string name;
            public string Caption
            {
                get
                {
                    return this.caption;
                }
                set
                {
                    this.caption = value;
                }
            }
            string caption;
            public List<ITargetNode> LinkSettingList
            {
                get
                {
                    return this.linkSettingList;
                }
                set
                {
                    this.linkSettingList = value;
                }
            }
            List<ITargetNode> linkSettingList = new List<ITargetNode>();
            public List<FeatureColumn> FeatureList
            {
                get
                {
                    return this.featureList;
                }
                set
                {
                    this.featureList = value;
                }
            }
            List<FeatureColumn> featureList = new List<FeatureColumn>();
            public TableNode Parent
            {
                get
                {
                    return this.parent;
                }
                set
                {
                    this.parent = value;
                }
            }
            TableNode parent;
            public List<TableNode> Child
            {
                get
                {
                    return this.child;
                }
                set
                {
                    this.child = value;
                }
            }
            List<TableNode> child = new List<TableNode>();
        }

        /// <summary>
        /// Describes the link-data table kept next to a link table. It holds a caption and one
        /// (sublink name, column caption) pair for each sublink mapped to that table.
        /// </summary>
        internal class ObjectLinkTablesAddInfo
        {
            public string TableCaption
            {
                get
                {
                    return this.tableCaption;
                }
                set
                {
                    this.tableCaption = value;
                }
            }
            string tableCaption;
            public List<Tuple<string, string>> LinkNodeInfoList
            {
                get
                {
                    return this.linkNodeInfoList;
                }
                set
                {
                    this.linkNodeInfoList = value;
                }
            }
            List<Tuple<string, string>> linkNodeInfoList = new List<Tuple<string, string>>();
        }

        /// <summary>
        /// These prefixes keep detection names and link names in separate key spaces of the caption
        /// map, so a detection and a link may share a name. Every lookup must use the matching
        /// prefix.
        /// </summary>
        internal const string DetectNameKeyPrefix = "D";
        internal const string LinkNameKeyPrefix = "L";

        /// <summary>
        /// Returns null when featureSetting is null. Otherwise it returns a VariableTables built
        /// either for one detected object (NodeType.Single) or for the whole link tree.
        /// </summary>
        public VariableTables GetTablesAndFeatures(FeatureSetting featureSetting, ObjectLinkSetting linkSetting, List<ObjectDetectSetting> detectSettingList)
        {
            Dictionary<string, int> objectNameToRefChannel = new Dictionary<string, int>();
            foreach (ObjectDetectSetting detect in detectSettingList)
            {
                // Detection names must be unique. A repeat makes Dictionary.Add throw
                // ArgumentException.
                objectNameToRefChannel.Add(detect.Name, detect.ReferenceChannel);
            }

            Dictionary<string, string> objectNameToCaption = new Dictionary<string, string>();
            foreach (ObjectDetectSetting detect in detectSettingList)
            {
                // A null or empty Caption makes the condition false, so the Name is used instead.
                // For example, a detection named "Nuc" with no caption gets the caption "Nuc".
                string caption = (detect.Caption?.Length > 0) ? detect.Caption : detect.Name;
                objectNameToCaption.Add(DetectNameKeyPrefix + detect.Name, caption);
            }

            // A null linkSetting only skips the link captions here. The link path reads
            // linkSetting directly, so any non-Single target needs one.
            if (linkSetting != null)
            {
                string caption = (linkSetting.Caption?.Length > 0) ? linkSetting.Caption : linkSetting.Name;
                // The link, its root and every sublink share the "L" key space, so their names
                // must all differ.
                objectNameToCaption.Add(LinkNameKeyPrefix + linkSetting.Name, caption);

                caption = (linkSetting.Root.Caption?.Length > 0) ? linkSetting.Root.Caption : linkSetting.Root.Name;
                objectNameToCaption.Add(LinkNameKeyPrefix + linkSetting.Root.Name, caption);
                foreach (SubLinkSetting sublink in linkSetting.SubLinkList)
                {
                    caption = (sublink.Caption?.Length > 0) ? sublink.Caption : sublink.Name;
                    objectNameToCaption.Add(LinkNameKeyPrefix + sublink.Name, caption);
                }
            }

            // This check comes after the maps are built, so duplicate names still throw even when
            // there is nothing to lay out.
            if (featureSetting == null)
            {
                return null;
            }

            // Only NodeType.Single takes the single-table path. Every other target node type is
            // treated as a link node.
            if (featureSetting.TargetNodeType == NodeType.Single)
            {
                return this.GetTablesAndFeatures_ObjectNode(featureSetting, objectNameToRefChannel, objectNameToCaption);;
            }

            return this.GetTablesAndFeatures_LinkNode(featureSetting, linkSetting, objectNameToRefChannel, objectNameToCaption);;
        }

        private VariableTables GetTablesAndFeatures_ObjectNode(FeatureSetting featureSetting, Dictionary<string, int> objectNameToRefChannel, Dictionary<string, string> objectNameToCaption)
        {
            VariableTables tableInfo = new VariableTables();

            TableNode table = new TableNode();
            table.Name = featureSetting.TargetNode;
            // TargetNode must be a detection name. Both this caption lookup and the channel lookup
            // below throw KeyNotFoundException otherwise.
            table.Caption = objectNameToCaption[DetectNameKeyPrefix + featureSetting.TargetNode];
            foreach (FeatureInfo feature in featureSetting.FeatureList)
            {
                table.FeatureList.Add(new FeatureColumn() { Info = feature, IsStatistics = false, SourceObject = featureSetting.TargetNode, SourceImageChannel = objectNameToRefChannel[featureSetting.TargetNode]});
            }
            // Only the name index holds the table. RootTable, the link indexes and LinkInfoList
            // stay empty on this path.
            tableInfo.TableNameKeyTablesAddInfo.Add(featureSetting.TargetNode, table);

            return tableInfo;
        }

        private VariableTables GetTablesAndFeatures_LinkNode(FeatureSetting featureSetting, ObjectLinkSetting linkSetting, Dictionary<string, int> objectNameToRefChannel, Dictionary<string, string> objectNameToCaption)
        {
            VariableTables tableInfo = new VariableTables();

            // Tables must be complete before SetFeatures runs, because SetFeatures' lookups are
            // cached on first use.
            this.SetVariableTables(ref tableInfo, featureSetting, linkSetting, objectNameToCaption);
            this.SetFeatures(ref tableInfo, featureSetting, objectNameToRefChannel); 

            return tableInfo;;
        }

        private void SetVariableTables(ref VariableTables tableInfo, FeatureSetting featureSetting, ObjectLinkSetting linkSetting, Dictionary<string, string> objectNameToCaption)
        {
            tableInfo.RootTable = new TableNode();
            tableInfo.RootTable.Name = linkSetting.Name;
            tableInfo.RootTable.Caption = objectNameToCaption[LinkNameKeyPrefix + linkSetting.Name];
            tableInfo.RootTable.LinkSettingList.Add(linkSetting.Root);
            // Registering the root link's name lets sublinks whose ParentNode is the root link
            // find the root table.
            tableInfo.LinkKeyObjectTablesAddInfo.Add(linkSetting.Root.Name, tableInfo.RootTable);
            tableInfo.TableNameKeyTablesAddInfo.Add(linkSetting.Name, tableInfo.RootTable);
            // The sorted order guarantees that each sublink's ParentNode is already in
            // LinkKeyObjectTablesAddInfo when the sublink is reached.
            foreach (SubLinkSetting setting in this.SortedHierarchicalSubLinkSetting(linkSetting))
            {
                // A one-to-one (hierarchy) sublink adds no table of its own. It is attached to its parent's
                // table and registered under that same table, so its own hierarchy children land
                // there as well.
                if (setting.Relationship == RelationshipType.OneToOne)
                {
                    TableNode table = tableInfo.LinkKeyObjectTablesAddInfo[setting.ParentNode];
                    table.LinkSettingList.Add(setting);
                    tableInfo.LinkKeyObjectTablesAddInfo.Add(setting.Name, table);
                }
                else
                {
                    // A sublink that is not one-to-one maps to a table named after its LinkNode.
                    // Several sublinks with the same LinkNode share one table.
                    string tableKey = setting.LinkNode;

                    if (!tableInfo.TableNameKeyTablesAddInfo.ContainsKey(tableKey) 
                        && !tableInfo.ObjectLinkTablesAddInfoList.ContainsKey(tableKey))
                    {
                        TableNode parent = tableInfo.LinkKeyObjectTablesAddInfo[setting.ParentNode];
                        TableNode table = new TableNode();
                        table.Name = tableKey;
                        // LinkNode must be a detection name, because the caption is looked up
                        // under the "D" prefix.
                        table.Caption = objectNameToCaption[DetectNameKeyPrefix + tableKey];
                        table.Parent = parent;
                        table.LinkSettingList.Add(setting);
                        // The new table hangs under the table of the sublink's parent. This Parent
                        // is what grouped features later use for their statistics columns.
                        parent.Child.Add(table);

                        tableInfo.LinkKeyObjectTablesAddInfo.Add(setting.Name, table);
                        tableInfo.TableNameKeyTablesAddInfo.Add(tableKey, table);;

                        ObjectLinkTablesAddInfo addInfo = new ObjectLinkTablesAddInfo();
                        // For example, a table captioned "Cell" gets the link-data caption
                        // "CellLinkData".
                        addInfo.TableCaption = table.Caption + "LinkData";
                        tableInfo.ObjectLinkTablesAddInfoList.Add(tableKey, addInfo);
                    }
                    else 
                    {
                        // This branch is taken by a later sublink with the same LinkNode. It is
                        // registered under its own name but shares the existing table and adds its
                        // setting to it.
                        TableNode table = tableInfo.TableNameKeyTablesAddInfo[tableKey];
                        tableInfo.LinkKeyObjectTablesAddInfo.Add(setting.Name, table);
                        table.LinkSettingList.Add(setting);
                    }

                    // This runs for both new and reused tables, so every non-one-to-one sublink
                    // adds one pair. The caption uses setting.Caption as it is, with no fallback
                    // to Name. For example, root caption "Run" and sublink caption "Nuc" give
                    // "LinkID [Run] Nuc".
                    ObjectLinkTablesAddInfo objectLinkTablesAddInfo = tableInfo.ObjectLinkTablesAddInfoList[tableKey];
                    string tableCaption = "LinkID [" + tableInfo.RootTable.Caption + "] " + setting.Caption;
                    objectLinkTablesAddInfo.LinkNodeInfoList.Add(new Tuple<string, string>(setting.Name, tableCaption));

                    // Names are built by suffixing. For example, tableKey "Cell" with feature
                    // target "Nuc" gives ObjectLinkTableName "CellLinkData" and
                    // TargetObjectTableName "NucObjectData".
                    LinkInfo info = new LinkInfo() { ObjectLinkTableName = tableKey + "LinkData", TargetObjectTableName = featureSetting.TargetNode + "ObjectData", LinkColumnName = setting.Name };
                    tableInfo.LinkInfoList.Add(info);
                }
            }
            return;
        }

        /// <summary>
        /// Orders sublinks so that each one follows its parent. For example, [B (parent A), A
        /// (parent root)] comes out as [A, B]: the first pass places A and the second places B.
        /// </summary>
        List<SubLinkSetting> SortedHierarchicalSubLinkSetting(ObjectLinkSetting setting)
        {
            List<SubLinkSetting> orderedList = new List<SubLinkSetting>();
            Dictionary<string, int> checkList = new Dictionary<string, int>();
            // The root is level 0 and each placed sublink gets its parent's level plus one. Only
            // the order is returned.
            checkList.Add(setting.Root.Name, 0);
            List<SubLinkSetting> removeList = new List<SubLinkSetting>(setting.SubLinkList);

            int preRemoveListCount = 0;
            // The loop stops when every sublink is placed or a pass places none. Sublinks whose
            // parent never appears are left out of the result, so SetVariableTables never sees
            // them.
            do
            {
                preRemoveListCount = removeList.Count;
                // Iterating over a snapshot allows removal inside the loop. A child listed after
                // its parent can be placed in the same pass, because checkList updates
                // immediately.
                foreach (SubLinkSetting subLinkSetting in removeList.ToArray())
                {
                    if (checkList.ContainsKey(subLinkSetting.ParentNode))
                    {
                        int parentLevel = checkList[subLinkSetting.ParentNode];
                        // Sublink names must be unique and must differ from the root name, or this
                        // Add throws.
                        checkList.Add(subLinkSetting.Name, parentLevel + 1);
                        removeList.Remove(subLinkSetting);
                        orderedList.Add(subLinkSetting);
                    }
                }
            } while (removeList.Count > 0 && preRemoveListCount != removeList.Count);

            return orderedList;
        }

        /// <summary>
        /// For each feature, adds columns to every table linked to the feature's target object. The
        /// kind of column depends on whether the feature has a group function and on the
        /// relationships of the matching links.
        /// </summary>
        private void SetFeatures(ref VariableTables tableInfo, FeatureSetting featureSetting, Dictionary<string, int> objectNameToRefChannel)
        {
            foreach (FeatureInfo feature in featureSetting.FeatureList)
            {
                // The first call for a given object name caches its result in tableInfo.
                foreach (Tuple<TableNode, List<ITargetNode>> tableAndLink in tableInfo.GetTableNodeFromObjectName(feature.TargetObjectNode))
                {
                    // Groups the matching links of one table by Relationship. Each relationship
                    // appears once as a dictionary key.
                    var groupByRelationship = tableAndLink.Item2.GroupBy(
                                                    link => new 
                                                    { 
                                                        Relationship = link.Relationship 
                                                    }).Select(grouping => new
                                                    {
                                                        Relationship = grouping.Key.Relationship,
                                                        grouping = grouping
                                                    }).ToDictionary(item => item.Relationship);
                    // A feature without a group function gets one column for each one-to-one link.
                    // A grouped feature with only one-to-one links, or links of any other
                    // relationship, adds no columns here.
                    if(feature.GroupFunction == null && groupByRelationship.ContainsKey(RelationshipType.OneToOne))
                    {
                        foreach (var link in groupByRelationship[RelationshipType.OneToOne].grouping)
                        {
                            FeatureInfo copiedInfo = (FeatureInfo)feature.Clone();
                            // SourceObject is the link's own Name, while the channel comes from
                            // the linked detection, so TrgetNode must be a detection name. Each
                            // column receives its own Clone result.
                            FeatureColumn featureColumn = new FeatureColumn() { Info = copiedInfo, LinkName = link.Name, LinkCaption = (link.Caption?.Length > 0) ? link.Caption : link.Name, IsStatistics = false, SourceObject = link.Name, SourceImageChannel = objectNameToRefChannel[link.TrgetNode] };
                            tableAndLink.Item1.FeatureList.Add(featureColumn);;
                        }
                    }

                    // Only one column is added, from the first one-to-many link. For example,
                    // three one-to-many links to "Nuc" in one table still yield a single column,
                    // with SourceObject "Nuc".
                    if (feature.GroupFunction == null && groupByRelationship.ContainsKey(RelationshipType.OneToMany))
                    {
                        FeatureInfo copiedInfo = (FeatureInfo)feature.Clone();
                        ITargetNode link = groupByRelationship[RelationshipType.OneToMany].grouping.First();
                        FeatureColumn featureColumn = new FeatureColumn() { Info = copiedInfo, IsStatistics = false, SourceObject = link.TrgetNode, SourceImageChannel = objectNameToRefChannel[link.TrgetNode] };
                        tableAndLink.Item1.FeatureList.Add(featureColumn);;
                    }

                    // With a group function, the statistics columns go to the table's Parent, one
                    // per link. The root table has no Parent, so they go to the root table itself.
                    if (feature.GroupFunction != null && groupByRelationship.ContainsKey(RelationshipType.OneToMany))
                    {
                        foreach (var link in groupByRelationship[RelationshipType.OneToMany].grouping)
                        {
                            FeatureInfo copiedInfo = (FeatureInfo)feature.Clone();
                            TableNode linkedChild = tableAndLink.Item1.Parent ?? tableAndLink.Item1;
                            FeatureColumn featureColumn = new FeatureColumn() { Info = copiedInfo, LinkName = link.Name, LinkCaption = (link.Caption?.Length > 0) ? link.Caption : link.Name, IsStatistics = true, SourceObject = link.Name, SourceImageChannel = objectNameToRefChannel[link.TrgetNode] };
                            linkedChild.FeatureList.Add(featureColumn);;
                        }
                    }
                }
            }
        }

            // 特殊仕様
        public List<ColumnInfo> GetSTATimeFeatureColumns(Dictionary<TableInfo, List<ColumnInfo>> tableAndColumnDic, List<GroupFunctionType> functionList)
        {
            // Builds statistics column descriptions for stored tables. Tables are processed in ID
            // order. Each table gets a Count column, then one column for each pair of feature
            // column and function, grouped by feature. For example, 2 features and 3 functions
            // give 7 columns for that table.
            List<ColumnInfo> columnInfoList = new List<ColumnInfo>();
            foreach (var tableAndColumn in tableAndColumnDic.OrderBy(tableAndColumn => tableAndColumn.Key.ID).ToList())
            {
                // Every table needs at least one primary column, or First throws
                // InvalidOperationException. The primary column with the lowest ID is used.
                ColumnInfo primaryColumn = tableAndColumn.Value.Where(column => column.IsPrimary == true).OrderBy(column => column.ID).First();
                // The Count column points at the primary column. For example, SourceName "Cell"
                // with caption "Cells" gives the name "Cell_Count" and the caption "[Cells]
                // Count".
                ColumnInfo calcTimerColumn = new ColumnInfo() { Name = (tableAndColumn.Key.SourceName + "_" + GroupFunctionType.Count.ToString()), Caption = "[" + tableAndColumn.Key.Caption + "] " + GroupFunctionType.Count.ToString(), Type = typeof(int), GroupFunction = GroupFunctionType.Count, DataFlags = EDataFlags.Fixed, IsFeature = true, IsStatistics = true, STATargetTableID = primaryColumn.TableID, STATargetColumnID = primaryColumn.ID, SourceObject = tableAndColumn.Key.SourceName};
                columnInfoList.Add(calcTimerColumn);;

                foreach (ColumnInfo feature in tableAndColumn.Value.Where(column => column.IsFeature == true).OrderBy(column => column.ID))
                {
                    foreach (GroupFunctionType function in functionList)
                    {
                        ColumnInfo calcedColumn = (ColumnInfo)feature.Clone();
                        // ID and TableID are zeroed on the copy. The source column is referenced
                        // instead through STATargetTableID and STATargetColumnID, which are set
                        // below.
                        calcedColumn.ID = 0;
                        calcedColumn.TableID = 0;
                        // Each function in functionList must have an entry in
                        // GroupFunctionTypeToShortName, or this lookup throws
                        // KeyNotFoundException.
                        calcedColumn.Name = (tableAndColumn.Key.SourceName + "_" + calcedColumn.Name + "_" + FeatureInfo.GroupFunctionTypeToShortName[function]);
                        calcedColumn.Caption = "[" + tableAndColumn.Key.Caption + "] " + calcedColumn.Caption + " (" + FeatureInfo.GroupFunctionTypeToShortName[function] + ")";
                        calcedColumn.IsStatistics = true;
                        calcedColumn.GroupFunction = function;
                        calcedColumn.IsFeature = true;
                        calcedColumn.STATargetTableID = feature.TableID;
                        calcedColumn.STATargetColumnID = feature.ID;
                        // Average becomes double with 2 more decimals, and
                        // StandardDeviation becomes double with 1 more. For example, a 1-decimal
                        // feature shows 3 decimals for its average. Other functions keep the
                        // source type and decimals.
                        if (function == GroupFunctionType.Average)
                        {
                            calcedColumn.Type = typeof(double);
                            calcedColumn.DecimalPlaces += 2;
                        }
                        else if (function == GroupFunctionType.StandardDeviation)
                        {
                            calcedColumn.Type = typeof(double);
                            calcedColumn.DecimalPlaces += 1;
                        }
                        else if (function == GroupFunctionType.Count)
                        {
                            // If Count is in functionList, each feature also gets its own integer
                            // Count column with 0 decimal places, besides the per-table Count
                            // column.
                            calcedColumn.Type = typeof(int);
                            calcedColumn.DecimalPlaces = 0;
                        }

                        columnInfoList.Add(calcedColumn);;
                    }
                }
            }

            return columnInfoList;
        }
    }
}
