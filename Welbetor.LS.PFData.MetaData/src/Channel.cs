/*
 * Holds the settings of one imaging channel within a block and maps them to and from the "Channel"
 * database table. GetTableStructure builds the table schema once and caches it in a static field.
 * The GetInstance overloads turn a DataTable, a single DataRow, or a DbDataReader's rows into
 * Channel objects, converting the boxed 64-bit integers and decimal flags the database returns
 * into the property types. GetColumnValue goes the other way, producing the column values for a
 * write. Identity for equality and hashing is the pair BlockID and Index, not the database ID.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Windows.Media;
using Welbetor.LS.Utility.SQLite;

namespace Welbetor.LS.PFData.MetaData
{
    /// <summary>
    /// Two channels are equal when they share BlockID and Index, so changing either while an
    /// instance is held in a hash-based collection will make it unfindable there.
    /// </summary>
    public class Channel : IEquatable<Channel>
    {
        public const string Table_Name = "Channel";


        private int id;
        private int blockID;
        private int index;

        private OpticalMethodType opticalMethod;
        private int objectiveLensID;
        private int? emissionFilterID;
        private int cameraID;
        private int? exposureTime;
        private int binning;
        private string gain;

        private int zScliceCount;
        private double zStep;
        private double? zRange;
        private double? zBottomOffset;

        /// <summary>
        /// These defaults apply only to instances created in code; every GetInstance overload
        /// overwrites them from the row.
        /// </summary>
        private bool isAutoContrast = true;
        private double minContrast = 100;
        private double maxContrast = 2000;
        private Color color = Colors.White;
        private double offsetValue;
        private bool hasOriginalData;
        private string description;
        /// <summary>
        /// The related objects below have no columns of their own and none of the GetInstance
        /// overloads fills them; only code in this assembly can assign them through the internal
        /// setters.
        /// </summary>
        private ObjectiveLens objectiveLens;
        private Camera camera;
        /// <summary>
        /// Starts as an empty list so callers can add to it without a null check.
        /// </summary>
        private List<Tuple<LightSource, LightSourceParameter>> lightSourceList = new List<Tuple<LightSource, LightSourceParameter>>();
        private EmissionFilter emissionFilter;
        private List<Projection> projectionList = new List<Projection>();

        /// <summary>
        /// Each ColumnDefine pairs a database column name with its CLR type; GetTableStructure, the
        /// readers and GetColumnValue all look columns up by these Name values.
        /// </summary>
        internal static readonly ColumnDefine CID = new ColumnDefine("ID", typeof(int));
        internal static readonly ColumnDefine CBlockID = new ColumnDefine("BlockID", typeof(int));
        internal static readonly ColumnDefine CIndex = new ColumnDefine("Index", typeof(int));

        internal static readonly ColumnDefine COpticalMethod = new ColumnDefine("OpticalMethod", typeof(string));
        internal static readonly ColumnDefine CObjectiveLensID = new ColumnDefine("ObjectiveLensID", typeof(int));
        internal static readonly ColumnDefine CEmissionFilterID = new ColumnDefine("EmissionFilterID", typeof(int));
        internal static readonly ColumnDefine CCameraID = new ColumnDefine("CameraID", typeof(int));
        internal static readonly ColumnDefine CExposureTime = new ColumnDefine("ExposureTime", typeof(int));
        internal static readonly ColumnDefine CBinning = new ColumnDefine("Binning", typeof(int));
        internal static readonly ColumnDefine CGain = new ColumnDefine("Gain", typeof(string));

        internal static readonly ColumnDefine CZScliceCount = new ColumnDefine("ZScliceCount", typeof(int));
        internal static readonly ColumnDefine CZStep = new ColumnDefine("ZStep", typeof(double));
        internal static readonly ColumnDefine CZRange = new ColumnDefine("ZRange", typeof(double));
        internal static readonly ColumnDefine CZBottomOffset = new ColumnDefine("ZBottomOffset", typeof(double));

        internal static readonly ColumnDefine CIsAutoContrast = new ColumnDefine("IsAutoContrast", typeof(bool));
        internal static readonly ColumnDefine CMinContrast = new ColumnDefine("MinContrast", typeof(double));
        internal static readonly ColumnDefine CMaxContrast = new ColumnDefine("MaxContrast", typeof(double));
        internal static readonly ColumnDefine CColor = new ColumnDefine("Color", typeof(string));
        internal static readonly ColumnDefine COffsetValue = new ColumnDefine("OffsetValue", typeof(double));
        internal static readonly ColumnDefine CHasOriginalData = new ColumnDefine("HasOriginalData", typeof(bool));
        internal static readonly ColumnDefine CDescription = new ColumnDefine("Description", typeof(string));

        /// <summary>
        /// Cached schema, filled on the first call to GetTableStructure and reused afterwards; the
        /// DbDataReader overload of GetInstance reads this field directly.
        /// </summary>
        internal static TableStructure tableStructure;

        #region Properties
        public int ID
        {
            get { return this.id; }
            set { this.id = value; }
        }

        public int BlockID
        {
            get { return this.blockID; }
            set { this.blockID = value; }
        }

        public int Index
        {
            get { return this.index; }
            set { this.index = value; }
        }

        public OpticalMethodType OpticalMethod
        {
            get { return opticalMethod; }
            set { opticalMethod = value; }

        }
        public int ObjectiveLensID
        {
            get { return objectiveLensID; }
            set { objectiveLensID = value; }
        }

        public int? EmissionFilterID
        {
            get { return emissionFilterID; }
            set { emissionFilterID = value; }
        }

        public int CameraID
        {
            get { return cameraID; }
            set { cameraID = value; }
        }
        public int? ExposureTime
        {
            get { return exposureTime; }
            set { exposureTime = value; }
        }

        public int Binning
        {
            get { return binning; }
            set { binning = value; }
        }

        public string Gain
        {
            get { return gain; }
            set { gain = value; }
        }

        public int ZScliceCount
        {
            get { return this.zScliceCount; }
            set { this.zScliceCount = value; }
        }

        public double ZStep
        {
            get { return this.zStep; }
            set { this.zStep = value; }
        }
        public double? ZRange
        {
            get { return zRange; }
            set { zRange = value; }
        }

        public double? ZBottomOffset
        {
            get { return zBottomOffset; }
            set { zBottomOffset = value; }
        }

        public bool IsAutoContrast
        {
            get { return isAutoContrast; }
            set { isAutoContrast = value; }
        }
        public double MinContrast
        {
            get { return minContrast; }
            set { minContrast = value; }
        }

        public double MaxContrast
        {
            get { return maxContrast; }
            set { maxContrast = value; }
        }
        public Color Color
        {
            get { return color; }
            set { color = value; }
        }

        public double OffsetValue
        {
            get { return offsetValue; }
            set { offsetValue = value; }
        }

        public bool HasOriginalData
        {
            get { return this.hasOriginalData; }
            set { this.hasOriginalData = value; }
        }

        public string Description
        {
            get { return this.description; }
            set { this.description = value; }
        }

        public ObjectiveLens ObjectiveLens
        {
            get { return this.objectiveLens; }
            internal set { this.objectiveLens = value; }
        }

        public Camera Camera
        {
            get { return this.camera; }
            internal set { this.camera = value; }
        }

        public List<Tuple<LightSource, LightSourceParameter>> LightSourceList
        {
            get { return this.lightSourceList; }
            internal set { this.lightSourceList = value; }
        }

        public EmissionFilter EmissionFilter
        {
            get { return this.emissionFilter; }
            internal set { this.emissionFilter = value; }
        }

        public List<Projection> ProjectionList
        {
            get { return this.projectionList; }
            internal set { this.projectionList = value; }
        }
        #endregion

        /// <summary>
        /// XOR of the two identity fields, matching Equals; for example BlockID 1 with Index 2 and
        /// BlockID 2 with Index 1 both hash to 3, and Equals then tells them apart.
        /// </summary>
        public override int GetHashCode()
        {
            return this.BlockID.GetHashCode() ^ this.Index.GetHashCode();
        }

        /// <summary>
        /// Non-Channel objects and null are never equal; anything else goes to the typed overload.
        /// </summary>
        public override bool Equals(object obj)
        {
            var other = obj as Channel;
            if (other == null)
            {
                return false;
            }
            else
            {
                return this.Equals(other);
            }
        }

        /// <summary>
        /// ID is ignored, so an unsaved channel with ID 0 equals a stored one with the same block
        /// and position.
        /// </summary>
        public bool Equals(Channel other)
        {
            return other != null && this.blockID == other.blockID && this.Index == other.Index;
        }

        /// <summary>
        /// Builds the column layout with ID as the auto-increment primary key and the remaining
        /// columns in the order listed; later calls return the cached object, so changes here take
        /// effect only once per process.
        /// </summary>
        internal static TableStructure GetTableStructure()
        {
            if (tableStructure != null)
            {
                return tableStructure;
            }

            var tbl = new TableStructure { TableName = Table_Name };

            // Primary Key
            var colID = new ColumnStructure { ColumnName = CID.Name, ColumnType = CID.DBStructureType, IsAutoIncrement = true, IsIdentity = true, IsNullValue = false, IsPrimaryKey = true };
            // ID is added both to the primary key list and to the column dictionary, so it appears
            // in the table like the other columns.
            tbl.PrimaryKeyList.Add(colID);
            tbl.ColumnDic.Add(CID.Name, colID);

            // Columns built without isNullValue use the ColumnStructure default; those passed
            // isNullValue: true line up with the fields the readers treat as optional.
            tbl.ColumnDic.Add(CBlockID.Name, new ColumnStructure(CBlockID));
            tbl.ColumnDic.Add(CIndex.Name, new ColumnStructure(CIndex));

            tbl.ColumnDic.Add(COpticalMethod.Name, new ColumnStructure(COpticalMethod, isNullValue: true));
            tbl.ColumnDic.Add(CObjectiveLensID.Name, new ColumnStructure(CObjectiveLensID));
            tbl.ColumnDic.Add(CEmissionFilterID.Name, new ColumnStructure(CEmissionFilterID, isNullValue: true));
            tbl.ColumnDic.Add(CCameraID.Name, new ColumnStructure(CCameraID));
            tbl.ColumnDic.Add(CExposureTime.Name, new ColumnStructure(CExposureTime, isNullValue: true));
            tbl.ColumnDic.Add(CBinning.Name, new ColumnStructure(CBinning));
            tbl.ColumnDic.Add(CGain.Name, new ColumnStructure(CGain, isNullValue: true));

            tbl.ColumnDic.Add(CZScliceCount.Name, new ColumnStructure(CZScliceCount));
            tbl.ColumnDic.Add(CZStep.Name, new ColumnStructure(CZStep));
            tbl.ColumnDic.Add(CZRange.Name, new ColumnStructure(CZRange, isNullValue: true));
            tbl.ColumnDic.Add(CZBottomOffset.Name, new ColumnStructure(CZBottomOffset, isNullValue: true));

            tbl.ColumnDic.Add(CIsAutoContrast.Name, new ColumnStructure(CIsAutoContrast));
            tbl.ColumnDic.Add(CMinContrast.Name, new ColumnStructure(CMinContrast));
            tbl.ColumnDic.Add(CMaxContrast.Name, new ColumnStructure(CMaxContrast));
            tbl.ColumnDic.Add(CColor.Name, new ColumnStructure(CColor));
            tbl.ColumnDic.Add(COffsetValue.Name, new ColumnStructure(COffsetValue, isNullValue: true));
            tbl.ColumnDic.Add(CHasOriginalData.Name, new ColumnStructure(CHasOriginalData));
            tbl.ColumnDic.Add(CDescription.Name, new ColumnStructure(CDescription, isNullValue: true));

            // A non-unique index on BlockID, since many channels share one block.
            tbl.IndexList.Add(new IndexStructure("Index_Channel_BlockID", CBlockID.Name, isUnique: false));

            // Stored only after the structure is complete, so the cache never holds a partly built
            // table.
            tableStructure = tbl;

            return tbl;
        }

        /// <summary>
        /// A null table yields an empty list rather than null, so callers can iterate the result
        /// directly.
        /// </summary>
        internal static List<Channel> GetInstance(DataTable table)
        {
            var list = new List<Channel>();
            if (table == null)
            {
                return list;
            }

            foreach (DataRow row in table.Rows)
            {
                var instance = GetInstance(row);
                // The row overload returns null only for a null row, so this check skips nothing
                // for rows taken from a table.
                if (instance != null)
                {
                    list.Add(instance);
                }
            }
            return list;
        }

        /// <summary>
        /// Converts one row; returns null when the row is null.
        /// </summary>
        internal static Channel GetInstance(DataRow row)
        {
            if (row == null)
            {
                return null;
            }

            // Integer columns arrive boxed as long and must be unboxed to long before narrowing to
            // int, since a direct (int) unbox of a boxed long throws. Boolean columns are unboxed
            // as decimal and any value above zero means true, so a stored 1 gives true and 0 gives
            // false.
            var instance = new Channel
            {
                ID = (int)(long)row[CID.Name],
                BlockID = (int)(long)row[CBlockID.Name],
                Index = (int)(long)row[CIndex.Name],
                ObjectiveLensID = (int)(long)row[CObjectiveLensID.Name],
                CameraID = (int)(long)row[CCameraID.Name],
                Binning = (int)(long)row[CBinning.Name],
                ZScliceCount = (int)(long)row[CZScliceCount.Name],
                ZStep = (double)row[CZStep.Name],
                IsAutoContrast = (decimal)row[CIsAutoContrast.Name] > 0,
                MinContrast = (double)row[CMinContrast.Name],
                MaxContrast = (double)row[CMaxContrast.Name],
                Color=DatabaseAccessor.GetColor((string)row[CColor.Name]),
                OffsetValue = (double)row[COffsetValue.Name],
                HasOriginalData = (decimal)row[CHasOriginalData.Name] > 0
            };

            // Optional columns are assigned only when not DBNull; otherwise the property keeps its
            // default, which is null for the nullable ones and the enum's default value for
            // OpticalMethod.
            if ((row[COpticalMethod.Name] is System.DBNull) == false)
            {
                // Enum.Parse expects the name written by GetColumnValue, which stores
                // opticalMethod.ToString(); a name that is not a member of OpticalMethodType
                // throws.
                instance.OpticalMethod = (OpticalMethodType)Enum.Parse(typeof(OpticalMethodType), (string)row[COpticalMethod.Name]);
            }

            if ((row[CEmissionFilterID.Name] is System.DBNull) == false)
            {
                instance.EmissionFilterID = (int)(long)row[CEmissionFilterID.Name];
            }

            if ((row[CExposureTime.Name] is System.DBNull) == false)
            {
                instance.ExposureTime = (int)(long)row[CExposureTime.Name];
            }

            if ((row[CGain.Name] is System.DBNull) == false)
            {
                instance.Gain = (string)row[CGain.Name];
            }

            if ((row[CZRange.Name] is System.DBNull) == false)
            {
                instance.ZRange = (double)row[CZRange.Name];
            }

            if ((row[CZBottomOffset.Name] is System.DBNull) == false)
            {
                instance.ZBottomOffset = (double)row[CZBottomOffset.Name];
            }

            if ((row[COffsetValue.Name] is System.DBNull) == false)
            {
                instance.OffsetValue = (double)row[COffsetValue.Name];
            }

            if ((row[CDescription.Name] is System.DBNull) == false)
            {
                instance.Description = (string)row[CDescription.Name];
            }

            return instance;
        }

        /// <summary>
        /// Reads every remaining row from the reader; a null reader gives an empty list. Column
        /// positions come from the cached tableStructure, which this method does not create, so
        /// GetTableStructure must have run first.
        /// </summary>
        internal static List<Channel> GetInstance(DbDataReader reader)
        {
            var list = new List<Channel>();
            if (reader == null)
            {
                return list;
            }

            // The name-to-position map is built once, before the loop, and shared by every row.
            var columnToIndexDic = DatabaseAccessor.GetColumnToIndexDic(tableStructure, reader);
            while (reader.Read())
            {
                // A fresh array per row, sized by the number of mapped columns.
                var values = new object[columnToIndexDic.Count];
                // GetValues copies at most as many fields as the array holds, in reader column
                // order, which is why the map's positions index into it.
                reader.GetValues(values);
                var instance = GetInstance(values, columnToIndexDic);
                if (instance != null)
                {
                    list.Add(instance);
                }
            }
            return list;
        }

        /// <summary>
        /// Same conversion as the DataRow overload but over a positional array, with the map giving
        /// each column's index; a column name missing from the map throws KeyNotFoundException.
        /// </summary>
        internal static Channel GetInstance(object[] values, Dictionary<string, int> columnToIndexDic)
        {
            if (values == null)
            {
                return null;
            }

            var instance = new Channel
            {
                ID = (int)(long)values[columnToIndexDic[Channel.CID.Name]],
                BlockID = (int)(long)values[columnToIndexDic[Channel.CBlockID.Name]],
                Index = (int)(long)values[columnToIndexDic[Channel.CIndex.Name]],
                ObjectiveLensID = (int)(long)values[columnToIndexDic[Channel.CObjectiveLensID.Name]],
                CameraID = (int)(long)values[columnToIndexDic[Channel.CCameraID.Name]],
                Binning = (int)(long)values[columnToIndexDic[Channel.CBinning.Name]],
                ZScliceCount = (int)(long)values[columnToIndexDic[Channel.CZScliceCount.Name]],
                ZStep = (double)values[columnToIndexDic[Channel.CZStep.Name]],
                IsAutoContrast = (decimal)values[columnToIndexDic[CIsAutoContrast.Name]] > 0,
                MinContrast = (double)values[columnToIndexDic[CMinContrast.Name]],
                MaxContrast = (double)values[columnToIndexDic[CMaxContrast.Name]],
                Color = DatabaseAccessor.GetColor((string)values[columnToIndexDic[CColor.Name]]),
                OffsetValue = (double)values[columnToIndexDic[COffsetValue.Name]],
                HasOriginalData = (decimal)values[columnToIndexDic[CHasOriginalData.Name]] > 0
            };

            // Unlike the DataRow overload, each optional value is checked for plain null as well
            // as DBNull, since an array slot can hold either.
            var opMethod = values[columnToIndexDic[COpticalMethod.Name]];
            if ((opMethod is System.DBNull) == false && opMethod != null)
            {
                instance.OpticalMethod = (OpticalMethodType)Enum.Parse(typeof(OpticalMethodType), (string)opMethod);
            }

            var emsFilterId = values[columnToIndexDic[CEmissionFilterID.Name]];
            if ((emsFilterId is System.DBNull) == false && emsFilterId != null)
            {
                instance.EmissionFilterID = (int)(long)emsFilterId;
            }

            var expTime = values[columnToIndexDic[CExposureTime.Name]];
            if ((expTime is System.DBNull) == false && expTime != null)
            {
                instance.ExposureTime = (int)(long)expTime;
            }

            var gain = values[columnToIndexDic[CGain.Name]];
            if ((gain is System.DBNull) == false && gain != null)
            {
                instance.Gain = (string)gain;
            }

            var zRange = values[columnToIndexDic[CZRange.Name]];
            if ((zRange is System.DBNull) == false && zRange != null)
            {
                instance.ZRange = (double)zRange;
            }

            var zBtmOffset = values[columnToIndexDic[CZBottomOffset.Name]];
            if ((zBtmOffset is System.DBNull) == false && zBtmOffset != null)
            {
                instance.ZBottomOffset = (double)zBtmOffset;
            }

            var offsetTime = values[columnToIndexDic[COffsetValue.Name]];
            if ((offsetTime is System.DBNull) == false && offsetTime != null)
            {
                instance.OffsetValue = (double)offsetTime;
            }

            var desc = values[columnToIndexDic[CDescription.Name]];
            if ((desc is System.DBNull) == false && desc!=null)
            {
                instance.Description = (string)desc;
            }

            return instance;
        }

        /// <summary>
        /// Builds the column values for a write of this channel.
        /// </summary>
        internal List<IColumnValue> GetColumnValue()
        {
            var list = new List<IColumnValue>();

            // An ID of 0 or less marks a channel not yet stored, so ID is left out and the
            // auto-increment primary key can assign one.
            if (this.ID > 0)
            {
                list.Add(CID.ToColumnValue(this.id));
            }

            // Required columns are always included, in this fixed order, independent of the
            // schema's column order.
            list.Add(CBlockID.ToColumnValue(this.blockID));
            list.Add(CIndex.ToColumnValue(this.index));
            list.Add(CObjectiveLensID.ToColumnValue(this.objectiveLensID));
            list.Add(CCameraID.ToColumnValue(this.cameraID));
            list.Add(CBinning.ToColumnValue(this.binning));
            list.Add(CZScliceCount.ToColumnValue(this.zScliceCount));
            list.Add(CZStep.ToColumnValue(this.zStep));

            list.Add(CIsAutoContrast.ToColumnValue(this.isAutoContrast));
            list.Add(CMinContrast.ToColumnValue(this.minContrast));
            list.Add(CMaxContrast.ToColumnValue(this.maxContrast));
            // Color is stored as its string form, for example White as "#FFFFFFFF", and turned
            // back into a Color by DatabaseAccessor.GetColor when read.
            list.Add(CColor.ToColumnValue(this.color.ToString()));
            list.Add(COffsetValue.ToColumnValue(this.offsetValue));
            list.Add(CHasOriginalData.ToColumnValue(this.hasOriginalData));
            // The enum name written here is what Enum.Parse in GetInstance reads back.
            list.Add(COpticalMethod.ToColumnValue(this.opticalMethod.ToString()));

            // Optional fields are added only when they hold a value; a null field is left out of
            // the list rather than written as an explicit null.
            if (this.emissionFilterID.HasValue)
            {
                list.Add(CEmissionFilterID.ToColumnValue(this.emissionFilterID.Value));
            }

            if (this.exposureTime.HasValue)
            {
                list.Add(CExposureTime.ToColumnValue(this.exposureTime.Value));
            }

            if (this.gain != null)
            {
                list.Add(CGain.ToColumnValue(this.gain));
            }
            if(this.zRange.HasValue)
            {
                list.Add(CZRange.ToColumnValue(this.zRange));
            }
            if(this.zBottomOffset.HasValue)
            {
                list.Add(CZBottomOffset.ToColumnValue(this.zBottomOffset));
            }
            if(this.description != null)
            {
                list.Add(CDescription.ToColumnValue(this.description));
            }
            return list;
        }

        /// <summary>
        /// Lists every readable public instance property as "Name=value, " and ends with the full
        /// type name, giving a string such as "ID=3, BlockID=1, Index=0, …,
        /// Welbetor.LS.PFData.MetaData.Channel".
        /// </summary>
        public override string ToString()
        {

            var type = this.GetType();
            var str = new System.Text.StringBuilder();
            // Reflection includes the related-object properties too, so list properties print in
            // the form their own ToString produces.
            foreach (var prop in type.GetProperties(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance))
            {
                if (prop.CanRead)
                {
                    str.Append($"{prop.Name}={prop.GetValue(this)}, ");
                }
            }
            // The type name goes last, so the string never ends with a trailing separator.
            str.Append(type.FullName);

            return str.ToString();
        }
    }
}
