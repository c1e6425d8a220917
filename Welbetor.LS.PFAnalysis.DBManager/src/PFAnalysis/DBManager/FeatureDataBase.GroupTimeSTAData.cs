/*
 * Reads and computes per-well-group statistics that are stored in a GroupTimeSTAData table named
 * from the node and the gate. The two select overloads each build a where string and a map from
 * well group ID to one ReagentInfo. Both then call GetGroupTimeSTADataList, which reads through a
 * DataTable inside a transaction or a data reader outside one. CalcGroupTimeSTAData gathers the
 * group's wells, the source tables and the filter conditions. CalcGroupTimeSTAData_NewData then
 * turns these into one INSERT ... SELECT, so SQLite does the aggregation.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Welbetor.LS.Utility.SQLite;
using Welbetor.LS.PFAnalysis.Model;

namespace Welbetor.LS.PFAnalysis.DBManager
{
    internal partial class FeatureDataBase : BasicSQLite
    {
        /// <summary>
        /// Returns the stored group rows at one time point for each well group in the given well
        /// series. Returns an empty list when the series has no reagent info.
        /// </summary>
        public List<GroupTimeSTAData> SelectGroupTimeSTAData(
                                            string targetNodeName, string gateName,
                                            int measurementID, int wellSeries, int timePoint)
        {
            List<ReagentInfo> reagentInfoList = GetReagentInfoByWellSeries(measurementID, wellSeries);
            if (reagentInfoList == null || reagentInfoList.Count == 0)
            {
                return new List<GroupTimeSTAData>();
            }

            // One entry is added per reagent, so a group with several reagents appears more than
            // once in the IN list, which does not change the rows matched. WellGroupID.Value
            // throws if a reagent has no group.
            List<int> wellGroupIDList = new List<int>();
            foreach (ReagentInfo reagentInfo in reagentInfoList)
            {
                wellGroupIDList.Add(reagentInfo.WellGroupID.Value);
            }

            // Get column info.
            List<ColumnInfo> columnList = GetColumnInfo(GroupTimeSTAData.Table_Name(targetNodeName, gateName), false);

            // Create keyDicitonary.
            Dictionary<int, ReagentInfo> wellGroupIDKeyDic = new Dictionary<int, ReagentInfo>();
            // Only the first ReagentInfo per well group is kept. Later reagents with the same
            // group ID are skipped, because adding them would throw.
            foreach (ReagentInfo reagentInfo in reagentInfoList)
            {
                if (!wellGroupIDKeyDic.ContainsKey(reagentInfo.WellGroupID.Value))
                {
                    wellGroupIDKeyDic.Add(reagentInfo.WellGroupID.Value, reagentInfo);
                }
            }

            // Create where string.
            List<IColumnValue> Selects = new List<IColumnValue>()
            {
                new SelectColumnValue(GroupTimeSTAData.CWellGroupID.Name, wellGroupIDList, wellGroupIDList.GetType(), SelectColumnValue.ConditionEnum.IN),
                ObjectData.CTimePoint.ToColumnValue(timePoint),
            };

            // The where string is WellGroupID IN (...) AND the time point equal to timePoint.
            return GetGroupTimeSTADataList(targetNodeName, gateName, columnList, CreateSelectWhere(Selects, ColumnConnectionEnum.AND), wellGroupIDKeyDic);
        }

        /// <summary>
        /// Returns group rows by their ID column. All reagents of the measurement are loaded only
        /// to build the group map; the IDs alone decide which rows are read.
        /// </summary>
        public List<GroupTimeSTAData> SelectGroupTimeSTAData(
                                            string targetNodeName, string gateName,
                                            int measurementID, List<long> IDs)
        {
            List<ReagentInfo> reagentInfoList = GetReagent(measurementID);
            if (reagentInfoList == null || reagentInfoList.Count == 0)
            {
                return new List<GroupTimeSTAData>();
            }

            // Create where string.
            List<IColumnValue> Selects = new List<IColumnValue>()
            {
                new SelectColumnValue(GroupTimeSTAData.CID.Name, IDs, IDs.GetType(), SelectColumnValue.ConditionEnum.IN),
            };

            // Get column info.
            List<ColumnInfo> columnList = GetColumnInfo(GroupTimeSTAData.Table_Name(targetNodeName, gateName), false);

            // Create keyDicitonary.
            Dictionary<int, ReagentInfo> wellGroupIDKeyDic = new Dictionary<int, ReagentInfo>();
            foreach (ReagentInfo reagentInfo in reagentInfoList)
            {
                if (!wellGroupIDKeyDic.ContainsKey(reagentInfo.WellGroupID.Value))
                {
                    wellGroupIDKeyDic.Add(reagentInfo.WellGroupID.Value, reagentInfo);
                }
            }
            
            return GetGroupTimeSTADataList(targetNodeName, gateName, columnList, CreateSelectWhere(Selects, ColumnConnectionEnum.AND), wellGroupIDKeyDic);
        }

        /// <summary>
        /// Shared by both select overloads. It selects the listed columns of the node/gate table
        /// using whereStr, then builds the objects through GroupTimeSTAData.GetInstance with the
        /// group map.
        /// </summary>
        private List<GroupTimeSTAData> GetGroupTimeSTADataList(string targetNodeName, string gateName,
            List<ColumnInfo> columnList, string whereStr, Dictionary<int, ReagentInfo> wellGroupIDKeyDic)
        {
            List<GroupTimeSTAData> returnList = null;
            List<string> columnNameList = new List<string>();
            foreach (ColumnInfo column in columnList)
            {
                columnNameList.Add(column.Name);
            }

            // Inside a transaction the rows come back as a DataTable. Otherwise they come back as
            // a DbDataReader, which is closed and disposed as soon as the objects are built. In
            // either case a failed select or a null result throws rather than returning an empty
            // list.
            if (IsTransaction)
            {
                bool selectResult = Select(GroupTimeSTAData.Table_Name(targetNodeName, gateName), out System.Data.DataTable dataTable, columnNameList, whereStr);
                if (selectResult)
                {
                    returnList = GroupTimeSTAData.GetInstance(dataTable, columnList, wellGroupIDKeyDic);
                    dataTable.Dispose();
                }
                if (!selectResult || returnList == null)
                {
                    throw new Exception("TimeSTAData table select error.");
                }
            }
            else
            {
                System.Data.Common.DbDataReader dataReader = Select(GroupTimeSTAData.Table_Name(targetNodeName, gateName), columnNameList, whereStr);
                returnList = GroupTimeSTAData.GetInstance(dataReader, columnList, wellGroupIDKeyDic);
                dataReader.Close();
                dataReader.Dispose();
                if (returnList == null)
                {
                    throw new Exception("TimeSTAData table select error.");
                }
            }
            return returnList;
        }

        /// <summary>
        /// Computes and inserts one aggregated row for a well group at a time point. It returns
        /// Result false with an exception when the group has no reagent info. It returns Result
        /// true with nothing inserted when the group's wells have no per-well time data yet.
        /// </summary>
        public ResultObj CalcGroupTimeSTAData(string targetNodeName, string gateName,
                        int measurementID, int wellGroupID, int timePoint)
        {
            List<ReagentInfo> reagentInfoList = GetReagentInfoByWellGroupID(measurementID, wellGroupID);
            if (reagentInfoList == null || reagentInfoList.Count == 0)
            {
                return new ResultObj() { Result = false, Exception = new Exception("Non measurement well."), ReturnTime = DateTimeOffset.Now };
            }
            List<int> wellIDList = reagentInfoList.Select(reagenInfo => reagenInfo.WellID).ToList();

            // Reads all per-well time data for the measurement and time point, with no gate, and
            // then narrows it in memory to this group's wells.
            List<TimeSTAData> timeSTADataList = SelectTimeSTAData(targetNodeName, null, measurementID, timePoint).Where(item => wellIDList.Contains(item.WellID)).ToList();

            ResultObj returnObj = new ResultObj() { Result = true };
            if (timeSTADataList.Count == 0)
            {
                returnObj.ReturnTime = DateTimeOffset.Now;
                return returnObj;
            }

            // The earliest row by DateTime supplies the timestamp and elapsed time stored on the
            // group row. For example, wells sampled at 10:02 and 10:00 give the 10:00 values.
            TimeSTAData firstTimeSTAData = timeSTADataList.OrderBy(data => data.DateTime).First();
            DateTimeOffset dateTime = firstTimeSTAData.DateTime;
            long elapsdTime = firstTimeSTAData.ElapsdTime;

            // Get groupID.
            ReagentInfo reagent = reagentInfoList.First();

            // Only columns that have a STATargetTableID are computed. Their distinct table IDs, in
            // ascending order, become the source tables that the FROM clause lists.
            List<ColumnInfo> columnList = GetColumnInfo(GroupTimeSTAData.Table_Name(targetNodeName, gateName), true);
            List<int> sourceTargetIDs = columnList
                                            .Where(table => table.STATargetTableID != null)
                                            .OrderBy(table => table.STATargetTableID)
                                            .Select(table => table.STATargetTableID.Value).Distinct().ToList();
            List<TableInfo> sourceTables = new List<TableInfo>();
            foreach (int targetTableID in sourceTargetIDs)
            {
                sourceTables.Add(GetTableInfo(targetTableID));
            }

            // Exactly one source table must be of the ObjectData type. Single throws when there is
            // none or more than one, and this method does not catch that exception.
            TableInfo objectDataTable = sourceTables.Single(table => table.OriginalType == EOriginalTableType.ObjectData);
            // The conditions are joined with AND and qualified with the ObjectData table name. Its
            // WellID must be among the WellIDs of ReagentInfo rows for this group, and its time
            // point must equal timePoint.
            List<IColumnValue> conditionList = new List<IColumnValue>();

            // Primary
            conditionList.Add(new SelectColumnValue(ObjectData.CWellID.Name, new RelationCondition()
            {
                TableName = "ReagentInfo",
                RelationColumn = ReagentInfo.CWellID.Name,
                Conditions = new List<IColumnValue>() { ReagentInfo.CWellGroupID.ToColumnValue(wellGroupID) },
                Connection = ColumnConnectionEnum.AND
            }, ObjectData.CWellID.DataType, SelectColumnValue.ConditionEnum.IN, objectDataTable.Name));
            conditionList.Add(new SelectColumnValue(ObjectData.CTimePoint.Name, timePoint, ObjectData.CTimePoint.DataType, SelectColumnValue.ConditionEnum.Equal, objectDataTable.Name));
            // With a gate, only objects whose ID appears as ObjectID in the node/gate
            // ObjectGateData table are aggregated. With a null gate, every object of the group's
            // wells at the time point counts.
            if (gateName != null)
            {
                // Relation with Gate
                conditionList.Add(new SelectColumnValue(ObjectData.CID.Name, new RelationCondition()
                {
                    TableName = ObjectGateData.Table_Name(targetNodeName, gateName),
                    RelationColumn = ObjectGateData.CObjectID.Name,
                    Conditions = null,
                    Connection = ColumnConnectionEnum.AND
                }, ObjectData.CWellID.DataType, SelectColumnValue.ConditionEnum.IN, objectDataTable.Name));
            }
            // Extra source tables are joined to ObjectData by matching their ID column to
            // ObjectData's ID. The ObjectData table itself is skipped, wherever it falls in the
            // table order.
            if (sourceTables.Count > 1)
            {
                // Relation with sourceTable
                for (int index = 0; index < sourceTables.Count; index++)
                {
                    TableInfo table = sourceTables[index];
                    if (table.ID == objectDataTable.ID)
                    {
                        continue;
                    }
                    conditionList.Add(new SelectColumnValue(ObjectData.CID.Name, new ConnectionValue()
                    {
                        Table = table.Name,
                        Column = ObjectGateScoreData.CID.Name
                    }, typeof(ConnectionValue), SelectColumnValue.ConditionEnum.Equal, objectDataTable.Name));
                }
            }

            List<ColumnInfo> calcColumnList = new List<ColumnInfo>();
            foreach (TableInfo tableInfo in sourceTables)
            {
                var selectedColumns = columnList
                    .Where(staCol => staCol.STATargetTableID == tableInfo.ID);
                calcColumnList.AddRange(selectedColumns.ToList());
            }

            // The first reagent supplies the WellGroupID written into the new row.
            ResultObj calcResult = CalcGroupTimeSTAData_NewData(targetNodeName, gateName, reagent, timePoint, dateTime, elapsdTime, sourceTables, calcColumnList, conditionList);

            returnObj.AutoSetID = calcResult.AutoSetID;
            returnObj.Result = calcResult.Result;
            returnObj.Exception = calcResult.Exception;
            returnObj.ReturnTime = DateTimeOffset.Now;
            return returnObj;
        }

        /// <summary>
        /// Calc and insert data.
        /// </summary>
        private ResultObj CalcGroupTimeSTAData_NewData(string targetNodeName, string gateName, ReagentInfo reagentInfo, int timePoint,
                        DateTimeOffset dateTime, long elapsdTime, List<TableInfo> sourceTables, List<ColumnInfo> columnList, List<IColumnValue> conditionList)
        {
            ResultObj returnObj = new ResultObj() { Result = true };
            // Maps each column ID of each source table to its ColumnInfo, so that a computed
            // column can find its source column and owning table through STATargetColumnID. A
            // column ID that appears in two source tables would make Add throw.
            Dictionary<int, ColumnInfo> sourceColumnIDDic = new Dictionary<int, ColumnInfo>();
            foreach (TableInfo sourceTable in sourceTables)
            {
                List<ColumnInfo> masterColumnList = GetColumnInfo(sourceTable.Name, false);
                foreach (ColumnInfo masterColumn in masterColumnList)
                {
                    sourceColumnIDDic.Add(masterColumn.ID, masterColumn);
                }
            }

            StringBuilder sb = new StringBuilder();
            sb.Append(@"INSERT INTO " + GroupTimeSTAData.Table_Name(targetNodeName, gateName));
            sb.Append(@"(");
            sb.Append(GroupTimeSTAData.CWellGroupID.Name + ",");
            sb.Append(GroupTimeSTAData.CTimePoint.Name + ",");
            sb.Append(GroupTimeSTAData.CDateTime.Name + ",");
            sb.Append(GroupTimeSTAData.CElapsdTime.Name + ",");
            foreach (ColumnInfo column in columnList)
            {
                sb.Append(column.Name + ",");
            }

            // remove last ","
            sb.Remove(sb.Length - 1, 1);

            sb.Append(")");
            sb.Append(" Select ");
            // The group ID and the time point are written as literals. DateTime and ElapsdTime go
            // through CastValue to form their SQL values.
            sb.Append(reagentInfo.WellGroupID + ",");
            sb.Append(timePoint + ",");
            sb.Append(CastValue(GroupTimeSTAData.CDateTime.ToColumnValue(dateTime), true) + ",");
            sb.Append(CastValue(GroupTimeSTAData.CElapsdTime.ToColumnValue(elapsdTime), true) + ",");
            // Each computed column becomes COALESCE(F([table].[column]), 0), where F is the SQL
            // function that GroupFunction maps to and table is the one that owns the source
            // column. With at least one such aggregate and no GROUP BY, the SELECT yields one row.
            // COALESCE stores 0 when no object matched and the aggregate is NULL.
            foreach (ColumnInfo column in columnList)
            {
                TableInfo sourceTable = sourceTables.Single(item => item.ID == sourceColumnIDDic[column.STATargetColumnID.Value].TableID);
                sb.Append(@"COALESCE(");
                sb.Append(GroupFunctionToSQLFunctionDictionary[column.GroupFunction.Value] + @"(");
                sb.Append(@"[" + sourceTable.Name + @"]" + "." + @"[" + sourceColumnIDDic[column.STATargetColumnID.Value].Name + @"]");
                sb.Append(@"), 0),");
            }

            // Remove last ','
            sb.Remove(sb.Length - 1, 1);

            sb.Append(" From ");
            // The source tables are listed with commas, which forms a cross join. The ID-equality
            // conditions from the caller restrict it to rows of the same object.
            for (int index = 0; index < sourceTables.Count; index++)
            {
                sb.Append(" " + sourceTables[index].Name);
                if (index != sourceTables.Count - 1)
                {
                    sb.Append(" , ");
                }
            }

            sb.Append(" Where " + CreateSelectWhere(conditionList, ColumnConnectionEnum.AND));

            // An exception from Insert is caught and returned inside the result instead of being
            // thrown.
            try
            {
                long autoSetID = 0;
                returnObj.Result = Insert(sb.ToString(), ref autoSetID);
                returnObj.AutoSetID = autoSetID;
            }
            catch (Exception e)
            {
                returnObj.Result = false;
                returnObj.Exception = e;
            }
            returnObj.ReturnTime = DateTimeOffset.Now;
            return returnObj;
        }

        /// <summary>
        /// Clears the node/gate table through DeleteData and returns its result.
        /// </summary>
        public ResultObj DeleteGroupTimeSTAData(string targetNodeName, string gateName)
        {
            return DeleteData(GroupTimeSTAData.Table_Name(targetNodeName, gateName));
        }
    }
}
