/*
 * Holds the in-memory structure that the manager builds from the feature, link and detection
 * settings. A VariableTables owns a tree of TableNode objects starting at RootTable. It also keeps
 * lookup dictionaries keyed by table name and by link name, link-data table descriptions keyed by
 * linked object, and LinkInfo records. Each TableNode carries its link settings, its FeatureColumn
 * list, its parent and its children. GetTableNodeFromObjectName scans the tables for links that
 * target an object and caches the answer per object name. GateScoreVariableTable and
 * GateScoreColumn describe score columns whose names end in "Score".
 */
using Welbetor.LS.PFAnalysis.Model;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Welbetor.LS.PFAnalysis.DBManager
{
    partial class VariableTableStructManager
    {
        /// <summary>
        /// 変数テーブル・フィーチャ情報情報保存領域
        /// </summary>
        internal class VariableTables
        {
            #region 変数テーブルリスト管理用Dictionary
            /// <summary>
            /// 名前をKeyに変数テーブルの参照を持つDictionary
            /// </summary>
            private Dictionary<string, TableNode> tableNameKeyTablesAddInfo = new Dictionary<string, TableNode>();

            /// <summary>
            /// Dictionaryで管理されているリンクをKeyに変数テーブルの参照を持つDictionary
            /// </summary>
            private Dictionary<string, TableNode> linkKeyTablesAddInfo = new Dictionary<string, TableNode>();

            /// <summary>
            /// Dictionaryで管理されている対象物をKeyに変数テーブルの参照を持つDictionary
            /// </summary>
            private Dictionary<string, List<Tuple<TableNode, List<ITargetNode>>>> objectKeyTablesAddInfo = new Dictionary<string, List<Tuple<TableNode, List<ITargetNode>>>>();
            #endregion 変数テーブルリスト管理用Dictionary

            #region 変数テーブル管理用Dictionary
            /// <summary>
            /// 管理用変数Dictionaryの参照を取得するプロパティ
            /// </summary>
            internal Dictionary<string, TableNode> TableNameKeyTablesAddInfo { get { return tableNameKeyTablesAddInfo; } set { tableNameKeyTablesAddInfo = value; } }
            /// <summary>
            /// 管理用変数Dictionaryの参照を取得するプロパティ
            /// </summary>
            internal Dictionary<string, TableNode> LinkKeyObjectTablesAddInfo { get { return linkKeyTablesAddInfo; } set { linkKeyTablesAddInfo = value; } }
            #endregion 変数テーブル管理用Dictionary

            #region プロパティ
            /// <summary>
            /// ルートに位置するテーブルを保存する変数
            /// </summary>
            private TableNode rootTable;

            /// <summary>
            /// ルートに位置するテーブルの参照を取得・設定するプロパティ
            /// </summary>
            public TableNode RootTable { get { return rootTable; } set { rootTable = value; } }
            #endregion プロパティ

            #region リンク管理用リスト
            /// <summary>
            /// リンク情報リスト
            /// </summary>
            private List<LinkInfo> linkInfoList = new List<LinkInfo>();
            /// <summary>
            /// リンク管理用変数Dictionaryの参照を取得するプロパティ
            /// </summary>
            internal List<LinkInfo> LinkInfoList { get { return linkInfoList; } set { linkInfoList = value; } }

            /// <summary>
            /// リンク情報リスト
            /// </summary>
            private Dictionary<string, ObjectLinkTablesAddInfo> objectLinkTablesAddInfoList = new Dictionary<string, ObjectLinkTablesAddInfo>();
            /// <summary>
            /// リンク管理用変数Dictionaryの参照を取得するプロパティ
            /// </summary>
            internal Dictionary<string, ObjectLinkTablesAddInfo> ObjectLinkTablesAddInfoList { get { return objectLinkTablesAddInfoList; } set { objectLinkTablesAddInfoList = value; } }
            #endregion リンク管理用リスト

            /// <summary>
            /// 指定した対象物へ所属する変数テーブルを取得する関数
            /// </summary>
            /// <param name="objectName">対象物オブジェクト名</param>
            /// <returns>対象物に所属する変数テーブル</returns>
            internal List<Tuple<TableNode, List<ITargetNode>>> GetTableNodeFromObjectName(string objectName)
            {
                // Results are cached per object name, and the stored list itself is returned, so a
                // second call gives the same instance and does not see tables or links added after
                // the first call; callers must finish building the tree before asking.
                if (objectKeyTablesAddInfo.ContainsKey(objectName)) return objectKeyTablesAddInfo[objectName];

                var tableLinkList = new List<Tuple<TableNode, List<ITargetNode>>>();
                // Every registered table is scanned, root and children alike, and each contributes
                // only the links whose target object equals objectName.
                foreach (var tableInfo in tableNameKeyTablesAddInfo.Values)
                {
                    var linkList = new List<ITargetNode>();
                    foreach (var link in tableInfo.LinkSettingList)
                    {
                        // Matching is plain string equality on the link's target object, so case
                        // and spelling must agree exactly.
                        if (link.TrgetNode == objectName)
                        {
                            linkList.Add(link);
                        }
                    }
                    // Tables with no matching link are left out, so the result lists only tables
                    // that actually hold links to the object.
                    if (linkList.Count > 0)
                    {
                        tableLinkList.Add(new Tuple<TableNode, List<ITargetNode>>(tableInfo, linkList));
                    }
                }
                // An empty result is cached as well, so an object with no links is never
                // rescanned; a null objectName makes the dictionary calls throw
                // ArgumentNullException.
                objectKeyTablesAddInfo.Add(objectName, tableLinkList);
                return tableLinkList;
            }
        }

        /// <summary>
        /// 各フラグ情報保存領域
        /// </summary>
        internal class FeatureColumn
        {
            #region フィールド
            /// <summary>
            /// Reference image channel of the object whose values fill this column, taken from the
            /// detection settings.
            /// </summary>
            private int sourceImageChannel;
            /// <summary>
            /// True for columns that aggregate many linked rows into one parent row with a group
            /// function, false for per-row values.
            /// </summary>
            private bool isStatistics;
            private IFeatureInfo info;
            #endregion フィールド
            #region プロパティ
            public string LinkName { get { return linkName; } set { linkName = value; } }
            public string LinkCaption { get { return linkCaption; } set { linkCaption = value; } }
            public string SourceObject { get { return sourceObject; } set { sourceObject = value; } }
            public int SourceImageChannel { get { return sourceImageChannel; } set { sourceImageChannel = value; } }
            public bool IsStatistics { get { return isStatistics; } set { isStatistics = value; } }
            public IFeatureInfo Info { get { return info; } set { info = value; } }
            /// <summary>
            /// A null Info reads as false, so such a column is handled as a plain feature.
            /// </summary>
            public bool IsExpression { get { return info is ExpressionFeatureInfo; } }
            #endregion プロパティ

            /// <param name="columnID">TableColumnManager経由でinsertされたカラム情報ID</param>
            public List<ColumnParameterInfo> GetColumnParameterInfo(int columnID)
            {
                var ans = new List<ColumnParameterInfo>();
                // Expression features carry no parameters, so they yield an empty list.
                if (!IsExpression)
                {
                    // When the column is not an expression, Info must be a FeatureInfo for the
                    // loop below to run.
                    var feature = info as FeatureInfo;
                    foreach (var paramDBType in feature.ParameterList)
                    {
                        // One ColumnParameterInfo per parameter, each tied to the given columnID
                        // and copying the parameter's name, value type and value.
                        ans.Add(new ColumnParameterInfo()
                        {
                            ColumnID = columnID,
                            Name = paramDBType.Name,
                            Type = paramDBType.ValueType,
                            Value = paramDBType.ValueObj
                        });
                    }
                }

                return ans;
            }


            #region 各フラグ宣誓
            /// <summary>
            /// Defaults are empty strings, so columns built without a link, such as those of a
            /// single-object table, report "" rather than null.
            /// </summary>
            private string linkName = "";
            private string linkCaption = "";
            private string sourceObject = "";
            #endregion 各フラグ宣誓
        }

        /// <summary>
        /// テーブルノード
        /// </summary>
        internal class TableNode
        {
            #region 名前系
            /// <summary>
            /// Key of the table in TableNameKeyTablesAddInfo: a link setting name for a root table,
            /// or the linked object's name for a child table.
            /// </summary>
            private string name;
            private string caption;
            /// <summary>
            /// ノードの表示名を取得・設定するプロパティ
            /// </summary>
            public string Name { get { return name; } set { name = value; } }
            /// <summary>
            /// ノードキャプションを取得・設定するプロパティ
            /// </summary>
            public string Caption { get { return caption; } set { caption = value; } }
            #endregion 名前系

            /// <summary>
            /// リンク情報リストの参照を保持する変数
            /// </summary>
            private List<ITargetNode> linkSettingList = new List<ITargetNode>(); public List<ITargetNode> LinkSettingList { get { return linkSettingList; } set { linkSettingList = value; } }
            /// <summary>
            /// 特徴量情報リストの参照を保持する変数
            /// </summary>
            private List<FeatureColumn> featureList = new List<FeatureColumn>(); public List<FeatureColumn> FeatureList { get { return featureList; } set { featureList = value; } }


            /// <summary>
            /// Null for a root table; set only when a child table is created for a link that is not
            /// one-to-one.
            /// </summary>
            private TableNode parent;
            /// <summary>
            /// 親テーブルの参照を取得・設定するプロパティ
            /// </summary>
            public TableNode Parent { get { return parent; } set { parent = value; } }

            /// <summary>
            /// Child tables created below this table for links that are not one-to-one.
            /// </summary>
            private List<TableNode> child = new List<TableNode>();
            /// <summary>
            /// 子テーブルへの参照を取得・設定するプロパティ
            /// </summary>
            public List<TableNode> Child { get { return child; } set { child = value; } }
        }

        /// <summary>
        /// リンク情報保存領域
        /// </summary>
        internal class ObjectLinkTablesAddInfo
        {
            /// <summary>
            /// Caption of the link-data table for a linked object, built as the object's caption
            /// plus "LinkData".
            /// </summary>
            private string tableCaption;
            public string TableCaption { get { return tableCaption; } set { tableCaption = value; } }
            /// <summary>
            /// Each pair holds a sub-link name and the caption of its link ID column, in the order
            /// the sub-links were processed.
            /// </summary>
            public List<Tuple<string, string>> LinkNodeInfoList { get { return linkNodeInfoList; } set { linkNodeInfoList = value; } }
            private List<Tuple<string, string>> linkNodeInfoList = new List<Tuple<string, string>>();
        }

        /// <summary>
        /// Score columns for one target node, built from the DeepImage gates of a gate setting;
        /// GateScoreColumns stays null until it is assigned.
        /// </summary>
        internal class GateScoreVariableTable
        {
            private string targetNodeName;
            private List<GateScoreColumn> gateScoreColumns;

            public string TargetNodeName { get => targetNodeName; set => targetNodeName = value; }
            public List<GateScoreColumn> GateScoreColumns { get => gateScoreColumns; set => gateScoreColumns = value; }

            public List<string> GetGateScoreNames(string parentNode)
            {
                // Keeps only the columns whose parent gate name equals parentNode; Where is lazy,
                // so the filter runs when Select is enumerated below.
                var columns = GateScoreColumns.Where(item => item.PrarentGateName == parentNode);
                if (columns != null)
                {
                    // For gates named G1 and G2 under the parent, the result is ["G1Score",
                    // "G2Score"]; with no match it is an empty list.
                    return columns.Select(item => item.ToName()).ToList();
                }
                return null;
            }
        }

        internal class GateScoreColumn
        {
            /// <summary>
            /// The link name and caption come from the gate setting's target node and its link
            /// setting; the gate values come from a single gate.
            /// </summary>
            public GateScoreColumn(string linkName, string linkCaption, string parentGateName, string gateName, string gateCaption)
            {
                LinkName = linkName;
                LinkCaption = linkCaption;
                PrarentGateName = parentGateName;
                this.gateName = gateName;
                this.gateCaption = gateCaption;
            }

            public string LinkName { get => linkName; set => linkName = value; }
            public string LinkCaption { get => linkCaption; set => linkCaption = value; }
            public string PrarentGateName { get => prarentGateName; set => prarentGateName = value; }
            public string GateName { get => gateName; set => gateName = value; }
            public string GateCaption { get => gateCaption; set => gateCaption = value; }

            /// <summary>
            /// カラム名を返す
            /// </summary>
            public string ToName()
            {
                // Gate G1 gives the column name "G1Score"; a null GateName gives just "Score",
                // since string concatenation treats null as empty.
                return GateName + "Score";
            }
            public string ToCaption()
            {
                // The same suffix rule as ToName, applied to the caption: caption "Gate 1" gives
                // "Gate 1Score".
                return GateCaption + "Score";
            }

            #region フィールド
            private string linkName = "";
            private string linkCaption = "";
            private string prarentGateName = "";
            private string gateName = "";
            private string gateCaption = "";
            #endregion フィールド

        }
    }
}
