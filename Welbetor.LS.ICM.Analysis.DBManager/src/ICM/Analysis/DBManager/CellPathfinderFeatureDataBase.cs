/*
 * Reads a SQLite feature database through the FeatureDataBase select helpers. It covers the table
 * catalogue, wells, per-object feature rows with optional gating, link data and score merges,
 * time-series rows and the stored analysis protocol. Each query builds IColumnValue conditions,
 * turns them into a WHERE string with CreateSelectWhere, and runs Select into either a DataTable
 * or a DbDataReader. Rows read by the PFAnalysis.DBManager model classes are converted into this
 * namespace's TableInfo and WellInfo types. Object and time-series tables are found by joining the
 * object name to a fixed suffix, so callers must pass the stored prefix exactly. Failed selects
 * mostly raise a plain Exception, while a missing single row usually yields null, -1 or an empty
 * list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Data.SQLite;
using System.Data.Common;
using Welbetor.LS.PFAnalysis.Model;
using Welbetor.LS.PFAnalysis.DBManager;
using System.Xml.Linq;
using Welbetor.LS.ICM.Analysis.DBManager.Basic;

namespace Welbetor.LS.ICM.Analysis.DBManager
{
    /// <summary>
    /// Inherits the generic select and column-info helpers and overrides the catalogue and well
    /// lookups so they read through the PFAnalysis.DBManager row types.
    /// </summary>
    class CellPathfinderFeatureDataBase : FeatureDataBase
    {
        public XElement GetAnalysisProtocolXElement(string protocolColumn)
        {
            // The protocol name is both the value compared with the DBInfo Name column and the
            // source of the condition's type (string).
            SelectColumnValue colProtocol = new SelectColumnValue(DBInfo.CName.Name, protocolColumn, protocolColumn.GetType());

            string whereStr = CreateSelectWhere(colProtocol);
            DataTable table;
            bool ret = Select("DBInfo", out table, null, whereStr);
            XElement element = null;
            // Unlike GetAnalysisProtocolStr, this takes the first row even when several rows share
            // the name. XElement.Parse throws if the stored Value text is not well-formed XML.
            if (ret && table.Rows.Count > 0)
            {
                element = XElement.Parse((string)table.Rows[0][DBInfo.CValue.Name]);
                table.Dispose();
            }
            // A failed select or a name with no row both end in the same exception, so callers
            // cannot tell the two apart.
            if (ret && element != null) return element;
            throw new Exception("DBInfo table select error (Anslysis Protocol).");
        }

        #region TableInfo
        /// <summary>
        /// TableInfoテーブルから情報取得
        /// </summary>
        public override List<TableInfo> GetTableInfo()
        {
            // Every column the PFAnalysis TableInfo model knows is requested by name, so the
            // reader has all the fields that GetInstance reads.
            List<PFAnalysis.DBManager.ColumnInfo> colInfoList = PFAnalysis.DBManager.TableInfo.GetColumnsInfo();
            List<string> columnList = new List<string>();
            foreach (PFAnalysis.DBManager.ColumnInfo column in colInfoList)
            {
                columnList.Add(column.Name);
            }
            // A null WHERE string is passed here, meaning no filter, so the whole catalogue is
            // returned.
            List<PFAnalysis.DBManager.TableInfo> list = GetTableInfoList(columnList, null);
            return ConvertTableInfo(list);
        }
        internal override List<TableInfo> GetTableInfo(EOriginalTableType type)
        {
            // The enum is compared by its name string, so the stored OriginalType text must equal
            // the member name exactly.
            ColumnValue colType = TableInfo.COriginalType.ToColumnValue(type.ToString());

            List<PFAnalysis.DBManager.ColumnInfo> colInfoList = PFAnalysis.DBManager.TableInfo.GetColumnsInfo();
            List<string> columnList = new List<string>();
            foreach (PFAnalysis.DBManager.ColumnInfo column in colInfoList)
            {
                columnList.Add(column.Name);
            }
            List<PFAnalysis.DBManager.TableInfo> list = GetTableInfoList(columnList, CreateSelectWhere(colType));
            return ConvertTableInfo(list);
        }

        internal override TableInfo GetTableInfo(int id)
        {
            ColumnValue colId = TableInfo.CID.ToColumnValue(id);

            DataTable table;
            bool ret = Select("TableInfo", out table, null, CreateSelectWhere(colId));
            PFAnalysis.DBManager.TableInfo info = null;
            // Zero rows and duplicate IDs both leave info null, and ConvertTableInfo then returns
            // null rather than throwing. Only a failed select throws.
            if (ret && table.Rows.Count == 1)
            {
                info = PFAnalysis.DBManager.TableInfo.GetInstance(table.Rows[0]);
            }
            if (!ret) throw new Exception("TableInfo table select error.");
            if (table != null) table.Dispose();
            return ConvertTableInfo(info);
        }

        private List<PFAnalysis.DBManager.TableInfo> GetTableInfoList(List<string> columnList, string whereStr)
        {
            // This is a reader-based select. The reader is closed right after GetInstance has read
            // it, so the returned list holds no open cursor.
            DbDataReader reader = Select("TableInfo", columnList, whereStr);
            List<PFAnalysis.DBManager.TableInfo> list = PFAnalysis.DBManager.TableInfo.GetInstance(reader);
            reader.Close();
            reader.Dispose();
            // A null list from GetInstance is the only failure signal on this path, because this
            // Select overload returns no success flag.
            if (list == null) throw new Exception("TableInfo table select error.");
            return list;
        }

        private List<TableInfo> ConvertTableInfo(List<PFAnalysis.DBManager.TableInfo> list)
        {
            // Null is passed through, so the list and single-item converters can be chained on a
            // failed or empty lookup.
            if (list == null) return null;

            List<TableInfo> retList = new List<TableInfo>();
            foreach (PFAnalysis.DBManager.TableInfo info in list)
            {
                retList.Add(ConvertTableInfo(info));
            }
            return retList;
        }

        private TableInfo ConvertTableInfo(PFAnalysis.DBManager.TableInfo info)
        {
            if (info == null) return null;

            // Both enums are converted by member name through Enum.Parse. A name present in the
            // model enum but missing here makes Enum.Parse throw ArgumentException. For example,
            // OriginalType ObjectGateScoreData maps only if EOriginalTableType has a member with
            // that exact name.
            return new TableInfo()
            {
                ID = info.ID,
                Name = info.Name,
                SourceName = info.SourceName,
                Caption = info.Caption,
                OriginalType = (EOriginalTableType)Enum.Parse(typeof(EOriginalTableType), info.OriginalType.ToString()),
                Version = info.Version,
                Type = (ETableType)Enum.Parse(typeof(ETableType), info.Type.ToString()),
                Description = info.Description
            };
        }
        #endregion

        #region WellInfo
        public override WellInfo GetWellInfo(int measurementID, int column, int row)
        {
            DataTable table = GetWellInfo(measurementID, column, row, null);
            PFAnalysis.DBManager.WellInfo info = null;
            // The well is matched on column, row and measurement. A missing well or several
            // matching rows give null, and only a null table, which the helper uses for a failed
            // select, throws.
            if (table != null && table.Rows.Count == 1)
            {
                info = PFAnalysis.DBManager.WellInfo.GetInstance(table.Rows[0]);
            }
            if (table == null) throw new Exception("WellInfo table select error.");
            table.Dispose();
            return ConvertWellInfo(info);
        }
        public override int GetWellID(int measurementID, int column, int row)
        {
            // Only the ID column is requested, so the row is never converted to a full WellInfo.
            DataTable table = GetWellInfo(measurementID, column, row, new List<string>() { PFAnalysis.DBManager.WellInfo.CID.Name });
            int id = -1;
            if (table != null && table.Rows.Count == 1)
            {
                // SQLite hands integer columns back boxed as Int64. The value must be unboxed as
                // Int64 before it is narrowed to int, because unboxing straight to int would throw
                // InvalidCastException.
                id = (int)(Int64)table.Rows[0][PFAnalysis.DBManager.WellInfo.CID.Name];
            }
            if (table == null) throw new Exception("WellInfo table select error.");
            table.Dispose();
            // A return of -1 means no single matching well. With, say, column 3, row 2 and
            // measurement 1 matching nothing, the caller gets -1, not an exception.
            return id;
        }

        /// <summary>
        /// This helper is shared by GetWellInfo and GetWellID. Callers pass null for selectList
        /// where the whole row is converted, or a single column name for the ID-only lookup.
        /// </summary>
        private DataTable GetWellInfo(int measurementID, int column, int row, List<string> selectList)
        {
            List<IColumnValue> columnValues = new List<IColumnValue>()
            {
                WellInfo.CColumn.ToColumnValue(column),
                WellInfo.CRow.ToColumnValue(row),
                WellInfo.CMeasurementID.ToColumnValue(measurementID)
            };

            DataTable table;
            // The bool result of Select is ignored, so callers detect failure only by checking the
            // returned table for null.
            Select("WellInfo", out table, selectList, CreateSelectWhere(columnValues));
            return table;
        }

        public override WellInfo GetWellInfo(int id)
        {
            List<IColumnValue> columnValues = new List<IColumnValue>()
            {
                WellInfo.CID.ToColumnValue(id)
            };

            DataTable table;
            Select("WellInfo", out table, null, CreateSelectWhere(columnValues));
            PFAnalysis.DBManager.WellInfo info = null;
            // Same rule as the coordinate lookup: exactly one row with the ID gives a WellInfo,
            // otherwise null.
            if (table != null && table.Rows.Count == 1)
            {
                info = PFAnalysis.DBManager.WellInfo.GetInstance(table.Rows[0]);
            }
            if (table == null) throw new Exception("WellInfo table select error.");
            table.Dispose();
            return ConvertWellInfo(info);
        }
        public override List<WellInfo> GetWellInfoList(int measurementID)
        {
            List<IColumnValue> columnValues = new List<IColumnValue>()
            {
                WellInfo.CMeasurementID.ToColumnValue(measurementID)
            };

            List<PFAnalysis.DBManager.ColumnInfo> colInfoList = PFAnalysis.DBManager.WellInfo.GetColumnsInfo();
            List<string> columnList = new List<string>();
            foreach (PFAnalysis.DBManager.ColumnInfo column in colInfoList)
            {
                columnList.Add(column.Name);
            }
            List<PFAnalysis.DBManager.WellInfo> list = GetWellInfoList(columnList, CreateSelectWhere(columnValues));
            return ConvertWellInfo(list);
        }

        private List<PFAnalysis.DBManager.WellInfo> GetWellInfoList(List<string> columnList, string whereStr)
        {
            // This is the only reader select in the file that passes the ID column as an extra
            // list argument, alongside the measurement filter.
            DbDataReader reader = Select("WellInfo", columnList, whereStr, new List<string>() { PFAnalysis.DBManager.WellInfo.CID.Name });
            List<PFAnalysis.DBManager.WellInfo> list = PFAnalysis.DBManager.WellInfo.GetInstance(reader);
            reader.Close();
            reader.Dispose();
            // An empty result is a valid empty list. Only a null list from GetInstance throws.
            if (list == null) throw new Exception("WellInfo table select error.");
            return list;
        }

        private List<WellInfo> ConvertWellInfo(List<PFAnalysis.DBManager.WellInfo> list)
        {
            if (list == null) return null;

            List<WellInfo> retList = new List<WellInfo>();
            foreach (PFAnalysis.DBManager.WellInfo info in list)
            {
                retList.Add(ConvertWellInfo(info));
            }
            return retList;
        }


        private WellInfo ConvertWellInfo(PFAnalysis.DBManager.WellInfo info)
        {
            if (info == null) return null;

            return new WellInfo()
            {
                ID = info.ID,
                MeasurementID = info.MeasurementID,
                Column = info.Column,
                Row = info.Row,
                Caption = info.Caption,
                ContainerID = info.ContainerID,
                Description = info.Description
            };
        }
        #endregion

        #region ObjectData
        public ObjectData SelectObject(string objName, string gateName, long id, bool getLink)
        {
            // The object name prefixes the table, so object name "A" reads table "AObjectData".
            string tableName = objName + "ObjectData";
            //Column
            List<IColumnValue> columnValues = new List<IColumnValue>();
            columnValues.Add(ObjectData.CID.ToColumnValue(id));

            DataTable table;
            Select(tableName, out table, null, CreateSelectWhere(columnValues));
            ObjectData? objData = null;
            // Zero or several rows with this ID give ObjectData.NullObjectData rather than an
            // exception; only a failed select throws.
            if (table != null && table.Rows.Count == 1)
            {
                // Column infos for the table are fetched from the database, so ObjectData rows
                // carry whatever feature columns that table defines.
                objData = ObjectData.GetInstance(table.Rows[0], GetColumnInfo(tableName, false));
                table.Dispose();
                if (getLink && objData != null)
                {
                    // SetLinkData works on lists, so the single object is wrapped in a one-element
                    // list before its link rows are appended.
                    List<ObjectData> list = new List<ObjectData>() { (ObjectData)objData };
                    SetLinkData(objName, ref list);
                }
            }
            // Only a null table, which marks a failed select, reaches the throw, because objData
            // can be set only when the table was non-null.
            if (table == null && objData == null) throw new Exception("ObjectData table select error.");
            if (table != null) table.Dispose();
            return objData ?? ObjectData.NullObjectData;
        }
        public List<ObjectData> SelectObjectInWell(string objName, string gateName, int measurementID, int column, int row, int? timepoint, int? z, bool getLink)
        {
            // A well-wide query passes neither an area nor a field, so objects from every area and
            // field of the well are returned.
            return SelectObject_Main(objName, gateName, measurementID, column, row, null, null, timepoint, z, getLink);
        }

        public List<ObjectData> SelectObjectInArea(string objName, string gateName, int measurementID, int column, int row, int area, int? timepoint, int? z, bool getLink)
        {
            return SelectObject_Main(objName, gateName, measurementID, column, row, area, null, timepoint, z, getLink);
        }

        public List<ObjectData> SelectObjectInField(string objName, string gateName, int measurementID, int column, int row, int field, int? timepoint, int? z, bool getLink)
        {
            return SelectObject_Main(objName, gateName, measurementID, column, row, null, field, timepoint, z, getLink);
        }

        private List<ObjectData> SelectObject_Main(string objName, string gateName, int measurementID, int column, int row,
            int? area, int? field, int? timepoint, int? z, bool getLink)
        {
            List<IColumnValue> columnValues = new List<IColumnValue>();

            // Objects store a WellID rather than coordinates. The condition becomes a WellID IN
            // subquery over WellInfo rows that match column, row and measurement all together
            // (AND).
            columnValues.Add(new SelectColumnValue(ObjectData.CWellID.Name,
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
                    Connection = BasicSQLite.ColumnConnectionEnum.AND
                }, ObjectData.CWellID.DataType, SelectColumnValue.ConditionEnum.IN));

            // Each optional filter is added only when it has a value, so a null timepoint or z
            // returns objects across all timepoints or z-planes.
            if(area.HasValue) columnValues.Add(ObjectData.CAreaIndex.ToColumnValue(area));
            if (field.HasValue) columnValues.Add(ObjectData.CFieldIndex.ToColumnValue(field));
            if (timepoint.HasValue) columnValues.Add(ObjectData.CTimePoint.ToColumnValue(timepoint));
            if (z.HasValue) columnValues.Add(ObjectData.CZIndex.ToColumnValue(z));
            bool ret = true;

            // A null or empty gate name skips gating completely. Any other name limits the result
            // to the object IDs found in that gate's table.
            if (gateName != null && gateName != "")
            {
                //ゲーティング対象ID
                List<long> IDs = GetGatingID(objName, gateName, measurementID, column, row, timepoint);
                //ゲーティング対象IDのIN文
                ret = IDs != null && IDs.Count > 0;
                if (ret)
                {
                    SelectColumnValue colGateID = new SelectColumnValue(ObjectData.CID.Name, IDs, IDs.GetType(), SelectColumnValue.ConditionEnum.IN);
                    columnValues.Add(colGateID);
                }
            }

            // When the gate admits no objects, an empty list is returned without querying, because
            // an IN condition with no IDs cannot match any row.
            if (!ret) return new List<ObjectData>();

            return GetObjectDataList(objName, CreateSelectWhere(columnValues), getLink);
        }

        private List<ObjectData> GetObjectDataList(string objName, string whereStr, bool getLink)
        {
            List<ObjectData> list = GetObjectDataListBase(objName, whereStr, getLink);
            // An empty list is returned before the score lookup, so no catalogue or score queries
            // run for zero objects.
            if (list.Count == 0) return list;

            //Score追加
            Dictionary<long, Dictionary<string, object>> scoreDic = new Dictionary<long, Dictionary<string, object>>();
            foreach (ObjectData data in list)
            {
                // Dictionary.Add throws ArgumentException if two rows share an object ID, so IDs
                // must be unique within the result.
                scoreDic.Add(data.ID, data.DataDic);
            }
            //スコアデータ（ObjectScoreDataAtropaに対応したObject.)
            SelectObjectGateScoreMultiInIdAndMergeObjectData(objName, scoreDic.Keys.ToList(), scoreDic);
            return list;
        }

        private List<ObjectData> GetObjectDataListBase(string objName, string whereStr, bool getLink)
        {
            string tableName = objName + "ObjectData";
            // The column list comes from the database's own column metadata for this table.
            // Feature columns therefore differ from one object table to another.
            List<ColumnInfo> colInfoList = GetColumnInfo(tableName, false);
            List<string> columnList = new List<string>();
            foreach (ColumnInfo column in colInfoList)
            {
                columnList.Add(column.Name);
            }
            DbDataReader reader = Select(tableName, columnList, whereStr);

            List<ObjectData> list = ObjectData.GetInstance(reader, colInfoList);
            reader.Close();
            reader.Dispose();

            // This throw runs before linking, so SetLinkData never receives a null list.
            if (list == null) throw new Exception("ObjectData table select error.");

            if (getLink && list != null) 
            {
                SetLinkData(objName, ref list);
            }
            return list;
        }
        private void SetLinkData(string objectName, ref List<ObjectData> dataList)
        {
            // An empty list returns here before the catalogue is read, which also keeps the IN
            // condition below from being built with no IDs.
            if (dataList.Count == 0) return;
            //テーブル存在チェック
            string tableName = objectName + "LinkData";
            bool exist = false;
            // Whether a link table exists is decided by scanning the full TableInfo catalogue for
            // an exact, case-sensitive name match. A missing table is not an error, and the
            // objects are simply left without link data.
            List<TableInfo> listTable = GetTableInfo();
            foreach (TableInfo info in listTable)
            {
                if (info.Name == tableName)
                {
                    exist = true;
                    break;
                }
            }
            if (!exist) return;

            List<ColumnInfo> colInfoList = GetColumnInfo(tableName, false);
            List<string> columnList = new List<string>();
            foreach (ColumnInfo column in colInfoList)
            {
                columnList.Add(column.Name);
            }

            List<long> IDs = new List<long>();
            foreach (ObjectData data in dataList)
            {
                IDs.Add(data.ID);
            }
            // Link rows are matched to objects by ID, in one query for the whole batch rather than
            // one query per object.
            SelectColumnValue colLinkID = new SelectColumnValue(ObjectLinkData.CID.Name, IDs, IDs.GetType(), SelectColumnValue.ConditionEnum.IN);

            DataTable table;
            bool ret = Select(tableName, out table, columnList, CreateSelectWhere(colLinkID));
            if (ret)
            {
                // AppendLinkData receives the list by ref and is given the selected rows together
                // with the link table's column infos.
                ObjectLinkData.AppendLinkData(table, colInfoList, ref dataList);
                table.Dispose();
            }
            if (!ret) throw new Exception("ObjectLinkData table select error.");
        }

        private List<long> GetGatingID(string objName, string gateName, int measurementID, int column, int row, int? timepoint)
        {
            //Column
            List<IColumnValue> columnValues = new List<IColumnValue>();

            // The well is resolved through the same WellInfo subquery used for object selection,
            // because gate rows also store only a WellID.
            columnValues.Add(new SelectColumnValue(PFAnalysis.DBManager.ObjectGateData.CWellID.Name,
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
                    Connection = BasicSQLite.ColumnConnectionEnum.AND
                }, PFAnalysis.DBManager.ObjectGateData.CWellID.DataType, SelectColumnValue.ConditionEnum.IN));

            // Without a timepoint, gate membership from every timepoint of the well is collected.
            if (timepoint.HasValue) columnValues.Add(new ColumnValue(PFAnalysis.DBManager.ObjectGateData.CTimePoint.Name, timepoint, PFAnalysis.DBManager.ObjectGateData.CTimePoint.DataType));

            //データ取得
            string gatingTableName = objName + gateName + "ObjectGateData";
            DataTable table;
            bool ret = Select(gatingTableName, out table, new List<string>() { PFAnalysis.DBManager.ObjectGateData.CObjectID.Name }, CreateSelectWhere(columnValues));

            List<long> list = new List<long>();
            if (ret && table != null && table.Rows.Count > 0)
            {
                foreach (DataRow dataRow in table.Rows)
                {
                    // ObjectID is unboxed as long, which matches the Int64 values SQLite returns
                    // for integer columns.
                    list.Add((long)dataRow[PFAnalysis.DBManager.ObjectGateData.CObjectID.Name]);
                }
            }
            // A gate table that cannot be selected, for example one that does not exist, throws
            // with the composed table name. An empty but valid gate returns an empty list.
            if (table == null) throw new Exception(gatingTableName + " select error.");
            table.Dispose();

            return list;
        }
        /// <summary>
        /// Object・IDに紐づくObjectScoreDataを取得し、ObjectDataにマージする(IN)
        /// </summary>
        private void SelectObjectGateScoreMultiInIdAndMergeObjectData(string objName, List<long> IDs, Dictionary<long, Dictionary<string, object>> objectDataDic)
        {
            // Score tables are found through the catalogue entries whose OriginalType is
            // ObjectGateScoreData. With no such entries, the method returns quietly and the
            // objects keep only their own features.
            List<TableInfo> infoList = GetTableInfo(EOriginalTableType.ObjectGateScoreData);
            if (infoList == null || infoList.Count == 0) return;//テーブルなし

            //スコアテーブル取得
            var query = from item in infoList
                        where item.SourceName == objName
                        select item;

            if (query == null || query.Count() == 0) return;//テーブルなし

            List<IColumnValue> columnValues = new List<IColumnValue>();
            //IN
            columnValues.Add(new SelectColumnValue(PFAnalysis.DBManager.ObjectGateScoreData.CID.Name, (List<long>)IDs, IDs.GetType(), SelectColumnValue.ConditionEnum.IN));
            // The matching catalogue entries only confirm that a table exists. The table actually
            // read is always the object name plus "ObjectGateScoreData".
            GetObjectScoreDataAndMergeObjectData(objName, CreateSelectWhere(columnValues), objectDataDic);
        }

        private void GetObjectScoreDataAndMergeObjectData(string objName, string whereStr, Dictionary<long, Dictionary<string, object>> objectDataDic)
        {
            string tableName = objName + "ObjectGateScoreData";

            List<ColumnInfo> colInfoList = GetColumnInfo(tableName, false);
            List<string> columnList = new List<string>();
            foreach (ColumnInfo column in colInfoList)
            {
                columnList.Add(column.Name);
            }

            // One reader serves the whole ID batch, and the merge consumes it before it is closed.
            DbDataReader reader = Select(tableName, columnList, whereStr);

            // The merge takes the score table's columns as the feature DB's own column infos; it
            // reads their name, type and feature flag.
            List<PFAnalysis.DBManager.ColumnInfo> scoreColumnList = colInfoList.Select(col => new PFAnalysis.DBManager.ColumnInfo() { ID = col.ID, TableID = col.TableID, Name = col.Name, Type = col.Type, IsFeature = col.IsFeature }).ToList();
            PFAnalysis.DBManager.ObjectGateScoreData.GetAndMergeInstance(reader, scoreColumnList, objectDataDic);
            reader.Close();
            reader.Dispose();
        }
        #endregion

        #region TimeSTAData
        public List<TimeSTAData> SelectTimeSTAData(string tableName, int measurementID, int column, int row)
        {
            // This throws if the WellInfo select fails, but returns an empty list when the
            // coordinates match no well or more than one.
            WellInfo info = GetWellInfo(measurementID, column, row);
            if (info == null) return new List<TimeSTAData>();
            List<IColumnValue> columnValues = new List<IColumnValue>();
            columnValues.Add(TimeSTAData.CWellID.ToColumnValue(info.ID));

            List<ColumnInfo> colInfoList = GetColumnInfo(tableName, false);

            // The one-entry dictionary hands the conversion the well that the filter was built
            // from.
            return GetTimeSTADataList(tableName, colInfoList, CreateSelectWhere(columnValues), 
                new Dictionary<int, WellInfo>() { { info.ID, info } });
        }
        public List<TimeSTAData> SelectTimeSTAData(string tableName, int measurementID, int timepoint)
        {
            //測定IDに対応した座標情報(WellInfo)全取得
            Dictionary<int, WellInfo> dic = new Dictionary<int, WellInfo>();
            // Dictionary.Add throws if the measurement lists the same well ID twice.
            foreach (WellInfo info in GetWellInfoList(measurementID))
            {
                dic.Add(info.ID, info);
            }
            // With no wells, the method returns early, so the WellID IN condition below is never
            // built with an empty list.
            if (dic.Count == 0) return new List<TimeSTAData>();
            
            List<int> wellIDs = dic.Keys.ToList();
            List<IColumnValue> columnValues = new List<IColumnValue>();
            // All wells of the measurement are selected at the single timepoint. For example,
            // wells with IDs 4, 5 and 6 at timepoint 2 give WellID IN (4, 5, 6) combined with
            // TimePoint = 2.
            columnValues.Add(new SelectColumnValue(TimeSTAData.CWellID.Name, wellIDs, wellIDs.GetType(), SelectColumnValue.ConditionEnum.IN));
            columnValues.Add(TimeSTAData.CTimePoint.ToColumnValue(timepoint));
            List<ColumnInfo> colInfoList = GetColumnInfo(tableName, false);

            return GetTimeSTADataList(tableName, colInfoList, CreateSelectWhere(columnValues), dic);
        }

        public List<TimeSTAData> SelectTimeSTAData(string tableName, int measurementID, int column, int row, int timepoint)
        {
            WellInfo info = GetWellInfo(measurementID, column, row);
            if (info == null) return new List<TimeSTAData>();

            List<IColumnValue> columnValues = new List<IColumnValue>();//列と行で特定
            columnValues.Add(TimeSTAData.CWellID.ToColumnValue(info.ID));
            columnValues.Add(TimeSTAData.CTimePoint.ToColumnValue(timepoint));
            List<ColumnInfo> colInfoList = GetColumnInfo(tableName, false);
            return GetTimeSTADataList(tableName, colInfoList, CreateSelectWhere(columnValues),
                new Dictionary<int, WellInfo>() { { info.ID, info } });
        }


        private List<TimeSTAData> GetTimeSTADataList(string tableName, List<ColumnInfo> columnList, string whereStr, Dictionary<int, WellInfo> wellInfoDic)
        {
            List<string> columns = new List<string>();
            foreach (ColumnInfo column in columnList)
            {
                columns.Add(column.Name);
            }
            DbDataReader reader = Select(tableName, columns, whereStr);

            // The column infos drive how each row is read, and the dictionary supplies the
            // WellInfo objects for the wells the filter covered.
            List<TimeSTAData> list = TimeSTAData.GetInstance(reader, columnList, wellInfoDic);
            reader.Close();
            reader.Dispose();

            // As in the other reader paths, only a null list throws, and zero rows come back as an
            // empty list.
            if (list == null) throw new Exception("TimeSTAData table select error.");

            return list;
        }
        #endregion

        #region AnalysisProtocol
        public string GetAnalysisProtocolStr()
        {
            // The protocol is looked up under the fixed name "AnalysisProtocol" in the DBInfo Name
            // column.
            ColumnValue colName = DBInfo.CName.ToColumnValue("AnalysisProtocol");

            DataTable table;
            bool ret = Select("DBInfo", out table, null, CreateSelectWhere(colName));
            string retValue = null;
            // Exactly one row is required. No row or duplicate rows return null rather than the
            // raw text, while a failed select throws.
            if (ret && table.Rows.Count == 1)
            {
                retValue = (string)table.Rows[0][DBInfo.CValue.Name];
            }
            if (!ret)
            {
                throw new Exception("DBInfo table select error.");
            }
            if (table != null) table.Dispose();
            return retValue;
        }

        #endregion
    }
}
