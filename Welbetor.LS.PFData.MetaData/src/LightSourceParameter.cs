/*
 * Maps rows of the LightSourceParameter SQLite table, each holding a channel id, a light source
 * id, an optional power value and an optional laser enhancement flag, to LightSourceParameter
 * objects and back. GetTableStructure builds the table description once and caches it in
 * tableStructure, which the DbDataReader overload of GetInstance reads directly, so
 * GetTableStructure must be called first. The other GetInstance overloads convert a DataTable, a
 * DataRow or a value array, and GetColumnValue produces the column values for writing. Equality
 * and hashing use only ID.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Reflection;
using System.Text;
using Welbetor.LS.Utility.SQLite;

/* SQLiteマッピング用クラスのガイドライン
 * まずはDatabaseAccessor.csを参照してください。
 * 
 * そこに記載されているルールは大前提で、
 * その上で以下の作法に従って実装していただけると幸いです。
 * 
 * ■Fieldsやメソッドの実装箇所などを、統一したいので、
 *     クラス設計が個人的なこだわりだとは思いますが、ご理解ください。
 * 
 * ■すべてのFieldsの定義、Propertyの定義、Fields以外のデータメンバ、コンストラクタ、メソッドで細かな
 *     区分けがあります。XMLドキュメントコメントで目次になるように設計してありますので参考にしてください。
 * 
 * ■各Fieldsのアクセス修飾子は、すべてprivateにしTableStructureやProperyで公開してください。
 *   メソッドのアクセス修飾子もprivateにするとリフレクションに不都合がある場合internalにしてください。
 * 
 * ■TableStructureとColumnDefineの静的データメンバの定義は、必ずすべてのRuleXXructureクラスの定義より後に行う必要があります。
 *   テーブルクラスのRuleXXructureクラスの実体化に失敗します。
 *   
 * ■PropertyのgetterとsetterのXMLドキュメントコメントを省略しないでください。
 * 
 * ■継承用・派生用のメソッドは仮想メソッドにします。
 * 
 * ■Extensionメソッドはできるだけ使わないようにしてください。
 */

namespace Welbetor.LS.PFData.MetaData
{
    /// <summary>
    /// 光源パラメータ
    /// </summary>
    public class LightSourceParameter : IEquatable<LightSourceParameter>
    {
        #region 1. Fields

        /// <summary>
        /// {スキーマ省略可}LightSourceParameterテーブル名。
        /// </summary>
        public const string Table_Name = "LightSourceParameter";

        internal static TableStructure tableStructure; //LightSourceParameterコンストラクタ使用前に作成完了されている必要がある

        #endregion

        #region 2. コンストラクタ

        #endregion

        #region 3. Properties

        private int id;
        /// <summary>
        /// テーブルのPRIMARY KEY ID
        /// IDのプロパティはPrimaryKeyだから、内部管理用。
        /// この値はDBにしか影響しないので、UpdateRows時などでは適当な値でOK。
        /// UpdateRowsで操作対象行を指定するときにのみ関係ある。
        /// </summary>
        public int ID
        {
            get => id;
            set => id = value;
        }

        private int channelID;
        /// <summary>
        /// チャネルID
        /// </summary>
        public int ChannelID
        {
            get => channelID;
            set => channelID = value;
        }

        private int lightSourceID;
        /// <summary>
        /// 光源ID
        /// </summary>
        public int LightSourceID
        {
            get => lightSourceID;
            set => lightSourceID = value;
        }

        /// <summary>
        /// Null means there is no power value: GetInstance sets it only when the column is not
        /// DBNull, and GetColumnValue leaves the column out while it is null.
        /// </summary>
        private double? power;
        /// <summary>
        ///　出力パワー
        /// </summary>
        public double? Power
        {
            get => power;
            set => power = value;
        }

        /// <summary>
        /// Handles null the same way as power; the table value is read back as a decimal, where any
        /// value above 0 means true.
        /// </summary>
        private bool? laserEnhancement;
        /// <summary>
        /// レーザー増強
        /// </summary> 
        public bool? LaserEnhancement
        {
            get => laserEnhancement;
            set => laserEnhancement = value;
        }

        #endregion

        #region 4. Public Methods

        /// <summary>
        /// The hash comes from ID alone, consistent with Equals.
        /// </summary>
        public override int GetHashCode()
        {
            return ID.GetHashCode();
        }

        /// <summary>
        /// Returns false for null or for an object that is not a LightSourceParameter.
        /// </summary>
        public override bool Equals(object obj)
        {
            return (obj is LightSourceParameter) ? Equals((LightSourceParameter)obj) : false;
        }

        /// <summary>
        /// Only the ID is compared, so channel, light source and power are ignored and two
        /// instances still at id 0 are equal; other must not be null.
        /// </summary>
        public bool Equals(LightSourceParameter other)
        {
            return this.ID == other.ID;
        }

        #endregion

        #region 5. Non Public Methods

        #region setter

        #endregion

        #region getter

        #region Table Getting Prperties or Methods

        #region TableStructure

        //このクラスのすべてのRuleXXructureクラスの定義やRowsFileInfoコンストラクタ以下の定義が全て完了された後にコールされること
        //またはRuleXXructureクラスの定義があるstaticコンストラクタを全て呼び終わった後にコールされること
        internal static TableStructure GetTableStructure()
        {
            // Built on the first call and cached; later calls return the same object.
            if (tableStructure != null)
            {
                return tableStructure;
            }
            TableStructure tableDef = new TableStructure
            {
                TableName = Table_Name
            };

            // The ID column is described by hand as a non-null auto-increment identity primary
            // key; the same object goes into PrimaryKeyList and ColumnDic.
            ColumnStructure cd = new ColumnStructure
            {
                ColumnName = CID.Name,
                ColumnType = CID.DBStructureType,
                IsAutoIncrement = true,
                IsIdentity = true,
                IsNullValue = false,
                IsPrimaryKey = true,
            };
            tableDef.PrimaryKeyList.Add(cd);

            tableDef.ColumnDic.Add(CID.Name, cd);
            tableDef.ColumnDic.Add(CChannelID.Name, new ColumnStructure(CChannelID));
            tableDef.ColumnDic.Add(CLightSourceID.Name, new ColumnStructure(CLightSourceID));
            // Power and LaserEnhancement take a second argument of true; these are the two columns
            // whose properties are nullable.
            tableDef.ColumnDic.Add(CPower.Name, new ColumnStructure(CPower, true));
            tableDef.ColumnDic.Add(CLaserEnhancement.Name, new ColumnStructure(CLaserEnhancement, true));
            tableStructure = tableDef;
            return tableDef;
        }
        #endregion

        #region GetInstance

        /// <summary>
        /// A null table gives an empty list; rows are converted in table order.
        /// </summary>
        internal static List<LightSourceParameter> GetInstance(DataTable table)
        {
            List<LightSourceParameter> infos = new List<LightSourceParameter>();

            if (table == null)
            {
                return infos;
            }
            foreach (DataRow row in table.Rows)
            {
                LightSourceParameter info = GetInstance(row);
                if (info != null)
                {
                    infos.Add(info);
                }
            }
            return infos;
        }

        /// <summary>
        /// ID, ChannelID and LightSourceID must come back as boxed long, which is unboxed and then
        /// narrowed to int; DBNull or another boxed type in them throws InvalidCastException.
        /// </summary>
        internal static LightSourceParameter GetInstance(DataRow row)
        {
            if (row == null)
            {
                return null;
            }
            LightSourceParameter info = new LightSourceParameter
            {
                ID = (int)(long)row[CID.Name],
                ChannelID = (int)(long)row[CChannelID.Name],
                LightSourceID = (int)(long)row[CLightSourceID.Name]
            };



            if (!(row[CPower.Name] is DBNull))
            {
                // Power is unboxed directly as double, so the stored value must come back as a
                // boxed double for this cast to succeed.
                info.Power = (double)row[CPower.Name];
            }
            if (!(row[CLaserEnhancement.Name] is DBNull))
            {
                // A stored 1 gives true and a stored 0 gives false.
                info.LaserEnhancement = ((decimal)row[CLaserEnhancement.Name] > 0) ? true : false;
            }

            return info;
        }

        /// <summary>
        /// Reads tableStructure directly rather than through GetTableStructure, so the cache must
        /// already be filled; a null reader gives an empty list.
        /// </summary>
        internal static List<LightSourceParameter> GetInstance(DbDataReader reader)
        {
            List<LightSourceParameter> infos = new List<LightSourceParameter>();

            if (reader == null)
            {
                return infos;
            }

            var columnToIndexDic = DatabaseAccessor.GetColumnToIndexDic(tableStructure, reader);

            while (reader.Read())
            {
                // The array has one slot per mapped column; GetValues fills it from ordinal 0, and
                // the dictionary indices select each column.
                object[] values = new object[columnToIndexDic.Count];
                reader.GetValues(values);

                LightSourceParameter info = GetInstance(values, columnToIndexDic);
                if (info != null)
                {
                    infos.Add(info);
                }
            }

            return infos;
        }

        /// <summary>
        /// Each column is looked up by name in columnToIndexDic; a name missing from it throws
        /// KeyNotFoundException.
        /// </summary>
        internal static LightSourceParameter GetInstance(object[] values, Dictionary<string, int> columnToIndexDic)
        {
            if (values == null)
            {
                return null;
            }
            LightSourceParameter info = new LightSourceParameter
            {
                ID = (int)(long)values[columnToIndexDic[CID.Name]],
                ChannelID = (int)(long)values[columnToIndexDic[CChannelID.Name]],
                LightSourceID = (int)(long)values[columnToIndexDic[CLightSourceID.Name]]
            };

            // laserA0 holds the Power value; both DBNull and a plain null mean no power.
            var laserA0 = values[columnToIndexDic[CPower.Name]];
            if (!(laserA0 is DBNull) && laserA0 != null)
            {
                info.Power = (double)laserA0;
            }
            // laserA1 holds the LaserEnhancement value, with the same null handling and the
            // decimal-above-0 rule.
            var laserA1 = values[columnToIndexDic[CLaserEnhancement.Name]];
            if (!(laserA1 is DBNull) && laserA1 != null)
            {
                info.LaserEnhancement = ((decimal)laserA1 > 0) ? true : false;
            }

            return info;
        }

        #endregion

        /// <summary>
        /// ID is added only when positive, so a new row gets its id from auto-increment; the two
        /// optional values are added only when set and are passed unwrapped through .Value.
        /// </summary>
        internal List<IColumnValue> GetColumnValue()
        {
            List<IColumnValue> result = new List<IColumnValue>();

            if (ID > 0)
            {
                result.Add(CID.ToColumnValue(id));
            }
            result.Add(CChannelID.ToColumnValue(channelID));
            result.Add(CLightSourceID.ToColumnValue(lightSourceID));
            if (power.HasValue)
            {
                result.Add(CPower.ToColumnValue(power.Value));
            }
            if (laserEnhancement.HasValue)
            {
                result.Add(CLaserEnhancement.ToColumnValue(laserEnhancement.Value));
            }
            return result;
        }

        #endregion

        #endregion

        #endregion

        #region 6. DeBug Methods

        /// <summary>
        /// 開発用。フィールド確認等で使用。
        /// </summary>
        /// <returns>文字列化されたこのクラスの属性値</returns>
        public override string ToString()
        {
            // Uses the same format as the other mapping classes, e.g. "ID=2, ChannelID=1,
            // LightSourceID=4, Power=, LaserEnhancement=, " followed by the full type name when
            // both optional values are null.
            Type type = this.GetType();
            StringBuilder sb = new StringBuilder();
            var pi = type.GetProperties(BindingFlags.Public | BindingFlags.Instance);
            foreach (PropertyInfo p in pi)
            {
                if (p.CanRead)
                {
                    sb.Append(p.Name + "=" + p.GetValue(this) + ", ");
                }
            }

            sb.Append(type.FullName);

            return sb.ToString();
        }

        #endregion

        #region 7. Test Methods

        #endregion

        #region 8. Contracts Methods

        #endregion

        #region 10. ColumnDefine
        /// <summary>
        /// These initializers run at type initialization, before the static methods read the column
        /// definitions.
        /// </summary>
        internal static readonly ColumnDefine CID = new ColumnDefine("ID", typeof(int)); //AutoIncrementなので、値はサーバーが設定する。よってErrorCostomMessageでは使われないのでnullable不要。
        internal static readonly ColumnDefine CChannelID = new ColumnDefine("ChannelID", typeof(int)); 
        internal static readonly ColumnDefine CLightSourceID = new ColumnDefine("LightSourceID", typeof(int)); 
        internal static readonly ColumnDefine CPower = new ColumnDefine("Power", typeof(double)); 
        internal static readonly ColumnDefine CLaserEnhancement = new ColumnDefine("LaserEnhancement", typeof(bool)); 
        #endregion
    }
}
