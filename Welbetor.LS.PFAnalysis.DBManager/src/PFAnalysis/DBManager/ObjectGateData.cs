/*
 * Holds one row of a per-object, per-gate table as a dictionary keyed by column name, and supplies
 * the schema and metadata needed to create and describe that table. The table name joins the
 * object name, the gate name and a fixed suffix, and GetTableStructure, GetTableInfo and
 * GetColumnsInfo all build on it or on the four column definitions. Reading goes through
 * GetInstance: a DataTable or DbDataReader is scanned, MakeConvertDic picks one converter per
 * column from the first row, and each row becomes a fresh instance by applying those converters.
 * Equality and hashing use only ID and ObjectID.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Text;
using Welbetor.LS.Utility.SQLite;

namespace Welbetor.LS.PFAnalysis.DBManager {

/// <summary>データ格納コンテキストを表す構造体</summary>
public struct ObjectGateData : IEquatable<ObjectGateData> {
    /// <summary>カラム名で識別される項目の辞書</summary>
    private Dictionary<string, object> dataDic;
    /// <summary>オブジェクトテーブル名の接尾辞の定義</summary>
    internal const string PreSuffix_Table_Name = "ObjectGateData";

    /// <summary>オブジェクトのテーブルのバージョン</summary>
    internal const string Table_Version = "1.0";

    /// <summary>辞書</summary>
    public Dictionary<string, object> DataDic { get => dataDic; set => dataDic = value; }

    /// <summary>ID</summary>
    public Int64 ID {
        // The getter unboxes the stored object, so the value under the ID key must be a boxed
        // Int64 exactly. A missing key yields 0 instead of an exception. All four properties need
        // DataDic to be assigned first, which each GetInstance factory does.
        get => (dataDic.ContainsKey(CID.Name)) ? (Int64)dataDic[CID.Name] : 0;
        // The struct holds only a reference to the dictionary, so copies of an instance share it,
        // and setting ID through one copy is seen by all of them.
        set => dataDic[CID.Name] = value;
    }

    /// <summary>回次</summary>
    public Int32 TimePoint {
        // Same pattern as ID, but the stored value must be a boxed Int32. This holds only when the
        // ColumnInfo given for TimePoint names Int32, because the converters produce that type.
        get => (dataDic.ContainsKey(CTimePoint.Name)) ? (Int32)dataDic[CTimePoint.Name] : 0;
        set => dataDic[CTimePoint.Name] = value;
    }

    /// <summary>ウェルID</summary>
    public Int32 WellID {
        // Like TimePoint, WellID must be stored as a boxed Int32 for the cast to succeed.
        get => (dataDic.ContainsKey(CWellID.Name)) ? (Int32)dataDic[CWellID.Name] : 0;
        set => dataDic[CWellID.Name] = value;
    }

    /// <summary>オブジェクトのID</summary>
    public Int64 ObjectID {
        // ObjectID is unboxed as Int64, so a value converted to any other integer width makes this
        // cast throw InvalidCastException.
        get => (dataDic.ContainsKey(CObjectID.Name)) ? (Int64)dataDic[CObjectID.Name] : 0;
        set => dataDic[CObjectID.Name] = value;
    }

    /// <summary>ID定義 Id:integer</summary>
    internal static readonly ColumnDefine CID = new ColumnDefine("ID", typeof(Int64));

    /// <summary>回次カラム名の定義 TimePoint:integer</summary>
    internal static readonly ColumnDefine CTimePoint = new ColumnDefine("TimePoint", "Timepoint", typeof(Int32));
    /// <summary>ウェルカラム名の定義 WellID:integer</summary>
    internal static readonly ColumnDefine CWellID = new ColumnDefine("WellID", typeof(Int32));
    /// <summary>オブジェクトカラム名の定義 ObjectID:biginteger</summary>
    internal static readonly ColumnDefine CObjectID = new ColumnDefine("ObjectID", typeof(Int64));

    #region Operator Overload
    /// <summary>ハッシュコードを取得します。</summary>
    /// <returns>hash code of this instance</returns>
    public override int GetHashCode() {
        // XOR of the same two keys that Equals compares keeps equal instances at equal hashes.
        // Because XOR is symmetric, swapping the ID and ObjectID values gives the same hash.
        return this.ID.GetHashCode() ^ this.ObjectID.GetHashCode();
    }
    /// <summary>現在のインスタンスがこのオブジェクトまたは別のオブジェクトと等しいかどうかを判断します。</summary>
    /// <param name="obj">このインスタンスを比較するオブジェクト</param>
    /// <returns>obj と現在のインスタンスが等しい場合は <c>true</c>、それ以外の場合は <c>false</c>。</returns>
    public override bool Equals(object obj) {
        // A boxed ObjectGateData passes the type test; any other object, including null, returns
        // false.
        if (!(obj is ObjectGateData)) { return false; }
        return this.Equals((ObjectGateData)obj);
    }
    /// <summary>対象オブジェクトが現在のオブジェクトと等しいかどうかを示す値を返します。</summary>
    /// <param name="other">このオブジェクトと比較するオブジェクト。</param>
    /// <returns>このオブジェクトと <paramref name="other"/> が等しい場合は <c>true</c>、それ以外の場合は <c>false</c> を返します。</returns>
    public bool Equals(ObjectGateData other) {
        // Only ID and ObjectID are compared, so two rows with different TimePoint or WellID but
        // the same pair are equal.
        if (this.ID != other.ID) return false;
        if (this.ObjectID != other.ObjectID) return false;
        //
        return true;
    }
    #endregion Operator Overload

    #region Get Instance
    /// <summary>文字列で識別されるテーブル名を取得する</summary>
    /// <param name="objectName">オブジェクト名</param>
    /// <param name="gateName">ゲート名</param>
    /// <returns>テーブル名</returns>
    internal static string Table_Name(string objectName, string gateName) { return objectName + gateName + PreSuffix_Table_Name; }

    /// <summary>オブジェクトテーブルを作成するための定義(TableStructure)を取得する</summary>
    /// <param name="objectName">オブジェクト名</param>
    /// <param name="gateName">ゲート名</param>
    /// <returns>オブジェクトテーブルを作成するための定義</returns>
    internal static TableStructure GetTableStructure(string objectName, string gateName) {
        // CreateTable文作成用のTableStructure
        TableStructure table = new TableStructure() {
            TableName = Table_Name(objectName, gateName)
        };

        // IDカラムの情報追加
        ColumnStructure idColumn = new ColumnStructure() { ColumnName = CID.Name, ColumnType = CID.DBStructureType, IsAutoIncrement = true, IsIdentity = true, IsNullValue = false, IsPrimaryKey = true };
        // ID is added both to the primary key list and to the column dictionary. The table name
        // comes from Table_Name: object "Cell" with gate "G1" gives "CellG1ObjectGateData".
        table.PrimaryKeyList.Add(idColumn);
        table.ColumnDic.Add(CID.Name, idColumn);
        //
        table.ColumnDic.Add(CTimePoint.Name, new ColumnStructure() { ColumnName = CTimePoint.Name, ColumnType = CTimePoint.DBStructureType, });
        // These three columns set only a name and a type; every other ColumnStructure setting
        // keeps its default.
        table.ColumnDic.Add(CWellID.Name, new ColumnStructure() { ColumnName = CWellID.Name, ColumnType = CWellID.DBStructureType, });
        table.ColumnDic.Add(CObjectID.Name, new ColumnStructure() { ColumnName = CObjectID.Name, ColumnType = CObjectID.DBStructureType, });

        // 作成
        table.IndexList.Add(new IndexStructure("Index_" + table.TableName + "_Time_Well", new string[] { CWellID.Name, CTimePoint.Name }, false));
        // The index lists WellID first and TimePoint second, so lookups by well, or by well and
        // time point together, can use it.
        return table;
    }
    /// <summary>MetaのTableInfo テーブルへの入力情報の取得</summary>
    /// <param name="objectName">オブジェクト名</param>
    /// <param name="caption">オブジェクトのキャプション</param>
    /// <param name="gateName">ゲート名</param>
    /// <param name="gateCaption">ゲートキャプション</param>
    /// <returns>MetaのTableInfo テーブルへの入力情報</returns>
    internal static TableInfo GetTableInfo(string objectName, string caption, string gateName, string gateCaption) {
        // Caption is built with the same concatenation as Name, so it also ends in the suffix:
        // caption "Cells" with gate caption "Gate A" gives "CellsGate AObjectGateData". SourceName
        // keeps the bare object name.
        TableInfo ret = new TableInfo() {
            Name = Table_Name(objectName, gateName),
            SourceName = objectName,
            Caption = Table_Name(caption, gateCaption),
            Version = Table_Version,
            OriginalType = EOriginalTableType.ObjectGateData,
            GateName = gateName,
            GateCaption = gateCaption,
            Type = ETableType.DataTable,
        };

        return ret;
    }

    /// <summary>MetaのColumnInfo テーブルへの入力情報の取得</summary>
    /// <param name="tableID">テーブルID</param>
    /// <returns>MetaのColumnInfo テーブルへの入力情報</returns>
    internal static List<ColumnInfo> GetColumnsInfo(int tableID) {
        // Builds one entry per column, in the same order the table structure adds them, with
        // tableID copied into each one. Only ID is marked primary, none is a feature, and all are
        // flagged Fixed.
        List<ColumnInfo> ret = new List<ColumnInfo>() {
            new ColumnInfo() {
                TableID = tableID, Name = CID.Name, Caption = CID.Caption, Type = CID.DataType, IsPrimary = true, IsFeature = false,
                DataFlags = EDataFlags.Fixed,
            },
            new ColumnInfo() {
                TableID = tableID, Name = CTimePoint.Name, Caption = CTimePoint.Caption, Type = CTimePoint.DataType, IsPrimary = false, IsFeature = false,
                DataFlags = EDataFlags.Fixed,
            },
            new ColumnInfo() {
                TableID = tableID, Name = CWellID.Name, Caption = CWellID.Caption, Type = CWellID.DataType, IsPrimary = false, IsFeature = false,
                DataFlags = EDataFlags.Fixed,
            },
            new ColumnInfo() {
                TableID = tableID, Name = CObjectID.Name, Caption = CObjectID.Caption, Type = CObjectID.DataType, IsPrimary = false, IsFeature = false,
                DataFlags = EDataFlags.Fixed,
            },
        };
        return ret;
    }

    /// <summary>テーブルから ObjectGateData のリストを取得する</summary>
    /// <param name="table">読み込んだ テーブル</param>
    /// <param name="columnInfoList">ObjectGateDataテーブルのColumnInfo</param>
    /// <returns>ObjectGateData のリスト</returns>
    internal static List<ObjectGateData> GetInstance(DataTable table, List<ColumnInfo> columnInfoList) {
        // A null table, or one with no rows, returns an empty list rather than null.
        List<ObjectGateData> ret = new List<ObjectGateData>();
        // 該当無し
        if (table == null || table.Rows.Count == 0) { return ret; }

        // 最初の1行からプロパティの存在と型とString -> 各型に変換する Funcionをあらかじめ決めておく
        DataRow rowFirst = table.Rows[0];
        // Converters are chosen once from the first row, so every row must store each column as
        // the same type. A column that is NULL in the first row gets a converter that checks each
        // value on its own.
        Dictionary<ColumnInfo, Func<object, object>> convertDic = MakeConvertDic(columnInfoList, rowFirst);

        // 各行の処理
        foreach (DataRow row in table.Rows) {
            long objectID = (Int64)row[CObjectID.Name];
            // Rows for which the per-row factory returns null are skipped; otherwise the list
            // keeps the table's row order.
            ObjectGateData? data = GetInstance(row, columnInfoList, convertDic);
            if (data == null) { continue; }
            //
            ret.Add(data.Value);
        }

        // 戻り値に格納して終わる
        return ret;
    }
    /// <summary>格納されている型から ColumnInfo の型へ変換するデリゲートの辞書を作成する</summary>
    /// <param name="columnInfoList">変換するオブジェクト</param>
    /// <param name="rowFirst">先頭データ</param>
    /// <returns>型表現と型変換Funcの辞書</returns>
    private static Dictionary<ColumnInfo, Func<object, object>> MakeConvertDic(List<ColumnInfo> columnInfoList, DataRow rowFirst) {
        // The keys are the ColumnInfo objects themselves, so the per-row GetInstance must be given
        // the same list used here.
        Dictionary<ColumnInfo, Func<object, object>> ret = new Dictionary<ColumnInfo, Func<object, object>>();
        // 各項目の処理
        foreach (ColumnInfo column in columnInfoList) {
            // Columns absent from the DataTable get no converter. The per-row GetInstance skips
            // them with the same test, which keeps the two in step.
            if (rowFirst.Table.Columns.Contains(column.Name)) {
                // データを取り出して型を検査する
                object firstValue = rowFirst[column.Name];
                // Each lambda captures the loop variable column; a foreach variable is fresh on
                // each iteration, so every converter keeps its own column and type. For example, a
                // first value of type Int64 in a column typed Int32 falls to the last branch, and
                // each later value then goes through Convert.ChangeType, turning 7L into 7. Only
                // the first-row NULL case checks each value again through ConvertValue.
                if (firstValue is DBNull || firstValue == null) {
                    // NULL はそのまま
                    ret.Add(column, (value) => { return ConvertValue(value, column.Type); });
                } else if (firstValue.GetType() == column.Type) {
                    // ColumnInfo の型に一致
                    ret.Add(column, (value) => { return value; });
                } else if (column.Type == typeof(DateTimeOffset)) {
                    // DateTimeOffset はテキストで格納されているので変換
                    ret.Add(column, (value) => { return DateTimeOffset.Parse((String)value); });
                } else if (column.Type.IsEnum) {
                    // Enum はテキストで格納されているので変換
                    ret.Add(column, (value) => { return Enum.Parse(column.Type, (String)value); });
                } else {
                    // それ以外なのでキャストして格納
                    ret.Add(column, (value) => { return Convert.ChangeType(value, column.Type); });
                }
            }
        }
        return ret;
    }

    /// <summary>値を1つずつ検査して ColumnInfo の型へ変換する</summary>
    /// <param name="value">変換するオブジェクト</param>
    /// <param name="type">ColumnInfo の型</param>
    /// <returns>変換結果</returns>
    internal static object ConvertValue(object value, Type type) {
        // The checks run in a fixed order: NULL becomes null, and a value already of the target
        // type is returned unchanged. DateTimeOffset and enum targets are parsed from text, and
        // anything else goes through Convert.ChangeType. A boxed Int64 of 3 with target Int32
        // reaches the last step and returns Int32 3.
        if (value is DBNull || value == null) { return null; }
        if (value.GetType() == type) { return value; }
        // The cast to String throws if a value that is not text reaches a DateTimeOffset or enum
        // target.
        if (type == typeof(DateTimeOffset)) { return DateTimeOffset.Parse((String)value); }
        if (type.IsEnum) { return Enum.Parse(type, (String)value); }
        return Convert.ChangeType(value, type);
    }

    /// <summary>DataRow から ObjectGateData を作成する</summary>
    /// <param name="row">読み込んだ テーブルの1行</param>
    /// <param name="columnInfoList">ObjectGateDataテーブルのColumnInfo</param>
    /// <param name="convertDic">型表現と型変換Funcの辞書</param>
    /// <returns>ObjectGateData</returns>
    internal static ObjectGateData? GetInstance(DataRow row, List<ColumnInfo> columnInfoList, Dictionary<ColumnInfo, Func<object, object>> convertDic) {
        // 該当無し
        if (row == null) { return null; }

        // 作成
        ObjectGateData objData = new ObjectGateData() { dataDic = new Dictionary<string, object>() };
        // Only ColumnInfo entries whose name exists in the row's table are stored, so DataDic may
        // lack keys, and the typed properties then report 0. Dictionary.Add throws if
        // columnInfoList names the same column twice.
        foreach (ColumnInfo column in columnInfoList) {
            if (row.Table.Columns.Contains(column.Name)) {
                object value = row[column.Name];
                // convertDic needs a converter for every column present here. That holds when it
                // came from MakeConvertDic with the same list and a row of the same table.
                objData.dataDic.Add(column.Name, convertDic[column](value));
            }
        }
        return objData;
    }

    /// <summary>DbDataReader から ObjectGateData のリストを取得する</summary>
    /// <param name="reader">読み込んだ テーブル</param>
    /// <param name="columnInfoList">ObjectGateDataテーブルのColumnInfo</param>
    /// <returns>ObjectGateData のリスト</returns>
    internal static List<ObjectGateData> GetInstance(DbDataReader reader, List<ColumnInfo> columnInfoList) {
        // A null reader returns an empty list. A reader with no rows also returns an empty list,
        // through the first Read below.
        List<ObjectGateData> ret = new List<ObjectGateData>();
        // 該当無し
        if (reader == null) { return ret; }
        // カラム番号とColumnInfo を対応付けた辞書を作成する
        Dictionary<int, ColumnInfo> indexToColumnDic = ColumnInfo.GetIndexToColumnDic(reader, columnInfoList);

        // 先頭の行から型に対応する変換辞書を作成する
        if (!reader.Read()) { return ret; }
        {
            // GetValues fills the array from ordinal 0 up to the array's length. Indexing by
            // pair.Key is therefore correct only when every mapped ordinal is below the
            // dictionary's count.
            object[] valuesFirst = new object[indexToColumnDic.Count];
            reader.GetValues(valuesFirst);
            // The first row is read once and serves both to choose the converters and as the first
            // result, since a forward-only reader cannot return to it.
            Dictionary<ColumnInfo, Func<object, object>> convertDic = MakeConvertDic(indexToColumnDic, valuesFirst);
            // 先頭の行の処理
            ObjectGateData? data = GetInstance(valuesFirst, indexToColumnDic, convertDic);
            if (data != null) { ret.Add(data.Value); }

            // 残りの行の処理
            while (reader.Read()) {
                // Each row gets its own array, and GetInstance then copies the converted values
                // into a new dictionary.
                object[] values = new object[indexToColumnDic.Count];
                reader.GetValues(values);
                ObjectGateData? data2 = GetInstance(values, indexToColumnDic, convertDic);
                if (data2 != null) { ret.Add(data2.Value); }
            }
        }

        //
        return ret;
    }
    /// <summary>格納されている型から ColumnInfo の型へ変換するデリゲートの辞書を作成する</summary>
    /// <param name="indexToColumnDic">カラム番号とColumnInfo を対応付けた辞書</param>
    /// <param name="valuesFirst">変換するオブジェクト</param>
    /// <returns>型表現と型変換Funcの辞書</returns>
    private static Dictionary<ColumnInfo, Func<object, object>> MakeConvertDic(Dictionary<int, ColumnInfo> indexToColumnDic, object[] valuesFirst) {
        // Unlike the DataRow version there is no presence test: every mapped column gets a
        // converter, chosen by the same rules from its value in the first row.
        Dictionary<ColumnInfo, Func<object, object>> ret = new Dictionary<ColumnInfo, Func<object, object>>();
        // 各項目の処理
        foreach (KeyValuePair<int, ColumnInfo> pair in indexToColumnDic) {
            ColumnInfo column = pair.Value;
            object firstValue = valuesFirst[pair.Key];
            if (firstValue is DBNull || firstValue == null) {
                // NULL はそのまま
                ret.Add(column, (value) => { return ConvertValue(value, column.Type); });
            } else if (firstValue.GetType() == column.Type) {
                // ColumnInfo の型に一致
                ret.Add(column, (value) => { return value; });
            } else if (column.Type == typeof(DateTimeOffset)) {
                // DateTimeOffset はテキストで格納されているので変換
                ret.Add(column, (value) => { return DateTimeOffset.Parse((String)value); });
            } else if (column.Type.IsEnum) {
                // Enum はテキストで格納されているので変換
                ret.Add(column, (value) => { return Enum.Parse(column.Type, (String)value); });
            } else {
                // それ以外なのでキャストして格納
                ret.Add(column, (value) => { return Convert.ChangeType(value, column.Type); });
            }
        }
        return ret;
    }

    /// <summary>object[] から ObjectGateData を取得する</summary>
    /// <param name="values">読み込んだ テーブルの1行</param>
    /// <param name="indexToColumnDic">カラム番号とColumnInfo を対応付けた辞書</param>
    /// <param name="convertDic">型表現と型変換Funcの辞書</param>
    /// <returns>ObjectGateData</returns>
    internal static ObjectGateData? GetInstance(object[] values, Dictionary<int, ColumnInfo> indexToColumnDic, Dictionary<ColumnInfo, Func<object, object>> convertDic) {
        // 該当無し
        if (values == null) { return null; }

        // 作成
        ObjectGateData objData = new ObjectGateData() { dataDic = new Dictionary<string, object>() };
        // Every entry of indexToColumnDic is stored under its column name, so the result has one
        // key per mapped column, including null entries for NULL values.
        foreach (KeyValuePair<int, ColumnInfo> pair in indexToColumnDic) {
            ColumnInfo column = pair.Value;
            object value = values[pair.Key];
            objData.dataDic.Add(column.Name, convertDic[column](value));
        }

        return objData;
    }

    /// <summary>object[] から ObjectGateData を取得する</summary>
    /// <param name="values">読み込んだ テーブルの1行</param>
    /// <param name="indexToColumnDic">カラム番号とColumnInfo を対応付けた辞書</param>
    /// <returns>ObjectGateData</returns>
    internal static ObjectGateData? GetInstance(object[] values, Dictionary<int, ColumnInfo> indexToColumnDic) {
        // 該当無し
        if (values == null) { return null; }

        // 作成
        ObjectGateData objData = new ObjectGateData() { dataDic = new Dictionary<string, object>() };
        // 各項目の処理
        foreach (KeyValuePair<int, ColumnInfo> pair in indexToColumnDic) {
            // This overload takes no converter dictionary. It tests each value's type on its own,
            // in the same order as ConvertValue, so columns whose stored type differs from row to
            // row are still converted, at the cost of repeating the tests for every value.
            ColumnInfo column = pair.Value;
            object value = values[pair.Key];
            // NULL is stored as a null entry rather than left out, so ContainsKey reports the
            // column as present.
            if (value is DBNull || value == null) {
                // NULL はそのまま
                objData.dataDic.Add(column.Name, null);
            } else if (value.GetType() == column.Type) {
                // ColumnInfo の型に一致
                objData.dataDic.Add(column.Name, value);
            } else if (column.Type == typeof(DateTimeOffset)) {
                // DateTimeOffset はテキストで格納されているので変換
                objData.dataDic.Add(column.Name, DateTimeOffset.Parse((String)value));
            } else if (column.Type.IsEnum) {
                // Enum はテキストで格納されているので変換
                objData.dataDic.Add(column.Name, Enum.Parse(column.Type, (String)value));
            } else {
                // それ以外なのでキャストして格納
                objData.dataDic.Add(column.Name, Convert.ChangeType(value, column.Type));
            }
        }

        return objData;
    }
    #endregion Get Instance
    /// <summary>文字列に変換する(デバッグ用)</summary>
    /// <returns>文字列に変換した結果</returns>
    public override string ToString() {
        // Appends Name=value for each readable public instance property, then the type name.
        // DataDic prints as the dictionary's type name, and the four typed getters read through
        // DataDic. Reflection does not guarantee the order of the properties.
        Type t = this.GetType();
        StringBuilder sb = new StringBuilder();
        foreach (var property in t.GetProperties(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance)) {
            if (!property.CanRead) { continue; }
            sb.Append(property.Name);
            sb.Append("=");
            sb.Append(property.GetValue(this));
            sb.Append(", ");
        }
        // The full type name follows the trailing ", " of the last property.
        sb.Append(t.FullName);
        //
        return sb.ToString();
    }
}


}
