/*
 * Maps one row of the EmissionFilter table to an object and back. Static ColumnDefine fields give
 * each column's name and type. GetTableStructure builds the table schema from them once and caches
 * it. The GetInstance overloads build objects from a DataTable, a DataRow or a DbDataReader, and
 * GetColumnValue turns an object back into a list of column values. The reader overload reads the
 * cached schema field directly, so GetTableStructure has to have run before it.
 */
using System;
using System.Data;
using Welbetor.LS.Utility.SQLite;
using System.Collections.Generic;
using System.Text;
using System.Reflection;
using System.Data.Common;

namespace Welbetor.LS.PFData.MetaData
{
	public class EmissionFilter : IEquatable<EmissionFilter>
	{
		public const string Table_Name = "EmissionFilter";

		/// <summary>
		/// Each column's Name is the key for DataRow lookups, for the schema dictionary and for the
		/// reader index map, so changing a name changes all three at once.
		/// </summary>
		internal static readonly ColumnDefine CID = new ColumnDefine("ID", typeof(int));

		public int ID
		{
			get { return this.id; }
			set { this.id = value; }
		}
		private int id;

		internal static readonly ColumnDefine CName = new ColumnDefine("Name", typeof(string));

		public string Name
		{
			get { return this.name; }
			set { this.name = value; }
		}
		private string name;

		internal static readonly ColumnDefine CManufacturer = new ColumnDefine("Manufacturer", typeof(string));

		public string Manufacturer
		{
			get { return this.manufacturer; }
			set { this.manufacturer = value; }
		}
		private string manufacturer;

		internal static readonly ColumnDefine CBandCenter = new ColumnDefine("BandCenter", typeof(int));

		/// <summary>
		/// Null means the row's cell was DBNull; it also keeps the column out of GetColumnValue.
		/// </summary>
		public int? BandCenter
		{
			get { return bandCenter; }
			set { bandCenter = value; }
		}
		private int? bandCenter;

		internal static readonly ColumnDefine CBandRange = new ColumnDefine("BandRange", typeof(int));

		public int? BandRange
		{
			get { return bandRange; }
			set { bandRange = value; }
		}
		private int? bandRange;

		internal static readonly ColumnDefine CBandCaption = new ColumnDefine("BandCaption", typeof(string));

		public string BandCaption
		{
			get { return bandCaption; }
			set { bandCaption = value; }
		}
		private string bandCaption;

		/// <summary>
		/// Equality and hashing use ID alone, so two instances with the same ID are equal whatever
		/// their other fields hold. All instances still at the default ID of 0 are equal to each
		/// other.
		/// </summary>
		public override int GetHashCode()
		{
			return ID.GetHashCode();
		}

		public override bool Equals(object obj)
		{
			return (obj is EmissionFilter) && Equals((EmissionFilter)obj);
		}

		public bool Equals(EmissionFilter other)
		{
			return (this.ID == other.ID);
		}
#region TableStructure
		/// <summary>
		/// Stays null until GetTableStructure first runs.
		/// </summary>
		internal static TableStructure tableStructure;
		/// <summary>
		/// Builds the schema on the first call and returns the same cached object on later calls.
		/// ID is set up by hand as the auto-increment primary key that may not be null. Every other
		/// column is built from its ColumnDefine with the second argument true.
		/// </summary>
		internal static TableStructure GetTableStructure()
		{
			if (tableStructure != null) return tableStructure;
			TableStructure structure = new TableStructure();
			structure.TableName = Table_Name;
			ColumnStructure idStructure = new ColumnStructure();
			idStructure.ColumnName = CID.Name;
			idStructure.ColumnType = CID.DBStructureType;
			idStructure.IsAutoIncrement = true;
			idStructure.IsIdentity = true;
			idStructure.IsNullValue = false;
			idStructure.IsPrimaryKey = true;
			structure.PrimaryKeyList.Add(idStructure);
			structure.ColumnDic.Add(CID.Name, idStructure);
			structure.ColumnDic.Add(CName.Name, new ColumnStructure(CName, true));
			structure.ColumnDic.Add(CManufacturer.Name, new ColumnStructure(CManufacturer, true));
			structure.ColumnDic.Add(CBandCenter.Name, new ColumnStructure(CBandCenter, true));
			structure.ColumnDic.Add(CBandRange.Name, new ColumnStructure(CBandRange, true));
			structure.ColumnDic.Add(CBandCaption.Name, new ColumnStructure(CBandCaption, true));
			tableStructure = structure;
			return structure;
		}
		/// <summary>
		/// A null table gives an empty list rather than null.
		/// </summary>
		internal static List<EmissionFilter> GetInstance(DataTable table)
		{
			List<EmissionFilter> resultList = new List<EmissionFilter>();
			if (table == null) { return resultList; }
			foreach (DataRow row in table.Rows)
			{
				var col = EmissionFilter.GetInstance(row);
				if (col != null) { resultList.Add(col); }
			}
			return resultList;
		}

		/// <summary>
		/// Keys the result by ID; Dictionary.Add throws ArgumentException if two rows share an ID.
		/// </summary>
		internal static Dictionary<int, EmissionFilter> GetInstanceDic(DataTable table)
		{
			Dictionary<int, EmissionFilter> resultDic = new Dictionary<int, EmissionFilter>();
			if (table == null) { return resultDic; }
			foreach (DataRow row in table.Rows)
			{
				var col = EmissionFilter.GetInstance(row);
				if (col != null) { resultDic.Add(col.id, col); }
			}
			return resultDic;
		}

		/// <summary>
		/// Integer cells are first unboxed as long, because a boxed value unboxes only to its exact
		/// type, and then narrowed to int; a cell holding any other boxed type throws
		/// InvalidCastException. ID is read without a DBNull check. Optional columns are set only
		/// when not DBNull and otherwise stay null.
		/// </summary>
		internal static EmissionFilter GetInstance(DataRow row)
		{
			if (row == null) { return null; }
			EmissionFilter result = new EmissionFilter()
			{
				ID = (int)(long)row[CID.Name],
			};
			if (!(row[CName.Name] is DBNull)) { result.Name = (string)row[CName.Name]; }
			if (!(row[CManufacturer.Name] is DBNull)) { result.Manufacturer = (string)row[CManufacturer.Name]; }
			if (!(row[CBandCenter.Name] is DBNull)) { result.BandCenter = (int)(long)row[CBandCenter.Name]; }
			if (!(row[CBandRange.Name] is DBNull)) { result.BandRange = (int)(long)row[CBandRange.Name]; }
			if (!(row[CBandCaption.Name] is DBNull)) { result.BandCaption = (string)row[CBandCaption.Name]; }

			return result;
		}
		/// <summary>
		/// The values array is sized to the index map's count, and DbDataReader.GetValues copies
		/// only as many fields as fit, so every index in the map must be below that count.
		/// </summary>
		internal static List<EmissionFilter> GetInstance(DbDataReader reader)
		{
			List<EmissionFilter> resultList = new List<EmissionFilter>();
			if (reader == null) { return resultList; }
			// Reads the field instead of calling GetTableStructure, so the schema is there only if
			// GetTableStructure was called earlier.
			var columnToIndexDic = DatabaseAccessor.GetColumnToIndexDic(tableStructure, reader);
			while (reader.Read())
			{
				var values = new object[columnToIndexDic.Count];
				reader.GetValues(values);
				var col = GetInstance(values, columnToIndexDic);
				if (col != null) { resultList.Add(col); }
			}
			return resultList;
		}
		/// <summary>
		/// Same mapping as the DataRow overload, but each optional value is also skipped when it is
		/// a plain null. A column name missing from the map throws KeyNotFoundException.
		/// </summary>
		internal static EmissionFilter GetInstance(object[] values, Dictionary<string, int> columnToIndexDic)
		{
			if (values == null) { return null; }
			EmissionFilter result = new EmissionFilter()
			{
				ID = (int)(long)values[columnToIndexDic[CID.Name]],
			};

			object nameObj = values[columnToIndexDic[CName.Name]];
			if (!(nameObj is DBNull) && nameObj != null) { result.Name = (string)nameObj; }
			object manufacturerObj = values[columnToIndexDic[CManufacturer.Name]];
			if (!(manufacturerObj is DBNull) && manufacturerObj != null) { result.Manufacturer = (string)manufacturerObj; }
			object bandCenterObj = values[columnToIndexDic[CBandCenter.Name]];
			if (!(bandCenterObj is DBNull) && bandCenterObj != null) { result.BandCenter = (int)(long)bandCenterObj; }
			object bandRangeObj = values[columnToIndexDic[CBandRange.Name]];
			if (!(bandRangeObj is DBNull) && bandRangeObj != null) { result.BandRange = (int)(long)bandRangeObj; }
			object bandCaptionObj = values[columnToIndexDic[CBandCaption.Name]];
			if (!(bandCaptionObj is DBNull) && bandCaptionObj != null) { result.BandCaption = (string)bandCaptionObj; }

			return result;
		}
#endregion
	    /// <summary>
	    /// ID is added only when above 0, so a new object leaves it out. Each reference or nullable
	    /// field is added only when not null, so unset fields are left out of the list rather than
	    /// sent as null. Example: ID 0 with Name "X" and everything else null gives a single entry,
	    /// for Name.
	    /// </summary>
	    internal List<IColumnValue> GetColumnValue()
	    {
	        List<IColumnValue> columnValueList = new List<IColumnValue>();
            if(ID > 0){  columnValueList.Add(CID.ToColumnValue(id)); }
            if(name != null){  columnValueList.Add(CName.ToColumnValue(name)); }
            if(manufacturer != null){  columnValueList.Add(CManufacturer.ToColumnValue(manufacturer)); }
            if(bandCenter != null){  columnValueList.Add(CBandCenter.ToColumnValue(bandCenter.Value)); }
            if(bandRange != null){ columnValueList.Add(CBandRange.ToColumnValue(bandRange.Value)); }
            if(bandCaption != null) { columnValueList.Add(CBandCaption.ToColumnValue(bandCaption)); }

            return columnValueList;
        }

        /// <summary>
        /// Lists every public readable property by reflection, then the full type name, e.g. "ID=3,
        /// Name=..., Welbetor.LS.PFData.MetaData.EmissionFilter".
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
