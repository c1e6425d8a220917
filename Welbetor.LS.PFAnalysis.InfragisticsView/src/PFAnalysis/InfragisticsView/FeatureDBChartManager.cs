/*
 * Keeps an in-memory cache of feature rows read from a FeatureDB and hands filtered slices of it
 * to chart code. Initialize binds the database, empties every cache collection, and preloads the
 * gate-score column names plus the distinct time points of each ungated WellTimeDataStatistics
 * table. Each getter builds a cache key and calls a matching Set method, which queries the
 * database only when that key is absent. The getter then filters the cached list by well, time,
 * series, dose or gate. The Set/Unset pairs switch shared selection and field/Z index filters that
 * apply to object rows, and the index filters also apply to tracking rows. Ungated object rows
 * must be loaded for a well and time before gate subsets or track groups can be cut from them.
 */
namespace Welbetor.LS.PFAnalysis.InfragisticsView
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Welbetor.LS.PFAnalysis.DBManager;
    using Welbetor.LS.PFAnalysis.Model;

    /// <summary>
    /// Every cache is keyed by source name first, so one instance can serve several sources at
    /// once. A null gate in a key marks the ungated rows, while any other gate string marks a
    /// subset of them.
    /// </summary>
    public class FeatureDBChartManager
    {
        #region EachTableData

        //AnalysisTimePointはあらかじめロードしておく
        List<TableInfo> tableInfos = new List<TableInfo>();
        /// <summary>
        /// Holds the distinct time points per source and is filled only in Initialize.
        /// GetTrackingNumbersInWell indexes it directly, so a source not preloaded here makes that
        /// call throw KeyNotFoundException.
        /// </summary>
        Dictionary<string, List<int>> analysisTimePointsDic = new Dictionary<string, List<int>>();
        /// <summary>
        /// Object rows by source and object ID, filled by SetObjectData alongside
        /// objectDatasWellDic. That cache is keyed by (source, gate, well, time). Assignment is by
        /// indexer, so a repeated ID replaces the earlier row instead of throwing.
        /// </summary>
        Dictionary<Tuple<string, long>, IFeatureData> objectDatasIDDic = new Dictionary<Tuple<string, long>, IFeatureData>();
        /// <summary>
        /// Per-source sets of selected object IDs; they are consulted only while
        /// isShowOnlySelectedObjectIDs is true, and a source without an entry is not narrowed.
        /// </summary>
        Dictionary<string, HashSet<long>> selectedObjectIDDic = new Dictionary<string, HashSet<long>>();
        /// <summary>
        /// Per-source sets of selected track numbers, consulted only by
        /// GetObjectDataInTrackingNumber while isShowOnlySelectedTrackingDs is true.
        /// </summary>
        Dictionary<string, HashSet<long>> selectedTrackingIDDic = new Dictionary<string, HashSet<long>>();

        //一線描画のときのキャッシュはここ.マップはそのときのSelectData
        Dictionary<Tuple<string, string, int, int>, List<IFeatureData>> objectDatasWellDic = new Dictionary<Tuple<string, string, int, int>, List<IFeatureData>>();
        /// <summary>
        /// Object rows grouped by track ID, keyed by (source, track ID), built one well at a time
        /// by SetObjectDataInTracking. trackingNumberDic lists which track IDs each well produced.
        /// The first well that yields a track ID owns its entry.
        /// </summary>
        Dictionary<Tuple<string, long>, List<IFeatureData>> objectDatasTrackingDic = new Dictionary<Tuple<string, long>, List<IFeatureData>>();

        //Object Map描画のときはここ
        Dictionary<Tuple<string, int>, List<long>> trackingNumberDic = new Dictionary<Tuple<string, int>, List<long>>();

        //Object Map描画のときはここ
        Dictionary<Tuple<string, long>, IFeatureData> trackingDatasIDDic = new Dictionary<Tuple<string, long>, IFeatureData>();
        /// <summary>
        /// Tracking rows per (source, well) from SetTrackingObjectData; trackingDatasIDDic holds
        /// the same row objects keyed by (source, ID) for jump lookups.
        /// </summary>
        Dictionary<Tuple<string, int>, List<IFeatureData>> trackingDatasWellDic = new Dictionary<Tuple<string, int>, List<IFeatureData>>();

        /// <summary>
        /// Group-time rows keyed by (source, gate), each enriched with reagent dose and well-series
        /// columns when loaded; a null value records a query that returned nothing, so it is not
        /// repeated.
        /// </summary>
        Dictionary<Tuple<string, string>, List<IFeatureData>> groupTimeSTADatasDic = new Dictionary<Tuple<string, string>, List<IFeatureData>>();
        /// <summary>
        /// Time rows keyed by (source, gate); a null value records a null or empty query result and
        /// makes every getter for that key return null.
        /// </summary>
        Dictionary<Tuple<string, string>, List<IFeatureData>> timeSTADatasDic = new Dictionary<Tuple<string, string>, List<IFeatureData>>();
        /// <summary>
        /// Gate-score column names; rows of time and group-time tables that lack any of them get
        /// that column added with a null value, so all rows expose the same columns.
        /// </summary>
        List<string> timeSTAGateScoreColumnNames = new List<string>();

        /// <summary>
        /// Per-source group rows with reagent dose and series attached; null only when the query
        /// itself returned null.
        /// </summary>
        Dictionary<string, List<IFeatureData>> groupSTADatasDic = new Dictionary<string, List<IFeatureData>>();

        /// <summary>
        /// Per-source rows with no gate; null only when the query returned null, otherwise possibly
        /// an empty list.
        /// </summary>
        Dictionary<string, List<IFeatureData>> staDatasDic = new Dictionary<string, List<IFeatureData>>();

        #endregion
        #region ConditionFlagDic

        /// <summary>
        /// Set only by the first ClearGateData overload. While true, gated object lookups read only
        /// rows put in by InsertGateData, SetObjectGateData does nothing, and min/max queries use
        /// ungated rows and ignore the gate list.
        /// </summary>
        bool isPreviewGateFlag = false;
        bool isShowOnlySelectedObjectIDs = false;
        bool isShowOnlySelectedTrackingDs = false;
        /// <summary>
        /// Each filter set is read only while its flag is true; enabling a filter with a null set
        /// makes the first filtered row throw NullReferenceException, so pass a non-null set.
        /// </summary>
        bool isFieldIndexFilter = false;
        HashSet<int> FieldIndexFilter = null;
        bool isZIndexFilter = false;
        HashSet<int> ZIndexFilter = null;

        #endregion

        /// <summary>
        /// Null until Initialize; IsExistData and every Set method that misses its cache
        /// dereference it, so they need Initialize with a non-null database first.
        /// </summary>
        private FeatureDB fDB{get;set;}

        /// <summary>
        /// Clears all cached rows before loading, so rows of a previous database never answer
        /// queries on the new one. The preview, selection-on and index filter flags and the filter
        /// sets are left as they are, although the selection dictionaries are emptied.
        /// </summary>
        public void Initialize(FeatureDB fDB)
        {
            this.fDB = fDB;
            this.tableInfos.Clear();
            this.analysisTimePointsDic.Clear();
            this.objectDatasIDDic.Clear();
            this.objectDatasWellDic.Clear();
            this.objectDatasTrackingDic.Clear();
            this.trackingNumberDic.Clear();
            this.trackingDatasIDDic.Clear();
            this.trackingDatasWellDic.Clear();
            this.groupTimeSTADatasDic.Clear();
            this.timeSTADatasDic.Clear();
            this.groupSTADatasDic.Clear();
            this.staDatasDic.Clear();
            this.selectedObjectIDDic.Clear();
            this.selectedTrackingIDDic.Clear();
            this.timeSTAGateScoreColumnNames.Clear();
            // With a null database every cache stays empty and nothing is preloaded, so later
            // getters that need the database fail.
            if (fDB != null)
            {
                this.tableInfos = fDB.GetTableInfo();
                // Only ungated time-statistics tables supply time points. If two qualifying tables
                // share a SourceName, the Add below throws ArgumentException.
                foreach (var item in this.tableInfos.Where(item => item.OriginalType == EOriginalTableType.WellTimeDataStatistics && item.GateName == null))
                {
                    var timePoints = fDB.GetTimePointRangeFromTimeSTADataTable(item.SourceName);
                    // The HashSet drops repeated time points; the resulting list follows the set's
                    // enumeration order, which is not guaranteed to be sorted.
                    HashSet<int> timePointHash = new HashSet<int>();
                    foreach (int tiemPoint in timePoints)
                    {
                        timePointHash.Add(tiemPoint);
                    }
                    this.analysisTimePointsDic.Add(item.SourceName, timePointHash.ToList());
                }
                // Loaded once here because both SetTimeSTAData and SetGroupTimeSTAData pad their
                // rows with these columns.
                this.timeSTAGateScoreColumnNames = StatsChartViewModel.GetStatsGateScoreColmunInfos(fDB);
            }
        }

        /// <summary>
        /// Turns selection on for all sources, but only sources with an entry are filtered; a
        /// second call for the same source replaces its set. The set is stored by reference, so
        /// later changes the caller makes to it take effect.
        /// </summary>
        public void SetSelectdObjectID(string sourceName, HashSet<long> ids)
        {
            this.isShowOnlySelectedObjectIDs = true;
            this.selectedObjectIDDic[sourceName] = ids;
        }
        /// <summary>
        /// Turns selection off and forgets the selected IDs of every source at once.
        /// </summary>
        public void UnsetSelectdObjectID()
        {
            this.isShowOnlySelectedObjectIDs = false;
            this.selectedObjectIDDic.Clear();
        }

        /// <summary>
        /// Same pattern as SetSelectdObjectID, but for track numbers checked in
        /// GetObjectDataInTrackingNumber.
        /// </summary>
        public void SetSelectdTrackingID(string sourceName, HashSet<long> ids)
        {
            this.isShowOnlySelectedTrackingDs = true;
            this.selectedTrackingIDDic[sourceName] = ids;
        }
        public void UnsetSelectdTrackingID()
        {
            this.isShowOnlySelectedTrackingDs = false;
            this.selectedTrackingIDDic.Clear();
        }

        /// <summary>
        /// Only rows whose field index column is in the set pass GetObjectDataInWellBase and
        /// GetObjectTrackingDataInWellBase.
        /// </summary>
        public void SetFiledFilter(HashSet<int> indexes)
        {
            this.isFieldIndexFilter = true;
            this.FieldIndexFilter = indexes;
        }
        public void UnSetFiledFilter()
        {
            this.isFieldIndexFilter = false;
            this.FieldIndexFilter = null;
        }
        /// <summary>
        /// Same as the field filter, but tested against the Z index column; when both are on, a row
        /// must pass both.
        /// </summary>
        public void SetZilter(HashSet<int> indexes)
        {
            this.isZIndexFilter = true;
            this.ZIndexFilter = indexes;
        }
        public void UnSetZFilter()
        {
            this.isZIndexFilter = false;
            this.ZIndexFilter = null;
        }

        /// <summary>
        /// Removes every gated entry, with any non-null gate, for one node from the object, time
        /// and group-time caches, and leaves the ungated rows in place. It also records the preview
        /// flag that later gated lookups obey. Each list is emptied before removal, so a caller
        /// still holding it sees it become empty.
        /// </summary>
        public void ClearGateData(string targetNodeName, bool isPreviewGateFlag)
        {
            this.isPreviewGateFlag = isPreviewGateFlag;
            // ToList takes a snapshot of the matching keys; removing entries while enumerating the
            // live Keys collection would throw.
            var removeObjectKeys = this.objectDatasWellDic.Keys.Where(key => key.Item1 == targetNodeName && key.Item2 != null).ToList();
            foreach (var removeKey in removeObjectKeys)
            {
                if (this.objectDatasWellDic[removeKey] != null)
                {
                    this.objectDatasWellDic[removeKey].Clear();
                }
                this.objectDatasWellDic.Remove(removeKey);
            }

            var removeTimeSTAGateKeys = this.timeSTADatasDic.Keys.Where(key => key.Item1 == targetNodeName && key.Item2 != null).ToList();
            foreach (var removeKey in removeTimeSTAGateKeys)
            {
                if (this.timeSTADatasDic[removeKey] != null)
                {
                    this.timeSTADatasDic[removeKey].Clear();
                }
                this.timeSTADatasDic.Remove(removeKey);
            }

            var removeGroupStaGateKeys = this.groupTimeSTADatasDic.Keys.Where(key => key.Item1 == targetNodeName && key.Item2 != null).ToList();
            foreach (var removeKey in removeGroupStaGateKeys)
            {
                if (this.groupTimeSTADatasDic[removeKey] != null)
                {
                    this.groupTimeSTADatasDic[removeKey].Clear();
                }
                this.groupTimeSTADatasDic.Remove(removeKey);
            }
        }

        /// <summary>
        /// Same removal limited to one gate, leaving the preview flag unchanged. Passing null
        /// removes the node's ungated object wells and its ungated time and group-time caches,
        /// while objectDatasIDDic keeps its rows.
        /// </summary>
        public void ClearGateData(string targetNodeName, string gate)
        {
            var removeObjectKeys = this.objectDatasWellDic.Keys.Where(key => key.Item1 == targetNodeName && key.Item2 == gate).ToList();
            foreach (var removeKey in removeObjectKeys)
            {
                if (this.objectDatasWellDic[removeKey] != null)
                {
                    this.objectDatasWellDic[removeKey].Clear();
                }
                this.objectDatasWellDic.Remove(removeKey);
            }

            var removeTimeSTAGateKeys = this.timeSTADatasDic.Keys.Where(key => key.Item1 == targetNodeName && key.Item2 == gate).ToList();
            foreach (var removeKey in removeTimeSTAGateKeys)
            {
                if (this.timeSTADatasDic[removeKey] != null)
                {
                    this.timeSTADatasDic[removeKey].Clear();
                }
                this.timeSTADatasDic.Remove(removeKey);
            }

            var removeGroupStaGateKeys = this.groupTimeSTADatasDic.Keys.Where(key => key.Item1 == targetNodeName && key.Item2 == gate).ToList();
            foreach (var removeKey in removeGroupStaGateKeys)
            {
                if (this.groupTimeSTADatasDic[removeKey] != null)
                {
                    this.groupTimeSTADatasDic[removeKey].Clear();
                }
                this.groupTimeSTADatasDic.Remove(removeKey);
            }
        }
        /// <summary>
        /// Appends rows to the gated object cache under (node, gate, well, time), reading well and
        /// time from each row's own columns. These lists are what gated lookups return while
        /// preview is on. Rows are added, not replaced, so inserting the same rows twice duplicates
        /// them unless ClearGateData runs in between.
        /// </summary>
        public void InsertGateData(string targetNodeName, string gate, List<IFeatureData> datas)
        {
            foreach (var data in datas)
            {
                // ChangeType accepts any convertible numeric type in these columns; for example, a
                // long 12 becomes the int 12 used in the key.
                var timePoint = (int)Convert.ChangeType(data.DataDic[ObjectData.GetTimePointColumnName()], typeof(int));
                var wellID = (int)Convert.ChangeType(data.DataDic[ObjectData.GetWellIDColumnName()], typeof(int));
                var key = new Tuple<string, string, int, int>(targetNodeName, gate, wellID, timePoint);
                if (this.objectDatasWellDic.ContainsKey(key) == false || this.objectDatasWellDic[key] == null)
                {
                    this.objectDatasWellDic[key] = new List<IFeatureData>();
                }
                this.objectDatasWellDic[key].Add(data);
            }
        }
        /// <summary>
        /// For each jump item, loads the ungated rows of its well and time if that pair is not
        /// cached, then looks up each object ID in objectDatasIDDic. Results follow item order,
        /// then ID order. An ID with no loaded row throws KeyNotFoundException rather than being
        /// skipped.
        /// </summary>
        public List<IFeatureData> GetObjectDataInID(List<JumpInfoItem> jumpInfoItems)
        {
            List<IFeatureData> objectDatas = new List<IFeatureData>();
            foreach (var info in jumpInfoItems)
            {
                var key = new Tuple<string, string, int, int>(info.SourceName, null, info.WellID, info.T);
                var timeList = new List<int>() { info.T };
                var wellList = new List<int>() { info.WellID };
                if (this.objectDatasWellDic.ContainsKey(key) == false)
                {
                    //descが選択された場合対応
                    this.SetObjectData(info.SourceName, wellList, timeList);
                }

                foreach (var id in info.ObjectIDs)
                {
                    var idKey = new Tuple<string, long>(info.SourceName, id);
                    objectDatas.Add(this.objectDatasIDDic[idKey]);
                }
            }
            return objectDatas;
        }
        /// <summary>
        /// Always ensures the ungated rows of the well and time are loaded, since gate subsets are
        /// cut from them. With a null gate it returns those rows through the selection and index
        /// filters. With a gate and preview on, it returns the inserted preview list itself,
        /// unfiltered, or a new empty list. With preview off, it builds the gate subset on first
        /// use and then filters it.
        /// </summary>
        public List<IFeatureData> GetObjectDataInWell(string sourceName, int wellID, string gate, int t)
        {
            var key = new Tuple<string, string, int, int>(sourceName, null, wellID, t);
            var timeList = new List<int>() { t };
            var wellList = new List<int>() { wellID };
            if (this.objectDatasWellDic.ContainsKey(key) == false)
            {
                this.SetObjectData(sourceName, wellList, timeList);
            }
            if (gate == null)
            {
                return this.GetObjectDataInWellBase(sourceName, this.objectDatasWellDic[key]);
            }
            else
            {
                var gateKey = new Tuple<string, string, int, int>(sourceName, gate, wellID, t);
                if (this.isPreviewGateFlag)
                {
                    if (this.objectDatasWellDic.ContainsKey(gateKey) == false)
                    {
                        return new List<IFeatureData>();
                    }
                    // This is the cached list itself, so a caller that changes it changes the
                    // cache.
                    return this.objectDatasWellDic[gateKey];
                }
                else
                {
                    if (this.objectDatasWellDic.ContainsKey(gateKey) == false)
                    {
                        var gates = new List<string>() { gate };
                        this.SetObjectGateData(sourceName, wellList, timeList, gates);
                    }
                    // SetObjectGateData always creates this key here, because preview is off and
                    // the gate is non-null, so the indexer below cannot miss.
                    return this.GetObjectDataInWellBase(sourceName, this.objectDatasWellDic[gateKey]);
                }
            }
        }

        /// <summary>
        /// Selection takes precedence: when it is on and the source has a set, only rows whose ID
        /// column is in the set are kept and the index filters are skipped. Otherwise the field and
        /// Z filters apply in whichever combination is on. With nothing active, the input list
        /// itself is returned, not a copy. Example: selection {5, 9} over rows with IDs 3, 5 and 9
        /// returns rows 5 and 9, even if a field filter is also set.
        /// </summary>
        public List<IFeatureData> GetObjectDataInWellBase(string sourceName, List<IFeatureData> objectDatas)
        {
            if (this.isShowOnlySelectedObjectIDs && this.selectedObjectIDDic.ContainsKey(sourceName))
            {
                //selectされているものだけ描画する
                List<IFeatureData> pickupObjectDatas = new List<IFeatureData>();
                foreach (var data in objectDatas)
                {
                    if (this.selectedObjectIDDic[sourceName].Contains((long)data.DataDic[ObjectData.GetIDColumnName()]))
                    {
                        pickupObjectDatas.Add(data);
                    }
                }
                return pickupObjectDatas;
            }
            else if (this.isFieldIndexFilter && this.isZIndexFilter == false)
            {
                return objectDatas.Where(item => this.FieldIndexFilter.Contains((int)item.DataDic[ObjectData.GetFieldIndexColumnName()])).ToList();
            }
            else if (this.isFieldIndexFilter == false && this.isZIndexFilter)
            {
                return objectDatas.Where(item => this.ZIndexFilter.Contains((int)item.DataDic[ObjectData.GetZIndexColumnName()])).ToList();
            }
            else if (this.isFieldIndexFilter && this.isZIndexFilter)
            {
                return objectDatas.Where(item => this.FieldIndexFilter.Contains((int)item.DataDic[ObjectData.GetFieldIndexColumnName()]) && this.ZIndexFilter.Contains((int)item.DataDic[ObjectData.GetZIndexColumnName()])).ToList();
            }
            return objectDatas;
        }

        /// <summary>
        /// With a well given, it returns null unless the track number is among that well's tracks,
        /// and checking that loads the well's object rows and track groups on first use. Without a
        /// well, an earlier GetTrackingNumbersInWell call must have built the group, otherwise null
        /// is returned. A track excluded by selection also yields null, and any other track's rows
        /// pass through the object filters.
        /// </summary>
        public List<IFeatureData> GetObjectDataInTrackingNumber(string sourceName, long trakingNumber, int? wellID = null)
        {
            if (wellID != null)
            {
                var wellKey = new Tuple<string, int>(sourceName, (int)wellID);
                var tNumbersInWell = this.GetTrackingNumbersInWell(sourceName, (int)wellID);
                if (tNumbersInWell == null || (tNumbersInWell != null && tNumbersInWell.ToList().Contains(trakingNumber) == false))
                {
                    return null;
                }
            }

            var key = new Tuple<string, long>(sourceName, trakingNumber);
            if (this.objectDatasTrackingDic.ContainsKey(key) == false)
            {
                return null;
            }
            // With selection on, a source with no Set call is not filtered by selection.
            if (this.isShowOnlySelectedTrackingDs == false || this.selectedTrackingIDDic.ContainsKey(sourceName) == false || (this.isShowOnlySelectedTrackingDs && this.selectedTrackingIDDic[sourceName] != null && this.selectedTrackingIDDic[sourceName].Contains(trakingNumber)))
            {
                var objectDatas = this.objectDatasTrackingDic[key];
                return this.GetObjectDataInWellBase(sourceName, objectDatas);
            }
            else
            {
                return null;
            }
        }
        /// <summary>
        /// Returns the cached track numbers of a well if present. Otherwise it loads the well's
        /// ungated rows for every preloaded time point of the source that is still missing, then
        /// groups them by track ID, listing each distinct ID once.
        /// </summary>
        public List<long> GetTrackingNumbersInWell(string sourceName, int wellID)
        {
            var key = new Tuple<string, int>(sourceName, wellID);
            if (this.trackingNumberDic.ContainsKey(key))
            {
                return this.trackingNumberDic[key];
            }

            // Throws KeyNotFoundException for a source that Initialize did not preload.
            var timePoints = this.analysisTimePointsDic[sourceName];

            // Lazy query over objectDatasWellDic; its ToList in the call below runs before
            // SetObjectData adds any keys.
            var notSetTimes = timePoints.Where(t =>
            {
                var objectKey = new Tuple<string, string, int, int>(sourceName, null, wellID, t);
                return this.objectDatasWellDic.ContainsKey(objectKey) ? false : true;
            });
            if (notSetTimes != null || notSetTimes.Count() > 0)
            {
                var wellList = new List<int>() { wellID };
                // When no time is missing, SetObjectData finds nothing unset and returns without a
                // database query.
                this.SetObjectData(sourceName, wellList, notSetTimes.ToList());
            }

            // Every (well, time) pair of the preloaded points now exists in objectDatasWellDic, so
            // SetObjectDataInTracking can index it without a missing-key failure.
            this.SetObjectDataInTracking(sourceName, wellID, timePoints);
            return this.trackingNumberDic[key];

        }

        /// <summary>
        /// Loads the tracking rows of each item's well if not yet cached, then collects rows for
        /// the item's positive track IDs. IDs of zero or below and IDs without a loaded row are
        /// skipped silently, so the result can be shorter than the ID lists.
        /// </summary>
        public List<IFeatureData> GetTrackingObjectDataInID(List<JumpInfoItem> jumpInfoItems)
        {
            List<IFeatureData> objectDatas = new List<IFeatureData>();
            foreach (var info in jumpInfoItems)
            {
                var wellKey = new Tuple<string, int>(info.SourceName, info.WellID);
                var wellList = new List<int>() { info.WellID };
                if (this.trackingDatasWellDic.ContainsKey(wellKey) == false)
                {
                    this.SetTrackingObjectData(info.SourceName, wellList);
                }

                foreach (var id in info.TrackIDs)
                {
                    if (id > 0)
                    {
                        var idKey = new Tuple<string, long>(info.SourceName, id);
                        if (this.trackingDatasIDDic.ContainsKey(idKey))
                        {
                            objectDatas.Add(this.trackingDatasIDDic[idKey]);
                        }
                    }
                }
            }
            return objectDatas;
        }
        /// <summary>
        /// Loads the well's tracking rows on first use; afterwards the cached list always has an
        /// entry for the well, possibly empty.
        /// </summary>
        public List<IFeatureData> GetTrackingDataInWell(string sourceName, int wellID)
        {
            var key = new Tuple<string, int>(sourceName, wellID);
            var wellList = new List<int>() { wellID };
            if (this.trackingDatasWellDic.ContainsKey(key) == false)
            {
                this.SetTrackingObjectData(sourceName, wellList);
            }
            return this.GetObjectTrackingDataInWellBase(this.trackingDatasWellDic[key]);
        }
        /// <summary>
        /// Only the field and Z filters apply here; the tracking selection set is not consulted.
        /// With no filter active, the cached list itself is returned.
        /// </summary>
        public List<IFeatureData> GetObjectTrackingDataInWellBase(List<IFeatureData> objectTrackingDatas)
        {
            if (this.isFieldIndexFilter && this.isZIndexFilter == false)
            {
                //filterを利用する
                return objectTrackingDatas.Where(item => this.FieldIndexFilter.Contains((int)item.DataDic[ObjectTrackingData.GetFieldIndexColumnName()])).ToList();
            }
            else if (this.isFieldIndexFilter == false && this.isZIndexFilter)
            {
                return objectTrackingDatas.Where(item => this.ZIndexFilter.Contains((int)item.DataDic[ObjectTrackingData.GetZIndexColumnName()])).ToList();
            }
            else if (this.isFieldIndexFilter && this.isZIndexFilter)
            {
                return objectTrackingDatas.Where(item => this.FieldIndexFilter.Contains((int)item.DataDic[ObjectTrackingData.GetFieldIndexColumnName()]) && this.ZIndexFilter.Contains((int)item.DataDic[ObjectTrackingData.GetZIndexColumnName()])).ToList();
            }
            return objectTrackingDatas;
        }

        /// <summary>
        /// Loads the source and gate's group-time rows once, then keeps rows matching the series,
        /// the time and the dose exactly. Decimal equality compares values, so a dose of 0.5
        /// matches a stored 0.50. It returns null when the cached query result was empty.
        /// </summary>
        public List<IFeatureData> GetTimeGroupStaDataForScatter(string sourceName, decimal dose, int series, string gate, int time)
        {
            var key = new Tuple<string, string>(sourceName, gate);
            this.SetGroupTimeSTAData(sourceName, gate, key);
            if (this.groupTimeSTADatasDic[key] != null)
            {
                return this.groupTimeSTADatasDic[key].Where(item =>
                {
                    return
                    (int)item.DataDic[ReagentInfo.GetWellSeriesColmunName()] == series
                    && (int)item.DataDic[GroupTimeSTAData.GetTimePointColmunName()] == time
                    && (decimal)item.DataDic[ReagentInfo.GetDoseColmunName()] == dose;
                }).ToList();
            }
            return null;
        }
        /// <summary>
        /// Same filter, but for several time points; times.Contains scans the list for each row,
        /// and repeated times do not duplicate rows.
        /// </summary>
        public List<IFeatureData> GetTimeGroupStaDataForScatter(string sourceName, decimal dose, int series, string gate, List<int> times)
        {
            var key = new Tuple<string, string>(sourceName, gate);
            this.SetGroupTimeSTAData(sourceName, gate, key);
            if (this.groupTimeSTADatasDic[key] != null)
            {
                return this.groupTimeSTADatasDic[key].Where(item =>
                {
                    return
                    (int)item.DataDic[ReagentInfo.GetWellSeriesColmunName()] == series
                    && times.Contains((int)item.DataDic[GroupTimeSTAData.GetTimePointColmunName()])
                    && (decimal)item.DataDic[ReagentInfo.GetDoseColmunName()] == dose;
                }).ToList();
            }
            return null;
        }

        /// <summary>
        /// Rows of one series at one time, ordered by dose ascending; OrderBy is stable, so rows
        /// with equal doses keep their cached order.
        /// </summary>
        public List<IFeatureData> GetTimeGroupStaDataForDoseLine(string sourceName, int series, string gate, int time)
        {
            var key = new Tuple<string, string>(sourceName, gate);
            this.SetGroupTimeSTAData(sourceName, gate, key);
            if (this.groupTimeSTADatasDic[key] != null)
            {
                return this.groupTimeSTADatasDic[key]
                .Where(item =>
                {
                    return
                    (int)item.DataDic[ReagentInfo.GetWellSeriesColmunName()] == series
                    && (int)item.DataDic[GroupTimeSTAData.GetTimePointColmunName()] == time;
                }).OrderBy(item => (decimal)item.DataDic[ReagentInfo.GetDoseColmunName()]).ToList();
            }
            return null;
        }

        /// <summary>
        /// Rows of one series and dose across all time points, ordered by time point ascending.
        /// </summary>
        public List<IFeatureData> GetTimeGroupStaDataForTimeLine(string sourceName, decimal doseAmount, int series, string gate)
        {
            var key = new Tuple<string, string>(sourceName, gate);
            this.SetGroupTimeSTAData(sourceName, gate, key);
            if (this.groupTimeSTADatasDic[key] != null)
            {
                return this.groupTimeSTADatasDic[key]
                .Where(item =>
                {
                    return
                    (int)item.DataDic[ReagentInfo.GetWellSeriesColmunName()] == series
                    && (decimal)item.DataDic[ReagentInfo.GetDoseColmunName()] == doseAmount;
                })
                .OrderBy(item => (int)item.DataDic[GroupTimeSTAData.GetTimePointColmunName()]).ToList();
            }
            return null;
        }

        /// <summary>
        /// Same filter as the single-time scatter query, with the dose and time parameters in
        /// another order.
        /// </summary>
        public List<IFeatureData> GetTimeGroupStaDataForHeatMap(string sourceName, decimal doseAmount, int series, string gate, int time)
        {
            var key = new Tuple<string, string>(sourceName, gate);
            this.SetGroupTimeSTAData(sourceName, gate, key);
            if (this.groupTimeSTADatasDic[key] != null)
            {
                return this.groupTimeSTADatasDic[key].Where(item =>
                {
                    return
                    (int)item.DataDic[ReagentInfo.GetWellSeriesColmunName()] == series
                    && (decimal)item.DataDic[ReagentInfo.GetDoseColmunName()] == doseAmount
                    && (int)item.DataDic[GroupTimeSTAData.GetTimePointColmunName()] == time;
                }).ToList();
            }
            return null;
        }

        /// <summary>
        /// Gathers group-time rows for the given well groups and times. With preview on it reads
        /// only the ungated rows and ignores the gate list, and otherwise it reads each gate's rows
        /// in turn. Rows of different gates are concatenated: gates A and B returning 3 rows each
        /// give 6 rows. An empty total becomes null rather than an empty list.
        /// </summary>
        public List<IFeatureData> GetGroupTimeStaDataForMinMax(string sourceName, List<int> wellGroupIDs, List<int> times, List<string> gates)
        {
            List<IFeatureData> returnDatas = new List<IFeatureData>();
            // Hash sets make each per-row membership test a constant-time lookup and collapse
            // repeated IDs.
            HashSet<int> wellGroupIDHash = new HashSet<int>();
            foreach (var wellGroupID in wellGroupIDs)
            {
                wellGroupIDHash.Add(wellGroupID);
            }

            HashSet<int> timeHash = new HashSet<int>();
            foreach (var time in times)
            {
                timeHash.Add(time);
            }

            if (this.isPreviewGateFlag)
            {
                var datasInGate = this.GetGroupTimeStaDataForMinMaxBase(sourceName, wellGroupIDHash, timeHash, null);
                if (datasInGate != null && datasInGate.Count() != 0)
                {
                    returnDatas.AddRange(datasInGate.ToList());
                }
            }
            else
            {
                foreach (var gate in gates)
                {
                    var datasInGate = this.GetGroupTimeStaDataForMinMaxBase(sourceName, wellGroupIDHash, timeHash, gate);
                    if (datasInGate != null && datasInGate.Count() != 0)
                    {
                        returnDatas.AddRange(datasInGate.ToList());
                    }
                }
            }
            if (returnDatas.Count != 0)
            {
                return returnDatas;
            }
            else
            {
                return null;
            }
        }
        /// <summary>
        /// Loads one gate's rows once and keeps those whose well group and time point are both
        /// requested; null when that gate's query came back empty.
        /// </summary>
        private List<IFeatureData> GetGroupTimeStaDataForMinMaxBase(string sourceName, HashSet<int> wellGroupIDs, HashSet<int> timeHash, string gate)
        {
            var key = new Tuple<string, string>(sourceName, gate);
            this.SetGroupTimeSTAData(sourceName, gate, key);
            if (this.groupTimeSTADatasDic[key] != null)
            {
                return this.groupTimeSTADatasDic[key].Where(item =>
                {
                    return
                    wellGroupIDs.Contains((int)item.DataDic[GroupTimeSTAData.GetWellGroupIDColmunName()])
                    && timeHash.Contains((int)item.DataDic[GroupTimeSTAData.GetTimePointColmunName()]);
                }).ToList();
            }
            return null;

        }

        /// <summary>
        /// Rows of one well at one time point from the source and gate's cached time table; null
        /// when the query result was empty.
        /// </summary>
        public List<IFeatureData> GetTimeStaData(string sourceName, int wellID, string gate, int time)
        {
            var key = new Tuple<string, string>(sourceName, gate);
            this.SetTimeSTAData(sourceName, gate, key);
            if (this.timeSTADatasDic[key] != null)
            {
                return this.timeSTADatasDic[key].Where(item =>
                {
                    return
                    (int)item.DataDic[TimeSTAData.GetWellIDColmunName()] == wellID
                    && (int)item.DataDic[TimeSTAData.GetTimePointColmunName()] == time;
                }).ToList();
            }
            return null;
        }

        /// <summary>
        /// Same as GetTimeStaData but for a list of time points, kept in cached order rather than
        /// the order of the times list.
        /// </summary>
        public List<IFeatureData> GetTimeStaDataForMultiTime(string sourceName,int wellID, string gate, List<int> times)
        {
            var key = new Tuple<string, string>(sourceName, gate);
            this.SetTimeSTAData(sourceName, gate, key);
            if (this.timeSTADatasDic[key] != null)
            {
                return this.timeSTADatasDic[key].Where(item =>
               {
                   return
                   (int)item.DataDic[TimeSTAData.GetWellIDColmunName()] == wellID
                   && times.Contains( (int)item.DataDic[TimeSTAData.GetTimePointColmunName()]);
               }).ToList();
            }
            return null;
        }

        /// <summary>
        /// All time points of one well, ordered by time point ascending for a time line.
        /// </summary>
        public List<IFeatureData> GetTimeStaDataForTimeLine(string sourceName, int wellID, string gate)
        {
            var key = new Tuple<string, string>(sourceName, gate);
            this.SetTimeSTAData(sourceName, gate, key);
            if (this.timeSTADatasDic[key] != null)
            {
                return this.timeSTADatasDic[key].Where(item =>
                {
                    return
                    (int)item.DataDic[TimeSTAData.GetWellIDColmunName()] == wellID;
                }).OrderBy(item => (int)item.DataDic[TimeSTAData.GetTimePointColmunName()]).ToList();
            }
            return null;
        }

        /// <summary>
        /// Same pattern as the group-time min/max query, filtering by well ID instead of well
        /// group: preview reads only ungated rows, otherwise gates are concatenated, and an empty
        /// total becomes null.
        /// </summary>
        public List<IFeatureData> GetTimeStaDataForMinMax(string sourceName, List<int> wellIDs, List<int> times, List<string> gates)
        {
            List<IFeatureData> returnDatas = new List<IFeatureData>();
            HashSet<int> wellHash = new HashSet<int>();
            foreach (var wellID in wellIDs)
            {
                wellHash.Add(wellID);
            }

            HashSet<int> timeHash = new HashSet<int>();
            foreach (var time in times)
            {
                timeHash.Add(time);
            }

            if (this.isPreviewGateFlag)
            {
                var datasInGate = this.GetTimeStaDataForMinMaxBase(sourceName, wellHash, timeHash, null);
                if (datasInGate != null && datasInGate.Count() != 0)
                {
                    returnDatas.AddRange(datasInGate.ToList());
                }
            }
            else
            {
                foreach (var gate in gates)
                {
                    var datasInGate = this.GetTimeStaDataForMinMaxBase(sourceName, wellHash, timeHash, gate);
                    if (datasInGate != null && datasInGate.Count() != 0)
                    {
                        returnDatas.AddRange(datasInGate.ToList());
                    }
                }
            }
            if (returnDatas.Count != 0)
            {
                return returnDatas;
            }
            else
            {
                return null;
            }

        }
        /// <summary>
        /// Loads one gate's time rows once and keeps those whose well and time point are both
        /// requested.
        /// </summary>
        private List<IFeatureData> GetTimeStaDataForMinMaxBase(string sourceName, HashSet<int> wellHash, HashSet<int> timeHash, string gate)
        {
            var key = new Tuple<string, string>(sourceName, gate);
            this.SetTimeSTAData(sourceName, gate, key);
            if (this.timeSTADatasDic[key] != null)
            {
                return this.timeSTADatasDic[key].Where(item =>
                {
                    return
                    wellHash.Contains((int)item.DataDic[TimeSTAData.GetWellIDColmunName()])
                    && timeHash.Contains((int)item.DataDic[TimeSTAData.GetTimePointColmunName()]);
                }).ToList();
            }
            return null;
        }

        /// <summary>
        /// Ungated per-source group rows filtered by series and exact dose; there is no gate or
        /// time dimension here.
        /// </summary>
        public List<IFeatureData> GetGroupStaDataForScatter(string sourceName, decimal dose, int series)
        {
            this.SetGroupSTAData(sourceName);
            if (this.groupSTADatasDic[sourceName] != null)
            {
                return this.groupSTADatasDic[sourceName].Where(item =>
               {
                   return
                   (int)item.DataDic[ReagentInfo.GetWellSeriesColmunName()] == series
                   && (decimal)item.DataDic[ReagentInfo.GetDoseColmunName()] == dose;
               }).ToList();
            }

            return null;
        }

        /// <summary>
        /// Rows of one series ordered by dose ascending.
        /// </summary>
        public List<IFeatureData> GetGroupStaDataForDoseLine(string sourceName, int series)
        {
            this.SetGroupSTAData(sourceName);
            if (this.groupSTADatasDic[sourceName] != null)
            {
                return this.groupSTADatasDic[sourceName]
                    .Where(item =>
                    {
                        return
                        (int)item.DataDic[ReagentInfo.GetWellSeriesColmunName()] == series;
                    })
                    .OrderBy(item => (decimal)item.DataDic[ReagentInfo.GetDoseColmunName()])
                    .ToList();
            }
            return null;
        }

        /// <summary>
        /// Same filter as GetGroupStaDataForScatter, taking the dose as doseAmount.
        /// </summary>
        public List<IFeatureData> GetGroupStaDataForHeatMap(string sourceName, decimal doseAmount, int series)
        {
            this.SetGroupSTAData(sourceName);
            if (this.groupSTADatasDic[sourceName] != null)
            {
                return this.groupSTADatasDic[sourceName].Where(item =>
                {
                    return
                    (int)item.DataDic[ReagentInfo.GetWellSeriesColmunName()] == series
                    && (decimal)item.DataDic[ReagentInfo.GetDoseColmunName()] == doseAmount;
                }).ToList();
            }
            return null;
        }

        /// <summary>
        /// Unlike the time-based min/max queries, this has no gate loop and does not read the
        /// preview flag; it makes one base query, and an empty result becomes null.
        /// </summary>
        public List<IFeatureData> GetGroupStaDataForMinMax(string sourceName, List<int> series, List<decimal> doses)
        {
            List<IFeatureData> returnDatas = new List<IFeatureData>();
            HashSet<int> seriesHash = new HashSet<int>();
            foreach (var sc in series)
            {
                seriesHash.Add(sc);
            }

            HashSet<decimal> doseHash = new HashSet<decimal>();
            foreach (var dose in doses)
            {
                doseHash.Add(dose);
            }
            var datasInGate = this.GetGroupStaDataForMinMaxBase(sourceName, seriesHash, doseHash);
            if (datasInGate != null && datasInGate.Count() != 0)
            {
                returnDatas.AddRange(datasInGate.ToList());
            }
            if (returnDatas.Count != 0)
            {
                return returnDatas;
            }
            else
            {
                return null;
            }
        }
        /// <summary>
        /// Keeps rows whose series and dose are both in the requested sets, comparing doses by
        /// decimal value.
        /// </summary>
        private List<IFeatureData> GetGroupStaDataForMinMaxBase(string sourceName, HashSet<int> seriesHash, HashSet<decimal> doseHash)
        {
            this.SetGroupSTAData(sourceName);
            if (this.groupSTADatasDic[sourceName] != null)
            {
                return this.groupSTADatasDic[sourceName].Where(item =>
                {
                    return
                    seriesHash.Contains((int)item.DataDic[ReagentInfo.GetWellSeriesColmunName()])
                    && doseHash.Contains((decimal)item.DataDic[ReagentInfo.GetDoseColmunName()]);
                }).ToList();
            }
            return null;
        }

        /// <summary>
        /// Rows of one well from the per-source cache. An empty query result is cached as an empty
        /// list, so this returns an empty list in that case and null only when the query returned
        /// null.
        /// </summary>
        public List<IFeatureData> GetStaData(string sourceName, int wellID)
        {
            this.SetSTAData(sourceName);
            if (this.staDatasDic[sourceName] != null)
            {
                return this.staDatasDic[sourceName].Where(item =>
                {
                    return
                    (int)item.DataDic[TimeSTAData.GetWellIDColmunName()] == wellID;
                }).ToList();
            }
            return null;

        }

        /// <summary>
        /// Rows for any of the given wells; an empty result becomes null, unlike GetStaData.
        /// </summary>
        public List<IFeatureData> GetStaDataForMinMax(string sourceName, List<int> wellIDs)
        {
            List<IFeatureData> returnDatas = new List<IFeatureData>();
            HashSet<int> wellHash = new HashSet<int>();
            foreach (var wellID in wellIDs)
            {
                wellHash.Add(wellID);
            }
            var datasInGate = this.GetStaDataForMinMaxBase(sourceName, wellHash);
            if (datasInGate != null && datasInGate.Count() != 0)
            {
                returnDatas.AddRange(datasInGate.ToList());
            }
            if (returnDatas.Count != 0)
            {
                return returnDatas;
            }
            else
            {
                return null;
            }
        }
        private List<IFeatureData> GetStaDataForMinMaxBase(string sourceName, HashSet<int> wellHash)
        {
            this.SetSTAData(sourceName);
            if (this.staDatasDic[sourceName] != null)
            {
                return this.staDatasDic[sourceName].Where(item =>
                {
                    return
                    wellHash.Contains((int)item.DataDic[STAData.GetWellIDColmunName()]);
                }).ToList();
            }
            return null;
        }

        /// <summary>
        /// Converts the elapsed time stored for a time point into a TimeSpan. It takes the well of
        /// the first row at the earliest time point and reads that well's row at the requested
        /// time, so a single well stands for all. It returns null if the ungated time table is
        /// empty or that well has no row at the time.
        /// </summary>
        public TimeSpan? GetTimeStampInfo(string sourceName, int time)
        {
            var key = new Tuple<string, string>(sourceName, null);
            this.SetTimeSTAData(sourceName, null, key);
            if (this.timeSTADatasDic[key] != null)
            {
                // Min never sees an empty list here, because SetTimeSTAData caches empty results
                // as null and the check above stops them.
                var analysisFirstTimePoint = this.timeSTADatasDic[key].Min(item => (int)item.DataDic[TimeSTAData.GetTimePointColmunName()]);
                var firstData = this.timeSTADatasDic[key].Where(item => (int)item.DataDic[TimeSTAData.GetTimePointColmunName()] == analysisFirstTimePoint).First();
                //TimeSlider用なのでWell無視！
                //若干遅いかも
                var data = this.timeSTADatasDic[key].Where(item => (int)item.DataDic[TimeSTAData.GetTimePointColmunName()] == time && (int)item.DataDic[TimeSTAData.GetWellIDColmunName()] == (int)firstData.DataDic[TimeSTAData.GetWellIDColmunName()]);
                // A time point with no row for that well leaves firstTimeData null, and the method
                // returns null.
                var firstTimeData = data == null || data.Count() == 0 ? null : data.First();
                if (firstData != null && firstTimeData != null)
                {
                    // The value is split as milliseconds: 90061001 gives 1 ms, 90061 s, so 1 s and
                    // 1501 min, so 1 min and 25 h, so 1 h and 1 day, which is 1.01:01:01.001.
                    var el = (long)Convert.ChangeType(firstTimeData.DataDic[TimeSTAData.GetElapsdTimeColmunName()], typeof(long));
                    var mlSEcondEl = el % 1000;
                    var firstSecondEl = el / 1000;
                    var secondEl = firstSecondEl % 60;
                    var firstMinEl = firstSecondEl / 60;
                    var minEl = firstMinEl % 60;
                    var firstHourEl = firstMinEl / 60;
                    var hourEl = firstHourEl % 24;
                    var dayEl = firstHourEl / 24;
                    return new TimeSpan((int)dayEl, (int)hourEl, (int)minEl, (int)secondEl, (int)mlSEcondEl);
                }
                return null;
            }
            return null;
        }

        /// <summary>
        /// Largest track ID across all sources among tracks grouped so far by
        /// GetTrackingNumbersInWell, or 0 when none are grouped; it reflects only wells already
        /// loaded.
        /// </summary>
        public long MaxTrackNumber()
        {
            if (this.objectDatasTrackingDic.Keys.Count == 0)
            {
                return 0;
            }
            return this.objectDatasTrackingDic.Keys.Max(item => item.Item2);
        }

        /// <summary>
        /// Counts the named table's rows directly in the database, bypassing every cache; it needs
        /// Initialize with a non-null database.
        /// </summary>
        public bool IsExistData(string tableName)
        {
            return this.fDB.GetRowCount(tableName) > 0;
        }

        /// <summary>
        /// Loads ungated object rows for the missing part of a well × time grid in one query. A
        /// time is fetched if any given well lacks it, and a well if any given time lacks it, so
        /// pairs already cached may be read again but only previously missing pairs are filled.
        /// Example: wells [1, 2] and times [5, 6] with only (1, 5) cached query all four pairs, and
        /// the rows for (1, 5) are dropped. Each filled pair gets an entry even without rows, so an
        /// empty well is not queried again.
        /// </summary>
        public void SetObjectData(string sourceName, List<int> wellIDs, List<int> times)
        {
            var idColumnName = ObjectData.GetIDColumnName();
            var timePointColname = ObjectData.GetTimePointColumnName();
            var wellIDClomname = ObjectData.GetWellIDColumnName();

            // Both are lazy queries over objectDatasWellDic, so each Count() or ToList() reruns
            // them against the cache's current contents.
            var notSetTimes = times.Where(t =>
                {
                    foreach (var wellID in wellIDs)
                    {
                        var objectKey = new Tuple<string, string, int, int>(sourceName, null, wellID, t);
                        if (this.objectDatasWellDic.ContainsKey(objectKey) == false)
                        {
                            return true;
                        }
                    }
                    return false;
                });

            var notSetWells = wellIDs.Where(wellID =>
                {
                    foreach (var t in times)
                    {
                        var objectKey = new Tuple<string, string, int, int>(sourceName, null, wellID, t);
                        if (this.objectDatasWellDic.ContainsKey(objectKey) == false)
                        {
                            return true;
                        }
                    }
                    return false;
                });

            if ((notSetTimes == null || notSetTimes.Count() == 0) && (notSetWells == null || notSetWells.Count() == 0))
            {
                return;
            }

            // One database query covers the whole product of missing wells and times, taken before
            // any keys are added below.
            List<ObjectData> objectDatas = this.fDB.SelectObjectMultiInTimeInWell(sourceName, 1/*dummy*/, notSetWells.ToList(), notSetTimes.ToList(), false);

            // Collects, as (time, well), only the pairs missing before this call, so rows for
            // pairs already cached are not appended twice.
            HashSet<Tuple<int, int>> containKeys = new HashSet<Tuple<int, int>>();
            foreach (var t in notSetTimes.ToList())
            {
                foreach (var wellID in notSetWells.ToList())
                {
                    var objectKey = new Tuple<string, string, int, int>(sourceName, null, wellID, t);
                    if (this.objectDatasWellDic.ContainsKey(objectKey) == false)
                    {
                        containKeys.Add(new Tuple<int, int>(t, wellID));
                        this.objectDatasWellDic.Add(objectKey, new List<IFeatureData>());
                    }
                }
            }

            foreach (var objectData in objectDatas)
            {
                // This key is ordered (time, well) to match containKeys, while the cache key is
                // ordered (source, gate, well, time).
                var hashKey = new Tuple<int, int>(objectData.TimePoint, objectData.WellID);
                if (containKeys.Contains(hashKey))
                {
                    var objectKey = new Tuple<string, string, int, int>(sourceName, null, objectData.WellID, objectData.TimePoint);
                    this.objectDatasWellDic[objectKey].Add(objectData);

                    var idKey = new Tuple<string, long>(sourceName, objectData.ID);
                    this.objectDatasIDDic[idKey] = objectData;
                }
            }

        }

        /// <summary>
        /// Builds gate subsets from ungated rows that are already loaded. For each non-null gate
        /// missing any well/time pair, it queries that gate's object IDs and keeps, per pair, the
        /// ungated rows whose ID is among them. It does nothing while preview is on. Every pair's
        /// ungated rows must already be cached, or the lookup below throws KeyNotFoundException.
        /// </summary>
        public void SetObjectGateData(string sourceName, List<int> wellIDs, List<int> times, List<string> gates)
        {
            if (this.isPreviewGateFlag)
            {
                return;
            }

            List<string> gateReals = new List<string>();
            foreach (var gate in gates)
            {
                if (gate != null)
                {
                    gateReals.Add(gate);
                }
            }
            var idColumnName = ObjectData.GetIDColumnName();
            var timePointColname = ObjectData.GetTimePointColumnName();
            var wellIDClomname = ObjectData.GetWellIDColumnName();

            // Lazy filter, enumerated again by the foreach below; a gate name repeated in the list
            // is fetched only once, because the keys added for its first occurrence make the later
            // check false.
            var notSetGate = gateReals.Where(gate =>
            {
                foreach (var t in times)
                {
                    foreach (var wellID in wellIDs)
                    {
                        var objectKey = new Tuple<string, string, int, int>(sourceName, gate, wellID, t);
                        if (this.objectDatasWellDic.ContainsKey(objectKey) == false)
                        {
                            return true;
                        }
                    }
                }
                return false;
            });

            if (notSetGate == null || notSetGate.Count() == 0)
            {
                return;
            }

            foreach (var gate in notSetGate)
            {
                // One query per gate covering every requested well and time, not only the pairs
                // still missing for that gate.
                List<ObjectGateData> gateDatas = this.fDB.SelectGateMultiInTimeInWell(sourceName, gate, 1/*dummy*/, wellIDs, times);

                HashSet<Tuple<int, int>> containKeys = new HashSet<Tuple<int, int>>();
                // One ID set per requested (time, well) pair; query rows for any other pair are
                // ignored. A well or time repeated in the input makes Add throw ArgumentException.
                Dictionary<Tuple<int, int>, HashSet<long>> objectIDsDic = new Dictionary<Tuple<int, int>, HashSet<long>>();

                foreach (var t in times)
                {
                    foreach (var wellID in wellIDs)
                    {
                        objectIDsDic.Add(new Tuple<int, int>(t, wellID), new HashSet<long>());
                    }
                }

                foreach (var gateData in gateDatas)
                {
                    var hashKey = new Tuple<int, int>(gateData.TimePoint, gateData.WellID);
                    if (objectIDsDic.ContainsKey(hashKey))
                    {
                        objectIDsDic[hashKey].Add(gateData.ObjectID);
                    }
                }

                foreach (var t in times)
                {
                    foreach (var wellID in wellIDs)
                    {
                        var objectGateKey = new Tuple<string, string, int, int>(sourceName, gate, wellID, t);
                        // Pairs that already hold a subset for this gate keep it; only missing
                        // pairs are filled.
                        if (this.objectDatasWellDic.ContainsKey(objectGateKey) == false)
                        {
                            var timeWellKey = new Tuple<int, int>(t, wellID);
                            var objectKey = new Tuple<string, string, int, int>(sourceName, null, wellID, t);
                            var objectDatas = this.objectDatasWellDic[objectKey];
                            var objectIDs = objectIDsDic[timeWellKey];
                            var pickUpObjectDatas = objectDatas.Where(item =>
                                {
                                    // Matches the gate's object IDs against each ungated row's ID
                                    // column, so the subset keeps the same row objects rather than
                                    // copies.
                                    return objectIDs.Contains((long)item.DataDic[idColumnName]);
                                }).ToList();

                            this.objectDatasWellDic[objectGateKey] = pickUpObjectDatas;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Runs once per source and well. It concatenates the ungated rows of every given time,
        /// groups them by track ID, records the well's distinct track IDs, and stores each group
        /// under (source, track ID). A track ID already grouped from another well keeps its first
        /// group, so groups are not merged across wells.
        /// </summary>
        private void SetObjectDataInTracking(string sourceName, int wellID, List<int> times)
        {
            var key = new Tuple<string, int>(sourceName, wellID);
            if (this.trackingNumberDic.ContainsKey(key) == false)
            {
                List<IFeatureData> objectDatasInWell = new List<IFeatureData>();
                //Tracking gate　非対応
                foreach (var t in times)
                {
                    var objectKey = new Tuple<string, string, int, int>(sourceName, null, wellID, t);
                    // Every time in the list must already have an ungated entry, which
                    // GetTrackingNumbersInWell ensures before calling.
                    objectDatasInWell.AddRange(this.objectDatasWellDic[objectKey]);
                }

                Dictionary<long, List<IFeatureData>> kindOfTrackObject = new Dictionary<long, List<IFeatureData>>();
                // Rows of one track from different time points fall into one group, in the order
                // of the times list.
                foreach (var data in objectDatasInWell)
                {
                    var trackId = (long)data.DataDic[ObjectData.GetTrackIDColumnName()];
                    if (kindOfTrackObject.ContainsKey(trackId) == false)
                    {
                        kindOfTrackObject.Add(trackId, new List<IFeatureData>());
                    }
                    kindOfTrackObject[trackId].Add(data);
                }
                this.trackingNumberDic.Add(key, kindOfTrackObject.Keys.ToList());

                foreach (var pair in kindOfTrackObject)
                {
                    var objectKey = new Tuple<string, long>(sourceName, pair.Key);
                    if (this.objectDatasTrackingDic.ContainsKey(objectKey) == false)
                    {
                        this.objectDatasTrackingDic.Add(objectKey, pair.Value);
                    }
                }
            }
        }

        /// <summary>
        /// Loads tracking rows for the wells not yet cached in a single query. Each such well gets
        /// a list even when no rows come back, so it is not queried again. Rows are indexed both by
        /// well and by (source, ID), and the ID index overwrites on repeated IDs.
        /// </summary>
        public void SetTrackingObjectData(string sourceName, List<int> wellIDs)
        {
            var notSetWells = wellIDs.Where(wellID =>
                {
                    var key = new Tuple<string, int>(sourceName, wellID);
                    if (this.trackingDatasWellDic.ContainsKey(key) == false)
                    {
                        return true;
                    }
                    return false;
                });

            // notSetWells is lazy; Count() here and ToList() below each rerun it, and both run
            // before any well key is added.
            if (notSetWells == null || notSetWells.Count() == 0)
            {
                return;
            }

            List<ObjectTrackingData> objectDatas = this.fDB.SelectTrackingObjectMultiInWell(sourceName, 1/*dummy*/, notSetWells.ToList());

            HashSet<int> containKeys = new HashSet<int>();
            // A well listed twice in wellIDs appears twice here, and the second Add throws
            // ArgumentException.
            foreach (var wellID in notSetWells.ToList())
            {
                var objectKey = new Tuple<string, int>(sourceName, wellID);
                containKeys.Add(wellID);
                this.trackingDatasWellDic.Add(objectKey, new List<IFeatureData>());
            }

            foreach (var objectData in objectDatas)
            {
                if (containKeys.Contains(objectData.WellID))
                {
                    var objectKey = new Tuple<string, int>(sourceName, objectData.WellID);
                    this.trackingDatasWellDic[objectKey].Add(objectData);
                    var idKey = new Tuple<string, long>(sourceName, objectData.ID);
                    this.trackingDatasIDDic[idKey] = objectData;
                }
            }


        }

        /// <summary>
        /// Loads the rows of one source and gate once. para must equal (sourceName, gate), because
        /// it is the cache key while the other two arguments drive the query.
        /// </summary>
        public void SetTimeSTAData(string sourceName, string gate, Tuple<string, string> para)
        {
            if (this.timeSTADatasDic.ContainsKey(para) == false)
            {
                List<TimeSTAData> timeSTADatas = this.fDB.SelectTimeSTAData(sourceName, gate, 1/*dummy*/);
                if (timeSTADatas == null || timeSTADatas.Count == 0)
                {
                    // A null or empty result is cached as null, so the database is not asked again. Getters
                    // then return null until Initialize or ClearGateData removes the entry.
                    this.timeSTADatasDic.Add(para, null);
                    return;
                }
                List<IFeatureData> featureDatas = new List<IFeatureData>();
                // Missing gate-score columns are found from the first row only and added to every
                // row as null, so all rows share the column set in timeSTAGateScoreColumnNames.
                var firstTimesSta = timeSTADatas.First();
                List<string> notContainsGateScore = new List<string>();
                foreach (var columnName in this.timeSTAGateScoreColumnNames)
                {
                    if (firstTimesSta.DataDic.ContainsKey(columnName) == false)
                    {
                        notContainsGateScore.Add(columnName);
                    }
                }
                foreach (var timeSTAData in timeSTADatas)
                {
                    //gate強制スコア
                    foreach (var columnName in notContainsGateScore)
                    {
                        // Add throws ArgumentException for a row that already holds one of these
                        // columns.
                        timeSTAData.DataDic.Add(columnName, null);
                    }
                    featureDatas.Add(timeSTAData);
                }
                this.timeSTADatasDic.Add(para, featureDatas);
            }
        }

        /// <summary>
        /// Works like SetTimeSTAData, but each row also receives dose and well-series columns from
        /// the reagent with the same well group ID. Reagents are read before the empty check, so
        /// they are fetched even when no rows come back.
        /// </summary>
        public void SetGroupTimeSTAData(string sourceName, string gate, Tuple<string, string> para)
        {
            if (this.groupTimeSTADatasDic.ContainsKey(para) == false)
            {
                List<GroupTimeSTAData> groupTimeSTADatas = this.fDB.SelectGroupTimeSTAData(sourceName, gate, 1);
                //bulkStaからとると濃度情報がない！
                List<ReagentInfo> reagents = this.fDB.GetReagent(1);
                if (groupTimeSTADatas == null || (groupTimeSTADatas != null && groupTimeSTADatas.Count == 0))
                {
                    this.groupTimeSTADatasDic.Add(para, null);
                    return;
                }

                List<IFeatureData> featureDatas = new List<IFeatureData>();

                //datarowにあるかチェック
                var firstData = groupTimeSTADatas.First();
                var notContainColumnInData = new List<string>();
                foreach (var gatesScElement in this.timeSTAGateScoreColumnNames)
                {
                    if (firstData.DataDic.ContainsKey(gatesScElement) == false)
                    {
                        notContainColumnInData.Add(gatesScElement);
                    }
                }

                foreach (var timeSTAData in groupTimeSTADatas)
                {
                    // First throws InvalidOperationException when no reagent has the row's well
                    // group ID; nothing is then cached for the key, so the next call queries
                    // again.
                    var reagent = reagents.Where(r => r.WellGroupID.Value == (int)timeSTAData.DataDic[GroupTimeSTAData.GetWellGroupIDColmunName()]).First();
                    //relate reagent
                    timeSTAData.DataDic.Add(ReagentInfo.GetDoseColmunName(), reagent.DoseAmount.Value);
                    timeSTAData.DataDic.Add(ReagentInfo.GetWellSeriesColmunName(), reagent.WellSeries.Value);
                    foreach (var gateScElementColumnName in notContainColumnInData)
                    {
                        timeSTAData.DataDic.Add(gateScElementColumnName, null);
                    }
                    featureDatas.Add(timeSTAData);
                }
                this.groupTimeSTADatasDic.Add(para, featureDatas);
            }
        }

        /// <summary>
        /// Only a null result is cached as null; an empty result is cached as an empty list, so its
        /// getters then return empty lists rather than null.
        /// </summary>
        public void SetSTAData(string sourceName)
        {
            if (this.staDatasDic.ContainsKey(sourceName) == false)
            {
                List<STAData> datas = this.fDB.SelectSTAData(sourceName, 1/*dummy*/);
                if (datas == null)
                {
                    this.staDatasDic.Add(sourceName, null);
                    return;
                }
                List<IFeatureData> featureDatas = new List<IFeatureData>();

                foreach (var data in datas)
                {
                    featureDatas.Add(data);
                }
                this.staDatasDic.Add(sourceName, featureDatas);
            }
        }
        /// <summary>
        /// Per source only, with no gate. Rows gain reagent dose and series like the group-time
        /// rows, but missing gate-score columns are not added, and only a null query result is
        /// cached as null.
        /// </summary>
        public void SetGroupSTAData(string sourceName)
        {
            if (this.groupSTADatasDic.ContainsKey(sourceName) == false)
            {
                List<GroupSTAData> groupStaDatas = this.fDB.SelectGroupSTAData(sourceName, 1);
                //bulkStaからとると濃度情報がない！
                List<ReagentInfo> reagents = this.fDB.GetReagent(1);
                if (groupStaDatas == null)
                {
                    this.groupSTADatasDic.Add(sourceName, null);
                    return;
                }

                List<IFeatureData> featureDatas = new List<IFeatureData>();
                foreach (var groupStaData in groupStaDatas)
                {
                    // First throws InvalidOperationException when no reagent matches the row's
                    // well group ID, and the source is then left uncached.
                    var reagent = reagents.Where(r => r.WellGroupID.Value == (int)groupStaData.DataDic[GroupSTAData.GetWellGroupIDColmunName()]).First();
                    //relate reagent
                    groupStaData.DataDic.Add(ReagentInfo.GetDoseColmunName(), reagent.DoseAmount.Value);
                    groupStaData.DataDic.Add(ReagentInfo.GetWellSeriesColmunName(), reagent.WellSeries.Value);
                    featureDatas.Add(groupStaData);
                }

                this.groupSTADatasDic.Add(sourceName, featureDatas);
            }
        }
    }
}
