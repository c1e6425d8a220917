/*
 * Maps image pixel sizes to rows of a TileImageSize table. It is an ImageSize whose
 * region-of-interest settings are cleared when it is constructed, so only ID, PixelWidth and
 * PixelHeight are read or written. GetTableStructure builds the table schema and caches it. The
 * GetInstance overloads turn DataTable rows, or reader value arrays, back into instances, and
 * GetColumnValue turns an instance into column values for writing. Equality and hashing use ID
 * alone, so two instances with the same ID but different pixel sizes match as set members or
 * dictionary keys.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Reflection;
using System.Text;
using Welbetor.LS.Utility.SQLite;

namespace Welbetor.LS.PFData.MetaData.Ex {
  /// <summary>
  /// ImageSizeのハッシュを取るためだけのクラス
  /// </summary>
  public class TileImageSize : ImageSize, IEquatable<TileImageSize> {
    /// <summary>CID カラム定義</summary>
    internal new static readonly ColumnDefine CID = new ColumnDefine(nameof(ID), typeof(int));
    /// <summary>CPixelWidth カラム定義</summary>
    internal new static readonly ColumnDefine CPixelWidth = new ColumnDefine(nameof(PixelWidth), typeof(int));
    /// <summary>CPixelHeight カラム定義</summary>
    internal new static readonly ColumnDefine CPixelHeight = new ColumnDefine(nameof(PixelHeight), typeof(int));

    /// <summary>テーブル名</summary>
    public const string Table_Name = nameof(TileImageSize);

    /// <summary>テーブル定義</summary>
    internal static TableStructure tableStructure;

    /// <summary>constructor</summary>
    public TileImageSize() : base() {
      // Clearing the inherited region-of-interest settings leaves only the pixel dimensions, which
      // are the only size values this class maps to its table.
      this.EnabledROI = false;
      this.ROIX = null;
      this.ROIY = null;
      this.ROIWidth = null;
      this.ROIHeight = null;
    }

    /// <summary>ハッシュ文字列を取得します。</summary>
    /// <returns>ハッシュ文字列</returns>
    public override int GetHashCode() {
      // An int hashes to itself, so ID 7 gives hash 7; this agrees with Equals, which compares ID
      // and nothing else.
      return ID.GetHashCode();
    }

    /// <summary>指定オブジェクトが同じオブジェクトか判定を行います。</summary>
    /// <param name="obj">比較対象とするオブジェクト</param>
    /// <returns> 真―同じときは<see langword="true"/>、偽―異なるときは<see langword="false"/>。</returns>
    public override bool Equals(Object obj) {
      return obj is TileImageSize && this.Equals((TileImageSize)obj);
    }

    /// <summary>指定オブジェクトが同じオブジェクトか判定を行います。</summary>
    /// <param name="other">比較対象とするオブジェクト</param>
    /// <returns>true:同じとき、false:異なるとき</returns>
    public bool Equals(TileImageSize other) {
      return this.ID == other.ID;
    }

    /// <summary>
    /// テーブル構造を返します。
    /// </summary>
    /// <returns>テーブル構造。</returns>
    internal static TableStructure GetTableStructure() {
      // The schema is built once and kept in the static field, and later calls return that same
      // object; the reader overload reads this field directly.
      if (tableStructure != null) return tableStructure;

      var structure = new TableStructure() { TableName = Table_Name };
      // ID is the auto-increment primary key. It goes into both PrimaryKeyList and ColumnDic, so
      // the column dictionary lists all three columns.
      var pk = new ColumnStructure() { ColumnName = CID.Name, ColumnType = CID.DBStructureType, IsAutoIncrement = true, IsIdentity = true, IsNullValue = false, IsPrimaryKey = true };
      structure.PrimaryKeyList.Add(pk);
      structure.ColumnDic.Add(CID.Name, pk);
      structure.ColumnDic.Add(CPixelWidth.Name, new ColumnStructure(CPixelWidth));
      structure.ColumnDic.Add(CPixelHeight.Name, new ColumnStructure(CPixelHeight));
      tableStructure = structure;
      return structure;
    }

    /// <summary>
    /// データテーブルからインスタンスを作成します。
    /// </summary>
    /// <param name="table">データテーブル</param>
    /// <returns>インスタンス</returns>
    internal static List<TileImageSize> GetInstance(DataTable table) {
      List<TileImageSize> xList = new List<TileImageSize>();

      if (table == null) return xList;

      foreach (DataRow row in table.Rows) {
        TileImageSize task = GetInstance(row);
        if (task != null) {
          xList.Add(task);
        }
      }
      return xList;
    }

    /// <summary>
    /// 行データからインスタンスを作成します。
    /// </summary>
    /// <param name="row">行データ</param>
    /// <returns>インスタンス</returns>
    internal static TileImageSize GetInstance(DataRow row) {
      if (row == null) return null;
      // Each integer column must arrive boxed as a long. It is unboxed to Int64 and then narrowed
      // to int; unboxing a boxed long straight to int would throw InvalidCastException.
      return new TileImageSize() { ID = (Int32)(Int64)row[CID.Name], PixelWidth = (Int32)(Int64)row[CPixelWidth.Name], PixelHeight = (Int32)(Int64)row[CPixelHeight.Name] };
    }

    /// <summary>
    /// DBReaderからインスタンスを作成します。
    /// </summary>
    /// <param name="reader">DBReader</param>
    /// <returns>インスタンス</returns>
    internal static List<TileImageSize> GetInstance(DbDataReader reader) {
      List<TileImageSize> xList = new List<TileImageSize>();
      if (reader == null) return xList;

      // Reads the cached tableStructure field rather than calling GetTableStructure, so
      // GetTableStructure must already have run before this overload is used.
      var tmpDic = DatabaseAccessor.GetColumnToIndexDic(tableStructure, reader);
      while (reader.Read()) {
        // Each row gets a fresh array sized to the mapped column count; GetValues fills it, and
        // the array overload then reads columns by their mapped index.
        Object[] values = new Object[tmpDic.Count];
        reader.GetValues(values);
        TileImageSize task = GetInstance(values, tmpDic);
        if (task != null) {
          xList.Add(task);
        }
      }
      return xList;
    }

    /// <summary>
    /// データテーブルからIDをキーとするインスタンスの辞書を作成します。
    /// </summary>
    /// <param name="table">データテーブル</param>
    /// <returns>インスタンス</returns>
    internal static Dictionary<int, TileImageSize> GetInstanceDic(DataTable table) {
      Dictionary<int, TileImageSize> xDic = new Dictionary<int, TileImageSize>();

      if (table == null) return xDic;

      foreach (DataRow row in table.Rows) {
        TileImageSize size = GetInstance(row);
        if (size != null) {
          // Dictionary.Add throws ArgumentException if two rows carry the same ID, so every ID in
          // the table must be distinct.
          xDic.Add(size.ID, size);
        }
      }
      return xDic;
    }

    /// <summary>
    /// Dicからインスタンスを作成します。
    /// </summary>
    /// <param name="values">行データ</param>
    /// <param name="columnToIndexDic">カラム名のIndexDic</param>
    /// <returns>インスタンス</returns>
    internal static TileImageSize GetInstance(Object[] values, Dictionary<String, Int32> columnToIndexDic) {
      if (values == null) return null;
      // Each column is found by name in the index map, so a column missing from the map throws
      // KeyNotFoundException; values must be boxed longs, as in the row overload.
      var size = new TileImageSize() { ID = (Int32)(Int64)values[columnToIndexDic[CID.Name]], PixelWidth = (Int32)(Int64)values[columnToIndexDic[CPixelWidth.Name]], PixelHeight = (Int32)(Int64)values[columnToIndexDic[CPixelHeight.Name]] };

      return size;
    }

    /// <summary>
    /// インスタンスの内容をカラム名がキーとなる値の辞書に返します。
    /// </summary>
    /// <returns>カラム名がキーとなる値の辞書</returns>
    internal override List<IColumnValue> GetColumnValue() {
      var dic = new List<IColumnValue>();
      // ID is written only when it is positive. A new instance with ID 0 yields just PixelWidth
      // and PixelHeight (two values), which leaves the key to the database's auto-increment. A
      // stored instance with ID 5 yields three values.
      if (this.ID > 0) dic.Add(CID.ToColumnValue(this.id));
      dic.Add(CPixelWidth.ToColumnValue(this.pixelWidth));
      dic.Add(CPixelHeight.ToColumnValue(this.pixelHeight));
      return dic;
    }

    /// <summary>オブジェクトを表す文字列を返します。</summary>
    /// <returns>クラス名とプロパティ情報。</returns>
    public override String ToString() {
      var type = this.GetType();
      var sb = new StringBuilder();
      // Reflection lists every public readable instance property, inherited ImageSize properties
      // included. The type's full name is then appended after the last "name=value, " pair.
      foreach (var prop in type.GetProperties(BindingFlags.Instance | BindingFlags.Public)) {
        if (prop.CanRead) {
          sb.Append(prop.Name + "=" + prop.GetValue(this) + ", ");
        }
      }
      sb.Append(type.FullName);
      return sb.ToString();
    }
  }
}
