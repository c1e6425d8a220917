/*
 * Reads per-object rows from SQLite tables whose names are built from an object or node name, and
 * writes tracking rows. Each read puts IColumnValue conditions into a list, turns them into a
 * WHERE string with CreateSelectWhere, and hands that string to a helper that selects the columns
 * listed by GetColumnInfo. The helpers read through a DataTable when IsTransaction is true and
 * through a DbDataReader otherwise. A failed read throws an Exception, while the tracking insert
 * reports failure through a ResultObj. SelectObjectInField runs in three steps: it reads the
 * ObjectData rows, can append link rows, and then merges gate score columns into each row's
 * DataDic by object ID.
 */
using Welbetor.LS.PFAnalysis.DBManager.TableAdapter;
using Welbetor.LS.PFAnalysis.Model;
using Welbetor.LS.Utility.SQLite;
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using System.Data;

namespace Welbetor.LS.PFAnalysis.DBManager
{
    internal partial class FeatureDataBase : BasicSQLite
    {
        #region ObjectData Table

        #region SELECT

        /// <summary>
        /// Returns the objects of one field at one time point in the well given by column, row and
        /// measurementID. For example, column 3, row 2 and z null return the rows of every Z index
        /// for that field and time point. When getLink is true, rows from the matching LinkData
        /// table are appended if that table exists.
        /// </summary>
        public List<ObjectData> SelectObjectInField(string objName, int measurementID, int column, int row, int field, int timepoint, int? z, bool getLink)
        {
            // The well is not matched by its ID directly: WellID must be IN the IDs of the
            // WellInfo rows whose Column, Row and MeasurementID all match, because the three
            // conditions are joined with AND.
            var whereCondition = new List<IColumnValue>()
            {
                ObjectData.CWellID.Name.ToSingleSelectRelationCondition(new RelationCondition { TableName = "WellInfo", RelationColumn = WellInfo.CID.Name,
                    Conditions = new List<IColumnValue>()
                    {
                        WellInfo.CColumn.ToColumnValue(column),
                        WellInfo.CRow.ToColumnValue(row),
                        WellInfo.CMeasurementID.ToColumnValue(measurementID)
                    },
                    Connection = ColumnConnectionEnum.AND,
                }, ObjectData.CWellID.DataType, SelectColumnValue.ConditionEnum.IN),
                ObjectData.CFieldIndex.ToColumnValue(field),
                ObjectData.CTimePoint.ToColumnValue(timepoint),
            };
            // A null z adds no Z condition, so objects from all Z indexes are returned.
            if (z != null)
            {
                whereCondition.Add(ObjectData.CZIndex.ToColumnValue(z));
            }


            return GetObjectDataList(objName, CreateSelectWhere(whereCondition, ColumnConnectionEnum.AND), getLink);
        }

        /// <summary>
        /// Wraps GetObjectDataListBase and then adds the gate scores for objName to the rows it
        /// read. An empty result is returned at once, so no score query with an empty IN list is
        /// built. The returned list is not rebuilt after the merge, so score values reach the
        /// caller only through the DataDic dictionaries passed to the merge.
        /// </summary>
        private List<ObjectData> GetObjectDataList(string objName, string whereStr, bool getLink)
        {
            var ret = GetObjectDataListBase(objName, whereStr, getLink);
            if (ret.Count == 0)
            {
                return ret;
            }
            // Keyed by object ID. Dictionary.Add throws ArgumentException if two rows carry the
            // same ID.
            var objectDataDic = new Dictionary<long, Dictionary<string, object>>();
            foreach (var item in ret)
            {
                objectDataDic.Add(item.ID, item.DataDic);
            }
            // The same dictionary supplies both the ID list for the IN condition and the target of
            // the merge, so every ID that is queried has a DataDic to receive its scores.
            SelectObjectGateScoreMultiInIdAndMergeObjectData(objName, objectDataDic.Keys.ToList(), objectDataDic);
            return ret;
        }

        /// <summary>
        /// Selects every column of the table named objName + "ObjectData", for example "Cell" gives
        /// "CellObjectData", using the given WHERE string. Rows are turned into ObjectData through
        /// ObjectData.GetInstance with the same column infos. When getLink is true, SetLinkData
        /// then adds link rows.
        /// </summary>
        private List<ObjectData> GetObjectDataListBase(string objName, string whereStr, bool getLink)
        {
            List<ObjectData> ret = null;

            var tableName = objName + "ObjectData";
            var colInfos = GetColumnInfo(tableName, false);
            var returnColumns = new List<string>();
            foreach (ColumnInfo item in colInfos)
            {
                returnColumns.Add(item.Name);
            }

            // Inside a transaction the DataTable overload of Select is used, and it reports
            // failure by returning false rather than by returning a reader.
            if (IsTransaction)
            {
                DataTable dataTable;
                bool dbRet = base.Select(tableName, out dataTable, returnColumns, whereStr, null);
                if (dbRet)
                {
                    ret = ObjectData.GetInstance(dataTable, colInfos);
                    // The DataTable is disposed only when the select succeeded. A failed select or
                    // a null conversion result both end in the exception below.
                    dataTable.Dispose();
                }

                if (!dbRet || ret == null)
                {
                    throw new Exception("ObjectData table select error.");
                }
            }
            else
            {
                // Outside a transaction the rows are read through a reader, which is closed and
                // disposed once GetInstance has consumed it.
                DbDataReader dbReader = base.Select(tableName, returnColumns, whereStr, null);
                ret = ObjectData.GetInstance(dbReader, colInfos);
                dbReader.Close();
                dbReader.Dispose();
                if (ret == null)
                {
                    throw new Exception("ObjectData table select error.");
                }
            }


            if (getLink && ret != null)
            {
                // Passed by ref because SetLinkData hands the list on to
                // ObjectLinkData.AppendLinkData by reference.
                SetLinkData(objName, ref ret);
            }

            return ret;
        }

        #endregion SELECT

        #endregion //ObjectData Table

        #region ObjectGateScoreData Table

        #region SELECT

        #region Multi

        /// <summary>
        /// Reads the gate score rows whose ID is in IDs. It returns null, rather than an empty
        /// list, when no ObjectGateScoreData table info exists or when none of the table infos has
        /// a SourceName equal to objName.
        /// </summary>
        private List<ObjectGateScoreData> SelectObjectGateScoreMultiInId(string objName, List<long> IDs)
        {
            var tableInfos = GetTableInfo(EOriginalTableType.ObjectGateScoreData);
            if (tableInfos == null || tableInfos.Count == 0)
            {
                return null;
            }

            // The LINQ query is deferred. Count() enumerates it, so a match on SourceName is
            // tested against every table info returned.
            var findInfo = from item in tableInfos where item.SourceName == objName select item;
            if (findInfo == null || findInfo.Count() == 0)
            {
                return null;
            }

            //条件作成
            var whereCondition = new List<IColumnValue>()
            {
                ObjectGateScoreData.CID.Name.ToSingleSelectCondition(IDs,IDs.GetType(), SelectColumnValue.ConditionEnum.IN)
            };

            return GetObjectScoreDataList(objName, CreateSelectWhere(whereCondition, ColumnConnectionEnum.AND));
        }

        /// <summary>
        /// Selects every column of objName + "ObjectGateScoreData" and converts the rows with
        /// ObjectGateScoreData.GetInstance. The transaction and reader branches and their failure
        /// rules match GetObjectDataListBase.
        /// </summary>
        private List<ObjectGateScoreData> GetObjectScoreDataList(string objName, string whereStr)
        {
            List<ObjectGateScoreData> ret = null;

            var tableName = objName + "ObjectGateScoreData";
            var colInfos = GetColumnInfo(tableName, false);
            var returnColumns = new List<string>();
            foreach (ColumnInfo item in colInfos)
            {
                returnColumns.Add(item.Name);
            }

            if (IsTransaction)
            {
                DataTable dataTable;
                bool dbRet = base.Select(tableName, out dataTable, returnColumns, whereStr, null);
                if (dbRet)
                {
                    ret = ObjectGateScoreData.GetInstance(dataTable, colInfos);
                    dataTable.Dispose();
                }
                if (!dbRet || ret == null)
                {
                    throw new Exception("ObjectGateScoreData table select error.");
                }
            }
            else
            {
                DbDataReader dbReader = base.Select(tableName, returnColumns, whereStr, null);
                ret = ObjectGateScoreData.GetInstance(dbReader, colInfos);
                dbReader.Close();
                dbReader.Dispose();
                if (ret == null)
                {
                    throw new Exception("ObjectGateScoreData table select error.");
                }
            }

            return ret;
        }

        /// <summary>
        /// Same lookup as SelectObjectGateScoreMultiInId, but it writes scores into objectDataDic
        /// instead of returning them. If objName has no gate score table info, it returns quietly
        /// and the dictionaries stay as they were, so such objects carry no score entries.
        /// </summary>
        private void SelectObjectGateScoreMultiInIdAndMergeObjectData(string objName, List<long> IDs, Dictionary<long, Dictionary<string, object>> objectDataDic)
        {
            var tableInfos = GetTableInfo(EOriginalTableType.ObjectGateScoreData);
            if (tableInfos == null || tableInfos.Count == 0)
            {
                return;
            }

            var findInfo = from item in tableInfos where item.SourceName == objName select item;
            if (findInfo == null || findInfo.Count() == 0)
            {
                return;
            }

            //条件作成
            var whereCondition = new List<IColumnValue>()
            {
                ObjectGateScoreData.CID.Name.ToSingleSelectCondition(IDs,IDs.GetType(), SelectColumnValue.ConditionEnum.IN)
            };

            GetObjectScoreDataAndMergeObjectData(objName, CreateSelectWhere(whereCondition, ColumnConnectionEnum.AND), objectDataDic);
        }

        /// <summary>
        /// Selects every gate score column for the given WHERE string and lets
        /// ObjectGateScoreData.GetAndMergeInstance write the values into objectDataDic. The
        /// DataTable branch throws only when Select returns false. The reader branch has no failure
        /// check, because nothing is returned to test.
        /// </summary>
        private void GetObjectScoreDataAndMergeObjectData(string objName, string whereStr, Dictionary<long, Dictionary<string, object>> objectDataDic)
        {
            var tableName = objName + "ObjectGateScoreData";
            var colInfos = GetColumnInfo(tableName, false);
            var returnColumns = new List<string>();
            foreach (ColumnInfo item in colInfos)
            {
                returnColumns.Add(item.Name);
            }

            if (IsTransaction)
            {
                DataTable dataTable;
                bool dbRet = base.Select(tableName, out dataTable, returnColumns, whereStr, null);
                if (dbRet)
                {
                    ObjectGateScoreData.GetAndMergeInstance(dataTable, colInfos, objectDataDic);
                    dataTable.Dispose();
                }
                if (!dbRet)
                {
                    throw new Exception("ObjectGateScoreData table select error.");
                }
            }
            else
            {
                DbDataReader dbReader = base.Select(tableName, returnColumns, whereStr, null);
                ObjectGateScoreData.GetAndMergeInstance(dbReader, colInfos, objectDataDic);
                dbReader.Close();
                dbReader.Dispose();
            }
        }
        #endregion Multi

        #endregion SELECT

        #endregion //ObjectGateScore Table

        #region ObjectLinkDate Table

        /// <summary>
        /// Adds rows from the objectName + "LinkData" table to the objects in dataList, matched on
        /// object ID. It does nothing for an empty list, or when GetTableInfo lists no table with
        /// exactly that name. The name comparison is an ordinal string match over every listed
        /// table.
        /// </summary>
        private void SetLinkData(string objectName, ref List<ObjectData> dataList)
        {
            if (dataList.Count == 0)
            {
                return;
            }

            string tableName = objectName + "LinkData";
            bool exist = false;
            var tableList = GetTableInfo();
            foreach (var item in tableList)
            {
                if (item.Name == tableName)
                {
                    exist = true;

                    break;
                }
            }

            if (!exist)
            {
                return;
            }

            var colInfos = GetColumnInfo(tableName, false);
            var cols = new List<string>();
            foreach (ColumnInfo item in colInfos)
            {
                cols.Add(item.Name);
            }

            // The IDs are collected in list order. They form the IN condition, so only link rows
            // whose ID belongs to one of the loaded objects are read.
            List<long> dataIDs = new List<long>();
            foreach (var item in dataList)
            {
                dataIDs.Add(item.ID);
            }

            SelectColumnValue sel = new SelectColumnValue(ObjectLinkData.CID.Name, dataIDs, dataIDs.GetType(), SelectColumnValue.ConditionEnum.IN);

            DataTable dataTable;
            // Unlike the other reads, this one always uses the DataTable overload, whether or not
            // a transaction is open.
            bool dbRet = base.Select(tableName, out dataTable, cols, CreateSelectWhere(sel, ColumnConnectionEnum.AND), null);
            if (dbRet)
            {
                ObjectLinkData.AppendLinkData(dataTable, colInfos, ref dataList);
                dataTable.Dispose();
            }
            if (!dbRet)
            {
                throw new Exception("ObjectLinkData table select error.");
            }
        }
        #endregion //ObjectLinkData Table

        #region FeatureData Table

        #region SELECT

        /// <summary>
        /// Returns feature values for every object in one well at one time point, with no field
        /// condition. The row indexes come back in an int array. When gateName is given, only
        /// objects listed in that gate's table are kept. With z null, all Z indexes are included.
        /// The featureInfos order decides the order of the selected feature columns.
        /// </summary>
        public List<double[]> SelectObjectInWell(string targetNodeName, string gateName, int measurementID, int column, int row, int timepoint, int? z
            , NodeType nodeType, bool getLink, List<IFeatureInfo> featureInfos, out int[] indexArray)
        {
            //条件作成
            var conditions = new List<IColumnValue>()
            {
                ObjectData.CWellID.Name.ToSingleSelectRelationCondition(new RelationCondition { TableName = "WellInfo", RelationColumn = WellInfo.CID.Name,
                    Conditions = new List<IColumnValue>()
                    {
                        WellInfo.CColumn.ToColumnValue(column),
                        WellInfo.CRow.ToColumnValue(row),
                        WellInfo.CMeasurementID.ToColumnValue(measurementID)
                    },
                    Connection = ColumnConnectionEnum.AND,
                }, ObjectData.CWellID.DataType, SelectColumnValue.ConditionEnum.IN),
                ObjectData.CTimePoint.ToColumnValue(timepoint),
            };

            // The gate filter is a relation with no conditions of its own. Object ID must appear
            // in the ObjectID column of ObjectGateData.Table_Name(targetNodeName, gateName), so a
            // null gateName leaves every object in the well selected.
            if (gateName != null)
            {
                SelectColumnValue sel = new SelectColumnValue(ObjectData.CID.Name, new RelationCondition
                {
                    TableName = ObjectGateData.Table_Name(targetNodeName, gateName),
                    RelationColumn = ObjectGateData.CObjectID.Name,
                    Conditions = null,
                    Connection = ColumnConnectionEnum.AND
                }, ObjectGateData.CObjectID.DataType, SelectColumnValue.ConditionEnum.IN);
                conditions.Add(sel);
            }

            if (z != null)
            {
                conditions.Add(ObjectData.CZIndex.ToColumnValue(z));
            }

            return GetObjectDataArray(targetNodeName, CreateSelectWhere(conditions, ColumnConnectionEnum.AND), nodeType, getLink, featureInfos, out indexArray);
        }

        /// <summary>
        /// Same query as the int overload. The only difference is that the index array comes back
        /// as long[], from the matching GetObjectDataArray overload.
        /// </summary>
        public List<double[]> SelectObjectInWell(string targetNodeName, string gateName, int measurementID, int column, int row, int timepoint, int? z
            , NodeType nodeType, bool getLink, List<IFeatureInfo> featureInfos, out long[] indexArray)
        {
            //条件作成
            var conditions = new List<IColumnValue>()
            {
                ObjectData.CWellID.Name.ToSingleSelectRelationCondition(new RelationCondition { TableName = "WellInfo", RelationColumn = WellInfo.CID.Name,
                    Conditions = new List<IColumnValue>()
                    {
                        WellInfo.CColumn.ToColumnValue(column),
                        WellInfo.CRow.ToColumnValue(row),
                        WellInfo.CMeasurementID.ToColumnValue(measurementID)
                    },
                    Connection = ColumnConnectionEnum.AND,
                }, ObjectData.CWellID.DataType, SelectColumnValue.ConditionEnum.IN),
                ObjectData.CTimePoint.ToColumnValue(timepoint),
            };

            if (gateName != null)
            {
                SelectColumnValue sel = new SelectColumnValue(ObjectData.CID.Name, new RelationCondition
                {
                    TableName = ObjectGateData.Table_Name(targetNodeName, gateName),
                    RelationColumn = ObjectGateData.CObjectID.Name,
                    Conditions = null,
                    Connection = ColumnConnectionEnum.AND
                }, ObjectGateData.CObjectID.DataType, SelectColumnValue.ConditionEnum.IN);
                conditions.Add(sel);
            }

            if (z != null)
            {
                conditions.Add(ObjectData.CZIndex.ToColumnValue(z));
            }

            return GetObjectDataArray(targetNodeName, CreateSelectWhere(conditions, ColumnConnectionEnum.AND), nodeType, getLink, featureInfos, out indexArray);
        }

        /// <summary>
        /// Selects the ID column followed by one column per feature from objName + "ObjectData".
        /// For example, featureInfos [A, B] gives columns [ID, name of A, name of B].
        /// ObjectData.GetArrays then converts the rows into double arrays and fills indexArray. If
        /// the select fails or GetArrays returns null, it throws, and indexArray keeps its initial
        /// null.
        /// </summary>
        private List<double[]> GetObjectDataArray(string objName, string whereStr, NodeType nodeType, bool getLink, List<IFeatureInfo> featureInfos, out int[] indexArray)
        {
            List<double[]> ret = null;
            indexArray = null;
            var tableName = objName + "ObjectData";

            var idString = ObjectData.CID.Name;
            var returnColumns = new List<string>();
            returnColumns.Add(idString);

            foreach (var item in featureInfos)
            {
                // For a single (object) node the feature name is built with no target object. Otherwise the
                // FeatureInfo's target object name is used, so every item in featureInfos must be
                // a FeatureInfo.
                returnColumns.Add(item.ToName((nodeType == NodeType.Single)? null : (item as FeatureInfo).TargetObjectName));
            }
            // The column infos are rebuilt in the order of returnColumns, with ID first, so
            // GetArrays receives infos that line up with the selected columns.
            var colInfosAll = GetColumnInfo(tableName, false);
            var colInfos = new List<ColumnInfo>();
            foreach (var item in returnColumns)
            {
                var col = item;
                // Enumerable.Single throws InvalidOperationException when no column, or more than
                // one, has this name. A feature missing from the table therefore fails here,
                // before any query runs.
                colInfos.Add(colInfosAll.Single(x => x.Name == col));
            }

            if (IsTransaction)
            {
                DataTable dataTable;
                bool dbRet = base.Select(tableName, out dataTable, returnColumns, whereStr, null);
                if (dbRet)
                {
                    ret = ObjectData.GetArrays(dataTable, colInfos, out indexArray);
                    dataTable.Dispose();
                }
                if (!dbRet || ret == null)
                {
                    throw new Exception("ObjectData table select error.");
                }
            }
            else
            {
                DbDataReader dbReader = base.Select(tableName, returnColumns, whereStr, null);
                ret = ObjectData.GetArrays(dbReader, colInfos, out indexArray);
                dbReader.Close();
                dbReader.Dispose();
                if (ret == null)
                {
                    throw new Exception("ObjectData table select error.");
                }
            }

            return ret;
        }

        /// <summary>
        /// Works like the int[] overload above. The only difference is that ObjectData.GetArrays
        /// returns the row indexes as long[].
        /// </summary>
        private List<double[]> GetObjectDataArray(string objName, string whereStr, NodeType nodeType, bool getLink, List<IFeatureInfo> featureInfos, out long[] indexArray)
        {
            List<double[]> ret = null;
            indexArray = null;
            var tableName = objName + "ObjectData";

            var idString = ObjectData.CID.Name;
            var returnColumns = new List<string>();
            returnColumns.Add(idString);

            foreach (var item in featureInfos)
            {
                // Same naming rule as the int version: each feature is resolved through
                // FeatureInfo except for a single (object) node.
                returnColumns.Add(item.ToName((nodeType == NodeType.Single) ? null : (item as FeatureInfo).TargetObjectName));
            }
            var colInfosAll = GetColumnInfo(tableName, false);
            var colInfos = new List<ColumnInfo>();
            foreach (var item in returnColumns)
            {
                var col = item;
                // As in the int overload, Single makes a feature column that is missing or
                // repeated throw before the select.
                colInfos.Add(colInfosAll.Single(x => x.Name == col));
            }

            if (IsTransaction)
            {
                DataTable dataTable;
                bool dbRet = base.Select(tableName, out dataTable, returnColumns, whereStr, null);
                if (dbRet)
                {
                    ret = ObjectData.GetArrays(dataTable, colInfos, out indexArray);
                    dataTable.Dispose();
                }
                if (!dbRet || ret == null)
                {
                    throw new Exception("ObjectData table select error.");
                }
            }
            else
            {
                DbDataReader dbReader = base.Select(tableName, returnColumns, whereStr, null);
                ret = ObjectData.GetArrays(dbReader, colInfos, out indexArray);
                dbReader.Close();
                dbReader.Dispose();
                if (ret == null)
                {
                    throw new Exception("ObjectData table select error.");
                }
            }

            return ret;
        }

        #endregion SELECT

        #endregion FeatureData Table

        #region ObjectGateData Table

        #region SELECT

        /// <summary>
        /// Reads gate rows for objName and gateName whose WellID is in wellIDs and whose TimePoint
        /// is in times. Both IN lists are built with the ObjectData column names and run against
        /// the gate table.
        /// </summary>
        public List<ObjectGateData> SelectGateMultiInTimeInWell(string objName, string gateName, int measurementID, List<int> wellIDs, List<int> times)
        {
            var whereCondition = new List<IColumnValue>()
            {
                ObjectData.CWellID.Name.ToSingleSelectCondition(wellIDs,wellIDs.GetType(), SelectColumnValue.ConditionEnum.IN),
                ObjectData.CTimePoint.Name.ToSingleSelectCondition(times,times.GetType(), SelectColumnValue.ConditionEnum.IN),
            };
            return GetObjectGateDataList(objName, gateName, CreateSelectWhere(whereCondition, ColumnConnectionEnum.AND));
        }
        /// <summary>
        /// Selects every column of the table named by ObjectGateData.Table_Name(objName, gate) and
        /// converts the rows with ObjectGateData.GetInstance. As with the other readers, a false
        /// select or a null result throws.
        /// </summary>
        private List<ObjectGateData> GetObjectGateDataList(string objName, string gate, string whereStr)
        {
            List<ObjectGateData> ret = null;

            var tableName = ObjectGateData.Table_Name(objName, gate);
            var colInfos = GetColumnInfo(tableName, false);
            var returnColumns = new List<string>();
            foreach (ColumnInfo item in colInfos)
            {
                returnColumns.Add(item.Name);
            }

            if (IsTransaction)
            {
                DataTable dataTable;
                bool dbRet = base.Select(tableName, out dataTable, returnColumns, whereStr, null);
                if (dbRet)
                {
                    ret = ObjectGateData.GetInstance(dataTable, colInfos);
                    dataTable.Dispose();
                }
                if (!dbRet || ret == null)
                {
                    throw new Exception("ObjectData table select error.");
                }
            }
            else
            {
                DbDataReader dbReader = base.Select(tableName, returnColumns, whereStr, null);
                ret = ObjectGateData.GetInstance(dbReader, colInfos);
                dbReader.Close();
                dbReader.Dispose();
                if (ret == null)
                {
                    throw new Exception("ObjectData table select error.");
                }
            }

            return ret;
        }
        #endregion SELECT

        #endregion ObjectGateData Table

        #region ObjectTrackingData Table

        #region INSERT
        /// <summary>
        /// Inserts each tracking row, one Insert call per item, into
        /// ObjectTrackingData.Table_Name(targetNodeName). The first exception stops the loop and is
        /// stored in the result with Result set to false. Rows inserted before it are not removed
        /// by this method. ReturnTime is set on success and on failure alike.
        /// </summary>
        public ResultObj InsertTrackingObject(string targetNodeName, IEnumerable<ObjectTrackingData> trackingDatas)
        {
            ResultObj ret = new ResultObj() { Result = true };
            try
            {
                foreach (var item in trackingDatas)
                {
                    base.Insert(ObjectTrackingData.Table_Name(targetNodeName), item.GetColumnValue());
                }
            }
            catch (Exception e)
            {
                ret.Result = false;
                ret.Exception = e;
            }
            ret.ReturnTime = DateTimeOffset.Now;
            return ret;
        }

        #endregion INSERT

        #region SELECT

        #region Multi

        /// <summary>
        /// Reads tracking rows whose WellID is in wellIDs. measurementID adds no condition to the
        /// query.
        /// </summary>
        public List<ObjectTrackingData> SelectTrackingObjectMultiInWell(string objName, int measurementID, List<int> wellIDs)
        {
            var whereCondition = new List<IColumnValue>()
            {
                ObjectData.CWellID.Name.ToSingleSelectCondition(wellIDs,wellIDs.GetType(), SelectColumnValue.ConditionEnum.IN)
            };

            return GetObjectTrackingDataList(objName, CreateSelectWhere(whereCondition, ColumnConnectionEnum.AND));
        }

        /// <summary>
        /// Reads tracking rows whose ID is in IDs. The condition uses the ObjectData ID column
        /// name.
        /// </summary>
        public List<ObjectTrackingData> SelectTrackingObjectMultiInId(string objName, List<long> IDs)
        {
            var whereCondition = new List<IColumnValue>()
            {
                ObjectData.CID.Name.ToSingleSelectCondition(IDs,IDs.GetType(), SelectColumnValue.ConditionEnum.IN)
            };

            return GetObjectTrackingDataList(objName, CreateSelectWhere(whereCondition, ColumnConnectionEnum.AND));
        }

        /// <summary>
        /// Reads the tracking rows of the well given by column, row and measurementID. The WellInfo
        /// relation is compared with the Equal condition, whereas the ObjectData reads use IN.
        /// </summary>
        public List<ObjectTrackingData> SelectTrackingObjectInWell(string objName, int measurementID, int column, int row)
        {
            var whereCondition = new List<IColumnValue>()
            {
                ObjectTrackingData.CWellID.Name.ToSingleSelectRelationCondition(new RelationCondition { TableName = "WellInfo", RelationColumn = WellInfo.CID.Name,
                    Conditions = new List<IColumnValue>()
                    {
                        WellInfo.CColumn.ToColumnValue(column),
                        WellInfo.CRow.ToColumnValue(row),
                        WellInfo.CMeasurementID.ToColumnValue(measurementID)
                    },
                    Connection = ColumnConnectionEnum.AND,
                }, ObjectTrackingData.CWellID.DataType, SelectColumnValue.ConditionEnum.Equal),
            };

            return GetObjectTrackingDataList(objName, CreateSelectWhere(whereCondition, ColumnConnectionEnum.AND));
        }

        #endregion Multi

        #endregion SELECT

        #endregion ObjectTrackingData Table
    }
}
