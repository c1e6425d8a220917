/*
 * Holds one column's metadata and converts it to and from rows of the ColumnInfo table. Static
 * ColumnDefine fields name each stored column along with its runtime and storage types.
 * GetTableStructure builds the table schema from those fields, and GetColumnsInfo describes the
 * table's own columns for a given table version. GetColumnToIndexDic turns that description into
 * reader ordinals, which GetInstance(object[], ...) uses to fill an instance. GetInstance(DataRow)
 * reads the same layout from a DataTable, and GetColumnValue goes the other way, emitting only the
 * fields that have been set. Nullable backing fields record whether an optional value was ever
 * set, while the public getters fall back to zero or false.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Welbetor.LS.Utility.SQLite;
using Welbetor.LS.PFAnalysis.Model;
using System.Data;
using System.Data.Common;
using System.Reflection;

namespace Welbetor.LS.PFAnalysis.DBManager
{
    /// <summary>
    /// カラム情報を保持するクラスです。
    /// ColumnInfoテーブルかSQL文から作成できます。
    /// </summary>
    public class ColumnInfo : IEquatable<ColumnInfo>, ICloneable
    {
        /// <summary>
        /// テーブルの名前
        /// </summary>
        public const string Table_Name = "ColumnInfo";

        /// <summary>
        /// Version stamped into the TableInfo built by GetTableInfo and the default argument of
        /// GetColumnsInfo. A description made without an explicit version therefore includes the
        /// GateName column.
        /// </summary>
        internal const string Table_Version = "2.0";
        /// <summary>
        /// ID of the ColumnInfo table itself. GetTableInfo uses it as the table's ID, and every
        /// entry built by GetColumnsInfo carries it as its TableID.
        /// </summary>
        internal const int Table_ID = 3;


        ///<summary>
        ///テーブルバージョン(2.0)
        ///</summary>
        public const string TableVersion_2 = "2.0";

        ///<summary>
        ///テーブルバージョン(1.0)
        ///</summary>
        public const string TableVersion_1 = "1.0";

        #region カラム定義

        /// <summary>
        /// ID
        /// </summary>
        internal static readonly ColumnDefine CID = new ColumnDefine("ID", typeof(int));
        /// <summary>
        /// テーブルID
        /// </summary>
        internal static readonly ColumnDefine CTableID = new ColumnDefine("TableID", typeof(int));
        /// <summary>
        /// カラム名
        /// </summary>
        internal static readonly ColumnDefine CName = new ColumnDefine("Name", typeof(string));
        /// <summary>
        /// カラム表示名
        /// </summary>
        internal static readonly ColumnDefine CCaption= new ColumnDefine("Caption", typeof(string));
        /// <summary>
        /// カラムの型
        /// </summary>
        internal static readonly ColumnDefine CType = new ColumnDefine("Type", typeof(Type), typeof(string));
        /// <summary>
        /// カラムの単位
        /// </summary>
        internal static readonly ColumnDefine CUnit = new ColumnDefine("Unit", typeof(string));
        /// <summary>
        /// 小数点以下の桁数
        /// </summary>
        internal static readonly ColumnDefine CDecimalPlaces = new ColumnDefine("DecimalPlaces", typeof(int));
        /// <summary>
        /// 主キーかどうか(どのテーブルも1の場合は定義されていないと判断)
        /// </summary>
        internal static readonly ColumnDefine CIsPrimary = new ColumnDefine("IsPrimary", typeof(bool));
        /// <summary>
        /// 特徴量テーブルのカラムかどうか
        /// </summary>
        internal static readonly ColumnDefine CIsFeature = new ColumnDefine("IsFeature", typeof(bool));
        /// <summary>
        /// CFeature/CKeyテーブルで、どのテーブルからどのカラムを持ってきたかの情報
        /// </summary>
        internal static readonly ColumnDefine CSourceObject = new ColumnDefine("SourceObject", typeof(string));
        /// <summary>
        /// CFeature/CKeyテーブルで、どのチャンネルから持ってきたかの情報(FeatureImageにも使用)
        /// </summary>
        internal static readonly ColumnDefine CSourceImageChannel = new ColumnDefine("SourceImageChannel", typeof(int));
        /// <summary>
        /// 解析特徴量の種類
        /// </summary>
        internal static readonly ColumnDefine CFeatureType = new ColumnDefine("FeatureType", typeof(AnalysisFeatureType), typeof(string));
        /// <summary>
        /// 解析特徴量の対象チャンネル
        /// </summary>
        internal static readonly ColumnDefine CTargetChannel = new ColumnDefine("TargetChannel", typeof(int));
        /// <summary>
        /// 統計量か
        /// </summary>
        internal static readonly ColumnDefine CIsStatistics = new ColumnDefine("IsStatistics", typeof(bool));
        /// <summary>
        /// 式特徴量か
        /// </summary>
        internal static readonly ColumnDefine CIsExpression = new ColumnDefine("IsExpression", typeof(bool));
        /// <summary>
        /// 式特徴量の式（計算する用）
        /// </summary>
        internal static readonly ColumnDefine CExpressionCaption = new ColumnDefine("ExpressionCaption", typeof(string));
        /// <summary>
        /// 立体ゲート画像特徴量の絞り込みゲート名
        /// </summary>
        internal static readonly ColumnDefine CGateName = new ColumnDefine("GateName", typeof(string));
        /// <summary>
        /// 統計量の計算種類ごとの取りまとめ処理
        /// </summary>
        internal static readonly ColumnDefine CGroupFunction = new ColumnDefine("GroupFunction", typeof(GroupFunctionType), typeof(string));
        /// <summary>
        /// 分類特徴量データテーブルのID(ターゲットテーブルID)
        /// </summary>
        internal static readonly ColumnDefine CSTATargetTableID = new ColumnDefine("STATargetTableID", typeof(int));
        /// <summary>
        /// 分類特徴量データテーブルのカラムID(ターゲットカラムID)
        /// </summary>
        internal static readonly ColumnDefine CSTATargetColumnID = new ColumnDefine("STATargetColumnID", typeof(int));
        /// <summary>
        /// 固定値用のフラグ戻り値
        /// </summary>
        internal static readonly ColumnDefine CDataFlags = new ColumnDefine("DataFlags", typeof(EDataFlags), typeof(int));

        /// <summary>
        /// ソート用の番号
        /// </summary>
        internal static readonly ColumnDefine CSortNumber = new ColumnDefine("SortNumber", typeof(int));

        /// <summary>
        /// 説明
        /// </summary>
        internal static readonly ColumnDefine CDescription = new ColumnDefine("Description", typeof(string));
        #endregion

        /// <summary>
        /// カラムのID(テーブル中のカラムごとの一意な値ではなく、
        /// AddColumnInfoの返却値や、EDBMangerのColumnTableインデクサで使用する)
        /// </summary>
        public int ID
        {
            // GetColumnValue writes this value only when it is greater than zero. A new instance
            // left at 0 therefore gets its ID from the auto-increment primary key defined in
            // GetTableStructure.
            get { return id; }
            set { id = value; }
        }

        /// <summary>
        /// カラムが属するテーブルのID(EDBMangerのTableTableインデクサで使用する)。
        /// もしくは、解析に使用したテーブルのID。
        /// </summary>
        public int TableID
        {
            // Always written by GetColumnValue and taking part in Equals and GetHashCode.
            // GetTableStructure indexes this column.
            get { return tableID; }
            set { tableID = value; }
        }

        /// <summary>
        /// カラム名(プログラム上の名称)
        /// </summary>
        public string Name
        {
            // One of the three values, with ID and TableID, that decide equality and the hash
            // code. GetColumnToIndexDic also uses it as the key for reader ordinals.
            get { return name; }
            set { name = value; }
        }

        /// <summary>
        /// カラム名（ユーザによる表示される名称）
        /// </summary>
        public string Caption
        {
            // Always written by GetColumnValue. In GetColumnsInfo it is copied from the matching
            // ColumnDefine caption.
            get { return caption; }
            set { caption = value; }
        }

        /// <summary>
        /// カラムの型を定義する場合はnon-nullable型で指定すること
        /// </summary>
        public Type Type
        {
            // GetColumnValue stores Type.FullName, and both GetInstance overloads restore it with
            // Type.GetType, so the round trip goes through that name string.
            get { return type; }
            set { type = value; }
        }

        /// <summary>
        /// カラムの単位(表示用。対応付け用ではない)
        /// </summary>
        public string Unit
        {
            // Written only when non-null. A stored DBNull leaves it null, so a missing unit stays
            // null rather than becoming an empty string.
            get { return unit; }
            set { unit = value; }
        }

        /// <summary>
        /// double型を扱う場合の小数点以下の表示桁数。
        /// </summary>
        public int DecimalPlaces
        {
            // A null backing field means the value was never set. The getter reports 0, but
            // GetColumnValue then omits the column, so storage keeps NULL rather than 0.
            get { return (decimalPlaces == null) ? 0 : (int)decimalPlaces; }
            set { decimalPlaces = value; }
        }

        /// <summary>
        /// 主キーかどうか
        /// </summary>
        public bool IsPrimary
        {
            // An unset value reads as false. GetColumnValue skips it, and GetTableStructure gives
            // the column the default "0", so both routes end at false.
            get { return (isPrimary == null) ? false : (bool)isPrimary; }
            set { isPrimary = value; }
        }

        /// <summary>
        /// 特徴量テーブルのカラムかどうか
        /// </summary>
        public bool IsFeature
        {
            // Same null-means-false rule as IsPrimary. The stored column also defaults to "0".
            get { return (isFeature == null) ? false : (bool)isFeature; }
            set { isFeature = value; }
        }

        /// <summary>
        /// 統計量かどうか
        /// </summary>
        public bool IsStatistics
        {
            get { return (isStatistics == null) ? false : (bool)isStatistics; }
            // Setting false also clears groupFunction, keeping the rule that a group function
            // exists only on a statistics column. The value is assigned first and then read back
            // from the field for the check.
            set { isStatistics = value; if (((bool)isStatistics) == false) groupFunction = null; }
        }

        /// <summary>
        /// 統計量特徴量の計算種類ごとの取りまとめ処理
        /// </summary>
        public GroupFunctionType? GroupFunction
        {
            get { return groupFunction; }
            // A non-null group function marks the column as statistics, and null clears the flag.
            // For example, assigning any GroupFunctionType gives IsStatistics true, and assigning
            // null gives false. Both GetInstance overloads write the backing fields directly, so
            // rows loaded from storage bypass this coupling.
            set { groupFunction = value; isStatistics = (value != null)? true : false; }
        }

        /// <summary>
        /// CFeatureテーブルで、どのテーブルからどのカラムを持ってきたかの情報
        /// </summary>
        public string SourceObject
        {
            // Optional. It is written only when non-null and left null when the stored cell is
            // DBNull.
            get { return sourceObject; }
            set { sourceObject = value; }
        }

        /// <summary>
        /// CFeatureテーブルで、どのチャンネルから持ってきたかの情報(FeatureImageにも使用)
        /// </summary>
        public int? SourceImageChannel
        {
            // Stored as an integer. The loaders read it as Int64 and narrow it to int.
            get { return sourceImageChannel; }
            set { sourceImageChannel = value; }
        }

        /// <summary>
        /// 解析特徴量の種類
        /// </summary>
        public AnalysisFeatureType? FeatureType
        {
            // Filled only for non-expression columns. For expression columns, the same stored
            // FeatureType column holds expressionName instead.
            get { return featureType; }
            set { featureType = value; }
        }

        /// <summary>
        /// 解析特徴量の対象チャンネル
        /// </summary>
        public int? TargetChannel
        {
            // Null means no target channel. GetColumnValue omits the column in that case.
            get { return targetChannel; }
            set { targetChannel = value; }
        }

        /// <summary>
        /// 式特徴量かどうか
        /// </summary>
        public bool IsExpression
        {
            // Decides how the stored FeatureType column is read and written: as expressionName
            // when true, and as an AnalysisFeatureType member name otherwise.
            get { return (isExpression == null) ? false : (bool)isExpression; }
            set { isExpression = value; }
        }

        /// <summary>
        /// 式の演算子
        /// </summary>
        public string ExpressionCaption
        {
            // Optional. It is written only when non-null.
            get { return expressionCaption; }
            set { expressionCaption = value; }
        }

        /// <summary>
        /// 立体ゲート画像特徴量名
        /// </summary>
        public string GateName
        {
            // Has a stored column only from table version 2.0 on. The reader-based loader fills it
            // only when the column map contains it.
            get { return gateName; }
            set { gateName = value; }
        }

        /// <summary>
        /// 分類特徴量データテーブルのID
        /// </summary>
        public int? STATargetTableID
        {
            // Optional integer, read as Int64 and narrowed to int.
            get { return staTargetTableID; }
            set { staTargetTableID = value; }
        }

        /// <summary>
        /// 分類特徴量データテーブルのカラムID
        /// </summary>
        public int? STATargetColumnID
        {
            // Optional integer, handled the same way as STATargetTableID.
            get { return staTargetColumnID; }
            set { staTargetColumnID = value; }
        }

        /// <summary>
        /// 関数やカラムのFlag
        /// </summary>
        public EDataFlags DataFlags
        {
            // Never nullable, so GetColumnValue always writes it. It is stored as an integer and
            // restored with Enum.ToObject.
            get { return dataFlags; }
            set { dataFlags = value; }
        }

        /// <summary>
        /// ソート用番号
        /// </summary>
        public int SortNumber
        {
            // Unset reads as 0, matching the "0" default that GetTableStructure gives the stored
            // column.
            get { return (sortNumber == null) ? 0 : (int)sortNumber; }
            set { sortNumber = value; }
        }

        /// <summary>
        /// 説明
        /// </summary>
        public string Description
        {
            // Written only when non-null. An omitted value takes the "" default from
            // GetTableStructure.
            get { return description; }
            set { description = value; }
        }
        /// <summary>
        /// 式の演算子
        /// </summary>
        public string ExpressionName
        {
            // Has no column of its own. It shares the FeatureType column with FeatureType and is
            // used only when IsExpression is true.
            get { return expressionName; }
            set { expressionName = value; }
        }

        /// <summary>
        /// キー：パラメータの名称
        /// 値：パラメータ
        /// </summary>
        public Dictionary<string, ColumnParameterInfo> ParameterDic
        {
            // Not touched by GetColumnValue or either GetInstance overload, so parameters are not
            // saved to or loaded from the ColumnInfo table by this class.
            get { return parameterDic; }
            set { parameterDic = value; }
        }

        #region メンバ変数

        /// <summary>
        /// Non-nullable; zero marks an instance not yet stored, which GetColumnValue treats by
        /// leaving ID out.
        /// </summary>
        private int id;

        private int tableID;

        private string name;

        private string caption;

        private Type type;

        private string unit;

        /// <summary>
        /// Nullable so that "not set" can be told apart from 0. The same holds for each nullable
        /// field below, and GetColumnValue writes each of them only when it is non-null.
        /// </summary>
        private int? decimalPlaces;

        private bool? isPrimary;

        private bool? isFeature;

        /// <summary>
        /// Tied to groupFunction through the two property setters, but not when either field is
        /// assigned directly.
        /// </summary>
        private bool? isStatistics;

        private GroupFunctionType? groupFunction;

        private string sourceObject;

        private int? sourceImageChannel;

        private AnalysisFeatureType? featureType;

        private int? targetChannel;

        private bool? isExpression;

        private string expressionCaption;

        private string gateName;

        private int? staTargetTableID;

        private int? staTargetColumnID;

        /// <summary>
        /// A plain enum, so a new instance starts with the enum's zero value and is always written.
        /// </summary>
        private EDataFlags dataFlags;

        private int? sortNumber;

        private string description;

        private string expressionName;

        /// <summary>
        /// Created with each instance, so ParameterDic is never null on a new object. Clone copies
        /// this reference, so a clone shares the same dictionary.
        /// </summary>
        private Dictionary<string, ColumnParameterInfo> parameterDic = new Dictionary<string, ColumnParameterInfo>();

        #endregion

        /// <summary>
        /// このオブジェクトのハッシュコードを
        /// ID ^ TableID ^ Name
        /// で計算して返します。
        /// </summary>
        public override int GetHashCode()
        {
            // Combines the same three values that Equals compares, so equal instances get equal
            // hashes. A null name hashes as the empty string. Changing ID, TableID or Name while
            // the instance sits in a hashed collection changes its hash.
            int id = this.ID.GetHashCode();
            int tableId = this.tableID.GetHashCode();
            int caption = (this.name != null) ? this.name.GetHashCode() : "".GetHashCode();

            return id ^ tableId ^ caption;
        }

        /// <summary>
        /// このオブジェクトを渡されたオブジェクトと比較します。
        /// 型がColumnInfo型なら同等性をEquals(ColumnInfo other)メソッドで比較し、
        /// その結果を返します。
        /// </summary>
        public override bool Equals(object obj)
        {
            // Any object that is not a ColumnInfo compares unequal. Otherwise the typed overload
            // decides.
            return ((obj is ColumnInfo) && this.Equals((ColumnInfo)obj));
        }
        /// <summary>
        /// このオブジェクトを渡されたオブジェクトと比較します。
        /// ID,TableID,Name
        /// 上記の値がすべて等しければtrueを返します。
        /// それ以外はfalseを返します。
        /// </summary>
        public bool Equals(ColumnInfo other)
        {
            // Name uses string ==, which compares values. Caption, Type and the other metadata do
            // not take part, so two entries with the same ID, table and name are equal even if
            // everything else differs.
            return ((this.id == other.id)
                && (this.tableID == other.tableID)
                && (this.name == other.name));
        }
        /// <summary>
        /// オブジェクトのコピーを生成します。
        /// </summary>
        public object Clone()
        {
            // MemberwiseClone makes a shallow copy: value fields are duplicated, but reference
            // members such as parameterDic and type point to the same objects as in the source.
            return this.MemberwiseClone();
        }


        /// <summary>
        /// テーブルに保存されているカラムの情報からColumnInfoのインスタンスを作成して返します。
        /// </summary>
        /// <param name="table">例えばDB.Table(Table_Name)</param>
        internal static List<ColumnInfo> GetInstance(DataTable table)
        {
            List<ColumnInfo> columnInfoList = new List<ColumnInfo>();

            // A null table yields an empty list rather than null, so callers can iterate the
            // result directly.
            if (table == null)
            {
                return columnInfoList;
            }

            foreach (DataRow r in table.Rows)
            {
                // GetInstance(DataRow) returns null only for a null row, so this check drops
                // nothing else.
                ColumnInfo col = GetInstance(r);

                if (col != null)
                {
                    columnInfoList.Add(col);
                }
            }
            return columnInfoList;
        }

        ///<summary>
        ///1行を指定するだけで、テーブルに保存されているカラムの情報からColumnInfoのインスタンスを作成して返す
        ///</summary>
        internal static ColumnInfo GetInstance(DataRow row)
        {
            if (row == null)
            {
                return null;
            }

            ColumnInfo columnInfo = new ColumnInfo();

            // These required columns are read without DBNull checks, so every stored row is
            // expected to hold them. Integers arrive as Int64 and are narrowed to int, and flags
            // arrive as decimal and are compared with zero: a stored 1 becomes true and 0 becomes
            // false.
            columnInfo.ID = (int)(Int64)row[CID.Name];
            columnInfo.TableID = (int)(Int64)row[CTableID.Name];
            columnInfo.Name = (string)row[CName.Name];
            columnInfo.Caption = (string)row[CCaption.Name];
            // Resolves the type from the FullName string that GetColumnValue stored.
            columnInfo.Type = Type.GetType((string)row[CType.Name]);
            columnInfo.IsPrimary = ((decimal)row[CIsPrimary.Name] > 0);
            columnInfo.IsFeature = ((decimal)row[CIsFeature.Name] > 0);
            // DataFlags is stored as Int64 and turned back into EDataFlags with Enum.ToObject, so
            // combined flag bits survive the round trip.
            columnInfo.DataFlags = (EDataFlags)Enum.ToObject(CDataFlags.DataType, (Int64)row[CDataFlags.Name]);
            columnInfo.SortNumber = (int)(Int64)row[CSortNumber.Name];
            columnInfo.Description = (string)row[CDescription.Name];

            #region 特殊な初期化

            // For optional columns, DBNull leaves the backing field null. The getter then falls
            // back to its default, and GetColumnValue will not write the column back.
            if (row[CUnit.Name] is DBNull != true)
            {
                columnInfo.unit = (string)row[CUnit.Name];
            }
            if (row[CDecimalPlaces.Name] is DBNull != true)
            {
                columnInfo.decimalPlaces = (int)(Int64)row[CDecimalPlaces.Name];
            }
            if (row[CSourceObject.Name] is DBNull != true)
            {
                columnInfo.sourceObject = (string)row[CSourceObject.Name];
            }

            if (row[CSourceImageChannel.Name] is DBNull != true)
            {
                columnInfo.sourceImageChannel = (int)(Int64)row[CSourceImageChannel.Name];
            }

            if (row[CTargetChannel.Name] is DBNull != true)
            {
                columnInfo.targetChannel = (int)(Int64)row[CTargetChannel.Name];
            }


            // isExpression must be set before the FeatureType column below is read, because it
            // chooses between expressionName and featureType.
            if (row[CIsExpression.Name] is DBNull != true)
            {
                columnInfo.isExpression = ((decimal)row[CIsExpression.Name] > 0);
            }
            if (row[CExpressionCaption.Name] is DBNull != true)
            {
                columnInfo.expressionCaption = (string)row[CExpressionCaption.Name];
            }
            if (row[CGateName.Name] is DBNull != true)
            {
                columnInfo.gateName = (string)row[CGateName.Name];
            }


            // Assigned to the field rather than the property, so a loaded row keeps whatever
            // IsStatistics and GroupFunction values it stored, even if they disagree.
            if (row[CIsStatistics.Name] is DBNull != true)
            {
                columnInfo.isStatistics = ((decimal)row[CIsStatistics.Name] > 0);
            }
            if (row[CGroupFunction.Name] is DBNull != true)
            {
                // Stored as the enum member name, written with ToString in GetColumnValue and
                // parsed back here.
                columnInfo.groupFunction = (GroupFunctionType)Enum.Parse(CGroupFunction.DataType, (string)row[CGroupFunction.Name]);
            }


            if (row[CSTATargetTableID.Name] is DBNull != true)
            {
                columnInfo.staTargetTableID = (int)(Int64)row[CSTATargetTableID.Name];
            }
            if (row[CSTATargetColumnID.Name] is DBNull != true)
            {
                columnInfo.staTargetColumnID = (int)(Int64)row[CSTATargetColumnID.Name];
            }
            // The FeatureType column has two meanings. For example, a row with IsExpression 1 gets
            // the cell text in expressionName and leaves featureType null, while a row with
            // IsExpression 0 or NULL gets it parsed into featureType.
            if (columnInfo.IsExpression)
            {
                if (row[CFeatureType.Name] is DBNull != true)
                {
                    columnInfo.expressionName = (string)row[CFeatureType.Name];
                }
            }
            else
            {
                if (row[CFeatureType.Name] is DBNull != true)
                {
                    columnInfo.featureType = (AnalysisFeatureType)Enum.Parse(CFeatureType.DataType, (string)row[CFeatureType.Name]);
                }
            }

            #endregion

            return columnInfo;
        }

        /// <summary>
        /// The table version picks the column list, and with it whether GateName is looked up. The
        /// resulting name-to-ordinal map is built once and reused for every row.
        /// </summary>
        internal static List<ColumnInfo> GetInstance(DbDataReader reader, string tabelVersion)
        {
            List<ColumnInfo> mackingontainList = new List<ColumnInfo>();
            if (reader == null)
            {
                // A null reader yields an empty list, as the DataTable overload does.
                return mackingontainList;
            }

            Dictionary<string, int> _columnToIndexDic = GetColumnToIndexDic(reader, GetColumnsInfo(tabelVersion));

            object[] values;

            while (reader.Read())
            {
                // Each row gets a fresh array sized to the number of mapped columns, which
                // GetValues fills by ordinal before the array is turned into an instance.
                values = new object[_columnToIndexDic.Count];
                reader.GetValues(values);

                ColumnInfo macking = GetInstance(values, _columnToIndexDic);
                if (macking != null)
                {
                    mackingontainList.Add(macking);
                }
            }

            return mackingontainList;
        }

        /// <summary>
        /// Applies the same layout and conversions as GetInstance(DataRow), but finds values
        /// through columnToIndexDic. Every column except GateName must be in the map, since only
        /// GateName is guarded by ContainsKey.
        /// </summary>
        internal static ColumnInfo GetInstance(object[] values, Dictionary<string, int> columnToIndexDic)
        {
            if (values == null)
            {
                return null;
            }

            ColumnInfo columnInfo = new ColumnInfo();

            #region 必須項目の取得

            // Required values are cast directly, so these cells are expected to be non-null, just
            // as in the DataRow overload.
            columnInfo.ID = (int)(Int64)values[columnToIndexDic[CID.Name]];
            columnInfo.TableID = (int)(Int64)values[columnToIndexDic[CTableID.Name]];
            columnInfo.Name = (string)values[columnToIndexDic[CName.Name]];
            columnInfo.Caption = (string)values[columnToIndexDic[CCaption.Name]];
            columnInfo.Type = Type.GetType((string)values[columnToIndexDic[CType.Name]]);
            columnInfo.IsPrimary = ((decimal)values[columnToIndexDic[CIsPrimary.Name]] > 0);
            columnInfo.IsFeature = ((decimal)values[columnToIndexDic[CIsFeature.Name]] > 0);
            columnInfo.DataFlags = (EDataFlags)Enum.ToObject(CDataFlags.DataType, (Int64)values[columnToIndexDic[CDataFlags.Name]]);
            columnInfo.SortNumber = (int)(Int64)values[columnToIndexDic[CSortNumber.Name]];
            columnInfo.Description = (string)values[columnToIndexDic[CDescription.Name]];

            #endregion

            #region 特殊な初期化

            // Holds each optional cell so that CheckNotNullObject can test it before the cast.
            object tempObject;

            tempObject = values[columnToIndexDic[CUnit.Name]];
            if (CheckNotNullObject(tempObject))
            {
                columnInfo.unit = (string)tempObject;
            }
            tempObject = values[columnToIndexDic[CDecimalPlaces.Name]];
            if (CheckNotNullObject(tempObject))
            {
                columnInfo.decimalPlaces = (int)((Int64)tempObject);
            }
            tempObject = values[columnToIndexDic[CSourceObject.Name]];
            if (CheckNotNullObject(tempObject))
            {
                columnInfo.sourceObject = (string)tempObject;
            }

            tempObject = values[columnToIndexDic[CSourceImageChannel.Name]];
            if (CheckNotNullObject(tempObject))
            {
                columnInfo.sourceImageChannel = (int)((Int64)tempObject);
            }

            tempObject = values[columnToIndexDic[CTargetChannel.Name]];
            if (CheckNotNullObject(tempObject))
            {
                columnInfo.targetChannel = (int)((Int64)tempObject);
            }


            tempObject = values[columnToIndexDic[CIsExpression.Name]];
            if (CheckNotNullObject(tempObject))
            {
                columnInfo.isExpression = ((decimal)tempObject > 0);
            }
            tempObject = values[columnToIndexDic[CExpressionCaption.Name]];
            if (CheckNotNullObject(tempObject))
            {
                columnInfo.expressionCaption = (string)tempObject;
            }
            // Version 1.0 tables have no GateName column, so GetColumnsInfo leaves it out and the
            // map lacks the key. This check keeps such tables readable.
            if (columnToIndexDic.ContainsKey(CGateName.Name))
            {
                tempObject = values[columnToIndexDic[CGateName.Name]];
                if (CheckNotNullObject(tempObject))
                {
                    columnInfo.gateName = (string)tempObject;
                }
            }


            tempObject = values[columnToIndexDic[CIsStatistics.Name]];
            if (CheckNotNullObject(tempObject))
            {
                columnInfo.isStatistics = ((decimal)tempObject > 0);
            }
            // Written to the field directly, bypassing the GroupFunction setter that would force
            // isStatistics to true.
            tempObject = values[columnToIndexDic[CGroupFunction.Name]];
            if (CheckNotNullObject(tempObject))
            {
                columnInfo.groupFunction = (GroupFunctionType)Enum.Parse(CGroupFunction.DataType,(string)tempObject);
            }


            tempObject = values[columnToIndexDic[CSTATargetTableID.Name]];
            if (CheckNotNullObject(tempObject))
            {
                columnInfo.staTargetTableID = (int)((Int64)tempObject);
            }
            tempObject = values[columnToIndexDic[CSTATargetColumnID.Name]];
            if (CheckNotNullObject(tempObject))
            {
                columnInfo.staTargetColumnID = (int)((Int64)tempObject);
            }
            // Read before the branch so the same cell serves both meanings, chosen by
            // IsExpression, which was set above.
            tempObject = values[columnToIndexDic[CFeatureType.Name]];
            if (columnInfo.IsExpression)
            {
                if (CheckNotNullObject(tempObject))
                {
                    columnInfo.expressionName = (string)tempObject;
                }
            }
            else
            {
                if (CheckNotNullObject(tempObject))
                {
                    columnInfo.featureType = (AnalysisFeatureType)Enum.Parse(CFeatureType.DataType, (string)tempObject);
                }
            }

            #endregion

            return columnInfo;
        }
        /// <summary>
        /// tempObject.Equals(System.DBNull.Value)を短くしたもの。
        /// falseでnullかDBnull
        /// </summary>
        private static bool CheckNotNullObject(object obj)
        {
            // Treats null and DBNull alike, so either one counts as a missing value.
            return (obj is DBNull || obj == null) == false;
        }

        /// <summary>
        /// columnInfoテーブルのカラム情報として使用する。
        /// 自分を、パラメータの"caption = values"のように
        /// 結合して返す
        /// </summary>
        internal List<IColumnValue> GetColumnValue()
        {
            // Builds the name-value pairs used to save this instance. Optional fields are added
            // only when set, so untouched columns fall back to NULL or to the defaults from
            // GetTableStructure.
            List<IColumnValue> values = new List<IColumnValue>();

            // ID is included only when positive. A new instance with ID 0 leaves the value to the
            // auto-increment key.
            if (this.ID > 0)
            {
                values.Add(CID.ToColumnValue(id));
            }
            // TableID, Name, Caption, the type name and DataFlags are added unconditionally.
            values.Add(CTableID.ToColumnValue(tableID));
            values.Add(CName.ToColumnValue(name));
            values.Add(CCaption.ToColumnValue(caption));
            // Stores the type by FullName, which both GetInstance overloads hand to Type.GetType.
            values.Add(CType.ToColumnValue(type.FullName));
            values.Add(CDataFlags.ToColumnValue(dataFlags));

            if (this.unit != null)
            {
                values.Add(CUnit.ToColumnValue(unit));
            }

            if (this.decimalPlaces != null)
            {
                values.Add(CDecimalPlaces.ToColumnValue(decimalPlaces));
            }
            if (this.isPrimary != null)
            {
                values.Add(CIsPrimary.ToColumnValue(isPrimary));
            }
            if (this.isFeature != null)
            {
                values.Add(CIsFeature.ToColumnValue(isFeature));
            }
            if (this.sourceObject != null)
            {
                values.Add(CSourceObject.ToColumnValue(sourceObject));
            }

            if (this.sourceImageChannel != null)
            {
                values.Add(CSourceImageChannel.ToColumnValue(sourceImageChannel));
            }

            // The FeatureType column is written when either field is set. It holds expressionName
            // for expression columns and the enum member name otherwise.
            if ((this.featureType != null) || (this.expressionName != null))
            {
                values.Add(CFeatureType.ToColumnValue((IsExpression)?(this.expressionName):(this.featureType.ToString())));
            }

            if (this.targetChannel != null)
            {
                values.Add(CTargetChannel.ToColumnValue(targetChannel));
            }

            if (this.isExpression != null)
            {
                values.Add(CIsExpression.ToColumnValue(isExpression));
            }
            if (this.expressionCaption != null)
            {
                values.Add(CExpressionCaption.ToColumnValue(expressionCaption));
            }
            if (this.gateName != null)
            {
                values.Add(CGateName.ToColumnValue(gateName));
            }

            if (this.isStatistics != null)
            {
                values.Add(CIsStatistics.ToColumnValue(isStatistics));
            }
            if (this.groupFunction != null)
            {
                // Stored as the enum member name so that GetInstance can restore it with
                // Enum.Parse.
                values.Add(CGroupFunction.ToColumnValue(groupFunction.ToString()));
            }

            if (this.staTargetTableID != null)
            {
                values.Add(CSTATargetTableID.ToColumnValue(staTargetTableID));
            }
            if (this.staTargetColumnID != null)
            {
                values.Add(CSTATargetColumnID.ToColumnValue(staTargetColumnID));
            }


            if (this.sortNumber != null)
            {
                values.Add(CSortNumber.ToColumnValue(sortNumber));
            }

            if (this.description != null)
            {
                values.Add(CDescription.ToColumnValue(description));
            }

            return values;
        }

        /// <summary>
        /// Builds the schema of the ColumnInfo table itself. Columns are keyed by the ColumnDefine
        /// names, so GetInstance and GetColumnValue address the same columns.
        /// </summary>
        internal static TableStructure GetTableStructure()
        {
            TableStructure t = new TableStructure()
            {
                TableName = Table_Name,
            };

            // ID is the only primary key and is auto-increment and non-null, which is why
            // GetColumnValue may omit it for new rows.
            ColumnStructure primary = new ColumnStructure()
            {
                ColumnName = CID.Name,
                ColumnType = CID.DBStructureType,
                IsAutoIncrement = true,
                IsIdentity = true,
                IsNullValue = false,
                IsPrimaryKey = true,
            };
            // The same ColumnStructure object is registered in both PrimaryKeyList and ColumnDic,
            // so both describe the column identically.
            t.PrimaryKeyList.Add(primary);
            t.ColumnDic.Add(CID.Name, primary);
            t.ColumnDic.Add(CTableID.Name, new ColumnStructure()
            {
                ColumnName = CTableID.Name,
                ColumnType = CTableID.DBStructureType,
            });
            t.ColumnDic.Add(CName.Name, new ColumnStructure()
            {
                ColumnName = CName.Name,
                ColumnType = CName.DBStructureType,
            });
            t.ColumnDic.Add(CCaption.Name, new ColumnStructure()
            {
                ColumnName = CCaption.Name,
                ColumnType = CCaption.DBStructureType,
            });
            t.ColumnDic.Add(CType.Name, new ColumnStructure()
            {
                ColumnName = CType.Name,
                ColumnType = CType.DBStructureType,
            });
            // Optional columns allow NULL, matching the DBNull checks in both loaders.
            t.ColumnDic.Add(CUnit.Name, new ColumnStructure()
            {
                ColumnName = CUnit.Name,
                ColumnType = CUnit.DBStructureType,
                IsNullValue = true,
            });
            t.ColumnDic.Add(CDecimalPlaces.Name, new ColumnStructure()
            {
                ColumnName = CDecimalPlaces.Name,
                ColumnType = CDecimalPlaces.DBStructureType,
                IsNullValue = true,
            });
            // Defaults to "0", so a row saved without IsPrimary still holds a value that the
            // loaders read as false.
            t.ColumnDic.Add(CIsPrimary.Name, new ColumnStructure()
            {
                ColumnName = CIsPrimary.Name,
                ColumnType = CIsPrimary.DBStructureType,
                DefaultValue = "0",
            });
            t.ColumnDic.Add(CIsFeature.Name, new ColumnStructure()
            {
                ColumnName = CIsFeature.Name,
                ColumnType = CIsFeature.DBStructureType,
                DefaultValue = "0",
            });
            t.ColumnDic.Add(CSourceObject.Name, new ColumnStructure()
            {
                ColumnName = CSourceObject.Name,
                ColumnType = CSourceObject.DBStructureType,
                IsNullValue = true,
            });
            t.ColumnDic.Add(CSourceImageChannel.Name, new ColumnStructure()
            {
                ColumnName = CSourceImageChannel.Name,
                ColumnType = CSourceImageChannel.DBStructureType,
                IsNullValue = true,
            });
            t.ColumnDic.Add(CFeatureType.Name, new ColumnStructure()
            {
                ColumnName = CFeatureType.Name,
                ColumnType = CFeatureType.DBStructureType,
                IsNullValue = true,
            });
            t.ColumnDic.Add(CTargetChannel.Name, new ColumnStructure()
            {
                ColumnName = CTargetChannel.Name,
                ColumnType = CTargetChannel.DBStructureType,
                IsNullValue = true,
            });
            t.ColumnDic.Add(CIsExpression.Name, new ColumnStructure()
            {
                ColumnName = CIsExpression.Name,
                ColumnType = CIsExpression.DBStructureType,
                IsNullValue = true,
            });
            t.ColumnDic.Add(CExpressionCaption.Name, new ColumnStructure()
            {
                ColumnName = CExpressionCaption.Name,
                ColumnType = CExpressionCaption.DBStructureType,
                IsNullValue = true,
            });
            t.ColumnDic.Add(CGateName.Name, new ColumnStructure()
            {
                ColumnName = CGateName.Name,
                ColumnType = CGateName.DBStructureType,
                IsNullValue = true,
            });
            t.ColumnDic.Add(CIsStatistics.Name, new ColumnStructure()
            {
                ColumnName = CIsStatistics.Name,
                ColumnType = CIsStatistics.DBStructureType,
                IsNullValue = true,
            });
            t.ColumnDic.Add(CGroupFunction.Name, new ColumnStructure()
            {
                ColumnName = CGroupFunction.Name,
                ColumnType = CGroupFunction.DBStructureType,
                IsNullValue = true,
            });
            t.ColumnDic.Add(CSTATargetTableID.Name, new ColumnStructure()
            {
                ColumnName = CSTATargetTableID.Name,
                ColumnType = CSTATargetTableID.DBStructureType,
                IsNullValue = true,
            });
            t.ColumnDic.Add(CSTATargetColumnID.Name, new ColumnStructure()
            {
                ColumnName = CSTATargetColumnID.Name,
                ColumnType = CSTATargetColumnID.DBStructureType,
                IsNullValue = true,
            });
            t.ColumnDic.Add(CDataFlags.Name, new ColumnStructure()
            {
                ColumnName = CDataFlags.Name,
                ColumnType = CDataFlags.DBStructureType,
            });
            // The "0" default matches the SortNumber getter's fallback for an unset value.
            t.ColumnDic.Add(CSortNumber.Name, new ColumnStructure()
            {
                ColumnName = CSortNumber.Name,
                ColumnType = CSortNumber.DBStructureType,
                DefaultValue = "0",
            });
            // The empty-string default gives Description a value when GetColumnValue leaves it
            // out, which the required string cast in the loaders reads back.
            t.ColumnDic.Add(CDescription.Name, new ColumnStructure()
            {
                ColumnName = CDescription.Name,
                ColumnType = CDescription.DBStructureType,
                DefaultValue = "",
            });
            // Indexes TableID, the column that groups each table's column entries.
            t.IndexList.Add(new IndexStructure("Index_ColumnInfo_TableID", CTableID.Name, false));
            return t;
        }

        ///<summary>
        ///各テーブルの作成時に毎回同じものを登録しているので、
        ///ここにまとめて定義する。
        ///</summary>
        internal static TableInfo GetTableInfo()
        {
            // Describes this table for registration: ID 3, the table name used as name, caption
            // and source, version 2.0, and the info-table type.
            TableInfo instance = new TableInfo();

            instance.ID = Table_ID;
            instance.Name = Table_Name;
            instance.Caption = Table_Name;
            instance.SourceName = Table_Name;
            instance.Version = Table_Version;
            instance.OriginalType = EOriginalTableType.ColumnInfo;
            instance.Type = ETableType.InfoTable;
            return instance;
        }

        /// <summary>
        /// Describes the ColumnInfo table's own columns as ColumnInfo entries, in the same order as
        /// the ColumnDefine fields. Each entry is marked Fixed and tied to Table_ID, and only ID is
        /// marked primary. The version affects only whether GateName is present.
        /// </summary>
        internal static List<ColumnInfo> GetColumnsInfo(string tableVersion = Table_Version)
        {
            List<ColumnInfo> list = new List<ColumnInfo>
            {
                new ColumnInfo()
                {
                    TableID =   Table_ID,
                    Name =      CID.Name,
                    Caption =   CID.Caption,
                    Type =      CID.DataType,
                    IsPrimary = true,
                    IsFeature = false,
                    DataFlags = EDataFlags.Fixed,
                },
                new ColumnInfo()
                {
                    TableID =   Table_ID,
                    Name =      CTableID.Name,
                    Caption =   CTableID.Caption,
                    Type =      CTableID.DataType,
                    IsPrimary = false,
                    IsFeature = false,
                    DataFlags = EDataFlags.Fixed,
                },
                new ColumnInfo()
                {
                    TableID =   Table_ID,
                    Name =      CName.Name,
                    Caption =   CName.Caption,
                    Type =      CName.DataType,
                    IsPrimary = false,
                    IsFeature = false,
                    DataFlags = EDataFlags.Fixed,
                },
                new ColumnInfo()
                {
                    TableID =   Table_ID,
                    Name =      CCaption.Name,
                    Caption =   CCaption.Caption,
                    Type =      CCaption.DataType,
                    IsPrimary = false,
                    IsFeature = false,
                    DataFlags = EDataFlags.Fixed,
                },
                new ColumnInfo()
                {
                    TableID =   Table_ID,
                    Name =      CType.Name,
                    Caption =   CType.Caption,
                    Type =      CType.DataType,
                    IsPrimary = false,
                    IsFeature = false,
                    DataFlags = EDataFlags.Fixed,
                },
                new ColumnInfo()
                {
                    TableID =   Table_ID,
                    Name =      CUnit.Name,
                    Caption =   CUnit.Caption,
                    Type =      CUnit.DataType,
                    IsPrimary = false,
                    IsFeature = false,
                    DataFlags = EDataFlags.Fixed,
                },
                new ColumnInfo()
                {
                    TableID =   Table_ID,
                    Name =      CDecimalPlaces.Name,
                    Caption =   CDecimalPlaces.Caption,
                    Type =      CDecimalPlaces.DataType,
                    IsPrimary = false,
                    IsFeature = false,
                    DataFlags = EDataFlags.Fixed,
                },
                new ColumnInfo()
                {
                    TableID =   Table_ID,
                    Name =      CIsPrimary.Name,
                    Caption =   CIsPrimary.Caption,
                    Type =      CIsPrimary.DataType,
                    IsPrimary = false,
                    IsFeature = false,
                    DataFlags = EDataFlags.Fixed,
                },
                new ColumnInfo()
                {
                    TableID =   Table_ID,
                    Name =      CIsFeature.Name,
                    Caption =   CIsFeature.Caption,
                    Type =      CIsFeature.DataType,
                    IsPrimary = false,
                    IsFeature = false,
                    DataFlags = EDataFlags.Fixed,
                },
                new ColumnInfo()
                {
                    TableID =   Table_ID,
                    Name =      CSourceObject.Name,
                    Caption =   CSourceObject.Caption,
                    Type =      CSourceObject.DataType,
                    IsPrimary = false,
                    IsFeature = false,
                    DataFlags = EDataFlags.Fixed,
                },
                new ColumnInfo()
                {
                    TableID =   Table_ID,
                    Name =      CSourceImageChannel.Name,
                    Caption =   CSourceImageChannel.Caption,
                    Type =      CSourceImageChannel.DataType,
                    IsPrimary = false,
                    IsFeature = false,
                    DataFlags = EDataFlags.Fixed,
                },
                new ColumnInfo()
                {
                    TableID =   Table_ID,
                    Name =      CFeatureType.Name,
                    Caption =   CFeatureType.Caption,
                    Type =      CFeatureType.DataType,
                    IsPrimary = false,
                    IsFeature = false,
                    DataFlags = EDataFlags.Fixed,
                },
                new ColumnInfo()
                {
                    TableID =   Table_ID,
                    Name =      CTargetChannel.Name,
                    Caption =   CTargetChannel.Caption,
                    Type =      CTargetChannel.DataType,
                    IsPrimary = false,
                    IsFeature = false,
                    DataFlags = EDataFlags.Fixed,
                },
                new ColumnInfo()
                {
                    TableID =   Table_ID,
                    Name =      CIsExpression.Name,
                    Caption =   CIsExpression.Caption,
                    Type =      CIsExpression.DataType,
                    IsPrimary = false,
                    IsFeature = false,
                    DataFlags = EDataFlags.Fixed,
                },
                new ColumnInfo()
                {
                    TableID =   Table_ID,
                    Name =      CExpressionCaption.Name,
                    Caption =   CExpressionCaption.Caption,
                    Type =      CExpressionCaption.DataType,
                    IsPrimary = false,
                    IsFeature = false,
                    DataFlags = EDataFlags.Fixed,
                },
                new ColumnInfo()
                {
                    TableID =   Table_ID,
                    Name =      CIsStatistics.Name,
                    Caption =   CIsStatistics.Caption,
                    Type =      CIsStatistics.DataType,
                    IsPrimary = false,
                    IsFeature = false,
                    DataFlags = EDataFlags.Fixed,
                },
                new ColumnInfo()
                {
                    TableID =   Table_ID,
                    Name =      CGroupFunction.Name,
                    Caption =   CGroupFunction.Caption,
                    Type =      CGroupFunction.DataType,
                    IsPrimary = false,
                    IsFeature = false,
                    DataFlags = EDataFlags.Fixed,
                },
                new ColumnInfo()
                {
                    TableID =   Table_ID,
                    Name =      CSTATargetTableID.Name,
                    Caption =   CSTATargetTableID.Caption,
                    Type =      CSTATargetTableID.DataType,
                    IsPrimary = false,
                    IsFeature = false,
                    DataFlags = EDataFlags.Fixed,
                },
                new ColumnInfo()
                {
                    TableID =   Table_ID,
                    Name =      CSTATargetColumnID.Name,
                    Caption =   CSTATargetColumnID.Caption,
                    Type =      CSTATargetColumnID.DataType,
                    IsPrimary = false,
                    IsFeature = false,
                    DataFlags = EDataFlags.Fixed,
                },
                new ColumnInfo()
                {
                    TableID =   Table_ID,
                    Name =      CDataFlags.Name,
                    Caption =   CDataFlags.Caption,
                    Type =      CDataFlags.DataType,
                    IsPrimary = false,
                    IsFeature = false,
                    DataFlags = EDataFlags.Fixed,
                },
                new ColumnInfo()
                {
                    TableID =   Table_ID,
                    Name =      CSortNumber.Name,
                    Caption =   CSortNumber.Caption,
                    Type =      CSortNumber.DataType,
                    IsPrimary = false,
                    IsFeature = false,
                    DataFlags = EDataFlags.Fixed,
                },
                new ColumnInfo()
                {
                    TableID =   Table_ID,
                    Name =      CDescription.Name,
                    Caption =   CDescription.Caption,
                    Type =      CDescription.DataType,
                    IsPrimary = false,
                    IsFeature = false,
                    DataFlags = EDataFlags.Fixed,
                },
            };
            // Any version other than 1.0, including the default 2.0, gets the GateName column.
            if (tableVersion != TableVersion_1)
            {
                ColumnInfo info = new ColumnInfo()
                {
                    TableID = Table_ID,
                    Name = CGateName.Name,
                    Caption = CGateName.Caption,
                    Type = CGateName.DataType,
                    IsPrimary = false,
                    IsFeature = false,
                    DataFlags = EDataFlags.Fixed,
                };

                // Index 15 places GateName right after ExpressionCaption (index 14) and pushes
                // IsStatistics to 16. The 22 entries above become 23, with GateName sixteenth.
                list.Insert(15, info);
            }
            return list;
        }
        /// <summary>
        /// Maps each reader ordinal to the ColumnInfo that describes it, the reverse direction of
        /// GetColumnToIndexDic. Only ordinals above -1 are kept.
        /// </summary>
        public static Dictionary<int, ColumnInfo> GetIndexToColumnDic(DbDataReader reader, List<ColumnInfo> columnInfoList)
        {
            Dictionary<int, ColumnInfo> indexToColumnDic = new Dictionary<int, ColumnInfo>();

            foreach (ColumnInfo columnInfo in columnInfoList)
            {
                int index = reader.GetOrdinal(columnInfo.Name);
                if (index > -1)
                {
                    // Dictionary.Add throws on a repeated key, so two entries resolving to the
                    // same ordinal stop the build.
                    indexToColumnDic.Add(index, columnInfo);
                }
            }
            return indexToColumnDic;
        }

        /// <summary>
        /// Maps each described column name to its reader ordinal. GetInstance(object[], ...) relies
        /// on it to find values by name, whatever the query's column order.
        /// </summary>
        public static Dictionary<string, int> GetColumnToIndexDic(DbDataReader reader, List<ColumnInfo> columnInfoList)
        {
            Dictionary<string, int> columnToIndexDic = new Dictionary<string, int>();

            foreach (ColumnInfo columnInfo in columnInfoList)
            {
                int index = reader.GetOrdinal(columnInfo.Name);
                if (index > -1)
                {
                    // Keyed by the name field, so duplicate names in columnInfoList make Add
                    // throw.
                    columnToIndexDic.Add(columnInfo.name, index);
                }
            }
            return columnToIndexDic;
        }

        /// <summary>
        /// デバッグ用。プロパティを全てcommaつなぎで取得する。
        /// プロパティごとにcaptionをいれること
        /// </summary>
        public override string ToString()
        {
            Type type = this.GetType();
            StringBuilder convert = new StringBuilder();

            // Covers every readable public instance property, including ParameterDic, which prints
            // through its own ToString.
            foreach (PropertyInfo propertyInfo in type.GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                if (propertyInfo.CanRead)
                {
                    // Each entry has the form Name=value followed by ", ". Null values print as
                    // empty because string concatenation treats null as an empty string. For
                    // example, an unset Unit appears as "Unit=, ".
                    convert.Append(propertyInfo.Name + "=" + propertyInfo.GetValue(this) + ", ");
                }
            }

            // The type's full name closes the string, so the output never ends with a dangling
            // separator.
            convert.Append(type.FullName);

            return convert.ToString();
        }
    }
}
