/*
 * Maps one row of the TileImage table onto an ImageInfo-derived object. It adds a parameter ID and
 * an optional default pixel value to the well, block, position, area, time point, channel and size
 * values held by the base type. GetTableStructure builds the layout from static column
 * definitions, adds three indexes and caches the result; the DbDataReader path reads the cached
 * field directly, so the structure must be built first. Every read path leaves X, Y, Time,
 * TimeSpan and DefaultPixelValue unset when the stored value is absent, GetColumnValue writes
 * those five only when they are set, and equality and hashing use ID alone.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Xml.Linq;
using PFUtility;
using Welbetor.LS.PFTile;
using Welbetor.LS.Utility.SQLite;
using Welbetor.LS.PFData.MetaData.Ex;
using Welbetor.LS.PFData;

namespace Welbetor.LS.PFData.MetaData.Ex
{
    /// <summary>
    /// タイル画像情報テーブルのデータを読み書きするクラスです。
    /// <br />
    /// </summary>
    public class TileImageInfo: ImageInfo,IEquatable<TileImageInfo> 
    {
        #region フィールド（メンバー変数）

        private int parameterID;

		/// <summary>
		/// Null until assigned. The property reports 0 while it is null, and GetColumnValue writes
		/// the column only once the field is non-null.
		/// </summary>
		private double? defaultPixelValue;

		#endregion

		#region フィールド（データベース系）

		/// <summary>テーブル名定義です。</summary>
		public const string Table_Name = "TileImage";

        /// <summary>
        /// The same names serve as lookup keys when reading. X, Y, Time, TimeSpan and
        /// DefaultPixelValue are the columns made nullable in GetTableStructure.
        /// </summary>
        internal static readonly Welbetor.LS.Utility.SQLite.ColumnDefine CID = new Welbetor.LS.Utility.SQLite.ColumnDefine("ID", typeof(int));
        internal static readonly Welbetor.LS.Utility.SQLite.ColumnDefine CWellID = new Welbetor.LS.Utility.SQLite.ColumnDefine("WellID", typeof(int));
        internal static readonly Welbetor.LS.Utility.SQLite.ColumnDefine CBlockID = new Welbetor.LS.Utility.SQLite.ColumnDefine("BlockID", typeof(int));
        internal static readonly Welbetor.LS.Utility.SQLite.ColumnDefine CColumn = new Welbetor.LS.Utility.SQLite.ColumnDefine("Column", typeof(int));
        internal static readonly Welbetor.LS.Utility.SQLite.ColumnDefine CRow = new Welbetor.LS.Utility.SQLite.ColumnDefine("Row", typeof(int));
        internal static readonly Welbetor.LS.Utility.SQLite.ColumnDefine CAreaIndex = new Welbetor.LS.Utility.SQLite.ColumnDefine("AreaIndex", typeof(int));
        internal static readonly Welbetor.LS.Utility.SQLite.ColumnDefine CTimePoint = new Welbetor.LS.Utility.SQLite.ColumnDefine("TimePoint", "Timepoint",typeof(int));
        internal static readonly Welbetor.LS.Utility.SQLite.ColumnDefine CCh = new Welbetor.LS.Utility.SQLite.ColumnDefine("Ch", typeof(int));
        internal static readonly Welbetor.LS.Utility.SQLite.ColumnDefine CX = new Welbetor.LS.Utility.SQLite.ColumnDefine("X", typeof(double));
        internal static readonly Welbetor.LS.Utility.SQLite.ColumnDefine CY = new Welbetor.LS.Utility.SQLite.ColumnDefine("Y", typeof(double));
        /// <summary>
        /// Time is written from a DateTimeOffset and read back by parsing a string, and TimeSpan is
        /// read back as an Int64 tick count. Both readers therefore depend on the storage format
        /// produced for these types.
        /// </summary>
        internal static readonly Welbetor.LS.Utility.SQLite.ColumnDefine CTime = new Welbetor.LS.Utility.SQLite.ColumnDefine("Time", typeof(DateTimeOffset));
        internal static readonly Welbetor.LS.Utility.SQLite.ColumnDefine CTimeSpan = new Welbetor.LS.Utility.SQLite.ColumnDefine("TimeSpan", typeof(TimeSpan));
        internal static readonly Welbetor.LS.Utility.SQLite.ColumnDefine CSizeID = new Welbetor.LS.Utility.SQLite.ColumnDefine("SizeID", typeof(int));
        internal static readonly Welbetor.LS.Utility.SQLite.ColumnDefine CParameterID = new Welbetor.LS.Utility.SQLite.ColumnDefine("ParameterID", typeof(int));
		internal static readonly Welbetor.LS.Utility.SQLite.ColumnDefine CDefaultPixelValue = new Welbetor.LS.Utility.SQLite.ColumnDefine("DefaultPixelValue", typeof(double));

		/// <summary>
		/// Cached table layout; null until GetTableStructure has run.
		/// </summary>
		internal static Welbetor.LS.Utility.SQLite.TableStructure tableStructure;

        #endregion

        #region プロパティ

        /// <summary>
        /// ParameterID
        /// </summary>
        public int ParameterID { get { return parameterID; } set { parameterID = value; } }

        /// <summary>
        /// AreaIndex
        /// </summary>
		public override int FieldIndex { get { return AreaIndex; } set { AreaIndex = value; } }

        /// <summary>
        /// DefaultPixelValue
        /// </summary>
        public double DefaultPixelValue { get { return defaultPixelValue == null ? 0d : (double)defaultPixelValue; } set { defaultPixelValue = value; } }
        /// <summary>
		/// PixelDataの幅
		/// </summary>
		public int Width { get { return Size.PixelWidth; } }
		/// <summary>
		/// PixelDataの高さ
		/// </summary>
		public int Height { get { return Size.PixelHeight; } }
        /// <summary>
		/// 常にnull
		/// </summary>
        public String FileName { get { return null; } }
        /// <summary>
		/// 常にfalse
		/// </summary>
        public Boolean Exist { get { return false; } }
        #endregion

        #region Methods
        /// <summary>
        /// Hash値取得用API。
        /// </summary>
        /// <returns>Hash値。</returns>
        public override int GetHashCode()
        {
            // Hash comes from ID alone, consistent with Equals(TileImageInfo).
            return ID.GetHashCode();
        }

        /// <summary>
        /// Equals。
        /// </summary>
        /// <param name="obj">比較元オブジェクト。</param>
        /// <returns>true:同じ、false:異なる。</returns>
        public override bool Equals(object obj)
        {
            // Only TileImageInfo instances can compare equal; null and other types give false.
            return obj is TileImageInfo && Equals((TileImageInfo)obj);
        }

        /// <summary>
        /// 型安全版Equals。
        /// </summary>
        /// <param name="other">比較元オブジェクト。</param>
        /// <returns>true:同じ、false:異なる。</returns>
        public bool Equals(TileImageInfo other)
        {
            // Instances with the same ID are equal whatever their other values; unsaved ones with
            // ID 0 all equal each other.
            return ID == other.ID;
        }
        #endregion
        #region データベースアクセス

        internal static TableStructure GetTableStructure()
        {
            // Later calls return the cached object, so changes to the returned structure persist
            // for every caller.
            if (TileImageInfo.tableStructure != null) return TileImageInfo.tableStructure;

            TableStructure table = new TableStructure() { TableName = Table_Name };

			// TileImageInfo
			ColumnStructure tableID = new ColumnStructure() {
				ColumnName = CID.Name, ColumnType = CID.DBStructureType,
				IsAutoIncrement = true, IsIdentity = true, IsNullValue = false, IsPrimaryKey = true
			};
			// ID is the only primary-key column and auto-increments; the same object is placed in
			// both the key list and the column dictionary.
			table.PrimaryKeyList.Add(tableID);
			table.ColumnDic.Add(CID.Name, tableID);

            table.ColumnDic.Add(CParameterID.Name, new ColumnStructure(CParameterID) );
            table.ColumnDic.Add(CWellID.Name, new ColumnStructure(CWellID));
            table.ColumnDic.Add(CBlockID.Name, new ColumnStructure(CBlockID) );
            table.ColumnDic.Add(CColumn.Name, new ColumnStructure(CColumn));
            table.ColumnDic.Add(CRow.Name, new ColumnStructure(CRow) );
            table.ColumnDic.Add(CAreaIndex.Name, new ColumnStructure(CAreaIndex));
            table.ColumnDic.Add(CTimePoint.Name, new ColumnStructure(CTimePoint));
            table.ColumnDic.Add(CCh.Name, new ColumnStructure(CCh));
            // These five columns accept NULL, matching the fields that may stay unset and that
            // GetColumnValue omits when null.
            table.ColumnDic.Add(CX.Name, new ColumnStructure(CX, isNullValue: true));
            table.ColumnDic.Add(CY.Name, new ColumnStructure(CY, isNullValue: true));
            table.ColumnDic.Add(CTime.Name, new ColumnStructure(CTime, isNullValue: true));
            table.ColumnDic.Add(CTimeSpan.Name, new ColumnStructure(CTimeSpan, isNullValue: true));
            table.ColumnDic.Add(CDefaultPixelValue.Name, new ColumnStructure(CDefaultPixelValue, isNullValue: true));
            table.ColumnDic.Add(CSizeID.Name, new ColumnStructure(CSizeID));

            // インデックス
            table.IndexList.Add(new IndexStructure("Index_Tile_Well_Time", new string[]{ CWellID.Name, CBlockID.Name, CTimePoint.Name, CParameterID.Name },false));
            // Each index leads with WellID and BlockID and ends with ParameterID; this one places
            // AreaIndex before TimePoint.
            table.IndexList.Add(new IndexStructure("Index_Tile_Area_Time", new string[]{ CWellID.Name, CBlockID.Name, CAreaIndex.Name, CTimePoint.Name, CParameterID.Name },false));
            
            // ColocalociseTileIinfo用のインデックス
            table.IndexList.Add(new IndexStructure("Index_Tile_Well_Area", new string[]{ CWellID.Name, CBlockID.Name, CAreaIndex.Name, CParameterID.Name }, false));


            // Cached only after the columns and all three indexes are added.
            TileImageInfo.tableStructure = table;

            return table;
        }
        internal static List<TileImageInfo> GetInstance(DataTable table)
        {
            List<TileImageInfo> list = new List<TileImageInfo>();
            // A null table gives an empty list rather than null.
            if (table == null) return list;

            foreach (var row in table.Rows)
            {
                // Rows enumerate as object and are cast to DataRow; the converter returns null
                // only for a null row, so only such rows are skipped.
                var i = GetInstance((DataRow)row);
                if (i != null) list.Add(i);
            }
            return list;
        }
        internal static TileImageInfo GetInstance(DataRow row)
        {
            if (row == null) return null;

            // Each required integer is unboxed as Int64 and then narrowed to Int32, so the column
            // must hold an Int64; a DBNull there throws InvalidCastException.
            var value = new TileImageInfo()
			{
				ID = (Int32)(Int64)row[CID.Name], 
                ParameterID = (Int32)(Int64)row[CParameterID.Name], 
                WellID = (Int32)(Int64)row[CWellID.Name],
                BlockID = (Int32)(Int64)row[CBlockID.Name],
                Column = (Int32)(Int64)row[CColumn.Name],
                Row = (Int32)(Int64)row[CRow.Name],
                AreaIndex = (Int32)(Int64)row[CAreaIndex.Name],
                TimePoint = (Int32)(Int64)row[CTimePoint.Name],
                Ch = (Int32)(Int64)row[CCh.Name],
                SizeID = (Int32)(Int64)row[CSizeID.Name],
			};
            // Optional columns are applied only when not DBNull; otherwise the property keeps the
            // value a new instance starts with.
            if (!(row[CX.Name] is DBNull)) value.X = (Double)row[CX.Name];
            if (!(row[CY.Name] is DBNull)) value.Y = (Double)row[CY.Name];
            // The stored text is parsed with DateTimeOffset.Parse, which applies the current
            // culture's formats.
            if (!(row[CTime.Name] is DBNull)) value.Time = DateTimeOffset.Parse ((String)row[CTime.Name]);
            // Rebuilt from a tick count, e.g. 600000000 ticks gives one minute.
            if (!(row[CTimeSpan.Name] is DBNull)) value.TimeSpan = new TimeSpan((Int64)row[CTimeSpan.Name]);
            // Setting the property stores a non-null value, so a stored 0 is written back by
            // GetColumnValue, while a stored NULL stays omitted.
            if (!(row[CDefaultPixelValue.Name] is DBNull)) value.DefaultPixelValue = (Double)row[CDefaultPixelValue.Name];
            return value;
        }
        internal static List<TileImageInfo> GetInstance(DbDataReader reader)
        {
            List<TileImageInfo> list = new List<TileImageInfo>();
            // A null reader yields an empty list.
            if (reader == null) return list;
            // Passes the cached field instead of calling GetTableStructure, so the field is null
            // unless GetTableStructure has already run.
            var columnToIndex = DatabaseAccessor.GetColumnToIndexDic(TileImageInfo.tableStructure, reader);
            while (reader.Read())
            {
                // Array length equals the number of mapped columns, and GetValues fills only as
                // many leading fields as fit, so the map's indices must fall below that count.
                var values = new object[columnToIndex.Count];
                reader.GetValues(values);
                var entity = GetInstance(values, columnToIndex);
                if (entity != null) list.Add(entity);
            }
            return list;
        }
        internal static TileImageInfo GetInstance(object[] values , Dictionary<string, int> columnToIndexDic)
        {
            if (values == null) return null;

            // Same unboxing as the DataRow overload, with each column located through
            // columnToIndexDic; a name missing from the map throws KeyNotFoundException.
            var value = new TileImageInfo()
            {
                ID = (Int32)(Int64)values[columnToIndexDic[CID.Name]],
                ParameterID = (Int32)(Int64)values[columnToIndexDic[CParameterID.Name]],
                WellID = (Int32)(Int64)values[columnToIndexDic[CWellID.Name]],
                BlockID = (Int32)(Int64)values[columnToIndexDic[CBlockID.Name]],
                Column = (Int32)(Int64)values[columnToIndexDic[CColumn.Name]],
                Row = (Int32)(Int64)values[columnToIndexDic[CRow.Name]],
                AreaIndex = (Int32)(Int64)values[columnToIndexDic[CAreaIndex.Name]],
                TimePoint = (Int32)(Int64)values[columnToIndexDic[CTimePoint.Name]],
                Ch = (Int32)(Int64)values[columnToIndexDic[CCh.Name]],
                SizeID = (Int32)(Int64)values[columnToIndexDic[CSizeID.Name]],
            };

            // Each optional value is skipped when it is DBNull or null, so a value array built
            // outside a data reader may use either to mark an absent value.
            var x = values[columnToIndexDic[CX.Name]];
            if (!(x is DBNull) && x != null ) value.X = (Double)x;

            var y = values[columnToIndexDic[CY.Name]];
            if (!(y is DBNull) && y != null) value.Y = (Double)y;

            var time = values[columnToIndexDic[CTime.Name]];
            // Same string parse and tick conversion as the DataRow overload.
            if (!(time is DBNull) && time != null) value.Time = DateTimeOffset.Parse((String)time);

            var timeSpan = values[columnToIndexDic[CTimeSpan.Name]];
            if (!(timeSpan is DBNull) && timeSpan != null) value.TimeSpan = new TimeSpan((Int64)timeSpan);

            var defaultPixelValue = values[columnToIndexDic[CDefaultPixelValue.Name]];
            if (!(defaultPixelValue is DBNull) && defaultPixelValue != null) value.DefaultPixelValue = (Double)defaultPixelValue;
            return value;
        }

        /// <summary>
        /// Builds the values to write. With ID 0 and all five optional fields null, the list holds
        /// the 9 fixed columns. A positive ID adds ID first, and each optional field that is set
        /// adds one more, up to 15.
        /// </summary>
        internal List<IColumnValue> GetColumnValue()
        {

            List<IColumnValue> list = new List<IColumnValue>();
            // インサート時にIDが1以上なら指定する
            if (this.ID > 0)
            {
                list.Add(CID.ToColumnValue(this.id));
            }
            list.Add(CParameterID.ToColumnValue(this.parameterID));
            list.Add(CWellID.ToColumnValue(this.wellID));
            list.Add(CBlockID.ToColumnValue(this.blockID));
            list.Add(CColumn.ToColumnValue(this.column));
            list.Add(CRow.ToColumnValue(this.row));
            list.Add(CAreaIndex.ToColumnValue(this.areaIndex));
            list.Add(CTimePoint.ToColumnValue(this.timePoint));
            list.Add(CCh.ToColumnValue(this.ch));
            list.Add(CSizeID.ToColumnValue(this.sizeID));

            // Optional values are added only when set, so a null field leaves its column out of
            // the list entirely.
            if (this.x != null) list.Add(CX.ToColumnValue(this.x));
            if (this.y != null) list.Add(CY.ToColumnValue(this.y));
            // Time and TimeSpan are unwrapped from their nullable form before conversion, while X,
            // Y and DefaultPixelValue are passed as nullable values.
            if (this.time != null) list.Add(CTime.ToColumnValue((DateTimeOffset)this.time));
            if (this.timeSpan!=null) list.Add(CTimeSpan.ToColumnValue((TimeSpan)this.timeSpan));
            if (this.defaultPixelValue!=null) list.Add(CDefaultPixelValue.ToColumnValue(this.defaultPixelValue));

            return list;
        }
        #endregion


        /// <summary>
        /// 保持している値のリストを返します。
        /// </summary>
        public override string ToString()
        {
            // Uses the runtime type, so subclasses also list their own public properties.
            Type t = this.GetType();
            StringBuilder sb = new StringBuilder();
            foreach (PropertyInfo p in t.GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                if (p.CanRead)
                {
                    // Every readable public instance property is included, so Width and Height are
                    // read through Size, and FileName and Exist appear as empty and False.
                    sb.Append(p.Name + "=" + p.GetValue(this) + ", ");
                }
            }
            sb.Append(t.FullName);
            return sb.ToString();
        }

        /// <summary>
        /// copy
        /// </summary>
        /// <returns></returns>
        public object Clone()
        {
            // Member-by-member copy that keeps ID, so the copy Equals the original; any
            // reference-typed member is shared with the original.
            return this.MemberwiseClone();
        }


        /// <summary>
        /// copy and a set of size id.
        /// </summary>
        public TileImageInfo Clone(TileImageSize size)
        {
            // Same shallow copy, after which only the copy's Size is replaced; the original keeps
            // its own Size.
            TileImageInfo cln = (TileImageInfo)this.MemberwiseClone();
            cln.Size = size;
            return cln;
        }



    }
}
