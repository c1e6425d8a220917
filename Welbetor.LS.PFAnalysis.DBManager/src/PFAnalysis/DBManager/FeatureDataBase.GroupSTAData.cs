/*
 * Reads, computes and clears per-well-group statistics rows in a node-named group STA table, and
 * deletes objects that have no links. The SelectGroupSTAData overloads turn reagent records into a
 * WHERE condition plus a WellGroupID-keyed ReagentInfo map, then hand both to GetGroupSTADataList,
 * which builds the result objects. CalcGroupSTAData checks that the group has STA rows and finds
 * the single object table that the group STA columns draw from. CalcGroupSTAData_NewData then
 * writes one aggregated row with a single INSERT ... SELECT. RemoveNoLinkObject groups link
 * metadata by link table and deletes the same unlinked IDs from both the object table and its link
 * table.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data;
using System.Data.Common;

using Welbetor.LS.Utility.SQLite;

using Welbetor.LS.PFAnalysis.Model;
using Welbetor.LS.PFAnalysis.Model.Scoring;
using Welbetor.LS.PFAnalysis.Model.Score;

namespace Welbetor.LS.PFAnalysis.DBManager
{
    internal partial class FeatureDataBase : BasicSQLite
    {
        private VariableTableStructManager variableTableStructManager = new VariableTableStructManager();

        private List<string> dummySelectColumn = new List<string>();

        /// <summary>
        /// Maps each GroupFunctionType to the SQL aggregate name that is spliced into the INSERT
        /// ... SELECT query; a function type with no entry here makes that lookup throw
        /// KeyNotFoundException.
        /// </summary>
        protected static Dictionary<Model.GroupFunctionType, string> GroupFunctionToSQLFunctionDictionary = new Dictionary<Model.GroupFunctionType, string>()
        { 
            { Model.GroupFunctionType.Average, "AVG" },
            { Model.GroupFunctionType.Count, "COUNT" },
            { Model.GroupFunctionType.Max, "MAX" },
            { Model.GroupFunctionType.Median,"MEDIAN" },
            { Model.GroupFunctionType.Min, "MIN" },
            { Model.GroupFunctionType.StandardDeviation, "STDEV" },
            { Model.GroupFunctionType.Total, "SUM" },
        };

        public FeatureDataBase() : base() { }

        #region Common method

        #region STA Table
        /// <summary>
        /// Select group STA data.
        /// </summary>
        /// <param name="wellSeries"></param>
        /// <returns></returns>
        public GroupSTAData? SelectGroupSTAData(string targetNodeName, int measurementID, int wellSeries)
        {
            List<ReagentInfo> reagentList = this.GetReagentInfoByWellSeries(measurementID, wellSeries);

            if (reagentList == null || reagentList.Count == 0)
            {
                return null;
            }

            List<int> wellGroupIDs = new List<int>();

            foreach (var reagent in reagentList)
            {
                // Each reagent must carry a WellGroupID, because a null one makes .Value throw.
                // Duplicate group IDs from reagents that share a group are kept in this list.
                wellGroupIDs.Add(reagent.WellGroupID.Value);
            }

            var conditions = new List<IColumnValue>()
            {
                new SelectColumnValue(
                    GroupSTAData.CWellGroupID.Name,
                    wellGroupIDs,
                    wellGroupIDs.GetType()),
            };

            var columns = this.GetColumnInfo(GroupSTAData.Table_Name(targetNodeName), false);

            // The first reagent seen for each WellGroupID wins. For example, reagents A and B that
            // are both in group 3 give {3: A}.
            var dic = new Dictionary<int, ReagentInfo>();

            foreach (var item in reagentList)
            {
                if (!dic.ContainsKey(item.WellGroupID.Value))
                { 
                    dic.Add(item.WellGroupID.Value, item);
                }
            }

            var list = this.GetGroupSTADataList(
                targetNodeName,
                columns,
                base.CreateSelectWhere(conditions, ColumnConnectionEnum.AND),
                dic);

            // Only a result of exactly one row is returned as the group's data. A null or empty
            // list returns null.
            if (list != null && list.Count == 1)
            {
                return list.First();
            }
            else if (list == null || list.Count == 0)
            {
                return null;
            }
            else
            {
                // More than one row reaches this point. That also happens when the series spans
                // two well groups that each have a row.
                throw new Exception("GroupSTADatas has the same data in WellID");
            }
        }

        /// <summary>
        /// Throws on any read failure instead of returning null, so callers get either a list
        /// (possibly empty) or an exception. The column names selected and the ColumnInfo list
        /// passed to GetInstance come from the same columnList, so the two stay in step.
        /// </summary>
        private List<GroupSTAData> GetGroupSTADataList(string targetNodeName, List<ColumnInfo> columnList, string whereStr, Dictionary<int, ReagentInfo> wellGroupIDKeyDic)
        {
            List<GroupSTAData> list = null;

            var columns = new List<string>();
            foreach (var item in columnList)
            {
                columns.Add(item.Name);
            }


            // Inside a transaction the DataTable overload of Select is used; otherwise the reader
            // overload is used. Both results are turned into objects by GetInstance with the same
            // column list and reagent map.
            if (base.IsTransaction == true)
            {
                DataTable table;
                var ret = this.Select(
                    GroupSTAData.Table_Name(targetNodeName),
                    out table,
                    columns,
                    whereStr);

                if (ret == true)
                {
                    list = GroupSTAData.GetInstance(table, columnList, wellGroupIDKeyDic);
                    // The table is disposed only after GetInstance has built the list from it.
                    table.Dispose();
                }

                if(ret == false || list == null)
                {
                    throw new Exception("TimeSTAData table select error.");
                }
            }
            else
            {
                var reader = this.Select(
                    GroupSTAData.Table_Name(targetNodeName),
                    columns,
                    whereStr);

                list = GroupSTAData.GetInstance(reader, columnList, wellGroupIDKeyDic);
                // The reader is closed only after GetInstance has consumed it.
                reader.Close();
                reader.Dispose();

                if (list == null)
                {
                    throw new Exception("TimeSTAData table select error.");
                }
            }

            return list;

        }

        /// <summary>
        /// Selects rows by their own ID values instead of by well series. The reagent map covers
        /// every reagent of the measurement, keeping the first reagent per group. Unlike the other
        /// overload, this one returns an empty list when there are no reagents, and IDs must not be
        /// null because IDs.GetType() is called on it.
        /// </summary>
        public List<GroupSTAData> SelectGroupSTAData(string targetNodeName, int measurementID, List<long> IDs)
        {
            List<ReagentInfo> reagentList = this.GetReagent(measurementID);

            if (reagentList == null || reagentList.Count == 0)
            {
                return new List<GroupSTAData>();
            }

            var dic = new Dictionary<int, ReagentInfo>();

            foreach (var item in reagentList)
            {
                if (!dic.ContainsKey(item.WellGroupID.Value))
                { 
                    dic.Add(item.WellGroupID.Value, item);
                }
            }

            var conditions = new List<IColumnValue>()
            {
                new SelectColumnValue(
                    GroupSTAData.CID.Name,
                    IDs,
                    IDs.GetType()),
            };

            var columns = this.GetColumnInfo(GroupSTAData.Table_Name(targetNodeName), false);

            var list = this.GetGroupSTADataList(
                targetNodeName,
                columns,
                base.CreateSelectWhere(conditions, ColumnConnectionEnum.AND),
                dic);

            return list;
        }

        /// <summary>
        /// Calculate object statistics. (Insert into STATable!! Please call this function after InsertInto ObjectData table)
        /// </summary>
        /// <param name="wellGroupID"></param>
        /// <returns></returns>
        public ResultObj CalcGroupSTAData(string targetNodeName, int measurementID, int wellGroupID)
        {
            List<ReagentInfo> reagenctInfoList = this.GetReagentInfoByWellGroupID(measurementID, wellGroupID);

            if (reagenctInfoList == null || reagenctInfoList.Count == 0)
            {
                return new ResultObj()
                {
                    Result = false,
                    Exception = new Exception("Non measurement well."),
                    ReturnTime = DateTimeOffset.Now,
                };
            }

            var wellIDList = reagenctInfoList.Select(reagenInfo => reagenInfo.WellID).ToList();

            // Loads all STA rows of the measurement and filters them in memory to this group's
            // wells. The result serves only as a presence check: with no rows the method reports
            // success, inserts nothing and leaves AutoSetID unset.
            var stadataList = this.SelectSTAData(targetNodeName, measurementID).Where(item => wellIDList.Contains(item.WellID)).ToList();

            var ret = new ResultObj()
            {
                Result = true,
            };

            if (stadataList.Count == 0)
            {
                ret.ReturnTime = DateTimeOffset.Now;
                return ret;
            }

            // The WellGroupID of this reagent becomes the literal group value of the inserted row.
            ReagentInfo reagentInfo = reagenctInfoList.First();

            var groupSTAColumnList = this.GetColumnInfo(GroupSTAData.Table_Name(targetNodeName), true);

            // Collects the source table ID of every group STA column that has one, in ascending
            // order.
            var groupSTASourceIDList = groupSTAColumnList.Where(table => table.STATargetTableID.HasValue == true).OrderBy(table => table.STATargetTableID).Select(table => table.STATargetTableID.Value).ToList();

            var distinctIDList = groupSTASourceIDList.Distinct().ToList();

            // All such columns must target exactly one table. For example, IDs [5,5,5] give
            // distinct [5] and processing continues, while [5,7] or an empty list returns a failed
            // result.
            if (distinctIDList == null || distinctIDList.Count != 1)
            {
                //OBJECT STA table既定(OBJECT_STAだけ)と定義したテーブルIDがEXECDataType.CSVで最初に作ったテーブル以外を示していたら
                //既存のobjectから定義したSTAは計算できない(TimeSTA, WellSTAは計算できる)。
                ret.Result = false;
                ret.Exception = new Exception("DB Initialization Error. This DB doesn't have the specific object data table.");
                ret.ReturnTime = DateTimeOffset.Now;
                return ret;
            }

            var objectTable = this.GetTableInfo(distinctIDList.First());

            var conditionList = new List<IColumnValue>();
            // Limits the object rows to wells whose ReagentInfo row has this wellGroupID. The
            // related-table condition matches ObjectData.WellID against ReagentInfo.WellID.
            conditionList.Add(new SelectColumnValue(
                ObjectData.CWellID.Name,
                new RelationCondition()
                {
                    TableName = "ReagentInfo",
                    RelationColumn = ReagentInfo.CWellID.Name,
                    Conditions = new List<IColumnValue>(){ReagentInfo.CWellGroupID.ToColumnValue(wellGroupID), },
                    Connection = ColumnConnectionEnum.AND,
                }, ObjectData.CWellID.DataType, SelectColumnValue.ConditionEnum.IN));

            // After the distinct check, this filter keeps every column that has a target ID, since
            // all of them point at objectTable.
            var calcResult = this.CalcGroupSTAData_NewData(
                targetNodeName,
                reagentInfo,
                objectTable,
                groupSTAColumnList.Where(staCol => staCol.STATargetTableID == objectTable.ID).ToList(),
                conditionList);

            ret.AutoSetID = calcResult.AutoSetID;
            ret.Result = calcResult.Result;
            ret.Exception = calcResult.Exception;
            ret.ReturnTime = DateTimeOffset.Now;
            return ret;
        }


        /// <summary>
        /// Builds, for example, "INSERT INTO T(WellGroupID,c1,c2) Select 4,COALESCE(AVG(s1),
        /// 0),COALESCE(MAX(s2), 0) From Src Where ...". The query has aggregates and no GROUP BY,
        /// so the whole filtered source collapses into one row.
        /// </summary>
        private ResultObj CalcGroupSTAData_NewData(string targetNodeName, ReagentInfo reagentInfo, TableInfo sourceTable, List<ColumnInfo> columnList, List<IColumnValue> conditionList)
        {
            ResultObj result = new ResultObj()
            {
                Result = true,
            };
            // Maps each source column ID to its ColumnInfo so that an STA column's
            // STATargetColumnID can be translated into a source column name. A duplicate ID would
            // make Add throw.
            var columnDic = new Dictionary<int, ColumnInfo>();

            foreach (var item in this.GetColumnInfo(sourceTable.Name, false))
            {
                columnDic.Add(item.ID, item);
            }

            var query = new StringBuilder();

            query.Append("INSERT INTO " + GroupSTAData.Table_Name(targetNodeName));

            query.Append("(");

            query.Append(GroupSTAData.CWellGroupID.Name + ",");

            foreach (ColumnInfo column in columnList)
            {
                query.Append(column.Name + ",");
            }
            // Strips the trailing comma. With an empty column list, this removes the comma after
            // WellGroupID and leaves a one-column insert; the same holds for the removal in the
            // SELECT part.
            query.Remove(query.Length - 1, 1);

            query.Append(")");

            query.Append(" Select ");

            query.Append(reagentInfo.WellGroupID + ",");

            foreach (var column in columnList)
            {
                // COALESCE stores 0 wherever an aggregate yields NULL, as AVG or MAX do over no
                // matching rows or only NULL values.
                query.Append("COALESCE(");
                // Both dictionary lookups and both .Value reads run outside the try block. A
                // missing function mapping, a missing source column or a null property therefore
                // throws out of the method instead of coming back in the result.
                query.Append(GroupFunctionToSQLFunctionDictionary[column.GroupFunction.Value] + "(" + columnDic[column.STATargetColumnID.Value].Name + ")");
                query.Append(", 0),");
            }

            query.Remove(query.Length - 1, 1);

            query.Append(" From " + sourceTable.Name);

            query.Append(" Where " + base.CreateSelectWhere(conditionList, ColumnConnectionEnum.AND));

            // Only running the query is guarded. A thrown error becomes Result false with the
            // exception attached, and AutoSetID then keeps its prior value.
            try
            {
                long id = 0;
                result.Result = base.Insert(query.ToString(), ref id);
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
        #endregion

        /// <summary>
        /// Delete GroupSTA data.
        /// </summary>
        /// <returns></returns>
        public ResultObj DeleteGroupSTAData(string targetNodeName)
        {
            return this.DeleteData(GroupSTAData.Table_Name(targetNodeName));
        }

        /// <summary>
        /// Result stays true unless base.Insert throws, because its return value is not read.
        /// </summary>
        public ResultObj InsertData(string table, Dictionary<string, object> staticValueDic, Dictionary<string, System.Array> values)
        {
            var result = new ResultObj()
            {
                Result = true,
            };

            try
            {
                base.Insert(table, staticValueDic, values);
            }
            catch (Exception e)
            {
                result.Result = false;
                result.Exception = e;
            }
            result.ReturnTime = DateTimeOffset.Now;
            return result;
        }

        public ResultObj DeleteData(string table)
        {
            var result = new ResultObj()
            {
                Result = true,
            };

            try
            {
                result.Result = this.DeleteAllData(table);
                // The non-short-circuit &= runs UpdateSeqZero even when the delete returned false.
                // Result is true only when both calls return true.
                result.Result &= this.UpdateSeqZero(table);
            }
            catch (Exception e)
            {
                result.Result = false;
                result.Exception = e;
            }
            result.ReturnTime = DateTimeOffset.Now;
            return result;
        }

        /// <summary>
        /// For one well, field and timepoint, deletes every object whose link columns are all -1,
        /// together with its link-table row.
        /// </summary>
        public ResultObj RemoveNoLinkObject(int wellID, int field, int timepoint)
        {
            ResultObj result = default(ResultObj);
            result.Result = true;

            var linkInfoList = this.GetLinkInfo();

            var objectTableList = this.GetTableInfo(EOriginalTableType.ObjectData);

            var linkTableList = this.GetTableInfo(EOriginalTableType.ObectLinkData);

            // Each link table is processed once, together with all of its link columns.
            foreach (var group in from linkInfo in linkInfoList group linkInfo by linkInfo.ObjectLinkTableName)
            {

                // Single throws unless exactly one link table has this name and exactly one object
                // table shares its SourceName.
                var linkDataTableInfo = linkTableList.Single(item => item.Name == group.Key);

                var objectTableInfo = objectTableList.Single(item => item.SourceName == linkDataTableInfo.SourceName);

                var removeIDs = this.GetNoLinkDataID(linkDataTableInfo, objectTableInfo, wellID, field, timepoint, group);

                if (removeIDs.Count != 0)
                {
                    // The same ID list deletes from both tables, which relies on a link row's ID
                    // equalling its object's ID. GetNoLinkDataID makes the same pairing when it
                    // matches link rows to object rows.
                    var oCondition = new SelectColumnValue(ObjectData.CID.Name, removeIDs, removeIDs.GetType(), SelectColumnValue.ConditionEnum.IN);
                    var lCondition = new SelectColumnValue(ObjectLinkData.CID.Name, removeIDs, removeIDs.GetType(), SelectColumnValue.ConditionEnum.IN);

                    result.Result = base.DeleteData(objectTableInfo.Name, oCondition);
                    // The && skips the link-table delete when the object delete failed. The break
                    // stops at the first failing group, and deletions already made for earlier
                    // groups remain.
                    result.Result = result.Result && base.DeleteData(linkDataTableInfo.Name, lCondition);

                    if (result.Result == false)
                    {
                        result.Exception = new Exception("Remove No Link Object error. wellID = " + wellID);

                        break;
                    }
                }
            }

            result.ReturnTime = DateTimeOffset.Now;
            return result;
        }

        /// <summary>
        /// Returns the IDs of link rows whose ID matches an object row in the given well, field and
        /// timepoint.
        /// </summary>
        private List<long> GetNoLinkDataID(TableInfo linkDataTableInfo, TableInfo objectTableInfo, int wellID, int field, int timepoint, IGrouping<string, LinkInfo> group)
        {
            var columnDatas = new List<IColumnValue>();

            // The ID is matched through a subquery on the object table, filtered by all three of
            // WellID, FieldIndex and TimePoint.
            columnDatas.Add(new SelectColumnValue(
                ObjectLinkData.CID.Name,
                new RelationCondition()
                {
                    TableName = objectTableInfo.Name,
                    RelationColumn = ObjectData.CID.Name,
                    Conditions = new List<IColumnValue>() 
                    {
                        ObjectData.CWellID.ToColumnValue(wellID),
                        ObjectData.CFieldIndex.ToColumnValue(field), 
                        ObjectData.CTimePoint.ToColumnValue(timepoint), 
                    },
                    Connection = ColumnConnectionEnum.AND,
                }, ObjectLinkData.CID.DataType, SelectColumnValue.ConditionEnum.IN));

            // Adds one condition per link column; joined with AND, an object counts as unlinked only
            // when every link column of this table is -1.
            foreach (var linkInfo in group)
            {
                var selectColumn = new SelectColumnValue(
                    linkInfo.LinkColumnName,
                    -1,
                    ObjectLinkData.CLinkIDTemplate.DataType,
                    SelectColumnValue.ConditionEnum.Equal);

                columnDatas.Add(selectColumn);
            }

            var resultIDList = new List<long>();

            var result = this.Select(
                linkDataTableInfo.Name,
                out DataTable table,
                new List<string>() { ObjectLinkData.CID.Name },
                this.CreateSelectWhere(columnDatas, BasicSQLite.ColumnConnectionEnum.AND));

            if (result == true)
            {
                // A successful select with no table yields an empty list, so nothing is deleted
                // for this link table.
                if (table == null) { return resultIDList; }

                foreach (DataRow row in table.Rows)
                {
                    // The first column must come back as Int64, or the unboxing cast throws
                    // InvalidCastException.
                    resultIDList.Add((long)row[0]);
                }
                table.Dispose();
            }

            // A false return from Select throws instead of yielding an empty list, which ends the
            // whole RemoveNoLinkObject call.
            if (result == false || resultIDList == null)
            {
                throw new Exception("Link info table select error.");
            }

            return resultIDList;
        }
        #endregion
    }
}
