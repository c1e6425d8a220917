/*
 * Stores arbitrary named, typed values for one field image in an SQLite table, one row per name.
 * GetTableStructure builds the table description once and caches it. GetDBInsertValue turns a
 * TileParameter into parallel column arrays for insertion. GetInstance rebuilds TileParameter
 * objects from a read DataTable by grouping its rows on ParameterID. A value's type travels as its
 * full type name string and is resolved again with Type.GetType on read.
 */
using Welbetor.LS.Utility.SQLite;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace Welbetor.LS.PFData.MetaData
{
    /// <summary>
    /// フィールド画像一枚のメタデータを定義したクラスです。
    /// </summary>
    public class TileParameter
    {
        /***********************************************
         *  フィールド画像一枚に格納するデータの型を規定
         ** *******************************************/
        internal static readonly ColumnDefine CID = new ColumnDefine("ID", typeof(int)); //DB用
        internal static readonly ColumnDefine CParameterID = new ColumnDefine("ParameterID", typeof(int));
        internal static readonly ColumnDefine CName = new ColumnDefine("Name", typeof(string));
        /// <summary>
        /// The Type column holds a string: GetDBInsertValue writes Type.FullName, and GetInstance
        /// reads the column back as a string.
        /// </summary>
        internal static readonly ColumnDefine CType = new ColumnDefine("Type", typeof(Type), typeof(string));
        internal static readonly ColumnDefine CValue = new ColumnDefine("Value", typeof(string));//値に入るのは double、int、boolean、stringで対応

        /***********************************************
         *  DBテーブル
         ** *******************************************/
        public const string Table_Name = "TileParameter";
        /// <summary>
        /// The first GetTableStructure call fills this, and later calls return it unchanged.
        /// </summary>
        internal static TableStructure tableStructure = null;

        /***********************************************
         *  データ
         ** *******************************************/
        ///<summary>フィールド画像の一枚に対するID。フィールド画像が複数枚存在する場合の管理に用いる</summary>
        private int parameterID;
        public int ParameterID
        {
            get { return parameterID; }
            set { parameterID = value; }
        }

        ///<summary>任意の情報を格納するディクショナリー(仕様)[n次元目の変数名]、[データの型] [データ]</summary>
        private Dictionary<string, Tuple<Type, object>> parameterDic;
        public Dictionary<string, Tuple<Type, object>> ParameterDic
        {
            get { return parameterDic; }
            set { parameterDic = value; }
        }

        /***********************************************
         *  SQLiteDBとのやり取りで使用する関数
         ** *******************************************/
        /// <summary>
        /// テーブル構造の取得
        /// </summary>
        /// <returns></returns>
        internal static TableStructure GetTableStructure()
        {
            if (tableStructure != null) return tableStructure;
            var table = new TableStructure() { TableName = Table_Name };

            //IDをPrimaryKeyに追加
            var pKey = new ColumnStructure() { ColumnName = CID.Name, ColumnType = CID.DBStructureType, IsAutoIncrement = true, IsIdentity = true, IsNullValue = false, IsPrimaryKey = true };
            // ID is an auto-increment primary key, so GetDBInsertValue supplies no ID column and
            // the database assigns the value.
            table.PrimaryKeyList.Add(pKey);

            //カラムを追加
            table.ColumnDic.Add(CID.Name, pKey);
            table.ColumnDic.Add(CParameterID.Name, new ColumnStructure(CParameterID));
            table.ColumnDic.Add(CName.Name, new ColumnStructure(CName));
            table.ColumnDic.Add(CType.Name, new ColumnStructure(CType));
            table.ColumnDic.Add(CValue.Name, new ColumnStructure(CValue));

            var indexParameterID = new IndexStructure("Index_TileParameterID", new string[] { CParameterID.Name }, false);
            table.IndexList.Add(indexParameterID);

            tableStructure= table;

            return table;
        }

        /// <summary>
        /// テーブルデータからﾒﾝﾊﾞを取得
        /// </summary>
        /// <param name="table">テーブルデータ</param>
        /// <returns></returns>
        internal static List<TileParameter> GetInstance(DataTable table)
        {
            // A null table gives null, while an empty table gives an empty list.
            if (table == null) return null;


            var paraDic = new Dictionary<int, TileParameter>();
            foreach (DataRow row in table.Rows)
            {
                // The column is unboxed as Int64, the type SQLite uses for integers, and then
                // narrowed to int. A value of any other boxed type makes the unbox throw.
                int paraID = (int)((Int64)row[CParameterID.Name]);

                //初めて来たParameterIDの場合Addする
                if (!paraDic.ContainsKey(paraID))
                {
                    paraDic.Add(paraID, new TileParameter() { ParameterID = paraID, ParameterDic = new Dictionary<string, Tuple<Type, object>>() });
                }

                // Each row adds one entry, so a repeated Name under the same ParameterID makes
                // Dictionary.Add throw. The value is kept as the raw database object and is not
                // converted to the stored type. Type.GetType returns null for a name it cannot
                // resolve.
                paraDic[paraID].ParameterDic.Add((string)row[CName.Name], new Tuple<Type, object>(Type.GetType((string)row[CType.Name]), row[CValue.Name]));
            }

            return paraDic.Values.ToList();
        }
        /// <summary>
        /// テーブルに対する挿入データの取得
        /// </summary>
        /// <returns></returns>
        internal Dictionary<string, Array> GetDBInsertValue()
        {

            // Builds one array per column, all of equal length and matched by position, with
            // ParameterID repeated for each entry. Example: ParameterID 3 with {"Gain": (Double,
            // 1.5), "Mode": (String, "A")} gives ParameterID [3, 3], Name [Gain, Mode], Type
            // [System.Double, System.String] and Value [1.5, A]. An empty dictionary gives four
            // empty arrays.
            var paraID = new List<int>();
            var varName = new List<string>();
            var valType = new List<string>();
            var varVal = new List<object>();
            foreach (var item in parameterDic)
            {
                paraID.Add(parameterID);
                varName.Add(item.Key);
                valType.Add(item.Value.Item1.FullName);
                varVal.Add(item.Value.Item2);
            }


            // The keys are the column names from the ColumnDefine fields, so they match the
            // columns that GetTableStructure defines. ID is left out.
            Dictionary<string, Array> ret = new Dictionary<string, Array>();
            ret.Add(TileParameter.CParameterID.Name, paraID.ToArray());
            ret.Add(TileParameter.CName.Name, varName.ToArray());
            ret.Add(TileParameter.CType.Name, valType.ToArray());
            ret.Add(TileParameter.CValue.Name, varVal.ToArray());

            return ret;
        }
    }
}
