/*
 * Builds the table layout of a SQLite feature database from an analysis protocol. Initialize
 * creates the fixed metadata tables first, then object, link, tracking, gate, gate score and
 * statistics tables for each node. Each created table gets a TableInfo row, and the id of that row
 * tags the table's ColumnInfo rows through AddColumnInfo. Later steps read those rows back through
 * GetTableInfoFromSource and GetColumnInfo, so the call order in Initialize is required: the
 * statistics tables look up ObjectData, ObjectGateScoreData and ObjectTrackingData tables
 * registered earlier. ReCreateWellGroupSTADataTable clears the group statistics and reagent
 * tables, and both public methods report failure in a ResultObj instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Welbetor.LS.PFAnalysis.Model;
using Welbetor.LS.Utility.SQLite;

namespace Welbetor.LS.PFAnalysis.DBManager
{
    /// <summary>
    /// Feature DataBase class
    /// </summary>
    internal partial class FeatureDataBase : BasicSQLite
    {
        #region NothingFeatureDB
        /// <summary>
        /// NothingFeatureDB
        /// </summary>
        public static ResultObj NothingFeatureDB
        {
            get
            {
                // Each read builds a new failed ResultObj stamped with the current time, with an
                // ArgumentNullException as its Exception, so callers can return it directly when
                // no feature database is open.
                return (new ResultObj() { Result = false, ReturnTime = DateTimeOffset.Now, Exception = new System.ArgumentNullException("Nothing FeatureDB") });
            }
        }
        #endregion

        #region Initialize
        /// <summary>
        /// Initialize
        /// </summary>
        /// <param name="protocol">Analysis Protocol</param>
        /// <param name="functionList">function List</param>
        /// <returns></returns>
        public ResultObj Initialize(AnalysisProtocol protocol, List<Model.GroupFunctionType> functionList)
        {
            // The result starts as success, and only the catch block turns it into a failure.
            ResultObj result = new ResultObj() { Result = true };
            // BeginTransaction is called before the try, so every table creation and insert below
            // runs between it and either Commit or Rollback.
            this.BeginTransaction();

            // The steps must stay in this order: later steps query TableInfo and ColumnInfo rows
            // written by earlier steps in the same transaction, such as the ObjectData tables used
            // by the gate and statistics steps.
            try
            {
                //Default テーブル作成
                CreateDefaultTables();

                //Default テーブル情報データ追加
                AddDefaultTableInfo();

                //Default カラム情報データ追加
                AddDefaultColumnInfo();

                //Default StatisticsInfoデータ追加
                AddDefaultStatisticsInfo(functionList);

                //Variable テーブル取得
                List<VariableTableStructManager.VariableTables> variableTables = this.variableTableStructManager.GetTablesAndFeatures(protocol.ImagingAnalysisProtocol.FeatureSettingList, protocol.ImagingAnalysisProtocol.ObjectLinkSettingList, protocol.ImagingAnalysisProtocol.ObjectDetectSettingList);

                //Variable Gateスコアテーブル取得
                List<VariableTableStructManager.GateScoreVariableTable> gateScoreVariableTables = this.variableTableStructManager.GetTablesAndGateScores(protocol.ImagingAnalysisProtocol.GateSettingList, protocol.ImagingAnalysisProtocol.ObjectLinkSettingList);

                // ObjectDataテーブル、ObjectLinkデータテーブル作成
                CreateAndAddObjectDataTables(variableTables);

                // ObjectTrackingテーブル作成
                CreateAndAddTrackingTables(protocol, variableTables);

                //Gateテーブル作成
                CreateAndAddGateTable(protocol);

                //Gateスコアテーブル作成
                CreateAndAddGateScoreTable(protocol, gateScoreVariableTables);

                //Well/Wellグループごとの時間集計データ、一時間集計データテーブル作成
                CreateAndAddCommonTimeSTATable(protocol, variableTables, gateScoreVariableTables, functionList,
                    TimeSTAData.GetTableStructure, TimeSTAData.GetTableInfo, TimeSTAData.GetColumnsInfo);
                // The same loop runs again with the GroupTimeSTAData delegates, building the Well
                // group variant of every table the previous call built.
                CreateAndAddCommonTimeSTATable(protocol, variableTables, gateScoreVariableTables, functionList,
                    GroupTimeSTAData.GetTableStructure, GroupTimeSTAData.GetTableInfo, GroupTimeSTAData.GetColumnsInfo);

                //Well/Wellグループごとの集計データテーブル作成
                CreateAndAddCommonSTATable(protocol, variableTables, functionList, STAData.GetTableStructure, STAData.GetTableInfo, STAData.GetColumnsInfo);
                // The same loop runs again with the GroupSTAData delegates for the Well group
                // variant. Both calls need the tracking tables that CreateAndAddTrackingTables
                // registered.
                CreateAndAddCommonSTATable(protocol, variableTables, functionList, GroupSTAData.GetTableStructure, GroupSTAData.GetTableInfo, GroupSTAData.GetColumnsInfo);

                // Commit is reached only when every step above returned without an exception.
                this.Commit();
            }
            catch (System.Exception ex)
            {
                // The exception is kept in the result and is not rethrown, so callers must check
                // Result.
                result.Result = false;
                result.Exception = ex;
                // Rollback comes after the failure is recorded, so an exception thrown by Rollback
                // itself would leave the try as an unhandled error.
                this.Rollback();
            }

            // ReturnTime is set on both paths, after Commit or Rollback has finished.
            result.ReturnTime = DateTimeOffset.Now;
            return result;
        }

        /// <summary>
        /// Create Default Tables
        /// </summary>
        private void CreateDefaultTables()
        {
            // The metadata tables must exist before AddDefaultTableInfo and AddDefaultColumnInfo
            // insert rows into TableInfo and ColumnInfo.
            this.CreateTable(DBInfo.GetTableStructure());
            this.CreateTable(TableInfo.GetTableStructure());
            this.CreateTable(ColumnInfo.GetTableStructure());
            this.CreateTable(LinkInfo.GetTableStructure());
            //ContainerInfoテーブル作成
            this.CreateTable(ContainerInfo.GetTableStructure());
            //WellInfoテーブル作成
            this.CreateTable(WellInfo.GetTableStructure());
            //ReagentInfoテーブル作成
            this.CreateTable(ReagentInfo.GetTableStructure());
            //GateInfoテーブル作成
            this.CreateTable(GateInfo.GetTableStructure());
            //StatisticsInfoテーブル作成
            this.CreateTable(StatisticsInfo.GetTableStructure());
            //ColumnParameterInfoテーブル作成
            this.CreateTable(ColumnParameterInfo.GetTableStructure());
        }
        /// <summary>
        /// Add Default Table Info
        /// </summary>
        private void AddDefaultTableInfo()
        {
            // Each default table registers itself in TableInfo, TableInfo included. The new row id
            // is not read back here, unlike the variable tables, whose column rows are tied to
            // that id.
            this.Insert("TableInfo", DBInfo.GetTableInfo().GetColumnValue());
            this.Insert("TableInfo", TableInfo.GetTableInfo().GetColumnValue());
            this.Insert("TableInfo", ColumnInfo.GetTableInfo().GetColumnValue());
            this.Insert("TableInfo", LinkInfo.GetTableInfo().GetColumnValue());

            //ContainerInfoテーブル追加
            this.Insert("TableInfo", ContainerInfo.GetTableInfo().GetColumnValue());
            //WellInfoテーブル追加
            this.Insert("TableInfo", WellInfo.GetTableInfo().GetColumnValue());
            //ReagentInfoテーブル追加
            this.Insert("TableInfo", ReagentInfo.GetTableInfo().GetColumnValue());
            //GateInfoテーブル追加
            this.Insert("TableInfo", GateInfo.GetTableInfo().GetColumnValue());
            //StatisticsInfoテーブル追加
            this.Insert("TableInfo", StatisticsInfo.GetTableInfo().GetColumnValue());
            //ColumnParameterInfoテーブル追加
            this.Insert("TableInfo", ColumnParameterInfo.GetTableInfo().GetColumnValue());
        }
        /// <summary>
        /// Add Default Column Info
        /// </summary>
        private void AddDefaultColumnInfo()
        {
            // Column descriptions for the default tables. ColumnInfo is the only one of them built
            // with an argument.
            AddColumnInfo(DBInfo.GetColumnsInfo());
            AddColumnInfo(TableInfo.GetColumnsInfo());
            AddColumnInfo(ColumnInfo.GetColumnsInfo("2.0"));
            AddColumnInfo(LinkInfo.GetColumnsInfo());

            //ContainerInfoテーブルカラム追加
            AddColumnInfo(ContainerInfo.GetColumnsInfo());

            //WellInfoテーブルカラム追加
            AddColumnInfo(WellInfo.GetColumnsInfo());

            //ReagentInfoテーブルカラム追加
            AddColumnInfo(ReagentInfo.GetColumnsInfo());

            //GateInfoテーブルカラム追加
            AddColumnInfo(GateInfo.GetColumnsInfo());

            //StatisticsInfoテーブルカラム追加
            AddColumnInfo(StatisticsInfo.GetColumnsInfo());

            //ColumnParameterInfoテーブルカラム追加
            AddColumnInfo(ColumnParameterInfo.GetColumnsInfo());
        }
        /// <summary>
        /// Add Default Statistics Info
        /// </summary>
        /// <param name="functionList"></param>
        private void AddDefaultStatisticsInfo(List<Model.GroupFunctionType> functionList)
        {
            // One StatisticsInfo row is written per function in the list, in list order. An empty
            // list writes no rows, and a null list throws at the foreach, which Initialize turns
            // into a failed result.
            foreach (Model.GroupFunctionType function in functionList)
            {
                StatisticsInfo statistics = new StatisticsInfo() { GroupFunction = function };
                //StatisticsInfo情報追加
                this.Insert("StatisticsInfo", statistics.GetColumnValue());
            }
        }
        /// <summary>
        /// ObjectDataテーブル、ObjectLinkデータテーブル作成
        /// </summary>
        /// <param name="variableTableInfoList"></param>
        private void CreateAndAddObjectDataTables(List<VariableTableStructManager.VariableTables> variableTableInfoList)
        {
            // A null list creates nothing and returns quietly, so Initialize goes on to the next
            // step.
            if (variableTableInfoList is null)
            {
                return;
            }

            // For each VariableTables entry, ObjectData tables are built per node key, then
            // ObjectLink tables, then the entry's LinkInfo rows.
            foreach (VariableTableStructManager.VariableTables variableTableInfo in variableTableInfoList)
            {
                //ObjectDataテーブル作成
                foreach (KeyValuePair<string, VariableTableStructManager.TableNode> nameKeyAddInfo in variableTableInfo.TableNameKeyTablesAddInfo)
                {
                    //ObjectDataTableStructure取得
                    TableStructure objectDataTableStructure = ObjectData.GetTableStructure(nameKeyAddInfo.Key, nameKeyAddInfo.Value.FeatureList);

                    //ObjectDataテーブル作成
                    this.CreateTable(objectDataTableStructure);

                    //テーブル情報追加
                    long id = -1;
                    // Insert with ref id returns the id of the new TableInfo row. The id is cast
                    // to int to tag the column rows, and the unchecked cast would truncate a value
                    // above int.MaxValue.
                    this.Insert("TableInfo", ObjectData.GetTableInfo(objectDataTableStructure.TableName, nameKeyAddInfo.Value.Caption, nameKeyAddInfo.Key).GetColumnValue(), ref id);

                    //ObjectDataテーブルのカラム情報追加
                    AddColumnInfo(ObjectData.GetColumnsInfo((int)id, nameKeyAddInfo.Value.FeatureList));
                }

                //ObjectLinkデータテーブル作成
                foreach (KeyValuePair<string, VariableTableStructManager.ObjectLinkTablesAddInfo> nameKeyAddInfo in variableTableInfo.ObjectLinkTablesAddInfoList)
                {
                    //ObjectLinkデータTableStructure取得
                    TableStructure objectLinkTableStructure = ObjectLinkData.GetTableStructure(nameKeyAddInfo.Key, nameKeyAddInfo.Value.LinkNodeInfoList);

                    //ObjectLinkデータテーブル作成
                    this.CreateTable(objectLinkTableStructure);

                    //テーブル情報追加
                    long id = -1;
                    // Link tables are registered like ObjectData tables, but their caption comes
                    // from TableCaption and their columns from LinkNodeInfoList.
                    this.Insert("TableInfo", ObjectLinkData.GetTableInfo(objectLinkTableStructure.TableName, nameKeyAddInfo.Value.TableCaption, nameKeyAddInfo.Key).GetColumnValue(), ref id);

                    //ObjectLinkデータテーブルのカラム情報追加
                    AddColumnInfo(ObjectLinkData.GetColumnsInfo((int)id, nameKeyAddInfo.Value.LinkNodeInfoList));
                }

                //LinkInfo追加
                foreach (LinkInfo linkInfo in variableTableInfo.LinkInfoList)
                {
                    // LinkInfo rows are inserted as received, after the tables of the same entry
                    // exist.
                    this.Insert("LinkInfo", linkInfo.GetColumnValue());
                }
            }

        }
        /// <summary>
        /// ObjectTrackingテーブル作成
        /// </summary>
        /// <param name="protocol"></param>
        /// <param name="variableTableInfoList"></param>
        private void CreateAndAddTrackingTables(AnalysisProtocol protocol, List<VariableTableStructManager.VariableTables> variableTableInfoList)
        {
            // Only the root node of each entry can get a tracking table. A null list throws here,
            // and Initialize then rolls back.
            foreach (VariableTableStructManager.VariableTables variableTableInfo in variableTableInfoList)
            {
                string targetNodeName = variableTableInfo.RootTable.Name;
                // SingleOrDefault throws InvalidOperationException when two tracking settings name
                // the same node, which aborts the whole Initialize.
                ObjectTrackingSetting target = protocol.ImagingAnalysisProtocol.ObjectTrackingSettingList.SingleOrDefault(gate => gate.TargetNode == targetNodeName);
                // No tracking table is built for a node without a tracking setting or with
                // TimeAnalysisType.TimeIndependent.
                if (target == null || target.TTarget == TimeAnalysisType.TimeIndependent)
                {
                    continue;
                }
                //ObjectTrackingTableStructure取得
                string objectTrackingTargetNodeName = targetNodeName;
                // One tracking table is created per tracked root node, and it is built from the
                // node name alone.
                TableStructure objectTrackingTableStructure = ObjectTrackingData.GetTableStructure(objectTrackingTargetNodeName);

                //ObjectTrackingテーブル作成
                this.CreateTable(objectTrackingTableStructure);

                //テーブル情報追加
                long id = -1;
                // The TableInfo row uses the root node's caption. Its id tags the tracking
                // columns, which CreateAndAddCommonSTATable later reads back by node name.
                this.Insert("TableInfo", ObjectTrackingData.GetTableInfo(variableTableInfo.RootTable.Caption, objectTrackingTargetNodeName).GetColumnValue(), ref id);

                //ObjectTrackingテーブルのカラム情報追加
                AddColumnInfo(ObjectTrackingData.GetColumnsInfo((int)id, objectTrackingTargetNodeName));
            }
        }
        /// <summary>
        /// Well/Wellグループごとの時間集計データ、一時間集計データテーブル作成
        /// </summary>
        /// <param name="protocol"></param>
        /// <param name="variableTableInfoList"></param>
        /// <param name="gateScoreVariableTables"></param>
        /// <param name="functionList"></param>
        /// <param name="getTableStructureFunc"></param>
        /// <param name="getTableInfoFunc"></param>
        /// <param name="getColumnsInfoFunc"></param>
        private void CreateAndAddCommonTimeSTATable(AnalysisProtocol protocol, List<VariableTableStructManager.VariableTables> variableTableInfoList, List<VariableTableStructManager.GateScoreVariableTable> gateScoreVariableTables, List<Model.GroupFunctionType> functionList,
            Func<string, string, List<ColumnInfo>, TableStructure> getTableStructureFunc, Func<string, string, string, string, TableInfo> getTableInfoFunc, Func<int, List<ColumnInfo>, List<ColumnInfo>> getColumnsInfoFunc)
        {
            // Every node key in each entry gets one table without a gate, plus one table per gate
            // in its gate setting. For example, a node N with gates A and B gets three tables for
            // N, N/A and N/B. All three start with the same feature statistic columns, and each
            // follows them with its own gate score columns.
            foreach (VariableTableStructManager.VariableTables variableTables in variableTableInfoList)
            {
                foreach (KeyValuePair<string, VariableTableStructManager.TableNode> nameKeyAddInfo in variableTables.TableNameKeyTablesAddInfo)
                {
                    // The dictionary key is the node name used for the gate score lookup and the
                    // table names. The feature columns are looked up by the same key.
                    string targetNodeName = nameKeyAddInfo.Key;

                    //カラム情報に特徴量（使用しない特徴量はnullのカラム）を追加
                    List<ColumnInfo> columns = GetSTATimeFeatureColumns(functionList, targetNodeName);

                    //親GateからGateScoreカラム情報を取得
                    List<ColumnInfo> parentGateScoreColumns = GetSTATimeGateScoreColumns(functionList, targetNodeName, gateScoreVariableTables, targetNodeName);
                    //GateScoreカラム情報の先頭に特徴量カラム情報を挿入
                    parentGateScoreColumns.InsertRange(0, columns);

                    //Well/Wellグループごとの時間集計データ、一時間集計データTableStructure取得
                    TableStructure tsTemp = getTableStructureFunc(targetNodeName, null, parentGateScoreColumns);

                    //Well/Wellグループごとの時間集計データ、一時間集計データテーブル作成
                    this.CreateTable(tsTemp);

                    //テーブル情報追加
                    long id = -1;
                    // The table without a gate passes null for the gate name and caption. Its gate
                    // score columns were chosen with the node name itself as the parent gate.
                    this.Insert("TableInfo", getTableInfoFunc(nameKeyAddInfo.Value.Caption, targetNodeName, null, null).GetColumnValue(), ref id);

                    //Well/Wellグループごとの時間集計データ、一時間集計データテーブルのカラム情報追加
                    AddColumnInfo(getColumnsInfoFunc((int)id, parentGateScoreColumns));

                    // SingleOrDefault allows at most one gate setting per node. A second setting
                    // for the same node throws and rolls back Initialize.
                    GateSetting gateSetting = protocol.ImagingAnalysisProtocol.GateSettingList.SingleOrDefault(gate => gate.TargetNode == targetNodeName);
                    // A node with no gate setting gets only the table without a gate.
                    if (gateSetting != null)
                    {
                        // For each gate, the gate score columns are reselected with that gate as
                        // parent, and the same feature columns are inserted at the front again.
                        foreach (Model.GateInfo gateInfo in gateSetting.GateInfoList)
                        {
                            //親Gateから親Gateスコアカラム情報を取得
                            parentGateScoreColumns = GetSTATimeGateScoreColumns(functionList, targetNodeName, gateScoreVariableTables, gateInfo.Name);
                            //カラム情報に特徴量（使用しない特徴量はnullのカラム）を追加
                            parentGateScoreColumns.InsertRange(0, columns);

                            //Well/Wellグループごとの時間集計データ、一時間集計データTableStructure取得
                            tsTemp = getTableStructureFunc(targetNodeName, gateInfo.Name, parentGateScoreColumns);
                            //Well/Wellグループごとの時間集計データ、一時間集計データテーブル作成
                            this.CreateTable(tsTemp);

                            //テーブル情報追加
                            id = -1;
                            // The gate's name and caption go into the TableInfo row, which tells
                            // this table apart from the table without a gate for the same node.
                            this.Insert("TableInfo", getTableInfoFunc(nameKeyAddInfo.Value.Caption, targetNodeName, gateInfo.Name, gateInfo.Caption).GetColumnValue(), ref id);

                            //Well/Wellグループごとの時間集計データ、一時間集計データテーブルのカラム情報追加
                            AddColumnInfo(getColumnsInfoFunc((int)id, parentGateScoreColumns));
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Well/Wellグループごとの集計データテーブル作成
        /// </summary>
        /// <param name="protocol"></param>
        /// <param name="variableTableInfoList"></param>
        /// <param name="functionList"></param>
        /// <param name="getTableStructureFunc"></param>
        /// <param name="getTableInfoFunc"></param>
        /// <param name="getColumnsInfoFunc"></param>
        private void CreateAndAddCommonSTATable(AnalysisProtocol protocol, List<VariableTableStructManager.VariableTables> variableTableInfoList, List<Model.GroupFunctionType> functionList,
            Func<string, List<ColumnInfo>, TableStructure> getTableStructureFunc, Func<string, string, TableInfo> getTableInfoFunc, Func<int, List<ColumnInfo>, List<ColumnInfo>> getColumnsInfoFunc)
        {
            // Unlike the time statistics tables, only root nodes are handled here, and only with
            // the same tracking filter as CreateAndAddTrackingTables. The ObjectTrackingData table
            // read below is registered only for nodes that pass that filter.
            foreach (VariableTableStructManager.VariableTables variableTables in variableTableInfoList)
            {
                string targetNodeName = variableTables.RootTable.Name;

                ObjectTrackingSetting target = protocol.ImagingAnalysisProtocol.ObjectTrackingSettingList.SingleOrDefault(gate => gate.TargetNode == targetNodeName);
                if (target == null || target.TTarget == TimeAnalysisType.TimeIndependent)
                {
                    continue;
                }

                // The source name equals the node name, because tracking tables were registered
                // under the root node name.
                string sourceName = targetNodeName;

                //各特徴量（使用しない特徴量はnullのカラム）を取得
                TableInfo sourceTableInfo = this.GetTableInfoFromSource(sourceName, EOriginalTableType.ObjectTrackingData);
                // The columns are read back from the tracking table's ColumnInfo rows written
                // earlier in this transaction.
                List<ColumnInfo> sourceColumns = this.GetColumnInfo(sourceTableInfo.Name, false);
                // The statistic columns are derived from the tracking columns and the function
                // list, with the tracking table as their only source.
                List<ColumnInfo> columns = VariableTableStructManager.GetSTATimeFeatureColumns(new Dictionary<TableInfo, List<ColumnInfo>>() { { sourceTableInfo, sourceColumns } }, functionList);

                //Well/Wellグループごとの集計データTableStructure取得
                TableStructure tsTemp = getTableStructureFunc(targetNodeName, columns);

                //Well/Wellグループごとの集計データテーブル作成
                this.CreateTable(tsTemp);

                //テーブル情報追加
                long id = -1;
                // The caption comes from the root table. The returned id tags the derived columns
                // in ColumnInfo.
                this.Insert("TableInfo", getTableInfoFunc(variableTables.RootTable.Caption, targetNodeName).GetColumnValue(), ref id);

                //Well/Wellグループごとの集計データテーブルのカラム情報追加
                AddColumnInfo(getColumnsInfoFunc((int)id, columns));
            }
        }

        /// <summary>
        /// 特徴量統計値カラム情報取得
        /// </summary>
        /// <param name="functionList"></param>
        /// <param name="sourceName"></param>
        /// <returns></returns>
        private List<ColumnInfo> GetSTATimeFeatureColumns(List<Model.GroupFunctionType> functionList, string sourceName)
        {
            // The ObjectData table registered for this node by CreateAndAddObjectDataTables is the
            // source, so that step must have run first.
            TableInfo sourceTableInfo = this.GetTableInfoFromSource(sourceName, EOriginalTableType.ObjectData);
            List<ColumnInfo> sourceColumns = this.GetColumnInfo(sourceTableInfo.Name, false);

            return (VariableTableStructManager.GetSTATimeFeatureColumns(new Dictionary<TableInfo, List<ColumnInfo>>() { { sourceTableInfo, sourceColumns } }, functionList));
        }
        /// <summary>
        /// GateScore統計値カラム情報取得
        /// </summary>
        /// <param name="functionList"></param>
        /// <param name="sourceName"></param>
        /// <param name="gateScoreVariableTables"></param>
        /// <param name="parentGateName"></param>
        /// <returns></returns>
        private List<ColumnInfo> GetSTATimeGateScoreColumns(List<Model.GroupFunctionType> functionList, string sourceName, List<VariableTableStructManager.GateScoreVariableTable> gateScoreVariableTables, string parentGateName)
        {
            //変数初期化
            List<ColumnInfo> columns = null;

            //Well/Wellグループごとの集計データ用統計値カラム情報取得
            //GateScoreLow(Min,Max,Average,Deviation), GateScoreMid(Max,Average,Deviation), GateScoreHigh(Max,Average,Deviation)

            //GateScoreStatisticヴァリアブルテーブル取得
            VariableTableStructManager.GateScoreVariableTable gateScoreVariableTable = gateScoreVariableTables.SingleOrDefault(table => table.TargetNodeName == sourceName);
            // A node with no gate score variable table gets no gate score columns, and the method
            // returns an empty list.
            if (gateScoreVariableTable != null)
            {
                //親Gateを参照しているGateScoreKeyListを取得
                List<string> targetGates = gateScoreVariableTable.GetGateScoreNames(parentGateName);

                //Infoテーブルにある参照先テーブル名を取得
                TableInfo gateScoreTableInfo = this.GetTableInfoFromSource(sourceName, EOriginalTableType.ObjectGateScoreData);
                // The ObjectData table is looked up too, so the manager can relate the gate score
                // table to the object table of the same node.
                TableInfo objectTableInfo = this.GetTableInfoFromSource(sourceName, EOriginalTableType.ObjectData);

                //Gateスコアカラム情報取得
                IEnumerable<ColumnInfo> gateColumns = this.GetColumnInfo(gateScoreTableInfo.Name, true).Where(score => targetGates.Contains(score.Name));

                // The filter keeps only gate score columns whose names are listed for the parent
                // gate. A filter with no match still passes an empty list on to the manager.
                if (gateColumns != null)
                {
                    Dictionary<TableInfo, List<ColumnInfo>> sourceTableInfoAndColumnInfos = new Dictionary<TableInfo, List<ColumnInfo>>();
                    // ToList runs the lazy filter once, at this point.
                    sourceTableInfoAndColumnInfos.Add(gateScoreTableInfo, gateColumns.ToList());
                    Dictionary<int, TableInfo> objectTableInfos = new Dictionary<int, TableInfo>();
                    // The object table is keyed by the gate score table's ID, which is the same
                    // key as the source table in the dictionary above.
                    objectTableInfos.Add(gateScoreTableInfo.ID, objectTableInfo);
                    columns = VariableTableStructManager.GetSTATimeGateScoreColumns(sourceTableInfoAndColumnInfos, functionList, objectTableInfos);
                }
            }

            // Callers call InsertRange on the result, so a null from either branch becomes an
            // empty list.
            if (columns == null)
            {
                return (new List<ColumnInfo>());
            }
            else
            {
                return columns;
            }
        }

        /// <summary>
        /// TargetデータスロットごとにオブジェクトゲートID格納テーブルを作成する
        /// </summary>
        /// <param name="protocol"></param>
        private void CreateAndAddGateTable(AnalysisProtocol protocol)
        {
            // Each gate setting gets one ObjectGate table per gate, plus a GateInfo row linking
            // that table to the table of the gate's parent.
            foreach (GateSetting gateSetting in protocol.ImagingAnalysisProtocol.GateSettingList)
            {
                // Single throws unless exactly one ObjectData table is registered for the target
                // node, which needs CreateAndAddObjectDataTables to have run.
                TableInfo objectTableInfo = this.GetTableInfo().Single(item => item.SourceName == gateSetting.TargetNode && item.OriginalType == EOriginalTableType.ObjectData);

                Dictionary<string, string> gateObjectTableNames = new Dictionary<string, string>();
                // The map from node or gate name to table name starts with the node's ObjectData
                // table, so gates whose parent is the node itself resolve to it.
                gateObjectTableNames.Add(gateSetting.TargetNode, objectTableInfo.Name);

                foreach (Model.GateInfo gateInfo in gateSetting.GateInfoList)
                {
                    //オブジェクトゲート格納先テーブル作成
                    TableStructure taSetting = ObjectGateData.GetTableStructure(gateSetting.TargetNode, gateInfo.Name);
                    this.CreateTable(taSetting);
                    // The gate is added as soon as its table exists, so later gates can name it as
                    // their parent. With gates [A (parent N), B (parent A)], B's parent table is
                    // A's gate table. A parent listed later than its child is not yet in the map,
                    // and the lookup below throws KeyNotFoundException. Duplicate gate names make
                    // Add throw.
                    gateObjectTableNames.Add(gateInfo.Name, taSetting.TableName);

                    // Single needs exactly one ObjectLinkSetting named after the target node. Its
                    // caption labels the gate table.
                    ObjectLinkSetting objectLinkSetting = protocol.ImagingAnalysisProtocol.ObjectLinkSettingList.Single(item => item.Name == gateSetting.TargetNode);

                    //オブジェクトゲートテーブルInfo情報を登録する
                    long id = -1;
                    TableInfo targetObjectGateTableInfo = ObjectGateData.GetTableInfo(gateSetting.TargetNode, objectLinkSetting.Caption, gateInfo.Name, gateInfo.Caption);
                    // The new TableInfo row id tags the gate table's column rows.
                    this.Insert("TableInfo", targetObjectGateTableInfo.GetColumnValue(), ref id);

                    //ColumnInfo情報登録
                    AddColumnInfo(ObjectGateData.GetColumnsInfo((int)id));

                    //ゲート情報登録
                    GateInfo gateInfo4DB = new GateInfo() { ObjectGateTableName = taSetting.TableName, TargetObjectTableName = gateObjectTableNames[gateInfo.ParentNode], GateColumnName = ObjectGateData.CObjectID.Name };
                    // The GateInfo row records the gate table, its parent's table and the
                    // CObjectID column shared by both, and a KeyNotFoundException from the map
                    // aborts Initialize.
                    this.Insert("GateInfo", gateInfo4DB.GetColumnValue());
                }
            }
        }
        /// <summary>
        /// Gateスコアテーブル作成
        /// </summary>
        /// <param name="protocol"></param>
        private void CreateAndAddGateScoreTable(AnalysisProtocol protocol, List<VariableTableStructManager.GateScoreVariableTable> gateScoreVariableTables)
        {
            // Only gate settings whose node has a gate score variable table get a gate score
            // table, with one table per node and not one per gate.
            foreach (GateSetting gateSetting in protocol.ImagingAnalysisProtocol.GateSettingList)
            {
                // SingleOrDefault throws when two gate score variable tables name the same node.
                VariableTableStructManager.GateScoreVariableTable gateScoreVariableTable = gateScoreVariableTables.SingleOrDefault(item => item.TargetNodeName == gateSetting.TargetNode);
                if (gateScoreVariableTable != null)
                {
                    //オブジェクトゲート格納先テーブル作成
                    TableStructure taSetting = ObjectGateScoreData.GetTableStructure(gateSetting.TargetNode, gateScoreVariableTable.GateScoreColumns);
                    // The columns of this table are the GateScoreColumns of the node.
                    // GetSTATimeGateScoreColumns later filters them by parent gate name.
                    this.CreateTable(taSetting);

                    // Single needs exactly one ObjectLinkSetting for the node. Its caption labels
                    // the gate score table.
                    ObjectLinkSetting objectLinkSetting = protocol.ImagingAnalysisProtocol.ObjectLinkSettingList.Single(item => item.Name == gateSetting.TargetNode);

                    //オブジェクトゲートテーブルInfo情報を登録する
                    long id = -1;
                    TableInfo targetObjectGateScoreTableInfo = ObjectGateScoreData.GetTableInfo(gateSetting.TargetNode, objectLinkSetting.Caption);
                    // The TableInfo row of the gate score table is what GetTableInfoFromSource
                    // finds with ObjectGateScoreData.
                    this.Insert("TableInfo", targetObjectGateScoreTableInfo.GetColumnValue(), ref id);

                    //ColumnInfo情報登録
                    AddColumnInfo(ObjectGateScoreData.GetColumnsInfo((int)id, gateScoreVariableTable.GateScoreColumns));
                }
            }
        }

        #endregion

        #region ReCreateWellGroupSTADataTable
        /// <summary>
        /// ReCreateWellGroupSTADataTable
        /// </summary>
        /// <returns></returns>
        public ResultObj ReCreateWellGroupSTADataTable()
        {
            // No transaction is opened here, so tables already cleared stay cleared if a later
            // step throws.
            ResultObj result = new ResultObj() { Result = true };

            // Only the rows are cleared. The tables and their TableInfo and ColumnInfo rows are
            // kept.
            try
            {
                //WellGroupTimeDataStatistics
                foreach (var table in this.GetTableInfo().Where(table => table.OriginalType == EOriginalTableType.WellGroupTimeDataStatistics).ToList())
                {
                    // Each group time statistics table has its rows deleted and is then passed to
                    // UpdateSeqZero. The filtered list is built with ToList before the loop
                    // starts.
                    base.DeleteAllData(table.Name);
                    base.UpdateSeqZero(table.Name);
                }
                //ReagentInfo
                var reagentInfo = this.GetTableInfo().Where(table => table.OriginalType == EOriginalTableType.ReagentInfo).Single();
                // Single throws unless exactly one ReagentInfo table is registered, and the catch
                // block reports that as a failure.
                base.DeleteAllData(reagentInfo.Name);
                base.UpdateSeqZero(reagentInfo.Name);
            }
            catch (System.Exception ex)
            {
                // The exception is stored and not rethrown, with no Rollback, because no
                // transaction was opened.
                result.Result = false;
                result.Exception = ex;
            }

            // The time is stamped on both paths before the result is returned.
            result.ReturnTime = DateTimeOffset.Now;
            return result;
        }
        #endregion
    }
}
