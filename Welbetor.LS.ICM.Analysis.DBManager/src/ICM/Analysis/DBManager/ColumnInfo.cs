/*
 * Maps column-definition records between objects and a database table: each instance describes one
 * column of some table, and the static ColumnDefine entries give the stored name and type of each
 * of its twenty fields. GetTableStructure and GetTableInfo describe the table that holds these
 * records, and GetColumnsInfo produces the records that describe that table's own columns. The
 * GetInstance overloads rebuild instances from a DataTable, DataRow or DbDataReader, and
 * GetColumnValue turns an instance back into column values for SQL. Optional fields are nullable
 * so that reads can leave them unset and GetColumnValue can omit them, while the public getters
 * report 0 or false for an unset value.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Reflection;
using System.Text;
using Welbetor.LS.ICM.Analysis.DBManager.Basic;
using Welbetor.LS.ICM.Models.ModelData.Schema;

namespace Welbetor.LS.ICM.Analysis.DBManager
{
    /// <summary>
    ///  カラム情報を格納するクラスです。
    /// </summary>
    public class ColumnInfo : IEquatable<ColumnInfo>, ICloneable
    {
        #region field

        private int id;
        private int tableID;
        private string name;
        private string caption;
        private Type type;
        private string unit;
        /// <summary>
        /// Nullable value fields mark "not set" with null: GetInstance leaves them null when the
        /// stored value is DBNull, GetColumnValue skips them, and the matching properties report 0
        /// or false instead.
        /// </summary>
        private int? decimalPlaces;
        private bool? isPrimary;
        private bool? isFeature;
        private bool? isStatistics;
        private GroupFunctionType? groupFunction;
        private string sourceObject;
        private int? sourceImageChannel;
        private string featureType;
        private int? targetChannel;
        private int? staTargetTableID;
        private int? staTargetColumnID;
        /// <summary>
        /// Not nullable, so GetColumnValue always writes it; an instance built without setting it
        /// writes the enum's zero value.
        /// </summary>
        private EDataFlags dataFlags;
        private int? sortNumber;
        private string description;

        /// <summary>
        /// Each ColumnDefine pairs a stored column name, taken from the property name with nameof
        /// so renaming the property renames the column, with its data type; GetColumnsInfo lists
        /// them in this same order.
        /// </summary>
        internal static readonly ColumnDefine CID = new ColumnDefine(nameof(ID), typeof(int));
        internal static readonly ColumnDefine CTableID = new ColumnDefine(nameof(TableID), typeof(int));
        internal static readonly ColumnDefine CName = new ColumnDefine(nameof(Name), typeof(string));
        internal static readonly ColumnDefine CCaption = new ColumnDefine(nameof(Caption), typeof(string));
        /// <summary>
        /// Type, GroupFunction and DataFlags get a second type argument because they are stored in
        /// another form: GetInstance reads Type and GroupFunction back from strings and DataFlags
        /// from an integer.
        /// </summary>
        internal static readonly ColumnDefine CType = new ColumnDefine(nameof(Type), typeof(Type), typeof(string));
        internal static readonly ColumnDefine CUnit = new ColumnDefine(nameof(Unit), typeof(string));
        internal static readonly ColumnDefine CDecimalPlaces = new ColumnDefine(nameof(DecimalPlaces), typeof(int));
        internal static readonly ColumnDefine CIsPrimary = new ColumnDefine(nameof(IsPrimary), typeof(bool));
        internal static readonly ColumnDefine CIsFeature = new ColumnDefine(nameof(IsFeature), typeof(bool));
        internal static readonly ColumnDefine CSourceObject = new ColumnDefine(nameof(SourceObject), typeof(string));
        internal static readonly ColumnDefine CSourceImageChannel = new ColumnDefine(nameof(SourceImageChannel), typeof(int));
        internal static readonly ColumnDefine CFeatureType = new ColumnDefine(nameof(FeatureType), typeof(string));
        internal static readonly ColumnDefine CTargetChannel = new ColumnDefine(nameof(TargetChannel), typeof(int));
        internal static readonly ColumnDefine CIsStatistics = new ColumnDefine(nameof(IsStatistics), typeof(bool));
        internal static readonly ColumnDefine CGroupFunction = new ColumnDefine(nameof(GroupFunction), typeof(GroupFunctionType), typeof(string));
        internal static readonly ColumnDefine CSTATargetTableID = new ColumnDefine(nameof(STATargetTableID), typeof(int));
        internal static readonly ColumnDefine CSTATargetColumnID = new ColumnDefine(nameof(STATargetColumnID), typeof(int));
        internal static readonly ColumnDefine CDataFlags = new ColumnDefine(nameof(DataFlags), typeof(EDataFlags), typeof(int));
        internal static readonly ColumnDefine CSortNumber = new ColumnDefine(nameof(SortNumber), typeof(int));
        internal static readonly ColumnDefine CDescription = new ColumnDefine(nameof(Description), typeof(string));

        #endregion

        #region property

        /// <summary>
        /// ID。0以下の場合は値なしと見なす。
        /// </summary>
        public int ID
        {
            get => id;
            // GetColumnValue sends ID only when it is positive, so an instance left at 0 is
            // inserted without an ID and the auto-increment key declared in GetTableStructure
            // supplies it.
            set => id = value;
        }

        /// <summary>
        /// テーブルID
        /// </summary>
        public int TableID
        {
            // Links a column record to its table record; every definition from GetColumnsInfo
            // carries Table_ID here.
            get => tableID;
            set => tableID = value;
        }

        /// <summary>
        /// カラム名
        /// </summary>
        public string Name
        {
            get => name;
            set => name = value;
        }

        /// <summary>
        /// キャプション
        /// </summary>
        public string Caption
        {
            get => caption;
            set => caption = value;
        }

        /// <summary>
        /// データ型名
        /// </summary>
        public Type Type
        {
            get => type;
            set => type = value;
        }

        /// <summary>
        /// 単位
        /// </summary>
        public string Unit
        {
            get => unit;
            set => unit = value;
        }

        /// <summary>
        /// 小数点以下桁数
        /// </summary>
        public int DecimalPlaces
        {
            // Reads 0 while the field is null, but GetColumnValue tests the field itself, so an
            // unset value is left out of the written columns rather than written as 0; the column
            // is nullable in GetTableStructure.
            get => decimalPlaces != null ? decimalPlaces.Value : 0;
            set => decimalPlaces = value;
        }

        /// <summary>
        /// プライマリ属性を持つかどうかを示します。
        /// </summary>
        public bool IsPrimary
        {
            // An unset value reads false; since GetColumnValue then omits the column, the
            // DefaultValue of 0 declared in GetTableStructure gives the same result in the
            // database.
            get => isPrimary != null ? isPrimary.Value : false;
            set => isPrimary = value;
        }

        /// <summary>
        /// 特徴属性を持つかどうかを示します。
        /// </summary>
        public bool IsFeature
        {
            // Same null handling as IsPrimary, with the same stored default of 0.
            get => isFeature != null ? isFeature.Value : false;
            set => isFeature = value;
        }

        /// <summary>
        /// 統計量属性を持つかどうかを示します。
        /// </summary>
        public bool IsStatistics
        {
            get => isStatistics != null ? isStatistics.Value : false;
            set
            {
                isStatistics = value;

                // Only an explicit false clears the aggregate function; setting true keeps any
                // function already set. Because the GroupFunction setter also writes isStatistics,
                // initializer order matters: GroupFunction = f then IsStatistics = false leaves
                // both cleared, while the reverse order ends with isStatistics true and f kept.
                if (isStatistics == false)
                {
                    this.groupFunction = null;
                }
            }
        }

        /// <summary>
        /// 統計量属性を持つ場合、
        /// 集計に用いた関数。
        /// </summary>
        public GroupFunctionType? GroupFunction
        {
            get => groupFunction;
            set
            {
                groupFunction = value;
                // Keeps the flag tied to the function: a non-null value sets isStatistics true and
                // null sets it false (not null), so GetColumnValue will then write IsStatistics
                // explicitly. The GetInstance overloads assign both fields directly and so load
                // whatever pair is stored without this link.
                isStatistics = value != null;
            }
        }

        /// <summary>
        /// インスペクション種別名
        /// </summary>
        public string SourceObject
        {
            get => sourceObject;
            set => sourceObject = value;
        }

        /// <summary>
        /// フィルタリングもしくはセグメントされた撮像条件番号
        /// </summary>
        public int? SourceImageChannel
        {
            get => sourceImageChannel;
            set => sourceImageChannel = value;
        }

        /// <summary>
        /// 特徴種別名
        /// </summary>
        public string FeatureType
        {
            get => featureType;
            set => featureType = value;
        }

        /// <summary>
        /// 特徴作成に用いたオペレータの出力チャネル
        /// </summary>
        public int? TargetChannel
        {
            get => targetChannel;
            set => targetChannel = value;
        }

        /// <summary>
        /// 統計量の集計先のターゲットテーブル番号
        /// </summary>
        public int? STATargetTableID
        {
            get => staTargetTableID;
            set => staTargetTableID = value;
        }

        /// <summary>
        /// 統計量の集計先となるターゲットカラム番号
        /// </summary>
        public int? STATargetColumnID
        {
            get => staTargetColumnID;
            set => staTargetColumnID = value;
        }

        /// <summary>
        /// フラグ
        /// </summary>
        public EDataFlags DataFlags
        {
            get => dataFlags;
            set => dataFlags = value;
        }

        /// <summary>
        /// 固定カラムの場合の並び順
        /// </summary>
        public int SortNumber
        {
            // Same convention as DecimalPlaces: null reads as 0 and is omitted on write, where the
            // stored default of 0 applies.
            get => sortNumber != null ? sortNumber.Value : 0;
            set => sortNumber = value;
        }

        /// <summary>
        /// 説明
        /// </summary>
        public string Description
        {
            get => description;
            set => description = value;
        }

        #endregion

        #region const

        /// <summary>
        /// 該当テーブル名
        /// </summary>
        public const string Table_Name = "ColumnInfo";

        /// <summary>
        /// 該当テーブルバージョン
        /// </summary>
        internal const string Table_Version = "1.0";

        /// <summary>
        /// 該当テーブルID
        /// </summary>
        internal const int Table_ID = 3;

        #endregion

        #region method

        /// <summary>
        /// ハッシュ コードを返します。
        /// </summary>
        public override int GetHashCode()
        {
            // Combines the same three fields that Equals compares, so equal instances hash alike;
            // for example id 5 and tableID 3 give 5 ^ 3 = 6 before the name hash is mixed in. A
            // null name hashes like an empty one, though Equals still tells them apart. Changing
            // ID, TableID or Name while an instance is a key in a hash-based collection leaves it
            // filed under its old hash.
            int h0 = this.ID.GetHashCode();
            int h1 = this.tableID.GetHashCode();
            int h2 = this.name != null ? this.name.GetHashCode() : "".GetHashCode();
            return h0 ^ h1 ^ h2;
        }

        /// <summary>
        /// このインスタンスが別のオブジェクトと等しいかどうかを判断します。
        /// </summary>
        public override bool Equals(Object obj)
        {
            // Only ColumnInfo instances, derived types included, can be equal; null or any other
            // type gives false.
            return (obj is ColumnInfo) ? this.Equals((ColumnInfo)obj) : false;
        }

        /// <summary>
        /// このインスタンスが別のカラム情報と等しいかどうかを判断します。
        /// </summary>
        public bool Equals(ColumnInfo other)
        {
            // Identity is ID, table and name only; caption, type, flags and the rest are ignored,
            // so two records differing only in those compare equal. Names are compared with
            // ordinal string equality.
            return other != null && this.id == other.id && this.tableID == other.tableID && this.name == other.name;
        }

        /// <summary>
        /// このインスタンスの簡易コピーを生成します。
        /// </summary>
        public object Clone()
        {
            // MemberwiseClone copies every field; each is a value type, a nullable value, a string
            // or a Type reference, so the copy shares no state that this class's setters can
            // change.
            return this.MemberwiseClone();
        }

        #endregion

        #region internal method

        /// <summary>
        /// テーブル生成用のマスター定義を返します。
        /// </summary>
        internal static TableStructure GetTableStructure()
        {
            //****************************
            // テーブル共通設定
            TableStructure ret = new TableStructure { TableName = ColumnInfo.Table_Name };

            //****************************
            // 共通
            {
                // The ID column is the auto-increment identity key; the same ColumnStructure
                // object goes into both the primary key list and the column map.
                ColumnStructure primaryKey = new ColumnStructure
                {
                    ColumnName = CID.Name,
                    ColumnType = CID.DBStructureType,
                    IsAutoIncrement = true,
                    IsIdentity = true,
                    IsNullValue = false,
                    IsPrimaryKey = true
                };
                ret.PrimaryKeyList.Add(primaryKey);
                ret.ColumnDic.Add(CID.Name, primaryKey);
                // Columns marked nullable below are ones whose fields are nullable and may be
                // omitted by GetColumnValue; IsPrimary, IsFeature, SortNumber and Description are
                // also omitted when unset but get a DefaultValue instead, and TableID, Name,
                // Caption, Type and DataFlags, always written, take the ColumnStructure defaults.
                ret.ColumnDic.Add(CTableID.Name, new ColumnStructure { ColumnName = CTableID.Name, ColumnType = CTableID.DBStructureType });
                ret.ColumnDic.Add(CName.Name, new ColumnStructure { ColumnName = CName.Name, ColumnType = CName.DBStructureType });
                ret.ColumnDic.Add(CCaption.Name, new ColumnStructure { ColumnName = CCaption.Name, ColumnType = CCaption.DBStructureType });
                ret.ColumnDic.Add(CType.Name, new ColumnStructure { ColumnName = CType.Name, ColumnType = CType.DBStructureType });
                ret.ColumnDic.Add(CUnit.Name, new ColumnStructure { ColumnName = CUnit.Name, ColumnType = CUnit.DBStructureType, IsNullValue = true });
                ret.ColumnDic.Add(CDecimalPlaces.Name, new ColumnStructure { ColumnName = CDecimalPlaces.Name, ColumnType = CDecimalPlaces.DBStructureType, IsNullValue = true });
                ret.ColumnDic.Add(CIsPrimary.Name, new ColumnStructure { ColumnName = CIsPrimary.Name, ColumnType = CIsPrimary.DBStructureType, DefaultValue = "0" });
                ret.ColumnDic.Add(CIsFeature.Name, new ColumnStructure { ColumnName = CIsFeature.Name, ColumnType = CIsFeature.DBStructureType, DefaultValue = "0" });
                ret.ColumnDic.Add(CSourceObject.Name, new ColumnStructure { ColumnName = CSourceObject.Name, ColumnType = CSourceObject.DBStructureType, IsNullValue = true });
                ret.ColumnDic.Add(CSourceImageChannel.Name, new ColumnStructure { ColumnName = CSourceImageChannel.Name, ColumnType = CSourceImageChannel.DBStructureType, IsNullValue = true });
                ret.ColumnDic.Add(CFeatureType.Name, new ColumnStructure { ColumnName = CFeatureType.Name, ColumnType = CFeatureType.DBStructureType, IsNullValue = true });
                ret.ColumnDic.Add(CTargetChannel.Name, new ColumnStructure { ColumnName = CTargetChannel.Name, ColumnType = CTargetChannel.DBStructureType, IsNullValue = true });
                ret.ColumnDic.Add(CIsStatistics.Name, new ColumnStructure { ColumnName = CIsStatistics.Name, ColumnType = CIsStatistics.DBStructureType, IsNullValue = true });
                ret.ColumnDic.Add(CGroupFunction.Name, new ColumnStructure { ColumnName = CGroupFunction.Name, ColumnType = CGroupFunction.DBStructureType, IsNullValue = true });
                ret.ColumnDic.Add(CSTATargetTableID.Name, new ColumnStructure { ColumnName = CSTATargetTableID.Name, ColumnType = CSTATargetTableID.DBStructureType, IsNullValue = true });
                ret.ColumnDic.Add(CSTATargetColumnID.Name, new ColumnStructure { ColumnName = CSTATargetColumnID.Name, ColumnType = CSTATargetColumnID.DBStructureType, IsNullValue = true });
                ret.ColumnDic.Add(CDataFlags.Name, new ColumnStructure { ColumnName = CDataFlags.Name, ColumnType = CDataFlags.DBStructureType });
                ret.ColumnDic.Add(CSortNumber.Name, new ColumnStructure { ColumnName = CSortNumber.Name, ColumnType = CSortNumber.DBStructureType, DefaultValue = "0" });
                ret.ColumnDic.Add(CDescription.Name, new ColumnStructure { ColumnName = CDescription.Name, ColumnType = CDescription.DBStructureType, DefaultValue = "" });
                // Only TableID gets a secondary index here; ID is covered by the primary key and
                // Name is not indexed.
                ret.IndexList.Add(new IndexStructure($"Index_ColumnInfo_TableID", CTableID.Name));
            }

            return ret;
        }

        /// <summary>
        /// マッピング情報を返します。
        /// テーブルの定義レコードです。
        /// </summary>
        internal static TableInfo GetTableInfo()
        {
            // Describes this metadata table itself as a record: its ID is Table_ID, the same value
            // every entry from GetColumnsInfo carries as TableID, and both statistics options are
            // off.
            var ret = new TableInfo()
            {
                ID = ColumnInfo.Table_ID,
                Name = ColumnInfo.Table_Name,
                Caption = ColumnInfo.Table_Name,
                SourceName = ColumnInfo.Table_Name,
                Version = ColumnInfo.Table_Version,
                OriginalType = EOriginalTableType.ColumnInfo,
                Type = ETableType.InfoTable,
                CalcStatisticsW = false,
                CalcStatisticsWT = false
            };

            return ret;
        }

        /// <summary>
        /// マッピング情報を返します。
        /// カラムの定義レコードです。
        /// </summary>
        internal static List<ColumnInfo> GetColumnsInfo()
        {
            // One entry per ColumnDefine, 20 in all, in the same order as the static fields. None
            // sets ID, so each would be inserted with a generated one. Only the ID entry has
            // IsPrimary true, and all are Fixed. GetInstance(DbDataReader) also uses this list,
            // for its names only, to find each column's position in a result set.
            var ret = new List<ColumnInfo>()
            {
                new ColumnInfo()
                {
                    TableID = ColumnInfo.Table_ID, Name = ColumnInfo.CID.Name, Caption = ColumnInfo.CID.Caption,
                    Type = ColumnInfo.CID.DataType, IsPrimary = true, IsFeature = false,
                    DataFlags = EDataFlags.Fixed,
                },
                new ColumnInfo()
                {
                    TableID = ColumnInfo.Table_ID, Name = ColumnInfo.CTableID.Name, Caption = ColumnInfo.CTableID.Caption,
                    Type = ColumnInfo.CTableID.DataType, IsPrimary = false, IsFeature = false,
                    DataFlags = EDataFlags.Fixed,
                },
                new ColumnInfo()
                {
                    TableID = ColumnInfo.Table_ID, Name = ColumnInfo.CName.Name, Caption = ColumnInfo.CName.Caption,
                    Type = ColumnInfo.CName.DataType, IsPrimary = false, IsFeature = false,
                    DataFlags = EDataFlags.Fixed,
                },
                new ColumnInfo()
                {
                    TableID = ColumnInfo.Table_ID, Name = ColumnInfo.CCaption.Name, Caption = ColumnInfo.CCaption.Caption,
                    Type = ColumnInfo.CCaption.DataType, IsPrimary = false, IsFeature = false,
                    DataFlags = EDataFlags.Fixed,
                },
                new ColumnInfo()
                {
                    TableID = ColumnInfo.Table_ID, Name = ColumnInfo.CType.Name, Caption = ColumnInfo.CType.Caption,
                    Type = ColumnInfo.CType.DataType, IsPrimary = false, IsFeature = false,
                    DataFlags = EDataFlags.Fixed,
                },
                new ColumnInfo()
                {
                    TableID = ColumnInfo.Table_ID, Name = ColumnInfo.CUnit.Name, Caption = ColumnInfo.CUnit.Caption,
                    Type = ColumnInfo.CUnit.DataType, IsPrimary = false, IsFeature = false,
                    DataFlags = EDataFlags.Fixed,
                },
                new ColumnInfo()
                {
                    TableID = ColumnInfo.Table_ID, Name = ColumnInfo.CDecimalPlaces.Name, Caption = ColumnInfo.CDecimalPlaces.Caption,
                    Type = ColumnInfo.CDecimalPlaces.DataType, IsPrimary = false, IsFeature = false,
                    DataFlags = EDataFlags.Fixed,
                },
                new ColumnInfo()
                {
                    TableID = ColumnInfo.Table_ID, Name = ColumnInfo.CIsPrimary.Name, Caption = ColumnInfo.CIsPrimary.Caption,
                    Type = ColumnInfo.CIsPrimary.DataType, IsPrimary = false, IsFeature = false,
                    DataFlags = EDataFlags.Fixed,
                },
                new ColumnInfo()
                {
                    TableID = ColumnInfo.Table_ID, Name = ColumnInfo.CIsFeature.Name, Caption = ColumnInfo.CIsFeature.Caption,
                    Type = ColumnInfo.CIsFeature.DataType, IsPrimary = false, IsFeature = false,
                    DataFlags = EDataFlags.Fixed,
                },
                new ColumnInfo()
                {
                    TableID = ColumnInfo.Table_ID, Name = ColumnInfo.CSourceObject.Name, Caption = ColumnInfo.CSourceObject.Caption,
                    Type = ColumnInfo.CSourceObject.DataType, IsPrimary = false, IsFeature = false,
                    DataFlags = EDataFlags.Fixed,
                },
                new ColumnInfo()
                {
                    TableID = ColumnInfo.Table_ID, Name = ColumnInfo.CSourceImageChannel.Name, Caption = ColumnInfo.CSourceImageChannel.Caption,
                    Type = ColumnInfo.CSourceImageChannel.DataType, IsPrimary = false, IsFeature = false,
                    DataFlags = EDataFlags.Fixed,
                },
                new ColumnInfo()
                {
                    TableID = ColumnInfo.Table_ID, Name = ColumnInfo.CFeatureType.Name, Caption = ColumnInfo.CFeatureType.Caption,
                    Type = ColumnInfo.CFeatureType.DataType, IsPrimary = false, IsFeature = false,
                    DataFlags = EDataFlags.Fixed,
                },
                new ColumnInfo()
                {
                    TableID = ColumnInfo.Table_ID, Name = ColumnInfo.CTargetChannel.Name, Caption = ColumnInfo.CTargetChannel.Caption,
                    Type = ColumnInfo.CTargetChannel.DataType, IsPrimary = false, IsFeature = false,
                    DataFlags = EDataFlags.Fixed,
                },
                new ColumnInfo()
                {
                    TableID = ColumnInfo.Table_ID, Name = ColumnInfo.CIsStatistics.Name, Caption = ColumnInfo.CIsStatistics.Caption,
                    Type = ColumnInfo.CIsStatistics.DataType, IsPrimary = false, IsFeature = false,
                    DataFlags = EDataFlags.Fixed,
                },
                new ColumnInfo()
                {
                    TableID = ColumnInfo.Table_ID, Name = ColumnInfo.CGroupFunction.Name, Caption = ColumnInfo.CGroupFunction.Caption,
                    Type = ColumnInfo.CGroupFunction.DataType, IsPrimary = false, IsFeature = false,
                    DataFlags = EDataFlags.Fixed,
                },
                new ColumnInfo()
                {
                    TableID = ColumnInfo.Table_ID, Name = ColumnInfo.CSTATargetTableID.Name, Caption = ColumnInfo.CSTATargetTableID.Caption,
                    Type = ColumnInfo.CSTATargetTableID.DataType, IsPrimary = false, IsFeature = false,
                    DataFlags = EDataFlags.Fixed,
                },
                new ColumnInfo()
                {
                    TableID = ColumnInfo.Table_ID, Name = ColumnInfo.CSTATargetColumnID.Name, Caption = ColumnInfo.CSTATargetColumnID.Caption,
                    Type = ColumnInfo.CSTATargetColumnID.DataType, IsPrimary = false, IsFeature = false,
                    DataFlags = EDataFlags.Fixed,
                },
                new ColumnInfo()
                {
                    TableID = ColumnInfo.Table_ID, Name = ColumnInfo.CDataFlags.Name, Caption = ColumnInfo.CDataFlags.Caption,
                    Type = ColumnInfo.CDataFlags.DataType, IsPrimary = false, IsFeature = false,
                    DataFlags = EDataFlags.Fixed,
                },
                new ColumnInfo()
                {
                    TableID = ColumnInfo.Table_ID, Name = ColumnInfo.CSortNumber.Name, Caption = ColumnInfo.CSortNumber.Caption,
                    Type = ColumnInfo.CSortNumber.DataType, IsPrimary = false, IsFeature = false,
                    DataFlags = EDataFlags.Fixed,
                },
                new ColumnInfo()
                {
                    TableID = ColumnInfo.Table_ID, Name = ColumnInfo.CDescription.Name, Caption = ColumnInfo.CDescription.Caption,
                    Type = ColumnInfo.CDescription.DataType, IsPrimary = false, IsFeature = false,
                    DataFlags = EDataFlags.Fixed,
                },
            };

            return ret;
        }

        /// <summary>
        /// DB格納オブジェクトから、メンバ変数を持つオブジェクトを生成して返します。
        /// </summary>
        internal static List<ColumnInfo> GetInstance(DataTable table)
        {
            // A null table gives an empty list, not null.
            List<ColumnInfo> ret = new List<ColumnInfo>();

            if (table == null) { return ret; }

            foreach (DataRow row in table.Rows)
            {
                ColumnInfo rd = ColumnInfo.GetInstance(row);
                // Rows for which the DataRow overload returns null are skipped rather than added.
                if (rd != null) { ret.Add(rd); }
            }

            return ret;
        }

        /// <summary>
        /// Builds one instance from a row. The first group of columns must hold values: integers
        /// are unboxed as long and then narrowed to int, flags as long, booleans as decimal
        /// compared with zero, and text as string, so DBNull or a differently boxed type there
        /// throws InvalidCastException.
        /// </summary>
        internal static ColumnInfo GetInstance(DataRow row)
        {
            // Returns null only for a null row. Type.GetType gets the stored name, which
            // GetColumnValue writes as FullName; without an assembly name it resolves only types
            // in the calling assembly or the core library and otherwise yields null, and the
            // instance is still returned.
            if (row == null) { return null; }

            //****************************
            // 共通
            ColumnInfo ret = new ColumnInfo
            {
                ID = (int)(long)row[CID.Name],
                TableID = (int)(long)row[CTableID.Name],
                Name = (string)row[CName.Name],
                Caption = (string)row[CCaption.Name],
                Type = Type.GetType((string)row[CType.Name]),
                IsPrimary = (decimal)row[CIsPrimary.Name] > 0 ? true : false,
                IsFeature = (decimal)row[CIsFeature.Name] > 0 ? true : false,
                DataFlags = (EDataFlags)Enum.ToObject(CDataFlags.DataType, (long)row[CDataFlags.Name]),
                SortNumber = (int)(long)row[CSortNumber.Name],
                Description = (string)row[CDescription.Name],
            };

            //データなし許可
            if ((row[CUnit.Name] is DBNull) == false)
            {
                // Optional columns are written straight to the backing fields, bypassing the
                // setters, so IsStatistics and GroupFunction load exactly as stored and a DBNull
                // leaves the field null, which GetColumnValue will later omit.
                ret.unit = (string)row[CUnit.Name];
            }
            if ((row[CDecimalPlaces.Name] is DBNull) == false)
            {
                ret.decimalPlaces = (int)(long)row[CDecimalPlaces.Name];
            }
            if ((row[CSourceObject.Name] is DBNull) == false)
            {
                ret.sourceObject = (string)row[CSourceObject.Name];
            }
            if ((row[CSourceImageChannel.Name] is DBNull) == false)
            {
                ret.sourceImageChannel = (int)(long)row[CSourceImageChannel.Name];
            }
            if ((row[CFeatureType.Name] is DBNull) == false)
            {
                ret.featureType = (string)row[CFeatureType.Name];
            }
            if ((row[CTargetChannel.Name] is DBNull) == false)
            {
                ret.targetChannel = (int)(long)row[CTargetChannel.Name];
            }
            if ((row[CIsStatistics.Name] is DBNull) == false)
            {
                // Boolean stored as decimal: any positive value is true, zero or negative is
                // false.
                ret.isStatistics = (decimal)row[CIsStatistics.Name] > 0 ? true : false;
            }
            if ((row[CGroupFunction.Name] is DBNull) == false)
            {
                // Enum.Parse accepts a member name, as written by GetColumnValue through ToString,
                // and throws ArgumentException for text it cannot parse.
                ret.groupFunction = (GroupFunctionType)Enum.Parse(CGroupFunction.DataType, (string)row[CGroupFunction.Name]);
            }
            if ((row[CSTATargetTableID.Name] is DBNull) == false)
            {
                ret.staTargetTableID = (int)(long)row[CSTATargetTableID.Name];
            }
            if ((row[CSTATargetColumnID.Name] is DBNull) == false)
            {
                ret.staTargetColumnID = (int)(long)row[CSTATargetColumnID.Name];
            }

            return ret;
        }

        internal static List<ColumnInfo> GetInstance(DbDataReader reader)
        {
            List<ColumnInfo> ret = new List<ColumnInfo>();

            // A null reader gives an empty list.
            if (reader == null) { return ret; }

            // Maps each of the 20 column names to its ordinal in the result set. The values array
            // is sized to the map's count, so the result set should contain just these columns, in
            // any order: an ordinal at or beyond the count would fall outside the array.
            var columnToIndexDic = ColumnInfo.GetColumnToIndexDic(reader, ColumnInfo.GetColumnsInfo());
            while (reader.Read())
            {
                object[] values = new object[columnToIndexDic.Count];
                // GetValues copies the current row into the array, as many columns as the array
                // holds.
                reader.GetValues(values);

                ColumnInfo info = ColumnInfo.GetInstance(values, columnToIndexDic);
                if (info != null) { ret.Add(info); }
            }

            return ret;
        }

        /// <summary>
        /// Same conversions and required columns as the DataRow overload, but each value is found
        /// through the name-to-ordinal map, and a name missing from the map throws
        /// KeyNotFoundException. Optional values count as absent when they are DBNull or null,
        /// since a values array can also hold null.
        /// </summary>
        internal static ColumnInfo GetInstance(object[] values, Dictionary<string, int> columnToIndexDic)
        {
            // Only a null array returns null; a short array throws IndexOutOfRangeException at the
            // first ordinal past its end.
            if (values == null) { return null; }

            //****************************
            // 共通
            ColumnInfo ret = new ColumnInfo
            {
                ID = (int)(long)values[columnToIndexDic[CID.Name]],
                TableID = (int)(long)values[columnToIndexDic[CTableID.Name]],
                Name = (string)values[columnToIndexDic[CName.Name]],
                Caption = (string)values[columnToIndexDic[CCaption.Name]],
                Type = Type.GetType((string)values[columnToIndexDic[CType.Name]]),
                IsPrimary = (decimal)values[columnToIndexDic[CIsPrimary.Name]] > 0 ? true : false,
                IsFeature = (decimal)values[columnToIndexDic[CIsFeature.Name]] > 0 ? true : false,
                DataFlags = (EDataFlags)Enum.ToObject(CDataFlags.DataType, (long)values[columnToIndexDic[CDataFlags.Name]]),
                SortNumber = (int)(long)values[columnToIndexDic[CSortNumber.Name]],
                Description = (string)values[columnToIndexDic[CDescription.Name]],
            };

            //データなし許可
            object ov;
            // As in the DataRow overload, optional values go to the backing fields directly, so
            // the statistics flag and function stay unlinked and absent ones stay null.
            ov = values[columnToIndexDic[CUnit.Name]];
            if ((ov is DBNull) == false && ov != null)
            {
                ret.unit = (string)ov;
            }
            ov = values[columnToIndexDic[CDecimalPlaces.Name]];
            if ((ov is DBNull) == false && ov != null)
            {
                ret.decimalPlaces = (int)(long)ov;
            }
            ov = values[columnToIndexDic[CSourceObject.Name]];
            if ((ov is DBNull) == false && ov != null)
            {
                ret.sourceObject = (string)ov;
            }
            ov = values[columnToIndexDic[CSourceImageChannel.Name]];
            if ((ov is DBNull) == false && ov != null)
            {
                ret.sourceImageChannel = (int)(long)ov;
            }
            ov = values[columnToIndexDic[CFeatureType.Name]];
            if ((ov is DBNull) == false && ov != null)
            {
                ret.featureType = (string)ov;
            }
            ov = values[columnToIndexDic[CTargetChannel.Name]];
            if ((ov is DBNull) == false && ov != null)
            {
                ret.targetChannel = (int)(long)ov;
            }
            ov = values[columnToIndexDic[CIsStatistics.Name]];
            if ((ov is DBNull) == false && ov != null)
            {
                ret.isStatistics = (decimal)ov > 0 ? true : false;
            }
            ov = values[columnToIndexDic[CGroupFunction.Name]];
            if ((ov is DBNull) == false && ov != null)
            {
                ret.groupFunction = (GroupFunctionType)Enum.Parse(CGroupFunction.DataType, (string)ov);
            }
            ov = values[columnToIndexDic[CSTATargetTableID.Name]];
            if ((ov is DBNull) == false && ov != null)
            {
                ret.staTargetTableID = (int)(long)ov;
            }
            ov = values[columnToIndexDic[CSTATargetColumnID.Name]];
            if ((ov is DBNull) == false && ov != null)
            {
                ret.staTargetColumnID = (int)(long)ov;
            }

            return ret;
        }

        /// <summary>
        /// SQL文を生成するための情報を返します。
        /// </summary>
        internal List<IColumnValue> GetColumnValue()
        {
            // Builds the column values to write; TableID, Name, Caption, Type and DataFlags are
            // always included, ID only when positive, the rest only when set.
            List<IColumnValue> ret = new List<IColumnValue>();

            // A non-positive ID is left out so the identity column assigns one on insert.
            if (this.ID > 0) ret.Add(CID.ToColumnValue(this.id));
            ret.Add(CTableID.ToColumnValue(this.tableID));
            ret.Add(CName.ToColumnValue(this.name));
            ret.Add(CCaption.ToColumnValue(this.caption));
            // Type is stored as its FullName, which GetInstance resolves with Type.GetType; a null
            // Type throws NullReferenceException here.
            ret.Add(CType.ToColumnValue(this.type.FullName));
            ret.Add(CDataFlags.ToColumnValue(this.dataFlags));
            // Each optional field is added only when its backing field is non-null, so a value
            // never set, or left null by GetInstance, is not written at all. For example, an
            // instance with only TableID, Name, Caption and Type set yields five entries: those
            // four plus DataFlags.
            if (this.unit != null) ret.Add(CUnit.ToColumnValue(this.unit));
            if (this.decimalPlaces != null) ret.Add(CDecimalPlaces.ToColumnValue(this.decimalPlaces));
            if (this.isPrimary != null) ret.Add(CIsPrimary.ToColumnValue(this.isPrimary));
            if (this.isFeature != null) ret.Add(CIsFeature.ToColumnValue(this.isFeature));
            if (this.sourceObject != null) ret.Add(CSourceObject.ToColumnValue(this.sourceObject));
            if (this.sourceImageChannel != null) ret.Add(CSourceImageChannel.ToColumnValue(this.sourceImageChannel));
            if (this.featureType != null) ret.Add(CFeatureType.ToColumnValue(this.featureType));
            if (this.targetChannel != null) ret.Add(CTargetChannel.ToColumnValue(this.targetChannel));
            if (this.isStatistics != null) ret.Add(CIsStatistics.ToColumnValue(this.isStatistics));
            // The function is stored by its enum member name, matching the Enum.Parse in
            // GetInstance.
            if (this.groupFunction != null) ret.Add(CGroupFunction.ToColumnValue(this.groupFunction.ToString()));
            if (this.staTargetTableID != null) ret.Add(CSTATargetTableID.ToColumnValue(this.staTargetTableID));
            if (this.staTargetColumnID != null) ret.Add(CSTATargetColumnID.ToColumnValue(this.staTargetColumnID));
            if (this.sortNumber != null) ret.Add(CSortNumber.ToColumnValue(this.sortNumber));
            if (this.description != null) ret.Add(CDescription.ToColumnValue(this.description));

            return ret;
        }

        /// <summary>
        /// DBの項目情報と、<see cref="ColumnInfo"/>を結び付けるための情報を返します。
        /// </summary>
        public static Dictionary<int, ColumnInfo> GetIndexToColumnDic(DbDataReader reader, List<ColumnInfo> columnInfoList)
        {
            // Maps result-set ordinal to column definition; Dictionary.Add throws
            // ArgumentException if two entries in the list resolve to the same ordinal, for
            // example through a repeated name.
            Dictionary<int, ColumnInfo> ret = new Dictionary<int, ColumnInfo>();

            foreach (ColumnInfo columInfo in columnInfoList)
            {
                // GetOrdinal looks the name up in the reader's current result set; the test keeps
                // only ordinals of zero or more.
                int index = reader.GetOrdinal(columInfo.Name);
                if (index > -1) { ret.Add(index, columInfo); }
            }

            return ret;
        }

        /// <summary>
        /// DBの項目情報と、<see cref="ColumnInfo"/>を結び付けるための情報を返します。
        /// </summary>
        public static Dictionary<string, int> GetColumnToIndexDic(DbDataReader reader, List<ColumnInfo> columnInfoList)
        {
            // Same lookup keyed by column name instead, which is the form the values-array
            // GetInstance expects; a repeated name in the list throws ArgumentException on Add.
            Dictionary<string, int> ret = new Dictionary<string, int>();

            foreach (ColumnInfo columInfo in columnInfoList)
            {
                int index = reader.GetOrdinal(columInfo.Name);
                if (index > -1) { ret.Add(columInfo.name, index); }
            }

            return ret;
        }

        /// <summary>
        /// 文字列表現
        /// </summary>
        public override string ToString()
        {
            // Reflects over the public instance properties, so the output follows the current
            // property set without edits here; the order is whatever GetProperties returns, which
            // the runtime does not guarantee.
            Type type = this.GetType();
            StringBuilder ret = new StringBuilder();
            foreach (PropertyInfo prop in type.GetProperties(BindingFlags.Instance | BindingFlags.Public))
            {
                if (prop.CanRead == true)
                {
                    // Values go through the getters, so unset optional numbers and flags print as
                    // 0 or False and a null value prints as nothing after the equals sign; each
                    // pair ends with a comma and space, and the type's full name closes the
                    // string.
                    ret.Append(prop.Name + "=" + prop.GetValue(this)?.ToString() + ", ");
                }
            }
            ret.Append(type.FullName);
            return ret.ToString();
        }

        #endregion internal method
    }
}
