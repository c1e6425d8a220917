/*
 * Reads and writes the time-based statistics tables of a SQLite feature database: object-tracking
 * rows, per-well TimeSTA rows with their timepoint and elapsed-time columns, and group-level rows
 * keyed by reagent well group. The public select overloads turn well coordinates, IDs or a
 * timepoint into condition objects and render them with CreateSelectWhere. They then pass the
 * WHERE string to a private reader, which fills a DataTable when a transaction is open and uses a
 * data reader otherwise. CalcTimeSTAData finds the source tables that the target table's columns
 * point at and builds well, timepoint, gate and join conditions. CalcTimeSTAData_NewData then
 * turns those into one INSERT ... SELECT that writes a new aggregated row.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using Welbetor.LS.PFAnalysis.Model;
using Welbetor.LS.Utility.SQLite;

namespace Welbetor.LS.PFAnalysis.DBManager
{
    internal partial class FeatureDataBase : BasicSQLite
    {
        #region ObjectTrackingData

        /// <summary>
        /// Returns every tracking row in the well at (column, row) of the measurement that has the
        /// given root ID, so it can give zero, one or many rows.
        /// </summary>
        public List<ObjectTrackingData> SelectTrackingObjectInRootID(string objName, int measurementID, int column, int row, int rootID)
        {
            List<IColumnValue> conditionList = new List<IColumnValue>();
            // The well is matched through a relation on the WellInfo table, not by a known well
            // ID. Column, row and measurement ID are ANDed to pick the WellInfo row, and its ID is
            // compared with the tracking row's well ID.
            conditionList.Add(new SelectColumnValue(
                ObjectTrackingData.CWellID.Name,
                new RelationCondition()
                {
                    TableName = "WellInfo",
                    RelationColumn = WellInfo.CID.Name,
                    Conditions = new List<IColumnValue>()
                {
                    WellInfo.CColumn.ToColumnValue(column),
                    WellInfo.CRow.ToColumnValue(row),
                    WellInfo.CMeasurementID.ToColumnValue(measurementID)
                },
                    Connection = ColumnConnectionEnum.AND
                },
                ObjectTrackingData.CWellID.DataType));
            // The root ID condition is ANDed with the well relation, so rows with the same root ID
            // in other wells are excluded.
            conditionList.Add(ObjectTrackingData.CRootID.ToColumnValue(rootID));
            string whereStr = CreateSelectWhere(conditionList, ColumnConnectionEnum.AND);

            return GetObjectTrackingDataList(objName, whereStr);
        }

        /// <summary>
        /// Looks up one tracking row by its ID, limited to one well. It returns null when the query
        /// matches no row or more than one row, and throws only when the select itself fails.
        /// </summary>
        public ObjectTrackingData SelectTrackingObjectInID(string objName, int measurementID, int column, int row, long trackID)
        {
            List<IColumnValue> conditionList = new List<IColumnValue>();
            conditionList.Add(new SelectColumnValue(
                ObjectTrackingData.CWellID.Name,
                new RelationCondition()
                {
                    TableName = "WellInfo",
                    RelationColumn = WellInfo.CID.Name,
                    Conditions = new List<IColumnValue>()
                {
                    WellInfo.CColumn.ToColumnValue(column),
                    WellInfo.CRow.ToColumnValue(row),
                    WellInfo.CMeasurementID.ToColumnValue(measurementID)
                },
                    Connection = ColumnConnectionEnum.AND
                },
                ObjectTrackingData.CWellID.DataType));
            conditionList.Add(ObjectTrackingData.CID.ToColumnValue(trackID));
            string whereStr = CreateSelectWhere(conditionList, ColumnConnectionEnum.AND);

            DataTable dt;
            // Unlike the other readers here, this one always uses the DataTable form of Select,
            // whether or not a transaction is open.
            bool result = Select(ObjectTrackingData.Table_Name(objName), out dt, dummySelectColumn, whereStr);
            ObjectTrackingData returnObj = null;
            // The row-count check comes before the failure check, so a failed select never builds
            // an instance. Such a call then falls through to the throw below.
            if (result && dt.Rows.Count == 1)
            {
                returnObj = ObjectTrackingData.GetInstance(dt.Rows[0]);
            }
            if (!result)
            {
                throw new Exception("ObjectTrackingData table select error.");
            }
            // dt is disposed only on the success path; the throw above leaves the method before
            // this point.
            if (dt != null)
            {
                dt.Dispose();
            }

            return returnObj;
        }

        /// <summary>
        /// Looks up a tracking row by ID alone, with no well filter. Zero matches or several
        /// matches both give null instead of an exception.
        /// </summary>
        public ObjectTrackingData SelectTrackingObjectInID(string objName, long id)
        {
            List<IColumnValue> conditionList = new List<IColumnValue>();
            conditionList.Add(ObjectTrackingData.CID.ToColumnValue(id));
            string whereStr = CreateSelectWhere(conditionList, ColumnConnectionEnum.AND);

            List<ObjectTrackingData> returnObjList = GetObjectTrackingDataList(objName, whereStr);
            if (returnObjList == null || returnObjList.Count != 1)
            {
                return null;
            }
            return returnObjList.First();
        }

        /// <summary>
        /// Shared reader for the tracking overloads. It selects every column the table currently
        /// has, so columns added to the table later are read without code changes. The failure
        /// cases throw.
        /// </summary>
        private List<ObjectTrackingData> GetObjectTrackingDataList(string objName, string whereStr)
        {
            List<ObjectTrackingData> returnObjList = null;
            string tableName = ObjectTrackingData.Table_Name(objName);
            // GetColumnInfo is given the same table name that the Select calls use, so the column
            // list and the queried table match.
            List<ColumnInfo> columnList = GetColumnInfo(tableName);
            List<string> selectColumns = new List<string>();
            foreach (ColumnInfo column in columnList)
            {
                selectColumns.Add(column.Name);
            }

            // The transaction branch reads through a DataTable, and the other branch streams
            // through a DbDataReader that is closed and disposed right after use.
            if (IsTransaction)
            {
                DataTable dt;
                bool result = Select(ObjectTrackingData.Table_Name(objName), out dt, selectColumns, whereStr);
                if (result)
                {
                    returnObjList = ObjectTrackingData.GetInstance(dt);
                    dt.Dispose();
                }
                if (!result || returnObjList == null)
                {
                    throw new Exception("ObjectTrackingData table select error.");
                }
            }
            else
            {
                System.Data.Common.DbDataReader dr = Select(ObjectTrackingData.Table_Name(objName), selectColumns, whereStr);
                // The reader branch also needs the table's ID from the table catalogue. Single
                // throws if no catalogue entry, or more than one, has this table name.
                int sampleID = GetTableInfo().Where(item => item.Name == ObjectTrackingData.Table_Name(objName)).Single().ID;
                // The table ID and objName are passed along with the reader; the DataTable branch
                // passes only the table.
                returnObjList = ObjectTrackingData.GetInstance(dr, sampleID, objName);
                dr.Close();
                dr.Dispose();

                if (returnObjList == null)
                {
                    throw new Exception("ObjectTrackingData table select error.");
                }
            }

            return returnObjList;
        }

        #endregion ObjectTrackingData

        #region TimeSTAData

        /// <summary>
        /// Returns every TimeSTA row of the measurement's wells. The WHERE string is null, so no
        /// condition is added here, and the well map is given to the row builder for looking up
        /// each row's well.
        /// </summary>
        public List<TimeSTAData> SelectTimeSTAData(string targetNodeName, string gateName, int measurementID)
        {
            Dictionary<int, WellInfo> wellInfoDic = new Dictionary<int, WellInfo>();
            foreach (var wellInfo in GetWellInfoList(measurementID))
            {
                // Dictionary.Add throws if two WellInfo entries share an ID.
                wellInfoDic.Add(wellInfo.ID, wellInfo);
            }
            // A measurement with no wells returns an empty list without querying the TimeSTA
            // table.
            if (wellInfoDic.Count == 0)
            {
                return new List<TimeSTAData>();
            }
            List<ColumnInfo> columnList = GetColumnInfo(TimeSTAData.Table_Name(targetNodeName, gateName));
            return GetTimeSTADataList(targetNodeName, gateName, columnList, null, wellInfoDic);
        }

        /// <summary>
        /// Rows for one well. The coordinates are resolved to a WellInfo first, and an unknown well
        /// gives an empty list instead of an exception.
        /// </summary>
        public List<TimeSTAData> SelectTimeSTAData(string targetNodeName, string gateName, int measurementID, int column, int row)
        {
            WellInfo wellInfo = GetWellInfo(measurementID, column, row);
            if (wellInfo == null)
            {
                return new List<TimeSTAData>();
            }
            List<IColumnValue> conditionList = new List<IColumnValue>();
            // With the well resolved up front, a plain equality on the well ID is enough; no
            // WellInfo relation is needed.
            conditionList.Add(TimeSTAData.CWellID.ToColumnValue(wellInfo.ID));
            List<ColumnInfo> columnList = GetColumnInfo(TimeSTAData.Table_Name(targetNodeName, gateName));
            return GetTimeSTADataList(targetNodeName, gateName, columnList, CreateSelectWhere(conditionList, ColumnConnectionEnum.AND),
                                      new Dictionary<int, WellInfo> { { wellInfo.ID, wellInfo } });
        }

        /// <summary>
        /// Rows whose own IDs are in IDs. The map still holds all wells of the measurement, but the
        /// only SQL filter is the IN list. It does not check that a row belongs to this
        /// measurement.
        /// </summary>
        public List<TimeSTAData> SelectTimeSTAData(string targetNodeName, string gateName, int measurementID, List<long> IDs)
        {
            Dictionary<int, WellInfo> wellInfoDic = new Dictionary<int, WellInfo>();
            foreach (var wellInfo in GetWellInfoList(measurementID))
            {
                wellInfoDic.Add(wellInfo.ID, wellInfo);
            }
            if (wellInfoDic.Count == 0)
            {
                return new List<TimeSTAData>();
            }
            // IDs.GetType() is passed as the value type, which the SelectColumnValue uses for the
            // IN condition.
            List<IColumnValue> conditionList = new List<IColumnValue>()
            { new SelectColumnValue(TimeSTAData.CID.Name, IDs, IDs.GetType(),SelectColumnValue.ConditionEnum.IN)
            };
            List<ColumnInfo> columnList = GetColumnInfo(TimeSTAData.Table_Name(targetNodeName, gateName));
            return GetTimeSTADataList(targetNodeName, gateName, columnList, CreateSelectWhere(conditionList, ColumnConnectionEnum.AND), wellInfoDic);
        }

        /// <summary>
        /// Rows at one timepoint across all wells of the measurement.
        /// </summary>
        public List<TimeSTAData> SelectTimeSTAData(string targetNodeName, string gateName, int measurementID, int timepoint)
        {
            Dictionary<int, WellInfo> wellInfoDic = new Dictionary<int, WellInfo>();
            foreach (var wellInfo in GetWellInfoList(measurementID))
            {
                wellInfoDic.Add(wellInfo.ID, wellInfo);
            }
            if (wellInfoDic.Count == 0)
            {
                return new List<TimeSTAData>();
            }
            // The well IDs go into an IN list, so rows of other measurements that share the
            // timepoint are left out. For example, wells 4, 7 and 9 at timepoint 2 give well-ID IN
            // (4, 7, 9) AND timepoint = 2.
            List<int> wellInfoIDs = wellInfoDic.Keys.ToList();
            List<IColumnValue> conditionList = new List<IColumnValue>()
            { new SelectColumnValue(TimeSTAData.CWellID.Name, wellInfoIDs, wellInfoIDs.GetType(),SelectColumnValue.ConditionEnum.IN),
              TimeSTAData.CTimePoint.ToColumnValue(timepoint)
            };
            List<ColumnInfo> columnList = GetColumnInfo(TimeSTAData.Table_Name(targetNodeName, gateName));
            return GetTimeSTADataList(targetNodeName, gateName, columnList, CreateSelectWhere(conditionList, ColumnConnectionEnum.AND), wellInfoDic);
        }

        /// <summary>
        /// Rows for one well at one timepoint. An unknown well gives an empty list.
        /// </summary>
        public List<TimeSTAData> SelectTimeSTAData(string targetNodeName, string gateName, int measurementID, int column, int row, int timepoint)
        {
            WellInfo wellInfo = GetWellInfo(measurementID, column, row);
            if (wellInfo == null)
            {
                return new List<TimeSTAData>();
            }
            List<IColumnValue> conditionList = new List<IColumnValue>() { TimeSTAData.CWellID.ToColumnValue(wellInfo.ID),
                                                        TimeSTAData.CTimePoint.ToColumnValue(timepoint)
            };
            List<ColumnInfo> columnList = GetColumnInfo(TimeSTAData.Table_Name(targetNodeName, gateName));
            return GetTimeSTADataList(targetNodeName, gateName, columnList, CreateSelectWhere(conditionList, ColumnConnectionEnum.AND), new Dictionary<int, WellInfo> { { wellInfo.ID, wellInfo } });
        }

        /// <summary>
        /// Shared TimeSTA reader. The caller gives the column list, so the selected columns and the
        /// columns the builder reads come from the same list. A select failure or a null result
        /// from the builder throws.
        /// </summary>
        private List<TimeSTAData> GetTimeSTADataList(string targetNodeName, string gateName, List<ColumnInfo> columnList, string whereStr, Dictionary<int, WellInfo> wellInfoDic)
        {
            List<TimeSTAData> returnObjList = null;

            List<string> selectColumns = new List<string>();
            foreach (ColumnInfo column in columnList)
            {
                selectColumns.Add(column.Name);
            }
            if (IsTransaction)
            {
                DataTable dt;
                bool result = Select(TimeSTAData.Table_Name(targetNodeName, gateName), out dt, selectColumns, whereStr);
                if (result)
                {
                    returnObjList = TimeSTAData.GetInstance(dt, columnList, wellInfoDic);
                    dt.Dispose();
                }
                if (!result || returnObjList == null)
                {
                    throw new Exception("TimeSTAData table select error.");
                }
            }
            else
            {
                // Outside a transaction a data reader is used. It is closed and disposed right
                // after the builder has read it, so the builder must use up every row it needs
                // before it returns.
                var dr = Select(TimeSTAData.Table_Name(targetNodeName, gateName), selectColumns, whereStr);
                returnObjList = TimeSTAData.GetInstance(dr, columnList, wellInfoDic);
                dr.Close();
                dr.Dispose();

                if (returnObjList == null)
                {
                    throw new Exception("TimeSTAData table select error.");
                }
            }

            return returnObjList;
        }

        //all timepoint in data table
        public List<int> GetTimeRangeFromTimeSTADataTable(string targetNodeName)
        {
            // The table name is built with a null gate name, so this reads the table named by the
            // target node alone.
            List<int> timeRangeList = new List<int>();
            string clum = TimeSTAData.CTimePoint.Name;
            List<string> cols = new List<string> { clum };

            if (IsTransaction)
            {
                DataTable dt;
                // No WHERE string is passed, so one value is added for each row that the select
                // returns.
                bool isSelect = Select(TimeSTAData.Table_Name(targetNodeName, null), out dt, cols);
                if (isSelect)
                {
                    foreach (DataRow row in dt.Rows)
                    {
                        if (row.Table.Columns.Contains(clum))
                        {
                            object ans = row[clum];
                            // The boxed value is unboxed to long first and then narrowed to int.
                            // Unboxing straight to int would throw InvalidCastException for a
                            // boxed Int64, and a NULL cell would also fail this cast.
                            timeRangeList.Add((int)(long)ans);
                        }
                    }
                    dt.Dispose();
                }

                if (!isSelect || timeRangeList == null)
                {
                    throw new Exception("TimeSTAData table select error.");
                }
            }
            else
            {
                // The reader path reads ordinal 0, which is the only selected column.
                var dr = Select(TimeSTAData.Table_Name(targetNodeName, null), cols);
                while (dr.Read())
                {
                    object ans = dr.GetValue(0);
                    timeRangeList.Add((int)(long)ans);
                }
                dr.Close();
                dr.Dispose();

                if (timeRangeList == null)
                {
                    throw new Exception("TimeSTAData table select error.");
                }
            }

            return timeRangeList;
        }

        /// <summary>
        /// Same walk as GetTimeRangeFromTimeSTADataTable, but over the elapsed-time column, giving
        /// one offset per row of the gate-less table.
        /// </summary>
        public List<long> GetDataTimeOffsetRangeFromTimeSTADataTable(string targetNodeName)
        {
            List<long> dataTimeOffsets = new List<long>();
            string clum = TimeSTAData.CElapsdTime.Name;
            List<string> cols = new List<string> { clum };

            if (IsTransaction)
            {
                DataTable dt;
                bool isSelect = Select(TimeSTAData.Table_Name(targetNodeName, null), out dt, cols);
                if (isSelect)
                {
                    foreach (DataRow row in dt.Rows)
                    {
                        if (row.Table.Columns.Contains(clum))
                        {
                            object ans = row[clum];
                            // The elapsed time is stored in milliseconds, as a 64-bit integer.
                            dataTimeOffsets.Add((long)ans);
                        }
                    }
                    dt.Dispose();
                }

                if (!isSelect || dataTimeOffsets == null)
                {
                    throw new Exception("TimeSTAData table select error.");
                }
            }
            else
            {
                var dr = Select(TimeSTAData.Table_Name(targetNodeName, null), cols);
                while (dr.Read())
                {
                    object ans = dr.GetValue(0);
                    // A direct unbox to long, so a cell that holds NULL or a non-Int64 value
                    // throws InvalidCastException.
                    dataTimeOffsets.Add((long)ans);
                }
                dr.Close();
                dr.Dispose();

                if (dataTimeOffsets == null)
                {
                    throw new Exception("TimeSTAData table select error.");
                }
            }

            return dataTimeOffsets;
        }

        #endregion TimeSTAData

        #region CalcTimeSTA

        /// <summary>
        /// Computes one TimeSTA row for a well at a timepoint and inserts it. Failures inside the
        /// insert come back in the ResultObj, and an unknown well also gives a ResultObj with
        /// Result false. A lookup that cannot find exactly one object table throws instead.
        /// </summary>
        public ResultObj CalcTimeSTAData(string targetNodeName, string gateName, int measurementID, int column, int row, int timePoint, DateTimeOffset dateTime, long elapsdTime)
        {
            WellInfo wellInfo = GetWellInfo(measurementID, column, row);
            if (wellInfo == null)
            {
                // A missing well is reported through the result object, not thrown, so callers
                // must check Result.
                return new ResultObj { Result = false, Exception = new Exception("Non measurement well."), ReturnTime = DateTimeOffset.Now };
            }

            // Each column of the TimeSTA table that has a source table ID names the table it
            // aggregates from. Columns without one, such as well ID and timepoint, are left out of
            // the source table list.
            List<ColumnInfo> columnList = GetColumnInfo(TimeSTAData.Table_Name(targetNodeName, gateName), true);
            // The source table IDs are sorted ascending and deduplicated, and this order sets the
            // FROM list and the column order of the insert.
            List<int> sourceTableIDs = columnList.Where(table => table.STATargetTableID != null).OrderBy(table => table.STATargetTableID).Select(table => table.STATargetTableID.Value).Distinct().ToList();
            ResultObj returnObj = new ResultObj() { Result = true };

            List<TableInfo> sourceTables = new List<TableInfo>();
            foreach (int sourceTableID in sourceTableIDs)
            {
                sourceTables.Add(GetTableInfo(sourceTableID));
            }

            //ObjectData table setting
            TableInfo objectTable = sourceTables.Single(table => table.OriginalType == EOriginalTableType.ObjectData);
            // The Single call just above throws if the source tables hold no ObjectData table or
            // more than one, and that exception leaves CalcTimeSTAData. The well is matched again
            // through WellInfo, and the condition is qualified with the object table name because
            // several tables appear in the FROM list.
            var selectObjConditionList = new List<IColumnValue>();
            selectObjConditionList.Add(new SelectColumnValue
                (
                ObjectData.CWellID.Name, new RelationCondition()
                {
                    TableName = "WellInfo",
                    RelationColumn = WellInfo.CID.Name,
                    Conditions = new List<IColumnValue>()
                {
                    WellInfo.CColumn.ToColumnValue(wellInfo.Column),
                    WellInfo.CRow.ToColumnValue(wellInfo.Row),
                    WellInfo.CMeasurementID.ToColumnValue(wellInfo.MeasurementID)
                },
                    Connection = ColumnConnectionEnum.AND
                },
                ObjectData.CWellID.DataType,
                SelectColumnValue.ConditionEnum.Equal,
                objectTable.Name
                ));             // same timepoint
            // Limits the aggregated objects to the requested timepoint, qualified with the object
            // table.
            selectObjConditionList.Add(new SelectColumnValue(ObjectData.CTimePoint.Name, timePoint, ObjectData.CTimePoint.DataType, SelectColumnValue.ConditionEnum.Equal, objectTable.Name));
            // gate object only
            List<IColumnValue> conditionList = selectObjConditionList;
            // conditionList is the same list object as selectObjConditionList, so the gate and
            // join conditions below go into that list. With a null gate name, every object of the
            // well at that timepoint is included.
            if (gateName != null)
            {
                // Gate membership is an IN subquery on the gate table's object ID column, with no
                // other conditions on that table.
                conditionList.Add(new SelectColumnValue
                (
                    ObjectData.CID.Name, new RelationCondition()
                {
                    TableName = ObjectGateData.Table_Name(targetNodeName, gateName),
                    RelationColumn = ObjectGateData.CObjectID.Name,
                    Conditions = null,
                    Connection = ColumnConnectionEnum.AND
                },
                    ObjectData.CWellID.DataType,
                    SelectColumnValue.ConditionEnum.IN,
                    objectTable.Name
                ));
            }
            // gate score table
            if (sourceTables.Count > 1)
            {
                // The object table itself is skipped, wherever it falls in the table order; each
                // other table is joined by matching the object ID to its row ID, giving an
                // implicit inner join in the FROM list.
                for (int i = 0; i < sourceTables.Count; ++i)
                {
                    TableInfo sourceTable = sourceTables[i];
                    if (sourceTable.ID == objectTable.ID)
                    {
                        continue;
                    }
                    // Each condition compares the object table's ID column with the score table's
                    // ID column, given as a ConnectionValue, which renders a column reference and
                    // not a literal.
                    SelectColumnValue selectObjCondition = new SelectColumnValue(ObjectData.CID.Name, new ConnectionValue { Table = sourceTable.Name, Column = ObjectGateScoreData.CID.Name }, typeof(ConnectionValue), SelectColumnValue.ConditionEnum.Equal, objectTable.Name);

                    conditionList.Add(selectObjCondition);
                }
            }

            // Columns are collected table by table in source table order. The insert below writes
            // them in this order, and each one is paired with its own source column through its
            // source column ID.
            List<ColumnInfo> distinctColumn = new List<ColumnInfo>();
            foreach (TableInfo sourceTable in sourceTables)
            {
                IEnumerable<ColumnInfo> choice = from staCol in columnList where staCol.STATargetTableID == sourceTable.ID select staCol;
                distinctColumn.AddRange(choice.ToList());
            }

            // The helper's ID, flag and exception are copied into the result, and ReturnTime is
            // stamped again after the call.
            var result = CalcTimeSTAData_NewData(targetNodeName, gateName, wellInfo, timePoint, dateTime, elapsdTime, sourceTables, distinctColumn, conditionList);
            returnObj.AutoSetID = result.AutoSetID;
            returnObj.Result = result.Result;
            returnObj.Exception = result.Exception;
            returnObj.ReturnTime = DateTimeOffset.Now;

            return returnObj;
        }

        /// <summary>
        /// Builds and runs a single INSERT INTO target(wellID, timepoint, dateTime, elapsed,
        /// cols...) SELECT ... FROM sources WHERE conditions. A failure in Insert is caught and
        /// returned, but lookup failures while the SQL is built are thrown to the caller.
        /// </summary>
        private ResultObj CalcTimeSTAData_NewData(string targetNodeName, string gateName, WellInfo well, int timePoint, DateTimeOffset dateTime, long elapsdTime,
                                                  List<TableInfo> sourceTables, List<ColumnInfo> columnList, List<IColumnValue> conditionList)
        {
            ResultObj result = new ResultObj { Result = true };
            TableInfo mainTable = sourceTables.First();
            // Maps every column ID of every source table to its column info, so that each STA
            // column's source column ID can be resolved. Add throws if two source tables report
            // the same column ID.
            Dictionary<int, ColumnInfo> sourceColumnIDDic = new Dictionary<int, ColumnInfo>();
            foreach (TableInfo table in sourceTables)
            {
                foreach (ColumnInfo column in GetColumnInfo(table.Name))
                {
                    sourceColumnIDDic.Add(column.ID, column);
                }
            }
            // The INSERT column list and the SELECT value list are built in the same order, four
            // fixed columns and then columnList, so that each value lands in its column.
            StringBuilder insertSqlBuilder = new StringBuilder();
            insertSqlBuilder.Append("INSERT INTO " + TimeSTAData.Table_Name(targetNodeName, gateName));
            insertSqlBuilder.Append("(");

            insertSqlBuilder.Append(TimeSTAData.CWellID.Name + ",");
            insertSqlBuilder.Append(TimeSTAData.CTimePoint.Name + ",");
            insertSqlBuilder.Append(TimeSTAData.CDateTime.Name + ",");
            insertSqlBuilder.Append(TimeSTAData.CElapsdTime.Name + ",");
            foreach (ColumnInfo column in columnList)
            {
                insertSqlBuilder.Append(column.Name + ",");
            }
            // Drops the trailing comma. If columnList is empty this removes the comma after the
            // elapsed-time column, and the insert still holds the four fixed columns.
            insertSqlBuilder.Remove(insertSqlBuilder.Length - 1, 1);

            insertSqlBuilder.Append(")");
            insertSqlBuilder.Append(" Select ");
            // Well ID and timepoint are written into the SQL as integer literals. For example,
            // well 12 at timepoint 3 gives "Select 12,3,".
            insertSqlBuilder.Append(well.ID + ",");
            insertSqlBuilder.Append(timePoint + ",");
            // Date-time and elapsed time go through CastValue with true, which formats them as SQL
            // literals in the form their column type needs.
            insertSqlBuilder.Append(CastValue(TimeSTAData.CDateTime.ToColumnValue(dateTime), true) + ",");
            insertSqlBuilder.Append(CastValue(TimeSTAData.CElapsdTime.ToColumnValue(elapsdTime), true) + ",");
            foreach (ColumnInfo column in columnList)
            {
                // Finds the source table that owns this column's source column, so the column
                // reference can be qualified. Single throws if that table is not in sourceTables,
                // and .Value throws if the column has no source column ID.
                TableInfo sourceTable = sourceTables.Single(item => item.ID == sourceColumnIDDic[column.STATargetColumnID.Value].TableID);
                insertSqlBuilder.Append("COALESCE(");
                // The group function is mapped to a SQL function name and applied to
                // [table].[column]. When the mapped function is an aggregate and there is no GROUP
                // BY, the SELECT gives one row even if no object matches, and COALESCE turns that
                // NULL into 0. For example, an average over no objects is stored as 0.
                insertSqlBuilder.Append(GroupFunctionToSQLFunctionDictionary[column.GroupFunction.Value] + "([" + sourceTable.Name + "].[" + sourceColumnIDDic[column.STATargetColumnID.Value].Name + "])");
                insertSqlBuilder.Append(", 0),");
            }
            insertSqlBuilder.Remove(insertSqlBuilder.Length - 1, 1);

            // The source tables are listed with commas, an implicit cross join. The ID equality
            // conditions added by CalcTimeSTAData cut this down to matching rows.
            insertSqlBuilder.Append(" From ");
            for (int i = 0; i < sourceTables.Count; ++i)
            {
                insertSqlBuilder.Append(" " + sourceTables[i].Name);
                if (i != sourceTables.Count - 1)
                {
                    insertSqlBuilder.Append(" , ");
                }
            }

            // Every condition is ANDed: well, timepoint, optional gate membership and the ID
            // joins.
            insertSqlBuilder.Append(" Where " + CreateSelectWhere(conditionList, ColumnConnectionEnum.AND));
            // Insert reports success and sets id through the ref parameter. That id becomes
            // AutoSetID, and it stays 0 if Insert throws.
            try
            {
                long id = 0;
                result.Result = Insert(insertSqlBuilder.ToString(), ref id);
                result.AutoSetID = id;
            }
            catch (Exception e)
            {
                result.Result = false;
                result.Exception = e;
            }

            result.ReturnTime = DateTimeOffset.Now;

            return result;
        }

        #endregion CalcTimeSTA

        #region GroupTimeSTAData

        /// <summary>
        /// Returns group-level TimeSTA rows for a measurement. Each row's well group is linked to a
        /// reagent, and a measurement with no reagents gives an empty list without querying.
        /// </summary>
        public List<GroupTimeSTAData> SelectGroupTimeSTAData(string targetNodeName, string gateName, int measurementID)
        {
            List<ReagentInfo> reagentList = GetReagent(measurementID);
            if (reagentList == null || reagentList.Count == 0)
            {
                return new List<GroupTimeSTAData>();
            }

            // Keeps the first reagent seen for each well group ID and skips later reagents of the
            // same group. WellGroupID.Value throws if a reagent has no group.
            Dictionary<int, ReagentInfo> groupReagentDic = new Dictionary<int, ReagentInfo>();
            foreach (ReagentInfo reagent in reagentList)
            {
                if (!groupReagentDic.ContainsKey(reagent.WellGroupID.Value))
                {
                    groupReagentDic.Add(reagent.WellGroupID.Value, reagent);
                }
            }
            List<ColumnInfo> columnList = GetColumnInfo(GroupTimeSTAData.Table_Name(targetNodeName, gateName));
            // The WHERE string is null, so no condition is added here, and the group-to-reagent
            // map goes to the list builder.
            return GetGroupTimeSTADataList(targetNodeName, gateName, columnList, null, groupReagentDic);
        }

        #endregion GroupTimeSTAData
    }
}
