/*
 * Creates a new SQLite measurement metadata file and fills its tables. Create refuses an existing
 * path, has the DatabaseAccessor create the database, then calls Initialize to build one table per
 * record type. If that step fails, the writer is disposed and the file removed before an exception
 * is thrown. Callers then use the Set methods. The single-record ones clear their table and insert
 * one row; the list ones insert each item inside a transaction that BeginTransaction opens only
 * when none is active. All Set methods share one instance lock and report exceptions from their
 * try block through a ResultObj rather than throwing them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;

using Welbetor.LS.Utility.SQLite;

namespace Welbetor.LS.PFData.MetaData
{
    /// <summary>
    /// 計測メタデータ書込器
    /// </summary>
    public class MeasurementMetaDataWriter : IDisposable
    {
        //--------------------------------------------------
        public static MeasurementMetaDataWriter Create(string path)
        {
            // An existing file is rejected outright, so Create never writes into earlier metadata.
            if (File.Exists(path))
            {
                throw new Exception("File already exists.");
            }
            var writer = new MeasurementMetaDataWriter();

            // CreateDB reports failure by returning false; that case becomes an exception, so
            // Create never returns a writer without a database.
            if (!writer.accessor.CreateDB(path))
            {
                throw new Exception("Create database error.");
            }

            // Result is false when any CreateTable call failed. The writer is disposed before the
            // delete so the accessor no longer holds the database file, and the exception message
            // tells whether the leftover file could be removed.
            if (!writer.Initialize().Result)
            {
                writer.Dispose();
                if (RemoveFile(path))
                {
                    throw new Exception("Initialize database error.");
                }
                else
                {
                    throw new Exception("Initialize database error and failed delete file.");
                }
            }

            return writer;
        }

        /// <summary>
        /// Tries File.Delete up to five times, sleeping 50 ms after each failed try. index is
        /// incremented before each attempt, so after the fifth failure the condition 5 &gt; 5 ends
        /// the loop and false is returned; the worst case is five failures and 250 ms of sleeping.
        /// File.Delete does not throw for a missing file, so a path that no longer exists counts as
        /// removed on the first try.
        /// </summary>
        internal static bool RemoveFile(string path)
        {
            bool delerr = false;
            int index = 0;
            const int retryCount = 5;
            do
            {
                try
                {
                    index++;
                    File.Delete(path);
                    delerr = false;
                    break;
                }
                catch
                {
                    // Any exception, whatever its type, counts as one failed try.
                    delerr = true;
                    Thread.Sleep(50);
                }
            } while (delerr && retryCount > index);
            return !delerr;
        }

        //--------------------------------------------------
        public string Path
        {
            get
            {
                // Null only when no accessor is held; otherwise the accessor's own DatabasePath is
                // returned.
                if (accessor == null)
                {
                    return null;
                }
                else
                {
                    return accessor.DatabasePath;
                }
            }
        }

        //--------------------------------------------------
        public ResultObj SetMetaDBInfo(MetaDBInfo info)
        {
            // Checked before the lock is taken; the static NothingDatabase result is returned as
            // is, with no timestamps set by this method.
            if (accessor == null)
            {
                return ResultObj.NothingDatabase;
            }
            // The result starts as success stamped with the start time. The catch below turns it
            // into a failure carrying the exception, and ReturnTime is stamped once the work is
            // done.
            var retObj = new Utility.SQLite.ResultObj(true, DateTimeOffset.Now);
            lock (lockObjeDB)
            {
                try
                {
                    // Single-row table: all existing rows are deleted before the insert, so
                    // repeated calls replace the stored record instead of adding one. The delete
                    // and insert run without the BeginTransaction and EndTransaction pair that the
                    // list setters use.
                    accessor.DeleteAllData("MetaDBInfo");
                    // The null is cast to Dictionary<string, object> so the compiler picks the
                    // three-argument Insert overload; the row values come from GetDBInsertValue.
                    accessor.Insert("MetaDBInfo", (Dictionary<string, object>)null, info.GetDBInsertValue());
                }
                catch (Exception e)
                {
                    retObj.Result = false;
                    retObj.Exception = e;
                }
                retObj.ReturnTime = DateTime.Now;
                return retObj;
            }
        }

        //--------------------------------------------------
        public ResultObj SetMeasurementInfo(MeasurementInfo info)
        {
            // Same replace-one-row flow as SetMetaDBInfo, applied to the MeasurementInfo table.
            if (accessor == null)
            {
                return ResultObj.NothingDatabase;
            }
            var retObj = new Utility.SQLite.ResultObj(true, DateTimeOffset.Now);
            lock (lockObjeDB)
            {
                try
                {
                    // With a null info the delete still runs first; the NullReferenceException
                    // from GetDBInsertValue is then caught and returned as a failed result.
                    accessor.DeleteAllData("MeasurementInfo");
                    accessor.Insert("MeasurementInfo", (Dictionary<string, object>)null, info.GetDBInsertValue());
                }
                catch (Exception e)
                {
                    retObj.Result = false;
                    retObj.Exception = e;
                }
                retObj.ReturnTime = DateTime.Now;
                return retObj;
            }
        }

        //--------------------------------------------------
        public ResultObj SetSampleContainer(SampleContainer info)
        {
            // Replaces the single SampleContainer row in the same way.
            if (accessor == null)
            {
                return ResultObj.NothingDatabase;
            }
            var retObj = new Utility.SQLite.ResultObj(true, DateTimeOffset.Now);
            lock (lockObjeDB)
            {
                try
                {
                    accessor.DeleteAllData("SampleContainer");
                    accessor.Insert("SampleContainer", (Dictionary<string, object>)null, info.GetDBInsertValue());
                }
                catch (Exception e)
                {
                    retObj.Result = false;
                    retObj.Exception = e;
                }
                retObj.ReturnTime = DateTime.Now;
                return retObj;
            }
        }

        //--------------------------------------------------
        public ResultObj SetWellList(IEnumerable<Well> info)
        {
            // List setters append: nothing is deleted first, and each item's GetColumnValue
            // supplies one Insert. An empty sequence inserts nothing and still returns success.
            if (accessor == null)
            {
                return ResultObj.NothingDatabase;
            }
            var retObj = new Utility.SQLite.ResultObj(true, DateTimeOffset.Now);
            lock (lockObjeDB)
            {
                // isStarted is true only if this call opened the transaction. When the accessor is
                // already in one, EndTransaction leaves commit or rollback to whoever opened it.
                bool isStarted = BeginTransaction();
                try
                {
                    // A null sequence throws inside the try, so it is reported as a failure and
                    // any transaction this call opened is rolled back. The first failing item
                    // stops the loop; if this call opened the transaction, rows inserted before
                    // that item are rolled back too.
                    foreach (var wel in info)
                    {
                        accessor.Insert("Well", wel.GetColumnValue());
                    }
                }
                catch (Exception e)
                {
                    retObj.Result = false;
                    retObj.Exception = e;
                }
                // ReturnTime is stamped before the commit or rollback, so it does not include that
                // time.
                retObj.ReturnTime = DateTime.Now;
                // Commit and Rollback run outside the try, so an exception from them is not caught
                // here and leaves the method while the lock is released.
                EndTransaction(isStarted, retObj);
                return retObj;
            }

        }
        //--------------------------------------------------
        public ResultObj SetSourceContainerList(IEnumerable<SourceContainer> list)
        {
            // Appends each SourceContainer through its GetColumnValue inside a transaction, using
            // the same begin, insert, end flow as SetWellList.
            if (accessor == null)
            {
                return ResultObj.NothingDatabase;
            }
            var retObj = new Utility.SQLite.ResultObj(true, DateTimeOffset.Now);
            lock (lockObjeDB)
            {
                bool isStarted = BeginTransaction();
                try
                {
                    foreach (var ele in list)
                    {
                        accessor.Insert("SourceContainer", ele.GetColumnValue());
                    }
                }
                catch (Exception e)
                {
                    retObj.Result = false;
                    retObj.Exception = e;
                }
                retObj.ReturnTime = DateTime.Now;
                EndTransaction(isStarted, retObj);
                return retObj;
            }

        }

        //--------------------------------------------------
        public ResultObj SetMeasurementBlockList(IEnumerable<MeasurementBlock> info)
        {
            // Appends MeasurementBlock rows. Like every list setter it keeps existing rows, so
            // passing the same items again calls Insert for them again.
            if (accessor == null)
            {
                return ResultObj.NothingDatabase;
            }
            var retObj = new Utility.SQLite.ResultObj(true, DateTimeOffset.Now);
            lock (lockObjeDB)
            {
                bool isStarted = BeginTransaction();
                try
                {
                    foreach (var item in info)
                    {
                        accessor.Insert("MeasurementBlock", item.GetColumnValue());
                    }
                }
                catch (Exception e)
                {
                    retObj.Result = false;
                    retObj.Exception = e;
                }
                retObj.ReturnTime = DateTime.Now;
                EndTransaction(isStarted, retObj);
                return retObj;
            }
        }

        //--------------------------------------------------
        public ResultObj SetMeasurementWellList(IEnumerable<MeasurementWell> info)
        {
            // Appends MeasurementWell rows; a failing item rolls back the whole batch only when
            // this call opened the transaction.
            if (accessor == null)
            {
                return ResultObj.NothingDatabase;
            }
            var retObj = new Utility.SQLite.ResultObj(true, DateTimeOffset.Now);
            lock (lockObjeDB)
            {
                bool isStarted = BeginTransaction();
                try
                {
                    foreach (var item in info)
                    {
                        accessor.Insert("MeasurementWell", item.GetColumnValue());
                    }
                }
                catch (Exception e)
                {
                    retObj.Result = false;
                    retObj.Exception = e;
                }
                retObj.ReturnTime = DateTime.Now;
                EndTransaction(isStarted, retObj);
                return retObj;
            }
        }

        //--------------------------------------------------
        public ResultObj SetObjectiveLensList(IEnumerable<ObjectiveLens> info)
        {
            // Appends ObjectiveLens rows as one batch under the writer lock.
            if (accessor == null)
            {
                return ResultObj.NothingDatabase;
            }
            var retObj = new Utility.SQLite.ResultObj(true, DateTimeOffset.Now);
            lock (lockObjeDB)
            {
                bool isStarted = BeginTransaction();
                try
                {
                    foreach (var item in info)
                    {
                        accessor.Insert("ObjectiveLens", item.GetColumnValue());
                    }
                }
                catch (Exception e)
                {
                    retObj.Result = false;
                    retObj.Exception = e;
                }
                retObj.ReturnTime = DateTime.Now;
                EndTransaction(isStarted, retObj);
                return retObj;
            }
        }

        //--------------------------------------------------
        public ResultObj SetCameraList(IEnumerable<Camera> info)
        {
            // Appends Camera rows. When no transaction was open, an empty sequence still opens and
            // commits one with no inserts.
            if (accessor == null)
            {
                return ResultObj.NothingDatabase;
            }
            var retObj = new Utility.SQLite.ResultObj(true, DateTimeOffset.Now);
            lock (lockObjeDB)
            {
                bool isStarted = BeginTransaction();
                try
                {
                    foreach (var item in info)
                    {
                        accessor.Insert("Camera", item.GetColumnValue());
                    }
                }
                catch (Exception e)
                {
                    retObj.Result = false;
                    retObj.Exception = e;
                }
                retObj.ReturnTime = DateTime.Now;
                EndTransaction(isStarted, retObj);
                return retObj;
            }
        }

        //--------------------------------------------------
        public ResultObj SetLightSourceList(IEnumerable<LightSource> info)
        {
            // Appends LightSource rows using the shared transaction handling.
            if (accessor == null)
            {
                return ResultObj.NothingDatabase;
            }
            var retObj = new Utility.SQLite.ResultObj(true, DateTimeOffset.Now);
            lock (lockObjeDB)
            {
                bool isStarted =BeginTransaction();
                try
                {
                    foreach (var item in info)
                    {
                        accessor.Insert("LightSource", item.GetColumnValue());
                    }
                }
                catch (Exception e)
                {
                    retObj.Result = false;
                    retObj.Exception = e;
                }
                retObj.ReturnTime = DateTime.Now;
                EndTransaction(isStarted, retObj);
                return retObj;
            }
        }

        //--------------------------------------------------
        public ResultObj SetEmissionFilterList(IEnumerable<EmissionFilter> info)
        {
            // Appends EmissionFilter rows; the first exception stops the loop, so later items are
            // never inserted.
            if (accessor == null)
            {
                return ResultObj.NothingDatabase;
            }
            var retObj = new Utility.SQLite.ResultObj(true, DateTimeOffset.Now);
            lock (lockObjeDB)
            {
                bool isStarted = BeginTransaction();
                try
                {
                    foreach (var item in info)
                    {
                        accessor.Insert("EmissionFilter", item.GetColumnValue());
                    }
                }
                catch (Exception e)
                {
                    retObj.Result = false;
                    retObj.Exception = e;
                }
                retObj.ReturnTime = DateTime.Now;
                EndTransaction(isStarted, retObj);
                return retObj;
            }
        }

        //--------------------------------------------------
        public ResultObj SetChannelList(IEnumerable<Channel> info)
        {
            // Appends Channel rows, one Insert per item in enumeration order.
            if (accessor == null)
            {
                return ResultObj.NothingDatabase;
            }
            var retObj = new Utility.SQLite.ResultObj(true, DateTimeOffset.Now);
            lock (lockObjeDB)
            {
                bool isStarted = BeginTransaction();
                try
                {
                    foreach (var item in info)
                    {
                        accessor.Insert("Channel", item.GetColumnValue());
                    }
                }
                catch (Exception e)
                {
                    retObj.Result = false;
                    retObj.Exception = e;
                }
                retObj.ReturnTime = DateTime.Now;
                EndTransaction(isStarted, retObj);
                return retObj;
            }
        }

        //--------------------------------------------------
        public ResultObj SetProjectionList(IEnumerable<Projection> info)
        {
            // Appends Projection rows using the shared transaction handling.
            if (accessor == null)
            {
                return ResultObj.NothingDatabase;
            }
            var retObj = new Utility.SQLite.ResultObj(true, DateTimeOffset.Now);
            lock (lockObjeDB)
            {
                bool isStarted = BeginTransaction();
                try
                {
                    foreach (var item in info)
                    {
                        accessor.Insert("Projection", item.GetColumnValue());
                    }
                }
                catch (Exception e)
                {
                    retObj.Result = false;
                    retObj.Exception = e;
                }
                retObj.ReturnTime = DateTime.Now;
                EndTransaction(isStarted, retObj);
                return retObj;
            }
        }

        //--------------------------------------------------
        public ResultObj SetLightSourceParameterList(IEnumerable<LightSourceParameter> info)
        {
            // Appends LightSourceParameter rows in the same way as the other list setters.
            if (accessor == null)
            {
                return ResultObj.NothingDatabase;
            }
            var retObj = new Utility.SQLite.ResultObj(true, DateTimeOffset.Now);
            lock (lockObjeDB)
            {
                bool isStarted = BeginTransaction();
                try
                {
                    foreach (var item in info)
                    {
                        accessor.Insert("LightSourceParameter", item.GetColumnValue());
                    }
                }
                catch (Exception e)
                {
                    retObj.Result = false;
                    retObj.Exception = e;
                }
                retObj.ReturnTime = DateTime.Now;
                EndTransaction(isStarted, retObj);
                return retObj;
            }
        }

        //--------------------------------------------------
        public ResultObj SetImageInfoList(IEnumerable<ImageInfo> info)
        {
            // ImageInfo items are written to the table named Image.
            if (accessor == null)
            {
                return ResultObj.NothingDatabase;
            }
            var retObj = new Utility.SQLite.ResultObj(true, DateTimeOffset.Now);
            lock (lockObjeDB)
            {
                bool isStarted = BeginTransaction();
                try
                {
                    foreach (var item in info)
                    {
                        accessor.Insert("Image", item.GetColumnValue());
                    }
                }
                catch (Exception e)
                {
                    retObj.Result = false;
                    retObj.Exception = e;
                }
                retObj.ReturnTime = DateTime.Now;
                EndTransaction(isStarted, retObj);
                return retObj;
            }
        }

        //--------------------------------------------------
        public ResultObj SetImageSizeList(IEnumerable<ImageSize> info)
        {
            // Appends ImageSize rows under the writer lock in one transaction.
            if (accessor == null)
            {
                return ResultObj.NothingDatabase;
            }
            var retObj = new Utility.SQLite.ResultObj(true, DateTimeOffset.Now);
            lock (lockObjeDB)
            {
                bool isStarted = BeginTransaction();
                try
                {
                    foreach (var item in info)
                    {
                        accessor.Insert("ImageSize", item.GetColumnValue());
                    }
                }
                catch (Exception e)
                {
                    retObj.Result = false;
                    retObj.Exception = e;
                }
                retObj.ReturnTime = DateTime.Now;
                EndTransaction(isStarted, retObj);
                return retObj;
            }
        }

        //--------------------------------------------------
        public ResultObj SetOtherFileList(IEnumerable<OtherFileInfo> info)
        {
            // OtherFileInfo items are written to the table named OtherFile.
            if (accessor == null)
            {
                return ResultObj.NothingDatabase;
            }
            var retObj = new Utility.SQLite.ResultObj(true, DateTimeOffset.Now);
            lock (lockObjeDB)
            {
                bool isStarted = BeginTransaction();
                try
                {
                    foreach (var item in info)
                    {
                        accessor.Insert("OtherFile", item.GetColumnValue());
                    }
                }
                catch (Exception e)
                {
                    retObj.Result = false;
                    retObj.Exception = e;
                }
                retObj.ReturnTime = DateTime.Now;
                EndTransaction(isStarted, retObj);
                return retObj;
            }
        }

        //--------------------------------------------------
        public ResultObj SetFocusValueList(IEnumerable<FocusValue> info)
        {
            // Appends FocusValue rows. The sequence is enumerated inside the lock, so a lazily
            // evaluated sequence runs while other Set calls on this writer wait.
            if (accessor == null)
            {
                return ResultObj.NothingDatabase;
            }
            var retObj = new Utility.SQLite.ResultObj(true, DateTimeOffset.Now);
            lock (lockObjeDB)
            {
                bool isStarted = BeginTransaction();
                try
                {
                    foreach (var item in info)
                    {
                        accessor.Insert("FocusValue", item.GetColumnValue());
                    }
                }
                catch (Exception e)
                {
                    retObj.Result = false;
                    retObj.Exception = e;
                }
                retObj.ReturnTime = DateTime.Now;
                EndTransaction(isStarted, retObj);
                return retObj;
            }
        }

        //--------------------------------------------------
        public ResultObj SetMeasurementLogList(IEnumerable<MeasurementLog> info)
        {
            // Appends MeasurementLog rows using the shared transaction handling.
            if (accessor == null)
            {
                return ResultObj.NothingDatabase;
            }
            var retObj = new Utility.SQLite.ResultObj(true, DateTimeOffset.Now);
            lock (lockObjeDB)
            {
                bool isStarted = BeginTransaction();
                try
                {
                    foreach (var item in info)
                    {
                        accessor.Insert("MeasurementLog", item.GetColumnValue());
                    }
                }
                catch (Exception e)
                {
                    retObj.Result = false;
                    retObj.Exception = e;
                }
                retObj.ReturnTime = DateTime.Now;
                EndTransaction(isStarted, retObj);
                return retObj;
            }
        }

        //--------------------------------------------------
        public ResultObj SetTimelapsList(IEnumerable<Timelaps> timelapsList)
        {
            // Appends Timelaps rows; only the parameter name differs from the other list setters.
            if (accessor == null)
            {
                return ResultObj.NothingDatabase;
            }
            var retObj = new Utility.SQLite.ResultObj(true, DateTimeOffset.Now);
            lock (lockObjeDB)
            {
                bool isStarted =BeginTransaction();
                try
                {
                    foreach (var item in timelapsList)
                    {
                        accessor.Insert("Timelaps", item.GetColumnValue());
                    }
                }
                catch (Exception e)
                {
                    retObj.Result = false;
                    retObj.Exception = e;
                }
                retObj.ReturnTime = DateTime.Now;
                EndTransaction(isStarted, retObj);
                return retObj;
            }

        }

        #region private
        /// <summary>
        /// Owned by this writer: it is created along with the writer and disposed in Dispose.
        /// Initialize and every Set method go through it.
        /// </summary>
        private DatabaseAccessor accessor = new DatabaseAccessor();
        /// <summary>
        /// Serializes all Set methods on one writer, so one call's transaction begin, inserts and
        /// end cannot interleave with another call's. Initialize, Path and Dispose do not take it.
        /// </summary>
        readonly object lockObjeDB = new object();

        //--------------------------------------------------
        ResultObj Initialize()
        {
            // The CreateTable calls are chained with &&, so after the first one that returns false
            // the rest are skipped and Result stays false; tables are created in the order listed.
            // It runs without the lock, from Create, before the writer is handed out.
            var retObj = new ResultObj(true, DateTimeOffset.Now);

            retObj.Result = retObj.Result && accessor.CreateTable(MetaDBInfo.GetTableStructure());
            retObj.Result = retObj.Result && accessor.CreateTable(MeasurementInfo.GetTableStructure());
            retObj.Result = retObj.Result && accessor.CreateTable(SampleContainer.GetTableStructure());
            retObj.Result = retObj.Result && accessor.CreateTable(Well.GetTableStructure());
            retObj.Result = retObj.Result && accessor.CreateTable(MeasurementBlock.GetTableStructure());
            retObj.Result = retObj.Result && accessor.CreateTable(MeasurementWell.GetTableStructure());
            retObj.Result = retObj.Result && accessor.CreateTable(ObjectiveLens.GetTableStructure());
            retObj.Result = retObj.Result && accessor.CreateTable(Camera.GetTableStructure());
            retObj.Result = retObj.Result && accessor.CreateTable(LightSource.GetTableStructure());
            retObj.Result = retObj.Result && accessor.CreateTable(EmissionFilter.GetTableStructure());
            retObj.Result = retObj.Result && accessor.CreateTable(Channel.GetTableStructure());
            retObj.Result = retObj.Result && accessor.CreateTable(Projection.GetTableStructure());
            retObj.Result = retObj.Result && accessor.CreateTable(LightSourceParameter.GetTableStructure());
            retObj.Result = retObj.Result && accessor.CreateTable(ImageInfo.GetTableStructure());
            retObj.Result = retObj.Result && accessor.CreateTable(ImageSize.GetTableStructure());
            retObj.Result = retObj.Result && accessor.CreateTable(OtherFileInfo.GetTableStructure());
            retObj.Result = retObj.Result && accessor.CreateTable(MeasurementLog.GetTableStructure());
            retObj.Result = retObj.Result && accessor.CreateTable(FocusValue.GetTableStructure());
            retObj.Result = retObj.Result && accessor.CreateTable(Timelaps.GetTableStructure());
            retObj.Result = retObj.Result && accessor.CreateTable(SourceContainer.GetTableStructure());
            return retObj;
        }

        /// <summary>
        /// Returns whether this call opened a transaction; an already open transaction is reused
        /// and reported as false.
        /// </summary>
        bool BeginTransaction()
        {
            bool isStarted = false;
            if (!accessor.IsTransaction)
            {
                accessor.BeginTransaction();
                isStarted = true;
            }
            return isStarted;
        }

        /// <summary>
        /// Acts only for the caller that opened the transaction: it commits on success and rolls
        /// back on failure. With doTransaction false it does nothing, leaving the outer transaction
        /// open.
        /// </summary>
        void EndTransaction(bool doTransaction, ResultObj result)
        {
            if (doTransaction)
            {
                if (result.Result)
                {
                    accessor.Commit();
                }
                else
                {
                    accessor.Rollback();
                }
            }
        }
        #endregion private

        #region IDisposable interface

        /// <summary>Releases all unmanaged resources and performs other cleanup operations before the object is reclaimed by garbage collection.</summary>
        public void Dispose()
        {
            // Create also calls this on its failure path before deleting the file.
            accessor.Dispose();
            GC.SuppressFinalize(this);
        }
        #endregion

    }
}
