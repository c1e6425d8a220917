/*
 * Maps rows of the OtherFile SQLite table, which stores a path and an extension for each file, to
 * OtherFileInfo objects and back. GetTableStructure builds and caches the table description,
 * including an index on the Extension column. The GetInstance overloads read a DataTable, DataRow,
 * DbDataReader or value array, and the reader overload relies on the cached tableStructure already
 * being set. GetColumnValue produces the values for writing. FullPath is not a column and
 * GetInstance never sets it, so FileName and Exist, which read it rather than Path, stay null and
 * false until it is assigned through its internal setter.
 */
using Welbetor.LS.Utility.SQLite;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.IO;
using System.Reflection;
using System.Text;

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
    ///　WELBETORソフトウェアから、生成したその他ファイルのパスと拡張子に関する情報。
    /// </summary>
    public class OtherFileInfo : IEquatable<OtherFileInfo>
    {
        #region 1. Fields

        /// <summary>
        /// {スキーマ省略可}OtherFileInfoテーブル名。
        /// </summary>
        public const string Table_Name = "OtherFile";

        internal static TableStructure tableStructure; //RowsFileInfoコンストラクタ使用前に作成完了されている必要がある

        #endregion

        #region 2. コンストラクタ

        #endregion

        #region 3. Properties

        private int id;         //IDのプロパティはPrimaryKeyがDatabeseExporterから取得するようにnullableではなくint。
        /// <summary>
        /// IDのプロパティはPrimaryKeyだから、内部管理用。
        /// この値はDBにしか影響しないので、UpdateRows時などでは適当な値でOK。
        /// UpdateRowsで操作対象行を指定するときにのみ関係ある。
        /// </summary>
        public int ID
        {
            get => id;
            set => id = value;
        }

        /// <summary>
        /// Stored and read back unchanged as one of the two data columns.
        /// </summary>
        private string path;
        /// <summary>
        /// 絶対パス
        /// </summary>
        public string Path
        {
            get => path;
            set => path = value;
        }

        private string extension;
        /// <summary>
        /// 拡張子
        /// </summary>
        public string Extension
        {
            get => extension;
            set => extension = value;
        }

        /// <summary>
        /// Not part of the table; objects built by GetInstance have it null.
        /// </summary>
        private string fullPath;
        /// <summary>
        /// 相対パスから生成した絶対パス
        /// </summary>
        public string FullPath
        {
            get => fullPath;
            internal set => fullPath = value;
        }

        /// <summary>
        /// ファイル名
        /// </summary>
        public string FileName
        {
            // Path.GetFileName returns null when fullPath is null; for "out\run1.tif" it gives
            // "run1.tif".
            get => System.IO.Path.GetFileName(fullPath);
        }

        /// <summary>
        /// ファイルがディスク上に存在すればtrue
        /// </summary>
        public bool Exist
        {
            // Checks the disk on every read, and gives false while fullPath is null.
            get => File.Exists(fullPath);
        }

        #endregion

        #region 7. Test Methods

        #endregion

        #region 9. Override Methods  public override 何かのメソッド

        #region 9.1. operators  operator演算子のオーバーロードメソッド

        #endregion

        /// <summary>
        /// The hash comes from ID alone, consistent with Equals.
        /// </summary>
        public override int GetHashCode()
        {
            return ID.GetHashCode();
        }

        /// <summary>
        /// Returns false for null or for an object that is not an OtherFileInfo.
        /// </summary>
        public override bool Equals(object obj)
        {
            return (obj is OtherFileInfo) ? Equals((OtherFileInfo)obj) : false;
        }

        /// <summary>
        /// Only the id is compared, so two instances with different paths but the same id are
        /// equal; other must not be null.
        /// </summary>
        public bool Equals(OtherFileInfo other)
        {
            return this.id == other.id;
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
            // Built on the first call and cached in tableStructure; later calls return that same
            // object.
            if (tableStructure != null)
            {
                return tableStructure;
            }
            TableStructure tableDef = new TableStructure
            {
                TableName = Table_Name
            };

            // The ID column is described by hand as a non-null auto-increment identity primary
            // key, shared by PrimaryKeyList and ColumnDic.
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
            tableDef.ColumnDic.Add(CPath.Name, new ColumnStructure(CPath));
            tableDef.ColumnDic.Add(CExtension.Name, new ColumnStructure(CExtension));
            // Adds an index named Index_OtherFile_Extension over the Extension column alone.
            tableDef.IndexList.Add(new IndexStructure("Index_OtherFile_Extension", new[] { CExtension.Name }, false));
            tableStructure = tableDef;
            return tableDef;
        }
        #endregion

        #region GetInstance

        internal static List<OtherFileInfo> GetInstance(DataTable table)
        {
            List<OtherFileInfo> infos = new List<OtherFileInfo>();

            if (table == null)
            {
                return infos;
            }
            foreach (DataRow row in table.Rows)
            {
                OtherFileInfo info = GetInstance(row);
                if (info != null)
                {
                    infos.Add(info);
                }
            }
            return infos;
        }

        /// <summary>
        /// ID is unboxed as long and then narrowed to int; Path and Extension are cast to string,
        /// so DBNull in either one throws InvalidCastException.
        /// </summary>
        internal static OtherFileInfo GetInstance(DataRow row)
        {
            if (row == null)
            {
                return null;
            }

            return new OtherFileInfo
            {
                ID = (int)(long)row[CID.Name],
                Path = (string)row[CPath.Name],
                Extension = (string)row[CExtension.Name],
            };
        }

        /// <summary>
        /// Reads the cached tableStructure field directly, so GetTableStructure must have filled it
        /// first; a null reader gives an empty list.
        /// </summary>
        internal static List<OtherFileInfo> GetInstance(DbDataReader reader)
        {
            List<OtherFileInfo> infos = new List<OtherFileInfo>();

            if (reader == null)
            {
                return infos;
            }

            var columnToIndexDic = DatabaseAccessor.GetColumnToIndexDic(tableStructure, reader);

            while (reader.Read())
            {
                object[] values = new object[columnToIndexDic.Count];
                reader.GetValues(values);

                OtherFileInfo info = GetInstance(values, columnToIndexDic);
                if (info != null)
                {
                    infos.Add(info);
                }
            }

            return infos;
        }

        /// <summary>
        /// A plain null in the array casts to a null string without error, unlike DBNull; a column
        /// name missing from columnToIndexDic throws KeyNotFoundException.
        /// </summary>
        internal static OtherFileInfo GetInstance(object[] values, Dictionary<string, int> columnToIndexDic)
        {
            if (values == null)
            {
                return null;
            }

            return new OtherFileInfo
            {
                ID = (int)(long)values[columnToIndexDic[CID.Name]],
                Path = (string)values[columnToIndexDic[CPath.Name]],
                Extension = (string)values[columnToIndexDic[CExtension.Name]],
            };
        }

        #endregion

        /// <summary>
        /// ID is included only when positive so that auto-increment assigns it; Path and Extension
        /// are always written, even when null, and FullPath never is.
        /// </summary>
        internal List<IColumnValue> GetColumnValue()
        {
            List<IColumnValue> result = new List<IColumnValue>();

            if (ID > 0)
            {
                result.Add(CID.ToColumnValue(id));            // InsertValueではAutoIncrementにNULLを入れてはいけない。              
            }

            result.Add(CPath.ToColumnValue(path));

            result.Add(CExtension.ToColumnValue(extension));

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
            // Because the listed properties include Exist, calling ToString also checks the disk
            // for fullPath.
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

        #region 8. Contracts Methods


        #endregion

        #region 10. ColumnDefine
        /// <summary>
        /// These initializers run at type initialization, before GetTableStructure and GetInstance
        /// read the column definitions.
        /// </summary>
        internal static readonly ColumnDefine CID = new ColumnDefine("ID", typeof(int)); //AutoIncrementなので、値はサーバーが設定する。よってErrorCostomMessageでは使われないのでnullable不要。
        internal static readonly ColumnDefine CPath = new ColumnDefine("Path", typeof(string));
        internal static readonly ColumnDefine CExtension = new ColumnDefine("Extension", typeof(string));
        #endregion
    }
}
