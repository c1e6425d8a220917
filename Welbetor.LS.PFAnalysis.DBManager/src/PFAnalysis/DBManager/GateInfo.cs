/*
 * Maps one row of the GateInfo table to an object and back, and describes that table's schema and
 * column metadata. The static ColumnDefine fields are the single source of column names and types
 * for all the other members. GetTableStructure and GetTableInfo/GetColumnsInfo describe the table,
 * the GetInstance overloads build objects from a DataTable, a DataRow, a DbDataReader or a value
 * array, and GetColumnValue produces the values to write. Equality and hashing consider only ID
 * and ObjectGateTableName.
 */
using Welbetor.LS.Utility.SQLite;
using System;
using System.Collections.Generic;
using System.Data;
using System.Text;

namespace Welbetor.LS.PFAnalysis.DBManager
{
    public class GateInfo: IEquatable<GateInfo>
    {
        #region static member
        /// <summary>
        /// Every method below takes its column names from these definitions, so renaming or
        /// retyping one changes the schema, the metadata, the row mapping and the written values
        /// together; a new column must be added to each of those methods.
        /// </summary>
        internal static readonly ColumnDefine CID = new ColumnDefine("ID", typeof(int));
        internal static readonly ColumnDefine CObjectGateTableName = new ColumnDefine("ObjectGateTableName", typeof(string));
        internal static readonly ColumnDefine CTargetObjectTableName = new ColumnDefine("TargetObjectTableName", typeof(string));
        internal static readonly ColumnDefine CGateColumnName = new ColumnDefine("GateColumnName", typeof(string));
        internal static readonly ColumnDefine CObjectGateFeatureTableName = new ColumnDefine("ObjectGateFeatureTableName", typeof(string));
        internal static readonly ColumnDefine CObjectGateOrderTableName = new ColumnDefine("ObjectGateOrderTableName", typeof(string));
        internal static readonly ColumnDefine CGateParameterTableName = new ColumnDefine("GateParameterTableName", typeof(string));
        internal static readonly ColumnDefine CDescription = new ColumnDefine("Description", typeof(string));

        public const string Table_Name = "GateInfo";
        internal const string Table_Version = "1.0";
        /// <summary>
        /// Stamped as TableID on every ColumnInfo in GetColumnsInfo and used as the ID in
        /// GetTableInfo, which ties the column metadata to this table.
        /// </summary>
        internal const int Table_ID = 8;
        #endregion
        #region member variables

        private int id;
        private string objectGateTableName;
        private string targetObjectTableName;
        private string gateColumnName;
        /// <summary>
        /// These four start as empty strings, while the three string fields above start as null, so
        /// a freshly constructed instance passes null for those three into GetColumnValue.
        /// </summary>
        private string objectGateFeatureTableName = "";
        private string objectGateOrderTableName = "";
        private string gateParameterTableName = "";
        private string description = "";

        #endregion
        #region properties

        public int ID
        {
            get { return id; }
            set { id = value; }
        }
        public string ObjectGateTableName
        {
            get { return objectGateTableName; }
            set { objectGateTableName = value; }
        }
        public string TargetObjectTableName
        {
            get { return targetObjectTableName; }
            set { targetObjectTableName = value; }
        }
        public string GateColumnName
        {
            get { return gateColumnName; }
            set { gateColumnName = value; }
        }
        public string ObjectGateFeatureTableName
        {
            get { return objectGateFeatureTableName; }
            set { objectGateFeatureTableName = value; }
        }
        public string ObjectGateOrderTableName
        {
            get { return objectGateOrderTableName; }
            set { objectGateOrderTableName = value; }
        }
        public string GateParameterTableName
        {
            get { return gateParameterTableName; }
            set { gateParameterTableName = value; }
        }
        public string Description
        {
            get { return description; }
            set { description = value; }
        }
        #endregion
        #region constructor

        public GateInfo()
        {
        }

        #endregion
        #region override

        /// <summary>
        /// Uses the same two fields as Equals, so equal instances always hash equally; a null table
        /// name hashes like "", e.g. ID 3 with null gives 3 ^ "".GetHashCode(), which collides with
        /// ID 3 and "" even though Equals treats those two as different.
        /// </summary>
        public override int GetHashCode()
        {
            return this.ID.GetHashCode() ^ (objectGateTableName != null ? objectGateTableName.GetHashCode() : "".GetHashCode());
        }
        public override bool Equals(object obj)
        {
            // A null or non-GateInfo argument fails the is test and returns false without reaching
            // the typed overload.
            return obj is GateInfo && Equals((GateInfo)obj);
        }
        public bool Equals(GateInfo other)
        {
            // Two instances are equal when ID and ObjectGateTableName match by value; every other
            // field is ignored, so records differing only in Description or target table compare
            // equal.
            return this.id == other.id && this.objectGateTableName == other.objectGateTableName;
        }
        #endregion
        #region ToString
        public override string ToString()
        {
            // GetType is used so a subclass's public properties are listed too; the result looks
            // like "ID=3, ObjectGateTableName=..., ...,
            // Welbetor.LS.PFAnalysis.DBManager.GateInfo", with property order as reflection
            // returns it, and a null value leaving nothing after "=".
            var type = this.GetType();
            var sb = new StringBuilder();
            var properties = type.GetProperties(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance);

            foreach (var pi in properties)
            {
                if (pi.CanRead)
                {
                    sb.Append(pi.Name + "=" + pi.GetValue(this) + ", ");
                }
            }
            sb.Append(type.FullName);

            return sb.ToString();
        }
        #endregion
        #region static method
        internal static TableStructure GetTableStructure()
        {
            var table = new TableStructure() { TableName = Table_Name };
            // ID is the only primary key, auto-incremented and non-null; it goes into both
            // PrimaryKeyList and ColumnDic, while the remaining columns set only name and type and
            // keep every other ColumnStructure setting at its default.
            var pk = new ColumnStructure() { ColumnName = GateInfo.CID.Name, ColumnType = GateInfo.CID.DBStructureType, IsAutoIncrement = true, IsIdentity = true, IsNullValue = false, IsPrimaryKey = true };
            table.PrimaryKeyList.Add(pk);
            table.ColumnDic.Add(CID.Name, pk);
            table.ColumnDic.Add(CObjectGateTableName.Name, new ColumnStructure { ColumnName = CObjectGateTableName.Name, ColumnType = CObjectGateTableName.DBStructureType, });
            table.ColumnDic.Add(CTargetObjectTableName.Name, new ColumnStructure { ColumnName = CTargetObjectTableName.Name, ColumnType = CTargetObjectTableName.DBStructureType, });
            table.ColumnDic.Add(CGateColumnName.Name, new ColumnStructure { ColumnName = CGateColumnName.Name, ColumnType = CGateColumnName.DBStructureType, });
            table.ColumnDic.Add(CObjectGateFeatureTableName.Name, new ColumnStructure { ColumnName = CObjectGateFeatureTableName.Name, ColumnType = CObjectGateFeatureTableName.DBStructureType, });
            table.ColumnDic.Add(CObjectGateOrderTableName.Name, new ColumnStructure { ColumnName = CObjectGateOrderTableName.Name, ColumnType = CObjectGateOrderTableName.DBStructureType, });
            table.ColumnDic.Add(CGateParameterTableName.Name, new ColumnStructure { ColumnName = CGateParameterTableName.Name, ColumnType = CGateParameterTableName.DBStructureType, });
            table.ColumnDic.Add(CDescription.Name, new ColumnStructure { ColumnName = CDescription.Name, ColumnType = CDescription.DBStructureType, });

            return table;
        }
        internal static TableInfo GetTableInfo()
        {
            // Name, SourceName and Caption all carry the same table name; only the ID, version and
            // the two type enums distinguish this entry.
            return new TableInfo
            {
                ID = Table_ID,
                Name = Table_Name,
                SourceName = Table_Name,
                Caption = Table_Name,
                Version = Table_Version,
                OriginalType = EOriginalTableType.GateInfo,
                Type = ETableType.InfoTable,
            };
        }
        /// <summary>
        /// One entry per column, in the same order as GetTableStructure; only ID is marked primary
        /// and none is a feature. The reader overload of GetInstance passes this list to build its
        /// column-to-index map.
        /// </summary>
        internal static List<ColumnInfo> GetColumnsInfo()
        {
            return new List<ColumnInfo>() {
                new ColumnInfo { TableID=Table_ID, Name=CID.Name, Caption = CID.Caption, Type = CID.DataType, IsPrimary = true, IsFeature = false, DataFlags = EDataFlags.Fixed },
                new ColumnInfo { TableID=Table_ID, Name=CObjectGateTableName.Name, Caption = CObjectGateTableName.Caption, Type = CObjectGateTableName.DataType, IsPrimary = false, IsFeature = false, DataFlags = EDataFlags.Fixed },
                new ColumnInfo { TableID=Table_ID, Name=CTargetObjectTableName.Name, Caption = CTargetObjectTableName.Caption, Type = CTargetObjectTableName.DataType, IsPrimary = false, IsFeature = false, DataFlags = EDataFlags.Fixed },
                new ColumnInfo { TableID=Table_ID, Name=CGateColumnName.Name, Caption = CGateColumnName.Caption, Type = CGateColumnName.DataType, IsPrimary = false, IsFeature = false, DataFlags = EDataFlags.Fixed },
                new ColumnInfo { TableID=Table_ID, Name=CObjectGateFeatureTableName.Name, Caption = CObjectGateFeatureTableName.Caption, Type = CObjectGateFeatureTableName.DataType, IsPrimary = false, IsFeature = false, DataFlags = EDataFlags.Fixed },
                new ColumnInfo { TableID=Table_ID, Name=CObjectGateOrderTableName.Name, Caption = CObjectGateOrderTableName.Caption, Type = CObjectGateOrderTableName.DataType, IsPrimary = false, IsFeature = false, DataFlags = EDataFlags.Fixed },
                new ColumnInfo { TableID=Table_ID, Name=CGateParameterTableName.Name, Caption = CGateParameterTableName.Caption, Type = CGateParameterTableName.DataType, IsPrimary = false, IsFeature = false, DataFlags = EDataFlags.Fixed },
                new ColumnInfo { TableID=Table_ID, Name=CDescription.Name, Caption = CDescription.Caption, Type = CDescription.DataType, IsPrimary = false, IsFeature = false, DataFlags = EDataFlags.Fixed },
    		};
        }
        internal static List<GateInfo> GetInstance(DataTable table)
        {
            var lst = new List<GateInfo>();
            // A null table yields an empty list rather than null, so callers can enumerate the
            // result directly.
            if (table == null) return lst;
            foreach (DataRow row in table.Rows)
            {
                var inst = GetInstance(row);
                if (inst != null) lst.Add(inst);
            }
            return lst;
        }
        internal static GateInfo GetInstance(DataRow row)
        {
            if (row == null) return null;
            // ID must be stored as a boxed long, since unboxing needs the exact type before
            // narrowing to int; a boxed int throws InvalidCastException. Each string column must
            // hold a string or a null reference, because DBNull.Value cannot be cast to string.
            return new GateInfo
            {
                ID = (int)(long)row[CID.Name],
                ObjectGateTableName = (string)row[CObjectGateTableName.Name],
                TargetObjectTableName = (string)row[CTargetObjectTableName.Name],
                GateColumnName = (string)row[CGateColumnName.Name],
                ObjectGateFeatureTableName = (string)row[CObjectGateFeatureTableName.Name],
                ObjectGateOrderTableName = (string)row[CObjectGateOrderTableName.Name],
                GateParameterTableName = (string)row[CGateParameterTableName.Name],
                Description = (string)row[CDescription.Name],
            };
        }
        internal static List<GateInfo> GetInstance(System.Data.Common.DbDataReader reader)
        {
            var lst = new List<GateInfo>();
            if (reader == null) return lst;
            // The map gives, for each column name, its position in the reader's row; it is built
            // once and reused for every row read below.
            var dic = ColumnInfo.GetColumnToIndexDic(reader, GetColumnsInfo());
            while(reader.Read())
            {
                // GetValues copies only as many leading columns as the array holds, so every index
                // in the map must be below dic.Count or the lookup in GetInstance will miss or
                // read past the array.
                var values = new object[dic.Count];
                reader.GetValues(values);
                var inst = GetInstance(values, dic);
                if (inst != null) lst.Add(inst);
            }
            return lst;
        }
        internal static GateInfo GetInstance(object[] values, Dictionary<string, int> columnToIndexDic)
        {
            // A null array yields null, which the reader overload skips; a column name absent from
            // the map throws KeyNotFoundException, and the ID and string cast rules match the
            // DataRow overload.
            if (values == null) return null;
            return new GateInfo
            {
                ID = (int)(long)values[columnToIndexDic[CID.Name]],
                ObjectGateTableName = (string)values[columnToIndexDic[CObjectGateTableName.Name]],
                TargetObjectTableName = (string)values[columnToIndexDic[CTargetObjectTableName.Name]],
                GateColumnName = (string)values[columnToIndexDic[CGateColumnName.Name]],
                ObjectGateFeatureTableName = (string)values[columnToIndexDic[CObjectGateFeatureTableName.Name]],
                ObjectGateOrderTableName = (string)values[columnToIndexDic[CObjectGateOrderTableName.Name]],
                GateParameterTableName = (string)values[columnToIndexDic[CGateParameterTableName.Name]],
                Description = (string)values[columnToIndexDic[CDescription.Name]],
            };
        }
        internal List<IColumnValue> GetColumnValue()
        {
            var list = new List<IColumnValue>();
            // ID is written only when positive, so a new record with ID 0 leaves the
            // auto-increment key to the database, while a loaded record writes its existing ID;
            // the other seven columns are always included, in schema order.
            if (ID > 0)
                list.Add(CID.ToColumnValue(id));
            list.Add(CObjectGateTableName.ToColumnValue(objectGateTableName));
            list.Add(CTargetObjectTableName.ToColumnValue(targetObjectTableName));
            list.Add(CGateColumnName.ToColumnValue(gateColumnName));
            list.Add(CObjectGateFeatureTableName.ToColumnValue(objectGateFeatureTableName));
            list.Add(CObjectGateOrderTableName.ToColumnValue(objectGateOrderTableName));
            list.Add(CGateParameterTableName.ToColumnValue(gateParameterTableName));
            list.Add(CDescription.ToColumnValue(description));
            return list;
        }

        #endregion
    }
}
