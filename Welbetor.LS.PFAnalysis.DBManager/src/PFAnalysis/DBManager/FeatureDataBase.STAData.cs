/*
 * Reads and computes per-well statistics in a STAData table named from the node, and also reads
 * the per-group GroupSTAData table. Each STAData select builds a map from well ID to WellInfo and,
 * optionally, a where string. It then calls GetSTADataList, which reads through a DataTable inside
 * a transaction or a data reader outside one. CalcSTAData requires the computed columns to draw on
 * exactly one source table and builds a condition that picks the well's objects.
 * CalcSTAData_NewData then aggregates those objects with a single INSERT ... SELECT.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Welbetor.LS.Utility.SQLite;


namespace Welbetor.LS.PFAnalysis.DBManager
{
    internal partial class FeatureDataBase : BasicSQLite
    {
        public List<STAData> SelectSTAData(string targetNodeName, int measurementID)
        {
            Dictionary<int, WellInfo> wellIDKeyDic = new Dictionary<int, WellInfo>();
            foreach (var wellInfo in GetWellInfoList(measurementID))
            {
                // Add throws if two wells in the list share an ID.
                wellIDKeyDic.Add(wellInfo.ID, wellInfo);
            }

            // A measurement with no wells returns an empty list without querying the STAData
            // table.
            if (wellIDKeyDic.Count == 0)
            {
                return new List<STAData>();
            }

            List<ColumnInfo> columnList = GetColumnInfo(STAData.Table_Name(targetNodeName), false);

            // Passes a null where string here, unlike the other overloads, together with the map
            // of every well in the measurement.
            return GetSTADataList(targetNodeName, columnList, null, wellIDKeyDic);
        }

        /// <summary>
        /// Returns the result for a single well, or null when the well is not part of the
        /// measurement or has no stored result yet.
        /// </summary>
        public STAData? SelectSTAData(string targetNodeName, int measurementID, int column, int row)
        {
            WellInfo wellInfo = GetWellInfo(measurementID, column, row);
            if (wellInfo == null)
            {
                return null;
            }

            // The filter uses TimeSTAData's WellID column name against the STAData table. The map
            // handed on holds only this well.
            List<IColumnValue> Selects = new List<IColumnValue>()
            {
                TimeSTAData.CWellID.ToColumnValue(wellInfo.ID)
            };

            List<ColumnInfo> columnList = GetColumnInfo(STAData.Table_Name(targetNodeName), false);

            List<STAData> returnList = GetSTADataList(targetNodeName, columnList, CreateSelectWhere(Selects, ColumnConnectionEnum.AND),
                new Dictionary<int, WellInfo>() { { wellInfo.ID, wellInfo } });
            // One row is expected per well. A well with no stored result yet returns null.
            if (returnList != null && returnList.Count == 1)
            {
                return returnList.First();
            }
            else if (returnList == null || returnList.Count == 0)
            {
                return null;
            }
            else
            {
                // More than one stored row for the same well throws instead of choosing one of
                // them.
                throw new Exception("STADatas has the same data in WellID");
            }
        }

        /// <summary>
        /// Selects the listed columns with whereStr and builds the objects through
        /// STAData.GetInstance with the well map.
        /// </summary>
        private List<STAData> GetSTADataList(string targetNodeName, List<ColumnInfo> columnList, string whereStr, Dictionary<int, WellInfo> wellInfoDic)
        {
            List<STAData> returnList = null;
            List<string> columnNameList = new List<string>();
            foreach (ColumnInfo column in columnList)
            {
                columnNameList.Add(column.Name);
            }

            // Inside a transaction a DataTable is used. Otherwise a reader is used and then closed
            // and disposed. A failed select or a null result throws.
            if (IsTransaction)
            {
                bool selectResult = Select(STAData.Table_Name(targetNodeName), out System.Data.DataTable dataTable, columnNameList, whereStr);
                if (selectResult)
                {
                    returnList = STAData.GetInstance(dataTable, columnList, wellInfoDic);
                    dataTable.Dispose();
                }
                if (!selectResult || returnList == null)
                {
                    throw new Exception("TimeSTAData table select error.");
                }
            }
            else
            {
                System.Data.Common.DbDataReader dataReader = Select(STAData.Table_Name(targetNodeName), columnNameList, whereStr);
                returnList = STAData.GetInstance(dataReader, columnList, wellInfoDic);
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
        /// Returns STAData rows by their ID column. If the measurement has no wells, the result is
        /// empty even when IDs are given.
        /// </summary>
        public List<STAData> SelectSTAData(string targetNodeName, int measurementID, List<long> IDs)
        {
            Dictionary<int, WellInfo> wellIDKeyDic = new Dictionary<int, WellInfo>();
            foreach (var wellInfo in GetWellInfoList(measurementID))
            {
                wellIDKeyDic.Add(wellInfo.ID, wellInfo);
            }

            if (wellIDKeyDic.Count == 0)
            {
                return new List<STAData>();
            }

            // Create where string.
            List<IColumnValue> Selects = new List<IColumnValue>()
            {
                new SelectColumnValue(STAData.CID.Name, IDs, IDs.GetType(), SelectColumnValue.ConditionEnum.IN),
            };

            List<ColumnInfo> columnList = GetColumnInfo(STAData.Table_Name(targetNodeName), false);

            return GetSTADataList(targetNodeName, columnList, CreateSelectWhere(Selects, ColumnConnectionEnum.AND), wellIDKeyDic);
        }

        /// <summary>
        /// Computes and inserts the row for one well. It fails without throwing when the well is
        /// not in the measurement, or when the computed columns do not point at exactly one source
        /// table. For example, columns targeting tables 3 and 5 give a count of 2 and an
        /// initialization error.
        /// </summary>
        public ResultObj CalcSTAData(string targetNodeName, int measurementID,int column, int row)
        {
            WellInfo wellInfo = GetWellInfo(measurementID, column, row);
            if (wellInfo == null)
            {
                return new ResultObj() { Result = false, Exception = new Exception("Non measurement well."), ReturnTime = DateTimeOffset.Now };
            }

            List<ColumnInfo> columnList = GetColumnInfo(STAData.Table_Name(targetNodeName), true);
            var temp = columnList
                            .Where(table => table.STATargetTableID != null)
                            .OrderBy(table => table.STATargetTableID)
                            .Select(table => table.STATargetTableID.Value);
            List<int> sourceTargetIDs = temp.Distinct().ToList();

            ResultObj returnObj = new ResultObj() { Result = true };
            if (sourceTargetIDs == null || sourceTargetIDs.Count != 1)
            {
                returnObj.Result = false;
                returnObj.Exception = new Exception("DB Initialization Error. This DB doesn't have the specific object data table.");
                returnObj.ReturnTime = DateTimeOffset.Now;
                return returnObj;
            }

            List<IColumnValue> conditionList = new List<IColumnValue>();
            // The WellID condition compares with Equal against the WellInfo.ID of the row that
            // matches this well's column, row and measurement. Only the objects of this well are
            // aggregated.
            conditionList.Add(new SelectColumnValue(ObjectTrackingData.CWellID.Name, new RelationCondition()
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
            }, ObjectTrackingData.CWellID.DataType, SelectColumnValue.ConditionEnum.Equal));

            // The single source table's ID decides which columns are computed; all other columns
            // are left out of the insert.
            TableInfo objectDataTable = GetTableInfo(sourceTargetIDs.First());
            List <ColumnInfo> calcColumnList = columnList
                                .Where(staCol => staCol.STATargetTableID == objectDataTable.ID)
                                .ToList();


            // The result, exception and auto ID are copied from the insert. ReturnTime is then set
            // to the current time.
            ResultObj calcResult = CalcSTAData_NewData(targetNodeName, wellInfo, objectDataTable, calcColumnList, conditionList);
            returnObj.AutoSetID = calcResult.AutoSetID;
            returnObj.Result = calcResult.Result;
            returnObj.Exception = calcResult.Exception;

            returnObj.ReturnTime = DateTimeOffset.Now;
            return returnObj;
        }

        /// <summary>
        /// Calc and insert data.
        /// </summary>
        private ResultObj CalcSTAData_NewData(string targetNodeName, WellInfo well, TableInfo sourceTable, List<ColumnInfo> columnList, List<IColumnValue> conditionList)
        {
            ResultObj returnObj = new ResultObj() { Result = true };

            Dictionary<int, ColumnInfo> sourceColumnIDDic = new Dictionary<int, ColumnInfo>();

            // Maps each source column ID to its ColumnInfo, so that STATargetColumnID can resolve
            // the name of each computed column's source column.
            List<ColumnInfo> masterColumnList = GetColumnInfo(sourceTable.Name, false);
            foreach (ColumnInfo masterColumn in masterColumnList)
            {
                sourceColumnIDDic.Add(masterColumn.ID, masterColumn);
            }


            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            sb.Append(@"INSERT INTO " + STAData.Table_Name(targetNodeName));
            sb.Append(@"(");
            sb.Append(STAData.CWellID.Name + ",");
            foreach (ColumnInfo column in columnList)
            {
                sb.Append(column.Name + ",");
            }

            // remove last ","
            sb.Remove(sb.Length - 1, 1);

            sb.Append(")");
            sb.Append(" Select ");
            sb.Append(well.ID + ",");
            // Each computed column becomes COALESCE(F(column), 0), where F is the SQL function
            // that GroupFunction maps to. The bare column name is enough because FROM lists only
            // one table. Without GROUP BY the SELECT gives one row, with 0 when the well has no
            // objects.
            foreach (ColumnInfo column in columnList)
            {
                sb.Append(@"COALESCE(");
                sb.Append(GroupFunctionToSQLFunctionDictionary[column.GroupFunction.Value] + @"(");
                sb.Append(@"" + sourceColumnIDDic[column.STATargetColumnID.Value].Name + @"");
                sb.Append(@"), 0),");
            }

            // Remove last ','
            sb.Remove(sb.Length - 1, 1);

            sb.Append(" From " + sourceTable.Name);

            sb.Append(" Where " + CreateSelectWhere(conditionList, ColumnConnectionEnum.AND));

            // An exception from Insert is caught and stored in the result, together with Result
            // false.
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
        /// Returns the stored group rows for the measurement, or an empty list when it has no
        /// reagent info. The first reagent seen for each well group is the one placed in the map,
        /// and no where string is passed.
        /// </summary>
        public List<GroupSTAData> SelectGroupSTAData(string targetNodeName, int measurementID)
        {
            List<ReagentInfo> reagentInfoList = GetReagent(measurementID);
            if (reagentInfoList == null || reagentInfoList.Count == 0)
            {
                return new List<GroupSTAData>();
            }

            Dictionary<int, ReagentInfo> wellGoupIDKeyDic = new Dictionary<int, ReagentInfo>();
            foreach (ReagentInfo reagent in reagentInfoList)
            {
                if (!wellGoupIDKeyDic.ContainsKey(reagent.WellGroupID.Value))
                {
                    wellGoupIDKeyDic.Add(reagent.WellGroupID.Value, reagent);
                }
            }

            List<ColumnInfo> columnList = GetColumnInfo(GroupSTAData.Table_Name(targetNodeName), false);

            return GetGroupSTADataList(targetNodeName, columnList, null, wellGoupIDKeyDic);
        }
    }
}
