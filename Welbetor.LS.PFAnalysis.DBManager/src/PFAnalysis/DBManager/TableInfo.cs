/*
 * Represents one row of the TableInfo metadata table, which records each table's name, source,
 * caption, original kind, gate, version and type, and it also describes itself. GetTableStructure
 * gives the table definition, and GetTableInfo and GetColumnsInfo give the row and the column
 * entries for this table under the fixed ID 2. Rows are read back from a DataTable or a
 * DbDataReader by GetInstance and written through GetColumnValue; OriginalType round-trips as its
 * enum name in text and Type as an integer. Equality and hashing use ID and Name. Clone makes a
 * memberwise copy, and since every field is an int, a string or an enum, the copy shares nothing
 * that can be changed in place.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Text;
using Welbetor.LS.Utility.SQLite;

namespace Welbetor.LS.PFAnalysis.DBManager
{
/// <summary>
/// テーブルのInfoを保存するテーブルの1行を表すクラス
/// </summary>
public class TableInfo : IEquatable<TableInfo>, ICloneable
{
    /// <summary>
    /// OMetaテーブル名
    /// </summary>
    public const string Table_Name = "TableInfo";
    /// <summary>このテーブルのバージョン</summary>
    internal const string Table_Version = "1.0";
    /// <summary>このテーブルのID</summary>
    internal const int Table_ID = 2;
    // IDの名前 ID:int32
    private int id;
    // 名前 Pfa_Scan_1_FlowWell:string
    private string name;
    // ソース名 Pfa_Scan_1 _FlowWell, _ScanTime, _Alarm:string
    private string sourceName;
    // キャプション 回次実績:string
    private string caption;
    // 元の種類 FlowWell, ScanTime, Alarm, Session:string
    private EOriginalTableType originalType;
    // その行が格納しているゲートのゲート名:string
    private string gateName;
    // その行が格納しているゲートのキャプション:string
    private string gateCaption;
    // バージョン 1.0:string
    private string version;
    // 種類 0.InfoTable, 1.DataTable:EOMetaTableType(int32)
    private ETableType type;
    // 説明:string
    private string description;

    /// <summary>
    /// ID
    /// </summary>
    public int ID { get => id; set => this.id = value; }
    /// <summary>
    /// 名前
    /// </summary>
    public string Name { get => name; set => this.name = value; }
    /// <summary>
    /// ソース名
    /// </summary>
    public string SourceName { get => sourceName; set => this.sourceName = value; }
    /// <summary>
    /// キャプション
    /// </summary>
    public string Caption { get => caption; set => this.caption = value; }
    /// <summary>
    /// 元の種類
    /// </summary>
    public EOriginalTableType OriginalType { get => originalType; set => this.originalType = value; }
    /// <summary>
    /// ゲート名
    /// </summary>
    public string GateName { get => gateName; set => this.gateName = value; }
    /// <summary>
    /// ゲートキャプション
    /// </summary>
    public string GateCaption { get => gateCaption; set => this.gateCaption = value; }

    /// <summary>
    /// バージョン
    /// </summary>
    public string Version { get => version; set => this.version = value; }
    /// <summary>
    /// 種類
    /// </summary>
    public ETableType Type { get => type; set => this.type = value; }
    /// <summary>
    /// 説明
    /// </summary>
    public string Description { get => description; set => this.description = value; }

    #region Operator Overload
    /// <summary>ハッシュコードを取得します。</summary>
    /// <returns>hash code of this instance</returns>
    public override int GetHashCode() {
        // ID and Name are combined by XOR, and a null name hashes like the empty string. Rows with
        // the same ID and a null or an empty name therefore share a hash but are unequal under
        // Equals, since null != "".
        int ret1 = this.ID.GetHashCode();
        int ret2 = (this.name == null) ? ("".GetHashCode()) : this.name.GetHashCode();
        //
        return (ret1 ^ ret2);
    }
    /// <summary>現在のインスタンスがこのオブジェクトまたは別のオブジェクトと等しいかどうかを判断します。</summary>
    /// <param name="obj">このインスタンスを比較するオブジェクト</param>
    /// <returns>obj と現在のインスタンスが等しい場合は <c>true</c>、それ以外の場合は <c>false</c>。 obj が <c>null</c> の場合、戻り値は <c>false</c>。</returns>
    public override bool Equals(object obj) {
        // Any object that is not a TableInfo, including null, is unequal; a derived type passes
        // the is test.
        if (!(obj is TableInfo)) { return false; }
        return this.Equals((TableInfo)obj);
    }
    /// <summary>対象オブジェクトが現在のオブジェクトと等しいかどうかを示す値を返します。</summary>
    /// <param name="other">このオブジェクトと比較するオブジェクト。</param>
    /// <returns>このオブジェクトと <paramref name="other"/> が等しい場合は <c>true</c>、それ以外の場合は <c>false</c> を返します。</returns>
    public bool Equals(TableInfo other) {
        // Name is compared with string equality, which is ordinal and case-sensitive. Every field
        // other than id and name is ignored.
        if (this.id != other.id) return false;
        if (this.name != other.name) return false;
        //
        return true;
    }
    #endregion Operator Overload
    #region Get Instance
    /// <summary>CreateTable文作成用のTableStructureを取得</summary>
    /// <returns>CreateTable文作成用のTableStructure</returns>
    internal static TableStructure GetTableStructure() {
        // CreateTable文作成用のTableStructure
        TableStructure table = new TableStructure() {
            TableName = Table_Name
        };

        // IDカラムの情報追加
        ColumnStructure idColumn = new ColumnStructure() { ColumnName = CID.Name, ColumnType = CID.DBStructureType, IsAutoIncrement = true, IsIdentity = true, IsNullValue = false, IsPrimaryKey = true };
        // ID is registered both as the primary key and as an ordinary column, with auto-increment,
        // so an insert that omits it gets a generated value. GetColumnValue omits it when ID is
        // not positive.
        table.PrimaryKeyList.Add(idColumn);
        table.ColumnDic.Add(CID.Name, idColumn);
        //
        table.ColumnDic.Add(CName.Name, new ColumnStructure() { ColumnName = CName.Name, ColumnType = CName.DBStructureType, });
        table.ColumnDic.Add(CSourceName.Name, new ColumnStructure() { ColumnName = CSourceName.Name, ColumnType = CSourceName.DBStructureType, });
        table.ColumnDic.Add(CCaption.Name, new ColumnStructure() { ColumnName = CCaption.Name, ColumnType = CCaption.DBStructureType, });
        table.ColumnDic.Add(COriginalType.Name, new ColumnStructure() { ColumnName = COriginalType.Name, ColumnType = COriginalType.DBStructureType, });
        // GateName and GateCaption are the only columns marked nullable; rows without a gate, such
        // as this table's own entry, store NULL there.
        table.ColumnDic.Add(CGateName.Name, new ColumnStructure() { ColumnName = CGateName.Name, ColumnType = CGateName.DBStructureType, IsNullValue = true });
        table.ColumnDic.Add(CGateCaption.Name, new ColumnStructure() { ColumnName = CGateCaption.Name, ColumnType = CGateCaption.DBStructureType, IsNullValue = true, });
        table.ColumnDic.Add(CVersion.Name, new ColumnStructure() { ColumnName = CVersion.Name, ColumnType = CVersion.DBStructureType, });
        table.ColumnDic.Add(CType.Name, new ColumnStructure() { ColumnName = CType.Name, ColumnType = CType.DBStructureType, });
        // Description defaults to the empty string when an insert leaves it out, which
        // GetColumnValue does when Description is null.
        table.ColumnDic.Add(CDescription.Name, new ColumnStructure() { ColumnName = CDescription.Name, ColumnType = CDescription.DBStructureType, DefaultValue = "" });

        // 作成
        return table;
    }

    /// <summary>このテーブル自身の情報のTableInfoを作成する</summary>
    /// <returns>このテーブル自身の情報のTableInfo</returns>
    internal static TableInfo GetTableInfo() {
        // The literal 2 equals Table_ID, so this row's ID matches the TableID given to every entry
        // of GetColumnsInfo. No gate name or caption is set, so both stay null and are left out on
        // write.
        TableInfo ret = new TableInfo() {
            ID = 2, Name = Table_Name, SourceName = Table_Name,
            Caption = Table_Name, Version = Table_Version,
            OriginalType = EOriginalTableType.TableInfo,
            Type = ETableType.InfoTable,
        };

        return ret;
    }

    /// <summary>このテーブル自身の情報のColumnInfoのリストを作成する</summary>
    /// <returns>このテーブル自身の情報のColumnInfoのリスト</returns>
    internal static List<ColumnInfo> GetColumnsInfo() {
        // Ten entries, one per column in the same order as GetTableStructure, all tied to
        // Table_ID, with only ID marked primary. GetInstance(DbDataReader) also uses this list to
        // map column names to reader positions.
        List<ColumnInfo> ret = new List<ColumnInfo>() {
            new ColumnInfo() {
                TableID = Table_ID, Name = CID.Name, Caption = CID.Caption, Type = CID.DataType, IsPrimary = true, IsFeature = false,
                DataFlags = EDataFlags.Fixed,
            },
            new ColumnInfo() {
                TableID = Table_ID, Name = CName.Name, Caption = CName.Caption, Type = CName.DataType, IsPrimary = false, IsFeature = false,
                DataFlags = EDataFlags.Fixed,
            },
            new ColumnInfo() {
                TableID = Table_ID, Name = CSourceName.Name, Caption = CSourceName.Caption, Type = CSourceName.DataType, IsPrimary = false, IsFeature = false,
                DataFlags = EDataFlags.Fixed,
            },
            new ColumnInfo() {
                TableID = Table_ID, Name = CCaption.Name, Caption = CCaption.Caption, Type = CCaption.DataType, IsPrimary = false, IsFeature = false,
                DataFlags = EDataFlags.Fixed,
            },
            new ColumnInfo() {
                TableID = Table_ID, Name = COriginalType.Name, Caption = COriginalType.Caption, Type = COriginalType.DataType, IsPrimary = false, IsFeature = false,
                DataFlags = EDataFlags.Fixed,
            },
            new ColumnInfo() {
                TableID = Table_ID, Name = CGateName.Name, Caption = CGateName.Caption, Type = CGateName.DataType, IsPrimary = false, IsFeature = false,
                DataFlags = EDataFlags.Fixed,
            },
            new ColumnInfo() {
                TableID = Table_ID, Name = CGateCaption.Name, Caption = CGateCaption.Caption, Type = CGateCaption.DataType, IsPrimary = false, IsFeature = false,
                DataFlags = EDataFlags.Fixed,
            },
            new ColumnInfo() {
                TableID = Table_ID, Name = CVersion.Name, Caption = CVersion.Caption, Type = CVersion.DataType, IsPrimary = false, IsFeature = false,
                DataFlags = EDataFlags.Fixed,
            },
            new ColumnInfo() {
                TableID = Table_ID, Name = CType.Name, Caption = CType.Caption, Type = CType.DataType, IsPrimary = false, IsFeature = false,
                DataFlags = EDataFlags.Fixed,
            },
            new ColumnInfo() {
                TableID = Table_ID, Name = CDescription.Name, Caption = CDescription.Caption, Type = CDescription.DataType, IsPrimary = false, IsFeature = false,
                DataFlags = EDataFlags.Fixed,
            }
        };

        return ret;
    }

    /// <summary>DataTable から TableInfo のリストを取得する</summary>
    /// <param name="table">読み込んだ TableInfo テーブル</param>
    /// <returns>TableInfo のリスト</returns>
    internal static List<TableInfo> GetInstance(DataTable table) {
        // A null table gives an empty list; rows for which the per-row factory returns null are
        // skipped.
        List<TableInfo> ret = new List<TableInfo>();
        // 該当無し
        if (table == null) { return ret; }
        //
        foreach (DataRow row in table.Rows) {
            TableInfo info = GetInstance(row);
            if (info == null) { continue; }
            ret.Add(info);
        }
        return ret;
    }

    /// <summary>DataRow から TableInfo を作成する</summary>
    /// <param name="row">読み込んだ TableInfo テーブルの1行</param>
    /// <returns>TableInfo</returns>
    internal static TableInfo GetInstance(DataRow row) {
        // 該当無し
        if (row == null) { return null; }

        // 作成
        TableInfo info = new TableInfo() {
            ID = (int)(Int64)row[CID.Name],
            Name = (string)row[CName.Name],
            SourceName = (string)row[CSourceName.Name],
            Caption = (string)row[CCaption.Name],
            OriginalType = (EOriginalTableType)Enum.Parse(COriginalType.DataType,(string)row[COriginalType.Name]),
            Version = (string)row[CVersion.Name],
            Type = (ETableType)Enum.ToObject(CType.DataType, (Int64)row[CType.Name]),
            Description = (string)row[CDescription.Name],
        };
        //
        if (!(row[CGateName.Name] is DBNull)) { info.GateName = (string)row[CGateName.Name]; }
        // Only the gate columns are tested for DBNull, and they stay null when the stored value is
        // NULL. The initializer above unboxes ID and Type as Int64, then narrows ID to int and
        // maps Type through Enum.ToObject, while OriginalType is parsed from its stored name.
        if (!(row[CGateCaption.Name] is DBNull)) { info.GateCaption = (string)row[CGateCaption.Name]; }

        //
        return info;
    }

    /// <summary>DbDataReader から TableInfo のリストを取得する</summary>
    /// <param name="reader">読み込んだ TableInfo テーブル</param>
    /// <returns>TableInfo のリスト</returns>
    internal static List<TableInfo> GetInstance(DbDataReader reader) {
        List<TableInfo> ret = new List<TableInfo>();
        // 該当無し
        if (reader == null) { return ret; }
        // The map is built from this table's own ten column definitions, so values are found by
        // column name rather than by position in the query.
        Dictionary<string, int> columnToIndexDic = ColumnInfo.GetColumnToIndexDic(reader, GetColumnsInfo());
        //
        while (reader.Read()) {
            // The array is sized to the number of mapped columns, and GetValues fills it from
            // ordinal 0. A mapped index is read only if it is below that count.
            object[] values = new object[columnToIndexDic.Count];
            reader.GetValues(values);
            // This factory returns null only for a null array; such rows are skipped.
            TableInfo info = GetInstance(values, columnToIndexDic);
            if (info == null) { continue; }
            //
            ret.Add(info);
        }
        return ret;
    }

    /// <summary>Object 配列から TableInfo を作成する</summary>
    /// <param name="values">読み込んだ TableInfo テーブルの1行</param>
    /// <param name="columnToIndexDic">カラム名から格納される配列のインデックスへの変換辞書</param>
    /// <returns>TableInfo</returns>
    internal static TableInfo GetInstance(object[] values, Dictionary<string, int> columnToIndexDic) {
        // 該当無し
        if (values == null) { return null; }

        // 作成
        TableInfo info = new TableInfo() {
            ID = (Int32)(Int64)values[columnToIndexDic[CID.Name]],
            Name = (string)values[columnToIndexDic[CName.Name]],
            SourceName = (string)values[columnToIndexDic[CSourceName.Name]],
            Caption = (string)values[columnToIndexDic[CCaption.Name]],
            OriginalType = (EOriginalTableType)Enum.Parse(COriginalType.DataType,(string)values[columnToIndexDic[COriginalType.Name]]),
            Version = (string)values[columnToIndexDic[CVersion.Name]],
            Type = (ETableType)Enum.ToObject(CType.DataType, (Int64)values[columnToIndexDic[CType.Name]]),
            Description = (string)values[columnToIndexDic[CDescription.Name]],
        };

        // ゲート名とゲートキャプションの取得
        object gateNameObj = values[columnToIndexDic[CGateName.Name]];
        // For the gate fields, both DBNull and plain null count as missing and leave the property
        // null; a NULL GateName stays null and GetColumnValue leaves it out again on write. The
        // lookups above throw KeyNotFoundException if columnToIndexDic lacks any of the ten names.
        if (!(gateNameObj is DBNull) && gateNameObj != null) {
            info.GateName = (string)gateNameObj;
        }
        object gateCaptionObj = values[columnToIndexDic[CGateCaption.Name]];
        if (!(gateCaptionObj is DBNull) && gateCaptionObj!=null) {
            info.GateCaption = (string)gateCaptionObj;
        }

        return info;
    }

    #endregion Get Instance

    #region Get DB IO Value
    /// <summary>テーブルへの入力値を取得</summary>
    /// <returns>テーブルへの入力値</returns>
    internal List<IColumnValue> GetColumnValue() {
        // Builds the values written to the table. ID is added only when it is positive, so a new
        // instance with ID 0 lets the auto-increment column assign one. For example, ID 0 with no
        // gate and no description yields six values: Name, SourceName, Caption, OriginalType,
        // Version and Type.
        List<IColumnValue> ret = new List<IColumnValue>();
        // ID
        if (ID > 0) { ret.Add(CID.ToColumnValue(id)); }
        //
        ret.Add(CName.ToColumnValue(name));
        ret.Add(CSourceName.ToColumnValue(sourceName));
        ret.Add(CCaption.ToColumnValue(caption));
        // The enum is written as its name, the form that Enum.Parse reads back in GetInstance.
        ret.Add(COriginalType.ToColumnValue(originalType.ToString()));
        // Null gate fields are left out, so those nullable columns stay NULL on insert.
        if (GateName != null) { ret.Add(CGateName.ToColumnValue(gateName)); }
        if (GateCaption != null) { ret.Add(CGateCaption.ToColumnValue(gateCaption)); }
        ret.Add(CVersion.ToColumnValue(version));
        // Type is written as Int32; the readers unbox it as Int64 and rebuild the enum with
        // Enum.ToObject.
        ret.Add(CType.ToColumnValue((Int32)type));
        // A null description is left out, so the column default "" applies.
        if (Description != null) { ret.Add(CDescription.ToColumnValue(description)); }

        return ret;
    }
    #endregion Get DB IO Value
    #region Copy
    /// <summary>文字列に変換する(デバッグ用)</summary>
    /// <returns>文字列に変換した結果</returns>
    public override string ToString() {
        // Appends Name=value for each readable public instance property, in an order reflection
        // does not guarantee. StringBuilder.Append of a null value adds nothing, so an unset
        // GateName shows as "GateName=, ".
        Type t = this.GetType();
        StringBuilder sb = new StringBuilder();
        foreach (var property in t.GetProperties(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance)) {
            if (!property.CanRead) { continue; }
            sb.Append(property.Name);
            sb.Append("=");
            sb.Append(property.GetValue(this));
            sb.Append(", ");
        }
        // The full type name ends the text.
        sb.Append(t.FullName);
        //
        return sb.ToString();
    }

    /// <summary>クローンを作成します。</summary>
    /// <returns>クローンは、インスタンスの値を持つ新しいオブジェクト参照です。</returns>
    public object Clone() { return this.MemberwiseClone(); }
    #endregion Copy

    #region Column Define
    /// <summary>ID定義 ID:integer</summary>
    internal static readonly ColumnDefine CID = new ColumnDefine("ID", typeof(Int32));
    /// <summary>名前カラムの定義 Name:text</summary>
    internal static readonly ColumnDefine CName = new ColumnDefine("Name", typeof(string));
    /// <summary>ソース名カラムの定義 SourceName:text</summary>
    internal static readonly ColumnDefine CSourceName = new ColumnDefine("SourceName", typeof(string));
    /// <summary>キャプションカラムの定義 Caption:text</summary>
    internal static readonly ColumnDefine CCaption = new ColumnDefine("Caption", typeof(string));
    /// <summary>元の種類カラムの定義 OriginalType:text</summary>
    internal static readonly ColumnDefine COriginalType = new ColumnDefine("OriginalType", typeof(EOriginalTableType), typeof(string));
    /// <summary>ゲート名カラムの定義 GateName:text</summary>
    internal static readonly ColumnDefine CGateName = new ColumnDefine("GateName", typeof(string));
    /// <summary>ゲートキャプションカラムの定義 GateCaption:text</summary>
    internal static readonly ColumnDefine CGateCaption = new ColumnDefine("GateCaption", typeof(string));
    /// <summary>バージョンカラムの定義 Version:text</summary>
    internal static readonly ColumnDefine CVersion = new ColumnDefine("Version", typeof(string));
    /// <summary>種類カラムの定義 Type:integer</summary>
    internal static readonly ColumnDefine CType = new ColumnDefine("Type", typeof(ETableType), typeof(Int32));
    /// <summary>説明カラムの定義 Description:text</summary>
    internal static readonly ColumnDefine CDescription = new ColumnDefine("Description", typeof(string));
    #endregion Column Define
}
}
