/*
 * Maps a reagent entry tied to a well ID to and from a database table keyed by an integer ID. The
 * entry holds a reagent name, an optional concentration, dose amount, unit and input time, and a
 * description. As in the container record, GetTableStructure, GetTableInfo and GetColumnsInfo
 * describe the table from shared column definitions and Table_ID. The GetInstance overloads turn a
 * DataTable, a DataRow, a DbDataReader or an object array into instances. The four optional
 * members are nullable and are filled only when a stored value is present, and GetColumnValue
 * leaves them out when they are null. InputTime travels as text and is parsed on reading.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Welbetor.LS.ICM.Analysis.DBManager.Basic;

namespace Welbetor.LS.ICM.Analysis.DBManager
{
    /// <summary>
    /// Stores information about chemicals added in the wells.
    /// </summary>
    public class ReagentInfo : IEquatable<ReagentInfo>
    {
        
        #region ----- Defines -----

        
        /// <summary> Table Name </summary>
        public const string Table_Name = "ReagentInfo";
        /// <summary> Table Version </summary>
        internal const string Table_Version = "1.0";
        /// <summary>
        /// Written as TableID into each ColumnInfo returned by GetColumnsInfo and as the TableInfo
        /// ID.
        /// </summary>
        internal const int Table_ID = 7;


        //	Column Defines	//

        /// <summary>ID (Column Name) </summary>
        internal static readonly ColumnDefine CID = new ColumnDefine("ID", typeof(int));
        /// <summary>WellID (Column Name 'WellID') </summary>
        internal static readonly ColumnDefine CWellID = new ColumnDefine("WellID", typeof(int));
        /// <summary> ReagentName (Column Name 'ReagentName') </summary>
        internal static readonly ColumnDefine CReagentName = new ColumnDefine("ReagentName", typeof(string));
        /// <summary> Concentration (Column Name 'Concentration') </summary>
        internal static readonly ColumnDefine CConcentration = new ColumnDefine("Concentration", typeof(decimal));
        /// <summary> DoseAmount (Column Name 'DoseAmount') </summary>
        internal static readonly ColumnDefine CDoseAmount = new ColumnDefine("DoseAmount", typeof(decimal));
        /// <summary> Unit (Column Name 'Unit') </summary>
        internal static readonly ColumnDefine CUnit = new ColumnDefine("Unit", typeof(string));
        /// <summary> InputTime (Column Name 'InputTime') </summary>
        internal static readonly ColumnDefine CInputTime = new ColumnDefine("InputTime", typeof(DateTimeOffset));
        /// <summary> Description (Column Name 'Description') </summary>
        internal static readonly ColumnDefine CDescription = new ColumnDefine("Description", typeof(string));

        #endregion

        #region ----- Properties -----

        /// <summary>
        /// GetColumnValue sends ID only when it is above zero, so an instance left at 0 lets the
        /// auto-increment ID column supply it.
        /// </summary>
        public int ID
        {
            get { return this.id; }
            set { this.id = value; }
        }

        public int WellID
        {
            get { return this.wellID; }
            set { this.wellID = value; }
        }

        public string ReagentName
        {
            get { return this.reagentName; }
            set { this.reagentName = value; }
        }

        /// <summary>
        /// Null means no stored value, and the same holds for DoseAmount, Unit and InputTime.
        /// GetInstance leaves the member null on DBNull, and GetColumnValue then omits the column.
        /// </summary>
        public decimal? Concentration
        {
            get { return this.concentration; }
            set { this.concentration = value; }
        }

        public decimal? DoseAmount
        {
            get { return this.doseAmount; }
            set { this.doseAmount = value; }
        }

        public string Unit
        {
            get { return this.unit; }
            set { this.unit = value; }
        }

        /// <summary>
        /// Kept in the table as text: both value-reading GetInstance overloads read it as a string
        /// and parse it with DateTimeOffset.Parse.
        /// </summary>
        public DateTimeOffset? InputTime
        {
            get { return this.inputTime; }
            set { this.inputTime = value; }
        }

        public string Description
        {
            get { return this.description; }
            set { this.description = value; }
        }

        private int id;
        private int wellID;
        private string reagentName;
        private decimal? concentration;
        private decimal? doseAmount;
        private string unit;
        private DateTimeOffset? inputTime;
        private string description;

        #endregion


        #region ----- Equals -----

        /// <summary>
        /// Uses id and wellID, the members Equals compares. XOR is symmetric, so id 3 with wellID 5
        /// and id 5 with wellID 3 both hash to 6 without being equal, and any entry whose id equals
        /// its wellID hashes to 0.
        /// </summary>
        public override int GetHashCode()
        {
            return id.GetHashCode() ^ wellID.GetHashCode();
        }

        /// <summary>
        /// Returns false for null or for a non-ReagentInfo object; otherwise it defers to the typed
        /// overload.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj is ReagentInfo)
                return this.Equals((ReagentInfo)obj);
            return false;
        }

        /// <summary>
        /// Only id and wellID decide equality, so two entries with different reagent names or
        /// amounts but the same pair compare equal.
        /// </summary>
        public bool Equals(ReagentInfo other)
        {
            return (this.id == other.id) && (this.wellID == other.wellID);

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

            //ID Column
            var cID = new ColumnStructure()
            {
                ColumnName = CID.Name,
                ColumnType = CID.DBStructureType,
                IsAutoIncrement = true,
                IsIdentity = true,
                IsNullValue = false,
                IsPrimaryKey = true
            };
            // ID is the primary key and the only column marked auto-increment, identity and not
            // nullable.
            table.PrimaryKeyList.Add(cID);
            columns.Add(CID.Name, cID);
            // WellID
            var cWellID = new ColumnStructure()
            {
                ColumnName = CWellID.Name,
                ColumnType = CWellID.DBStructureType
            };
            columns.Add(CWellID.Name, cWellID);
            // ReagentName
            var cReagentName = new ColumnStructure()
            {
                ColumnName = CReagentName.Name,
                ColumnType = CReagentName.DBStructureType
            };
            columns.Add(CReagentName.Name, cReagentName);
            // Concentration
            var cConcentration = new ColumnStructure()
            {
                ColumnName = CConcentration.Name,
                ColumnType = CConcentration.DBStructureType,
                IsNullValue = true
            };
            // Concentration, DoseAmount, Unit and InputTime are the columns marked IsNullValue =
            // true, matching the members that GetColumnValue may leave out.
            columns.Add(CConcentration.Name, cConcentration);
            // DoseAmount
            var cDoseAmount = new ColumnStructure()
            {
                ColumnName = CDoseAmount.Name,
                ColumnType = CDoseAmount.DBStructureType,
                IsNullValue = true
            };
            columns.Add(CDoseAmount.Name, cDoseAmount);
            // Unit
            var cUnit = new ColumnStructure()
            {
                ColumnName = CUnit.Name,
                ColumnType = CUnit.DBStructureType,
                IsNullValue = true
            };
            columns.Add(CUnit.Name, cUnit);
            //InputTime
            var cInput = new ColumnStructure()
            {
                ColumnName = CInputTime.Name,
                ColumnType = CInputTime.DBStructureType,
                IsNullValue = true
            };
            columns.Add(CInputTime.Name, cInput);
            // Description
            var cDescription = new ColumnStructure()
            {
                ColumnName = CDescription.Name,
                ColumnType = CDescription.DBStructureType,
                DefaultValue = ""
            };
            // Description defaults to the empty string, which covers the case where GetColumnValue
            // omits a null Description.
            columns.Add(CDescription.Name, cDescription);
            //Index
            IndexStructure index = new IndexStructure("Index_ReagentInfo_Well", CWellID.Name);
            // Adds a single index over WellID alone.
            table.IndexList.Add(index);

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
                OriginalType = EOriginalTableType.ReagentInfo,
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
            // Entries follow the same order as GetTableStructure, and ID is the only primary
            // column. ReagentName, Concentration and DoseAmount carry EDataFlags.Manual, while the
            // other five carry EDataFlags.Fixed.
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
                    Name = CWellID.Name,
                    Caption = CWellID.Caption,
                    Type = CWellID.DataType,
                    IsPrimary = false,
                    IsFeature = false,
                    DataFlags = EDataFlags.Fixed
                },
                new ColumnInfo
                {
                    TableID = Table_ID,
                    Name = CReagentName.Name,
                    Caption = CReagentName.Caption,
                    Type = CReagentName.DataType,
                    IsPrimary = false,
                    IsFeature = false,
                    DataFlags = EDataFlags.Manual
                },
                new ColumnInfo
                {
                    TableID = Table_ID,
                    Name = CConcentration.Name,
                    Caption = CConcentration.Caption,
                    Type = CConcentration.DataType,
                    IsPrimary = false,
                    IsFeature = false,
                    DataFlags = EDataFlags.Manual
                },
                new ColumnInfo
                {
                    TableID = Table_ID,
                    Name = CDoseAmount.Name,
                    Caption = CDoseAmount.Caption,
                    Type = CDoseAmount.DataType,
                    IsPrimary = false,
                    IsFeature = false,
                    DataFlags = EDataFlags.Manual
                },
                new ColumnInfo
                {
                    TableID = Table_ID,
                    Name = CUnit.Name,
                    Caption = CUnit.Caption,
                    Type = CUnit.DataType,
                    IsPrimary = false,
                    IsFeature = false,
                    DataFlags = EDataFlags.Fixed
                },
                new ColumnInfo
                {
                    TableID = Table_ID,
                    Name = CInputTime.Name,
                    Caption = CInputTime.Caption,
                    Type = CInputTime.DataType,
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
        internal static List<ReagentInfo> GetInstance(DataTable table)
        {
            List<ReagentInfo> ret = new List<ReagentInfo>();
            // A null table yields an empty list, and rows the DataRow overload turns into null are
            // skipped.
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
        internal static ReagentInfo GetInstance(DataRow row)
        {

            // A null row returns null, which the DataTable overload drops.
            if (row == null) { return null; }

            // ID and WellID must be boxed longs and ReagentName and Description must be strings,
            // or the casts throw InvalidCastException. The optional columns are handled separately
            // below.
            ReagentInfo info = new ReagentInfo
            {
                ID = (int)(long)row[CID.Name],
                WellID = (int)(long)row[CWellID.Name],
                ReagentName = (string)row[CReagentName.Name],
                Description = (string)row[CDescription.Name],
            };

            // Each optional column is assigned only when it is not DBNull, so a missing value
            // keeps the member null. When present, Concentration and DoseAmount must be boxed
            // decimals.
            if (!(row[CConcentration.Name] is DBNull)) { info.concentration = (decimal)row[CConcentration.Name]; }
            if (!(row[CDoseAmount.Name] is DBNull)) { info.doseAmount = (decimal)row[CDoseAmount.Name]; }
            if (!(row[CUnit.Name] is DBNull)) { info.unit = (string)row[CUnit.Name]; }
            // DateTimeOffset.Parse reads the text using the current culture and throws
            // FormatException on text it cannot read.
            if (!(row[CInputTime.Name] is DBNull)) { info.inputTime = DateTimeOffset.Parse((string)row[CInputTime.Name]); }

            return info;
        }

        /// <summary>
        /// Conversion from DbDataReader.
        /// </summary>
        /// <param name="reader">DbDataReader</param>
        /// <returns></returns>
        internal static List<ReagentInfo> GetInstance(System.Data.Common.DbDataReader reader)
        {
            List<ReagentInfo> infos = new List<ReagentInfo>();

            // A null reader yields an empty list. The name-to-index map is built once from
            // GetColumnsInfo and reused for every row.
            if (reader == null) { return infos; }
            Dictionary<string, int> columnToIndexDic = ColumnInfo.GetColumnToIndexDic(reader, GetColumnsInfo());

            while (reader.Read())
            {
                // A fresh array is made per row, sized to the map's entry count, since GetValues
                // copies at most that many fields. Every index in the map therefore has to fall
                // below that count.
                object[] values = new object[columnToIndexDic.Count];
                reader.GetValues(values);

                ReagentInfo info = GetInstance(values, columnToIndexDic);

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
        internal static ReagentInfo GetInstance(object[] values, Dictionary<string, int> columnToIndexDic)
        {
            // A null array returns null, which the reader overload skips. Each column is found
            // through columnToIndexDic, and a name missing from the map throws
            // KeyNotFoundException.
            if (values == null) { return null; }

            ReagentInfo info = new ReagentInfo
            {
                ID = (int)(long)values[columnToIndexDic[CID.Name]],
                WellID = (int)(long)values[columnToIndexDic[CWellID.Name]],
                ReagentName = (string)values[columnToIndexDic[CReagentName.Name]],
                Description = (string)values[columnToIndexDic[CDescription.Name]],
            };
            // Unlike the DataRow overload, these checks also treat a plain null slot as missing,
            // such as a slot GetValues did not fill, so that member stays null.
            object o;
            o = values[columnToIndexDic[CConcentration.Name]];
            if (!(o is DBNull) && o != null) { info.concentration = (decimal)o; }
            o = values[columnToIndexDic[CDoseAmount.Name]];
            if (!(o is DBNull) && o!= null) { info.doseAmount = (decimal)o; }
            o = values[columnToIndexDic[CUnit.Name]];
            if (!(o is DBNull) && o != null) { info.unit = (string)o; }
            o = values[columnToIndexDic[CInputTime.Name]];
            // Same text parsing as in the DataRow overload, with the same culture dependence and
            // FormatException on unreadable text.
            if (!(o is DBNull) && o != null) { info.inputTime = DateTimeOffset.Parse((string)o); }
            return info;
        }

        /// <summary>
        /// ID goes in only when it is above zero, and WellID and ReagentName are always added. Each
        /// later member is added only when non-null. For example, an entry with ID 0, WellID 4, a
        /// name and only a Concentration yields three values: WellID, ReagentName and
        /// Concentration.
        /// </summary>
        internal List<IColumnValue> GetColumnValue()
        {
            var ret = new List<IColumnValue>();
            if (this.ID > 0) { ret.Add(CID.ToColumnValue(this.id)); }

            ret.Add(CWellID.ToColumnValue(this.wellID));
            ret.Add(CReagentName.ToColumnValue(this.reagentName));
            if (this.concentration != null) { ret.Add(CConcentration.ToColumnValue(this.concentration)); }
            if (this.doseAmount != null) { ret.Add(CDoseAmount.ToColumnValue(this.doseAmount)); }
            if (this.unit != null) { ret.Add(CUnit.ToColumnValue(this.unit)); }
            if (this.inputTime != null) { ret.Add(CInputTime.ToColumnValue(this.inputTime)); }
            if (this.description != null) { ret.Add(CDescription.ToColumnValue(this.description)); }
            return ret;
        }

        /// <summary>
        /// Lists each public readable property as Name=value followed by the full type name. A null
        /// Concentration, DoseAmount, Unit or InputTime prints as nothing after its equals sign,
        /// and property order follows reflection, which does not guarantee an order.
        /// </summary>
        public override string ToString()
        {
            var type = this.GetType();
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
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
