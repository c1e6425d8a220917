/*
 * Records where one tile image sits, as a row of the TileLocation table. Each row ties an image
 * key to a tile image size record through TileImageID and adds a projection flag and type,
 * per-axis counts (XLoc, YLoc, ZLoc) and per-axis gap offsets. The static column definitions name
 * each column after its property, and GetTableStructure turns them into a cached schema with two
 * indexes that both start with TileImageID. The GetInstance overloads build instances from
 * DataTable rows or reader value arrays, and GetColumnValue does the reverse for writing. Identity
 * rests on ID alone, and Clone gives an independent copy.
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
  /// タイル撮影位置クラス
  /// </summary>
  public class TileLocation : IEquatable<TileLocation>, ICloneable {
    /// <summary>CID カラム定義</summary>
    internal static readonly ColumnDefine CID = new ColumnDefine(nameof(ID), typeof(int));
    /// <summary>CTileImageID カラム定義</summary>
    internal static readonly ColumnDefine CTileImageID = new ColumnDefine(nameof(TileImageID), typeof(int));
    /// <summary>CIsProjection カラム定義</summary>
    internal static readonly ColumnDefine CIsProjection = new ColumnDefine(nameof(IsProjection), typeof(bool));
    /// <summary>CProjectionType カラム定義</summary>
    internal static readonly ColumnDefine CProjectionType = new ColumnDefine(nameof(ProjectionType), typeof(string));
    /// <summary>CImageKey カラム定義</summary>
    internal static readonly ColumnDefine CImageKey = new ColumnDefine(nameof(ImageKey), typeof(int));
    /// <summary>CXLoc カラム定義</summary>
    internal static readonly ColumnDefine CXLoc = new ColumnDefine(nameof(XLoc), typeof(int));
    /// <summary>CYLoc カラム定義</summary>
    internal static readonly ColumnDefine CYLoc = new ColumnDefine(nameof(YLoc), typeof(int));
    /// <summary>CZLoc カラム定義</summary>
    internal static readonly ColumnDefine CZLoc = new ColumnDefine(nameof(ZLoc), typeof(int));
    /// <summary>CXOffset カラム定義</summary>
    internal static readonly ColumnDefine CXOffset = new ColumnDefine(nameof(XOffset), typeof(double));
    /// <summary>CYOffset カラム定義</summary>
    internal static readonly ColumnDefine CYOffset = new ColumnDefine(nameof(YOffset), typeof(double));
    /// <summary>CZOffset カラム定義</summary>
    internal static readonly ColumnDefine CZOffset = new ColumnDefine(nameof(ZOffset), typeof(double));

    /// <summary>テーブル名</summary>
    public const string Table_Name = "TileLocation";

    /// <summary>テーブル定義</summary>
    internal static TableStructure tableStructure;

    /// <summary>ID</summary>
    private int id;
    /// <summary>ID</summary>
    public int ID {
      get { return this.id; }
      set { this.id = value; }
    }

    /// <summary>TileImageSizeID</summary>
    private int tileImageID;
    /// <summary>TileImageSizeID</summary>
    public int TileImageID {
      get { return this.tileImageID; }
      set { this.tileImageID = value; }
    }

    /// <summary>射影画像フラグ</summary>
    private bool isProjection;
    /// <summary>射影画像フラグ</summary>
    public bool IsProjection {
      get { return this.isProjection; }
      set { this.isProjection = value; }
    }

    /// <summary>射影方法</summary>
    private string projectionType;
    /// <summary>射影方法</summary>
    public string ProjectionType {
      // Null when the stored column held no value. GetColumnValue then leaves this column out
      // instead of writing it.
      get { return this.projectionType; }
      set { this.projectionType = value; }
    }

    /// <summary>通常画像キー</summary>
    private int imageKey;
    /// <summary>通常画像キー</summary>
    public int ImageKey {
      get { return this.imageKey; }
      set { this.imageKey = value; }
    }

    /// <summary>帳票出力用個数 X方向</summary>
    private int xLoc;
    /// <summary>帳票出力用個数 X方向</summary>
    public int XLoc {
      get { return this.xLoc; }
      set { this.xLoc = value; }
    }

    /// <summary>帳票出力用個数 Y方向</summary>
    private int yLoc;
    /// <summary>帳票出力用個数 Y方向</summary>
    public int YLoc {
      get { return this.yLoc; }
      set { this.yLoc = value; }
    }

    /// <summary>帳票出力用個数 Z方向</summary>
    private int zLoc;
    /// <summary>帳票出力用個数 Z方向</summary>
    public int ZLoc {
      get { return this.zLoc; }
      set { this.zLoc = value; }
    }

    /// <summary>X方向オフセット（タイル画像間の隙間）</summary>
    private double xOffset;
    /// <summary>X方向オフセット（タイル画像間の隙間）</summary>
    public double XOffset {
      get { return this.xOffset; }
      set { this.xOffset = value; }
    }

    /// <summary>Y方向オフセット（タイル画像間の隙間）</summary>
    private double yOffset;
    /// <summary>Y方向オフセット（タイル画像間の隙間）</summary>
    public double YOffset {
      get { return this.yOffset; }
      set { this.yOffset = value; }
    }

    /// <summary>Z方向オフセット（タイル画像間の隙間）</summary>
    private double zOffset;
    /// <summary>Z方向オフセット（タイル画像間の隙間）</summary>
    public double ZOffset {
      get { return this.zOffset; }
      set { this.zOffset = value; }
    }

    /// <summary>ハッシュ文字列を取得します。</summary>
    /// <returns>ハッシュ文字列</returns>
    public override int GetHashCode() {
      // An int hashes to itself, so ID 12 gives 12; this keeps hashing in line with Equals, which
      // also looks only at the ID.
      return ID.GetHashCode();
    }

    /// <summary>指定オブジェクトが同じオブジェクトか判定を行います。</summary>
    /// <param name="obj">比較対象とするオブジェクト</param>
    /// <returns> 真―同じときは<see langword="true"/>、偽―異なるときは<see langword="false"/>。</returns>
    public override bool Equals(object obj) {
      // A null or non-TileLocation argument fails the type test, so the result is false and the
      // typed overload is never reached.
      return obj is TileLocation && this.Equals((TileLocation)obj);
    }

    /// <summary>指定オブジェクトが同じオブジェクトか判定を行います。</summary>
    /// <param name="other">比較対象とするオブジェクト</param>
    /// <returns>true:同じとき、false:異なるとき</returns>
    public bool Equals(TileLocation other) {
      // Only IDs are compared. Two unsaved locations that both still have ID 0 are therefore equal
      // even when every other field differs.
      return this.id == other.id;
    }

    /// <summary>テーブル構造を返します。</summary>
    /// <returns>テーブル構造。</returns>
    internal static TableStructure GetTableStructure() {
      // The schema is built once and then returned from the static field. The reader overload
      // below reads that field directly instead of calling this method.
      if (tableStructure != null) return tableStructure;

      var structure = new TableStructure() { TableName = Table_Name };
      // ID is the auto-increment primary key and is registered both as a primary key and in
      // ColumnDic, so the column dictionary covers all eleven columns.
      var pk = new ColumnStructure() { ColumnName = CID.Name, ColumnType = CID.DBStructureType, IsAutoIncrement = true, IsIdentity = true, IsNullValue = false, IsPrimaryKey = true };
      structure.PrimaryKeyList.Add(pk);
      structure.ColumnDic.Add(CID.Name, pk);
      structure.ColumnDic.Add(CTileImageID.Name, new ColumnStructure(CTileImageID));
      structure.ColumnDic.Add(CIsProjection.Name, new ColumnStructure(CIsProjection));
      // ProjectionType is the only column built with the extra true argument. It is also the only
      // column the readers accept as empty.
      structure.ColumnDic.Add(CProjectionType.Name, new ColumnStructure(CProjectionType, true));
      structure.ColumnDic.Add(CImageKey.Name, new ColumnStructure(CImageKey));
      structure.ColumnDic.Add(CXLoc.Name, new ColumnStructure(CXLoc));
      structure.ColumnDic.Add(CYLoc.Name, new ColumnStructure(CYLoc));
      structure.ColumnDic.Add(CZLoc.Name, new ColumnStructure(CZLoc));
      structure.ColumnDic.Add(CXOffset.Name, new ColumnStructure(CXOffset));
      structure.ColumnDic.Add(CYOffset.Name, new ColumnStructure(CYOffset));
      structure.ColumnDic.Add(CZOffset.Name, new ColumnStructure(CZOffset));
      // Both indexes start with TileImageID: one covers that column alone, and the other covers
      // TileImageID together with ImageKey and is built with its flag set to true.
      structure.IndexList.Add(new IndexStructure("Index_TileImageID", new string[] { CTileImageID.Name }, false));
      structure.IndexList.Add(new IndexStructure("Index_TileImageID_ImageKey", new string[] { CTileImageID.Name, CImageKey.Name }, true));
      tableStructure = structure;
      return structure;
    }

    /// <summary>
    /// データテーブルからインスタンスを作成します。
    /// </summary>
    /// <param name="table">データテーブル</param>
    /// <returns>インスタンス</returns>
    internal static List<TileLocation> GetInstance(DataTable table) {
      List<TileLocation> xList = new List<TileLocation>();

      if (table == null) return xList;

      foreach (DataRow row in table.Rows) {
        TileLocation task = GetInstance(row);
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
    internal static TileLocation GetInstance(DataRow row) {
      if (row == null) return null;
      // Integer columns must be boxed longs, which are unboxed to Int64 and then narrowed to int;
      // offsets must be boxed doubles. IsProjection arrives as a boxed decimal and is compared
      // with zero, so a stored 1 gives true and 0 gives false. Any other boxed type throws
      // InvalidCastException.
      var loc = new TileLocation() {
        ID = (Int32)(Int64)row[CID.Name],
        TileImageID = (Int32)(Int64)row[CTileImageID.Name],
        IsProjection = (decimal)row[CIsProjection.Name] > 0,
        ImageKey = (Int32)(Int64)row[CImageKey.Name],
        XLoc = (Int32)(Int64)row[CXLoc.Name],
        YLoc = (Int32)(Int64)row[CYLoc.Name],
        ZLoc = (Int32)(Int64)row[CZLoc.Name],
        XOffset = (Double)row[CXOffset.Name],
        YOffset = (Double)row[CYOffset.Name],
        ZOffset = (Double)row[CZOffset.Name],
      };
      // ProjectionType is read only when the column is not DBNull; otherwise the property keeps
      // its default of null.
      if (!(row[CProjectionType.Name] is DBNull)) {
        loc.ProjectionType = (String)row[CProjectionType.Name];
      }
      return loc;
    }

    /// <summary>
    /// DBReaderからインスタンスを作成します。
    /// </summary>
    /// <param name="reader">DBReader</param>
    /// <returns>インスタンス</returns>
    internal static List<TileLocation> GetInstance(DbDataReader reader) {
      List<TileLocation> xList = new List<TileLocation>();
      if (reader == null) return xList;

      // Reads the cached tableStructure field, so GetTableStructure must have been called before
      // this overload to fill it.
      var tmpDic = DatabaseAccessor.GetColumnToIndexDic(tableStructure, reader);
      while (reader.Read()) {
        // Each row gets its own array sized to the mapped column count; GetValues fills it, and
        // the array overload picks columns out by mapped index.
        Object[] values = new Object[tmpDic.Count];
        reader.GetValues(values);
        TileLocation task = GetInstance(values, tmpDic);
        if (task != null) {
          xList.Add(task);
        }
      }
      return xList;
    }

    /// <summary>
    /// データテーブルからインスタンスを作成します。
    /// </summary>
    /// <param name="table">データテーブル</param>
    /// <returns>インスタンス</returns>
    internal static List<TileLocation> GetInstanceDic(DataTable table) {
      // Returns a list built row by row, exactly as GetInstance(DataTable) does. Rows that share
      // an ID are all kept, and a null table gives an empty list.
      List<TileLocation> xList = new List<TileLocation>();

      if (table == null) return xList;

      foreach (DataRow row in table.Rows) {
        TileLocation task = GetInstance(row);
        if (task != null) {
          xList.Add(task);
        }
      }
      return xList;
    }

    /// <summary>
    /// Dicからインスタンスを作成します。
    /// </summary>
    /// <param name="values">行データ</param>
    /// <param name="columnToIndexDic">カラム名のIndexDic</param>
    /// <returns>インスタンス</returns>
    internal static TileLocation GetInstance(Object[] values, Dictionary<String, Int32> columnToIndexDic) {
      if (values == null) return null;
      // Every column is located by name through the index map, so a column absent from the map
      // throws KeyNotFoundException. The same boxed-type rules as the row overload apply,
      // including the decimal test for IsProjection.
      var loc = new TileLocation() {
        ID = (Int32)(Int64)values[columnToIndexDic[CID.Name]],
        TileImageID = (Int32)(Int64)values[columnToIndexDic[CTileImageID.Name]],
        IsProjection = (decimal)values[columnToIndexDic[CIsProjection.Name]] > 0,
        ImageKey = (Int32)(Int64)values[columnToIndexDic[CImageKey.Name]],
        XLoc = (Int32)(Int64)values[columnToIndexDic[CXLoc.Name]],
        YLoc = (Int32)(Int64)values[columnToIndexDic[CYLoc.Name]],
        ZLoc = (Int32)(Int64)values[columnToIndexDic[CZLoc.Name]],
        XOffset = (Double)values[columnToIndexDic[CXOffset.Name]],
        YOffset = (Double)values[columnToIndexDic[CYOffset.Name]],
        ZOffset = (Double)values[columnToIndexDic[CZOffset.Name]],
      };
      // ProjectionType is handled apart from the initializer, so that either DBNull or a plain
      // null leaves it unset. Its column must still be present in the map, or the lookup throws.
      var columnToIndex = columnToIndexDic[CProjectionType.Name];
      var value = values[columnToIndex];
      if (!(value is DBNull) && value != null) {
        loc.ProjectionType = (String)value;
      }
      return loc;
    }

    /// <summary>
    /// インスタンスの内容をカラム名がキーとなる値の辞書に返します。
    /// </summary>
    /// <returns>カラム名がキーとなる値の辞書</returns>
    internal virtual List<IColumnValue> GetColumnValue() {
      var dic = new List<IColumnValue>();
      // ID is written only when positive, so a new location with ID 0 leaves key assignment to the
      // database's auto-increment.
      if (this.ID > 0) dic.Add(CID.ToColumnValue(this.id));
      dic.Add(CTileImageID.ToColumnValue(this.tileImageID));
      dic.Add(CIsProjection.ToColumnValue(this.isProjection));
      dic.Add(CImageKey.ToColumnValue(this.imageKey));
      dic.Add(CXLoc.ToColumnValue(this.xLoc));
      dic.Add(CYLoc.ToColumnValue(this.yLoc));
      dic.Add(CZLoc.ToColumnValue(this.zLoc));
      dic.Add(CXOffset.ToColumnValue(this.xOffset));
      dic.Add(CYOffset.ToColumnValue(this.yOffset));
      dic.Add(CZOffset.ToColumnValue(this.zOffset));
      // ProjectionType is appended last and only when set. A new location with ID 0 and no
      // projection type gives nine values (TileImageID through ZOffset), while one with ID 5 and a
      // projection type gives eleven.
      if (this.projectionType != null) dic.Add(CProjectionType.ToColumnValue(this.projectionType));
      return dic;
    }

    /// <summary>オブジェクトを表す文字列を返します。</summary>
    /// <returns>クラス名とプロパティ情報。</returns>
    public override String ToString() {
      var type = this.GetType();
      var sb = new StringBuilder();
      // Every public readable property goes into the string, for example "ID=3, TileImageID=1,
      // ..., Welbetor.LS.PFData.MetaData.Ex.TileLocation".
      foreach (var prop in type.GetProperties(BindingFlags.Instance | BindingFlags.Public)) {
        if (prop.CanRead) {
          sb.Append(prop.Name + "=" + prop.GetValue(this) + ", ");
        }
      }
      // The full type name closes the string and follows the trailing ", " left by the last
      // property.
      sb.Append(type.FullName);
      return sb.ToString();
    }

    /// <summary>
    /// see ICloneable
    /// </summary>
    /// <returns>cloned object</returns>
    public Object Clone() {
      // MemberwiseClone copies every field. All of them are ints, doubles, a bool or an immutable
      // string, so the copy shares nothing changeable with its source. It keeps the same ID, so it
      // Equals the original.
      return this.MemberwiseClone();
    }



  }
}
