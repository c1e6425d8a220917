/*
 * Maps one row of the FocusValue table to an object and back, following the same scheme as
 * EmissionFilter. GetTableStructure builds and caches the schema: Time, WellID, Type and Value are
 * required columns, the rest are optional, and there is an index on WellID. The GetInstance
 * overloads build objects from a DataTable, DataRow or DbDataReader, and GetColumnValue produces
 * the values to write back. The reader overload reads the cached schema field directly, so
 * GetTableStructure must run before it. The Well reference is not part of the table and is filled
 * in elsewhere.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Text;
using System.Reflection;
using System.Data.Common;
using System.Linq;
using Welbetor.LS.Utility.SQLite;

namespace Welbetor.LS.PFData.MetaData
{
	public class FocusValue :  IEquatable<FocusValue>
	{
		public const string Table_Name = "FocusValue";

		internal static readonly ColumnDefine CID = new ColumnDefine("ID", typeof(int));

		public int ID
		{
			get { return this.id; }
			set { this.id = value; }
		}
		private int id;

		/// <summary>
		/// Held as a DateTimeOffset but read back from a string cell with DateTimeOffset.Parse,
		/// which uses the current culture, so the stored text must be in a form that culture
		/// accepts. A non-string cell throws InvalidCastException.
		/// </summary>
		internal static readonly ColumnDefine CTime = new ColumnDefine("Time", typeof(DateTimeOffset));

		public DateTimeOffset Time
		{
			get { return this.time; }
			set { this.time = value; }
		}
		private DateTimeOffset time;

		internal static readonly ColumnDefine CWellID = new ColumnDefine("WellID", typeof(int));

		public int WellID
		{
			get { return this.wellID; }
			set { this.wellID = value; }
		}
		private int wellID;

		internal static readonly ColumnDefine CBlockID = new ColumnDefine("BlockID", typeof(int));

		public int? BlockID
		{
			get { return blockID; }
			set { blockID = value; }
		}
		private int? blockID;

		internal static readonly ColumnDefine CFieldIndex = new ColumnDefine("FieldIndex", typeof(int));

		public int? FieldIndex
		{
			get { return fieldIndex; }
			set { fieldIndex = value; }
		}
		private int? fieldIndex;

		internal static readonly ColumnDefine CAreaIndex = new ColumnDefine("AreaIndex", typeof(int));

		public int? AreaIndex
		{
			get { return areaIndex; }
			set { areaIndex = value; }
		}
		private int? areaIndex;

		internal static readonly ColumnDefine CX = new ColumnDefine("X", typeof(double));

		public double? X
		{
			get { return x; }
			set { x = value; }
		}
		private double? x;

		internal static readonly ColumnDefine CY = new ColumnDefine("Y", typeof(double));

		public double? Y
		{
			get { return y; }
			set { y = value; }
		}
		private double? y;

		internal static readonly ColumnDefine CTimePoint = new ColumnDefine("TimePoint", "Timepoint", typeof(int));

		public int? TimePoint
		{
			get { return timePoint; }
			set { timePoint = value; }
		}
		private int? timePoint;

		internal static readonly ColumnDefine CType = new ColumnDefine("Type", typeof(int));

		/// <summary>
		/// Stored as an integer column. Reading casts the number to AutoFocusType without checking
		/// that it is defined, so a stored 99 becomes (AutoFocusType)99 rather than raising an
		/// error.
		/// </summary>
		public AutoFocusType Type
		{
			get { return this.type; }
			set { this.type = value; }
		}
		private AutoFocusType type;

		internal static readonly ColumnDefine CValue = new ColumnDefine("Value", typeof(double));

		public double Value
		{
			get { return this.value; }
			set { this.value = value; }
		}
		private double value;

		/// <summary>
		/// Has no column in the schema, and no GetInstance overload sets it, so it stays null until
		/// code in this assembly assigns it through the internal setter. ToString still lists it.
		/// </summary>
		public Well Well
		{
			get { return this.well; }
			internal set { this.well = value; }
		}
		private Well well;

		/// <summary>
		/// Equality and hashing use ID alone, so every unsaved instance with ID 0 equals every
		/// other one.
		/// </summary>
		public override int GetHashCode()
		{
			return ID.GetHashCode();
		}

		public override bool Equals(object obj)
		{
			return (obj is FocusValue) && Equals((FocusValue)obj);
		}

		public bool Equals(FocusValue other)
		{
			return (this.ID == other.ID);
		}
#region TableStructure
		internal static TableStructure tableStructure;
		/// <summary>
		/// Built once and then returned from the cache. The non-nullable properties' columns (Time,
		/// WellID, Type, Value) are built without the second argument, and the nullable ones with
		/// true. The index named Index_FocusValue_WellID covers WellID.
		/// </summary>
		internal static TableStructure GetTableStructure()
		{
			if (tableStructure != null) return tableStructure;
			TableStructure structure = new TableStructure();
			structure.TableName = Table_Name;
			ColumnStructure idStructure = new ColumnStructure()
			{
				ColumnName = CID.Name,
				ColumnType = CID.DBStructureType,
				IsAutoIncrement = true,
				IsIdentity = true,
				IsNullValue = false,
				IsPrimaryKey = true,
			};
			structure.PrimaryKeyList.Add(idStructure);
			structure.ColumnDic.Add(CID.Name, idStructure);
			structure.ColumnDic.Add(CTime.Name, new ColumnStructure(CTime));
			structure.ColumnDic.Add(CWellID.Name, new ColumnStructure(CWellID));
			structure.ColumnDic.Add(CBlockID.Name, new ColumnStructure(CBlockID, true));
			structure.ColumnDic.Add(CFieldIndex.Name, new ColumnStructure(CFieldIndex, true));
			structure.ColumnDic.Add(CAreaIndex.Name, new ColumnStructure(CAreaIndex, true));
			structure.ColumnDic.Add(CX.Name, new ColumnStructure(CX, true));
			structure.ColumnDic.Add(CY.Name, new ColumnStructure(CY, true));
			structure.ColumnDic.Add(CTimePoint.Name, new ColumnStructure(CTimePoint, true));
			structure.ColumnDic.Add(CType.Name, new ColumnStructure(CType));
			structure.ColumnDic.Add(CValue.Name, new ColumnStructure(CValue));
			structure.IndexList.Add(new IndexStructure("Index_FocusValue_WellID", CWellID.Name, false));
			tableStructure = structure;
			return structure;
		}
		/// <summary>
		/// A null table gives an empty list rather than null.
		/// </summary>
		internal static List<FocusValue> GetInstance(DataTable table)
		{
			List<FocusValue> resultList = new List<FocusValue>();
			if (table == null) { return resultList; }
			foreach (DataRow row in table.Rows)
			{
				var col = FocusValue.GetInstance(row);
				if (col != null) { resultList.Add(col); }
			}
			return resultList;
		}

		/// <summary>
		/// The required columns are read without a DBNull check, so a DBNull in ID, Time, WellID,
		/// Type or Value throws InvalidCastException. Integer cells must hold a boxed long and
		/// Value a boxed double, since unboxing needs the exact type. Optional columns stay null
		/// when DBNull.
		/// </summary>
		internal static FocusValue GetInstance(DataRow row)
		{
			if (row == null) { return null; }
			FocusValue result = new FocusValue()
			{
				ID = (int)(long)row[CID.Name],
				Time = DateTimeOffset.Parse((string)row[CTime.Name]),
				WellID = (int)(long)row[CWellID.Name],
				Type = (AutoFocusType)(int)(long)row[CType.Name],
				Value = (double)row[CValue.Name],
			};
			if (!(row[CBlockID.Name] is DBNull)) { result.BlockID = (int)(long)row[CBlockID.Name]; }
			if (!(row[CFieldIndex.Name] is DBNull)) { result.FieldIndex = (int)(long)row[CFieldIndex.Name]; }
			if (!(row[CAreaIndex.Name] is DBNull)) { result.AreaIndex = (int)(long)row[CAreaIndex.Name]; }
			if (!(row[CX.Name] is DBNull)) { result.X = (double)row[CX.Name]; }
			if (!(row[CY.Name] is DBNull)) { result.Y = (double)row[CY.Name]; }
			if (!(row[CTimePoint.Name] is DBNull)) { result.TimePoint = (int)(long)row[CTimePoint.Name]; }
			
			return result;
		}
		/// <summary>
		/// GetValues fills the array only up to its length, which is the index map's count. The map
		/// is built from the tableStructure field, which only GetTableStructure assigns.
		/// </summary>
		internal static List<FocusValue> GetInstance(DbDataReader reader)
		{
			List<FocusValue> resultList = new List<FocusValue>();
			if (reader == null) { return resultList; }
			var columnToIndexDic = DatabaseAccessor.GetColumnToIndexDic(tableStructure, reader);
			while(reader.Read())
			{
				var values = new object[columnToIndexDic.Count];
				reader.GetValues(values);
				var col = GetInstance(values, columnToIndexDic);
				if(col != null) { resultList.Add(col); }
			}
			return resultList;
		}
		/// <summary>
		/// Mirrors the DataRow overload over an array ordered by the index map. Optional values are
		/// also skipped when they are a plain null, and a column name missing from the map throws
		/// KeyNotFoundException.
		/// </summary>
		internal static FocusValue GetInstance(object[] values, Dictionary<string, int> columnToIndexDic)
		{
			if (values == null) { return null; }
			FocusValue result = new FocusValue()
			{
				ID = (int)(long)values[columnToIndexDic[CID.Name]],
				Time = DateTimeOffset.Parse((string)values[columnToIndexDic[CTime.Name]]),
				WellID = (int)(long)values[columnToIndexDic[CWellID.Name]],
				Type = (AutoFocusType)(int)(long)values[columnToIndexDic[CType.Name]],
				Value = (double)values[columnToIndexDic[CValue.Name]],
			};
			object blockIDObj = values[columnToIndexDic[CBlockID.Name]];
			if (!(blockIDObj is DBNull) && blockIDObj != null) { result.BlockID = (int)(long)blockIDObj; }
			object fieldIndexObj = values[columnToIndexDic[CFieldIndex.Name]];
			if (!(fieldIndexObj is DBNull) && fieldIndexObj != null) { result.FieldIndex = (int)(long)fieldIndexObj; }
			object areaIndexObj = values[columnToIndexDic[CAreaIndex.Name]];
			if (!(areaIndexObj is DBNull) && areaIndexObj != null) { result.AreaIndex = (int)(long)areaIndexObj; }
			object xObj = values[columnToIndexDic[CX.Name]];
			if (!(xObj is DBNull) && xObj != null) { result.X = (double)xObj; }
			object yObj = values[columnToIndexDic[CY.Name]];
			if (!(yObj is DBNull) && yObj != null) { result.Y = (double)yObj; }
			object timePointObj = values[columnToIndexDic[CTimePoint.Name]];
			if (!(timePointObj is DBNull) && timePointObj != null) { result.TimePoint = (int)(long)timePointObj; }
			
			return result;
		}
#endregion
	    /// <summary>
	    /// Time, Type, WellID and Value are always added, with Type converted to its int value to
	    /// match the integer column. ID is added only when above 0, and each optional field only
	    /// when it has a value. Example: ID 0 with BlockID 4 and the other optionals null yields
	    /// five entries, for Time, Type, WellID, Value and BlockID.
	    /// </summary>
	    internal List<IColumnValue> GetColumnValue()
	    {
	        List<IColumnValue> columnValueList = new List<IColumnValue>();
            if(ID > 0){  columnValueList.Add(CID.ToColumnValue(id)); }
            columnValueList.Add(CTime.ToColumnValue(time));
            columnValueList.Add(CType.ToColumnValue((int)type));
            columnValueList.Add(CWellID.ToColumnValue(wellID));
            columnValueList.Add(CValue.ToColumnValue(this.value));
            if(blockID != null){  columnValueList.Add(CBlockID.ToColumnValue(blockID)); }
            if(fieldIndex != null){ columnValueList.Add(CFieldIndex.ToColumnValue(fieldIndex)); }
            if(areaIndex != null){  columnValueList.Add(CAreaIndex.ToColumnValue(areaIndex)); }
            if(x != null){  columnValueList.Add(CX.ToColumnValue(x)); }
            if(y != null){  columnValueList.Add(CY.ToColumnValue(y)); }
            if(timePoint != null){  columnValueList.Add(CTimePoint.ToColumnValue(timePoint)); }

            return columnValueList;
        }

        /// <summary>
        /// Appends Name=value for each readable public instance property, Well included, then the
        /// full type name. Reflection does not promise any property order, and a null value appends
        /// nothing after the equals sign.
        /// </summary>
        public override string ToString()
        {
            var type = this.GetType();
            StringBuilder text = new StringBuilder();
            var propertyArray = type.GetProperties(BindingFlags.Instance | BindingFlags.Public);
            foreach (var prop in propertyArray)
            {
                if (prop.CanRead)
                {
                    text.Append(prop.Name + "=" + prop.GetValue(this) + ", ");
                }
            }
            text.Append(type.FullName);
            return text.ToString();
        }
	}
}
