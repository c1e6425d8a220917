/*
 * Stores a database's descriptive settings (version strings, analysis start and end times, user
 * and protocol name) and maps them to and from a four-column table of Name/Type/Value rows keyed
 * by ID. GetTableStructure, GetTableInfo and GetColumnsInfo describe that table's physical layout
 * and metadata. GetDBInsertValue turns the properties into parallel column arrays for insertion.
 * GetInstance reads rows back and routes each Value string, by reflection, to a private write-only
 * setter named after the row's Name plus "DB". The Name strings written on insert must therefore
 * match the property names the reader looks up.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Welbetor.LS.ICM.Analysis.DBManager.Basic;
using System.Data;
#nullable enable
namespace Welbetor.LS.ICM.Analysis.DBManager
{
    /// <summary>
    /// DBの情報。特徴DB情報だった
    /// </summary>
    public class DBInfo
    {
        #region 定数
        /// <summary>
        /// 特徴DBのバージョン
        /// </summary>
        public const string FeatureDBVersion = "2";

        /// <summary>
        /// GetTableInfo uses this text as the table's Name, SourceName and Caption;
        /// GetTableStructure writes the same text as a literal, so the two must stay equal.
        /// </summary>
        public const string Table_Name = "DBInfo";
        internal const string Table_Version = "1.0";
        /// <summary>
        /// GetTableInfo and GetColumnsInfo write the literal 1 as the table ID instead of reading
        /// this constant, so all three must be kept equal by hand.
        /// </summary>
        internal const int Table_ID = 1;
        #endregion 定数

        #region メンバ変数
        private string? dbVersion;
        private string? softwareVersion;
        private DateTimeOffset beginAnalysisTime;
        private DateTimeOffset endAnalysisTime;
        private string? analysisUser;
        private string? protocolName;
        #endregion メンバ変数

        #region プロパティ
        /// <summary>
        /// DBバージョン
        /// </summary>
        public string? DBVersion
        {
            get { return dbVersion; }
            set { dbVersion = value; }
        }
        /// <summary>
        /// Write-only setter that only GetInstance reaches, by reflection, looking it up as the row
        /// Name plus "DB"; renaming it or its public property makes that row silently ignored on
        /// load.
        /// </summary>
        private string DBVersionDB
        {
            set { DBVersion = value; }
        }

        /// <summary>
        /// ソフトウェアバージョン
        /// </summary>
        public string? SoftwareVersion
        {
            get { return softwareVersion; }
            set { softwareVersion = value; }
        }
        private string SoftwareVersionDB
        {
            set { SoftwareVersion = value; }
        }

        /// <summary>
        /// 解析開始時刻
        /// </summary>
        public DateTimeOffset BeginAnalysisTime
        {
            get { return beginAnalysisTime; }
            set { beginAnalysisTime = value; }
        }
        /// <summary>
        /// DateTimeOffset.Parse(string) uses the current culture and throws FormatException on text
        /// it cannot read, so a malformed stored time aborts the whole GetInstance call.
        /// </summary>
        private string BeginAnalysisTimeDB
        {
            set { BeginAnalysisTime = DateTimeOffset.Parse(value); }
        }

        /// <summary>
        /// 解析終了時刻
        /// </summary>
        public DateTimeOffset EndAnalysisTime
        {
            get { return endAnalysisTime; }
            set { endAnalysisTime = value; }
        }
        private string EndAnalysisTimeDB
        {
            set { EndAnalysisTime = DateTimeOffset.Parse(value); }
        }

        /// <summary>
        /// 解析ユーザー
        /// </summary>
        public string? AnalysisUser
        {
            get { return analysisUser; }
            set { analysisUser = value; }
        }
        private string AnalysisUserDB
        {
            set { AnalysisUser = value; }
        }

        /// <summary>
        /// プロトコル名
        /// </summary>
        public string? ProtocolName
        {
            get { return protocolName; }
            set { protocolName = value; }
        }
        private string ProtocolNameDB
        {
            set { ProtocolName = value; }
        }
        #endregion プロパティ

        #region 定数(フィールド名)
        /// <summary>
        /// Shared column definitions: GetTableStructure, GetColumnsInfo, GetInstance and
        /// GetDBInsertValue all take their column names from these four, so the layout and the
        /// reader and writer stay in step.
        /// </summary>
        internal static readonly ColumnDefine CID = new ColumnDefine("ID", typeof(int));
        internal static readonly ColumnDefine CName = new ColumnDefine("Name", typeof(string));
        /// <summary>
        /// The Type column holds a type's name as text: GetDBInsertValue stores a FullName string
        /// and GetInstance casts the cell to string.
        /// </summary>
        internal static readonly ColumnDefine CType = new ColumnDefine("Type", typeof(Type),typeof(string));
        internal static readonly ColumnDefine CValue = new ColumnDefine("Value", typeof(string));

        #endregion 定数(フィールド名)
        #region 内部クラスで使うDB定義
        /// <summary>
        /// DBInfoテーブルの構造を返す
        /// </summary>
        internal static TableStructure GetTableStructure()
        {
            // Builds the physical layout: ID is an auto-increment identity primary key, and Name,
            // Type and Value carry only their name and DB type.
            TableStructure table = new TableStructure
            {
                TableName = "DBInfo"
            };
            ColumnStructure col = new ColumnStructure
            {

                ColumnName = CID.Name,
                ColumnType = CID.DBStructureType,
                IsAutoIncrement = true,
                IsIdentity = true,
                IsNullValue = false,
                IsPrimaryKey = true
            };
            // The ID column goes both into PrimaryKeyList and into ColumnDic, so it is described
            // as a key and also listed among the ordinary columns.
            table.PrimaryKeyList.Add(col);
            table.ColumnDic.Add(CID.Name, col);

            table.ColumnDic.Add(CName.Name, new ColumnStructure
            {
                ColumnName = CName.Name,
                ColumnType = CName.DBStructureType
            });
            table.ColumnDic.Add(CType.Name, new ColumnStructure
            {
                ColumnName = CType.Name,
                ColumnType = CType.DBStructureType
            });
            table.ColumnDic.Add(CValue.Name, new ColumnStructure
            {
                ColumnName = CValue.Name,
                ColumnType = CValue.DBStructureType
            });
            return table;
        }

        /// <summary>
        /// DBInfoテーブルのテーブル情報を返す
        /// </summary>
        internal static TableInfo GetTableInfo()
        {
            // Marks this as an info table with no per-well or per-well-time statistics, which
            // keeps it out of statistics calculation.
            TableInfo table = new TableInfo
            {
                ID = 1,
                Name = Table_Name,
                SourceName = Table_Name,
                Caption = Table_Name,
                Version = Table_Version,
                OriginalType = EOriginalTableType.DBInfo,
                Type = ETableType.InfoTable,
                CalcStatisticsW = false,
                CalcStatisticsWT = false
            };

            return table;
        }

        /// <summary>
        /// DBInfoテーブルのカラム情報
        /// </summary>
        internal static List<ColumnInfo> GetColumnsInfo()
        {
            // Four entries in column order; only ID is primary, none is a feature column, and all
            // are Fixed.
            return new List<ColumnInfo>
            {
                new ColumnInfo {
                    TableID = 1,
                    Name = CID.Name,
                    Caption = CID.Caption,
                    Type = CID.DataType,
                    IsPrimary = true,
                    IsFeature = false,
                    DataFlags = EDataFlags.Fixed
                },
                new ColumnInfo {
                    TableID = 1,
                    Name = CName.Name,
                    Caption = CName.Caption,
                    Type = CName.DataType,
                    IsPrimary = false,
                    IsFeature = false,
                    DataFlags = EDataFlags.Fixed
                },
                new ColumnInfo {
                    TableID = 1,
                    Name = CType.Name,
                    Caption = CType.Caption,
                    Type = CType.DataType,
                    IsPrimary = false,
                    IsFeature = false,
                    DataFlags = EDataFlags.Fixed
                },
                new ColumnInfo {
                    TableID = 1,
                    Name = CValue.Name,
                    Caption = CValue.Caption,
                    Type = CValue.DataType,
                    IsPrimary = false,
                    IsFeature = false,
                    DataFlags = EDataFlags.Fixed
                }
            };
        }

        /// <summary>
        /// 特徴DBの設定情報取得処理
        /// </summary>
        internal static DBInfo? GetInstance(DataTable table)
        {
            // A null table gives null; an empty table gives an instance whose strings are null and
            // whose times are default(DateTimeOffset).
            if (table == null) { return null; }
            DBInfo info = new DBInfo();
            System.Type type = info.GetType();
            foreach (DataRow row in table.Rows)
            {
                // Each cell is cast straight to string, so a row whose Name, Type or Value is
                // DBNull throws InvalidCastException.
                string name = (string)row[CName.Name];
                Type t = System.Type.GetType((string)row[CType.Name]);
                string valueStr = (string)row[CValue.Name];
                // Example: a row with Name "BeginAnalysisTime" finds the private
                // BeginAnalysisTimeDB, which parses the Value into BeginAnalysisTime; a Name with
                // no matching "DB" property is skipped.
                System.Reflection.PropertyInfo? prop = type.GetProperty(name + "DB", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
                if (prop != null) { prop.SetValue(info, valueStr); }
            }
            return info;
        }
        #endregion 内部クラスで使うDB定義
        /// <summary>
        /// Returns the table column by column: each key is a column name, and index i in all four
        /// arrays together forms one row.
        /// </summary>
        internal Dictionary<string, Array> GetDBInsertValue()
        {
            List<int> ids = new List<int>();
            List<string> names = new List<string>();
            List<string> types = new List<string>();
            List<object> values = new List<object>();

            // These FullName strings fill the Type column; GetInstance chooses the setter by Name
            // alone, so the stored type string does not affect how a value is read back.
            string typeString = typeof(string).FullName;
            string typeDt = typeof(DateTimeOffset).FullName;

            // The local function adds the row only when the value is not null; its return value is
            // discarded, so a null string property yields no row and leaves a gap in the IDs.
            _ = DBVersion is null ? false : nullDBVersion(); bool nullDBVersion()
            {
                ids.Add(1);
                names.Add(nameof(DBVersion));
                types.Add(typeString);
                values.Add(DBVersion!);
                return false;
            }
            _ = SoftwareVersion is null ? false : nullSoftwareVersion(); bool nullSoftwareVersion()
            {
                ids.Add(2);
                names.Add(nameof(SoftwareVersion));
                types.Add(typeString);
                values.Add(SoftwareVersion!);
                return false;
            }
            // A DateTimeOffset is a struct and never equals null, so rows 3 and 4 are written on
            // every call, even when the time still has its default value.
            _ = BeginAnalysisTime == null ? false : nullBeginAnalysisTime(); bool nullBeginAnalysisTime()
            {
                ids.Add(3);
                names.Add(nameof(BeginAnalysisTime));
                types.Add(typeDt);
                values.Add(BeginAnalysisTime);
                return false;
            }
            _ = EndAnalysisTime == null ? false : nullEndAnalysisTime(); bool nullEndAnalysisTime()
            {
                ids.Add(4);
                names.Add(nameof(EndAnalysisTime));
                types.Add(typeDt);
                values.Add(EndAnalysisTime);
                return false;
            }
            _ = AnalysisUser is null ? false : nullAnalysisUser(); bool nullAnalysisUser()
            {
                ids.Add(5);
                names.Add(nameof(AnalysisUser));
                types.Add(typeString);
                values.Add(AnalysisUser!);
                return false;
            }
            _ = ProtocolName is null ? false : nullProtocolName(); bool nullProtocolName()
            {
                ids.Add(6);
                names.Add(nameof(ProtocolName));
                types.Add(typeString);
                values.Add(ProtocolName!);
                return false;
            }

            // Example: SoftwareVersion null and every other property set gives ids {1,3,4,5,6},
            // with names, types and values aligned at the same five indexes.
            return new Dictionary<string, Array>() {
                { CID.Name, ids.ToArray() },
                { CName.Name, names.ToArray() },
                { CType.Name, types.ToArray() },
                { CValue.Name, values.ToArray() }
            };
        }
    }
}
