/*
 * Maps rows of the table-metadata table to and from objects of this class, and also describes that
 * table's own schema and its own metadata row. Every column is named once through the static
 * ColumnDefine fields. The schema builder, the column list, the read casts in the GetInstance
 * overloads and GetColumnValue all reuse those fields, so they must be kept in step when a column
 * is added or its stored type changes. Reads arrive as a DataTable, as a DataRow, as a
 * DbDataReader or as a raw value array; all of them end in the same casts. Writes leave out unset
 * values so that database defaults and the auto-increment ID can take effect. Equality and hashing
 * depend only on ID and Name.
 */
using System;
using System.Data;
using System.Collections.Generic;
using System.Text;
using System.Data.Common;
using Welbetor.LS.ICM.Analysis.DBManager.Basic;

namespace Welbetor.LS.ICM.Analysis.DBManager
{
    /// <summary>
    /// テーブル情報データクラス
    /// </summary>
    public class TableInfo : IEquatable<TableInfo>
    {
        #region 定数

        /// <summary>
        /// テーブル名
        /// </summary>
        public const string Table_Name = "TableInfo";

        /// <summary>
        /// テーブルバージョン
        /// </summary>
        internal const string Table_Version = "1.0";

        /// <summary>
        /// テーブルID
        /// </summary>
        internal const int Table_ID = 2;

        #endregion      //-------------------------------------------------------------

        #region フィルド定義

        /// <summary>
        /// テーブル定義IDのメンバー変数
        /// </summary>
        int id;

        /// <summary>
        /// テーブル名のメンバー変数
        /// </summary>
        string name;

        /// <summary>
        /// テーブルソース名のメンバー変数
        /// </summary>
        string sourceName;

        /// <summary>
        /// キャプションのメンバー変数
        /// </summary>
        string caption;

        /// <summary>
        /// テーブルの種類のメンバー変数
        /// </summary>
        EOriginalTableType originalType;

        /// <summary>
        /// テーブルバージョンのメンバー変数
        /// </summary>
        string version;

        /// <summary>
        /// テーブルタイプのメンバー変数
        /// </summary>
        ETableType type;

        /// <summary>
        /// サマリrow Avgの計算有無のメンバー変数
        /// </summary>
        bool? calcStatisticsWT;

        /// <summary>
        /// サマリcolumn Avgの計算有無のメンバー変数
        /// </summary>
        bool? calcStatisticsW;

        /// <summary>
        /// テーブルの説明のメンバー変数
        /// </summary>
        string description;

        #endregion      //-------------------------------------------------------------

        #region プロパティ定義

        /// <summary>
        /// テーブル定義IDのプロパティ定義
        /// </summary>
        public int ID
        {
            // A value of 0 or below counts as "not yet assigned": GetColumnValue leaves the ID
            // out, so the auto-increment column in GetTableStructure supplies it on insert.
            get { return this.id; }
            set
            {
                this.id = value;
            }
        }

        /// <summary>
        /// テーブル名のプロパティ定義
        /// </summary>
        public string Name
        {
            get { return this.name; }
            set
            {
                this.name = value;
            }
        }

        /// <summary>
        /// テーブルソース名のプロパティ定義
        /// </summary>
        public string SourceName
        {
            get { return this.sourceName; }
            set
            {
                this.sourceName = value;
            }
        }

        /// <summary>
        /// キャプションのプロパティ定義
        /// </summary>
        public string Caption
        {
            get { return this.caption; }
            set
            {
                this.caption = value;
            }
        }

        /// <summary>
        /// テーブルの種類のプロパティ定義
        /// </summary>
        public EOriginalTableType OriginalType
        {
            get { return this.originalType; }
            set
            {
                this.originalType = value;
            }
        }

        /// <summary>
        /// テーブルバージョンのプロパティ定義
        /// </summary>
        public string Version
        {
            get { return this.version; }
            set
            {
                this.version = value;
            }
        }

        /// <summary>
        /// テーブルタイプのプロパティ定義
        /// </summary>
        public ETableType Type
        {
            get { return this.type; }
            set
            {
                this.type = value;
            }
        }

        /// <summary>
        /// サマリrow Avgの計算有無のプロパティ定義
        /// </summary>
        public bool? CalcStatisticsWT
        {
            // Null means "not set", and GetColumnValue then leaves the column out so the stored
            // default "0" applies; true or false are written explicitly.
            get { return this.calcStatisticsWT; }
            set
            {
                this.calcStatisticsWT = value;
            }
        }

        /// <summary>
        /// サマリcolumn Avgの計算有無のプロパティ定義
        /// </summary>
        public bool? CalcStatisticsW
        {
            get { return this.calcStatisticsW; }
            set
            {
                this.calcStatisticsW = value;
            }
        }

        /// <summary>
        /// テーブルの説明のプロパティ定義
        /// </summary>
        public string Description
        {
            // Null is allowed here; GetColumnValue then omits the column and the schema default of
            // an empty string is used, but reading such a row back requires a string, not DBNull.
            get { return this.description; }
            set
            {
                this.description = value;
            }
        }

        #endregion      //-------------------------------------------------------------
        #region データ入力

        /// <summary>
        /// Builds the physical schema of this table with one ColumnStructure per ColumnDefine, in
        /// the same order as GetColumnsInfo. ID is the only primary key and is an auto-increment
        /// identity that cannot be null; all other columns use the default flags.
        /// </summary>
        internal static TableStructure GetTableStructure()
        {
            TableStructure tableStructure = new TableStructure() { TableName = TableInfo.Table_Name };

            ColumnStructure IDColumn = new ColumnStructure()
            {
                ColumnName = TableInfo.CID.Name,
                ColumnType = TableInfo.CID.DBStructureType,
                IsAutoIncrement = true,
                IsIdentity = true,
                IsNullValue = false,
                IsPrimaryKey = true
            };

            // The ID column object is put both in the primary key list and in the column
            // dictionary, so both refer to the same instance.
            tableStructure.PrimaryKeyList.Add(IDColumn);
            tableStructure.ColumnDic.Add(IDColumn.ColumnName, IDColumn);

            tableStructure.ColumnDic.Add(TableInfo.CName.Name, new ColumnStructure()
            {
                ColumnName = TableInfo.CName.Name,
                ColumnType = TableInfo.CName.DBStructureType,
            });

            tableStructure.ColumnDic.Add(TableInfo.CSourceName.Name, new ColumnStructure()
            {
                ColumnName = TableInfo.CSourceName.Name,
                ColumnType = TableInfo.CSourceName.DBStructureType,
            });

            tableStructure.ColumnDic.Add(TableInfo.CCaption.Name, new ColumnStructure()
            {
                ColumnName = TableInfo.CCaption.Name,
                ColumnType = TableInfo.CCaption.DBStructureType,
            });

            tableStructure.ColumnDic.Add(TableInfo.COriginalType.Name, new ColumnStructure()
            {
                ColumnName = TableInfo.COriginalType.Name,
                ColumnType = TableInfo.COriginalType.DBStructureType,
            });

            tableStructure.ColumnDic.Add(TableInfo.CVersion.Name, new ColumnStructure()
            {
                ColumnName = TableInfo.CVersion.Name,
                ColumnType = TableInfo.CVersion.DBStructureType,
            });

            tableStructure.ColumnDic.Add(TableInfo.CType.Name, new ColumnStructure()
            {
                ColumnName = TableInfo.CType.Name,
                ColumnType = TableInfo.CType.DBStructureType,
            });

            // The two statistics flags default to "0" in storage. When read back, they become
            // false because only values greater than 0 count as true.
            tableStructure.ColumnDic.Add(TableInfo.CCalcStatisticsWT.Name, new ColumnStructure()
            {
                ColumnName = TableInfo.CCalcStatisticsWT.Name,
                ColumnType = TableInfo.CCalcStatisticsWT.DBStructureType,
                DefaultValue = "0",
            });

            tableStructure.ColumnDic.Add(TableInfo.CCalcStatisticsW.Name, new ColumnStructure()
            {
                ColumnName = TableInfo.CCalcStatisticsW.Name,
                ColumnType = TableInfo.CCalcStatisticsW.DBStructureType,
                DefaultValue = "0",
            });

            // An empty-string default lets an insert without a description still produce a string.
            // The read casts need that, because they assume no DBNull.
            tableStructure.ColumnDic.Add(TableInfo.CDescription.Name, new ColumnStructure()
            {
                ColumnName = TableInfo.CDescription.Name,
                ColumnType = TableInfo.CDescription.DBStructureType,
                DefaultValue = "",
            });

            return tableStructure;
        }

        /// <summary>
        /// utbl_TableInfoテーブル情報データクラスのデフォルト値を取得
        /// </summary>
        internal static TableInfo GetTableInfo()
        {
            // Describes this metadata table itself as a row with fixed ID 2, using the table name
            // as name, source name and caption. Description stays null, so GetColumnValue writes
            // no description for this row.
            return new TableInfo()
            {
                ID = TableInfo.Table_ID,
                Name = TableInfo.Table_Name,
                SourceName = TableInfo.Table_Name,
                Caption = TableInfo.Table_Name,
                Version = TableInfo.Table_Version,
                OriginalType = EOriginalTableType.TableInfo,
                Type = ETableType.InfoTable,
                CalcStatisticsW = false,
                CalcStatisticsWT = false,
            };
        }

        /// <summary>
        /// カラム情報を取得
        /// </summary>
        /// <returns></returns>
        internal static List<ColumnInfo> GetColumnsInfo()
        {
            // Lists the logical columns for this table, with the same ten names and order as
            // GetTableStructure. Only ID is marked primary, none is a feature, and all are Fixed.
            // GetInstance(DbDataReader) passes this list to build its column-to-index map.
            return new List<ColumnInfo>()
            {
                new ColumnInfo()
                {
                    // Every entry points back to this table through Table_ID, which is the same ID
                    // that GetTableInfo assigns to the table's own row.
                    TableID = TableInfo.Table_ID,
                    Name = TableInfo.CID.Name,
                    Caption=TableInfo.CID.Caption,
                    Type = TableInfo.CID.DataType,
                    IsPrimary = true,
                    IsFeature = false,
                    DataFlags = EDataFlags.Fixed
                },
                new ColumnInfo()
                {
                    TableID = TableInfo.Table_ID,
                    Name = TableInfo.CName.Name,
                    Caption=TableInfo.CName.Caption,
                    Type = TableInfo.CName.DataType,
                    IsPrimary = false,
                    IsFeature = false,
                    DataFlags = EDataFlags.Fixed
                },
                new ColumnInfo()
                {
                    TableID = TableInfo.Table_ID,
                    Name = TableInfo.CSourceName.Name,
                    Caption=TableInfo.CSourceName.Caption,
                    Type = TableInfo.CSourceName.DataType,
                    IsPrimary = false,
                    IsFeature = false,
                    DataFlags = EDataFlags.Fixed
                },
                new ColumnInfo()
                {
                    TableID = TableInfo.Table_ID,
                    Name = TableInfo.CCaption.Name,
                    Caption=TableInfo.CCaption.Caption,
                    Type = TableInfo.CCaption.DataType,
                    IsPrimary = false,
                    IsFeature = false,
                    DataFlags = EDataFlags.Fixed
                },
                new ColumnInfo()
                {
                    TableID = TableInfo.Table_ID,
                    Name = TableInfo.COriginalType.Name,
                    Caption=TableInfo.COriginalType.Caption,
                    Type = TableInfo.COriginalType.DataType,
                    IsPrimary = false,
                    IsFeature = false,
                    DataFlags = EDataFlags.Fixed
                },
                new ColumnInfo()
                {
                    TableID = TableInfo.Table_ID,
                    Name = TableInfo.CVersion.Name,
                    Caption=TableInfo.CVersion.Caption,
                    Type = TableInfo.CVersion.DataType,
                    IsPrimary = false,
                    IsFeature = false,
                    DataFlags = EDataFlags.Fixed
                },
                new ColumnInfo()
                {
                    TableID = TableInfo.Table_ID,
                    Name = TableInfo.CType.Name,
                    Caption=TableInfo.CType.Caption,
                    Type = TableInfo.CType.DataType,
                    IsPrimary = false,
                    IsFeature = false,
                    DataFlags = EDataFlags.Fixed
                },
                new ColumnInfo()
                {
                    TableID = TableInfo.Table_ID,
                    Name = TableInfo.CCalcStatisticsWT.Name,
                    Caption=TableInfo.CCalcStatisticsWT.Caption,
                    Type = TableInfo.CCalcStatisticsWT.DataType,
                    IsPrimary = false,
                    IsFeature = false,
                    DataFlags = EDataFlags.Fixed
                },
                new ColumnInfo()
                {
                    TableID = TableInfo.Table_ID,
                    Name = TableInfo.CCalcStatisticsW.Name,
                    Caption=TableInfo.CCalcStatisticsW.Caption,
                    Type = TableInfo.CCalcStatisticsW.DataType,
                    IsPrimary = false,
                    IsFeature = false,
                    DataFlags = EDataFlags.Fixed
                },
                new ColumnInfo()
                {
                    TableID = TableInfo.Table_ID,
                    Name = TableInfo.CDescription.Name,
                    Caption=TableInfo.CDescription.Caption,
                    Type = TableInfo.CDescription.DataType,
                    IsPrimary = false,
                    IsFeature = false,
                    DataFlags = EDataFlags.Fixed
                }
            };
        }

        /// <summary>
        /// Row の情報からutbl_TableInfoテーブル情報データクラスインスタンスを生成
        /// </summary>
        /// <param name="table"></param>
        /// <returns></returns>
        internal static List<TableInfo> GetInstance(DataTable table)
        {
            // A null table yields an empty list instead of null, so callers can always iterate the
            // result.
            List<TableInfo> instanceList = new List<TableInfo>();
            if (table == null)   return instanceList;
            foreach (DataRow row in table.Rows)
            {
                TableInfo instance = GetInstance(row);
                // The row overload returns null only for a null row, so in practice every row is
                // added; an invalid row throws instead of being skipped.
                if (instance != null) instanceList.Add(instance);
            }
            return instanceList;
        }

        /// <summary>
        /// Row の情報からutbl_TableInfoテーブル情報データクラスインスタンスを生成
        /// </summary>
        /// <param name="row"></param>
        /// <returns></returns>
        internal static TableInfo GetInstance(DataRow row)
        {
            // Each cast below unboxes the stored type exactly, so a DBNull or a different stored
            // type in any column throws InvalidCastException. For example, a description stored as
            // NULL fails on the string cast.
            if (row == null) return null;
            // ID is stored as a 64-bit integer and narrowed to int. OriginalType is stored as the
            // enum member name and parsed with Enum.Parse, which throws on an unknown name. Type
            // is stored as a 64-bit integer and converted with Enum.ToObject, which accepts values
            // that are not defined in the enum. The two flags are stored as decimals, so 1 becomes
            // true and 0 becomes false.
            TableInfo result = new TableInfo()
            {
                ID = (int)(long)row[CID.Name],
                Name = (string)row[CName.Name],
                SourceName = (string)row[CSourceName.Name],
                Caption = (string)row[CCaption.Name],
                OriginalType = (EOriginalTableType)Enum.Parse(COriginalType.DataType, (string)row[COriginalType.Name]),
                Version = (string)row[CVersion.Name],
                Type = (ETableType)Enum.ToObject(CType.DataType, (long)row[CType.Name]),
                CalcStatisticsWT = (decimal)row[CCalcStatisticsWT.Name] > (decimal)0 ? true : false,
                CalcStatisticsW = (decimal)row[CCalcStatisticsW.Name] > (decimal)0 ? true : false,
                Description = (string)row[CDescription.Name]
            };
            return result;
        }

        /// <summary>
        /// Row の情報からutbl_TableInfoテーブル情報データクラスインスタンスを生成
        /// </summary>
        /// <param name="reader">リーダー</param>
        /// <returns></returns>
        internal static List<TableInfo> GetInstance(DbDataReader reader)
        {
            // A null reader yields an empty list, as the DataTable overload does.
            List<TableInfo> instanceList = new List<TableInfo>();
            if (reader == null) return instanceList;
            // Maps each expected column name to its position in the reader, based on the column
            // list of this table; the value lookups in the array overload depend on it.
            Dictionary<string, int> columnToIndexDic = ColumnInfo.GetColumnToIndexDic(reader, GetColumnsInfo());
            while (reader.Read())
            {
                // The buffer has one slot per dictionary entry, and GetValues copies only as many
                // fields as fit. Every index in the dictionary must therefore be smaller than its
                // count, or the lookup reads past the array.
                object[] values = new object[columnToIndexDic.Count];
                reader.GetValues(values);
                // A fresh array is allocated for each row, so the values of one row are never
                // overwritten by the next.
                TableInfo instance = GetInstance(values, columnToIndexDic);
                if (instance != null) instanceList.Add(instance);
            }
            return instanceList;
        }

        /// <summary>
        /// Databaseから取得したデータからutbl_TableInfoテーブル情報データクラスインスタンスを生成
        /// </summary>
        /// <param name="values">Databaseから取得したデータ</param>
        /// <param name="columnToIndexDic">カラム名とインデックスDictionary</param>
        /// <returns>utbl_TableInfoテーブル情報データクラスインスタンス</returns>
        internal static TableInfo GetInstance(object[] values, Dictionary<string, int> columnToIndexDic)
        {
            // Same conversions and cast rules as the DataRow overload, with each column position
            // taken from the dictionary. A name that is missing from the dictionary throws
            // KeyNotFoundException.
            if (values == null) return null;
            TableInfo result = new TableInfo()
            {
                ID = (int)(long)values[columnToIndexDic[CID.Name]],
                Name = (string)values[columnToIndexDic[CName.Name]],
                SourceName = (string)values[columnToIndexDic[CSourceName.Name]],
                Caption = (string)values[columnToIndexDic[CCaption.Name]],
                OriginalType = (EOriginalTableType)Enum.Parse(COriginalType.DataType, (string)values[columnToIndexDic[COriginalType.Name]]),
                Version = (string)values[columnToIndexDic[CVersion.Name]],
                Type = (ETableType)Enum.ToObject(CType.DataType, (long)values[columnToIndexDic[CType.Name]]),
                CalcStatisticsWT = (decimal)values[columnToIndexDic[CCalcStatisticsWT.Name]] > (decimal)0 ? true : false,
                CalcStatisticsW = (decimal)values[columnToIndexDic[CCalcStatisticsW.Name]] > (decimal)0 ? true : false,
                Description = (string)values[columnToIndexDic[CDescription.Name]],
            };
            return result;
        }

        /// <summary>
        /// テーブル定義IDのカラム定義
        /// </summary>
        internal static readonly ColumnDefine CID = new ColumnDefine("ID", typeof(int));
        /// <summary>
        /// テーブル名
        /// </summary>
        internal static readonly ColumnDefine CName = new ColumnDefine("Name", typeof(string));
        /// <summary>
        /// テーブルソース名のカラム定義
        /// </summary>
        internal static readonly ColumnDefine CSourceName = new ColumnDefine("SourceName", typeof(string));
        /// <summary>
        /// キャプション
        /// </summary>
        internal static readonly ColumnDefine CCaption = new ColumnDefine("Caption", typeof(string));
        /// <summary>
        /// オリジナルテーブルタイプ
        /// </summary>
        internal static readonly ColumnDefine COriginalType = new ColumnDefine("OriginalType", typeof(EOriginalTableType), typeof(string));
        /// <summary>
        /// テーブルバージョン
        /// </summary>
        internal static readonly ColumnDefine CVersion = new ColumnDefine("Version", typeof(string));
        /// <summary>
        /// テーブルタイプ
        /// </summary>
        internal static readonly ColumnDefine CType = new ColumnDefine("Type", typeof(ETableType), typeof(int));
        /// <summary>
        /// サマリrow Avgの計算有無
        /// </summary>
        internal static readonly ColumnDefine CCalcStatisticsWT = new ColumnDefine("CalcStatisticsWT", typeof(bool));
        /// <summary>
        /// サマリcolumn Avgの計算有無
        /// </summary>
        internal static readonly ColumnDefine CCalcStatisticsW = new ColumnDefine("CalcStatisticsW", typeof(bool));
        /// <summary>
        /// 説明
        /// </summary>
        internal static readonly ColumnDefine CDescription = new ColumnDefine("Description", typeof(string));

        /// <summary>
        /// データ入力情報を取得
        /// </summary>
        /// <returns></returns>
        internal List<IColumnValue> GetColumnValue()
        {
            // Builds the column values for an insert or update, in schema order. Optional columns
            // are added only when they hold a value, so the database default or auto-increment
            // fills in the rest.
            List<IColumnValue> values = new List<IColumnValue>();
            if (this.ID > 0) values.Add(CID.ToColumnValue(this.id));
            values.Add(CName.ToColumnValue(this.name));
            values.Add(CSourceName.ToColumnValue(this.sourceName));
            values.Add(CCaption.ToColumnValue(this.caption));
            values.Add(COriginalType.ToColumnValue(this.originalType.ToString()));
            values.Add(CVersion.ToColumnValue(this.version));
            values.Add(CType.ToColumnValue((int)this.type));
            // Null flags are left out, so the stored default "0" applies on insert; the nullable
            // value is passed through unchanged.
            if (CalcStatisticsWT != null) values.Add(CCalcStatisticsWT.ToColumnValue(this.calcStatisticsWT));
            if (CalcStatisticsW != null) values.Add(CCalcStatisticsW.ToColumnValue(this.calcStatisticsW));
            if (this.description != null) values.Add(CDescription.ToColumnValue(this.description));
            return values;
        }

        #endregion      //-------------------------------------------------------------

        #region IEquatable

        /// <summary>
        /// ハッシュコード作成
        /// </summary>
        /// <returns></returns>
        public override int GetHashCode()
        {
            // Combines only ID and Name, matching Equals, so equal instances hash alike. A null
            // name hashes like an empty string, so a null name and an empty name give the same
            // hash but are still not equal.
            return this.ID.GetHashCode() ^ (this.name != null ? this.name.GetHashCode() : "".GetHashCode());
        }

        /// <summary>
        /// インスタンス同士の比較処理
        /// </summary>
        /// <param name="obj">比較先のインスタンス</param>
        /// <returns>比較結果</returns>
        public override bool Equals(object obj)
        {
            // Null or any other type returns false before the typed overload is called.
            return obj is TableInfo && Equals((TableInfo)obj);
        }

        /// <summary>
        /// インスタンス同士の比較処理
        /// </summary>
        /// <param name="other">比較先のインスタンス</param>
        /// <returns>比較結果</returns>
        public bool Equals(TableInfo other)
        {
            // Only ID and Name are compared; caption, type, flags and the other fields are
            // ignored. Two null names count as equal because string == treats null == null as
            // true.
            return other != null
                   && this.id == other.id
                   && this.name == other.name;
        }

        #endregion

        /// <summary>
        /// Lists every readable public instance property as "Name=value, " and then the full type
        /// name; null values print as empty. The property order comes from reflection and is not
        /// guaranteed to be stable.
        /// </summary>
        public override string ToString()
        {
            Type type = this.GetType();
            System.Reflection.PropertyInfo[] props = type.GetProperties(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public);
            StringBuilder strb = new StringBuilder();
            foreach (System.Reflection.PropertyInfo prop in props)
            {
                // Properties without a getter are skipped, because GetValue would throw for them.
                if (!prop.CanRead) continue;
                strb.Append(prop.Name + "=" + prop.GetValue(this) + ", ");
            }
            strb.Append(type.FullName);
            return strb.ToString();
        }
    }
}
