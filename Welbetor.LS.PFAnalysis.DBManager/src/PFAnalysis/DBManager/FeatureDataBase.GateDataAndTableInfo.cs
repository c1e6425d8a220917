/*
 * Keeps the per-gate tables of the feature database in step with an analysis protocol. It also
 * keeps their bookkeeping rows in TableInfo, ColumnInfo, ColumnParameterInfo and GateInfo in step.
 * The three-argument InitializeGateData compares the old and new protocols through
 * GateManager.Initialize and handles each resulting job by its UpdateGateType. It then rebuilds
 * GateInfo and returns, grouped per target node, the gates that need calculating. The two-argument
 * overload drops everything derived from the old protocol and then creates everything for the new
 * one. Creating a table always runs in the same order: the physical table first, then its
 * TableInfo row (whose new id is captured), then ColumnInfo rows carrying that id.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using Welbetor.LS.PFAnalysis.Model;
using Welbetor.LS.Utility.PFEnum;
using Welbetor.LS.Utility.SQLite;

namespace Welbetor.LS.PFAnalysis.DBManager
{
    /// <summary>
    /// 特徴量データベーステーブル群を管理するクラスです。
    /// </summary>
    internal partial class FeatureDataBase : BasicSQLite
    {
        #region DB:GateInfo初期化メソッド

        /// <summary>
        /// ゲートデータを初期化して計算対象のゲート設定リストを戻します。
        /// </summary>
        /// <param name="oldProtocol">変更前解析プロトコル</param>
        /// <param name="newProtocol">変更後解析プロトコル</param>
        /// <param name="calcGateSettingList">計算対象のゲート設定リスト</param>
        /// <returns>処理結果オブジェクトを戻す</returns>
        public ResultObj InitializeGateData(AnalysisProtocol oldProtocol, AnalysisProtocol newProtocol, out GateSettingList calcGateSettingList)
        {
            // The out value must be assigned before anything can throw. If an exception occurs
            // before the result list is created, the caller gets null together with Result=false;
            // a failure while the list is being filled leaves it partly built.
            calcGateSettingList = null;
            //戻る結果オブジェクトを作る
            ResultObj retResult = new ResultObj() { Result = true, };

            // Failures below are not rethrown but reported through Result=false and Exception.
            // Database changes already made before the failure stay in place; nothing here undoes
            // them.
            try
            {
                //計算状態を決める
                List<GateManager.GateJobInfo> jobList = GateManager.Initialize(oldProtocol, newProtocol);

                //変数テーブルを取る
                List<VariableTableStructManager.VariableTables> variableTableInfoList = null;
                // Variable table definitions are fetched only when at least one job is New,
                // because only the New handler uses them. Otherwise the list stays null.
                if ((jobList.Where(job => job.UpdateGateType == UpdateGateType.New).Count()) > 0)
                {
                    variableTableInfoList = this.variableTableStructManager.GetTablesAndFeatures(newProtocol.ImagingAnalysisProtocol.FeatureSettingList, newProtocol.ImagingAnalysisProtocol.ObjectLinkSettingList, newProtocol.ImagingAnalysisProtocol.ObjectDetectSettingList);
                }

                //計算するテーブルの有無を得る
                foreach (GateManager.GateJobInfo job in jobList)
                {
                    // The jobs are dispatched by UpdateGateType; a job with any other value
                    // matches no branch and is left untouched.
                    if (job.UpdateGateType == UpdateGateType.None)
                    {
                        this.InitializeGateData_None(job);
                    }
                    else if (job.UpdateGateType == UpdateGateType.Delete)
                    {
                        // Delete removes the gate's tables together with their TableInfo and
                        // ColumnInfo rows.
                        this.InitializeGateData_Delete(job);
                    }
                    else if (job.UpdateGateType == UpdateGateType.Change)
                    {
                        // Change keeps the gate's tables and their definitions but empties their
                        // rows, so they can be recalculated.
                        this.InitializeGateData_Change(job);
                    }
                    else if (job.UpdateGateType == UpdateGateType.New)
                    {
                        // New creates the gate's time statistics tables from the variable table
                        // definitions fetched above.
                        this.InitializeGateData_New(job, variableTableInfoList);
                    }
                }

                //DBのゲート親子関係を削除する
                this.DeleteAllData("GateInfo");
                // GateInfo is rebuilt from scratch: all its rows are deleted and UpdateSeqZero is
                // called on it before the relations of the new protocol are inserted. As a result
                // GateInfo reflects only the new protocol.
                this.UpdateSeqZero("GateInfo");
                //DBにゲート親子関係をINSERTする
                foreach (GateSetting gateSetting in newProtocol.ImagingAnalysisProtocol.GateSettingList)
                {
                    // Single throws unless exactly one ObjectData TableInfo row has this target
                    // node as its source. The exception is caught by the handler above.
                    TableInfo parentTable = this.GetTableInfo().Single(item => item.SourceName == gateSetting.TargetNode && item.OriginalType == EOriginalTableType.ObjectData);
                    // Maps node names to table names within one gate setting. It is seeded with
                    // the target node mapped to its object data table, so gates whose ParentNode
                    // is the target node itself resolve to that table.
                    Dictionary<string, string> gateTableNameDictionary = new Dictionary<string, string>();
                    gateTableNameDictionary.Add(gateSetting.TargetNode, parentTable.Name);

                    // Gates are handled in list order. A gate whose parent gate appears later in
                    // the list is not yet in the dictionary, so the lookup throws
                    // KeyNotFoundException. A repeated gate name makes Add throw. Example: target
                    // Cell with gates A (parent Cell) and B (parent A) gives the map {Cell→object
                    // table, A→A's gate table}. B's row then gets A's gate table as
                    // TargetObjectTableName.
                    foreach (Model.GateInfo gateInfo in gateSetting.GateInfoList)
                    {
                        TableStructure retGateTable = ObjectGateData.GetTableStructure(gateSetting.TargetNode, gateInfo.Name);
                        gateTableNameDictionary.Add(gateInfo.Name, retGateTable.TableName);

                        // The gate column name is the same for every row: ObjectGateData's object
                        // ID column.
                        GateInfo gate = new GateInfo() { ObjectGateTableName = retGateTable.TableName, TargetObjectTableName = gateTableNameDictionary[gateInfo.ParentNode], GateColumnName = ObjectGateData.CObjectID.Name, };
                        this.Insert("GateInfo", gate.GetColumnValue());
                    }
                }

                // Only New and Change gates need calculating; None and Delete jobs are left out of
                // the returned list.
                List<GateManager.GateJobInfo> newJobList = jobList.Where(job => job.UpdateGateType == UpdateGateType.New || job.UpdateGateType == UpdateGateType.Change).ToList();
                // Node names are made distinct, so each target node produces exactly one
                // GateSetting in the result.
                IEnumerable<string> nodeNameList = newJobList.Select(job => job.TargetNodeName).Distinct();
                calcGateSettingList = new GateSettingList();
                foreach (string targetNodeName in nodeNameList)
                {
                    //ターゲットノードはnewGateSettingListの中で 必ず一つだけ
                    GateSetting setting = newProtocol.ImagingAnalysisProtocol.GateSettingList.Where(item => item.TargetNode == targetNodeName).Single();
                    // Only the node identity is copied; the gate list is replaced by the
                    // New/Change subset. Example: jobs New(Cell,A), Change(Cell,B) and
                    // None(Cell,C) give one setting for Cell containing gates A and B.
                    GateSetting newSetting = new GateSetting() { TargetNode = setting.TargetNode, TargetNodeType = setting.TargetNodeType, };
                    List<Model.GateInfo> gateInfoList = newJobList.Where(item => item.TargetNodeName == targetNodeName).Select(item => item.GateInfo).ToList();
                    if (gateInfoList != null)
                    {
                        newSetting.GateInfoList = gateInfoList;
                    }
                    calcGateSettingList.Add(newSetting);
                }
            }
            catch (Exception ex)
            {
                //結果オブジェクトを更新する
                retResult.Result = false;
                retResult.Exception = ex;
            }

            //戻る
            retResult.ReturnTime = DateTimeOffset.Now;
            return retResult;
        }

        /// <summary>
        /// Unchanged gates keep their tables and data as they are.
        /// </summary>
        private void InitializeGateData_None(GateManager.GateJobInfo job)
        {
            //何もしない
        }
        /// <summary>
        /// Handles three table kinds in turn: ObjectGateData, TimeSTAData and GroupTimeSTAData.
        /// Each table name is built from the node and gate names and looked up in a TableInfo
        /// snapshot taken once at the start. A table with no registered row is skipped, so a gate
        /// whose tables were never created leaves nothing to do.
        /// </summary>
        public void InitializeGateData_Delete(GateManager.GateJobInfo job)
        {
            //のテーブルを取る
            List<TableInfo> tableInfoList = this.GetTableInfo();

            //ObjectGateData
            #region 実行開始

            string tableName = ObjectGateData.Table_Name(job.TargetNodeName, job.GateName);
            int id;
            // SingleOrDefault returns null when no row matches and throws when two TableInfo rows
            // share this type and name.
            TableInfo table = tableInfoList.Where(item => item.OriginalType == EOriginalTableType.ObjectGateData && item.Name == tableName).SingleOrDefault();
            if (table != null)
            {
                // The id is read before deletion because the TableInfo row that holds it is
                // deleted next. The ColumnInfo rows are found through that same id.
                id = table.ID;
                //1. 作ったテーブルを物理削除
                this.DropTable(tableName);

                //2. テーブルの定義情報削除
                this.DeleteData("TableInfo", TableInfo.CID.ToColumnValue(id));
                // ColumnInfo rows belong to their table through TableID, so deleting by the old
                // TableInfo id removes that table's whole column definition.
                this.DeleteData("ColumnInfo", ColumnInfo.CTableID.ToColumnValue(id));
            }

            //TimeSTAData
            tableName = TimeSTAData.Table_Name(job.TargetNodeName, job.GateName);
            table = tableInfoList.Where(item => item.OriginalType == EOriginalTableType.WellTimeDataStatistics && item.Name == tableName).SingleOrDefault();
            if (table != null)
            {
                id = table.ID;
                //1. 作ったテーブルを物理削除
                this.DropTable(tableName);

                //2. テーブルの定義情報削除
                this.DeleteData("TableInfo", TableInfo.CID.ToColumnValue(id));
                this.DeleteData("ColumnInfo", ColumnInfo.CTableID.ToColumnValue(id));
            }

            //GroupTimeSTAData
            tableName = GroupTimeSTAData.Table_Name(job.TargetNodeName, job.GateName);
            table = tableInfoList.Where(item => item.OriginalType == EOriginalTableType.WellGroupTimeDataStatistics && item.Name == tableName).SingleOrDefault();
            if (table != null)
            {
                id = table.ID;
                //1. 作ったテーブルを物理削除
                this.DropTable(tableName);

                //2. テーブルの定義情報削除
                this.DeleteData("TableInfo", TableInfo.CID.ToColumnValue(id));
                this.DeleteData("ColumnInfo", ColumnInfo.CTableID.ToColumnValue(id));
            }
            #endregion 
        }
        /// <summary>
        /// Only the rows are removed. The table structure, its TableInfo row and its ColumnInfo
        /// rows remain, so recalculated data reuses the existing column layout. Tables with no
        /// TableInfo row are skipped.
        /// </summary>
        private void InitializeGateData_Change(GateManager.GateJobInfo job)
        {
            //のテーブルを取る
            List<TableInfo> tableInfoList = this.GetTableInfo();

            #region 実行開始

            string tableName = ObjectGateData.Table_Name(job.TargetNodeName, job.GateName);
            TableInfo table = tableInfoList.Where(item => item.OriginalType == EOriginalTableType.ObjectGateData && item.Name == tableName).SingleOrDefault();
            if (table != null)
            {
                this.DeleteAllData(tableName);
            }

            tableName = TimeSTAData.Table_Name(job.TargetNodeName, job.GateName);
            table = tableInfoList.Where(item => item.OriginalType == EOriginalTableType.WellTimeDataStatistics && item.Name == tableName).SingleOrDefault();
            if (table != null)
            {
                this.DeleteAllData(tableName);
            }

            tableName = GroupTimeSTAData.Table_Name(job.TargetNodeName, job.GateName);
            table = tableInfoList.Where(item => item.OriginalType == EOriginalTableType.WellGroupTimeDataStatistics && item.Name == tableName).SingleOrDefault();
            if (table != null)
            {
                this.DeleteAllData(tableName);
            }
            #endregion
        }
        /// <summary>
        /// Requires variableTableInfoList to be non-null and to hold exactly one entry whose root
        /// table is named after the job's target node. Otherwise Single throws.
        /// </summary>
        private void InitializeGateData_New(GateManager.GateJobInfo job, List<VariableTableStructManager.VariableTables> variableTableInfoList)
        {
            // The group functions registered in the statistics info decide which statistic columns
            // are generated for the new tables.
            List<Model.GroupFunctionType> groupFunctionList = this.GetStatisticsInfo().Select(item => item.GroupFunction).ToList();

            string targetNodeName = job.TargetNodeName;
            string gateName = job.GateName;
            string gateCaption = job.GateCaption;

            VariableTableStructManager.VariableTables newDefineTable = variableTableInfoList.Where(item => item.RootTable.Name == targetNodeName).Single();

            #region 新規テーブル作成

            #region TimeSTAData


            // Collects the column definitions of every ObjectData table listed in the root's table
            // map, keyed by its TableInfo. GetTableInfoFromSource returns null when there is not
            // exactly one match, and reading its Name then throws.
            Dictionary<TableInfo, List<ColumnInfo>> columnTableDictionary = new Dictionary<TableInfo, List<ColumnInfo>>();
            foreach (var item in newDefineTable.TableNameKeyTablesAddInfo)
            {
                string name = item.Value.Name;
                TableInfo tableInfo = this.GetTableInfoFromSource(name, EOriginalTableType.ObjectData);
                List<ColumnInfo> columnInfoList = this.GetColumnInfo(tableInfo.Name, false);
                columnTableDictionary.Add(tableInfo, columnInfoList);
            }
            // The feature columns are derived once and then used for both the TimeSTAData and the
            // GroupTimeSTAData table, so the two tables share one column set.
            List<ColumnInfo> featureColumnInfoList = VariableTableStructManager.GetSTATimeFeatureColumns(columnTableDictionary, groupFunctionList);

            //TimeSTAData
            TableStructure tableStructrue = TimeSTAData.GetTableStructure(targetNodeName, gateName, featureColumnInfoList);
            // The physical table is created first. The TableInfo insert then yields the new row id
            // into tableInfoRet. That id is narrowed to int and stamped on every ColumnInfo row.
            this.CreateTable(tableStructrue);
            long tableInfoRet = -1;
            this.Insert("TableInfo", TimeSTAData.GetTableInfo(newDefineTable.RootTable.Caption, targetNodeName, gateName, gateCaption).GetColumnValue(), ref tableInfoRet);
            this.AddColumnInfo(TimeSTAData.GetColumnsInfo(((int)tableInfoRet), featureColumnInfoList));

            //GroupTimeSTAData
            TableStructure groupTableStructure = GroupTimeSTAData.GetTableStructure(targetNodeName, gateName, featureColumnInfoList);
            // Uses the same create, register and add-columns sequence as above for the group
            // table, with its own TableInfo id.
            this.CreateTable(groupTableStructure);
            long groupTableInfoRet = -1;
            this.Insert("TableInfo", GroupTimeSTAData.GetTableInfo(newDefineTable.RootTable.Caption, targetNodeName, gateName, gateCaption).GetColumnValue(), ref groupTableInfoRet);
            this.AddColumnInfo(GroupTimeSTAData.GetColumnsInfo(((int)groupTableInfoRet), featureColumnInfoList));
            #endregion


            #endregion
        }

        #endregion

        #region 初期化メソッド

        /// <summary>
        /// 特徴量データベース情報を初期化して処理結果を戻します。
        /// </summary>
        /// <param name="oldProtocol">変更前解析プロトコル</param>
        /// <param name="newProtocol">変更後解析プロトコル</param>
        /// <returns>処理結果オブジェクトを戻す</returns>
        public ResultObj InitializeGateData(AnalysisProtocol oldProtocol, AnalysisProtocol newProtocol)
        {
            //戻る結果オブジェクトを作る
            ResultObj retResult = new ResultObj() { Result = true, };

            // Deletion driven by the old protocol runs before creation from the new one, so tables
            // whose names appear in both are dropped and then recreated.
            try
            {
                //削除処理
                this.InitializeGateData_Delete(oldProtocol);
                //登録処理
                this.InitializeGateData_New(newProtocol);
            }
            catch (Exception ex)
            {
                //結果オブジェクトを更新する
                retResult.Result = false;
                retResult.Exception = ex;
            }

            //戻る
            retResult.ReturnTime = DateTimeOffset.Now;
            return retResult;
        }

        /// <summary>
        /// 特徴量データベース情報を初期化を行います(削除用)。
        /// </summary>
        /// <param name="protocol"></param>
        public void InitializeGateData_Delete(AnalysisProtocol protocol)
        {
            //のテーブルを取る
            List<TableInfo> tableInfoList = this.GetTableInfo();

            //変数テーブルと特徴量項目
            foreach (VariableTableStructManager.VariableTables variableTable in this.variableTableStructManager.GetTablesAndFeatures(protocol.ImagingAnalysisProtocol.FeatureSettingList, protocol.ImagingAnalysisProtocol.ObjectLinkSettingList, protocol.ImagingAnalysisProtocol.ObjectDetectSettingList))
            {
                // Every key in the root's table map is treated as a target node name. The tables
                // for each such node are removed.
                foreach (KeyValuePair<string, VariableTableStructManager.TableNode> tableNode in variableTable.TableNameKeyTablesAddInfo)
                {
                    string targetNodeName = tableNode.Key;

                    #region テーブルの削除
                    // A null gate name yields the node's own non-gate statistics table name.
                    string tableName = TimeSTAData.Table_Name(targetNodeName, null);
                    TableInfo table = tableInfoList.Where(item => item.OriginalType == EOriginalTableType.WellTimeDataStatistics && item.Name == tableName).SingleOrDefault();
                    this.DeleteTable(table, tableName);

                    tableName = GroupTimeSTAData.Table_Name(targetNodeName, null);
                    table = tableInfoList.Where(item => item.OriginalType == EOriginalTableType.WellGroupTimeDataStatistics && item.Name == tableName).SingleOrDefault();
                    this.DeleteTable(table, tableName);
                    #endregion

                    #region ゲートの各テーブルを削除
                    //ゲート数
                    GateSetting gateSet = protocol.ImagingAnalysisProtocol.GateSettingList.SingleOrDefault(gate => gate.TargetNode == targetNodeName);
                    // Nodes without a gate setting lose only their non-gate statistics tables.
                    if (gateSet != null)
                    {
                        //ScoreGateデータを作る
                        string objectGateScoreDataTableName = ObjectGateScoreData.Table_Name(targetNodeName);
                        // Unlike the other lookups, the score table is matched by SourceName and
                        // not by Name. The physical drop uses the computed name.
                        TableInfo objectGateScoreDataTable = tableInfoList.Where(item =>
                            item.OriginalType == EOriginalTableType.ObjectGateScoreData
                            && item.SourceName == targetNodeName
                            ).SingleOrDefault();
                        this.DeleteTable(objectGateScoreDataTable, objectGateScoreDataTableName);

                        foreach (Model.GateInfo gate in gateSet.GateInfoList)
                        {
                            string gateName = gate.Name;
                            #region ObjectGateData
                            string objectGateDataTableName = ObjectGateData.Table_Name(targetNodeName, gateName);
                            TableInfo objectGateDataTable = tableInfoList.Where(item =>
                                item.OriginalType == EOriginalTableType.ObjectGateData
                                && item.Name == objectGateDataTableName
                                ).SingleOrDefault();
                            this.DeleteTable(objectGateDataTable, objectGateDataTableName);
                            #endregion
                            #region TimeSTAData
                            tableName = TimeSTAData.Table_Name(targetNodeName, gateName);
                            table = tableInfoList.Where(item => item.OriginalType == EOriginalTableType.WellTimeDataStatistics && item.Name == tableName).SingleOrDefault();
                            this.DeleteTable(table, tableName);
                            #endregion
                            #region GroupTimeSTAData
                            tableName = GroupTimeSTAData.Table_Name(targetNodeName, gateName);
                            table = tableInfoList.Where(item => item.OriginalType == EOriginalTableType.WellGroupTimeDataStatistics && item.Name == tableName).SingleOrDefault();
                            this.DeleteTable(table, tableName);
                            #endregion
                        }
                    }
                    #endregion
                }
            }

            #region ゲート親子関係を削除する
            // Runs after all per-gate tables have been removed. DeleteData is called on GateInfo
            // without a condition argument.
            this.DeleteData("GateInfo");
            #endregion
        }
        /// <summary>
        /// Does nothing when tableInfo is null. Otherwise it drops the table, then deletes its
        /// TableInfo row and its ColumnInfo rows by the id read beforehand.
        /// </summary>
        private void DeleteTable(TableInfo tableInfo, string tableName)
        {
            if (tableInfo != null)
            {
                int id = tableInfo.ID;
                //1. 作ったテーブルを物理削除
                this.DropTable(tableName);

                //2. テーブルの定義情報削除
                this.DeleteData("TableInfo", TableInfo.CID.ToColumnValue(id));
                this.DeleteData("ColumnInfo", ColumnInfo.CTableID.ToColumnValue(id));
            }
        }

        /// <summary>
        /// 特徴量データベース情報を初期化を行います(新規登録用)。
        /// </summary>
        /// <param name="protocol"></param>
        private void InitializeGateData_New(AnalysisProtocol protocol)
        {
            //ゲートグループ計算関数を取る
            List<Model.GroupFunctionType> groupFunctionList = this.GetStatisticsInfo().Select(item => item.GroupFunction).ToList();

            //変数テーブルを取る
            List<VariableTableStructManager.VariableTables> variableTableInfoList = this.variableTableStructManager.GetTablesAndFeatures(protocol.ImagingAnalysisProtocol.FeatureSettingList, protocol.ImagingAnalysisProtocol.ObjectLinkSettingList, protocol.ImagingAnalysisProtocol.ObjectDetectSettingList);
            // The gate score variable tables are built from the gate settings and object links.
            // They feed both the score tables and the two time statistics tables.
            List<VariableTableStructManager.GateScoreVariableTable> gateScoreVariableTables = this.variableTableStructManager.GetTablesAndGateScores(protocol.ImagingAnalysisProtocol.GateSettingList, protocol.ImagingAnalysisProtocol.ObjectLinkSettingList);


            #region 新規テーブル作成
            // Gate tables are created first, then score tables. After that a single generic
            // routine runs twice, once with the TimeSTAData factories and once with the
            // GroupTimeSTAData factories. Both runs get the same inputs, so the two table kinds
            // share one column derivation.
            this.CreateAndAddGateTable(protocol);

            this.CreateAndAddGateScoreTable(protocol, gateScoreVariableTables);

            this.CreateAndAddCommonTimeSTATable(protocol, variableTableInfoList, gateScoreVariableTables, groupFunctionList, TimeSTAData.GetTableStructure, TimeSTAData.GetTableInfo, TimeSTAData.GetColumnsInfo);

            this.CreateAndAddCommonTimeSTATable(protocol, variableTableInfoList, gateScoreVariableTables, groupFunctionList, GroupTimeSTAData.GetTableStructure, GroupTimeSTAData.GetTableInfo, GroupTimeSTAData.GetColumnsInfo);
            #endregion
        }
        #endregion


        #region 補助メソッド

        /// <summary>
        /// 指定されたカラム情報リストを追加する関数です。
        /// </summary>
        /// <param name="list">指定カラム情報リスト</param>
        private void AddColumnInfo(List<ColumnInfo> list)
        {
            // Each ColumnInfo row is inserted first so its new row id can be obtained. That id is
            // written into every parameter object of the column, which is then inserted into
            // ColumnParameterInfo. The caller's parameter objects are modified in the process.
            foreach (var data in list)
            {
                long retID = -1;
                this.Insert("ColumnInfo", data.GetColumnValue(), ref retID);
                if (data.ParameterDic.Count > 0)
                {
                    foreach (var param in data.ParameterDic.Values)
                    {
                        param.ColumnID = ((int)retID);
                        this.Insert("ColumnParameterInfo", param.GetColumnValue());
                    }
                }
            }
        }

        /// <summary>
        /// テーブル名から、を取ります。
        /// </summary>
        /// <param name="tableName">テーブル名</param>
        /// <returns>テーブル行数</returns>
        public long GetRowCount(string tableName)
        {
            DataTable dt;
            // Double quotes inside the name are doubled so it stays one quoted SQLite identifier.
            // For example, my"tab becomes "my""tab". A null name becomes an empty identifier.
            // Count() always returns exactly one row.
            this.SendSql("Select Count() From \"" + (tableName ?? string.Empty).Replace("\"", "\"\"") + "\"", out dt);
            // SQLite returns the count as a 64-bit integer, hence the cast to long.
            long ret = ((long)dt.Rows[0][0]);
            if (dt != null)
            {
                dt.Dispose();
            }
            return ret;
        }
        #endregion

        #region DB:DBInfo

        /// <summary>
        /// DB情報テーブル（DBInfo）から、接続インスタンスを取得します。ロード時に利用
        /// </summary>
        /// <returns>DBInfo</returns>
        public DBInfo GetDBInfo()
        {
            DBInfo dbInfo = null;
            DataTable selectResult;
            // Throws when the select fails or when DBInfo.GetInstance returns null for the
            // selected rows.
            var result = this.Select("DBInfo", out selectResult);
            if (result)
            {
                dbInfo = DBInfo.GetInstance(selectResult);
                selectResult.Dispose();
            }
            if (!result || dbInfo == null)
            {
                throw new Exception("DBInfo table select error.");
            }

            return dbInfo;
        }

        /// <summary>
        /// DB情報テーブル（DBInfo）がDBManagerに保存されているインスタンス情報の値を設定する。チャンネル時に利用
        /// </summary>
        /// <param name="info">DBInfoのインスタンス</param>
        /// <returns>正常終了:true</returns>
        public ResultObj SetDBInfo(DBInfo info)
        {
            ResultObj result = new ResultObj() { Result = true };
            try
            {
                // The table is cleared before the single insert, so DBInfo holds only the given
                // instance afterwards. A failure is reported through the result object and not
                // thrown.
                this.DeleteAllData("DBInfo");
                this.Insert("DBInfo", null, info.GetDBInsertValue());
            }
            catch (Exception ex)
            {
                result.Result = false;
                result.Exception = ex;
            }
            result.ReturnTime = DateTime.Now;
            return result;
        }
        #endregion

        #region DB:TableInfo

        /// <summary>
        /// TableInfoテーブル情報インスタンスリストを取得します。
        /// </summary>
        /// <returns>取得結果</returns>
        public List<TableInfo> GetTableInfo()
        {
            // Selects every column defined for TableInfo. A null condition means no filtering.
            List<ColumnInfo> tableInfoColumnInfo = TableInfo.GetColumnsInfo();
            List<string> columnInfoList = new List<string>();
            foreach (ColumnInfo data in tableInfoColumnInfo)
            {
                columnInfoList.Add(data.Name);
            }

            return this.GetTableInfoList(columnInfoList, null);
        }

        /// <summary>
        /// TableInfoテーブル情報インスタンスリストを取得します。
        /// </summary>
        /// <returns>取得結果</returns>
        internal List<TableInfo> GetTableInfo(EOriginalTableType type)
        {
            // The type filter compares OriginalType with the enum member's name as a string.
            IColumnValue whereItem = TableInfo.COriginalType.ToColumnValue(type.ToString());
            List<ColumnInfo> tableInfoColumnInfo = TableInfo.GetColumnsInfo();
            List<string> columnInfoList = new List<string>();
            foreach (ColumnInfo data in tableInfoColumnInfo)
            {
                columnInfoList.Add(data.Name);
            }

            return this.GetTableInfoList(columnInfoList, this.CreateSelectWhere(whereItem, ColumnConnectionEnum.AND));
        }

        /// <summary>
        /// テーブル情報テーブルから指定行の情報を戻す関数です。
        /// </summary>
        /// <param name="id">行ID</param>
        /// <returns>取得結果</returns>
        internal TableInfo GetTableInfo(int id)
        {
            IColumnValue whereItem = TableInfo.CID.ToColumnValue(id);
            DataTable selectResult;
            // Returns null unless exactly one row has this id. It throws only when the select
            // itself fails.
            var isSuccess = this.Select("TableInfo", out selectResult, new List<string>(), this.CreateSelectWhere(whereItem, ColumnConnectionEnum.AND));
            TableInfo info = null;
            if (isSuccess)
            {
                if (selectResult.Rows.Count == 1)
                {
                    info = TableInfo.GetInstance(selectResult.Rows[0]);
                }
            }
            if (!isSuccess)
            {
                throw new Exception("TableInfo table select error.");
            }
            if (selectResult != null)
            {
                selectResult.Dispose();
            }
            return info;
        }

        /// <summary>
        /// テーブル情報テーブルから指定テーブルの構造情報を戻す関数です。
        /// </summary>
        /// <param name="name">ソース名</param>
        /// <param name="type">元テーブル種類</param>
        /// <returns>取得結果</returns>
        internal TableInfo GetTableInfoFromSource(string name, EOriginalTableType type)
        {
            // Both conditions must hold, because they are joined with AND. The method returns null
            // when zero or several rows match and throws only on select failure.
            List<IColumnValue> whereItemList = new List<IColumnValue>() { 
                TableInfo.CSourceName.ToColumnValue(name), 
                TableInfo.COriginalType.ToColumnValue(type.ToString()), 
            };
            DataTable selectResult;
            var isSuccess = this.Select("TableInfo", out selectResult, this.dummySelectColumn, this.CreateSelectWhere(whereItemList, ColumnConnectionEnum.AND), null, null);
            TableInfo info = null;
            if (isSuccess)
            {
                if (selectResult.Rows.Count == 1)
                {
                    info = TableInfo.GetInstance(selectResult.Rows[0]);
                }
            }
            if (!isSuccess)
            {
                throw new Exception("TableInfo table select error.");
            }
            if (selectResult != null)
            {
                selectResult.Dispose();
            }
            return info;
        }

        /// <summary>
        /// テーブル情報リストの取得を行います。
        /// </summary>
        /// <param name="columnList">取得カラム名リスト</param>
        /// <param name="whereStr">条件文</param>
        /// <returns>テーブル情報リスト</returns>
        private List<TableInfo> GetTableInfoList(List<string> columnList, string whereStr)
        {
            List<TableInfo> list = null;

            // Inside a transaction the rows are read into a DataTable. Outside one, a DbDataReader
            // is used, then closed and disposed after the list is built. Either way a null list is
            // turned into an exception.
            if (this.IsTransaction)
            {
                DataTable selectResult;
                var isSuccess = this.Select("TableInfo", out selectResult, columnList, whereStr);
                if (isSuccess)
                {
                    list = TableInfo.GetInstance(selectResult);
                    selectResult.Dispose();
                }
                if (!isSuccess || list == null)
                {
                    throw new Exception("TableInfo table select error.");
                }
            }
            else
            {
                DbDataReader reader = this.Select("TableInfo", columnList, whereStr);
                list = TableInfo.GetInstance(reader);
                reader.Close();
                reader.Dispose();
                if (list == null)
                {
                    throw new Exception("TableInfo table select error.");
                }
            }

            return list;
        }
        #endregion

        #region DB：ColumnInfo

        /// <summary>
        /// カラム情報リストの取得を行います。
        /// </summary>
        /// <param name="tableName">テーブル名</param>
        /// <param name="isFeature">特徴量だけを取るか</param>
        /// <returns>取得結果</returns>
        public List<ColumnInfo> GetColumnInfo(string tableName, bool isFeature = false)
        {
            // Restricts ColumnInfo to rows whose TableID is IN the TableInfo IDs whose Name equals
            // tableName. This ties the column rows to the named table through TableInfo.
            List<IColumnValue> whereItemList = new List<IColumnValue>()
            {
                new SelectColumnValue(ColumnInfo.CTableID.Name, new RelationCondition(){ TableName = "TableInfo", RelationColumn = TableInfo.CID.Name, Conditions = new List<IColumnValue>() {TableInfo.CName.ToColumnValue(tableName)}, Connection =  ColumnConnectionEnum.AND,},ColumnInfo.CTableID.DataType, SelectColumnValue.ConditionEnum.IN),
            };

            if (isFeature)
            {
                // The IsFeature filter is added only when isFeature is true. With false, all
                // columns are returned, not only non-feature ones.
                whereItemList.Add(ColumnInfo.CIsFeature.ToColumnValue(isFeature));
            }
            // The ColumnInfo columns to read depend on the Version recorded in the single
            // TableInfo row of type ColumnInfo. Single throws if that row is missing or
            // duplicated.
            List<ColumnInfo> columnNameList = ColumnInfo.GetColumnsInfo(this.GetTableInfo(EOriginalTableType.ColumnInfo).Single().Version);
            List<string> columnInfoList = new List<string>();
            foreach (ColumnInfo data in columnNameList)
            {
                columnInfoList.Add(data.Name);
            }
            List<ColumnInfo> ret = this.GetColumnInfo(columnInfoList, this.CreateSelectWhere(whereItemList, ColumnConnectionEnum.AND));
            if (ret.Count > 0)
            {
                // Parameters are attached only when there are results and a ColumnParameterInfo
                // table is registered in TableInfo.
                if (this.GetTableInfo(EOriginalTableType.ColumnParameterInfo).Count > 0)
                {
                    this.SetColumnParameterInfo(ret);
                }
            }
            return ret;
        }
        #endregion
    }
}
