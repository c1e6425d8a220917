/*
 * Opens a measurement metadata SQLite file and exposes its tables as typed objects. Run-level
 * records are loaded on first property access and then cached, while focus values, logs, images,
 * channels and other files are queried fresh on each call. Open checks the file, connects the
 * single DatabaseAccessor and derives BaseDirectory, the folder that stored relative file paths
 * are resolved against. Every query runs under one shared lock object, selects through the
 * accessor, converts the DataTable with the row type's GetInstance or GetInstanceDic factory,
 * disposes the table, and throws a plain Exception when the select fails or conversion yields
 * null.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using Welbetor.LS.PFData.Common;
using Welbetor.LS.Utility.SQLite;

namespace Welbetor.LS.PFData.MetaData
{
    /// <summary>
    /// Owns one database connection: obtain instances through Open and dispose them when done,
    /// which releases the accessor and clears the Parent link on every block handed out by
    /// MeasurementBlockList.
    /// </summary>
    public class MeasurementMetaData: IDisposable
    {
        /// <summary>
        /// 画像投影種別：指定なし
        /// </summary>
        public const string Projection_NotSpecified = "NotSpecified";

        #region Constructor

        /// <summary>
        /// The order matters: the connection must be checked before UpdateBaseDirectory, because
        /// that reads MetaDBInfo through the accessor to learn how many folders to climb. A missing
        /// file or a failed connection throws a plain Exception instead of returning an instance.
        /// </summary>
        public static MeasurementMetaData Open(string path)
        {
            //file存在チェック
            if (!File.Exists(path))
                throw new Exception("File not found.");

            //Instance生成
            MeasurementMetaData db = new MeasurementMetaData();
            // A false result aborts here, before any table is read.
            if (!db.accessor.CheckConnect(path))
                throw new Exception("Open database error.");

            // Reading MetaDBInfo at this point means a database lacking a readable MetaDBInfo
            // table fails inside Open rather than on first use.
            db.UpdateBaseDirectory();

            return db;
        }
        /// <summary>
        /// The single accessor every query goes through. It is created with the object and set to
        /// null by Dispose, after which Path returns null and any method that reaches the accessor
        /// throws on the null reference.
        /// </summary>
        private DatabaseAccessor accessor = new DatabaseAccessor();
        private string baseDirectory;
        /// <summary>
        /// This field and the four below are caches filled by their properties on first read. Null
        /// means not loaded yet; nothing in the class resets them, so once set they are kept for
        /// the life of the object, even after Dispose.
        /// </summary>
        private MetaDBInfo dbInfo;
        private MeasurementInfo measurementInfo;
        private SampleContainer sampleContainer;
        private List<SourceContainer> sourceContainerList;
        private List<MeasurementBlock> measurementBlockList;
        /// <summary>
        /// Lock shared by every method that touches the accessor, so concurrent callers on one
        /// instance run their select-and-convert steps one at a time.
        /// </summary>
        private object lockObjeDB = new object();

        #endregion

        #region プロパティ

        /// <summary>
        /// DBファイルのフルパス
        /// </summary>
        public string Path
        {
            get
            {
                // After Dispose the accessor is null, so the path reads as null instead of
                // throwing.
                if (accessor == null)
                    return null;

                return accessor.DatabasePath;
            }
        }

        /// <summary>
        /// 計測器収集データのルートフォルダ
        /// </summary>
        public string BaseDirectory
        {
            get
            {
                // Set once, during Open; it stays null only if UpdateBaseDirectory found no
                // accessor.
                return baseDirectory;
            }
        }

        /// <summary>
        /// DBInformation
        /// </summary>
        public MetaDBInfo DBInfo
        {
            get
            {
                // The null check sits outside lockObjeDB; only the select inside GetMetaDBInfo
                // takes the lock.
                if (dbInfo == null)
                {
                    dbInfo = GetMetaDBInfo();
                }
                return dbInfo;
            }
        }

        /// <summary>
        /// 計測情報
        /// </summary>
        public MeasurementInfo MeasurementInfo
        {
            get
            {
                if (measurementInfo == null)
                {
                    measurementInfo = GetMeasurementInfo();
                }
                return measurementInfo;
            }
        }


        /// <summary>
        /// サンプルコンテナ
        /// </summary>
        public SampleContainer SampleContainer
        {
            get
            {
                if (sampleContainer == null)
                {
                    sampleContainer = GetSampleContainer();
                    // Hands the container a delegate to this object's GetWellList, so the Well
                    // table is read through this connection and under the same lock as every other
                    // query.
                    sampleContainer.GetWellListFunc = GetWellList;
                }
                return sampleContainer;
            }
        }


        /// <summary>
        /// 試薬コンテナリスト
        /// </summary>
        public List<SourceContainer> SourceContainerList
        {
            get
            {
                // Filled from GetSourceContainerList; later reads return the same list instance.
                if (sourceContainerList == null)
                    sourceContainerList = GetSourceContainerList();

                return sourceContainerList;
            }
        }

        
        /// <summary>
        /// 計測ブロックリスト
        /// </summary>
        public List<MeasurementBlock> MeasurementBlockList
        {
            get
            {
                if (measurementBlockList == null)
                {
                    measurementBlockList = GetMeasurementBlockList();
                    // Each block gets a back reference to this object; Dispose sets it back to
                    // null.
                    foreach (var blockItem in measurementBlockList)
                        blockItem.Parent = this;
                }
                return measurementBlockList;
            }
        }
        #endregion
        #region 公開メソッド

        /// <summary>
        /// SQL内ImageSize テーブルから、ImageSizeを取得する。
        /// </summary>
        /// <returns></returns>
        public Dictionary<int, ImageSize> GetImageSizeDic()
        {
            Dictionary<int, ImageSize> result = null;

            lock (this.lockObjeDB)
            {
                DataTable dt = null;
                // Selects every column the ImageSize row type declares, from all rows, with no
                // where clause or grouping; the private overload further down limits this to given
                // IDs.
                bool ret = this.accessor.Select("ImageSize", out dt,
                    ImageSize.GetTableStructure().ColumnDic.Keys.ToList(), null, null);

                if (ret)
                {
                    result = ImageSize.GetInstanceDic(dt);
                    dt.Dispose();
                }
                // A failed select and a null result from the factory both raise this same
                // exception; the same check closes every list and object query below.
                if ((ret == false) || (result == null))
                    throw new Exception("ImageSize table select error.");
            }
            return result;
        }

        /// <summary>
        /// その他ファイルの取得件数
        /// </summary>
        /// <param name="filter"></param>
        /// <param name="extensionFilter">拡張子フィルタ</param>
        /// <returns></returns>
        public int GetOtherFileCount(string filter, string extensionFilter)
        {
            int result = 0;

            lock (this.lockObjeDB)
            {
                List<IColumnValue> conditionList = GetOherFileCondition(filter, extensionFilter);

                DataTable dt = null;
                // Counts rows with COUNT over the ID column, using the optional Like conditions
                // joined by AND.
                var ret = this.accessor.Select("OtherFile", out dt,
                    string.Format("COUNT([{0}])", OtherFileInfo.CID.Name),
                    this.accessor.CreateSelectWhere(conditionList, BasicSQLite.ColumnConnectionEnum.AND),
                    null);
                
                if (ret)
                {
                    // The count is the only cell of the first row. It is unboxed as long first
                    // because a boxed value can only be unboxed to its exact type, then narrowed
                    // to int.
                    result = (int)(long)dt.Rows[0][0];
                    dt.Dispose();
                }
                // Only a failed select throws here, since there is no converted object to check.
                if ((ret == false))
                    throw new Exception("OtherFile table select error.");
            }
            return result;
        }

        /// <summary>
        /// その他ファイルのリスト取得
        /// </summary>
        /// <param name="filter"></param>
        /// <param name="extensionFilter">拡張子フィルタ</param>
        /// <returns></returns>
        public List<OtherFileInfo> GetOtherFileList(string filter, string extensionFilter)
        {
            // Uses the same condition builder as GetOtherFileCount, so for equal arguments the
            // list length matches that count.
            var result = GetOtherFileList_Main(filter, extensionFilter);
            //otherFileパス変換
            foreach (var item in result)
                item.FullPath = System.IO.Path.Combine(this.BaseDirectory, item.Path);
            return result;
        }
        private List<OtherFileInfo> GetOtherFileList_Main(string filter, string extensionFilter)
        {
            List<OtherFileInfo> result = null;

            lock (this.lockObjeDB)
            {
                List<IColumnValue> conditionList = GetOherFileCondition(filter, extensionFilter);


                DataTable dt = null;
                bool ret = this.accessor.Select("OtherFile", out dt,
                    OtherFileInfo.GetTableStructure().ColumnDic.Keys.ToList(),
                    this.accessor.CreateSelectWhere(conditionList, BasicSQLite.ColumnConnectionEnum.AND),
                    null);
                if (ret)
                {
                    result = OtherFileInfo.GetInstance(dt);
                    dt.Dispose();
                }
                if ((ret == false) || (result == null))
                    throw new Exception("OtherFile table select error.");
            }
            return result;
        }
        /// <summary>
        /// Each non-null argument adds a Like condition, on the path column and the extension
        /// column respectively; a null argument adds no condition. The strings are passed unchanged
        /// as the Like operand.
        /// </summary>
        private List<IColumnValue> GetOherFileCondition(string filter, string extensionFilter)
        {
            List<IColumnValue> conditionList = new List<IColumnValue>();
            if (filter != null)
                conditionList.Add(new SelectColumnValue(OtherFileInfo.CPath.Name, (object)filter, filter.GetType(), SelectColumnValue.ConditionEnum.Like));
            if (extensionFilter != null)
                conditionList.Add(new SelectColumnValue(OtherFileInfo.CExtension.Name, (object)extensionFilter, extensionFilter.GetType(), SelectColumnValue.ConditionEnum.Like));
            return conditionList;
        }

        /// <summary>
        /// ハードフォーカスのリスト取得（検索条件：ウェル列番号、ウェル行番号）
        /// </summary>
        /// <param name="col">ウェル列番号</param>
        /// <param name="row">ウェル行番号</param>
        /// <returns></returns>
        public List<FocusValue> GetLaserFocusList(int? col, int? row)
        {
            // Delegates with focus type 0; GetSoftFocusList passes 1, and the two methods differ
            // only in that value.
            return GetFocusList(0, col, row);
        }

        /// <summary>
        /// ソフトフォーカスのリスト取得（検索条件：ウェル列番号、ウェル行番号）
        /// </summary>
        /// <param name="col">ウェル列番号</param>
        /// <param name="row">ウェル行番号</param>
        /// <returns></returns>
        public List<FocusValue> GetSoftFocusList(int? col, int? row)
        {
            return GetFocusList(1, col, row);
        }
        private List<FocusValue> GetFocusList(int? type, int? col, int? row)
        {
            List<int> wellIDList = null;
            // Well IDs are collected only when a column or row is given. With both null the list
            // stays null and no well condition is added, so focus values for all wells are
            // returned. Example: col 3 with row null picks the IDs of every well in column 3,
            // whatever its row.
            if ((row != null) || (col != null))
                wellIDList = (from well in this.SampleContainer.WellList
                    where (col == null || well.Column == col.Value)
                          && (row == null || well.Row == row.Value)
                    select well.ID).ToList();

            // wellIDList may be null (no well filter) or empty (the position matched no well);
            // both reach the condition builder unchanged.
            var result = GetFocusList_Main(type, wellIDList);

            foreach (var item in result)
                item.Well = this.SampleContainer.WellDic[item.WellID];

            return result;
        }

        private List<FocusValue> GetFocusList_Main(int? type, List<int> wellIDList)
        {
            List<FocusValue> result = null;

            lock (this.lockObjeDB)
            {
                List<IColumnValue> conditionList = GetFocusValueCondition(type, wellIDList);


                DataTable dt = null;
                bool ret = this.accessor.Select("FocusValue", out dt,
                    FocusValue.GetTableStructure().ColumnDic.Keys.ToList(),
                    this.accessor.CreateSelectWhere(conditionList, BasicSQLite.ColumnConnectionEnum.AND),
                    null);
                if (ret)
                {
                    result = FocusValue.GetInstance(dt);
                    dt.Dispose();
                }
                if ((ret == false) || (result == null))
                    throw new Exception("FocusValue table select error.");
            }
            return result;
        }

        /// <summary>
        /// A non-null type adds a condition on the focus type column; a non-null wellIDList, even
        /// an empty one, adds an IN condition on WellID.
        /// </summary>
        private List<IColumnValue> GetFocusValueCondition(int? type, List<int> wellIDList)
        {
            List<IColumnValue> conditionList = new List<IColumnValue>();
            if (type != null)
                conditionList.Add(FocusValue.CType.ToColumnValue(type.Value));
            if (wellIDList != null)
                conditionList.Add(new SelectColumnValue(FocusValue.CWellID.Name, wellIDList, wellIDList.GetType(),
                    SelectColumnValue.ConditionEnum.IN));
            return conditionList;
        }

        /// <summary>
        /// 計測ログリスト取得（検索条件：ウェル列番号、ウェル行番号）
        /// </summary>
        /// <param name="type">検索ログ種別</param>
        /// <param name="col">ウェル列番号</param>
        /// <param name="row">ウェル行番号</param>
        /// <returns></returns>
        public List<MeasurementLog> GetMeasurementLogList(string type = null, int? col = null, int? row = null)
        {
            List<int> wellIDList = null;

            if ((row != null) || (col != null))
            {
                // Column 0 together with row 0 is taken as well ID 0 itself rather than a
                // position, so logs stored with WellID 0 are selected without consulting the well
                // list. Only both zero triggers this: col 0 with row null goes to the position
                // filter, which matches wells whose Column is 0.
                if ((col == 0) && (row == 0))
                    wellIDList = new List<int>() { 0 };
                else
                    wellIDList = (from well in this.SampleContainer.WellList
                                  where (col == null || well.Column == col.Value)
                        && (row == null || well.Row == row.Value)
                        select well.ID).ToList();
            }

            var result = GetMeasurementLogList_Main(type, wellIDList);

            foreach (var item in result)
                item.Well = item.WellID == null ? null : this.SampleContainer.WellDic[item.WellID.Value];

            return result;
        }

        private List<MeasurementLog> GetMeasurementLogList_Main(string type, List<int> wellIDList)
        {
            List<MeasurementLog> result = null;

            lock (this.lockObjeDB)
            {
                List<IColumnValue> conditionList = GetMeasurementLogCondition(type, wellIDList);

                DataTable dt = null;
                bool ret = this.accessor.Select("MeasurementLog", out dt,
                    MeasurementLog.GetTableStructure().ColumnDic.Keys.ToList(),
                    this.accessor.CreateSelectWhere(conditionList, BasicSQLite.ColumnConnectionEnum.AND),
                    null);
                if (ret)
                {
                    result = MeasurementLog.GetInstance(dt);
                    dt.Dispose();
                }
                if ((ret == false) || (result == null))
                    throw new Exception("MeasurementLog table select error.");
            }
            return result;
        }

        private List<IColumnValue> GetMeasurementLogCondition(string type, List<int> wellIDList)
        {
            List<IColumnValue> conditionList = new List<IColumnValue>();
            // A null type means no type condition, so logs of every type are returned.
            if (type != null)
                conditionList.Add(MeasurementLog.CType.ToColumnValue(type));
            if (wellIDList != null)
                conditionList.Add(new SelectColumnValue(MeasurementLog.CWellID.Name, wellIDList, wellIDList.GetType(),
                    SelectColumnValue.ConditionEnum.IN));
            return conditionList;
        }

        /// <summary>
        /// 画像の総件数を取得する。
        /// </summary>
        /// <returns></returns>
        public int GetImageTotalCount()
        {
            int result = 0;

            lock (this.lockObjeDB)
            {
                DataTable dt = null;
                // Counts every image, with no where clause, unlike GetImageCount, which narrows by
                // block, well and the optional indices.
                var ret = this.accessor.Select("Image", out dt,
                    string.Format("COUNT([{0}])", ImageInfo.CID.Name),
                    null,
                    null);
                if (ret)
                {
                    result = (int)(long)dt.Rows[0][0];
                    dt.Dispose();
                }
                if ((ret == false))
                    throw new Exception("Image table select error.");
            }
            return result;
        }

        #endregion

        #region privateメソッド

        /// <summary>
        /// Meta DB Information取得
        /// </summary>
        /// <returns></returns>
        private MetaDBInfo GetMetaDBInfo()
        {
            MetaDBInfo result = null;
            lock (this.lockObjeDB)
            {
                DataTable dt = null;
                // Uses the accessor's short Select overload with just the table name; GetInstance
                // builds one MetaDBInfo from the returned table.
                var ret = this.accessor.Select("MetaDBInfo", out dt);
                if (ret)
                {
                    result = MetaDBInfo.GetInstance(dt);
                    dt.Dispose();
                }
                if ((ret == false) || (result == null))
                    throw new Exception("MetaDBInfo table select error.");
            }
            return result;
        }

        /// <summary>
        /// MeasurementInfo取得
        /// </summary>
        /// <returns></returns>
        private MeasurementInfo GetMeasurementInfo()
        {
            MeasurementInfo result = null;
            lock (this.lockObjeDB)
            {
                DataTable dt = null;
                var ret = this.accessor.Select("MeasurementInfo", out dt);
                if (ret)
                {
                    result = global::Welbetor.LS.PFData.MetaData.MeasurementInfo.GetInstance(dt);
                    dt.Dispose();
                }
                if ((ret == false) || (result == null))
                    throw new Exception("MeasurementInfo table select error.");
            }
            return result;
        }

        /// <summary>
        /// ベースディレクトリ取得
        /// </summary>
        /// <returns></returns>
        private void UpdateBaseDirectory()
        {
            // Runs once: returns if the directory is already set or the object has been disposed.
            if (this.BaseDirectory != null)
                return;
            if (this.accessor == null)
                return;

            //計測器収集データのルートフォルダ
            int upperCount = this.DBInfo.BaseFolderUpperCount;

            // Climbs BaseFolderUpperCount parents from the folder holding the database file.
            // Example: a database at D:\runs\r1\meta\m.db with a count of 2 starts at
            // D:\runs\r1\meta and ends at D:\runs. A count of 0 or less leaves the database folder
            // itself; a count past the drive root makes Parent null, and the next Parent or
            // FullName access throws NullReferenceException.
            var targetDirectory = new DirectoryInfo(System.IO.Path.GetDirectoryName(this.accessor.DatabasePath));
            for (int i = 0; i < upperCount; i++)
                targetDirectory = targetDirectory.Parent;
            this.baseDirectory = targetDirectory.FullName;
        }

        /// <summary>
        /// SampleContainer取得
        /// </summary>
        /// <returns></returns>
        private SampleContainer GetSampleContainer()
        {
            SampleContainer result = null;
            lock (this.lockObjeDB)
            {
                DataTable dt = null;
                // Reads the whole SampleContainer table with the short Select overload.
                var ret = this.accessor.Select("SampleContainer", out dt);
                if (ret)
                {
                    result = global::Welbetor.LS.PFData.MetaData.SampleContainer.GetInstance(dt);
                    dt.Dispose();
                }
                if ((ret == false) || (result == null))
                    throw new Exception("SampleContainer table select error.");
            }
            return result;
        }

        /// <summary>
        /// WellList取得
        /// </summary>
        /// <returns></returns>
        private List<Well> GetWellList()
        {
            List<Well> result = null;

            lock (this.lockObjeDB)
            {
                DataTable dt = null;
                // Within this class it is called only through the delegate given to
                // SampleContainer, and it takes the same lock as the other queries.
                bool ret = this.accessor.Select("Well", out dt,
                     Well.GetTableStructure().ColumnDic.Keys.ToList(), null, null);

                if (ret)
                {
                    result = Well.GetInstance(dt);
                    dt.Dispose();
                }
                if ((ret == false) || (result == null))
                    throw new Exception("Well table select error.");
            }
            return result;
        }


        /// <summary>
        /// 計測ブロックリストを取得する。
        /// </summary>
        /// <returns>計測ブロックリスト</returns>
        private List<MeasurementBlock> GetMeasurementBlockList()
        {
            List<MeasurementBlock> result = null;

            lock (this.lockObjeDB)
            {
                DataTable dt = null;
                var groupByColumnList = new List<string>() { MeasurementBlock.CID.Name };
                // Selects every column with "*" rather than the row type's column list, and passes
                // the block ID as the grouping column, which the existing comment describes as
                // grouping by ID.
                bool ret = this.accessor.Select("MeasurementBlock", out dt,
                    "*",
                    null /*条件式*/, groupByColumnList); //IDでグルーピング

                if (ret)
                {
                    result = MeasurementBlock.GetInstance(dt);
                    dt.Dispose();
                }
                if ((ret == false) || (result == null))
                    throw new Exception("MeasurementBlock table select error.");
            }
            return result;
        }

        #region MeasurementWell

        /// <summary>
        /// MeasurementWellリストを取得する。
        /// </summary>
        /// <param name="blockID">計測ブロックID</param>
        /// <returns></returns>
        internal List<MeasurementWell> GetMeasurementWellList(int blockID)
        {
            // Loads the block's well rows, then attaches each Well from WellDic by its WellID.
            var result = GetMeasurementWellList_Main(blockID);

            foreach (var item in result)
                item.Well = this.SampleContainer.WellDic[item.WellID];

            return result;
        }

        private List<MeasurementWell> GetMeasurementWellList_Main(int blockID)
        {
            List<MeasurementWell> result = null;

            lock (this.lockObjeDB)
            {
                // Filters by block ID and passes WellID as the grouping column.
                List<IColumnValue> conditionList = new List<IColumnValue>() {
                    MeasurementWell.CBlockID.ToColumnValue(blockID)
                };


                DataTable dt = null;
                bool ret = this.accessor.Select("MeasurementWell", out dt,
                    MeasurementWell.GetTableStructure().ColumnDic.Keys.ToList(),                    
                    this.accessor.CreateSelectWhere(conditionList, BasicSQLite.ColumnConnectionEnum.AND),
                    new List<string>() { MeasurementWell.CWellID.Name }
                    );
                if (ret)
                {
                    result = MeasurementWell.GetInstance(dt);
                    dt.Dispose();
                }
                if ((ret == false) || (result == null))
                    throw new Exception("MeasurementWell table select error.");
            }
            return result;
        }
        #endregion

        #region Channel
        /// <summary>
        /// Channel一覧をInstance込みで取得する。
        /// </summary>
        /// <param name="blockID">計測ブロックID</param>
        /// <returns></returns>
        internal List<Channel> GetChannelListInFullItem(int blockID)
        {
            // Loads the block's channels, then fills their linked objects with one query per
            // related table rather than one per channel. The channel IDs are collected once here
            // because light source parameters and projections are keyed by channel ID, whereas
            // lens, camera and filter are found through IDs stored on each channel.
            var chList = GetChannelList(blockID);

            var chIndices = (from item in chList
                             select item.ID).ToList();

            //ObjectiveLens取得・設定
            SetChInObjectiveLens(chList);

            //Camera取得・設定
            SetChInCamera(chList);

            //Filter取得・設定
            SetChInFilter(chList);

            //光源取得・設定
            SetChInLightSource(chList, chIndices);

            //Projection取得・設定
            SetChInProjection(chList, chIndices);

            return chList;
        }
        private void SetChInObjectiveLens(List<Channel> list)
        {
            // Distinct lens IDs go into one IN query; a channel whose lens ID is not in the result
            // keeps its ObjectiveLens unchanged.
            var indices = (from item in list
                           select item.ObjectiveLensID).Distinct().ToList();
            var dic = GetObjectiveLensDic(indices);
            foreach (var item in list)
            {
                if (dic.ContainsKey(item.ObjectiveLensID))
                    item.ObjectiveLens = dic[item.ObjectiveLensID];
            }
        }

        private void SetChInCamera(List<Channel> list)
        {
            // Same pattern as the lens lookup, keyed by CameraID.
            var indices = (from item in list
                           select item.CameraID).Distinct().ToList();
            var dic = GetCameraDic(indices);
            foreach (var item in list)
            {
                if (dic.ContainsKey(item.CameraID))
                    item.Camera = dic[item.CameraID];
            }
        }

        private void SetChInFilter(List<Channel> list)
        {
            // EmissionFilterID is nullable, so only channels that have one take part, and the
            // filter table is not queried at all when none do. targetList is a deferred query over
            // list, evaluated again by Count, by the ID projection and by the loop.
            var targetList = (from item in list
                           where item.EmissionFilterID != null
                           select item);
            if (targetList.Count() > 0)
            {
                var indices = (from item in targetList
                               select item.EmissionFilterID.Value).Distinct().ToList();
                var dic = GetEmissionFilterDic(indices);
                foreach (var item in targetList)
                {
                    if (dic.ContainsKey(item.EmissionFilterID.Value))
                        item.EmissionFilter = dic[item.EmissionFilterID.Value];
                }
            }
        }

        private void SetChInLightSource(List<Channel> list, List<int> chIndices)
        {
            // Parameters are fetched for all channels at once. Each parameter row becomes one
            // tuple of light source and parameter appended to its channel's LightSourceList, so a
            // channel can gain several. Example: parameter rows for channel 5 naming light sources
            // 2 and 7 add two tuples to channel 5.
            var lightSourceParameterList = GetLightSourceParameterList(chIndices);
            if (lightSourceParameterList.Count > 0)
            {
                var indices = (from item in lightSourceParameterList
                               select item.LightSourceID).Distinct().ToList();
                var lightSourceDic = GetLightSourceDic(indices);

                foreach (var chItem in list)
                {
                    // Scans the whole parameter list once per channel.
                    foreach (var item in lightSourceParameterList.Where(item => item.ChannelID == chItem.ID))
                    {
                        // The light source part is null when its ID is absent from the LightSource
                        // result; the parameter is still attached.
                        var val = lightSourceDic.ContainsKey(item.LightSourceID) ? lightSourceDic[item.LightSourceID] : null;
                        chItem.LightSourceList.Add(new Tuple<LightSource, LightSourceParameter>(val, item));
                    }
                }                
            }
        }

        private void SetChInProjection(List<Channel> list, List<int> chIndices)
        {
            // Projection rows are appended to the channel whose ID equals their ChannelID; several
            // rows per channel are kept.
            var projectionList = GetProjectionList(chIndices);
            if (projectionList.Count > 0)
            {
                foreach (var ch in list)
                {
                    ch.ProjectionList.AddRange(projectionList.Where(item => item.ChannelID == ch.ID));
                }
            }
        }

        /// <summary>
        /// チャンネルリスト取得
        /// </summary>
        /// <param name="blockID">計測ブロックID</param>
        /// <returns></returns>
        private List<Channel> GetChannelList(int blockID)
        {
            List<Channel> result = null;

            lock (this.lockObjeDB)
            {
                // Channels are limited to the given block; the row type's columns are selected
                // with no grouping.
                List<IColumnValue> conditionList = new List<IColumnValue>()
                {
                    Channel.CBlockID.ToColumnValue(blockID),
                };

                DataTable dt = null;
                bool ret = this.accessor.Select("Channel", out dt,
                    Welbetor.LS.PFData.MetaData.Channel.GetTableStructure().ColumnDic.Keys.ToList(),                    
                    this.accessor.CreateSelectWhere(conditionList, BasicSQLite.ColumnConnectionEnum.AND),
                    null
                    );
                if (ret)
                {
                    result = global::Welbetor.LS.PFData.MetaData.Channel.GetInstance(dt);
                    dt.Dispose();
                }
                if ((ret == false) || (result == null))
                    throw new Exception("Channel table select error.");
            }
            return result;
        }
        
        private Dictionary<int, ObjectiveLens> GetObjectiveLensDic(List<int> indices)
        {
            Dictionary<int, ObjectiveLens> result = null;

            lock (this.lockObjeDB)
            {
                // The given IDs go into one IN condition, and the result is a dictionary whose
                // keys the caller matches against each channel's ObjectiveLensID. The camera,
                // light source and emission filter lookups below follow the same shape.
                List<IColumnValue> conditionList = new List<IColumnValue>()
                {
                    new SelectColumnValue(ObjectiveLens.CID.Name, indices, indices.GetType(),
                        SelectColumnValue.ConditionEnum.IN),
                };

                DataTable dt = null;
                bool ret = this.accessor.Select("ObjectiveLens", out dt,
                    ObjectiveLens.GetTableStructure().ColumnDic.Keys.ToList(),                    
                    this.accessor.CreateSelectWhere(conditionList, BasicSQLite.ColumnConnectionEnum.AND),
                    null
                    );
                if (ret)
                {
                    result = ObjectiveLens.GetInstanceDic(dt);
                    dt.Dispose();
                }
                if ((ret == false) || (result == null))
                    throw new Exception("Objective table select error.");
            }
            return result;
        }

        private Dictionary<int, Camera> GetCameraDic(List<int> indices)
        {
            Dictionary<int, Camera> result = null;

            lock (this.lockObjeDB)
            {
                List<IColumnValue> conditionList = new List<IColumnValue>()
                {
                    new SelectColumnValue(Camera.CID.Name, indices, indices.GetType(),
                        SelectColumnValue.ConditionEnum.IN),
                };

                DataTable dt = null;
                bool ret = this.accessor.Select("Camera", out dt,
                    Camera.GetTableStructure().ColumnDic.Keys.ToList(),                    
                    this.accessor.CreateSelectWhere(conditionList, BasicSQLite.ColumnConnectionEnum.AND),
                    null
                    );
                if (ret)
                {
                    result = global::Welbetor.LS.PFData.MetaData.Camera.GetInstanceDic(dt);
                    dt.Dispose();
                }
                if ((ret == false) || (result == null))
                    throw new Exception("Camera table select error.");
            }
            return result;
        }

        private Dictionary<int, LightSource> GetLightSourceDic(List<int> indices)
        {
            Dictionary<int, LightSource> result = null;

            lock (this.lockObjeDB)
            {
                List<IColumnValue> conditionList = new List<IColumnValue>()
                {
                    new SelectColumnValue(LightSource.CID.Name, indices, indices.GetType(),
                        SelectColumnValue.ConditionEnum.IN),
                };

                DataTable dt = null;
                bool ret = this.accessor.Select("LightSource", out dt,
                    LightSource.GetTableStructure().ColumnDic.Keys.ToList(),                    
                    this.accessor.CreateSelectWhere(conditionList, BasicSQLite.ColumnConnectionEnum.AND),
                    null
                    );
                if (ret)
                {
                    result = LightSource.GetInstanceDic(dt);
                    dt.Dispose();
                }
                if ((ret == false) || (result == null))
                    throw new Exception("LightSource table select error.");
            }
            return result;
        }

        private List<LightSourceParameter> GetLightSourceParameterList(List<int> indices)
        {
            List<LightSourceParameter> result = null;

            lock (this.lockObjeDB)
            {
                // Unlike the dictionary lookups, this IN condition is on ChannelID and the result
                // is a list, since one channel can have several parameter rows.
                List<IColumnValue> conditionList = new List<IColumnValue>()
                {
                    new SelectColumnValue(LightSourceParameter.CChannelID.Name, indices, indices.GetType(),
                        SelectColumnValue.ConditionEnum.IN),
                };

                DataTable dt = null;
                bool ret = this.accessor.Select("LightSourceParameter", out dt,
                    LightSourceParameter.GetTableStructure().ColumnDic.Keys.ToList(),
                    this.accessor.CreateSelectWhere(conditionList, BasicSQLite.ColumnConnectionEnum.AND),
                    null
                    );
                if (ret)
                {
                    result = LightSourceParameter.GetInstance(dt);
                    dt.Dispose();
                }
                if ((ret == false) || (result == null))
                    throw new Exception("LightSourceParameter table select error.");
            }
            return result;
        }

        private Dictionary<int, EmissionFilter> GetEmissionFilterDic(List<int> indices)
        {
            Dictionary<int, EmissionFilter> result = null;

            lock (this.lockObjeDB)
            {
                List<IColumnValue> conditionList = new List<IColumnValue>()
                {
                    new SelectColumnValue(EmissionFilter.CID.Name, indices, indices.GetType(),
                        SelectColumnValue.ConditionEnum.IN),
                };

                DataTable dt = null;
                bool ret = this.accessor.Select("EmissionFilter", out dt,
                    EmissionFilter.GetTableStructure().ColumnDic.Keys.ToList(),                    
                    this.accessor.CreateSelectWhere(conditionList, BasicSQLite.ColumnConnectionEnum.AND),
                    null
                    );
                if (ret)
                {
                    result = EmissionFilter.GetInstanceDic(dt);
                    dt.Dispose();
                }
                if ((ret == false) || (result == null))
                    throw new Exception("EmissionFilter table select error.");
            }
            return result;
        }

        private List<Projection> GetProjectionList(List<int> indices)
        {
            List<Projection> result = null;

            lock (this.lockObjeDB)
            {
                // Also filtered by ChannelID and returned as a list, so every projection row for
                // the requested channels is kept.
                List<IColumnValue> conditionList = new List<IColumnValue>()
                {
                    new SelectColumnValue(Projection.CChannelID.Name, indices, indices.GetType(),
                        SelectColumnValue.ConditionEnum.IN),
                };

                DataTable dt = null;
                bool ret = this.accessor.Select("Projection", out dt,
                    Projection.GetTableStructure().ColumnDic.Keys.ToList(),                    
                    this.accessor.CreateSelectWhere(conditionList, BasicSQLite.ColumnConnectionEnum.AND),
                    null
                    );
                if (ret)
                {
                    result = Projection.GetInstance(dt);
                    dt.Dispose();
                }
                if ((ret == false) || (result == null))
                    throw new Exception("Projection table select error.");
            }
            return result;
        }
        #endregion

        #region 画像

        internal int GetImageCount(int blockID, int wellID, int? area, int? field, int? time, int? z, int? ch, string projection)
        {
            int result = 0;
            lock (this.lockObjeDB)
            {
                // Built by the same condition builder as the file list query, so the count equals
                // the number of rows GetImageFileListInSubItem returns for the same arguments.
                var conditionList = GetImageCondition(blockID, wellID, area, field, time, z, ch, projection);

                DataTable dt = null;
                var ret = this.accessor.Select("Image", out dt,
                    string.Format("COUNT([{0}])", ImageInfo.CID.Name),
                    this.accessor.CreateSelectWhere(conditionList, BasicSQLite.ColumnConnectionEnum.AND),
                    null);
                if (ret)
                {
                    // The count is unboxed as long, then narrowed to int, as in the other counts.
                    result = (int)(long)dt.Rows[0][0];
                    dt.Dispose();
                }
                if ((ret == false))
                    throw new Exception("Image table select error.");
            }
            return result;
        }

        /// <summary>
        /// 画像ファイルリスト、SubItem含むを取得する。
        /// </summary>
        /// <param name="blockID">計測ブロックID</param>
        /// <param name="wellID">ウェルID</param>
        /// <param name="area">エリア</param>
        /// <param name="field">フィールド</param>
        /// <param name="time">タイムポイント</param>
        /// <param name="z">Zスクイン</param>
        /// <param name="ch">チャンネル</param>
        /// <param name="projection">画像投影種別</param>
        /// <returns></returns>
        internal List<ImageInfo> GetImageFileListInSubItem(int blockID, int wellID, int? area, int? field, int? time, int? z, int? ch, string projection)
        {
            // Selects the matching image rows, then fills FullPath and Size for each.
            var result = GetImageFileList(blockID, wellID, area, field, time, z, ch, projection);

            SetSubItemFromImageInfo(result);

            return result;
        }

        internal List<ImageInfo> GetImageFileListInSubItem(List<int> list)
        {
            // Null or empty input returns a new empty list without touching the database.
            if ((list == null) || (list.Count == 0))
                return new List<ImageInfo>();

            IColumnValue condition;
            // One ID uses a plain condition from ToColumnValue; two or more use an IN condition
            // over the whole list.
            if (list.Count == 1)
            {
                condition = ImageInfo.CID.ToColumnValue(list[0]);
            }
            else
            {
                condition = new SelectColumnValue(ImageInfo.CID.Name, list, list.GetType(),
                    SelectColumnValue.ConditionEnum.IN);
            }
            // Runs the same select and conversion as the positional overload, only with the ID
            // condition.
            var result = GetImageFileList(new List<IColumnValue>() { condition });

            SetSubItemFromImageInfo(result);
            
            return result;
        }

        private List<ImageInfo> GetImageFileList(int blockID, int wellID, int? area, int? field, int? time, int? z, int? ch, string projection)
        {
            var conditionList = GetImageCondition(blockID, wellID, area, field, time, z, ch, projection);

            return GetImageFileList(conditionList);
        }

        private List<ImageInfo> GetImageFileList(List<IColumnValue> conditionList)
        {
            List<ImageInfo> result = null;
            lock (this.lockObjeDB)
            {
                DataTable dt = null;
                var ret = this.accessor.Select("Image", out dt,
                    ImageInfo.GetTableStructure().ColumnDic.Keys.ToList(),
                    this.accessor.CreateSelectWhere(conditionList, BasicSQLite.ColumnConnectionEnum.AND),
                    null);
                if (ret)
                {
                    result = ImageInfo.GetInstance(dt);
                    dt.Dispose();
                }
                if ((ret == false) || (result == null))
                    throw new Exception("Image table select error.");
            }
            return result;
        }

        private List<IColumnValue> GetImageCondition(int blockID, int wellID, int? area, int? field, int? time, int? z, int? ch, string projection)
        {
            var conditionList = new List<IColumnValue>();
            // Well and block conditions are always added; each nullable index adds a condition
            // only when it has a value.
            conditionList.Add(ImageInfo.CWellID.ToColumnValue(wellID));
            conditionList.Add(ImageInfo.CBlockID.ToColumnValue(blockID));
            if (field != null)
                conditionList.Add(ImageInfo.CFieldIndex.ToColumnValue(field.Value));
            if (area != null)
                conditionList.Add(ImageInfo.CAreaIndex.ToColumnValue(area.Value));
            if (time != null)
                conditionList.Add(ImageInfo.CTimePoint.ToColumnValue(time.Value));
            if (z != null)
                conditionList.Add(ImageInfo.CZIndex.ToColumnValue(z.Value));
            if (ch != null)
                conditionList.Add(ImageInfo.CCh.ToColumnValue(ch.Value));
            // Only the exact Projection_NotSpecified string skips this condition, so a null
            // projection still adds one with a null value. Example: block 1, well 12, ch 2, other
            // indices null and projection NotSpecified give three conditions joined by AND.
            if (projection != Projection_NotSpecified)
                conditionList.Add(ImageInfo.CProjectionType.ToColumnValue(projection));

            return conditionList;
        }

        /// <summary>
        /// Fetches only the sizes that a set of images refers to, whereas the public overload reads
        /// the whole table.
        /// </summary>
        private Dictionary<int, ImageSize> GetImageSizeDic(List<int> indices)
        {
            Dictionary<int, ImageSize> result = null;

            lock (this.lockObjeDB)
            {
                List<IColumnValue> conditionList = new List<IColumnValue>()
                {
                    new SelectColumnValue(ImageSize.CID.Name, indices, indices.GetType(),
                        SelectColumnValue.ConditionEnum.IN),
                };

                DataTable dt = null;
                bool ret = this.accessor.Select("ImageSize", out dt,
                    ImageSize.GetTableStructure().ColumnDic.Keys.ToList(),                    
                    this.accessor.CreateSelectWhere(conditionList, BasicSQLite.ColumnConnectionEnum.AND),
                    null
                    );
                if (ret)
                {
                    result = ImageSize.GetInstanceDic(dt);
                    dt.Dispose();
                }
                if ((ret == false) || (result == null))
                    throw new Exception("ImageSize table select error.");
            }
            return result;
        }

        private void SetSubItemFromImageInfo(List<ImageInfo> list)
        {
            // Skipped for an empty list, so no size query runs with an empty ID list.
            if (list.Count > 0)
            {
                var imageSizeIndexList = list.Select(item => item.SizeID).Distinct().ToList();
                var imageSizeDic = this.GetImageSizeDic(imageSizeIndexList);

                foreach (var item in list)
                {
                    // Same path rule as other files: the stored Path combined with BaseDirectory.
                    item.FullPath = System.IO.Path.Combine(this.BaseDirectory, item.Path);
                    // imageSizeDic is a Dictionary, so an image whose SizeID is missing from the
                    // ImageSize result throws KeyNotFoundException here, after earlier items
                    // already received their FullPath and Size.
                    item.Size = imageSizeDic[item.SizeID];
                }
            }
        }

        #endregion

        #region Timelaps
        /// <summary>
        /// Timelapsリスト取得
        /// </summary>
        /// <param name="blockID">計測ブロックID</param>
        /// <returns></returns>
        internal List<Timelaps> GetTimelapsList(int blockID)
        {
            List<Timelaps> result = null;

            lock (this.lockObjeDB)
            {
                // Filters by block and passes the time point column as the grouping column.
                List<IColumnValue> conditionList = new List<IColumnValue>()
                {
                    Timelaps.CBlockID.ToColumnValue(blockID),
                };

                DataTable dt = null;
                bool ret = this.accessor.Select("Timelaps", out dt,
                    Welbetor.LS.PFData.MetaData.Timelaps.GetTableStructure().ColumnDic.Keys.ToList(),
                    this.accessor.CreateSelectWhere(conditionList, BasicSQLite.ColumnConnectionEnum.AND),
                    new List<string>() { Timelaps.CTimepoint.Name }
                    );
                if (ret)
                {
                    result = global::Welbetor.LS.PFData.MetaData.Timelaps.GetInstance(dt);
                    dt.Dispose();
                }
                if ((ret == false) || (result == null))
                    throw new Exception("Timelaps table select error.");
            }
            return result;
        }
        #endregion

        /// <summary>
        /// SourceContainerリストを取得する。
        /// </summary>
        /// <returns>SourceContainerリスト</returns>
        internal List<SourceContainer> GetSourceContainerList()
        {
            List<SourceContainer> result = null;

            lock (this.lockObjeDB)
            {
                DataTable dt = null;
                // Reads every source container, grouped by ID. The SourceContainerList property
                // caches this result, but this internal method queries again on each call.
                bool ret = this.accessor.Select("SourceContainer", out dt,
                    SourceContainer.GetTableStructure().ColumnDic.Keys.ToList(),
                    null,                    
                    new List<string>() { SourceContainer.CID.Name }
                    );
                if (ret)
                {
                    result = SourceContainer.GetInstance(dt);
                    dt.Dispose();
                }
                if ((ret == false) || (result == null))
                    throw new Exception("Source Container table select error.");
            }
            return result;
        }
        #endregion

        #region IDisposable

        public void Dispose()
        {
            // The accessor is disposed at most once, because it is set to null below and checked
            // on any later call.
            if (this.accessor != null)
                this.accessor.Dispose();

            // Blocks handed out earlier lose their Parent, so they no longer point at a disposed
            // object; the other cached objects stay as they were.
            if (this.measurementBlockList != null)
                foreach (var item in this.measurementBlockList)
                    item.Parent = null;

            // From here on Path returns null, and any method that reaches the accessor throws
            // NullReferenceException.
            this.accessor = null;
            GC.SuppressFinalize(this);
        }

        #endregion
    }
}
