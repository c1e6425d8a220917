/*
 * Describes one row of the LinkInfo table, which records, for a link table, the target object
 * table and the column the link goes through. It also supplies what is needed to create and
 * register that table. GetTableStructure builds the SQL schema, and GetTableInfo and
 * GetColumnsInfo build the catalogue entries under the fixed table ID 4. The GetInstance overloads
 * turn query results back into objects, and GetColumnValue turns an instance into column values
 * for writing. The static ColumnDefine fields are built from the private name constants, so the
 * schema, the ColumnInfo entries and the row readers all use the same column names. Equality and
 * hashing use the ID and the three name fields, but not Description.
 */
namespace Welbetor.LS.ICM.Analysis.DBManager
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Reflection;
    using System.Text;
    using Welbetor.LS.ICM.Analysis.DBManager.Basic;
    /// <summary>
    /// Link情報テーブルクラス
    /// </summary>
#pragma warning disable CS0618
    public class LinkInfo : IEquatable<LinkInfo>
#pragma warning restore
    {
        #region 公開メンバー変数

        /// <summary>
        /// LinkInfoテーブル名
        /// </summary>
        public const string Table_Name = "LinkInfo";
        #endregion

        #region 内部メンバー変数

        /// <summary>
        /// ObjectLink情報に使うテーブルのバージョン
        /// </summary>
        internal const string Table_Version = "1.0";

        /// <summary>
        /// ObjectInfoテーブルのID
        /// </summary>
        internal const int Table_ID = 4;

        /// <summary>
        /// IDカラム定義
        /// </summary>
        internal static readonly ColumnDefine CID = new ColumnDefine(CN_ID, typeof(int));

        /// <summary>
        /// ObjectLinkTabeName カラム定義
        /// </summary>
        internal static readonly ColumnDefine CObjectLinkTableName =
            new ColumnDefine(CN_ObjectLinkTableName, typeof(string));

        /// <summary>
        /// Link Target
        /// </summary>
        internal static readonly ColumnDefine CTargetObjectTableName =
            new ColumnDefine(CN_TargetObjectTableName, typeof(string));

        /// <summary>
        /// Link 列名
        /// </summary>
        internal static readonly ColumnDefine CLinkColumnName =
            new ColumnDefine(CN_LinkColumnName, typeof(string));

        /// <summary>
        /// 説明 カラム定義
        /// </summary>
        internal static readonly ColumnDefine CDescription =
            new ColumnDefine(CN_Description, typeof(string));
        #endregion

        #region 定数・メンバー変数・イベント定義・コンストラクタなど

        #region 定数

        #region テーブル構造（TableStructure)用名称

        /// <summary>
        /// ID カラム名称
        /// </summary>
        private const string CN_ID = "ID";

        /// <summary>
        /// ObjectLinkTableName
        /// </summary>
        private const string CN_ObjectLinkTableName = "ObjectLinkTableName";

        /// <summary>
        /// TargetObjecTableName
        /// </summary>
        private const string CN_TargetObjectTableName = "TargetObjectTableName";

        /// <summary>
        /// LinkColumnName
        /// </summary>
        private const string CN_LinkColumnName = "LinkColumnName";

        /// <summary>
        /// 説明 カラム名称
        /// </summary>
        private const string CN_Description = "Description";
        #endregion

        #endregion

        #region メンバー変数

        /// <summary>
        /// ID カラム値
        /// </summary>
        private int id;

        /// <summary>
        /// Object Link Table名
        /// </summary>
        private string objectLinkTableName;

        /// <summary>
        /// ターゲットとなるObjectTable名
        /// </summary>
        private string targetObjectTableName;

        /// <summary>
        /// ターゲットとなるObjectTableのフィーチャー（カラム）名
        /// </summary>
        private string linkColumnName;

        /// <summary>
        /// 説明 カラム値
        /// </summary>
        private string description;
        #endregion

        #endregion

        #region プロパティ

        /// <summary>
        /// ID プロパティ
        /// </summary>
        public int ID
        {
            get { return this.id; }
            // No range check is made; any int is stored, but GetColumnValue writes the ID only
            // when it is above zero.
            set { this.id = value; }
        }

        /// <summary>
        /// ObjectLinkTableName プロパティ
        /// </summary>
        public string ObjectLinkTableName
        {
            get { return this.objectLinkTableName; }
            set { this.objectLinkTableName = value; }
        }

        /// <summary>
        /// TargetObjectName プロパティ
        /// </summary>
        public string TargetObjectTableName
        {
            get { return this.targetObjectTableName; }
            set { this.targetObjectTableName = value; }
        }

        /// <summary>
        /// LinkColumnName プロパティ
        /// </summary>
        public string LinkColumnName
        {
            get { return this.linkColumnName; }
            set { this.linkColumnName = value; }
        }

        /// <summary>
        /// Description プロパティ
        /// </summary>
        public string Description
        {
            get { return this.description; }
            // Null is allowed here; GetColumnValue then leaves the column out, so the empty-string
            // default from GetTableStructure applies.
            set { this.description = value; }
        }
        #endregion

        #region 公開メソッド

        /// <summary>
        /// ハッシュ取得
        /// </summary>
        /// <returns>ハッシュ値</returns>
        public override int GetHashCode()
        {
            // XORs the hashes of exactly the four fields that Equals compares, so two instances
            // that Equals reports as equal always get the same hash. Description is in neither, so
            // rows that differ only in their description hash and compare alike.
            var idHash = this.ID.GetHashCode();
            var objLinkTableHash = this.objectLinkTableName.GetHashCode();
            var targetTableHash = this.targetObjectTableName.GetHashCode();
            var linkColumnHash = this.linkColumnName.GetHashCode();
            return idHash ^ objLinkTableHash ^ targetTableHash ^ linkColumnHash;
        }

        /// <summary>
        /// 比較処理（object）
        /// </summary>
        /// <param name="obj">object型対象値</param>
        /// <returns>比較結果（true：一致）</returns>
        public override bool Equals(object obj)
        {
            // The is test is false for null and for other types, so the cast below it cannot fail
            // and those cases return false.
            return obj is LinkInfo && this.Equals((LinkInfo)obj);
        }

        /// <summary>
        /// 比較処理（本クラス型）
        /// </summary>
        /// <param name="other">本クラス型対象値</param>
        /// <returns>比較結果（true：一致）</returns>
        public bool Equals(LinkInfo other)
        {
            // C# string == is an ordinal, case-sensitive value comparison, so names differing only
            // in case make two links unequal; Description is deliberately not part of the
            // comparison.
            return this.id == other.id
                && this.objectLinkTableName == other.objectLinkTableName
                && this.targetObjectTableName == other.targetObjectTableName
                && this.linkColumnName == other.linkColumnName;
        }
        #endregion

        #region 内部メソッド

        /// <summary>
        /// TableStructure取得
        /// </summary>
        /// <returns>TableStructure</returns>
        internal static TableStructure GetTableStructure()
        {
            // The table takes its name from the public Table_Name constant, the same name
            // GetTableInfo registers, so the created table and its catalogue entry agree.
            var tableStr = new TableStructure { TableName = Table_Name };
            // ID is the only primary key: an auto-increment identity column that may not be null.
            var id = new ColumnStructure
            {
                ColumnName = CID.Name,
                ColumnType = CID.DBStructureType,
                IsAutoIncrement = true,
                IsIdentity = true,
                IsNullValue = false,
                IsPrimaryKey = true
            };
            // The same ColumnStructure instance goes into both PrimaryKeyList and ColumnDic, keyed
            // by the ID column name.
            tableStr.PrimaryKeyList.Add(id);
            tableStr.ColumnDic.Add(CID.Name, id);
            // The three name columns set only a name and a type, so every other ColumnStructure
            // setting keeps its default.
            tableStr.ColumnDic.Add(CObjectLinkTableName.Name
                , new ColumnStructure
                {
                    ColumnName = CObjectLinkTableName.Name,
                    ColumnType = CObjectLinkTableName.DBStructureType
                });
            tableStr.ColumnDic.Add(CTargetObjectTableName.Name
                , new ColumnStructure
                {
                    ColumnName = CTargetObjectTableName.Name,
                    ColumnType = CTargetObjectTableName.DBStructureType
                });
            tableStr.ColumnDic.Add(CLinkColumnName.Name
                , new ColumnStructure
                {
                    ColumnName = CLinkColumnName.Name,
                    ColumnType = CLinkColumnName.DBStructureType
                });
            // Description alone gets an empty-string default, which a row written without a
            // description receives (see GetColumnValue).
            tableStr.ColumnDic.Add(CDescription.Name
                , new ColumnStructure
                {
                    ColumnName = CDescription.Name,
                    ColumnType = CDescription.DBStructureType,
                    DefaultValue = ""
                });
            return tableStr;
        }

        /// <summary>
        /// TableInfo取得
        /// </summary>
        /// <returns>TableInfoクラス</returns>
        internal static TableInfo GetTableInfo()
        {
            // The fixed Table_ID (4) is the same number GetColumnsInfo puts on each ColumnInfo,
            // which ties the table entry to its columns. Name, source name and caption are all
            // "LinkInfo", it is typed as an info table, and both statistics flags are off.
            return new TableInfo
            {
                ID = Table_ID,
                Name = Table_Name,
                SourceName = Table_Name,
                Caption = Table_Name,
                Version = Table_Version,
                OriginalType = EOriginalTableType.LinkInfo,
                Type = ETableType.InfoTable,
                CalcStatisticsW = false,
                CalcStatisticsWT = false
            };
        }

        /// <summary>
        /// ColumnInfoリスト取得
        /// </summary>
        /// <returns>ColumnInfoリスト</returns>
        internal static List<ColumnInfo> GetColumnsInfo()
        {
            // Builds one ColumnInfo per column of GetTableStructure, in the same order, all fixed
            // and none marked as a feature; only ID is primary. Names, captions and types come
            // from the shared ColumnDefine fields.
            var result = new List<ColumnInfo>()
            {
                new ColumnInfo()
                {
                    TableID = Table_ID,
                    Name = CID.Name,
                    Caption = CID.Caption,
                    Type = CID.DataType,
                    IsPrimary = true,
                    IsFeature = false,
                    DataFlags = EDataFlags.Fixed
                },
                new ColumnInfo()
                {
                    TableID = Table_ID,
                    Name = CObjectLinkTableName.Name,
                    Caption = CObjectLinkTableName.Caption,
                    Type = CObjectLinkTableName.DataType,
                    IsPrimary = false,
                    IsFeature = false,
                    DataFlags = EDataFlags.Fixed
                },
                new ColumnInfo()
                {
                    TableID = Table_ID,
                    Name = CTargetObjectTableName.Name,
                    Caption = CTargetObjectTableName.Caption,
                    Type =CTargetObjectTableName.DataType,
                    IsPrimary = false,
                    IsFeature = false,
                    DataFlags = EDataFlags.Fixed
                },
                new ColumnInfo()
                {
                    TableID = Table_ID,
                    Name = CLinkColumnName.Name,
                    Caption = CLinkColumnName.Caption,
                    Type = CLinkColumnName.DataType,
                    IsPrimary = false,
                    IsFeature = false,
                    DataFlags = EDataFlags.Fixed
                },
                new ColumnInfo()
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
            return result;
        }

        /// <summary>
        /// ObjectInfoリスト取得
        /// </summary>
        /// <param name="table">本テーブルより取得したDataTable</param>
        /// <returns>ObjectInfoList</returns>
        internal static List<LinkInfo> GetInstance(DataTable table)
        {
            // A null table yields an empty list rather than null, so callers can enumerate the
            // result without a check.
            var result = new List<LinkInfo>();
            if (table == null)
            {
                return result;
            }
            // Rows enumerates as object, hence the as DataRow cast. A null from the row overload
            // is skipped, so the list holds one LinkInfo per convertible row, in row order.
            foreach (var item in table.Rows)
            {
                var col = GetInstance(item as DataRow);
                if (col != null)
                {
                    result.Add(col);
                }
            }

            return result;
        }

        /// <summary>
        /// ObjectLinkInfoクラス取得
        /// </summary>
        /// <param name="row">本テーブルより取得したDataRow</param>
        /// <returns>ObjectLinkInfo</returns>
        internal static LinkInfo GetInstance(DataRow row)
        {
            // A null row gives null, which the table overload filters out.
            if (row == null)
            {
                return null;
            }
            // The ID cell is unboxed as long before being narrowed to int, so it must hold a boxed
            // Int64, as an SQLite integer column returns. A boxed int would throw
            // InvalidCastException. The string casts likewise need non-null cells, because DBNull
            // cannot be cast to string.
            return new LinkInfo
            {
                ID = (int)(long)row[CID.Name],
                ObjectLinkTableName = (string)row[CObjectLinkTableName.Name],
                TargetObjectTableName = (string)row[CTargetObjectTableName.Name],
                LinkColumnName = (string)row[CLinkColumnName.Name],
                Description = (string)row[CDescription.Name]
            };
        }

        /// <summary>
        /// ColumnValueのリストを取得します。
        /// </summary>
        /// <returns>ColumnValueのリスト</returns>
        internal List<IColumnValue> GetColumnValue()
        {
            var result = new List<IColumnValue>();
            // An ID of zero or less is omitted, leaving the auto-increment ID column to assign one
            // on insert. For example, a new instance with ID 0 and a description yields four
            // values, while one read back with ID 7 yields five.
            if (this.ID > 0)
            {
                result.Add(CID.ToColumnValue(this.id));
            }
            // The three name columns are always included, even when they are null.
            result.Add(CObjectLinkTableName.ToColumnValue(this.objectLinkTableName));
            result.Add(CTargetObjectTableName.ToColumnValue(this.targetObjectTableName));
            result.Add(CLinkColumnName.ToColumnValue(this.linkColumnName));
            // A null description is skipped rather than written, so on insert the column's
            // empty-string default from GetTableStructure applies.
            if (description != null)
            {
                result.Add(CDescription.ToColumnValue(this.description));
            }
            return result;
        }

        /// <summary>
        /// 文字列表現を取得します。
        /// </summary>
        /// <returns>文字列表現</returns>
        public override string ToString()
        {
            // GetType returns the runtime type, so public properties of a derived class are listed
            // too.
            var type = this.GetType();
            var builder = new StringBuilder();
            foreach (var prop in type.GetProperties(BindingFlags.Instance | BindingFlags.Public))
            {
                if (prop.CanRead)
                {
                    // Each readable public instance property is appended as "Name=value, ". A null
                    // value prints as nothing after "=", because ?. yields null and string
                    // concatenation treats null as empty.
                    builder.Append(prop.Name + "=" + prop.GetValue(this)?.ToString() + ", ");
                }
            }
            // The full type name ends the string, after the last ", " separator.
            builder.Append(type.FullName);
            return builder.ToString();
        }
        #endregion
    }
}
