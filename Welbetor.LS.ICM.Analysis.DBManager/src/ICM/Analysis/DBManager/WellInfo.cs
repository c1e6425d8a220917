/*
 * Represents one well of a measurement, located by its column and row, and maps it to and from the
 * WellInfo database table. The static members describe that table as a physical schema, as table
 * metadata with the fixed ID 6, and as column metadata. The GetInstance overloads build instances
 * from a DataTable or a DbDataReader, and GetColumnValue turns an instance back into column values
 * for writing. Equality and hashing use only ID, MeasurementID, Column and Row. TimeSTAData
 * receives these instances through a dictionary keyed by well ID.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Reflection;
using System.Text;
using System.Data.Common;
using Welbetor.LS.ICM.Analysis.DBManager.Basic;

namespace Welbetor.LS.ICM.Analysis.DBManager
{
    /// <summary>
    /// 井戸情報
    /// </summary>
    public class WellInfo : IEquatable<WellInfo>
    {
        #region 定数
        /// <summary>
        /// テーブル名
        /// </summary>
        public const string Table_Name = "WellInfo";
        /// <summary>
        /// テーブルバージョン
        /// </summary>
        internal const string Table_Version = "1.0";
        /// <summary>
        /// テーブルID
        /// </summary>
        internal const int Table_ID = 6;

        /// <summary>
        /// ID
        /// </summary>
        internal static readonly ColumnDefine CID = new ColumnDefine("ID", typeof(int));
        /// <summary>
        /// MeasurementID
        /// </summary>
        internal static readonly ColumnDefine CMeasurementID = new ColumnDefine("MeasurementID", typeof(int));
        /// <summary>
        /// Column
        /// </summary>
        internal static readonly ColumnDefine CColumn = new ColumnDefine("Column", typeof(int));
        /// <summary>
        /// Row
        /// </summary>
        internal static readonly ColumnDefine CRow = new ColumnDefine("Row", typeof(int));
        /// <summary>
        /// Caption
        /// </summary>
        internal static readonly ColumnDefine CCaption = new ColumnDefine("Caption", typeof(string));
        /// <summary>
        /// ContainerID
        /// </summary>
        internal static readonly ColumnDefine CContainerID = new ColumnDefine("ContainerID", typeof(int));
        /// <summary>
        /// CellName
        /// </summary>
        internal static readonly ColumnDefine CCellName = new ColumnDefine("CellName", typeof(string));
        /// <summary>
        /// 備考
        /// </summary>
        internal static readonly ColumnDefine CDescription = new ColumnDefine("Description", typeof(string));
        #endregion

        /// <summary>
        /// Plain backing fields. GetHashCode, Equals and GetColumnValue read these fields directly
        /// rather than going through the properties.
        /// </summary>
        private int id;
        /// <summary>
        /// ID
        /// </summary>
        public int ID
        {
            get { return id; }
            set { id = value; }
        }

        private int measurementID;
        /// <summary>
        /// 測定ID
        /// </summary>
        public int MeasurementID
        {
            get { return measurementID; }
            set { measurementID = value; }
        }

        private int column;
        /// <summary>
        /// カラム
        /// </summary>
        public int Column
        {
            get { return column; }
            set { column = value; }
        }

        private int row;
        /// <summary>
        /// 行
        /// </summary>
        public int Row
        {
            get { return row; }
            set { row = value; }
        }

        /// <summary>
        /// GetColumnValue always writes Caption, even when it is null, unlike CellName and
        /// Description.
        /// </summary>
        private string caption;
        /// <summary>
        /// 名称
        /// </summary>
        public string Caption
        {
            get { return caption; }
            set { caption = value; }
        }

        private int containerID;
        /// <summary>
        /// 容器ID
        /// </summary>
        public int ContainerID
        {
            get { return containerID; }
            set { containerID = value; }
        }

        private string cellName;
        /// <summary>
        /// セル名
        /// </summary>
        public string CellName
        {
            get { return cellName; }
            set { cellName = value; }
        }

        private string description;
        /// <summary>
        /// 備考
        /// </summary>
        public string Description
        {
            get { return description; }
            set { description = value; }
        }

        /// <summary>
        /// <inheritdoc/>
        /// </summary>
        public override int GetHashCode()
        {
            // XOR of the four fields that Equals compares. Example: id 1, measurementID 1, column
            // 2, row 3 gives 1 ^ 1 ^ 2 ^ 3 = 1. Caption, ContainerID, CellName and Description
            // affect neither equality nor the hash. The fields are mutable, so changing one of the
            // four after the instance is used as a dictionary or set key changes its hash.
            return id.GetHashCode()
                ^ measurementID.GetHashCode()
                ^ column.GetHashCode()
                ^ row.GetHashCode()
                ;
        }

        /// <summary>
        /// <inheritdoc/>
        /// </summary>
        public override bool Equals(Object obj)
        {
            // The is test rejects null and other types before the cast.
            return (obj is WellInfo && this.Equals((WellInfo)obj));
        }

        /// <summary>
        /// <inheritdoc/>
        /// </summary>
        public bool Equals(WellInfo other)
        {
            // other must not be null: its fields are read directly, so a null argument throws
            // NullReferenceException.
            return id == other.id
                && measurementID == other.measurementID
                && column == other.column
                && row == other.row
                ;
        }

        internal static TableStructure GetTableStructure()
        {
            // Physical schema: an identity, auto-increment ID as the sole primary key, then the
            // remaining fixed columns, then two indexes.
            TableStructure table = new TableStructure { TableName = Table_Name };
            ColumnStructure cID = new ColumnStructure { ColumnName = CID.Name, ColumnType = CID.DBStructureType, IsAutoIncrement = true, IsIdentity = true, IsNullValue = false, IsPrimaryKey = true };
            table.PrimaryKeyList.Add(cID);
            table.ColumnDic.Add(CID.Name, cID);
            table.ColumnDic.Add(CMeasurementID.Name, new ColumnStructure() { ColumnName = CMeasurementID.Name, ColumnType = CMeasurementID.DBStructureType });
            table.ColumnDic.Add(CColumn.Name, new ColumnStructure() { ColumnName = CColumn.Name, ColumnType = CColumn.DBStructureType });
            table.ColumnDic.Add(CRow.Name, new ColumnStructure() { ColumnName = CRow.Name, ColumnType = CRow.DBStructureType });
            table.ColumnDic.Add(CCaption.Name, new ColumnStructure() { ColumnName = CCaption.Name, ColumnType = CCaption.DBStructureType });
            table.ColumnDic.Add(CContainerID.Name, new ColumnStructure() { ColumnName = CContainerID.Name, ColumnType = CContainerID.DBStructureType });
            // CellName and Description default to an empty string. The other columns get no
            // explicit default or nullability here.
            table.ColumnDic.Add(CCellName.Name, new ColumnStructure() { ColumnName = CCellName.Name, ColumnType = CCellName.DBStructureType, DefaultValue = "" });
            table.ColumnDic.Add(CDescription.Name, new ColumnStructure() { ColumnName = CDescription.Name, ColumnType = CDescription.DBStructureType, DefaultValue = "" });

            // One index covers MeasurementID alone, and a composite index covers Column, Row and
            // MeasurementID in that order.
            table.IndexList.Add(new IndexStructure("Index_WellInfo_Measurement", CMeasurementID.Name));
            table.IndexList.Add(new IndexStructure("Index_WellInfo_Well", CColumn.Name, CRow.Name, CMeasurementID.Name));
            return table;
        }

        internal static TableInfo GetTableInfo()
        {
            // Unlike TimeSTAData, this table carries a fixed ID and is registered as an info table
            // rather than a data table. Statistics calculation is turned off for both kinds.
            TableInfo info = new TableInfo()
            {
                ID = Table_ID,
                Name = Table_Name,
                SourceName = Table_Name,
                Caption = Table_Name,
                Version = Table_Version,
                OriginalType = EOriginalTableType.WellInfo,

                Type = ETableType.InfoTable,
                CalcStatisticsW = false,
                CalcStatisticsWT = false,
            };
            return info;
        }

        internal static List<ColumnInfo> GetColumnsInfo()
        {
            // All eight columns are tagged with Table_ID and the Fixed flag, and only ID is
            // primary. The same list drives the name-to-ordinal map in the DbDataReader overload
            // of GetInstance.
            List<ColumnInfo> ret = new List<ColumnInfo>()
            {
                new ColumnInfo()
                {
                    TableID = Table_ID,
                    Name = CID.Name,
                    Caption = CID.Caption,
                    Type = CID.DataType,
                    IsPrimary = true,
                    IsFeature = false,
                    DataFlags = EDataFlags.Fixed,
                },
                new ColumnInfo()
                {
                    TableID = Table_ID,
                    Name = CMeasurementID.Name,
                    Caption = CMeasurementID.Caption,
                    Type = CMeasurementID.DataType,
                    IsPrimary = false,
                    IsFeature = false,
                    DataFlags = EDataFlags.Fixed,
                },
                new ColumnInfo()
                {
                    TableID = Table_ID,
                    Name = CColumn.Name,
                    Caption = CColumn.Caption,
                    Type = CColumn.DataType,
                    IsPrimary = false,
                    IsFeature = false,
                    DataFlags = EDataFlags.Fixed,
                },
                new ColumnInfo()
                {
                    TableID = Table_ID,
                    Name = CRow.Name,
                    Caption = CRow.Caption,
                    Type = CRow.DataType,
                    IsPrimary = false,
                    IsFeature = false,
                    DataFlags = EDataFlags.Fixed,
                },
                new ColumnInfo()
                {
                    TableID = Table_ID,
                    Name = CCaption.Name,
                    Caption = CCaption.Caption,
                    Type = CCaption.DataType,
                    IsPrimary = false,
                    IsFeature = false,
                    DataFlags = EDataFlags.Fixed,
                },
                new ColumnInfo()
                {
                    TableID = Table_ID,
                    Name = CContainerID.Name,
                    Caption = CContainerID.Caption,
                    Type = CContainerID.DataType,
                    IsPrimary = false,
                    IsFeature = false,
                    DataFlags = EDataFlags.Fixed,
                },
                new ColumnInfo()
                {
                    TableID = Table_ID,
                    Name = CCellName.Name,
                    Caption = CCellName.Caption,
                    Type = CCellName.DataType,
                    IsPrimary = false,
                    IsFeature = false,
                    DataFlags = EDataFlags.Fixed,
                },
                new ColumnInfo()
                {
                    TableID = Table_ID,
                    Name = CDescription.Name,
                    Caption = CDescription.Caption,
                    Type = CDescription.DataType,
                    IsPrimary = false,
                    IsFeature = false,
                    DataFlags = EDataFlags.Fixed,
                },
            };

            return ret;
        }

        internal static List<WellInfo> GetInstance(DataTable table)
        {
            List<WellInfo> ret = new List<WellInfo>();
            // A null table yields an empty list.
            if (table == null)
            {
                return ret;
            }
            foreach (DataRow row in table.Rows)
            {
                // GetInstance(DataRow) returns null only for a null row, so every table row
                // becomes an instance.
                WellInfo v = GetInstance(row);
                if (v != null)
                {
                    ret.Add(v);
                }
            }
            return ret;
        }

        internal static WellInfo GetInstance(DataRow row)
        {
            if (row == null)
            {
                return null;
            }

            // Every column is read by name, so a missing column makes the DataRow indexer throw.
            // Integer columns must arrive as boxed long and are narrowed to int, and string
            // columns are cast directly. A DBNull in any column therefore throws
            // InvalidCastException.
            WellInfo v = new WellInfo()
            {
                ID = (int)(long)row[CID.Name],
                MeasurementID = (int)(long)row[CMeasurementID.Name],
                Column = (int)(long)row[CColumn.Name],
                Row = (int)(long)row[CRow.Name],
                Caption = (string)row[CCaption.Name],
                ContainerID = (int)(long)row[CContainerID.Name],
                CellName = (string)row[CCellName.Name],
                Description = (string)row[CDescription.Name],
            };
            return v;
        }

        internal static List<WellInfo> GetInstance(DbDataReader reader)
        {
            List<WellInfo> ret = new List<WellInfo>();
            if (reader == null)
            {
                return ret;
            }

            // Maps each column name from GetColumnsInfo to its ordinal in the reader.
            var columnToIndexDic = ColumnInfo.GetColumnToIndexDic(reader, GetColumnsInfo());
            
            while (reader.Read())
            {
                // GetValues fills at most values.Length fields starting at ordinal 0, so every
                // mapped ordinal must be below the map's Count.
                object[] values = new object[columnToIndexDic.Count];
                reader.GetValues(values);

                WellInfo v = GetInstance(values, columnToIndexDic);
                if (v != null)
                {
                    ret.Add(v);
                }
            }
            return ret;
        }

        internal static WellInfo GetInstance(object[] values, Dictionary<string, int> columnToIndexDic)
        {
            if (values == null)
            {
                return null;
            }
            
            // Each of the eight names must be in columnToIndexDic, or the lookup throws
            // KeyNotFoundException. The casts follow the same rules as the DataRow overload.
            WellInfo v = new WellInfo()
            {
                ID = (int)(long)values[columnToIndexDic[CID.Name]],
                MeasurementID = (int)(long)values[columnToIndexDic[CMeasurementID.Name]],
                Column = (int)(long)values[columnToIndexDic[CColumn.Name]],
                Row = (int)(long)values[columnToIndexDic[CRow.Name]],
                Caption = (string)values[columnToIndexDic[CCaption.Name]],
                ContainerID = (int)(long)values[columnToIndexDic[CContainerID.Name]],
                CellName = (string)values[columnToIndexDic[CCellName.Name]],
                Description = (string)values[columnToIndexDic[CDescription.Name]],
            };
            return v;
        }

        internal List<IColumnValue> GetColumnValue()
        {
            List<IColumnValue> list = new List<IColumnValue>();
            // ID is added only when it is positive, so a new instance with the default ID 0 leaves
            // the column out. The table declares ID as auto-increment.
            if (ID > 0)
            {
                list.Add(CID.ToColumnValue(id));
            }
            list.Add(CMeasurementID.ToColumnValue(measurementID));
            list.Add(CColumn.ToColumnValue(column));
            list.Add(CRow.ToColumnValue(row));
            // Caption is added even when it is null.
            list.Add(CCaption.ToColumnValue(caption));
            list.Add(CContainerID.ToColumnValue(containerID));
            // A null CellName or Description is omitted rather than written as null. The table
            // gives both an empty-string default.
            if (cellName != null)
            {
                list.Add(CCellName.ToColumnValue(cellName));
            }
            if (description != null)
            {
                list.Add(CDescription.ToColumnValue(description));
            }
            return list;
        }

        /// <summary>
        /// <inheritdoc/>
        /// </summary>
        public override string ToString()
        {
            // Lists the public properties as Name=value pairs followed by the type's full name,
            // and null strings print as nothing after the equals sign. GetType returns the runtime
            // type, so a derived class would also list its own public properties.
            Type type = GetType();
            StringBuilder sb = new StringBuilder();
            foreach (PropertyInfo p in type.GetProperties(BindingFlags.Instance | BindingFlags.Public))
            {
                if (p.CanRead)
                {
                    sb.Append(p.Name + "=" + p.GetValue(this)?.ToString() + ", ");
                }
            }
            sb.Append(type.FullName);
            return sb.ToString();
        }
    }
}
