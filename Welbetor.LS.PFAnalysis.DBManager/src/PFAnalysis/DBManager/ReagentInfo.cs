/*
 * Maps one reagent record, tied to a well by WellID, between .NET objects and the table named by
 * Table_Name. The static ColumnDefine fields name each column once. GetTableStructure turns them
 * into the local schema, and GetTableInfo and GetColumnsInfo describe the same table for the
 * external database layer. The GetInstance overloads rebuild objects from a DataTable, a DataRow,
 * a DbDataReader or a value array, and GetColumnValue goes the other way, producing the values to
 * write. The same 14 columns are spelled out separately in each of these methods, so adding or
 * renaming a column means editing all of them together.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Reflection;
using System.Text;
using Welbetor.LS.PF.ModelCommon;
using Welbetor.LS.Utility.SQLite;
using Welbetor.LS.PFAnalysis.DBAccess;
using Welbetor.LS.PFAnalysis.LibManager.Utility;

namespace Welbetor.LS.PFAnalysis.DBManager
{
    /// <summary>
    /// 試薬情報
    /// </summary>
    /// <remarks>
    /// <para>
    /// 試薬情報
    /// </para>
    /// </remarks>
    public class ReagentInfo : IEquatable<ReagentInfo>
    {
        /// <summary>
        /// テーブル名
        /// </summary>
        public const string Table_Name = "ReagentInfo";
        /// <summary>
        /// テーブルバージョン
        /// </summary>
        internal const string Table_Version = "1.0";
        /// <summary>
        /// テーブルID
        /// </summary>
        internal const int Table_ID = 7;

        /// <summary>
        /// ID
        /// </summary>
        public static readonly ColumnDefine CID = new ColumnDefine("ID", typeof(int));

        /// <summary>
        /// ウェルID
        /// </summary>
        public static readonly ColumnDefine CWellID = new ColumnDefine("WellID", typeof(int));

        /// <summary>
        /// 細胞名
        /// </summary>
        public static readonly ColumnDefine CCellName = new ColumnDefine("CellName", typeof(string));

        /// <summary>
        /// 試薬名
        /// </summary>
        public static readonly ColumnDefine CReagentName = new ColumnDefine("ReagentName", "Compound", typeof(string));

        /// <summary>
        /// 濃度
        /// </summary>
        public static readonly ColumnDefine CConcentration = new ColumnDefine("Concentration", typeof(decimal));

        /// <summary>
        /// 投与量
        /// </summary>
        public static readonly ColumnDefine CDoseAmount = new ColumnDefine("DoseAmount", "Dose", typeof(decimal));

        /// <summary>
        /// 投与量カラム名
        /// </summary>
        /// <returns>投与量カラム名</returns>
        public static string GetDoseColmunName()
        {
            // Returns the Name of CDoseAmount rather than a literal, so callers follow whatever
            // name ColumnDefine reports for that column. CDoseAmount is built with two strings,
            // and which one Name gives is decided inside ColumnDefine.
            return ReagentInfo.CDoseAmount.Name;
        }

        /// <summary>
        /// 単位
        /// </summary>
        public static readonly ColumnDefine CUnit = new ColumnDefine("Unit", typeof(string));

        /// <summary>
        /// 投与日時
        /// </summary>
        public static readonly ColumnDefine CDispensedTime = new ColumnDefine("DispensedTime", typeof(DateTimeOffset));

        /// <summary>
        /// ウェルグループID
        /// </summary>
        public static readonly ColumnDefine CWellGroupID = new ColumnDefine("WellGroupID", typeof(int));

        /// <summary>
        /// ウェルシリーズ
        /// </summary>
        public static readonly ColumnDefine CWellSeries = new ColumnDefine("WellSeries", "GraphSeriesNo", typeof(int));

        /// <summary>
        /// ウェルカラム名
        /// </summary>
        /// <returns>ウェルカラム名</returns>
        public static string GetWellSeriesColmunName()
        {
            // Same approach as GetDoseColmunName: the name comes from CWellSeries.Name, which is
            // also built from two strings.
            return ReagentInfo.CWellSeries.Name;
        }

        /// <summary>
        /// 制御区分
        /// </summary>
        public static readonly ColumnDefine CControlType = new ColumnDefine("ControlType", typeof(string));

        /// <summary>
        /// サンプル量
        /// </summary>
        public static readonly ColumnDefine CSampleVolume = new ColumnDefine("SampleVolume", typeof(decimal));

        /// <summary>
        /// 試薬量
        /// </summary>
        public static readonly ColumnDefine CReagentVolume = new ColumnDefine("ReagentVolume", typeof(decimal));

        /// <summary>
        /// 説明
        /// </summary>
        public static readonly ColumnDefine CDescription = new ColumnDefine("Description", typeof(string));

        /// <summary>
        /// 10進のハッシュ コードを返します。
        /// </summary>
        /// <returns><c>int</c>
        /// 現在のオブジェクトのハッシュ コード。
        /// </returns>
        public override int GetHashCode()
        {
            // Uses only ID and WellID, matching Equals, so equal objects hash alike whatever their
            // other fields hold. An int hashes to its own value, so ID 3 with WellID 5 gives 3 ^ 5
            // = 6, and ID 5 with WellID 3 also gives 6. Swapped pairs therefore share a hash but
            // still compare unequal. Changing ID or WellID while the object is a key in a
            // dictionary or set leaves it under the old hash.
            return ID.GetHashCode() ^ WellID.GetHashCode();
        }

        /// <summary>
        /// 現在のオブジェクトを、指定したオブジェクトと等値かどうかを判断します。
        /// </summary>
        /// <param name="obj">現在のオブジェクトと比較するオブジェクト。</param>
        /// <returns><c>true</c>
        /// 指定したオブジェクトが現在のオブジェクトと等しい場合は <c>true</c>。 それ以外の場合は <c>false</c>。
        /// </returns>
        public override bool Equals(object obj)
        {
            // The is test is false for null and for any other type, so both cases return false
            // here and only a ReagentInfo reaches the typed overload.
            return (obj is ReagentInfo) && Equals((ReagentInfo)obj);
        }

        /// <summary>
        /// 現在のオブジェクトを、同じ型の別のオブジェクトと等値かどうかを判断します。
        /// </summary>
        /// <param name="other">現在のオブジェクトと比較するオブジェクト。</param>
        /// <returns><c>true</c>
        /// 指定したオブジェクトが現在のオブジェクトと等しい場合は <c>true</c>。 それ以外の場合は <c>false</c>。
        /// </returns>
        public bool Equals(ReagentInfo other)
        {
            // Two records are equal when ID and WellID match, even if names, amounts or times
            // differ. The argument is dereferenced without a check, so callers of this overload
            // pass a non-null object; the object overload already screens null out.
            return (ID == other.ID) && (WellID == other.WellID);
        }

        /// <summary>
        /// ID
        /// </summary>
        private int id = 0;

        /// <summary>
        /// ID
        /// </summary>
        public int ID
        {
            // ID starts at 0. GetColumnValue treats any value not above 0 as absent and omits the
            // column, which leaves the value to the auto-increment ID column declared in
            // GetTableStructure.
            get { return this.id; }
            set { this.id = value; }
        }

        /// <summary>
        /// ウェルID
        /// </summary>
        private int wellID = 0;

        /// <summary>
        /// ウェルID
        /// </summary>
        public int WellID
        {
            // WellID defaults to 0 and, unlike ID, is always written by GetColumnValue, even when
            // it is 0. Together with ID it forms the identity that Equals and GetHashCode use.
            get { return this.wellID; }
            set { this.wellID = value; }
        }

        /// <summary>
        /// 細胞名
        /// </summary>
        private string cellName;

        /// <summary>
        /// 細胞名
        /// </summary>
        public string CellName
        {
            // Null means no cell name. Both readers leave it null for DBNull, and GetColumnValue
            // then omits the column, so null and DBNull map onto each other.
            get { return this.cellName; }
            set { this.cellName = value; }
        }

        /// <summary>
        /// 試薬名
        /// </summary>
        private string reagentName;

        /// <summary>
        /// 試薬名
        /// </summary>
        public string ReagentName
        {
            // ReagentName is always written and is read with a plain string cast, so each stored
            // row needs a string here; DBNull in this column makes the cast in GetInstance throw
            // InvalidCastException.
            get { return this.reagentName; }
            set { this.reagentName = value; }
        }

        /// <summary>
        /// 濃度
        /// </summary>
        private decimal? concentration;

        /// <summary>
        /// 濃度
        /// </summary>
        public decimal? Concentration
        {
            // Null here maps to DBNull in both directions. A present value is cast straight to
            // decimal when read, so the column must come back as a boxed decimal and not as a
            // double or a string.
            get { return this.concentration; }
            set { this.concentration = value; }
        }

        /// <summary>
        /// 投薬量
        /// </summary>
        private decimal? doseAmount;

        /// <summary>
        /// 投薬量
        /// </summary>
        public decimal? DoseAmount
        {
            // Same null handling and decimal cast as Concentration.
            get { return this.doseAmount; }
            set { this.doseAmount = value; }
        }

        /// <summary>
        /// 単位
        /// </summary>
        private string unit;

        /// <summary>
        /// 単位
        /// </summary>
        public string Unit
        {
            // A null unit is skipped on write and left null on read; an empty string is not null
            // and is written as is.
            get { return this.unit; }
            set { this.unit = value; }
        }

        /// <summary>
        /// 投与日時
        /// </summary>
        private DateTimeOffset? dispenseTime;

        /// <summary>
        /// 投与日時
        /// </summary>
        public DateTimeOffset? DispenseTime
        {
            // Written through CDispensedTime.ToColumnValue but read back with DateTimeOffset.Parse
            // on a string. Whatever the column holds must therefore be text that Parse accepts
            // under the current culture, and a non-string value fails the cast before parsing.
            get { return this.dispenseTime; }
            set { this.dispenseTime = value; }
        }

        /// <summary>
        /// ウェルグループID
        /// </summary>
        private int? wellGroupID;

        /// <summary>
        /// ウェルグループID
        /// </summary>
        public int? WellGroupID
        {
            // Both readers unbox the stored value as long and then narrow it to int, so the boxed
            // value must be exactly Int64. Null stays null and the column is then left out of
            // GetColumnValue.
            get { return this.wellGroupID; }
            set { this.wellGroupID = value; }
        }

        /// <summary>
        /// ウェルシリーズ
        /// </summary>
        private int? wellSeries;

        /// <summary>
        /// ウェルシリーズ
        /// </summary>
        public int? WellSeries
        {
            // Same long-to-int reading and null handling as WellGroupID.
            get { return this.wellSeries; }
            set { this.wellSeries = value; }
        }

        /// <summary>
        /// 制御区分
        /// </summary>
        private ControlType controlType;

        /// <summary>
        /// 制御区分
        /// </summary>
        public ControlType ControlType
        {
            // Not nullable: it starts at the enum's default value and is always written, as the
            // text ToString produces, and read back with Enum.Parse. A stored string that is
            // neither a member name nor a number makes Enum.Parse throw ArgumentException.
            get { return this.controlType; }
            set { this.controlType = value; }
        }

        /// <summary>
        /// サンプル量
        /// </summary>
        private decimal? sampleVolume;

        /// <summary>
        /// サンプル量
        /// </summary>
        public decimal? SampleVolume
        {
            // Optional decimal with the same DBNull handling and decimal cast as Concentration.
            get { return this.sampleVolume; }
            set { this.sampleVolume = value; }
        }

        /// <summary>
        /// 試薬量
        /// </summary>
        private decimal? reagentVolume;

        /// <summary>
        /// 試薬量
        /// </summary>
        public decimal? ReagentVolume
        {
            // Same handling as SampleVolume.
            get { return this.reagentVolume; }
            set { this.reagentVolume = value; }
        }

        /// <summary>
        /// 説明
        /// </summary>
        private string description;

        /// <summary>
        /// 説明
        /// </summary>
        public string Description
        {
            // GetColumnValue skips a null description, but both readers cast this column with no
            // DBNull check. It is the one column in GetTableStructure given a DefaultValue, the
            // empty string, which is what pairs with that plain cast.
            get { return this.description; }
            set { this.description = value; }
        }

        #region DB用
        /// <summary>
        /// テーブル構造取得
        /// </summary>
        /// <returns>テーブル構造</returns>
        internal static TableStructure GetTableStructure()
        {
            // Builds the local table definition from the same ColumnDefine fields that the readers
            // and GetColumnValue use, so the column names stay in step across all of them.
            TableStructure tableStructure = new TableStructure()
            { TableName = Table_Name };
            // ID is the only primary key column and is marked auto-increment, identity and not
            // null. It goes into both PrimaryKeyList and ColumnDic, while every other column goes
            // into ColumnDic only.
            ColumnStructure id_columnStructure = new ColumnStructure()
            { ColumnName = ReagentInfo.CID.Name, ColumnType = CID.DBStructureType, IsAutoIncrement = true, IsIdentity = true, IsNullValue = false, IsPrimaryKey = true };
            tableStructure.PrimaryKeyList.Add(id_columnStructure);
            tableStructure.ColumnDic.Add(ReagentInfo.CID.Name, id_columnStructure);

            // WellID, ReagentName and ControlType are added without IsNullValue, unlike the
            // optional columns below marked IsNullValue = true. The readers match this split:
            // these are read without a DBNull check.
            tableStructure.ColumnDic.Add(ReagentInfo.CWellID.Name, new ColumnStructure()
            { ColumnName = ReagentInfo.CWellID.Name, ColumnType = CWellID.DBStructureType });
            tableStructure.ColumnDic.Add(ReagentInfo.CCellName.Name, new ColumnStructure()
            { ColumnName = ReagentInfo.CCellName.Name, ColumnType = CCellName.DBStructureType, IsNullValue = true });
            tableStructure.ColumnDic.Add(ReagentInfo.CReagentName.Name, new ColumnStructure()
            { ColumnName = ReagentInfo.CReagentName.Name, ColumnType = CReagentName.DBStructureType });
            // Each column marked IsNullValue has a nullable field and a DBNull check in both
            // GetInstance overloads. Changing a flag here without changing those readers puts the
            // schema and the object out of step.
            tableStructure.ColumnDic.Add(ReagentInfo.CConcentration.Name, new ColumnStructure()
            { ColumnName = ReagentInfo.CConcentration.Name, ColumnType = CConcentration.DBStructureType, IsNullValue = true });
            tableStructure.ColumnDic.Add(ReagentInfo.CDoseAmount.Name, new ColumnStructure()
            { ColumnName = ReagentInfo.CDoseAmount.Name, ColumnType = CDoseAmount.DBStructureType, IsNullValue = true });
            tableStructure.ColumnDic.Add(ReagentInfo.CUnit.Name, new ColumnStructure()
            { ColumnName = ReagentInfo.CUnit.Name, ColumnType = CUnit.DBStructureType, IsNullValue = true });
            // The column type comes from CDispensedTime.DBStructureType, declared with
            // DateTimeOffset, yet GetInstance reads the value as a string. The stored form must
            // stay text for DateTimeOffset.Parse to work.
            tableStructure.ColumnDic.Add(ReagentInfo.CDispensedTime.Name, new ColumnStructure()
            { ColumnName = ReagentInfo.CDispensedTime.Name, ColumnType = CDispensedTime.DBStructureType, IsNullValue = true });
            tableStructure.ColumnDic.Add(ReagentInfo.CWellGroupID.Name, new ColumnStructure()
            { ColumnName = ReagentInfo.CWellGroupID.Name, ColumnType = CWellGroupID.DBStructureType, IsNullValue = true });
            tableStructure.ColumnDic.Add(ReagentInfo.CWellSeries.Name, new ColumnStructure()
            { ColumnName = ReagentInfo.CWellSeries.Name, ColumnType = CWellSeries.DBStructureType, IsNullValue = true });
            tableStructure.ColumnDic.Add(ReagentInfo.CControlType.Name, new ColumnStructure()
            { ColumnName = ReagentInfo.CControlType.Name, ColumnType = CControlType.DBStructureType });
            tableStructure.ColumnDic.Add(ReagentInfo.CSampleVolume.Name, new ColumnStructure()
            { ColumnName = ReagentInfo.CSampleVolume.Name, ColumnType = CSampleVolume.DBStructureType, IsNullValue = true });
            tableStructure.ColumnDic.Add(ReagentInfo.CReagentVolume.Name, new ColumnStructure()
            { ColumnName = ReagentInfo.CReagentVolume.Name, ColumnType = CReagentVolume.DBStructureType, IsNullValue = true });
            // Description carries DefaultValue set to the empty string instead of IsNullValue; no
            // other column here sets a default.
            tableStructure.ColumnDic.Add(ReagentInfo.CDescription.Name, new ColumnStructure()
            { ColumnName = ReagentInfo.CDescription.Name, ColumnType = CDescription.DBStructureType, DefaultValue = "" });

            // Indexes WellID alone under the name Index_ReagentInfo_Well; ID needs no index here
            // because it is the primary key.
            tableStructure.IndexList.Add(new IndexStructure("Index_ReagentInfo_Well", ReagentInfo.CWellID.Name, false));
            return tableStructure;
        }

        /// <summary>
        /// 外部DB用のテーブル定義を取得
        /// </summary>
        /// <returns>テーブル定義(外部DB用)</returns>
        internal static TableInfo GetTableInfo()
        {
            // Describes the table to the external database layer. Name, SourceName and Caption all
            // carry Table_Name, together with the fixed Table_ID and Table_Version, the
            // ReagentInfo original type and the InfoTable type.
            return new TableInfo()
            {
                ID = ReagentInfo.Table_ID,
                Name = ReagentInfo.Table_Name,
                SourceName = ReagentInfo.Table_Name,
                Caption = ReagentInfo.Table_Name,
                Version = Table_Version,
                OriginalType = EOriginalTableType.ReagentInfo,
                Type = ETableType.InfoTable,
            };
        }

        /// <summary>
        /// 外部DB用のカラム定義を取得
        /// </summary>
        /// <returns>カラム定義リスト(外部DB用)</returns>
        internal static List<ColumnInfo> GetColumnsInfo()
        {
            // Lists the 14 columns in the same order as the ColumnDefine fields. The DbDataReader
            // overload of GetInstance hands this list to ColumnInfo.GetColumnToIndexDic, so this
            // list feeds the name-to-index map that the array overload reads through.
            return new List<ColumnInfo>()
            {
                new ColumnInfo()
                {
                    // Every entry uses Table_ID. ID and WellID are flagged Fixed, and ID alone is
                    // IsPrimary. The other twelve are Manual, and none of the 14 is marked
                    // IsFeature.
                    TableID = ReagentInfo.Table_ID,
                    Name = ReagentInfo.CID.Name,
                    Caption = ReagentInfo.CID.Caption,
                    Type = ReagentInfo.CID.DataType,
                    IsPrimary = true,
                    IsFeature = false,
                    DataFlags = EDataFlags.Fixed,
                },
                new ColumnInfo()
                {
                    TableID = ReagentInfo.Table_ID,
                    Name = ReagentInfo.CWellID.Name,
                    Caption = ReagentInfo.CWellID.Caption,
                    Type = ReagentInfo.CWellID.DataType,
                    IsPrimary = false,
                    IsFeature = false,
                    DataFlags = EDataFlags.Fixed,
                },
                new ColumnInfo()
                {
                    TableID = ReagentInfo.Table_ID,
                    Name = ReagentInfo.CCellName.Name,
                    Caption = ReagentInfo.CCellName.Caption,
                    Type = ReagentInfo.CCellName.DataType,
                    IsPrimary = false,
                    IsFeature = false,
                    DataFlags = EDataFlags.Manual,
                },
                new ColumnInfo()
                {
                    TableID = ReagentInfo.Table_ID,
                    Name = ReagentInfo.CReagentName.Name,
                    Caption = ReagentInfo.CReagentName.Caption,
                    Type = ReagentInfo.CReagentName.DataType,
                    IsPrimary = false,
                    IsFeature = false,
                    DataFlags = EDataFlags.Manual,
                },
                new ColumnInfo()
                {
                    TableID = ReagentInfo.Table_ID,
                    Name = ReagentInfo.CConcentration.Name,
                    Caption = ReagentInfo.CConcentration.Caption,
                    Type = ReagentInfo.CConcentration.DataType,
                    IsPrimary = false,
                    IsFeature = false,
                    DataFlags = EDataFlags.Manual,
                },
                new ColumnInfo()
                {
                    TableID = ReagentInfo.Table_ID,
                    Name = ReagentInfo.CDoseAmount.Name,
                    Caption = ReagentInfo.CDoseAmount.Caption,
                    Type = ReagentInfo.CDoseAmount.DataType,
                    IsPrimary = false,
                    IsFeature = false,
                    DataFlags = EDataFlags.Manual,
                },
                new ColumnInfo()
                {
                    TableID = ReagentInfo.Table_ID,
                    Name = ReagentInfo.CUnit.Name,
                    Caption = ReagentInfo.CUnit.Caption,
                    Type = ReagentInfo.CUnit.DataType,
                    IsPrimary = false,
                    IsFeature = false,
                    DataFlags = EDataFlags.Manual,
                },
                new ColumnInfo()
                {
                    TableID = ReagentInfo.Table_ID,
                    Name = ReagentInfo.CDispensedTime.Name,
                    Caption = ReagentInfo.CDispensedTime.Caption,
                    Type = ReagentInfo.CDispensedTime.DataType,
                    IsPrimary = false,
                    IsFeature = false,
                    DataFlags = EDataFlags.Manual,
                },
                new ColumnInfo()
                {
                    TableID = ReagentInfo.Table_ID,
                    Name = ReagentInfo.CWellGroupID.Name,
                    Caption = ReagentInfo.CWellGroupID.Caption,
                    Type = ReagentInfo.CWellGroupID.DataType,
                    IsPrimary = false,
                    IsFeature = false,
                    DataFlags = EDataFlags.Manual,
                },
                new ColumnInfo()
                {
                    TableID = ReagentInfo.Table_ID,
                    Name = ReagentInfo.CWellSeries.Name,
                    Caption = ReagentInfo.CWellSeries.Caption,
                    Type = ReagentInfo.CWellSeries.DataType,
                    IsPrimary = false,
                    IsFeature = false,
                    DataFlags = EDataFlags.Manual,
                },
                new ColumnInfo()
                {
                    TableID = ReagentInfo.Table_ID,
                    Name = ReagentInfo.CControlType.Name,
                    Caption = ReagentInfo.CControlType.Caption,
                    Type = ReagentInfo.CControlType.DataType,
                    IsPrimary = false,
                    IsFeature = false,
                    DataFlags = EDataFlags.Manual,
                },
                new ColumnInfo()
                {
                    TableID = ReagentInfo.Table_ID,
                    Name = ReagentInfo.CSampleVolume.Name,
                    Caption = ReagentInfo.CSampleVolume.Caption,
                    Type = ReagentInfo.CSampleVolume.DataType,
                    IsPrimary = false,
                    IsFeature = false,
                    DataFlags = EDataFlags.Manual,
                },
                new ColumnInfo()
                {
                    TableID = ReagentInfo.Table_ID,
                    Name = ReagentInfo.CReagentVolume.Name,
                    Caption = ReagentInfo.CReagentVolume.Caption,
                    Type = ReagentInfo.CReagentVolume.DataType,
                    IsPrimary = false,
                    IsFeature = false,
                    DataFlags = EDataFlags.Manual,
                },
                new ColumnInfo()
                {
                    TableID = ReagentInfo.Table_ID,
                    Name = ReagentInfo.CDescription.Name,
                    Caption = ReagentInfo.CDescription.Caption,
                    Type = ReagentInfo.CDescription.DataType,
                    IsPrimary = false,
                    IsFeature = false,
                    DataFlags = EDataFlags.Manual,
                },
            };
        }

        /// <summary>
        /// インスタンスリスト取得
        /// </summary>
        /// <param name="table">テーブル</param>
        /// <returns>インスタンスリスト</returns>
        internal static List<ReagentInfo> GetInstance(DataTable table)
        {
            // Returns a new list even for a null table, so callers can iterate without checking
            // for null.
            List<ReagentInfo> returnList = new List<ReagentInfo>();
            if (table == null)
            {
                return returnList;
            }

            // Each row goes through the DataRow overload, and null results are skipped, although
            // that overload returns null only for a null row.
            foreach (DataRow row in table.Rows)
            {
                ReagentInfo eachReagentInfo = GetInstance(row);
                if (eachReagentInfo != null)
                {
                    returnList.Add(eachReagentInfo);
                }
            }
            return returnList;
        }

        /// <summary>
        /// インスタンス取得
        /// </summary>
        /// <param name="row">行</param>
        /// <returns>インスタンス</returns>
        internal static ReagentInfo GetInstance(DataRow row)
        {
            // A null row yields null, which the DataTable overload drops from its list.
            if (row == null)
            {
                return null;
            }

            // ID, WellID, ReagentName, Description and ControlType are read with no DBNull check.
            // The integers must be boxed long values, because unboxing needs the exact type.
            // DBNull in any of the five throws InvalidCastException. ControlType is parsed back
            // from the text written by GetColumnValue.
            ReagentInfo info = new ReagentInfo()
            {
                ID = (int)(long)row[ReagentInfo.CID.Name],
                WellID = (int)(long)row[ReagentInfo.CWellID.Name],
                ReagentName = (string)row[ReagentInfo.CReagentName.Name],
                Description = (string)row[ReagentInfo.CDescription.Name],
                ControlType = (ControlType)Enum.Parse(typeof(ControlType), (string)row[ReagentInfo.CControlType.Name])
            };
            // The optional columns follow one pattern: DBNull leaves the field null, and otherwise
            // the value is cast to the field's type and stored in the backing field directly.
            if (!(row[ReagentInfo.CCellName.Name] is DBNull))
            {
                info.cellName = (string)row[ReagentInfo.CCellName.Name];
            }
            if (!(row[ReagentInfo.CConcentration.Name] is DBNull))
            {
                info.concentration = (decimal)row[ReagentInfo.CConcentration.Name];
            }
            if (!(row[ReagentInfo.CDoseAmount.Name] is DBNull))
            {
                info.doseAmount = (decimal)row[ReagentInfo.CDoseAmount.Name];
            }
            if (!(row[ReagentInfo.CUnit.Name] is DBNull))
            {
                info.unit = (string)row[ReagentInfo.CUnit.Name];
            }
            if (!(row[ReagentInfo.CDispensedTime.Name] is DBNull))
            {
                // The time is parsed from a string, so a boxed DateTime or DateTimeOffset in this
                // column fails the string cast.
                info.dispenseTime = DateTimeOffset.Parse((string)row[ReagentInfo.CDispensedTime.Name]);
            }
            if (!(row[ReagentInfo.CWellGroupID.Name] is DBNull))
            {
                // Same long-to-int unboxing as ID and WellID.
                info.wellGroupID = (int)(long)row[ReagentInfo.CWellGroupID.Name];
            }
            if (!(row[ReagentInfo.CWellSeries.Name] is DBNull))
            {
                info.wellSeries = (int)(long)row[ReagentInfo.CWellSeries.Name];
            }
            if (!(row[ReagentInfo.CSampleVolume.Name] is DBNull))
            {
                info.sampleVolume = (decimal)row[ReagentInfo.CSampleVolume.Name];
            }
            if (!(row[ReagentInfo.CReagentVolume.Name] is DBNull))
            {
                info.reagentVolume = (decimal)row[ReagentInfo.CReagentVolume.Name];
            }
            // The DataRow indexer throws ArgumentException for a column name the table lacks, so
            // the DataTable must carry all 14 columns, nullable ones included.
            return info;
        }

        /// <summary>
        /// インスタンスリスト取得
        /// </summary>
        /// <param name="reader">DBリーダー</param>
        /// <returns>インスタンスリスト</returns>
        internal static List<ReagentInfo> GetInstance(DbDataReader reader)
        {
            // A null reader gives an empty list, as in the DataTable overload.
            List<ReagentInfo> returnList = new List<ReagentInfo>();
            if (reader == null)
            {
                return returnList;
            }

            // Builds the name-to-index map once, from the reader and the column list of
            // GetColumnsInfo, before any row is read; each row then reuses it.
            Dictionary<string, int> columnToIndexDic = ColumnInfo.GetColumnToIndexDic(reader, GetColumnsInfo());
            // Reads until Read returns false. This method neither closes nor disposes the reader,
            // which leaves that to the caller.
            while (reader.Read())
            {
                // A fresh array per row keeps each record's values apart. Its length is the map's
                // count, and GetValues copies at most that many leading fields, so any slots it
                // does not reach stay null. The null checks in the array overload cover those
                // slots.
                object[] values = new object[columnToIndexDic.Count];
                reader.GetValues(values);
                // Nulls are skipped, though the array overload returns null only when the array
                // itself is null.
                ReagentInfo eachReagentInfo = GetInstance(values, columnToIndexDic);
                if (eachReagentInfo != null)
                {
                    returnList.Add(eachReagentInfo);
                }
            }
            return returnList;
        }

        /// <summary>
        /// インスタンス取得
        /// </summary>
        /// <param name="values">値配列</param>
        /// <param name="columnToIndexDic">カラム名-インデックス変換辞書</param>
        /// <returns>インスタンス</returns>
        internal static ReagentInfo GetInstance(object[] values, Dictionary<string, int> columnToIndexDic)
        {
            // A null array gives null. columnToIndexDic is used unchecked and needs an entry for
            // every column read below, or its indexer throws KeyNotFoundException.
            if (values == null)
            {
                return null;
            }

            // These are the same five required columns as in the DataRow overload, but here a slot
            // may also be null. Casting null to string yields null for the name and description.
            // Null in ID or WellID throws NullReferenceException on unboxing, and null in
            // ControlType makes Enum.Parse throw ArgumentNullException.
            ReagentInfo info = new ReagentInfo()
            {
                ID = (int)(long)values[columnToIndexDic[ReagentInfo.CID.Name]],
                WellID = (int)(long)values[columnToIndexDic[ReagentInfo.CWellID.Name]],
                ReagentName = (string)values[columnToIndexDic[ReagentInfo.CReagentName.Name]],
                Description = (string)values[columnToIndexDic[ReagentInfo.CDescription.Name]],
                ControlType = (ControlType)Enum.Parse(typeof(ControlType), (string)values[columnToIndexDic[ReagentInfo.CControlType.Name]])
            };
            // Optional slots are checked for both DBNull and null, because, unlike a DataRow, the
            // array can hold null where GetValues did not fill it.
            object cellName = values[columnToIndexDic[ReagentInfo.CCellName.Name]];
            if (!(cellName is DBNull) && cellName != null)
            {
                info.cellName = (string)cellName;
            }

            object concentration = values[columnToIndexDic[ReagentInfo.CConcentration.Name]];
            if (!(concentration is DBNull) && concentration != null)
            {
                info.concentration = (decimal)concentration;
            }

            object doseAmount = values[columnToIndexDic[ReagentInfo.CDoseAmount.Name]];
            if (!(doseAmount is DBNull) && doseAmount != null)
            {
                info.doseAmount = (decimal)doseAmount;
            }

            object unit = values[columnToIndexDic[ReagentInfo.CUnit.Name]];
            if (!(unit is DBNull) && unit != null)
            {
                info.unit = (string)unit;
            }

            object dispenseTime = values[columnToIndexDic[ReagentInfo.CDispensedTime.Name]];
            if (!(dispenseTime is DBNull) && dispenseTime != null)
            {
                // Same string parsing as in the DataRow overload, so the reader must return this
                // column as text.
                info.dispenseTime = DateTimeOffset.Parse((string)dispenseTime);
            }

            object wellGroupID = values[columnToIndexDic[ReagentInfo.CWellGroupID.Name]];
            if (!(wellGroupID is DBNull) && wellGroupID != null)
            {
                // Same long-to-int unboxing as ID and WellID.
                info.wellGroupID = (int)(long)wellGroupID;
            }

            object wellSeries = values[columnToIndexDic[ReagentInfo.CWellSeries.Name]];
            if (!(wellSeries is DBNull) && wellSeries != null)
            {
                info.wellSeries = (int)(long)wellSeries;
            }

            object sampleVolume = values[columnToIndexDic[ReagentInfo.CSampleVolume.Name]];
            if (!(sampleVolume is DBNull) && sampleVolume != null)
            {
                info.sampleVolume = (decimal)sampleVolume;
            }

            object reagentVolume = values[columnToIndexDic[ReagentInfo.CReagentVolume.Name]];
            if (!(reagentVolume is DBNull) && reagentVolume != null)
            {
                info.reagentVolume = (decimal)reagentVolume;
            }

            // Fields not covered above, such as an absent optional value, keep their defaults:
            // null for the nullable fields.
            return info;
        }

        /// <summary>
        /// カラム値リスト取得
        /// </summary>
        /// <returns>カラム値リスト</returns>
        internal List<IColumnValue> GetColumnValue()
        {
            // Builds the values to write, one entry per column with a value. Columns whose field
            // is null are omitted rather than sent as null, so what the table then stores for them
            // is left to its definition.
            List<IColumnValue> list = new List<IColumnValue>();
            // ID is included only above 0. For example, a new object with WellID 4, a ReagentName
            // and nothing else yields three entries: WellID, ReagentName and ControlType. The same
            // object with ID 9 yields four, ID first.
            if (this.ID > 0)
            {
                list.Add(ReagentInfo.CID.ToColumnValue(this.id));
            }
            // WellID, ReagentName and ControlType are written unconditionally, so WellID 0 and a
            // null ReagentName are passed on as they are.
            list.Add(ReagentInfo.CWellID.ToColumnValue(this.wellID));
            if (this.cellName != null)
            {
                list.Add(ReagentInfo.CCellName.ToColumnValue(this.cellName));
            }

            list.Add(ReagentInfo.CReagentName.ToColumnValue(this.reagentName));
            if (this.concentration != null)
            {
                list.Add(ReagentInfo.CConcentration.ToColumnValue(this.concentration));
            }

            if (this.doseAmount != null)
            {
                list.Add(ReagentInfo.CDoseAmount.ToColumnValue(this.doseAmount));
            }

            if (this.unit != null)
            {
                list.Add(ReagentInfo.CUnit.ToColumnValue(this.unit));
            }

            if (this.dispenseTime != null)
            {
                // Passes the DateTimeOffset? itself; the form stored is up to ToColumnValue, and
                // reading it back requires text that DateTimeOffset.Parse accepts.
                list.Add(ReagentInfo.CDispensedTime.ToColumnValue(this.dispenseTime));
            }

            if (this.wellGroupID != null)
            {
                list.Add(ReagentInfo.CWellGroupID.ToColumnValue(this.wellGroupID));
            }

            if (this.wellSeries != null)
            {
                list.Add(ReagentInfo.CWellSeries.ToColumnValue(this.wellSeries));
            }

            // Writes the enum as the text ToString gives, which Enum.Parse in GetInstance turns
            // back into the value.
            list.Add(ReagentInfo.CControlType.ToColumnValue(this.controlType.ToString()));
            if (this.sampleVolume != null)
            {
                list.Add(ReagentInfo.CSampleVolume.ToColumnValue(this.sampleVolume));
            }

            if (this.reagentVolume != null)
            {
                list.Add(ReagentInfo.CReagentVolume.ToColumnValue(this.reagentVolume));
            }

            if (this.description != null)
            {
                // An empty string counts as a value and is written; only null is skipped.
                list.Add(ReagentInfo.CDescription.ToColumnValue(this.description));
            }

            // Entries follow the ColumnDefine order, except that an omitted column simply leaves a
            // gap in the sequence.
            return list;
        }
        #endregion
        /// <summary>
        /// 現在のオブジェクトを表す文字列を返します。
        /// </summary>
        /// <returns><c>System.String</c>
        /// 現在のオブジェクトを表す文字列。
        /// </returns>
        public override string ToString()
        {
            // Lists every public readable property as Name=value followed by a comma and a space,
            // then appends the type's full name, for example ID=3, WellID=5, … ,
            // Welbetor.LS.PFAnalysis.DBManager.ReagentInfo. A null value prints as empty text.
            Type type = this.GetType();
            StringBuilder sb = new StringBuilder();
            // Property order comes from reflection, which .NET does not guarantee to match
            // declaration order, so the text is for display and not for parsing.
            foreach (PropertyInfo info in type.GetProperties())
            {
                if (info.CanRead == true)
                {
                    // GetValue(this) suits properties without index parameters, and this class
                    // declares no indexer.
                    sb.Append(info.Name + "=" + info.GetValue(this) + ", ");
                }
            }
            sb.Append(type.FullName);
            return sb.ToString();
        }
    }
}
