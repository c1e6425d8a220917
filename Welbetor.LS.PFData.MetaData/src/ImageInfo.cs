/*
 * Holds the metadata of one captured image and maps it to and from rows of the "Image" table.
 * GetTableStructure builds and caches the table layout. The GetInstance overloads turn a
 * DataTable, a DataRow or the rows of a DbDataReader into instances, and GetColumnValue turns an
 * instance back into column values for writing. The static ColumnDefine fields supply the column
 * names for all three paths. Nullable fields mark optional columns: they stay null when the column
 * is DBNull and are written back only when set. The ImageSize behind Size, which Width, Height and
 * the ROI methods depend on, is never read from the table (only SizeID is), so it must be attached
 * separately through the internal setter.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Reflection;
using System.IO;
using System.Text;
using Welbetor.LS.Utility.SQLite;
using Welbetor.LS.Utility;

namespace Welbetor.LS.PFData.MetaData
{
    /// <summary>
    /// 撮像画像のメタ情報クラス
    /// </summary>
    public class ImageInfo : IEquatable<ImageInfo>, IDisposable, ICloneable
    {
        #region - Fields -

        #region - subfield -

        /// <summary>
        /// Column descriptors shared by GetTableStructure, both readers and GetColumnValue, so
        /// changing a Name here changes the schema and every lookup together. Integer columns are
        /// declared as int, but the readers expect their values to arrive boxed as long.
        /// </summary>
        internal static readonly ColumnDefine CID = new ColumnDefine("ID", typeof(int));
        internal static readonly ColumnDefine CWellID = new ColumnDefine("WellID", typeof(int));
        internal static readonly ColumnDefine CBlockID = new ColumnDefine("BlockID", typeof(int));
        internal static readonly ColumnDefine CColumn = new ColumnDefine("Column", typeof(int));
        internal static readonly ColumnDefine CRow = new ColumnDefine("Row", typeof(int));
        internal static readonly ColumnDefine CFieldIndex = new ColumnDefine("FieldIndex", typeof(int));
        internal static readonly ColumnDefine CAreaIndex = new ColumnDefine("AreaIndex", typeof(int));
        /// <summary>
        /// The only descriptor given a second name string; the readers and the writer here look the
        /// column up by Name, "TimePoint", alone.
        /// </summary>
        internal static readonly ColumnDefine CTimePoint = new ColumnDefine("TimePoint", "Timepoint", typeof(int));
        internal static readonly ColumnDefine CZIndex = new ColumnDefine("ZIndex", typeof(int));
        internal static readonly ColumnDefine CCh = new ColumnDefine("Ch", typeof(int));
        internal static readonly ColumnDefine CX = new ColumnDefine("X", typeof(double));
        internal static readonly ColumnDefine CY = new ColumnDefine("Y", typeof(double));
        internal static readonly ColumnDefine CZ = new ColumnDefine("Z", typeof(double));
        /// <summary>
        /// Time is read back with DateTimeOffset.Parse on a string, and TimeSpan is read back from
        /// a long tick count.
        /// </summary>
        internal static readonly ColumnDefine CTime = new ColumnDefine("Time", typeof(DateTimeOffset));
        internal static readonly ColumnDefine CTimeSpan = new ColumnDefine("TimeSpan", typeof(TimeSpan));
        internal static readonly ColumnDefine CIsProjection = new ColumnDefine("IsProjection", typeof(bool));
        internal static readonly ColumnDefine CProjectionType = new ColumnDefine("ProjectionType", typeof(string));
        internal static readonly ColumnDefine CPath = new ColumnDefine("Path", typeof(string));
        internal static readonly ColumnDefine CImageType = new ColumnDefine("ImageType", typeof(string));
        internal static readonly ColumnDefine CImageIndex = new ColumnDefine("ImageIndex", typeof(int));
        internal static readonly ColumnDefine CSizeID = new ColumnDefine("SizeID", typeof(int));

        #endregion

        /// <summary>
        /// テーブル名
        /// </summary>
        public const string Table_Name = "Image";

        /// <summary>
        /// ID
        /// </summary>
        protected int id;

        /// <summary>
        /// ウェルID
        /// </summary>
        protected int wellID;

        /// <summary>
        /// ブロックID
        /// </summary>
        protected int blockID;

        /// <summary>
        /// 列Index
        /// </summary>
        protected int column;

        /// <summary>
        /// 行Index
        /// </summary>
        protected int row;

        /// <summary>
        /// フィールドIndex
        /// </summary>
        protected int fieldIndex;

        /// <summary>
        /// エリアIndex
        /// </summary>
        protected int areaIndex;

        /// <summary>
        /// タイムポイントIndex
        /// </summary>
        protected int timePoint;

        /// <summary>
        /// Zスライス
        /// </summary>
        protected int zIndex;

        /// <summary>
        /// チャネル
        /// </summary>
        protected int ch;

        /// <summary>
        /// X
        /// </summary>
        protected double? x;

        /// <summary>
        /// Y
        /// </summary>
        protected double? y;

        /// <summary>
        /// Z
        /// </summary>
        protected double? z;

        /// <summary>
        /// 取得時刻
        /// </summary>
        protected DateTimeOffset? time;

        /// <summary>
        /// Timelapsの開始時刻からの経過時間
        /// </summary>
        protected TimeSpan? timeSpan;

        /// <summary>
        /// この画像がZスタックの場合にTrueになります
        /// </summary>
        protected bool isProjection;

        /// <summary>
        /// IsProjectionがTrueの場合に、どのようなZ投影がなされたかを示す文字列。
        /// ProjectionTypeEnumの値が入っている必要がある。
        /// </summary>
        protected string projectionType;

        /// <summary>
        /// ファイル名
        /// </summary>
        protected string path;

        /// <summary>
        /// 画像の色深度
        /// </summary>
        protected ImageType imageType;

        /// <summary>
        /// 撮像画像が（切り出し無しで）撮影された順序を表すインデックス
        /// </summary>
        protected int? imageIndex;

        /// <summary>
        /// SizeID
        /// </summary>
        protected int sizeID;

        /// <summary>
        /// ImageSize
        /// </summary>
        private ImageSize size;
        
        /// <summary>
        /// フルパス
        /// </summary>
        private string fullPath;

        /// <summary>
        /// テーブル構造
        /// </summary>
        internal static TableStructure tableStructure;
        
        #endregion

        #region - Property -

        /// <summary>
        /// ID
        /// </summary>
        public virtual int ID
        {
            // Filled from the auto-increment key when read; leaving it 0 on a new instance makes
            // GetColumnValue omit it.
            get { return this.id; }
            set { this.id = value; }
        }

        /// <summary>
        /// WellID
        /// </summary>
        public virtual int WellID
        {
            get { return this.wellID; }
            set { this.wellID = value; }
        }

        /// <summary>
        /// BlockID
        /// </summary>
        public virtual int BlockID
        {
            get { return this.blockID; }
            set { this.blockID = value; }
        }

        /// <summary>
        /// Column
        /// </summary>
        public virtual int Column
        {
            get { return this.column; }
            set { this.column = value; }
        }

        /// <summary>
        /// Row
        /// </summary>
        public virtual int Row
        {
            get { return this.row; }
            set { this.row = value; }
        }

        /// <summary>
        /// FieldIndex
        /// </summary>
        public virtual int FieldIndex
        {
            get { return this.fieldIndex; }
            set { this.fieldIndex = value; }
        }

        /// <summary>
        /// AreaIndex
        /// </summary>
        public virtual int AreaIndex
        {
            get { return this.areaIndex; }
            set { this.areaIndex = value; }
        }

        /// <summary>
        /// タイムポイント
        /// </summary>
        public virtual int TimePoint
        {
            get { return this.timePoint; }
            set { this.timePoint = value; }
        }

        /// <summary>
        /// ZIndex
        /// </summary>
        public virtual int ZIndex
        {
            get { return this.zIndex; }
            set { this.zIndex = value; }
        }

        /// <summary>
        /// Ch
        /// </summary>
        public virtual int Ch
        {
            get { return this.ch; }
            set { this.ch = value; }
        }

        /// <summary>
        /// X
        /// </summary>
        public virtual double X
        {
            // Returns 0 when the column was DBNull or never set, so 0 cannot be told apart from a
            // missing value; the setter always makes the field non-null, so GetColumnValue writes
            // it from then on.
            get { return this.x ?? 0d; }
            set { this.x = value; }
        }

        /// <summary>
        /// Y
        /// </summary>
        public virtual double Y
        {
            // Same null-to-zero rule as X.
            get { return this.y ?? 0d; }
            set { this.y = value; }
        }

        /// <summary>
        /// Z
        /// </summary>
        public virtual double Z
        {
            // Same null-to-zero rule as X.
            get { return this.z ?? 0d; }
            set { this.z = value; }
        }

        /// <summary>
        /// 取得時刻
        /// </summary>
        public virtual DateTimeOffset? Time
        {
            // Unlike X, Y and Z, the nullable is exposed directly, so callers see null when no
            // time was stored.
            get { return this.time; }
            set { this.time = value; }
        }

        /// <summary>
        /// Timelapsの開始時刻からの経過時間
        /// </summary>
        public virtual TimeSpan? TimeSpan
        {
            get { return this.timeSpan; }
            set { this.timeSpan = value; }
        }

        /// <summary>
        /// この画像がZスタックの場合にTrueになります
        /// </summary>
        public virtual bool IsProjection
        {
            // The readers store this as true for any decimal above 0.
            get { return this.isProjection; }
            set { this.isProjection = value; }
        }

        /// <summary>
        /// IsProjectionがTrueの場合に、どのようなZ投影がなされたかを示す文字列。
        /// ProjectionTypeEnumの値が入っている必要がある。
        /// </summary>
        public virtual string ProjectionType
        {
            // Null when the column is DBNull and not written while null; nothing here checks it
            // against IsProjection.
            get { return this.projectionType; }
            set { this.projectionType = value; }
        }

        /// <summary>
        /// ファイル名
        /// </summary>
        public virtual string Path
        {
            get { return this.path; }
            set { this.path = value; }
        }

        /// <summary>
        /// 画像の色深度
        /// </summary>
        public virtual ImageType ImageType
        {
            // Written as the enum name and read back with Enum.Parse, so renaming an enum member
            // stops existing rows from reading.
            get { return this.imageType; }
            set { this.imageType = value; }
        }

        /// <summary>
        /// 撮像画像が（切り出し無しで）撮影された順序を表すインデックス
        /// </summary>
        public virtual int ImageIndex
        {
            // Same null-to-zero rule as X: an unset index reads as 0.
            get { return this.imageIndex ?? 0; }
            set { this.imageIndex = value; }
        }

        /// <summary>
        /// SizeID
        /// </summary>
        public virtual int SizeID
        {
            get
            {
                // Only this identifier is persisted; the ImageSize it refers to is neither loaded
                // nor written by this class.
                return this.sizeID;
            }
            set
            {
                this.sizeID = value;
            }
        }

        /// <summary>
        /// ImageSizeインスタンス
        /// </summary>
        public ImageSize Size
        {
            get
            {
                return this.size;
            }
            // Only code in the same assembly can attach an ImageSize; instances from GetInstance
            // start with Size null.
            internal set
            {
                this.size = value;
            }
        }

        /// <summary>
        /// 幅
        /// </summary>
        public int Width
        {
            get
            {
                // Needs Size to be set (it is null after GetInstance and after Dispose); with ROI
                // enabled, the ROI width cast to int replaces the full pixel width.
                return (this.size.EnabledROI ? (int)this.size.ROIWidth.Value : this.size.PixelWidth);
            }
        }

        /// <summary>
        /// 高さ
        /// </summary>
        public int Height
        {
            get
            {
                // Mirrors Width: the ROI height when ROI is enabled, otherwise the full pixel
                // height, with the same need for a non-null Size.
                return (this.size.EnabledROI ? (int)this.size.ROIHeight.Value : this.size.PixelHeight);
            }
        }

        /// <summary>
        /// フルパス
        /// </summary>
        public string FullPath
        {
            // Kept apart from Path and left out of GetColumnValue, so it exists only in memory and
            // must be set again after reading from the table.
            get { return this.fullPath; }
            set { this.fullPath = value; }
        }

        /// <summary>
        /// ファイル名
        /// </summary>
        public string FileName
        {
            get
            {
                // Gives null rather than an exception when no full path is set; otherwise only the
                // last path segment.
                return ((null != this.fullPath) ? System.IO.Path.GetFileName(this.fullPath) : null);
            }
        }

        /// <summary>
        /// このイメージインスタンスに結び付けられたファイルが存在する場合にtrueになります
        /// </summary>
        public bool Exist
        {
            get
            {
                // Asks the file system on every call, so the result can change between calls; no
                // full path means false.
                return ((null != this.fullPath) ? File.Exists(this.fullPath) : false);
            }
        }

        #endregion

        #region - Public Method -

        /// <summary>
        /// ImageSizeのROIをリセットします
        /// </summary>
        public virtual void ResetROI()
        {
            // Each ROI method assigns whatever the ImageSize method returns back to Size, so Size
            // must be non-null; this changes only this instance's reference, even for a copy made
            // by Clone().
            this.Size = this.size.GetResetROISizeInfo();
        }

        /// <summary>
        /// ImageSizeのROIをオフセットします
        /// </summary>
        public virtual void OffsetROI(double roiOffsetX, double roiOffsetY)
        {
            // Same replace-Size pattern as ResetROI, with the offsets passed straight through.
            this.Size = this.size.GetOffsetROISizeInfo(roiOffsetX, roiOffsetY);
        }

        /// <summary>
        /// ImageSizeのROIを変更します
        /// </summary>
        public virtual void ChangeROI(double roiOffsetX, double roiOffsetY, int roiWidth, int roiHeight)
        {
            // Same replace-Size pattern, passing the new offsets and the ROI width and height.
            this.Size = this.size.GetChangedROISizeInfo(roiOffsetX, roiOffsetY, roiWidth, roiHeight);
        }

        /// <summary>
        /// このインスタンスのハッシュ関数です
        /// </summary>
        /// <returns>ハッシュコード</returns>
        public override int GetHashCode()
        {
            // Hashes on ID alone to stay consistent with Equals; unsaved instances all have ID 0,
            // so they share one hash and compare equal.
            return this.ID.GetHashCode();
        }

        /// <summary>
        /// 同値比較を行います
        /// </summary>
        /// <param name="obj">比較対象</param>
        /// <returns>比較結果</returns>
        public override bool Equals(object obj)
        {
            // A null or non-ImageInfo argument returns false here, before the typed overload is
            // reached.
            return (obj is ImageInfo && this.Equals((ImageInfo)obj));
        }

        /// <summary>
        /// 同値比較を行います
        /// </summary>
        /// <param name="other">比較対象</param>
        /// <returns>比較結果</returns>
        public bool Equals(ImageInfo other)
        {
            // Compares only the database ID and ignores every other field; other is dereferenced
            // without a check, so a null argument throws NullReferenceException.
            return this.id == other.id;
        }

        #endregion

        #region - Internal Method -

        /// <summary>
        /// Builds the table description once and caches it in tableStructure; later calls return
        /// the cached object, so edits to the columns take effect only on the first call in a
        /// process. GetInstance(DbDataReader) reads the cached field directly, so this must run
        /// before that overload.
        /// </summary>
        internal static TableStructure GetTableStructure()
        {
            if (tableStructure != null)
            {
                return tableStructure;
            }

            TableStructure table = new TableStructure()
            {
                TableName = Table_Name,
            };
            // ID is declared by hand as an auto-increment primary key rather than through
            // ColumnStructure(CID), which lets GetColumnValue leave it out for new rows.
            ColumnStructure primaryKye = new ColumnStructure()
            {
                ColumnName = CID.Name,
                ColumnType = CID.DBStructureType,
                IsAutoIncrement = true,
                IsIdentity = true,
                IsNullValue = false,
                IsPrimaryKey = true,
            };
            table.PrimaryKeyList.Add(primaryKye);
            table.ColumnDic.Add(CID.Name, primaryKye);
            table.ColumnDic.Add(CWellID.Name, new ColumnStructure(CWellID));
            table.ColumnDic.Add(CBlockID.Name, new ColumnStructure(CBlockID));
            table.ColumnDic.Add(CColumn.Name, new ColumnStructure(CColumn));
            table.ColumnDic.Add(CRow.Name, new ColumnStructure(CRow));
            table.ColumnDic.Add(CFieldIndex.Name, new ColumnStructure(CFieldIndex));
            table.ColumnDic.Add(CAreaIndex.Name, new ColumnStructure(CAreaIndex));
            table.ColumnDic.Add(CTimePoint.Name, new ColumnStructure(CTimePoint));
            table.ColumnDic.Add(CZIndex.Name, new ColumnStructure(CZIndex));
            table.ColumnDic.Add(CCh.Name, new ColumnStructure(CCh));
            // The columns built with true as the second argument are exactly the ones backed by
            // nullable fields, which GetColumnValue writes only when they are set.
            table.ColumnDic.Add(CX.Name, new ColumnStructure(CX, true));
            table.ColumnDic.Add(CY.Name, new ColumnStructure(CY, true));
            table.ColumnDic.Add(CZ.Name, new ColumnStructure(CZ, true));
            table.ColumnDic.Add(CTime.Name, new ColumnStructure(CTime, true));
            table.ColumnDic.Add(CTimeSpan.Name, new ColumnStructure(CTimeSpan, true));
            table.ColumnDic.Add(CIsProjection.Name, new ColumnStructure(CIsProjection));
            table.ColumnDic.Add(CProjectionType.Name, new ColumnStructure(CProjectionType, true));
            table.ColumnDic.Add(CPath.Name, new ColumnStructure(CPath));
            table.ColumnDic.Add(CImageType.Name, new ColumnStructure(CImageType));
            table.ColumnDic.Add(CImageIndex.Name, new ColumnStructure(CImageIndex, true));
            table.ColumnDic.Add(CSizeID.Name, new ColumnStructure(CSizeID));
            // All five indexes begin with WellID and BlockID, then narrow by time point, area or
            // field, or by one of those followed by time point.
            table.IndexList.Add(new IndexStructure("Index_Image_Well_Time", new string[]
            {
                CWellID.Name,
                CBlockID.Name,
                CTimePoint.Name,
            }, false));
            table.IndexList.Add(new IndexStructure("Index_Image_Area_Time", new string[]
            {
                CWellID.Name,
                CBlockID.Name,
                CAreaIndex.Name,
                CTimePoint.Name,
            }, false));
            table.IndexList.Add(new IndexStructure("Index_Image_Field_Time", new string[]
            {
                CWellID.Name,
                CBlockID.Name,
                CFieldIndex.Name,
                CTimePoint.Name,
            }, false));
            table.IndexList.Add(new IndexStructure("Index_Image_Area", new string[]
            {
                CWellID.Name,
                CBlockID.Name,
                CAreaIndex.Name,
            }, false));
            table.IndexList.Add(new IndexStructure("Index_Image_Field", new string[]
            {
                CWellID.Name,
                CBlockID.Name,
                CFieldIndex.Name,
            }, false));

            tableStructure = table;
            return table;
        }

        /// <summary>
        /// A null table gives an empty list rather than null; each row goes through the DataRow
        /// overload.
        /// </summary>
        internal static List<ImageInfo> GetInstance(DataTable table)
        {
            List<ImageInfo> rtnList = new List<ImageInfo>();

            if (null == table)
            {
                return rtnList;
            }

            foreach (object row in table.Rows)
            {
                ImageInfo target = GetInstance((DataRow)row);
                if (null != target)
                {
                    rtnList.Add(target);
                }
            }

            return rtnList;
        }

        /// <summary>
        /// The casts unbox exactly: integer columns must arrive as long and are then narrowed to
        /// int, IsProjection must arrive as decimal, and text as string. Any other boxed type, or
        /// DBNull in a required column, throws InvalidCastException, and an unknown ImageType name
        /// makes Enum.Parse throw.
        /// </summary>
        internal static ImageInfo GetInstance(DataRow row)
        {
            if (null == row)
            {
                return null;
            }

            ImageInfo rtn = new ImageInfo()
            {
                ID = (int)(long)row[CID.Name],
                WellID = (int)(long)row[CWellID.Name],
                BlockID = (int)(long)row[CBlockID.Name],
                Column = (int)(long)row[CColumn.Name],
                Row = (int)(long)row[CRow.Name],
                FieldIndex = (int)(long)row[CFieldIndex.Name],
                AreaIndex = (int)(long)row[CAreaIndex.Name],
                TimePoint = (int)(long)row[CTimePoint.Name],
                ZIndex = (int)(long)row[CZIndex.Name],
                Ch = (int)(long)row[CCh.Name],
                IsProjection = ((decimal)row[CIsProjection.Name] > 0),
                Path = (string)row[CPath.Name],
                ImageType = (ImageType)Enum.Parse(typeof(ImageType), (string)row[CImageType.Name]),
                SizeID = (int)(long)row[CSizeID.Name],
            };

            // For optional columns, DBNull leaves the nullable field unset, so X, Y, Z and
            // ImageIndex then read as 0 and Time, TimeSpan and ProjectionType as null.
            if (!(row[CX.Name] is DBNull))
            {
                rtn.X = (double)row[CX.Name];
            }

            if (!(row[CY.Name] is DBNull))
            {
                rtn.Y = (double)row[CY.Name];
            }

            if (!(row[CZ.Name] is DBNull))
            {
                rtn.Z = (double)row[CZ.Name];
            }

            if (!(row[CTime.Name] is DBNull))
            {
                // Parsed with DateTimeOffset.Parse using the current culture; text it cannot read
                // throws FormatException.
                rtn.Time = (DateTimeOffset.Parse((string)row[CTime.Name]));
            }

            if (!(row[CTimeSpan.Name] is DBNull))
            {
                // The value is a tick count; for example, 600000000 ticks of 100 ns gives one
                // minute.
                rtn.TimeSpan = (new TimeSpan((long)row[CTimeSpan.Name]));
            }

            if (!(row[CProjectionType.Name] is DBNull))
            {
                rtn.ProjectionType = (string)row[CProjectionType.Name];
            }

            if (!(row[CImageIndex.Name] is DBNull))
            {
                rtn.ImageIndex = (int)(long)row[CImageIndex.Name];
            }

            return rtn;
        }

        /// <summary>
        /// Passes the cached tableStructure as it is, so GetTableStructure must have run first;
        /// each row gets a fresh array sized to the dictionary's count.
        /// </summary>
        internal static List<ImageInfo> GetInstance(DbDataReader reader)
        {
            List<ImageInfo> rtnList = new List<ImageInfo>();

            if (null == reader)
            {
                return rtnList;
            }

            Dictionary<string, int> columnToIndexDic = DatabaseAccessor.GetColumnToIndexDic(ImageInfo.tableStructure, reader);

            while (reader.Read())
            {
                object[] values = new object[columnToIndexDic.Count];
                // GetValues fills as many slots as both the array and the row allow; any extra
                // slots stay null, which the per-row overload treats like DBNull for optional
                // columns.
                reader.GetValues(values);
                ImageInfo target = GetInstance(values, columnToIndexDic);
                if (null != target)
                {
                    rtnList.Add(target);
                }
            }

            return rtnList;
        }

        /// <summary>
        /// Same conversion as the DataRow overload, but each column is found through
        /// columnToIndexDic; optional columns here also accept plain null, while null in a required
        /// slot throws on unboxing.
        /// </summary>
        internal static ImageInfo GetInstance(object[] values, Dictionary<string, int> columnToIndexDic)
        {
            if (null == values)
            {
                return null;
            }

            ImageInfo rtn = new ImageInfo()
            {
                ID = (int)(long)values[columnToIndexDic[CID.Name]],
                WellID = (int)(long)values[columnToIndexDic[CWellID.Name]],
                BlockID = (int)(long)values[columnToIndexDic[CBlockID.Name]],
                Column = (int)(long)values[columnToIndexDic[CColumn.Name]],
                Row = (int)(long)values[columnToIndexDic[CRow.Name]],
                FieldIndex = (int)(long)values[columnToIndexDic[CFieldIndex.Name]],
                AreaIndex = (int)(long)values[columnToIndexDic[CAreaIndex.Name]],
                TimePoint = (int)(long)values[columnToIndexDic[CTimePoint.Name]],
                ZIndex = (int)(long)values[columnToIndexDic[CZIndex.Name]],
                Ch = (int)(long)values[columnToIndexDic[CCh.Name]],
                IsProjection = ((decimal)values[columnToIndexDic[CIsProjection.Name]] > 0),
                Path = (string)values[columnToIndexDic[CPath.Name]],
                ImageType = (ImageType)Enum.Parse(typeof(ImageType), (string)values[columnToIndexDic[CImageType.Name]]),
                SizeID = (int)(long)values[columnToIndexDic[CSizeID.Name]]
            };

            object xobj = values[columnToIndexDic[CX.Name]];
            if (!(xobj is DBNull) && null != xobj)
            {
                rtn.X = (double)xobj;
            }

            object yobj = values[columnToIndexDic[CY.Name]];
            if (!(yobj is DBNull) && null != yobj)
            {
                rtn.Y = (double)yobj;
            }

            object zobj = values[columnToIndexDic[CZ.Name]];
            if (!(zobj is DBNull) && null != zobj)
            {
                rtn.Z = (double)zobj;
            }

            object timeObj = values[columnToIndexDic[CTime.Name]];
            if (!(timeObj is DBNull) && null != timeObj)
            {
                // Same culture-dependent parse as in the DataRow overload.
                rtn.Time = DateTimeOffset.Parse((string)timeObj);
            }

            object timespanObj = values[columnToIndexDic[CTimeSpan.Name]];
            if (!(timespanObj is DBNull) && null != timespanObj)
            {
                rtn.TimeSpan = new TimeSpan((long)timespanObj);
            }

            object projection = values[columnToIndexDic[CProjectionType.Name]];
            if (!(projection is DBNull) && null != projection)
            {
                rtn.ProjectionType = (string)projection;
            }

            object imageindexObj = values[columnToIndexDic[CImageIndex.Name]];
            if (!(imageindexObj is DBNull) && null != imageindexObj)
            {
                rtn.ImageIndex = (int)(long)imageindexObj;
            }

            return rtn;
        }

        /// <summary>
        /// Builds the column values for writing this instance. ID is added only when positive, so a
        /// new row with ID 0 gets its key from the auto-increment column. Nullable fields are added
        /// only when set, so an unset X, Time or ProjectionType is left out rather than written as
        /// null. Size and FullPath are never included.
        /// </summary>
        virtual internal List<IColumnValue> GetColumnValue()
        {
            List<IColumnValue> rtn = new List<IColumnValue>();

            if (this.ID > 0)
            {
                rtn.Add(CID.ToColumnValue(this.id));
            }

            rtn.Add(CWellID.ToColumnValue(this.wellID));
            rtn.Add(CBlockID.ToColumnValue(this.blockID));
            rtn.Add(CColumn.ToColumnValue(this.column));
            rtn.Add(CRow.ToColumnValue(this.row));
            rtn.Add(CFieldIndex.ToColumnValue(this.fieldIndex));
            rtn.Add(CAreaIndex.ToColumnValue(this.areaIndex));
            rtn.Add(CTimePoint.ToColumnValue(this.timePoint));
            rtn.Add(CZIndex.ToColumnValue(this.zIndex));
            rtn.Add(CCh.ToColumnValue(this.ch));
            rtn.Add(CIsProjection.ToColumnValue(this.isProjection));
            rtn.Add(CPath.ToColumnValue(this.path));
            // The enum goes out as its name, which is the form Enum.Parse needs when the row is
            // read back.
            rtn.Add(CImageType.ToColumnValue(this.imageType.ToString()));
            rtn.Add(CSizeID.ToColumnValue(this.sizeID));

            if (null != this.x)
            {
                rtn.Add(CX.ToColumnValue(this.x));
            }

            if (null != this.y)
            {
                rtn.Add(CY.ToColumnValue(this.y));
            }

            if (null != this.z)
            {
                rtn.Add(CZ.ToColumnValue(this.z));
            }

            if (null != this.time)
            {
                rtn.Add(CTime.ToColumnValue(this.time.Value));
            }

            if (null != this.timeSpan)
            {
                rtn.Add(CTimeSpan.ToColumnValue(this.timeSpan.Value));
            }

            if (null != this.projectionType)
            {
                rtn.Add(CProjectionType.ToColumnValue(this.projectionType));
            }

            if (null != this.imageIndex)
            {
                rtn.Add(CImageIndex.ToColumnValue(this.imageIndex));
            }

            return rtn;
        }

        #endregion

        #region - Protected Method -


        #endregion

        #region - Private Method -

        #region - Object -

        #region - Override -

        /// <summary>
        /// ToString映像
        /// </summary>
        public override string ToString()
        {
            // Lists every public readable property through reflection; Width and Height are left
            // out while Size is null, since their getters need it.
            var nType = this.GetType();
            var nProperties = nType.GetProperties(BindingFlags.Instance | BindingFlags.Public);
            StringBuilder bild = new StringBuilder();

            foreach (var nProp in nProperties)
            {
                if (nProp.CanRead && (null != this.size || (nProp.Name != "Width" && nProp.Name != "Height")))
                {
                    // GetValue runs each getter, so Exist reaches the file system and Width and
                    // Height need Size; any getter that throws makes ToString throw.
                    bild.Append(nProp.Name + "=" + nProp.GetValue(this) + ", ");
                }
            }
            // クラス名を最後に付ける、ログorエラー記録を見やすくするため
            bild.Append(nType.FullName);
            return bild.ToString();
        }
        #endregion

        #endregion

        #endregion

        /// <summary>
        /// オブジェクトを破棄します
        /// </summary>
        public void Dispose()
        {
            // Only drops the ImageSize reference; afterwards Width, Height and the ROI methods
            // throw until Size is set again, while ToString skips Width and Height.
            this.size = null;
        }

        /// <summary>
        /// Clone
        /// </summary>
        /// <returns>クローン</returns>
        public object Clone()
        {
            // Shallow copy: every field is copied, including ID, so the copy Equals the original
            // and shares its ImageSize object.
            return this.MemberwiseClone();
        }

        /// <summary>
        /// クローンを生成します
        /// </summary>
        /// <param name="size">ImageSize</param>
        /// <returns>クローン</returns>
        public ImageInfo Clone(ImageSize size)
        {
            // Shallow copy as in Clone(), then pointed at the given size instead of the
            // original's.
            ImageInfo tmp = (ImageInfo)this.MemberwiseClone();
            tmp.Size = size;
            return tmp;
        }
    }
}
