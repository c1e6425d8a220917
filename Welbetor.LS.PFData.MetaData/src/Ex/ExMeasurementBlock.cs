/*
 * Extends a measurement block with an extra database row (block ID, A and Z ranges, Z index
 * offset) and layers it over a base block. Most descriptive properties are forwarded to BaseBlock,
 * with fixed defaults when none is attached. The tile and registration flags change how field
 * counts and image positions are reported. The query methods find a plate well by row and column,
 * then this block's measurement well, and delegate image, tile and registration lookups to
 * ParentEx. GetTableStructure, the GetInstance overloads and GetColumnValue map the block to and
 * from its table, and equality and hashing rest on ID alone.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Reflection;
using System.Text;

using Welbetor.LS.Utility.SQLite;

using Welbetor.LS.PFData.MetaData.Common;
using Welbetor.LS.PFData.MetaData.Ex.CV7;

namespace Welbetor.LS.PFData.MetaData.Ex {

    public class ExMeasurementBlock : MeasurementBlock, IEquatable<ExMeasurementBlock> {

        internal static readonly ColumnDefine CID      = new ColumnDefine("ID",     typeof(Int32));
        internal static readonly ColumnDefine CAMin    = new ColumnDefine("AMin",   typeof(Int32));
        internal static readonly ColumnDefine CAMax    = new ColumnDefine("AMax",   typeof(Int32));
        internal static readonly ColumnDefine CZMin    = new ColumnDefine("ZMin",   typeof(Int32));
        internal static readonly ColumnDefine CZMax    = new ColumnDefine("ZMax",   typeof(Int32));
        internal static readonly ColumnDefine CBlockID = new ColumnDefine("BlockID", typeof(Int32));
        internal static readonly ColumnDefine CZIndexOffset = new ColumnDefine("ZIndexOffset", typeof(Int32));

        public const string Table_Name = "ExMeasurementBlock";

        private Int32                id = 0;
        private Int32                blockID = 0;
        private Int32                aMin = 0;
        private Int32                aMax = 0;
        private Int32                zMin = 0;
        private Int32                zMax = 0;
        private Int32                zIndexOffset = 0;
        /// <summary>
        /// ParentEx serves the extended queries, while baseBlock supplies the block's own metadata;
        /// each query method returns an empty result when ParentEx or the base block's Parent is
        /// missing.
        /// </summary>
        private ExMeasurementMetaData parentEx = null;
        private MeasurementBlock     baseBlock = null;

        /// <summary>
        /// Caches the measurement wells built by WellList; the cache is cleared when IsTile changes
        /// so the field counts are rebuilt for the new mode.
        /// </summary>
        private List<MeasurementWell> wellList = null;
        private bool isTile = false;
        private bool isTReg = false;

        public override Int32 ID {
            get { return id; }
            set { id = value; }
        }
        public Int32 BlockID {
            get { return blockID; }
            set { blockID = value; }
        }
        public override Int32 AMin {
            get { return aMin; }
            set { aMin = value; }
        }
        public override Int32 AMax {
            get { return aMax; }
            set { aMax = value; }
        }
        public override Int32 ZMin {
            get { return zMin; }
            set { zMin = value; }
        }
        public override Int32 ZMax {
            get { return zMax; }
            set { zMax = value; }
        }
        public Int32 ZIndexOffset {
            get { return zIndexOffset; }
            set { zIndexOffset = value; }
        }
        public ExMeasurementMetaData ParentEx {
            get { return parentEx; }
            set { parentEx = value; }
        }
        public MeasurementBlock BaseBlock {
            get { return baseBlock; }
            set { baseBlock = value; }
        }

        /// <summary>
        /// Without a base block, the forwarded properties fall back to fixed values: no name or
        /// description, a two-dimensional type, and 1 for the W, T and C ranges.
        /// </summary>
        public override string          Name                { get {
                if(null != baseBlock) return baseBlock.Name;
                return null;
            }
        }
        public override string          Description         { get {
                if(null != baseBlock) return baseBlock.Description;
                return null;
            }
        }
        public override MeasurementBlockType Type {
            get {
                if(null != baseBlock) return baseBlock.Type;
                return MeasurementBlockType.TwoD;
            }
        }
        public override Int32           WMin                { get {
                if(null != baseBlock) return baseBlock.WMin;
                return 1;
            }
        }
        public override Int32           WMax                { get {
                if(null != baseBlock) return baseBlock.WMax;
                return 1;
            }
        }
        /// <summary>
        /// In tile mode, or without a base block, the field range is this block's own A range; for
        /// example, with AMin 1, AMax 4 and IsTile true, FMin is 1 and FMax is 4 whatever the base
        /// block reports.
        /// </summary>
        public override Int32           FMin                { get { return (IsTile || null == baseBlock) ? AMin : baseBlock.FMin; } }
        public override Int32           FMax                { get { return (IsTile || null == baseBlock) ? AMax : baseBlock.FMax; } }
        public override Int32           TMin                { get { return null == baseBlock ? 1 : baseBlock.TMin; } }
        public override Int32           TMax                { get { return null == baseBlock ? 1 : baseBlock.TMax; } }
        public override Int32           CMin                { get { return null == baseBlock ? 1 : baseBlock.CMin; } }
        public override Int32           CMax                { get { return null == baseBlock ? 1 : baseBlock.CMax; } }
        public override Boolean IsHighSpeedLive {
            get {
                if(null != baseBlock) return baseBlock.IsHighSpeedLive;
                return false;
            }
        }
        /// <summary>
        /// Overlap is fixed at zero on both axes and never variable, regardless of the base block.
        /// </summary>
        public override Int32           OverlapPixelX       { get { return 0; } }
        public override Int32           OverlapPixelY       { get { return 0; } }
        public override Boolean IsVariableOverlapPixel {
            get {
                return false;
            }
        }
        public override Boolean IsSameField {
            get {
                if(null != baseBlock) return baseBlock.IsSameField;
                return true;
            }
        }
        /// <summary>
        /// Parent comes from the base block, so it is null whenever no base block is attached; the
        /// query methods depend on this, since a non-null Parent implies BaseBlock is set.
        /// </summary>
        public override MeasurementMetaData Parent {
            get {
                if(null != baseBlock) return baseBlock.Parent;
                return null;
            }
            internal set {
                if(null != baseBlock) baseBlock.Parent = value;
            }
        }

        /// <summary>
        /// Built on first read from the base block's parent and then cached. Each well's original
        /// FieldCount is saved in BaseFieldCount, and in tile mode FieldCount is replaced with
        /// AreaCount. Example: a well with 9 fields and 2 areas reports FieldCount 2 when tiled and
        /// 9 otherwise, with BaseFieldCount 9 either way. Returns null when no base block is
        /// attached.
        /// </summary>
        public override List<MeasurementWell> WellList {
            get {
                if(null != baseBlock && null == this.wellList) {
                    List<MeasurementWell> mewlList = baseBlock.Parent.GetMeasurementWellList(baseBlock.ID);

                    foreach(MeasurementWell item in mewlList) {
                        item.BaseFieldCount = item.FieldCount;
                        item.FieldCount = this.IsTile ? item.AreaCount : item.FieldCount;
                    }

                    this.wellList = mewlList;
                }

                return this.wellList;
            }
        }
        public override List<Channel> ChannelList {
            get {
                if(null != baseBlock) return baseBlock.ChannelList;
                return null;
            }
        }
        public override List<Timelaps> TimelapsList {
            get {
                if(null != baseBlock) return baseBlock.TimelapsList;
                return null;
            }
        }

        /// <summary>
        /// Both flags read false and ignore writes until a base block is attached. Changing IsTile
        /// drops the cached well list, so the next WellList read recomputes FieldCount for the new
        /// mode.
        /// </summary>
        public override Boolean IsTile {
            get {
                return (null != baseBlock) && this.isTile;
            }
            set {
                if(null != baseBlock && this.isTile != value) {
                    this.isTile = value;

                    this.wellList = null;
                }
            }
        }

        public override Boolean IsTReg {
            get {
                return (null != baseBlock) && this.isTReg;
            }
            set {
                if(null != baseBlock && this.isTReg != value) {
                    this.isTReg = value;
                }
            }
        }

        /// <summary>
        /// The shorter overloads default isReg to false and z to null, and all of them end in the
        /// eight-argument form.
        /// </summary>
        public List<TileImageInfo> GetTileImageInfoList(Int32 paramKey, Int32 col, Int32 row, Int32? area, Int32? time, Int32? ch) {
            return this.GetTileImageInfoList(paramKey, col, row, area, time, ch, false);
        }

        public List<TileImageInfo> GetTileImageInfoList(Int32 paramKey, Int32 col, Int32 row, Int32? area, Int32? time, Int32? ch, Boolean isReg) {
            return this.GetTileImageInfoList(paramKey, col, row, area, time, null, ch, isReg);
        }

        /// <summary>
        /// Finds the plate well at the given row and column, then this block's measurement well for
        /// it. SingleOrDefault throws if either lookup matches more than one item, and any miss
        /// returns an empty list. With isReg set, the tile results pass through ChangeOffset, which
        /// keeps only images that have a registration record.
        /// </summary>
        public List<TileImageInfo> GetTileImageInfoList(Int32 paramKey, Int32 col, Int32 row, Int32? area, Int32? time, Int32? z, Int32? ch, Boolean isReg) {
            if(null == this.Parent || null == this.parentEx) {
                return new List<TileImageInfo>();
            }

            Well well = this.Parent.SampleContainer.WellList.SingleOrDefault(item => item.Row == row && item.Column == col);
            if(null == well) {
                return new List<TileImageInfo>();
            }

            MeasurementWell mewl = this.WellList.SingleOrDefault(item => item.WellID == well.ID);
            if(null == mewl) {
                return new List<TileImageInfo>();
            }

            List<TileImageInfo> list = this.parentEx.GetTileImageInfoList(paramKey, this.ID, mewl.WellID, area, time, z, ch);
            if(!isReg) {
                return list;
            } else {
                return this.ChangeOffset(list, true);
            }
        }

        /// <summary>
        /// Wraps the single tile ID in a list and calls the list form, which passes the IDs, Z and
        /// projection straight to ParentEx.
        /// </summary>
        public List<TileLocation> GetTileLocationList(Int64 tileID, Int32? z, string projection) {
            if(null == this.Parent || null == this.parentEx) {
                return new List<TileLocation>();
            }
            List<Int64> tileIDList = new List<Int64>();
            tileIDList.Add(tileID);
            return this.GetTileLocationList(tileIDList, z, projection);
        }

        public List<TileLocation> GetTileLocationList(List<Int64> tileIDList, Int32? z, string projection) {
            if(null == this.Parent || null == this.parentEx) {
                return new List<TileLocation>();
            }
            return this.parentEx.GetTileLocationList(tileIDList, z, projection);
        }

        /// <summary>
        /// With paramKey, images come from ParentEx tile data for this block and well; without it,
        /// they come from the base block's own image list with projection not specified. Either way
        /// the list goes through ChangeOffset, with the tile flag set by whether paramKey was
        /// given, so images that lack a registration record are dropped.
        /// </summary>
        public List<ImageInfo> GetCorrectionImageInfoList(Int32 col, Int32 row, Int32? field, Int32? time, Int32? z, Int32? ch, Int32? paramKey) {
            if(null == this.Parent || null == this.parentEx) {
                return new List<ImageInfo>();
            }

            Well well = this.Parent.SampleContainer.WellList.SingleOrDefault(item => item.Row == row && item.Column == col);
            if(null == well) {
                return new List<ImageInfo>();
            }

            MeasurementWell mewl = this.WellList.SingleOrDefault(item => item.WellID == well.ID);
            if(null == mewl) {
                return new List<ImageInfo>();
            }

            List<ImageInfo> list =
                paramKey.HasValue ?
                new List<ImageInfo>(this.parentEx.GetTileImageInfoList(paramKey.Value, this.ID, mewl.WellID, field, time, z, ch)) :
                this.BaseBlock.GetImageFileList(col, row, null, field, time, z, ch, MeasurementMetaData.Projection_NotSpecified);

            // An empty list skips the registration query.
            if(list.Count <= 0) return list;

            return this.ChangeOffset(list, paramKey.HasValue) ;
        }

        public List<ImageRegistration> GetImageRegistrationList(List<Int32> imageID, bool isTile) {
            // An empty ID list returns at once without querying ParentEx.
            if(null == this.Parent || null == this.parentEx || imageID.Count == 0) {
                return new List<ImageRegistration>();
            }

            return this.parentEx.GetImageRegistrationList(imageID, isTile);
        }

        public Dictionary<Int32, ImageRegistration> GetImageRegistrationDic(List<Int32> imageID , bool isTile) {
            if(null == this.Parent ||
                null == this.parentEx ||
                imageID.Count == 0) {
                return new Dictionary<Int32, ImageRegistration>();
            }

            return this.parentEx.GetImageRegistrationDic(imageID, isTile);
        }

        /// <summary>
        /// Looks up the image named by each tile location's ImageKey through the parent and indexes
        /// the results by image ID; Dictionary.Add throws if two returned images share an ID.
        /// </summary>
        public Dictionary<Int32, ImageInfo> GetImageInfoDic(List<TileLocation> list) {
            if(null == this.Parent || null == this.parentEx) {
                return new Dictionary<Int32, ImageInfo>();
            }

            List<Int32> imageKeyList = new List<Int32>();

            foreach(var item in list) {
                imageKeyList.Add(item.ImageKey);
            }

            List<ImageInfo> imageList = this.Parent.GetImageFileListInSubItem(imageKeyList);

            Dictionary<Int32, ImageInfo> imageInfoDic = new Dictionary<Int32, ImageInfo>();
            foreach(var item in imageList) {
                imageInfoDic.Add(item.ID, item);
            }

            return imageInfoDic;
        }

        /// <summary>
        /// Applies time registration to each image: its ROI is reset from the registration's
        /// offsets and size, and its centre is shifted, so an image at X 100 with CenterXOffsetTReg
        /// -3 ends at X 97. The returned items are the same objects, changed in place. Images with
        /// no registration entry are disposed and left out, so they must not be used after the
        /// call.
        /// </summary>
        private List<T> ChangeOffset<T>(List<T> imageList, Boolean isTile) where T : ImageInfo {
            var imageKeyList = imageList.Select(i => i.ID).ToList();

            var imageRegistrationDic = this.GetImageRegistrationDic(imageKeyList, isTile);

            // Capacity is set to the registration count, which is the most images that can be
            // kept.
            List<T> retList = new List<T>(imageRegistrationDic.Count);

            foreach(T i in imageList) {
                T retI = i;
                ImageRegistration imageRegi;
                if(imageRegistrationDic.TryGetValue(retI.ID, out imageRegi)) {
                    retI.ChangeROI(imageRegi.XOffsetTReg, imageRegi.YOffsetTReg, imageRegi.PixelWidthTReg, imageRegi.PixelHeightTReg);
                    retI.X += imageRegi.CenterXOffsetTReg;
                    retI.Y += imageRegi.CenterYOffsetTReg;

                    retList.Add(retI);
                } else {
                    retI.Dispose();
                }
            }

            return retList;
        }

        internal static TableStructure tableStructure;
        /// <summary>
        /// Built once and cached in the static field; ID is the auto-incrementing primary key, and
        /// the other six columns come from their definitions.
        /// </summary>
        internal static TableStructure GetTableStructure() {
            if(null != tableStructure) return tableStructure;

            TableStructure tStructure = new TableStructure();
            tStructure.TableName = Table_Name;

            ColumnStructure colnID = new ColumnStructure();
            colnID.ColumnName = CID.Name;
            colnID.ColumnType = CID.DBStructureType;
            colnID.IsPrimaryKey = true;
            colnID.IsAutoIncrement = true;
            colnID.IsIdentity = true;
            colnID.IsNullValue = false;
            tStructure.PrimaryKeyList.Add(colnID);

            tStructure.ColumnDic.Add(CID.Name, colnID);
            tStructure.ColumnDic.Add(CBlockID.Name, new ColumnStructure(CBlockID));
            tStructure.ColumnDic.Add(CAMin.Name, new ColumnStructure(CAMin));
            tStructure.ColumnDic.Add(CAMax.Name, new ColumnStructure(CAMax));
            tStructure.ColumnDic.Add(CZMin.Name, new ColumnStructure(CZMin));
            tStructure.ColumnDic.Add(CZMax.Name, new ColumnStructure(CZMax));
            tStructure.ColumnDic.Add(CZIndexOffset.Name, new ColumnStructure(CZIndexOffset));

            tableStructure = tStructure;

            return tStructure;
        }

        internal static List<ExMeasurementBlock> GetInstance(DataTable table) {
            List<ExMeasurementBlock> list = new List<ExMeasurementBlock>();

            if(null == table) {
                return list;
            }

            foreach(DataRow row in table.Rows) {
                ExMeasurementBlock inst = GetInstance(row);
                if(null != inst) list.Add(inst);
            }

            return list;
        }

        internal static ExMeasurementBlock GetInstance(DataRow row) {
            if(null == row) {
                return null;
            }

            // The row's integers arrive as boxed Int64, so each value is unboxed as Int64 before
            // narrowing; unboxing straight to Int32 would throw InvalidCastException.
            return new ExMeasurementBlock() {
                ID          = (Int32)(Int64)row[CID.Name],
                BlockID     = (Int32)(Int64)row[CBlockID.Name],
                AMin        = (Int32)(Int64)row[CAMin.Name],
                AMax        = (Int32)(Int64)row[CAMax.Name],
                ZMin        = (Int32)(Int64)row[CZMin.Name],
                ZMax        = (Int32)(Int64)row[CZMax.Name],
                ZIndexOffset= (Int32)(Int64)row[CZIndexOffset.Name]
            };
        }

        /// <summary>
        /// Maps column names to reader positions using the cached tableStructure field, so
        /// GetTableStructure must have run first. Each row's values are copied into a fresh array
        /// sized to that map.
        /// </summary>
        internal static List<ExMeasurementBlock> GetInstance(DbDataReader reader) {
            List<ExMeasurementBlock> list = new List<ExMeasurementBlock>();

            if(null == reader) {
                return list;
            }

            var columnDic = DatabaseAccessor.GetColumnToIndexDic(tableStructure, reader);

            while(reader.Read()) {
                Object[] values = new Object[columnDic.Count];
                reader.GetValues(values);
                ExMeasurementBlock inst = GetInstance(values, columnDic);
                if(null != inst) list.Add(inst);
            }

            return list;
        }

        /// <summary>
        /// Uses the same conversion as the DataRow form, with each column found through the
        /// name-to-index map; a column missing from the map throws KeyNotFoundException.
        /// </summary>
        internal static ExMeasurementBlock GetInstance(Object[] values, Dictionary<String, Int32> columnToIndexDic) {
            if(null == values) {
                return null;
            }

            return new ExMeasurementBlock() {
                ID          = (Int32)(Int64)values[columnToIndexDic[CID.Name]],
                BlockID     = (Int32)(Int64)values[columnToIndexDic[CBlockID.Name]],
                AMin        = (Int32)(Int64)values[columnToIndexDic[CAMin.Name]],
                AMax        = (Int32)(Int64)values[columnToIndexDic[CAMax.Name]],
                ZMin        = (Int32)(Int64)values[columnToIndexDic[CZMin.Name]],
                ZMax        = (Int32)(Int64)values[columnToIndexDic[CZMax.Name]],
                ZIndexOffset= (Int32)(Int64)values[columnToIndexDic[CZIndexOffset.Name]]
            };
        }

        /// <summary>
        /// The ID column is written only when ID is positive, so a new block with ID 0 leaves the
        /// key for the database to assign.
        /// </summary>
        internal List<IColumnValue> GetColumnValue() {
            List<IColumnValue> list = new List<IColumnValue>();

            if(this.ID > 0) {
                list.Add(CID.ToColumnValue(this.id));
            }

            list.Add(CBlockID.ToColumnValue(this.blockID));
            list.Add(CAMin.ToColumnValue(this.aMin));
            list.Add(CAMax.ToColumnValue(this.aMax));
            list.Add(CZMin.ToColumnValue(this.zMin));
            list.Add(CZMax.ToColumnValue(this.zMax));
            list.Add(CZIndexOffset.ToColumnValue(this.zIndexOffset));

            return list;
        }

        /// <summary>
        /// Lists every public readable property as name=value, followed by the type name; reading
        /// WellList here can trigger its lazy load.
        /// </summary>
        public override String ToString() {
            Type type = GetType();
            StringBuilder sb = new StringBuilder();
            var props = type.GetProperties(BindingFlags.Public | BindingFlags.Instance);
            foreach(var p in props) {
                if(p.CanRead) {
                    sb.Append(p.Name + "=" + p.GetValue(this) + ", ");
                }
            }
            sb.Append(type.FullName);
            return sb.ToString();
        }

        ~ExMeasurementBlock() {
            ParentEx = null;
            this.baseBlock = null;
        }

        /// <summary>
        /// Equality and hashing use ID only, so two blocks with the same ID are equal even if their
        /// other values differ.
        /// </summary>
        public bool Equals(ExMeasurementBlock other) {
           return this.id == other.id;
        }

        public override int GetHashCode() {
            return this.ID.GetHashCode() ;
        }

        public override bool Equals(Object obj) {
            return obj is ExMeasurementBlock && Equals((ExMeasurementBlock)obj);
        }
    }
}
