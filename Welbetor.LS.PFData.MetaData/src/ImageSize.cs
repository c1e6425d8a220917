/*
 * Maps rows of the ImageSize SQLite table to ImageSize objects and back, and derives variants of
 * an image's region-of-interest (ROI) box. GetTableStructure builds the table description once
 * from the static ColumnDefine fields and caches it in tableStructure. The GetInstance overloads
 * turn a DataTable, DataRow, DbDataReader or value array into objects, and GetColumnValue turns an
 * object back into column values for writing. The reader overload reads the cached tableStructure
 * field directly, so GetTableStructure has to have run before it. Equality and hashing look only
 * at the database id, and each ROI helper returns either this instance or a modified copy.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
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
    /// 画像サイズ情報を保持するクラスです。
    /// </summary>
    public class ImageSize : IEquatable<ImageSize>, ICloneable
    {
        #region 1. Fields

        /// <summary>
        /// {スキーマ省略可}ImageSizeテーブル名。
        /// </summary>
        public const string Table_Name = "ImageSize";

        /// <summary>
        /// 各テーブルの定義情報。
        /// </summary>
        internal static TableStructure tableStructure;

        #endregion

        #region 2. コンストラクタ

        #endregion

        #region 3. Properties
                
        /// <summary>
        /// DB テーブルのPrimary Key ID。Clone() 時にはコピーされません。
        /// </summary>
        protected int id;

        /// <summary>
        /// DB テーブルのPrimary Key ID。Clone() 時にはコピーされません。
        /// IDのプロパティはPrimaryKeyだから、内部管理用。
        /// この値はDBにしか影響しないので、UpdateRows時などでは適当な値でOK。
        /// UpdateRowsで操作対象行を指定するときにのみ関係ある。
        /// </summary>
        public virtual int ID
        {
            get => id;
            set => id = value;
        }

        /// <summary>
        /// ピクセル幅
        /// </summary>
        protected int pixelWidth;

        /// <summary>
        /// ピクセル幅
        /// </summary>
        public virtual int PixelWidth
        {
            get => pixelWidth;
            set => pixelWidth = value;
        }

        /// <summary>
        /// ピクセル高さ
        /// </summary>
        protected int pixelHeight;

        /// <summary>
        /// ピクセル高さ
        /// </summary>
        public virtual int PixelHeight
        {
            get => pixelHeight;
            set => pixelHeight = value;
        }

        /// <summary>
        /// 部分画像機能が有効であるか
        /// </summary>
        protected bool enabledROI;

        /// <summary>
        /// 部分画像機能が有効であるか
        /// </summary>
        public virtual bool EnabledROI
        {
            get => enabledROI;
            set => enabledROI = value;
        }

        /// <summary>
        /// 部分画像ボックスX
        /// </summary>
        protected int? roiX;

        /// <summary>
        /// 部分画像ボックスX
        /// </summary>
        public virtual int? ROIX
        {
            get => roiX;
            set => roiX = value;
        }

        /// <summary>
        /// 部分画像ボックスY
        /// </summary>
        protected int? roiY;

        /// <summary>
        /// 部分画像ボックスY
        /// </summary>
        public virtual int? ROIY
        {
            get => roiY;
            set => roiY = value;
        }

        /// <summary>
        /// 部分画像ボックス幅
        /// </summary>
        protected int? roiWidth;

        /// <summary>
        /// 部分画像ボックス幅
        /// </summary>
        public virtual int? ROIWidth
        {
            get => roiWidth;
            set => roiWidth = value;
        }

        /// <summary>
        /// 部分画像ボックス高さ
        /// </summary>
        protected int? roiHeight;

        /// <summary>
        /// 部分画像ボックス高さ
        /// </summary>
        public virtual int? ROIHeight
        {
            get => roiHeight;
            set => roiHeight = value;
        }

        #endregion
        
        /// <summary>
        /// The hash comes from ID alone, matching Equals, so two objects with the same id but
        /// different sizes are treated as the same entry in hashed collections.
        /// </summary>
        public override int GetHashCode()
        {
            return ID.GetHashCode();
        }

        /// <summary>
        /// Returns false for null or for an object that is not an ImageSize; otherwise it defers to
        /// the typed overload.
        /// </summary>
        public override bool Equals(object obj)
        {
            return (obj is ImageSize) ? Equals((ImageSize)obj) : false;
        }

        /// <summary>
        /// Only the id is compared, so sizes and ROI are ignored and two instances created in code
        /// (both id 0) are equal; other must not be null, because its id field is read directly.
        /// </summary>
        public bool Equals(ImageSize other)
        {
            return this.id == other.id;
        }

        #region 4. Public Methods

        #region 可視性 public virtual

        /// <summary>
        /// このインスタンスのメンバーごとの複製を作成します。
        /// </summary>
        /// <returns>複製されたインスタンス</returns>
        public virtual object Clone()
        {
            // MemberwiseClone makes a new object of the same runtime type with every field copied;
            // since all fields are ints, bools or nullable ints, the copy shares no state and can
            // be changed without touching this one.
            return this.MemberwiseClone();
        }

        /// <summary>
        /// 全画素取り込みの情報を取得します。
        /// </summary>
        internal virtual ImageSize GetResetROISizeInfo()
        {
            // With ROI off, this instance itself is returned, not a copy, so a caller that changes
            // the result changes the original too.
            if (!this.enabledROI) return this;

            // Only the pixel size is carried over; ID stays 0 and the four ROI fields stay null,
            // e.g. a 2048x1536 image with a 512x512 ROI becomes a plain 2048x1536 entry with
            // EnabledROI false.
            var retVal = new ImageSize()
            {
                EnabledROI = false,
                PixelWidth = this.pixelWidth,
                PixelHeight = this.pixelHeight,
            };

            return retVal;
        }

        /// <summary>
        /// ROIによるトリミング領域の差をxyにオフセットを加えた、この画像からROI領域をトリミングした情報を取得します。
        /// </summary>
        internal virtual ImageSize GetOffsetROISizeInfo(double roiOffsetX, double roiOffsetY)
        {
            // As in the reset helper, without ROI the offsets are ignored and this very instance
            // comes back.
            if (!this.enabledROI) return this;

            // Working on a clone leaves this instance untouched; the ROI width and height, the
            // pixel size and the id are kept as they are.
            var retVal = this.Clone() as ImageSize;

            // The cast truncates toward zero, and an axis whose ROI coordinate is null stays null;
            // e.g. ROIX 100 with offset 12.7 gives 112, and with offset -3.9 gives 97.
            if (this.roiX.HasValue)
                retVal.roiX = this.roiX + (int)roiOffsetX;
            if (this.roiY.HasValue)
                retVal.roiY = this.roiY + (int)roiOffsetY;

            return retVal;
        }

        /// <summary>
        /// この画像に指定のROI領域を加えた情報を取得します。
        /// </summary>
        internal virtual ImageSize GetChangedROISizeInfo(double roiOffsetX, double roiOffsetY,
            int roiWidth, int roiHeight)
        {
            // Unlike the other two helpers, this one does not check EnabledROI; the clone always
            // ends with ROI on.
            var changedInfo = this.Clone() as ImageSize;
            changedInfo.EnabledROI = true;
            // A missing ROI start counts as 0, so ROIX null with offset 50.9 gives 50, while ROIX
            // 100 with the same offset gives 150.
            changedInfo.ROIX = this.ROIX == null ? (int)roiOffsetX : this.ROIX.Value + (int)roiOffsetX;
            changedInfo.ROIY = this.ROIY == null ? (int)roiOffsetY : this.ROIY.Value + (int)roiOffsetY;
            // Width and height are replaced outright by the arguments, not added to the old box
            // size.
            changedInfo.ROIWidth = roiWidth;
            changedInfo.ROIHeight = roiHeight;

            return changedInfo;
        }
        #endregion
        #endregion

        #region 5. Non Public Methods

        #region getter

        #region Table Getting Prperties or Methods

        #region TableStructure

        //このクラスのすべてのRuleXXructureクラスの定義やRowsFileInfoコンストラクタ以下の定義が全て完了された後にコールされること
        //またはRuleXXructureクラスの定義があるstaticコンストラクタを全て呼び終わった後にコールされること
        internal static TableStructure GetTableStructure()
        {
            // The first call builds the description and stores it in tableStructure; every later
            // call returns that same object, so a change made to it is seen by all callers.
            if (tableStructure != null)
            {
                return tableStructure;
            }
            TableStructure tableDef = new TableStructure
            {
                TableName = Table_Name
            };

            // The ID column is spelled out by hand as a non-null auto-increment identity primary
            // key, and this one ColumnStructure object is put both in PrimaryKeyList and in
            // ColumnDic.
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
            tableDef.ColumnDic.Add(CPixelWidth.Name, new ColumnStructure(CPixelWidth));
            tableDef.ColumnDic.Add(CPixelHeight.Name, new ColumnStructure(CPixelHeight));
            tableDef.ColumnDic.Add(CEnabledROI.Name, new ColumnStructure(CEnabledROI));
            // The four ROI columns get a second argument of true, matching the nullable ROI
            // properties that GetInstance leaves null when it reads DBNull.
            tableDef.ColumnDic.Add(CROIX.Name, new ColumnStructure(CROIX, true));
            tableDef.ColumnDic.Add(CROIY.Name, new ColumnStructure(CROIY, true));
            tableDef.ColumnDic.Add(CROIWidth.Name, new ColumnStructure(CROIWidth, true));
            tableDef.ColumnDic.Add(CROIHeight.Name, new ColumnStructure(CROIHeight, true));
            tableStructure = tableDef;
            return tableDef;
        }
        #endregion

        #region GetInstance

        /// <summary>
        /// A null table gives an empty list rather than null; rows are converted in table order.
        /// </summary>
        internal static List<ImageSize> GetInstance(DataTable table)
        {
            List<ImageSize> infos = new List<ImageSize>();

            if (table == null)
            {
                return infos;
            }
            foreach (DataRow row in table.Rows)
            {
                ImageSize info = GetInstance(row);
                if (info != null)
                {
                    infos.Add(info);
                }
            }
            return infos;
        }

        /// <summary>
        /// The unboxing casts expect the integer columns as boxed long and EnabledROI as boxed
        /// decimal, where any value above 0 means true; a value of another boxed type, or DBNull in
        /// one of these four columns, makes the cast throw InvalidCastException.
        /// </summary>
        internal static ImageSize GetInstance(DataRow row)
        {
            if (row == null)
            {
                return null;
            }
            ImageSize imageInfo = new ImageSize
            {
                ID = (int)(long)row[CID.Name],
                PixelWidth = (int)(long)row[CPixelWidth.Name],
                PixelHeight = (int)(long)row[CPixelHeight.Name],
                EnabledROI = ((decimal)row[CEnabledROI.Name] > 0) ? true : false
            };
            // DBNull in a ROI column leaves the matching property null instead of failing the
            // cast.
            if (!(row[CROIX.Name] is DBNull))
            {
                imageInfo.ROIX = (int)(long)row[CROIX.Name];
            }
            if (!(row[CROIY.Name] is DBNull))
            {
                imageInfo.ROIY = (int)(long)row[CROIY.Name];
            }
            if (!(row[CROIWidth.Name] is DBNull))
            {
                imageInfo.ROIWidth = (int)(long)row[CROIWidth.Name];
            }
            if (!(row[CROIHeight.Name] is DBNull))
            {
                imageInfo.ROIHeight = (int)(long)row[CROIHeight.Name];
            }



            return imageInfo;
        }

        /// <summary>
        /// A null reader gives an empty list; each row read becomes one object, in reader order.
        /// </summary>
        internal static List<ImageSize> GetInstance(DbDataReader reader)
        {
            List<ImageSize> infos = new List<ImageSize>();

            if (reader == null)
            {
                return infos;
            }

            // Maps each column name of the table description to its ordinal in the reader's result
            // set.
            var columnToIndexDic = DatabaseAccessor.GetColumnToIndexDic(tableStructure, reader);

            while (reader.Read())
            {
                // The array has one slot per mapped column; GetValues fills the slots from ordinal
                // 0 up to the array length, and the dictionary indices then pick each column out
                // of it.
                object[] values = new object[columnToIndexDic.Count];
                reader.GetValues(values);

                ImageSize info = GetInstance(values, columnToIndexDic);
                if (info != null)
                {
                    infos.Add(info);
                }
            }

            return infos;
        }

        /// <summary>
        /// Works like the list overload but keys the result by id; two rows with the same id make
        /// Dictionary.Add throw ArgumentException.
        /// </summary>
        internal static Dictionary<int, ImageSize> GetInstanceDic(DataTable table)
        {
            Dictionary<int, ImageSize> infos = new Dictionary<int, ImageSize>();

            if (table == null)
            {
                return infos;
            }
            foreach (DataRow row in table.Rows)
            {
                ImageSize info = GetInstance(row);
                if (info != null)
                {
                    infos.Add(info.id, info);
                }
            }
            return infos;
        }

        /// <summary>
        /// Converts like the DataRow overload, but finds each column through its index in
        /// columnToIndexDic; a column name missing from it throws KeyNotFoundException.
        /// </summary>
        internal static ImageSize GetInstance(object[] values, Dictionary<string, int> columnToIndexDic)
        {
            if (values == null)
            {
                return null;
            }
            ImageSize imageInfo = new ImageSize
            {
                ID = (int)(long)values[columnToIndexDic[CID.Name]],
                PixelWidth = (int)(long)values[columnToIndexDic[CPixelWidth.Name]],
                PixelHeight = (int)(long)values[columnToIndexDic[CPixelHeight.Name]],
                EnabledROI = ((decimal)values[columnToIndexDic[CEnabledROI.Name]] > 0) ? true : false
            };
            // The ROI columns accept both DBNull and a plain null as no value; e.g. DBNull for
            // ROIX leaves ROIX null, while a boxed long 64 sets it to 64.
            var roiColum = values[columnToIndexDic[CROIX.Name]];
            if (!(roiColum is DBNull) && roiColum != null)
            {
                imageInfo.ROIX = (int)(long)roiColum;
            }
            roiColum = values[columnToIndexDic[CROIY.Name]];
            if (!(roiColum is DBNull) && roiColum != null)
            {
                imageInfo.ROIY = (int)(long)roiColum;
            }
            roiColum = values[columnToIndexDic[CROIWidth.Name]];
            if (!(roiColum is DBNull) && roiColum != null)
            {
                imageInfo.ROIWidth = (int)(long)roiColum;
            }
            roiColum = values[columnToIndexDic[CROIHeight.Name]];
            if (!(roiColum is DBNull) && roiColum != null)
            {
                imageInfo.ROIHeight = (int)(long)roiColum;
            }

            return imageInfo;
        }

        #endregion

        /// <summary>
        /// ID is added only when positive, so an instance built in code with id 0 lets the table
        /// assign the id on insert; null ROI fields are left out of the list entirely rather than
        /// written as null.
        /// </summary>
        internal virtual List<IColumnValue> GetColumnValue()
        {
            List<IColumnValue> result = new List<IColumnValue>();

            if (ID > 0)
            {
                result.Add(CID.ToColumnValue(id));         // InsertValueではAutoIncrementにNULLを入れてはいけない。
            }
            result.Add(CPixelWidth.ToColumnValue(pixelWidth));
            result.Add(CPixelHeight.ToColumnValue(pixelHeight));
            result.Add(CEnabledROI.ToColumnValue(enabledROI));
            if (roiX.HasValue)
            {
                result.Add(CROIX.ToColumnValue(roiX));
            }
            if (roiY.HasValue)
            {
                result.Add(CROIY.ToColumnValue(roiY));
            }
            if (roiWidth.HasValue)
            {
                result.Add(CROIWidth.ToColumnValue(roiWidth));
            }
            if (roiHeight.HasValue)
            {
                result.Add(CROIHeight.ToColumnValue(roiHeight));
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
            // Lists every public readable instance property as "Name=value, " and ends with the
            // full type name, e.g. "ID=3, PixelWidth=640, ...,
            // Welbetor.LS.PFData.MetaData.ImageSize"; null ROI values print as nothing after the
            // equals sign.
            Type type = this.GetType();
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            var pi = type.GetProperties(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance);
            foreach (System.Reflection.PropertyInfo p in pi)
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
        /// Static readonly initializers run when the type is initialized, before its static methods
        /// read these fields, so GetTableStructure and the GetInstance overloads find the column
        /// definitions set.
        /// </summary>
        internal static readonly ColumnDefine CID = new ColumnDefine("ID", typeof(int)); // AutoIncrementなので、値はサーバーが設定する。よってErrorCostomMessageでは使われないのでnullable不要。
        internal static readonly ColumnDefine CPixelWidth = new ColumnDefine("PixelWidth", typeof(int));
        internal static readonly ColumnDefine CPixelHeight = new ColumnDefine("PixelHeight", typeof(int));
        internal static readonly ColumnDefine CEnabledROI = new ColumnDefine("EnabledROI", typeof(bool));
        internal static readonly ColumnDefine CROIX = new ColumnDefine("ROIX", typeof(int));
        internal static readonly ColumnDefine CROIY = new ColumnDefine("ROIY", typeof(int));
        internal static readonly ColumnDefine CROIWidth = new ColumnDefine("ROIWidth", typeof(int));
        internal static readonly ColumnDefine CROIHeight = new ColumnDefine("ROIHeight", typeof(int));
        #endregion
    }
}
