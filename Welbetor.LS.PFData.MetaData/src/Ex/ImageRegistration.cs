/*
 * Maps one row of the ImageRegistration table to an object and back; the object holds an image ID,
 * a tile flag, three pixel sizes and five offsets. Column definitions are static.
 * GetTableStructure builds the table layout once and caches it in a static field. The DbDataReader
 * path reads that field directly, so GetTableStructure must run before readers are mapped. Rows
 * arrive through a DataTable, a DataRow, a DbDataReader or a value array with a column map, and
 * each path ends in one of two per-row converters; GetColumnValue produces the values to write,
 * and equality and hashing rest on ID alone.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Reflection;
using System.Text;
using PFUtility;
using Welbetor.LS.PFTile;
using Welbetor.LS.Utility.SQLite;
using Welbetor.LS.PFData.MetaData.Ex;
using Welbetor.LS.PFData;
using System.Diagnostics.CodeAnalysis;

namespace Welbetor.LS.PFData.MetaData.Ex
{
    /// <summary>
    /// トランスレーションリーグレーション情報を読み書きするクラスです。<br />
    /// </summary>
    public class ImageRegistration : IEquatable<ImageRegistration> , ICloneable
    {
        #region フィールド

        /// <summary>
        /// Row key; it is 0 on a new instance, and GetColumnValue leaves it out while it is 0 or
        /// below so that the auto-increment column assigns it.
        /// </summary>
        private int id;
        private int imageID;
        private bool isTile;
        /// <summary>
        /// The three pixel sizes are protected, so derived types can read and write them directly
        /// instead of going through the properties.
        /// </summary>
        protected int pixelWidthTReg;
        protected int pixelHeightTReg;
        protected int pixelDepthTReg;
        private double xOffsetTReg;
        private double yOffsetTReg;
        private double zOffsetTReg;
        private double centerXOffsetTReg;
        private double centerYOffsetTReg;

        #endregion

        #region フィールド（データベース系）

        /// <summary>テーブル名定義です。</summary>
        public const string Table_Name = "ImageRegistration";
        /// <summary>
        /// Each ColumnDefine pairs a column name with its .NET type. The names are used to build
        /// the table layout and also as lookup keys when reading rows and value arrays, so a rename
        /// affects both.
        /// </summary>
        internal static readonly Welbetor.LS.Utility.SQLite.ColumnDefine CID = new Welbetor.LS.Utility.SQLite.ColumnDefine("ID", typeof(int));
        internal static readonly Welbetor.LS.Utility.SQLite.ColumnDefine CImageID = new Welbetor.LS.Utility.SQLite.ColumnDefine("ImageID", typeof(int));
        internal static readonly Welbetor.LS.Utility.SQLite.ColumnDefine CIsTile = new Welbetor.LS.Utility.SQLite.ColumnDefine("IsTile", typeof(bool));
        internal static readonly Welbetor.LS.Utility.SQLite.ColumnDefine CPixelWidthTReg = new Welbetor.LS.Utility.SQLite.ColumnDefine("PixelWidthTReg", typeof(int));
        internal static readonly Welbetor.LS.Utility.SQLite.ColumnDefine CPixelHeightTReg = new Welbetor.LS.Utility.SQLite.ColumnDefine("PixelHeightTReg", typeof(int));
        internal static readonly Welbetor.LS.Utility.SQLite.ColumnDefine CPixelDepthTReg = new Welbetor.LS.Utility.SQLite.ColumnDefine("PixelDepthTReg", typeof(int));
        internal static readonly Welbetor.LS.Utility.SQLite.ColumnDefine CXOffsetTReg = new Welbetor.LS.Utility.SQLite.ColumnDefine("XOffsetTReg", typeof(double));
        internal static readonly Welbetor.LS.Utility.SQLite.ColumnDefine CYOffsetTReg = new Welbetor.LS.Utility.SQLite.ColumnDefine("YOffsetTReg", typeof(double));
        internal static readonly Welbetor.LS.Utility.SQLite.ColumnDefine CZOffsetTReg = new Welbetor.LS.Utility.SQLite.ColumnDefine("ZOffsetTReg", typeof(double));
        internal static readonly Welbetor.LS.Utility.SQLite.ColumnDefine CCenterXOffsetTReg = new Welbetor.LS.Utility.SQLite.ColumnDefine("CenterXOffsetTReg", typeof(double));
        internal static readonly Welbetor.LS.Utility.SQLite.ColumnDefine CCenterYOffsetTReg = new Welbetor.LS.Utility.SQLite.ColumnDefine("CenterYOffsetTReg", typeof(double));

        /// <summary>
        /// Null until the first GetTableStructure call; after that, every call returns this same
        /// object.
        /// </summary>
        internal static Welbetor.LS.Utility.SQLite.TableStructure tableStructure;

        #endregion

        #region プロパティ

        /// <summary>
        /// ID
        /// </summary>
        public int ID { get { return id; } set { id = value; } }
        /// <summary>
        /// ImageID
        /// </summary>
        public int ImageID { get { return imageID; } set { imageID = value; } }
        /// <summary>
        /// IsTile
        /// </summary>
        public bool IsTile { get { return isTile; } set { isTile = value; } }

        public int PixelWidthTReg { get { return pixelWidthTReg; } set { pixelWidthTReg = value; } }
        public int PixelHeightTReg { get { return pixelHeightTReg; } set { pixelHeightTReg = value; } }
        public int PixelDepthTReg { get { return pixelDepthTReg; } set { pixelDepthTReg = value; } }

        /// <summary>
        /// XOffsetTReg
        /// </summary>
        public double XOffsetTReg { get { return xOffsetTReg; } set { xOffsetTReg = value; } }
        /// <summary>
        /// YOffsetTReg
        /// </summary>
        public double YOffsetTReg { get { return yOffsetTReg; } set { yOffsetTReg = value; } }
        /// <summary>
        /// ZOffsetTReg
        /// </summary>
        public double ZOffsetTReg { get { return zOffsetTReg; } set { zOffsetTReg = value; } }
        /// <summary>
        /// CenterXOffsetTReg
        /// </summary>
        public double CenterXOffsetTReg { get { return centerXOffsetTReg; } set { centerXOffsetTReg = value; } }
        /// <summary>
        /// CenterYOffsetTReg
        /// </summary>
        public double CenterYOffsetTReg { get { return centerYOffsetTReg; } set { centerYOffsetTReg = value; } }

        #endregion

        #region Methods
        /// <summary>
        /// Hash値取得用API。
        /// </summary>
        /// <returns>Hash値。</returns>
        public override int GetHashCode()
        {
            // Hash uses only ID, matching Equals, so two instances with the same ID hash alike
            // whatever their other values. Unsaved instances all have ID 0, so they share one
            // hash.
            return ID.GetHashCode();
        }

        /// <summary>
        /// Equals。
        /// </summary>
        /// <param name="obj">比較元オブジェクト。</param>
        /// <returns>true:同じ、false:異なる。</returns>
        public override bool Equals(object obj)
        {
            // Anything that is not an ImageRegistration, including null, gives false before the
            // typed overload is reached.
            return obj is ImageRegistration && Equals((ImageRegistration)obj);
        }

        /// <summary>
        /// 型安全版Equals。
        /// </summary>
        /// <param name="other">比較元オブジェクト。</param>
        /// <returns>true:同じ、false:異なる。</returns>
        public bool Equals(ImageRegistration other)
        {
            return this.id == other.id;
        }
        #endregion

        #region データベースアクセス

        internal static TableStructure GetTableStructure()
        {
            // Later calls return the cached object, so any change made to the returned structure
            // is seen by every later caller.
            if (ImageRegistration.tableStructure != null) return ImageRegistration.tableStructure;

            Welbetor.LS.Utility.SQLite.TableStructure table = new TableStructure() { TableName = Table_Name };

			// ID is the only primary-key column and auto-increments; the same object goes into
			// both the key list and the column dictionary.
			ColumnStructure tableID = new ColumnStructure() {
				ColumnName = CID.Name, ColumnType = CID.DBStructureType,
				IsAutoIncrement = true, IsIdentity = true, IsNullValue = false, IsPrimaryKey = true
			};
			table.PrimaryKeyList.Add(tableID);
			table.ColumnDic.Add(CID.Name, tableID);

            table.ColumnDic.Add(CImageID.Name,new ColumnStructure(CImageID));
            table.ColumnDic.Add(CIsTile.Name,new ColumnStructure(CIsTile));
            table.ColumnDic.Add(CPixelWidthTReg.Name,new ColumnStructure(CPixelWidthTReg));
            table.ColumnDic.Add(CPixelHeightTReg.Name,new ColumnStructure(CPixelHeightTReg));
            table.ColumnDic.Add(CPixelDepthTReg.Name,new ColumnStructure(CPixelDepthTReg));
            table.ColumnDic.Add(CXOffsetTReg.Name,new ColumnStructure(CXOffsetTReg));
            table.ColumnDic.Add(CYOffsetTReg.Name,new ColumnStructure(CYOffsetTReg));
            table.ColumnDic.Add(CZOffsetTReg.Name,new ColumnStructure(CZOffsetTReg));
            table.ColumnDic.Add(CCenterXOffsetTReg.Name,new ColumnStructure(CCenterXOffsetTReg));
            table.ColumnDic.Add(CCenterYOffsetTReg.Name,new ColumnStructure(CCenterYOffsetTReg));

            // インデックス
            table.IndexList.Add(new IndexStructure("Index_ImageID_IsTile", new string[] {CImageID.Name, CIsTile.Name}, true));

            // Assigned only after all columns and the index are added, so the cache receives the
            // structure once it is complete.
            ImageRegistration.tableStructure = table;

            return table;
        }
        internal static List<ImageRegistration> GetInstance(DataTable table)
        {
            List<ImageRegistration> list = new List<ImageRegistration>();
            // The lambda adds into the same list that GetInstanceGeneric returns, so the result
            // holds one entry per converted row, in row order.
            return GetInstanceGeneric(table, list , (i) => { list.Add(i); } );
        }
        internal static Dictionary<int,ImageRegistration> GetInstanceDic(DataTable table)
        {
            Dictionary<int, ImageRegistration> dic = new Dictionary<int, ImageRegistration>();
            // Keyed by ImageID, not ID. Dictionary.Add throws ArgumentException on a repeated key,
            // so the table may hold only one row per ImageID; rows for one image with IsTile both
            // true and false would throw.
            return GetInstanceGeneric(table, dic, (i) => { dic.Add(i.ImageID, i); });
        }
        /// <summary>
        /// Type here is the generic parameter for the container, not System.Type. The container is
        /// filled only through addAction and is handed back as is, even when table is null.
        /// </summary>
        private static Type GetInstanceGeneric<Type>(DataTable table , Type list , Action<ImageRegistration> addAction)
        {
            if (table == null) return list;

            foreach (var row in table.Rows)
            {
                // Rows enumerate as object and are cast to DataRow; the converter returns null
                // only for a null row, so only such rows are skipped.
                var i = GetInstance((DataRow)row);
                if (i != null) addAction(i);
            }
            return list;
        }
        internal static ImageRegistration GetInstance(DataRow row)
        {
            if (row == null) return null;

            // The casts unbox, so each boxed type must match exactly: integers must be Int64 (then
            // narrowed to int), the tile flag Decimal and the offsets double. A DBNull throws
            // InvalidCastException. IsTile is true only for a decimal above zero: 1 gives true,
            // while 0 or -1 gives false.
            var value = new ImageRegistration()
            {
                ID = (int)(Int64)row[CID.Name],
                ImageID = (int)(Int64)row[CImageID.Name],
                IsTile = (Decimal)row[CIsTile.Name] > decimal.Zero ? true : false,
                PixelWidthTReg =(int)(Int64)row[CPixelWidthTReg.Name],
                PixelHeightTReg =(int)(Int64)row[CPixelHeightTReg.Name],
                PixelDepthTReg = (int)(Int64)row[CPixelDepthTReg.Name],
                XOffsetTReg = (double)row[CXOffsetTReg.Name],
                YOffsetTReg =(double)row[CYOffsetTReg.Name],
                ZOffsetTReg =(double)row[CZOffsetTReg.Name],
                CenterXOffsetTReg =(double)row[CCenterXOffsetTReg.Name],
                CenterYOffsetTReg =(double)row[CCenterYOffsetTReg.Name]
            };

            return value;
        }
        internal static List<ImageRegistration> GetInstance(DbDataReader reader)
        {
            List<ImageRegistration> list = new List<ImageRegistration>();
            // A null reader yields an empty list rather than null.
            if (reader == null) return list;
            // Passes the cached field instead of calling GetTableStructure, so the field is still
            // null unless GetTableStructure has already run.
            var columnToIndex = DatabaseAccessor.GetColumnToIndexDic(ImageRegistration.tableStructure, reader);
            while (reader.Read())
            {
                // Array length equals the number of mapped columns, and GetValues fills only as
                // many leading fields as fit, so the map's indices must fall below that count.
                var values = new object[columnToIndex.Count];
                reader.GetValues(values);
                var entity = GetInstance(values, columnToIndex);
                if (entity != null) list.Add(entity);
            }
            return list;
        }
        internal static ImageRegistration GetInstance(object[] values , Dictionary<string,int> columnToIndexDic)
        {
            if (values == null) return null;

            // Same unboxing rules as the DataRow overload, with each column found through
            // columnToIndexDic; a name missing from the map throws KeyNotFoundException.
            var value = new ImageRegistration()
            {
                ID = (int)(Int64)values[columnToIndexDic[CID.Name]],
                ImageID = (int)(Int64)values[columnToIndexDic[CImageID.Name]],
                IsTile = (Decimal)values[columnToIndexDic[CIsTile.Name]] > decimal.Zero ? true : false,
                PixelWidthTReg =(int)(Int64)values[columnToIndexDic[CPixelWidthTReg.Name]],
                PixelHeightTReg =(int)(Int64)values[columnToIndexDic[CPixelHeightTReg.Name]],
                PixelDepthTReg = (int)(Int64)values[columnToIndexDic[CPixelDepthTReg.Name]],
                XOffsetTReg = (double)values[columnToIndexDic[CXOffsetTReg.Name]],
                YOffsetTReg =(double)values[columnToIndexDic[CYOffsetTReg.Name]],
                ZOffsetTReg =(double)values[columnToIndexDic[CZOffsetTReg.Name]],
                CenterXOffsetTReg =(double)values[columnToIndexDic[CCenterXOffsetTReg.Name]],
                CenterYOffsetTReg =(double)values[columnToIndexDic[CCenterYOffsetTReg.Name]]
            };

            return value;
        }

        /// <summary>
        /// Builds the values for writing and is virtual so derived types can change the set. With
        /// ID 5 the list has 11 entries, led by ID. With ID 0 it has 10, and ID is left to the
        /// database.
        /// </summary>
        internal virtual List<IColumnValue> GetColumnValue()
        {

            List<IColumnValue> list = new List<IColumnValue>();
            // インサート時にIDが1以上なら指定する
            if (ID > 0)
            {
                list.Add(ImageRegistration.CID.ToColumnValue(this.id));
            }
            list.Add(ImageRegistration.CImageID.ToColumnValue(this.imageID));
            list.Add(ImageRegistration.CIsTile.ToColumnValue(this.isTile));
            list.Add(ImageRegistration.CPixelWidthTReg.ToColumnValue(this.pixelWidthTReg));
            list.Add(ImageRegistration.CPixelHeightTReg.ToColumnValue(this.pixelHeightTReg));
            list.Add(ImageRegistration.CPixelDepthTReg.ToColumnValue(this.pixelDepthTReg));
            list.Add(ImageRegistration.CXOffsetTReg.ToColumnValue(this.xOffsetTReg));
            list.Add(ImageRegistration.CYOffsetTReg.ToColumnValue(this.yOffsetTReg));
            list.Add(ImageRegistration.CZOffsetTReg.ToColumnValue(this.zOffsetTReg));
            list.Add(ImageRegistration.CCenterXOffsetTReg.ToColumnValue(this.centerXOffsetTReg));
            list.Add(ImageRegistration.CCenterYOffsetTReg.ToColumnValue(this.centerYOffsetTReg));

            return list;
        }
        #endregion


        /// <summary>
        /// 保持している値のリストを返します。
        /// </summary>
        public override string ToString()
        {
            // Uses the runtime type, so a derived instance also lists its own public properties.
            Type t = this.GetType();
            StringBuilder sb = new StringBuilder();
            foreach (PropertyInfo p in t.GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                if (p.CanRead)
                {
                    // Each readable public instance property is written as Name=value followed by
                    // a comma, in the order reflection returns them, e.g. ID=3, ImageID=7, …; the
                    // type's full name closes the string.
                    sb.Append(p.Name + "=" + p.GetValue(this) + ", ");
                }
            }
            sb.Append(t.FullName);
            return sb.ToString();
        }

        /// <summary>
        /// copy
        /// </summary>
        /// <returns></returns>
        public object Clone()
        {
            // All fields are int, double or bool, so this shallow copy shares nothing with the
            // original. It keeps ID, so the copy Equals the original.
            return this.MemberwiseClone();
        }
    }
}
