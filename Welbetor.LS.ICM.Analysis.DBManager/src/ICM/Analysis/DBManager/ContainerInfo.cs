/*
 * Maps a container record (name, caption, column count, row count and description) to and from a
 * database table keyed by an integer ID. Three static methods describe the table:
 * GetTableStructure gives the physical schema, GetTableInfo the table entry and GetColumnsInfo the
 * per-column entries. All three share the column definitions and Table_ID declared at the top.
 * Records come back through the GetInstance overloads: the DataTable one loops over the DataRow
 * conversion, and the DbDataReader one builds a name-to-index map from GetColumnsInfo and then
 * converts each row's object array. GetColumnValue goes the other way, turning an instance into a
 * list of column values.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Welbetor.LS.ICM.Analysis.DBManager.Basic;

namespace Welbetor.LS.ICM.Analysis.DBManager
{
    /// <summary>
    /// Store information about the container used to measure.
    /// </summary>
    public class ContainerInfo : IEquatable<ContainerInfo>
    {
        #region ----- Defines -----

        /// <summary> Table Name </summary>
        public const string Table_Name = "ContainerInfo";
        /// <summary> Table Version </summary>
        internal const string Table_Version = "1.0";
        /// <summary>
        /// Written as TableID into every ColumnInfo returned by GetColumnsInfo and as the ID of the
        /// TableInfo, so it ties those column entries to this table.
        /// </summary>
        internal const int Table_ID = 5;

        //	Column Defines	//

        /// <summary>ID (Column Name) </summary>
        internal static readonly ColumnDefine CID = new ColumnDefine("ID", typeof(int));
        /// <summary>Name (Column Name 'Name' </summary>
        internal static readonly ColumnDefine CName = new ColumnDefine("Name", typeof(string));
        /// <summary> Caption (Column Name 'Caption') </summary>
        internal static readonly ColumnDefine CCaption = new ColumnDefine("Caption", typeof(string));
        /// <summary> Columns (Column Name 'Columns') </summary>
        internal static readonly ColumnDefine CColumns = new ColumnDefine("Columns", typeof(int));
        /// <summary> Rows (Column Name 'Rows') </summary>
        internal static readonly ColumnDefine CRows = new ColumnDefine("Rows", typeof(int));
        /// <summary> Description (Column Name 'Description') </summary>
        internal static readonly ColumnDefine CDescription = new ColumnDefine("Description", typeof(string));

        #endregion

        #region ----- Properties -----

        /// <summary>
        /// GetColumnValue sends ID only when it is above zero, so a new instance keeps the default
        /// of 0 and leaves the key to the auto-increment ID column.
        /// </summary>
        public int ID
        {
            get { return this.id; }
            set { this.id = value; }
        }

        public string Name
        {
            get { return this.name; }
            set { this.name = value; }
        }

        public string Caption
        {
            get { return this.caption; }
            set { this.caption = value; }
        }

        public int Columns
        {
            get { return this.columns; }
            set { this.columns = value; }
        }

        public int Rows
        {
            get { return this.rows; }
            set { this.rows = value; }
        }

        public string Description
        {
            get { return this.description; }
            set { this.description = value; }
        }

        private int id;
        private string name;
        private string caption;
        private int columns;
        private int rows;
        private string description;

        #endregion

        #region ----- Equals -----

        /// <summary>
        /// Combines ID and Name, the same two members Equals compares, so equal instances hash
        /// alike. A null Name hashes as the empty string: ID 3 with a null Name gives 3 XOR the
        /// hash of "", the same hash as ID 3 with Name "", even though Equals tells those two
        /// apart.
        /// </summary>
        public override int GetHashCode()
        {
            int hashCode1 = ID.GetHashCode();
            int hashCode2 = (Name != null) ? Name.GetHashCode() : "".GetHashCode();

            return hashCode1 ^ hashCode2;
        }

        /// <summary>
        /// Returns false for null or for any object that is not a ContainerInfo; otherwise it
        /// defers to the typed overload.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj is ContainerInfo)
                return this.Equals((ContainerInfo)obj);
            return false;
        }

        /// <summary>
        /// Identity is ID plus Name only, so instances whose Caption, Columns, Rows or Description
        /// differ still compare equal.
        /// </summary>
        public bool Equals(ContainerInfo other)
        {
            return (this.ID == other.ID) && (this.Name == other.Name);
        }

        #endregion


        #region ----- Table & Column Information -----

        /// <summary>
        /// return table information
        /// </summary>
        /// <returns></returns>
        internal static TableStructure GetTableStructure()
        {
            var table = new TableStructure
            {
                TableName = Table_Name
            };
            var columns = table.ColumnDic;

            // ID Column
            var cID = new ColumnStructure
            {
                ColumnName = CID.Name,
                ColumnType = CID.DBStructureType,
                IsAutoIncrement = true,
                IsIdentity = true,
                IsNullValue = false,
                IsPrimaryKey = true
            };
            // ID goes both into the primary key list and into the column map, and it is the only
            // column here marked auto-increment, identity and not nullable.
            table.PrimaryKeyList.Add(cID);
            columns.Add(CID.Name, cID);
            // Name
            var cName = new ColumnStructure
            {
                ColumnName = CName.Name,
                ColumnType = CName.DBStructureType
            };
            columns.Add(CName.Name, cName);
            // Caption
            var cCaption = new ColumnStructure
            {
                ColumnName = CCaption.Name,
                ColumnType = CCaption.DBStructureType
            };
            columns.Add(CCaption.Name, cCaption);
            // Columns
            var cColumns = new ColumnStructure
            {
                ColumnName = CColumns.Name,
                ColumnType = CColumns.DBStructureType
            };
            columns.Add(CColumns.Name, cColumns);
            // Rows
            var cRows = new ColumnStructure
            {
                ColumnName = CRows.Name,
                ColumnType = CRows.DBStructureType
            };
            columns.Add(CRows.Name, cRows);
            // Description
            var cDescription = new ColumnStructure
            {
                ColumnName = CDescription.Name,
                ColumnType = CDescription.DBStructureType,
                DefaultValue = ""
            };
            // Description is the only column given a default, the empty string, which matters
            // because GetColumnValue leaves Description out when it is null.
            columns.Add(CDescription.Name, cDescription);

            return table;
        }

        /// <summary>
        /// Get Table Information
        /// </summary>
        /// <returns></returns>
        internal static TableInfo GetTableInfo()
        {
            // Name, SourceName and Caption all reuse Table_Name, and both statistics flags are
            // off.
            var info = new TableInfo
            {
                ID = Table_ID,
                Name = Table_Name,
                SourceName = Table_Name,
                Caption = Table_Name,
                Version = Table_Version,
                OriginalType = EOriginalTableType.CantainerInfo,
                Type = ETableType.InfoTable,
                CalcStatisticsW = false,
                CalcStatisticsWT = false,
            };
            return info;
        }

        /// <summary>
        /// Get Column (Statistics Stop) Information
        /// </summary>
        /// <returns></returns>
        internal static List<ColumnInfo> GetColumnsInfo()
        {
            // One entry per column, in the same order GetTableStructure adds them. Only ID is
            // primary, none is a feature, and all carry EDataFlags.Fixed.
            // GetInstance(DbDataReader) uses this list to locate the columns in a reader.
            var ret = new List<ColumnInfo>() {

                new ColumnInfo
                {
                    TableID = Table_ID,
                    Name = CID.Name,
                    Caption = CID.Caption,
                    Type = CID.DataType,
                    IsPrimary = true,
                    IsFeature = false,
                    DataFlags = EDataFlags.Fixed
                },

                new ColumnInfo
                {
                    TableID = Table_ID,
                    Name = CName.Name,
                    Caption = CName.Caption,
                    Type = CName.DataType,
                    IsPrimary = false,
                    IsFeature = false,
                    DataFlags = EDataFlags.Fixed
                },
                new ColumnInfo
                {
                    TableID = Table_ID,
                    Name = CCaption.Name,
                    Caption = CCaption.Caption,
                    Type = CCaption.DataType,
                    IsPrimary = false,
                    IsFeature = false,
                    DataFlags = EDataFlags.Fixed
                },
                new ColumnInfo
                {
                    TableID = Table_ID,
                    Name = CColumns.Name,
                    Caption = CColumns.Caption,
                    Type = CColumns.DataType,
                    IsPrimary = false,
                    IsFeature = false,
                    DataFlags = EDataFlags.Fixed
                },

                new ColumnInfo
                {
                    TableID = Table_ID,
                    Name = CRows.Name,
                    Caption = CRows.Caption,
                    Type = CRows.DataType,
                    IsPrimary = false,
                    IsFeature = false,
                    DataFlags = EDataFlags.Fixed
                },

                new ColumnInfo
                {
                    TableID = Table_ID,
                    Name = CDescription.Name,
                    Caption = CDescription.Caption,
                    Type = CDescription.DataType,
                    IsPrimary = false,
                    IsFeature = false,
                    DataFlags = EDataFlags.Fixed
                }
            };
            return ret;
        }

        #endregion

        #region ----- Convert From DataCollect -----

        /// <summary>
        /// Conversion from DataTable.
        /// </summary>
        /// <param name="table">table</param>
        /// <returns>List of attributes</returns>
        internal static List<ContainerInfo> GetInstance(DataTable table)
        {
            List<ContainerInfo> ret = new List<ContainerInfo>();
            // A null table yields an empty list rather than null. Each DataRow is converted by the
            // overload below, and null results are skipped.
            if (table == null) { return ret; }

            foreach (DataRow row in table.Rows)
            {

                var info = GetInstance(row);
                if (info != null) { ret.Add(info); }

            }
            return ret;

        }
        /// <summary>
        /// Conversion from DataRow
        /// </summary>
        /// <param name="row">data row</param>
        /// <returns></returns>
        internal static ContainerInfo GetInstance(DataRow row)
        {

            if (row == null) { return null; }

            // Integer columns are unboxed as long and then narrowed, so the row must hold boxed
            // 64-bit integers there; a boxed int throws InvalidCastException. The string columns
            // are cast directly, so a DBNull in Name, Caption or Description throws as well.
            ContainerInfo info = new ContainerInfo
            {
                ID = (int)(long)row[CID.Name],
                Name = (string)row[CName.Name],
                Caption = (string)row[CCaption.Name],
                Columns = (int)(long)row[CColumns.Name],
                Rows = (int)(long)row[CRows.Name],
                Description = (string)row[CDescription.Name],
            };

            return info;
        }

        /// <summary>
        /// Conversion from DbDataReader.
        /// </summary>
        /// <param name="reader">DbDataReader</param>
        /// <returns></returns>
        internal static List<ContainerInfo> GetInstance(System.Data.Common.DbDataReader reader)
        {
            List<ContainerInfo> infos = new List<ContainerInfo>();

            // A null reader yields an empty list. The name-to-index map is built once, before the
            // loop, and reused for every row.
            if (reader == null) { return infos; }
            Dictionary<string, int> columnToIndexDic = ColumnInfo.GetColumnToIndexDic(reader, GetColumnsInfo());

            while (reader.Read())
            {
                // A fresh array is made for each row, sized to the map's entry count. GetValues
                // copies at most that many fields of the current row, so every index in the map
                // has to fall below that count.
                object[] values = new object[columnToIndexDic.Count];
                reader.GetValues(values);

                ContainerInfo info = GetInstance(values, columnToIndexDic);

                if (info != null) { infos.Add(info); }
            }
            return infos;
        }


        /// <summary>
        /// Convert from array of objects.
        /// </summary>
        /// <param name="values"></param>
        /// <param name="columnToIndexDic"></param>
        /// <returns></returns>
        internal static ContainerInfo GetInstance(object[] values, Dictionary<string, int> columnToIndexDic)
        {
            // Same casts as the DataRow overload, but each column is found by looking its name up
            // in columnToIndexDic, and a name missing from the map throws KeyNotFoundException.
            if (values == null) { return null; }

            ContainerInfo info = new ContainerInfo
            {
                ID = (int)(long)values[columnToIndexDic[CID.Name]],
                Name = (string)values[columnToIndexDic[CName.Name]],
                Caption = (string)values[columnToIndexDic[CCaption.Name]],
                Columns = (int)(long)values[columnToIndexDic[CColumns.Name]],
                Rows = (int)(long)values[columnToIndexDic[CRows.Name]],
                Description = (string)values[columnToIndexDic[CDescription.Name]],
            };

            return info;

        }

        /// <summary>
        /// ID is included only when it is above zero, so an instance with ID 0 leaves the key to
        /// the auto-increment column. Description is left out when null, while Name and Caption are
        /// always added, even when null.
        /// </summary>
        internal List<IColumnValue> GetColumnValue()
        {
            var ret = new List<IColumnValue>();
            if (this.ID > 0) { ret.Add(CID.ToColumnValue(this.id)); }
            ret.Add(CName.ToColumnValue(this.name));
            ret.Add(CCaption.ToColumnValue(this.caption));
            ret.Add(CColumns.ToColumnValue(this.columns));
            ret.Add(CRows.ToColumnValue(this.rows));
            if (this.description != null) { ret.Add(CDescription.ToColumnValue(this.description)); }
            return ret;
        }

        /// <summary>
        /// Lists every public readable property as Name=value, followed by the full type name.
        /// Example: "ID=3, Name=P96, …, Description=,
        /// Welbetor.LS.ICM.Analysis.DBManager.ContainerInfo".
        /// </summary>
        public override string ToString()
        {
            var type = this.GetType();
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            // Reflection does not guarantee property order. A null property value prints as
            // nothing after the equals sign, because ?. yields null and concatenating null adds no
            // text.
            foreach (var p in type.GetProperties(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public))
            {
                if (!p.CanRead) continue;
                sb.Append(p.Name + "=" + p.GetValue(this)?.ToString() + ", ");
            }
            sb.Append(type.FullName);
            return sb.ToString();
        }
        #endregion



    }
}
