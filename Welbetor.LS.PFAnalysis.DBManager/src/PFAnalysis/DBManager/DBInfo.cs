// Written for this assembly: FeatureDB and FeatureDataBase (FeatureDataBase.cs, .2.cs) create,
// read and write the DBInfo table (Table_ID 1) but no PFAnalysis copy of the class was in the repo.
// It follows the ICM twin (Welbetor.LS.ICM.Analysis.DBManager.DBInfo) and adds the members its
// callers use: the analysis protocol and the enabled time/well/field/Z ranges.
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Xml.Linq;
using Welbetor.LS.PFAnalysis.Model;
using Welbetor.LS.Utility.SQLite;

namespace Welbetor.LS.PFAnalysis.DBManager
{
    /// <summary>
    /// DBの情報。特徴DB情報
    /// </summary>
    public class DBInfo
    {
        #region 定数
        /// <summary>
        /// The table holds one row per setting, as Name, Type and Value, rather than one column per
        /// property.
        /// </summary>
        public const string Table_Name = "DBInfo";
        internal const string Table_Version = "1.0";
        /// <summary>
        /// This ID links the TableInfo and ColumnInfo rows to this table.
        /// </summary>
        internal const int Table_ID = 1;
        #endregion 定数

        #region プロパティ
        /// <summary>
        /// DBバージョン
        /// </summary>
        public string DBVersion { get; set; }
        /// <summary>
        /// The private "...DB" setters are the read path. GetInstance finds them by the stored Name
        /// plus "DB", and GetDBInsertValue writes the public name with nameof. A property and its
        /// setter must therefore be renamed together, or the value is silently not loaded.
        /// </summary>
        private string DBVersionDB { set { DBVersion = value; } }

        /// <summary>
        /// ソフトウェアバージョン
        /// </summary>
        public string SoftwareVersion { get; set; }
        private string SoftwareVersionDB { set { SoftwareVersion = value; } }

        /// <summary>
        /// 解析開始時刻
        /// </summary>
        public DateTimeOffset BeginAnalysisTime { get; set; }
        /// <summary>
        /// Text that DateTimeOffset.Parse rejects throws FormatException and aborts GetInstance.
        /// </summary>
        private string BeginAnalysisTimeDB { set { BeginAnalysisTime = DateTimeOffset.Parse(value); } }

        /// <summary>
        /// 解析終了時刻
        /// </summary>
        public DateTimeOffset EndAnalysisTime { get; set; }
        private string EndAnalysisTimeDB { set { EndAnalysisTime = DateTimeOffset.Parse(value); } }

        /// <summary>
        /// 解析ユーザー
        /// </summary>
        public string AnalysisUser { get; set; }
        private string AnalysisUserDB { set { AnalysisUser = value; } }

        /// <summary>
        /// プロトコル名
        /// </summary>
        public string ProtocolName { get; set; }
        private string ProtocolNameDB { set { ProtocolName = value; } }

        /// <summary>
        /// 解析プロトコル (stored as its XML text)
        /// </summary>
        public AnalysisProtocol AnalysisProtocol { get; set; }
        /// <summary>
        /// The protocol is stored as the XML text of GetElement and parsed back with
        /// XElement.Parse. Malformed text throws XmlException.
        /// </summary>
        private string AnalysisProtocolDB { set { AnalysisProtocol = AnalysisProtocol.GetInstance(XElement.Parse(value)); } }

        /// <summary>
        /// 有効な時間成分 (stored as comma separated text)
        /// </summary>
        public List<int> EnabledTimeIndexes { get; set; }
        private string EnabledTimeIndexesDB { set { EnabledTimeIndexes = ParseIndexes(value); } }

        /// <summary>
        /// 有効なウェル
        /// </summary>
        public List<int> EnabledWellIndexes { get; set; }
        private string EnabledWellIndexesDB { set { EnabledWellIndexes = ParseIndexes(value); } }

        /// <summary>
        /// 有効な視野
        /// </summary>
        public List<int> EnabledFieldIndexes { get; set; }
        private string EnabledFieldIndexesDB { set { EnabledFieldIndexes = ParseIndexes(value); } }

        /// <summary>
        /// 有効なZ層
        /// </summary>
        public List<int> EnabledZIndexes { get; set; }
        private string EnabledZIndexesDB { set { EnabledZIndexes = ParseIndexes(value); } }

        /// <summary>
        /// Z対象 (stored as the enum name)
        /// </summary>
        public ZTargetEnum ZTargetEnum { get; set; }
        /// <summary>
        /// Enum.Parse is case-sensitive here. A name that is not in ZTargetEnum throws
        /// ArgumentException.
        /// </summary>
        private string ZTargetEnumDB { set { ZTargetEnum = (ZTargetEnum)Enum.Parse(typeof(ZTargetEnum), value); } }
        #endregion プロパティ

        #region 定数(フィールド名)
        internal static readonly ColumnDefine CID = new ColumnDefine("ID", typeof(int));
        internal static readonly ColumnDefine CName = new ColumnDefine("Name", typeof(string));
        internal static readonly ColumnDefine CType = new ColumnDefine("Type", typeof(Type), typeof(string));
        internal static readonly ColumnDefine CValue = new ColumnDefine("Value", typeof(string));
        #endregion 定数(フィールド名)

        #region 内部クラスで使うDB定義
        /// <summary>
        /// DBInfoテーブルの構造を返す
        /// </summary>
        internal static TableStructure GetTableStructure()
        {
            TableStructure table = new TableStructure() { TableName = Table_Name };
            ColumnStructure columnId = new ColumnStructure() { ColumnName = CID.Name, ColumnType = CID.DBStructureType, IsAutoIncrement = true, IsIdentity = true, IsNullValue = false, IsPrimaryKey = true };
            table.PrimaryKeyList.Add(columnId);
            table.ColumnDic.Add(CID.Name, columnId);
            table.ColumnDic.Add(CName.Name, new ColumnStructure() { ColumnName = CName.Name, ColumnType = CName.DBStructureType });
            table.ColumnDic.Add(CType.Name, new ColumnStructure() { ColumnName = CType.Name, ColumnType = CType.DBStructureType });
            table.ColumnDic.Add(CValue.Name, new ColumnStructure() { ColumnName = CValue.Name, ColumnType = CValue.DBStructureType });
            return table;
        }

        /// <summary>
        /// DBInfoテーブルのテーブル情報を返す
        /// </summary>
        internal static TableInfo GetTableInfo()
        {
            return new TableInfo()
            {
                ID = Table_ID,
                Name = Table_Name,
                SourceName = Table_Name,
                Caption = Table_Name,
                Version = Table_Version,
                OriginalType = EOriginalTableType.DBInfo,
                Type = ETableType.InfoTable
            };
        }

        /// <summary>
        /// DBInfoテーブルのカラム情報
        /// </summary>
        internal static List<ColumnInfo> GetColumnsInfo()
        {
            return new List<ColumnInfo>()
            {
                new ColumnInfo{ TableID = Table_ID, Name = CID.Name, Caption = CID.Caption, Type = CID.DataType, IsPrimary = true, IsFeature = false, DataFlags = EDataFlags.Fixed },
                new ColumnInfo{ TableID = Table_ID, Name = CName.Name, Caption = CName.Caption, Type = CName.DataType, IsPrimary = false, IsFeature = false, DataFlags = EDataFlags.Fixed },
                new ColumnInfo{ TableID = Table_ID, Name = CType.Name, Caption = CType.Caption, Type = CType.DataType, IsPrimary = false, IsFeature = false, DataFlags = EDataFlags.Fixed },
                new ColumnInfo{ TableID = Table_ID, Name = CValue.Name, Caption = CValue.Caption, Type = CValue.DataType, IsPrimary = false, IsFeature = false, DataFlags = EDataFlags.Fixed },
            };
        }

        /// <summary>
        /// 特徴DBの設定情報取得処理
        /// Each row's Name is matched to a private "...DB" setter taking the stored text; names
        /// without one are skipped.
        /// </summary>
        internal static DBInfo GetInstance(DataTable table)
        {
            // A missing table gives null, not an empty DBInfo.
            if (table == null)
                return null;

            DBInfo info = new DBInfo();
            Type type = info.GetType();
            foreach (DataRow row in table.Rows)
            {
                // Name and Value are cast to string, so a DBNull in either throws
                // InvalidCastException.
                string name = (string)row[CName.Name];
                System.Reflection.PropertyInfo prop = type.GetProperty(name + "DB", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
                // Names with no matching setter are skipped. When a name repeats, the last row
                // wins.
                if (prop != null)
                    prop.SetValue(info, (string)row[CValue.Name]);
            }
            return info;
        }
        #endregion 内部クラスで使うDB定義

        /// <summary>
        /// Returns the table as parallel column arrays; the entries at the same index in each array
        /// make one row. Each value is written only when set, with a fixed ID.
        /// </summary>
        internal Dictionary<string, Array> GetDBInsertValue()
        {
            // The four lists grow together, so one index is one row.
            List<int> ids = new List<int>();
            List<string> names = new List<string>();
            List<string> types = new List<string>();
            List<object> values = new List<object>();
            string typeString = typeof(string).FullName;
            string typeDt = typeof(DateTimeOffset).FullName;

            void add(int id, string name, string valueType, object value)
            {
                // Only reference values can be skipped. The two times are boxed and ZTargetEnum is
                // converted to text, so those values are never null and their rows are always
                // written.
                if (value == null)
                    return;
                ids.Add(id);
                names.Add(name);
                types.Add(valueType);
                values.Add(value);
            }

            // IDs are fixed per setting, so a setting keeps its ID whichever others are skipped.
            // Skipped ones leave gaps, for example 1, 2, 3, 4, 7.
            add(1, nameof(DBVersion), typeString, DBVersion);
            add(2, nameof(SoftwareVersion), typeString, SoftwareVersion);
            add(3, nameof(BeginAnalysisTime), typeDt, BeginAnalysisTime);
            add(4, nameof(EndAnalysisTime), typeDt, EndAnalysisTime);
            add(5, nameof(AnalysisUser), typeString, AnalysisUser);
            add(6, nameof(ProtocolName), typeString, ProtocolName);
            // A null protocol gives null and no row.
            add(7, nameof(AnalysisProtocol), typeString, AnalysisProtocol?.GetElement().ToString());
            add(8, nameof(EnabledTimeIndexes), typeString, JoinIndexes(EnabledTimeIndexes));
            add(9, nameof(EnabledWellIndexes), typeString, JoinIndexes(EnabledWellIndexes));
            add(10, nameof(EnabledFieldIndexes), typeString, JoinIndexes(EnabledFieldIndexes));
            add(11, nameof(EnabledZIndexes), typeString, JoinIndexes(EnabledZIndexes));
            add(12, nameof(ZTargetEnum), typeString, ZTargetEnum.ToString());

            return new Dictionary<string, Array>()
            {
                { CID.Name, ids.ToArray() },
                { CName.Name, names.ToArray() },
                { CType.Name, types.ToArray() },
                { CValue.Name, values.ToArray() }
            };
        }

        private static string JoinIndexes(List<int> indexes)
        {
            // A null list gives no row. An empty list gives "" and reads back as an empty list.
            // For example, [0, 2, 5] gives "0,2,5".
            return indexes == null ? null : string.Join(",", indexes);
        }

        private static List<int> ParseIndexes(string value)
        {
            // Empty pieces are dropped, so "1,,3" gives [1, 3]. A piece that is not an integer
            // throws FormatException.
            return value.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(int.Parse).ToList();
        }
    }
}
