/*
 * Manages one SQLite region database file and reads and writes its seven tables: DBInfo,
 * AnalysisRange, Location, and the Detect, Link, Gate and Tracking results. Create builds a new
 * file and its tables, and Open attaches to an existing non-empty file. The DBInfo and
 * AnalysisRange rows are loaded on first use and cached, and their Set methods clear the cache.
 * Lookups by column, row, field, timepoint and z go through GetLocationIDList and
 * GetLocation_Main, which first check the request against the analysis range; the result tables
 * are then filtered by the matching Location IDs. Every database call runs under lockObjeDB, and
 * writes run inside a transaction that this class commits or rolls back only when it started that
 * transaction itself.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Welbetor.LS.Utility.SQLite;

namespace Welbetor.LS.PFAnalysis.Region
{
    /// <summary>
    /// リージョンDBクラス。
    /// </summary>
    public class RegionDB : IDisposable
    {
        #region Fild

        /// <summary>
        /// Single connection wrapper for this instance; Dispose releases it.
        /// </summary>
        private DatabaseAccessor accessor = new DatabaseAccessor();
        /// <summary>
        /// Cached DBInfo row; null means it must be loaded on the next read.
        /// </summary>
        private DBInfo dbInfo;
        /// <summary>
        /// Cached AnalysisRange row; SetAnalysisRange resets it to null.
        /// </summary>
        private AnalysisRange range;
        /// <summary>
        /// Guards every accessor call on this instance. C# lock is reentrant, so methods that
        /// already hold it can call GetLocationIDList, which locks again.
        /// </summary>
        private object lockObjeDB = new object();

        #endregion

        #region Constractur

        /// <summary>
        /// 新規リージョンDBを作成する。
        /// </summary>
        /// <param name="path">DBのパス。</param>
        /// <returns>結果。</returns>
        public static RegionDB Create(string path)
        {
            // An existing file is never overwritten; Open must be used for it.
            if (File.Exists(path))
            {
                throw new Exception("File already exists.");
            }

            var instance = new RegionDB();

            // DB作成
            if (!instance.accessor.CreateDB(path))
            {
                throw new Exception("Create database error.");
            }

            // If any table cannot be created, the half-built file is closed and deleted, so a
            // failed Create leaves no file that Open would later accept.
            if (!instance.Initialize().Result)
            {
                // The connection is released first, because an open handle could make the delete
                // below fail.
                instance.Dispose();
                // The message says whether the file could also be removed after the failed
                // initialization.
                if (RemoveFile(path))
                {
                    throw new Exception("Initialize database error.");
                }
                else
                {
                    throw new Exception("Initialize database error and failed delete file.");
                }
            }

            return instance;
        }

        /// <summary>
        /// ファイルを削除する。<br/>
        /// ファイルを使用中の場合は50ms間隔でトライする。<br/>
        /// 最高5回トライする。<br/>
        /// </summary>
        /// <param name="path"></param>
        /// <returns>削除が最後までできなかったら偽</returns>
        private static bool RemoveFile(string path)
        {
            // Holds whether the last delete attempt threw.
            bool error = false;

            int c = 0;
            // Up to 5 attempts with a 50 ms wait after each failure, so a locked file is given
            // about 250 ms in total.
            int max = 5;

            do
            {
                try
                {
                    c++;
                    // File.Delete does not throw for a file that is already gone, so a missing
                    // file counts as success.
                    File.Delete(path);
                    error = false;
                }
                catch
                {
                    // Any exception is treated as a retryable failure. Example: attempts 1 to 4
                    // throw and attempt 5 succeeds, so error is false and the method returns true;
                    // if attempt 5 also throws, c equals max and the loop stops with false.
                    error = true;
                    System.Threading.Thread.Sleep(50);
                }
            } while (error && max > c);

            return !error;
        }

        /// <summary>
        /// 既存リージョンDBを開く。
        /// </summary>
        /// <param name="path">DBのパス。</param>
        /// <returns>結果。</returns>
        public static RegionDB Open(string path)
        {
            if (!File.Exists(path))
            {
                throw new Exception("File not found.");
            }

            var instance = new RegionDB();

            // The size is read because CheckConnect alone can succeed on a zero-length file.
            var info = new FileInfo(path);
            var length = info.Length;
            
            // 接続確認
            if (!instance.accessor.CheckConnect(path) ||
                length == 0)
            {
                // The length is checked only after CheckConnect succeeds, because || stops at the
                // first true operand; either failure gives the same message.
                throw new Exception("Open database error.");
            }


            return instance;
        }

        #endregion

        #region Property

        /// <summary>
        /// パス。
        /// </summary>
        public string Path
        {
            get
            {
                // Reports the path held by the accessor rather than a separate field, so it
                // follows whatever file the accessor is connected to.
                return this.accessor == null ? null : this.accessor.DatabasePath;
            }
        }

        /// <summary>
        /// ディレクトリ。
        /// </summary>
        private string Directory
        {
            get
            {
                return this.accessor == null ? null : System.IO.Path.GetDirectoryName(this.accessor.DatabasePath);
            }
        }

        /// <summary>
        /// DB情報。
        /// </summary>
        public DBInfo DBInfo
        {
            // Loaded once on first access; GetDBInfo throws if the row cannot be read, and that
            // exception leaves the cache null.
            get
            {
                if (this.dbInfo == null)
                {
                    this.dbInfo = this.GetDBInfo();
                }

                return this.dbInfo;
            }
        }

        /// <summary>
        /// 解析範囲情報。
        /// </summary>
        public AnalysisRange Range
        {
            // Loaded once like DBInfo; GetLocation_Main reads it on every lookup, so the cache
            // saves one query per call.
            get
            {
                if (this.range == null)
                {
                    this.range = this.GetAnalysisRange();
                }

                return this.range;
            }
        }

        #endregion

        #region Method

        #region Public Method

        #region テーブル

        /// <summary>
        /// 初期化
        /// </summary>
        private ResultObj Initialize()
        {
            // Starts true so the && chain below stops at the first CreateTable that returns false
            // and creates no later tables.
            var ret = new ResultObj(true, DateTimeOffset.Now);

            // Tables are created in a fixed order: DBInfo, AnalysisRange, Location, then the four
            // result tables.
            ret.Result = ret.Result && this.accessor.CreateTable(DBInfo.GetTableStructure());
            ret.Result = ret.Result && this.accessor.CreateTable(AnalysisRange.GetTableStructure());
            ret.Result = ret.Result && this.accessor.CreateTable(Location.GetTableStructure());
            ret.Result = ret.Result && this.accessor.CreateTable(DetectResult.GetTableStructure());
            ret.Result = ret.Result && this.accessor.CreateTable(LinkResult.GetTableStructure());
            ret.Result = ret.Result && this.accessor.CreateTable(GateResult.GetTableStructure());
            ret.Result = ret.Result && this.accessor.CreateTable(TrackingResult.GetTableStructure());

            return ret;

        }

        #region トランザクション

        /// <summary>
        /// トランザクション開始
        /// </summary>
        private bool BeginTransaction()
        {
            bool doTransaction = false;
            // When a transaction is already open, this call does not start another and returns
            // false, so the caller that opened it keeps the commit or rollback decision.
            if (!this.accessor.IsTransaction)
            {
                this.accessor.BeginTransaction();
                doTransaction = true;
            }
            return doTransaction;
        }

        /// <summary>
        /// トランザクション終了
        /// </summary>
        private void EndTransaction(bool doTransaction, ResultObj result)
        {
            // Only the call that began the transaction ends it; otherwise the result is left for
            // the outer transaction.
            if (doTransaction)
            {
                // A true Result commits everything done since BeginTransaction, and a false one
                // undoes it.
                if (result.Result)
                {
                    // コミット
                    this.accessor.Commit();
                }
                else
                {
                    // ロールバック
                    this.accessor.Rollback();
                }
            }
        }

        #endregion

        #region DBInfo テーブル


        /// <summary>
        /// DB情報を取得する。
        /// </summary>
        /// <returns></returns>
        private DBInfo GetDBInfo()
        {
            DBInfo ret = null;

            lock (this.lockObjeDB)
            {
                System.Data.DataTable dt;
                var rs = this.accessor.Select("DBInfo", out dt);
                if (rs)
                {
                    // The row is parsed only when the select succeeded; dt is disposed right after
                    // parsing.
                    ret = DBInfo.GetInstance(dt);
                    dt.Dispose();
                }
                
                // A failed select and a null result from GetInstance both raise the same
                // exception, so DBInfo is never cached as null.
                if (!rs || ret == null)
                {
                    throw new Exception("DBInfo table select error.");
                }
            }

            return ret;
        }

        /// <summary>
        /// DB情報を保存する。
        /// </summary>
        /// <returns></returns>
        public ResultObj SetDBInfo(DBInfo info)
        {
            // accessor is set by its field initializer, so this check only guards a null accessor.
            if (this.accessor == null)
            {
                return ResultObj.NothingDatabase;
            }

            var ret = new ResultObj(true, DateTimeOffset.Now);

            // The whole replace runs under the lock and in one transaction, so no reader sees the
            // table between the delete and the insert.
            lock (this.lockObjeDB)
            {
                bool doTransaction = this.BeginTransaction();

                try
                {
                    // 一度削除
                    this.accessor.DeleteAllData("DBInfo");
                    // After the delete this insert leaves only the given row in the table, and
                    // GetDBInfo parses the table from that row.
                    this.accessor.Insert("DBInfo", (Dictionary<string, object>)null, info.GetDBInsertValue());

                    // Clearing the cache makes the next DBInfo read load the new row from the
                    // database.
                    this.dbInfo = null;
                }
                catch (Exception e)
                {
                    // Result becomes false only when a call throws; the rollback below then also
                    // undoes the delete if this call owns the transaction.
                    ret.Result = false;
                    ret.Exception = e;
                }

                ret.ReturnTime = DateTime.Now;

                this.EndTransaction(doTransaction, ret);
            }

            return ret;
        }

        #endregion

        #region 解析範囲情報 テーブル

        /// <summary>
        /// 解析範囲情報を取得する。
        /// </summary>
        /// <returns></returns>
        private AnalysisRange GetAnalysisRange()
        {
            AnalysisRange ret = null;

            lock (this.lockObjeDB)
            {
                System.Data.DataTable dt;
                var rs = this.accessor.Select("AnalysisRange", out dt);
                if (rs)
                {
                    ret = AnalysisRange.GetInstance(dt);
                    dt.Dispose();
                }
                                
                // Any select failure or unparsable row throws, and this exception also propagates
                // out of every location lookup that reads Range.
                if (!rs || ret == null)
                {
                    throw new Exception("AnalysisRange table select error.");
                }
            }

            return ret;
        }

        /// <summary>
        /// 解析範囲情報を保存する。
        /// </summary>
        /// <returns></returns>
        public ResultObj SetAnalysisRange(AnalysisRange info)
        {
            if (this.accessor == null)
            {
                return ResultObj.NothingDatabase;
            }

            var ret = new ResultObj(true, DateTimeOffset.Now);

            lock (this.lockObjeDB)
            {
                bool doTransaction = this.BeginTransaction();

                try
                {
                    // 一度削除
                    this.accessor.DeleteAllData("AnalysisRange");
                    // Delete and insert together keep a single analysis range row.
                    this.accessor.Insert("AnalysisRange", (Dictionary<string, object>)null, info.GetDBInsertValue());

                    // Forces GetLocation_Main to reload the new range on its next call.
                    this.range = null;
                }
                catch (Exception e)
                {
                    ret.Result = false;
                    ret.Exception = e;
                }

                ret.ReturnTime = DateTime.Now;

                this.EndTransaction(doTransaction, ret);
            }

            return ret;
        }

        #endregion

        #region Location テーブル

        /// <summary>
        /// 指定の情報のLocationが有効かを取得する。
        /// </summary>
        /// <param name="column">カラム（列）情報。</param>
        /// <param name="row">ロウ（行）情報。</param>
        /// <param name="field">フィールド情報。</param>
        /// <param name="timepoint">タイムポイント情報。</param>
        /// <param name="zIndex">Z情報。</param>
        /// <returns>取得結果。</returns>
        public bool GetIsValidLocation(int column, int row, int field, int timepoint, int zIndex)
        {
            // True when at least one Location row matches; the int zIndex is passed as a non-null
            // value, so z takes part in the filter when EnabledZIndex is set.
            return this.GetLocationIDList(column, row, field, timepoint, zIndex).Count > 0;
        }

        /// <summary>
        /// 指定の情報のLocation.IDのリストを取得する。
        /// </summary>
        /// <param name="column">カラム（列）情報。</param>
        /// <param name="row">ロウ（行）情報。</param>
        /// <param name="field">フィールド情報。</param>
        /// <param name="timepoint">タイムポイント情報。</param>
        /// <param name="zIndex">Z情報。</param>
        /// <returns>取得したリスト。</returns>
        private List<int> GetLocationIDList(int column, int row, int field, int timepoint, int? zIndex)
        {
            var ret = new List<int>();

            lock (this.lockObjeDB)
            {
                // Only the ID column is fetched, because callers need the IDs alone.
                var colList = new List<string>() { Location.CID.Name };
                var dt = this.GetLocation_Main(colList, column, row, field, timepoint, zIndex);
                // A null table means the request lay outside the analysis range, and the result is
                // an empty list.
                if (dt != null)
                {
                    foreach (var dr in dt.Rows.Cast<System.Data.DataRow>())
                    {
                        // SQLite integer columns come back as long, so the value is unboxed as
                        // long before being narrowed to int.
                        ret.Add((int)(long)dr[Location.CID.Name]);
                    }
                    dt.Dispose();
                }
            }

            return ret;
        }

        /// <summary>
        /// 指定の情報のLocationを取得する。
        /// </summary>
        /// <remarks>
        /// EnabledZIndex = falseとzIndex = nullは、等価として扱われます。
        /// EnabledZIndex = trueとzIndex = 数値は、等価ではありません。
        /// </remarks>
        /// <param name="column">カラム（列）情報。</param>
        /// <param name="row">ロウ（行）情報。</param>
        /// <param name="field">フィールド情報。</param>
        /// <param name="timepoint">タイムポイント情報。</param>
        /// <param name="zIndex">Z情報。</param>
        /// <returns>取得したリスト。</returns>
        public List<Location> GetLocation(int column, int row, int field, int timepoint, int? zIndex)
        {
            var ret = new List<Location>();
            lock (this.lockObjeDB)
            {
                // Every column of the Location table is requested so Location.GetInstance can fill
                // complete objects.
                var colList = Location.GetTableStructure().ColumnDic.Keys.ToList();
                var dt = this.GetLocation_Main(colList, column, row, field, timepoint, zIndex);
                if (dt != null)
                {
                    // A request outside the analysis range leaves dt null and returns the empty
                    // list created above.
                    ret = Location.GetInstance(dt);
                    dt.Dispose();
                }
            }

            return ret;
        }

        /// <summary>
        /// 指定の情報のLocationを取得する。
        /// </summary>
        /// <param name="columnList">取得するカラムリスト。</param>
        /// <param name="column">カラム（列）情報。</param>
        /// <param name="row">ロウ（行）情報。</param>
        /// <param name="field">フィールド情報。</param>
        /// <param name="timepoint">タイムポイント情報。</param>
        /// <param name="zIndex">Z情報。</param>
        /// <returns>取得したリスト。</returns>
        private System.Data.DataTable GetLocation_Main(List<string> columnList, int column, int row, int field, int timepoint, int? zIndex)
        {

            // Reading Range can query the database and throws if the AnalysisRange table cannot be
            // read.
            var r = this.Range;

            // The z bounds are checked only when MinZ, MaxZ, StepZ and zIndex all have values;
            // StepZ must be present but is not used as a step here.
            if (r.MinZ != null && r.MaxZ != null && r.StepZ != null && zIndex != null)
            {
                // zの範囲チェック
                if (zIndex.Value < r.MinZ.Value)
                {
                    return null;
                }

                if (zIndex.Value > r.MaxZ.Value)
                {
                    return null;
                }
            }

            // Timepoint checks run only when minimum, maximum and step are all set; otherwise any
            // timepoint goes on to the query.
            if (r.MinTimepoint != null && r.MaxTimepoint != null && r.StepTimepoint != null)
            {
                if (timepoint < r.MinTimepoint.Value)
                {
                    return null;
                }

                // The timepoint must lie on the step grid from the minimum. Example: Min 0, Step
                // 2, Max 10 accepts 4, rejects 5 because (5 - 0) % 2 is 1, and rejects 12 as above
                // the maximum. A step of 0 makes % throw DivideByZeroException.
                if ((timepoint - r.MinTimepoint.Value) % r.StepTimepoint.Value != 0)
                {
                    return null;
                }

                if (timepoint > r.MaxTimepoint.Value)
                {
                    return null;
                }
            }

            // 条件作成
            var whereCondition = new List<Tuple<List<IColumnValue>, BasicSQLite.ColumnConnectionEnum>>();

            // The first group requires column, row and field to match together (AND).
            var listL1 = new List<IColumnValue>()
            {
                Location.CColumn.ToColumnValue(column),
                Location.CRow.ToColumnValue(row),
                Location.CFieldIndex.ToColumnValue(field)
            };

            // z is filtered only when the database records z and a value was given; otherwise rows
            // at every z match.
            if (this.DBInfo.EnabledZIndex && zIndex != null)
            {
                listL1.Add(Location.CZIndex.ToColumnValue(zIndex.Value));
            }

            whereCondition.Add(new Tuple<List<IColumnValue>, BasicSQLite.ColumnConnectionEnum>(listL1, BasicSQLite.ColumnConnectionEnum.AND));

            var listL2 = new List<IColumnValue>();
            // The second group puts a null timepoint condition and the requested timepoint under
            // OR.
            listL2.Add(Location.CTimePoint.ToColumnValue(null));
            listL2.Add(Location.CTimePoint.ToColumnValue(timepoint));

            whereCondition.Add(new Tuple<List<IColumnValue>, BasicSQLite.ColumnConnectionEnum>(listL2, BasicSQLite.ColumnConnectionEnum.OR));

            System.Data.DataTable dt = null;
            // The two groups are joined with AND, so a row needs the position match and one of the
            // timepoint conditions.
            var rs = this.accessor.Select("Location", out dt, columnList, this.accessor.CreateSelectWhere(whereCondition, BasicSQLite.ColumnConnectionEnum.AND), null);
            // A failed select throws instead of returning null, so null from this method always
            // means out of range.
            if (!rs)
            {
                throw new Exception("Location table select error.");
            }

            return dt;
        }

        /// <summary>
        /// Locationを保存する。
        /// </summary>
        /// <param name="location">保存するLocation。</param>
        /// <returns>結果。</returns>
        public ResultObj SetLocation(Location location)
        {
            if (this.accessor == null)
            {
                return ResultObj.NothingDatabase;
            }

            var ret = new ResultObj(true, DateTimeOffset.Now);

            lock (this.lockObjeDB)
            {
                // No transaction is opened here, so each Location insert stands alone unless the
                // caller already has one open.
                try
                {
                    long autoID = -1;
                    this.accessor.Insert("Location", location.GetColumnValue(), ref autoID);
                    // The ID SQLite assigned to the new row is returned to the caller in
                    // AutoSetID.
                    ret.AutoSetID = autoID;
                }
                catch (Exception e)
                {
                    ret.Result = false;
                    ret.Exception = e;
                }

                ret.ReturnTime = DateTime.Now;
            }

            return ret;
        }

        /// <summary>
        /// 解析ウエルリストを取得する。
        /// </summary>
        /// <returns>解析ウエルリスト</returns>
        public List<PointInt> GetAnalysisWellList()
        {
            var result = new List<PointInt>();

            lock (this.lockObjeDB)
            {
                // カラム（列）、ロウ（行）のみ取得する
                var colList = new List<string>()
                {
                    Location.CColumn.Name,
                    Location.CRow.Name
                };

                System.Data.DataTable dt = null;

                // Only column and row are fetched; each returned row becomes one PointInt.
                var rs = this.accessor.Select("Location", out dt, colList, null, null, colList);

                if (rs)
                {
                    foreach (var dr in dt.Rows.Cast<System.Data.DataRow>())
                    {
                        var r = new PointInt()
                        {
                            X = (int)(long)dr[Location.CColumn.Name],
                            Y = (int)(long)dr[Location.CRow.Name],
                        };
                        result.Add(r);
                    }
                }
                else
                {
                    // A failed select throws before dt is used, so the Dispose below only runs on
                    // success.
                    throw new Exception("Location table select error.");
                }

                dt.Dispose();
            }

            return result;
        }
        #endregion

        #region DetectResult テーブル

        /// <summary>
        /// リージョンを取得する。
        /// </summary>
        /// <param name="column">カラム（列）情報。</param>
        /// <param name="row">ロウ（行）情報。</param>
        /// <param name="field">フィールド情報。</param>
        /// <param name="timepoint">タイムポイント情報。</param>
        /// <param name="zIndex">Z情報。</param>
        /// <returns>取得結果。</returns>
        public Dictionary<string, YRegions> GetYRegions(int column, int row, int field, int timepoint, int? zIndex)
        {
            var ret = new Dictionary<string, YRegions>();
            
            lock (this.lockObjeDB)
            {

                // This call locks lockObjeDB again while already holding it, which the reentrant
                // lock allows.
                var loationIDList = this.GetLocationIDList(column, row, field, timepoint, zIndex);

                if (loationIDList.Count == 0)
                {
                    // Returning inside the lock block still releases the lock; no matching
                    // Location means no query against DetectResult.
                    return ret;
                }

                // Matches DetectResult rows whose location ID is any of the IDs found, which
                // covers several z levels when z is not filtered.
                var cond = new SelectColumnValue(DetectResult.CLocationID.Name, loationIDList, loationIDList.GetType(),
                    SelectColumnValue.ConditionEnum.IN);

                System.Data.DataTable dt;
                var rs = this.accessor.Select("DetectResult", out dt, DetectResult.GetTableStructure().ColumnDic.Keys.ToList(),
                    this.accessor.CreateSelectWhere(cond, BasicSQLite.ColumnConnectionEnum.AND), null);

                if (rs)
                {
                    var list = DetectResult.GetInstance(dt);
                    dt.Dispose();

                    foreach (DetectResult v in list)
                    {
                        // Dictionary.Add throws ArgumentException if two rows share a Name, so
                        // names must be unique within the matched locations.
                        ret.Add(v.Name, v.Data);
                    }
                }

                if (!rs)
                {
                    throw new Exception("DetectResult table select error.");
                }
            }

            return ret;
        }

        /// <summary>
        /// リージョンを保存する。
        /// </summary>
        /// <param name="list">保存するリージョン。</param>
        /// <returns>結果。</returns>
        public ResultObj SetDetectResult(IEnumerable<DetectResult> list)
        {
            if (this.accessor == null)
            {
                return ResultObj.NothingDatabase;
            }

            var ret = new ResultObj(true, DateTimeOffset.Now);

            lock (this.lockObjeDB)
            {
                bool doTransaction = this.BeginTransaction();

                try
                {
                    // Items are converted to binary in parallel before any database work; an
                    // exception in any item arrives as an AggregateException and is caught below.
                    System.Threading.Tasks.Parallel.ForEach(list, (item, loopState) =>
                        {
                            item.BinaryFromRegion();
                        });

                    // データ挿入
                    foreach (var item in list)
                    {
                        // Inserts run one at a time because the single accessor is used under the
                        // lock.
                        this.accessor.Insert("DetectResult", item.GetColumnValue());
                        // The binary is dropped right after its row is written, so only the item
                        // being inserted keeps it.
                        item.ResetBinary();
                    }

                }
                catch (Exception e)
                {
                    // A failure part way through leaves Result false, and EndTransaction rolls
                    // back rows already inserted when this call owns the transaction.
                    ret.Result = false;
                    ret.Exception = e;
                }

                ret.ReturnTime = DateTimeOffset.Now;

                this.EndTransaction(doTransaction, ret);

                return ret;
            }
        }

        #endregion

        #region LinkResult テーブル
        /// <summary>
        /// リンクを取得する。
        /// </summary>
        /// <param name="column">カラム（列）情報。</param>
        /// <param name="row">ロウ（行）情報。</param>
        /// <param name="field">フィールド情報。</param>
        /// <param name="timepoint">タイムポイント情報。</param>
        /// <param name="zIndex">Z情報。</param>
        /// <returns>取得結果。</returns>
        public Dictionary<string, LinkTrees> GetLinkTrees(int column, int row, int field, int timepoint, int? zIndex)
        {
            var ret = new Dictionary<string, LinkTrees>();
            lock (this.lockObjeDB)
            {

                // Same Location lookup as GetYRegions; an empty list returns an empty dictionary
                // without a query.
                var loationIDList = this.GetLocationIDList(column, row, field, timepoint, zIndex);

                if (loationIDList.Count == 0)
                {
                    return ret;
                }

                var cond = new SelectColumnValue(LinkResult.CLocationID.Name, loationIDList, loationIDList.GetType(),
                    SelectColumnValue.ConditionEnum.IN);

                System.Data.DataTable dt;
                var rs = this.accessor.Select("LinkResult", out dt, LinkResult.GetTableStructure().ColumnDic.Keys.ToList(),
                    this.accessor.CreateSelectWhere(cond, BasicSQLite.ColumnConnectionEnum.AND), null);

                if (rs)
                {
                    var list = LinkResult.GetInstance(dt);
                    dt.Dispose();

                    foreach (LinkResult v in list)
                    {
                        // Duplicate Name values among the matched rows make Dictionary.Add throw.
                        ret.Add(v.Name, v.Data);
                    }
                }

                if (!rs)
                {
                    throw new Exception("LinkResult table select error.");
                }
            }
            return ret;
        }

        /// <summary>
        /// リンクを保存する。
        /// </summary>
        /// <param name="list">結合前のリンクリスト。</param>
        /// <returns>結果。</returns>
        public ResultObj SetLinkResult(IEnumerable<LinkResult> list)
        {
            if (this.accessor == null)
            {
                return ResultObj.NothingDatabase;
            }

            var ret = new ResultObj(true, DateTimeOffset.Now);

            lock (this.lockObjeDB)
            {
                bool doTransaction = this.BeginTransaction();

                try
                {
                    // Links are converted to binary in parallel first, then inserted one by one
                    // under the lock.
                    System.Threading.Tasks.Parallel.ForEach(list, (item, loopState) =>
                        {
                            item.BinaryFromLink();
                        });

                    // データ挿入
                    foreach (var item in list)
                    {
                        // An exception here stops the loop; no later item is inserted and the
                        // transaction is rolled back when this call began it.
                        this.accessor.Insert("LinkResult", item.GetColumnValue());
                        item.ResetBinary();
                    }

                }
                catch (Exception e)
                {
                    ret.Result = false;
                    ret.Exception = e;
                }

                ret.ReturnTime = DateTimeOffset.Now;

                this.EndTransaction(doTransaction, ret);

                return ret;
            }
        }

        #endregion

        #region GateResult テーブル

        /// <summary>
        /// GateTreeを取得する。
        /// </summary>
        /// <param name="column">カラム（列）情報。</param>
        /// <param name="row">ロウ（行）情報。</param>
        /// <param name="field">フィールド情報。</param>
        /// <param name="timepoint">タイムポイント情報。</param>
        /// <param name="zIndex">Z情報。</param>
        /// <returns>取得結果。</returns>
        public Dictionary<string, GateTree> GetGateTreeDic(int column, int row, int field, int timepoint, int? zIndex)
        {
            var ret = new Dictionary<string, GateTree>();

            lock (this.lockObjeDB)
            {
                // カラム（列）、ロウ（行）、フィールド、タイムポイントで取得できるLocation.IDリストを取得
                var locationIDList = this.GetLocationIDList(column, row, field, timepoint, zIndex);

                // 0件の場合には早期リターン
                if (locationIDList.Count == 0)
                {
                    return ret;
                }

                // Selects GateResult rows for every matching Location ID in one IN query.
                var cond = new SelectColumnValue(GateResult.CLocationID.Name, locationIDList, locationIDList.GetType(),
                    SelectColumnValue.ConditionEnum.IN);

                System.Data.DataTable dt;
                var rs = this.accessor.Select("GateResult", out dt, GateResult.GetTableStructure().ColumnDic.Keys.ToList(),
                    this.accessor.CreateSelectWhere(cond, BasicSQLite.ColumnConnectionEnum.AND), null);

                if (rs)
                {
                    var list = GateResult.GetInstance(dt);
                    dt.Dispose();

                    foreach (var v in list)
                    {
                        // Each GateTree is keyed by its Name; a repeated Name throws and no
                        // dictionary is returned.
                        ret.Add(v.Name, v.Data);
                    }
                }

                if (!rs)
                {
                    throw new Exception("GateResult table select error.");
                }
            }

            return ret;
        }

        /// <summary>
        /// GateResultを保存する。
        /// </summary>
        /// <param name="list">GateResult出力データ。</param>
        /// <returns>結果。</returns>
        public ResultObj SetGateResult(IEnumerable<GateResult> list)
        {
            if (this.accessor == null)
            {
                return ResultObj.NothingDatabase;
            }

            var ret = new ResultObj(true, DateTimeOffset.Now);

            lock (this.lockObjeDB)
            {
                bool doTransaction = this.BeginTransaction();

                try
                {
                    // Gate trees are converted to binary in parallel before the sequential
                    // inserts.
                    System.Threading.Tasks.Parallel.ForEach(list, (item, loopState) =>
                        {
                            item.BinaryFromGate();
                        });

                    // データ挿入
                    foreach (var item in list)
                    {
                        this.accessor.Insert("GateResult", item.GetColumnValue());
                        item.ResetBinary();
                    }

                }
                catch (Exception e)
                {
                    ret.Result = false;
                    ret.Exception = e;
                }

                ret.ReturnTime = DateTimeOffset.Now;

                this.EndTransaction(doTransaction, ret);

                return ret;
            }
        }

        /// <summary>
        /// GateResultをすべて削除する。
        /// </summary>
        /// <returns></returns>
        public ResultObj DeleteGateResult()
        {
            if (this.accessor == null)
            {
                return ResultObj.NothingDatabase;
            }

            var ret = new ResultObj(true, DateTimeOffset.Now);

            lock (this.lockObjeDB)
            {
                bool doTransaction = this.BeginTransaction();

                try
                {
                    // Result comes from DeleteAllData's return value here, so a false return also
                    // rolls back when this call owns the transaction.
                    ret.Result = this.accessor.DeleteAllData("GateResult");
                }
                catch (Exception e)
                {
                    ret.Result = false;
                    ret.Exception = e;
                }

                ret.ReturnTime = DateTimeOffset.Now;

                this.EndTransaction(doTransaction, ret);

                return ret;
            }
        }

        #endregion

        #region TrackingResult テーブル

        /// <summary>
        /// TrackingObjectsを取得する。
        /// </summary>
        /// <param name="column">カラム（列）情報。</param>
        /// <param name="row">ロウ（行）情報。</param>
        /// <param name="field">フィールド情報。</param>
        /// <param name="timepoint">タイムポイント情報。</param>
        /// <param name="zIndex">Z情報。</param>
        /// <returns>取得結果。</returns>
        public Dictionary<string, TrackingObjects> GetTrackingObjectsDic(int column, int row, int field, int timepoint, int? zIndex)
        {
            var ret = new Dictionary<string, TrackingObjects>();

            lock (this.lockObjeDB)
            {
                // カラム（列）、ロウ（行）、フィールド、タイムポイントで取得できるLocation.IDリストを取得
                var locationIDList = this.GetLocationIDList(column, row, field, timepoint, zIndex);

                // 0件の場合には早期リターン
                if (locationIDList.Count == 0)
                {
                    // The Location IDs only decide whether the position exists; they are not used
                    // in the TrackingResult query.
                    return ret;
                }

                // TrackingResult is filtered by column, row and field directly and has no
                // timepoint condition, so rows for every timepoint at that position are returned.
                var cList = new List<IColumnValue>();
                cList.Add(TrackingResult.CColumn.ToColumnValue(column));
                cList.Add(TrackingResult.CRow.ToColumnValue(row));
                cList.Add(TrackingResult.CFieldIndex.ToColumnValue(field));
                // When z is recorded, zIndex is added even if it is null, and that null value
                // becomes a condition of the query.
                if (this.DBInfo.EnabledZIndex)
                {
                    cList.Add(TrackingResult.CZIndex.ToColumnValue(zIndex));
                }

                System.Data.DataTable dt;
                var rs = this.accessor.Select("TrackingResult", out dt, TrackingResult.GetTableStructure().ColumnDic.Keys.ToList(),
                    this.accessor.CreateSelectWhere(cList, BasicSQLite.ColumnConnectionEnum.AND), null);

                if (rs)
                {
                    var list = TrackingResult.GetInstance(dt);
                    dt.Dispose();

                    foreach (var v in list)
                    {
                        // Keys are the result names; a duplicate name makes Dictionary.Add throw.
                        ret.Add(v.Name, v.Data);
                    }
                }

                if (!rs)
                {
                    throw new Exception("TrackingResult table select error.");
                }
            }

            return ret;
        }


        /// <summary>
        /// TrackingResultを保存する。
        /// </summary>
        /// <param name="list">TrackingObjects出力データ。</param>
        /// <returns>結果。</returns>
        public ResultObj SetTrackingResult(IEnumerable<TrackingResult> list)
        {
            if (this.accessor == null)
            {
                return ResultObj.NothingDatabase;
            }

            var ret = new ResultObj(true, DateTimeOffset.Now);

            lock (this.lockObjeDB)
            {
                bool doTransaction = this.BeginTransaction();

                try
                {
                    // Items with null Data are skipped here and again in the insert loop, so they
                    // are neither converted nor stored.
                    System.Threading.Tasks.Parallel.ForEach(list, (item, loopState) =>
                        {
                            //最終結果直前のオブジェクトはnullの場合あり
                            if (item.Data != null)
                                item.BinaryFromTracking();
                        });

                    // データ挿入
                    foreach (var item in list)
                    {
                        //最終結果直前のオブジェクトはnullの場合あり
                        if (item.Data != null)
                        {
                            // Only items with Data reach the insert, and each binary is reset
                            // right after its row is written.
                            this.accessor.Insert("TrackingResult", item.GetColumnValue());
                            item.ResetBinary();
                        }
                    }

                }
                catch (Exception e)
                {
                    ret.Result = false;
                    ret.Exception = e;
                }

                ret.ReturnTime = DateTimeOffset.Now;

                this.EndTransaction(doTransaction, ret);

                return ret;
            }
        }

        #endregion

        #endregion

        #endregion

        #endregion

        #region IDisposable メンバ

        /// <summary>
        /// リソース解放。
        /// </summary>
        public void Dispose()
        {
            // Releases the connection; Path, Directory and every query use the same accessor, so
            // this instance must not be used afterwards.
            this.accessor.Dispose();
            GC.SuppressFinalize(this);
        }

        #endregion
    }
}
