/*
 * Wraps a single FeatureDataBase instance and exposes its operations through virtual methods that
 * each take one shared lock, so calls from different threads reach the database one at a time. The
 * static Create and Open methods construct an instance, check whether the file exists first, and
 * throw when the underlying create or connect step reports failure. Once Dispose has run, the
 * inner database is null and most methods return a fallback: null, -1, an empty list,
 * ObjectData.NullObjectData or ResultObj.NothingFeatureDB. Several writing methods go through
 * ExecuteInTransaction, which opens and finishes its own transaction only when none is already
 * open.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Welbetor.LS.ICM.Analysis.DBManager.Basic;
using Welbetor.LS.ICM.Models.ModelData.Schema;

namespace Welbetor.LS.ICM.Analysis.DBManager
{
    /// <summary>
    /// FeatureDB
    /// Database for Feature Analysis
    /// </summary>
    public class FeatureDB : IDisposable
    {
        /// <summary>
        /// Created together with the instance, before Create or Open prepares it. Dispose sets this
        /// field to null, and that null is what the guards in the other methods test.
        /// </summary>
        private  FeatureDataBase featureDataBase = new FeatureDataBase();
        /// <summary>
        /// Shared monitor for every call into featureDataBase, including Dispose, so one thread
        /// cannot close the database while another is inside a locked call.
        /// </summary>
        private object lockObjeFDB = new object();

        #region Static Method

        /// <summary>
        /// Create FeatureDB and Open
        /// If same path file Exception
        /// Create File and Open
        /// </summary>
        /// <param name="path">Save Database path</param>
        /// <returns></returns>
        public static FeatureDB Create(string path)
        {
            // Refuses to overwrite: an existing file at the path throws before any FeatureDB is
            // constructed.
            if(File.Exists(path))
            {
                throw new Exception("File already exists.");
            }

            FeatureDB sender = new FeatureDB();

            // CreateDB reports failure through its boolean result. That result is turned into an
            // exception, so callers never receive an instance whose creation step failed.
            if(!sender.featureDataBase.CreateDB(path))
            {
                throw new Exception("Create database error.");
            }
            return sender;
        }

        /// <summary>
        /// Create FeatureDB, set password and open
        /// If same path file Exception
        /// Create File and Open
        /// </summary>
        /// <param name="path">Save Database path</param>
        /// <param name="password">string</param>
        /// <returns></returns>
        public static FeatureDB Create(string path, string password)
        {
            // Same existence check as the overload above; the password is then passed through to
            // CreateDB.
            if (File.Exists(path))
            {
                throw new Exception("File already exists.");
            }

            FeatureDB sender = new FeatureDB();

            if (!sender.featureDataBase.CreateDB(path, password))
            {
                throw new Exception("Create database error.");
            }
            return sender;
        }


        /// <summary>
        /// Open FeatureDB
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public static FeatureDB Open(string path)
        {
            // Open requires the file to exist already, the opposite check from Create.
            if (!File.Exists(path))
            {
                throw new Exception("File not found.");
            }

            FeatureDB sender = new FeatureDB();

            // A false result from CheckConnect on the given path becomes an exception, so any
            // returned instance has passed that check.
            if (!sender.featureDataBase.CheckConnect(path))
            {
                throw new Exception("Open database error.");
            }
            return sender;
        }

        /// <summary>
        /// Open FeatureDB
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public static FeatureDB Open(string path, string password)
        {
            if (!File.Exists(path))
            {
                throw new Exception("File not found.");
            }

            FeatureDB sender = new FeatureDB();

            // The password is handed to CheckConnect along with the path. A false result throws,
            // just as in the overload without a password.
            if (!sender.featureDataBase.CheckConnect(path , password))
            {
                throw new Exception("Open database error.");
            }

            return sender;
        }



        #endregion

        #region Property

        /// <summary>
        /// FeatureDB Path
        /// </summary>
        public string FeatureDBPath
        {
            get
            {
                // After Dispose, the path is reported as null rather than read from a closed
                // database.
                if (featureDataBase == null)
                {
                    return null;
                }
                else
                {
                    return featureDataBase.DatabasePath;
                }
            }
        }

        internal FeatureDataBase FeatureDataBase
        {
            get
            {
                return featureDataBase;
            }
        }
        #endregion

        #region FeatureDB

        /// <summary>
        /// Initialize database tables from the analysis protocol
        /// </summary>
        /// <param name="protocol">Analysis protocol</param>
        /// <returns></returns>
        public virtual ResultObj Initialize(AnalysisProtocol protocol)
        {
            lock (lockObjeFDB)
            {
                // Always passes the same four group functions, in this order, along with the
                // protocol: Average, Max, StandardDeviation and Count.
                return featureDataBase.Initialize(protocol, new List<GroupFunctionType>()
                {
                    GroupFunctionType.Average,
                    GroupFunctionType.Max,
                    GroupFunctionType.StandardDeviation,
                    GroupFunctionType.Count
                });
            }
        }

        /// <summary>
        /// Get FeatureDB Information
        /// </summary>
        /// <returns></returns>
        public virtual DBInfo GetFeatureDBInfo()
        {
            lock (lockObjeFDB)
            {
                return featureDataBase.GetDBInfo();
            }
        }

        /// <summary>
        /// Set FeatureDB Information
        /// </summary>
        /// <param name="info"></param>
        /// <returns></returns>
        public virtual ResultObj SetFeatureDBInfo(DBInfo info)
        {
            // Checked before locking, so a disposed instance returns NothingFeatureDB without
            // waiting for the lock.
            if (featureDataBase == null)
            {
                return ResultObj.NothingFeatureDB;
            }
            lock (lockObjeFDB)
            {
                return featureDataBase.SetDBInfo(info);
            }
        }

        /// <summary>
        /// Get Table Information
        /// </summary>
        /// <returns></returns>
        public virtual List<TableInfo> GetTableInfo()
        {
            // An empty list, not null, comes back when the database is gone, so callers can
            // iterate the result directly.
            if (featureDataBase == null)
            {
                return new List<TableInfo>();
            }
            lock (lockObjeFDB)
            {
                return featureDataBase.GetTableInfo();
            }
        }

        /// <summary>
        /// Get Column Information
        /// </summary>
        /// <param name="tableName"></param>
        /// <param name="isFeature"></param>
        /// <returns></returns>
        public virtual List<ColumnInfo> GetColumnInfo(string tableName, bool isFeature)
        {
            if (featureDataBase == null)
            {
                return new List<ColumnInfo>();
            }
            lock (lockObjeFDB)
            {
                return featureDataBase.GetColumnInfo(tableName, isFeature);
            }
        }

        /// <summary>
        /// Get Column Information that passes every filter
        /// </summary>
        /// <param name="tableName"></param>
        /// <param name="isFeature"></param>
        /// <param name="fileterActionList"></param>
        /// <returns></returns>
        public virtual List<ColumnInfo> GetColumnInfo(string tableName, bool isFeature, List<Func<ColumnInfo, bool>> fileterActionList)
        {
            // The unfiltered overload takes the lock. The filters below then run outside the lock
            // on the returned list.
            List<ColumnInfo> columns = GetColumnInfo(tableName, isFeature);
            // With no columns, or no filters to apply, the list comes back unfiltered. A null
            // filter list is treated the same as no filters.
            if (columns == null || columns.Count == 0 || fileterActionList == null || fileterActionList.Count == 0)
            {
                return columns;
            }
            // A column is kept only when every filter returns true for it. With two filters, a
            // column that passes the first and fails the second is dropped, and the second filter
            // never runs for a column the first one rejects.
            return columns.Where(item => fileterActionList.All(filter => filter(item))).ToList();
        }

        /// <summary>
        /// Begin Transaction
        /// </summary>
        public virtual void BeginTransactionFeatureDB()
        {
            // Opens a transaction that stays open across calls. While it is open,
            // ExecuteInTransaction leaves commit and rollback to EndTransactionFeatureDB.
            if (featureDataBase == null)
            {
                return;
            }
            lock (lockObjeFDB)
            {
                featureDataBase.BeginTransaction();
            }
        }

        /// <summary>
        /// Commit Transaction
        /// </summary>
        public virtual void EndTransactionFeatureDB()
        {
            if (featureDataBase == null)
            {
                return;
            }
            lock (lockObjeFDB)
            {
                // Commits everything the open transaction holds. This includes writes from calls
                // that reported failure, because those calls did not roll back a transaction they
                // did not open.
                featureDataBase.Commit();
            }
        }

        /// <summary>
        /// Get all Containers
        /// </summary>
        /// <returns></returns>
        public virtual List<ContainerInfo> GetContainer()
        {
            if (featureDataBase == null)
            {
                return new List<ContainerInfo>();
            }
            lock (lockObjeFDB)
            {
                return featureDataBase.GetContainer();
            }
        }

        /// <summary>
        /// Get Container
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public virtual ContainerInfo GetContainer(int id)
        {
            // A single container lookup returns null after Dispose.
            if (featureDataBase == null)
            {
                return null;
            }
            lock (lockObjeFDB)
            {
                return featureDataBase.GetContainer(id);
            }
        }

        /// <summary>
        /// Set Container
        /// </summary>
        /// <param name="info"></param>
        /// <returns></returns>
        public virtual ResultObj SetContainer(ContainerInfo info)
        {
            if (featureDataBase == null)
            {
                return ResultObj.NothingFeatureDB;
            }
            lock (lockObjeFDB)
            {
                return featureDataBase.SetContainer(info);
            }
        }

        /// <summary>
        /// Get Reagents
        /// </summary>
        /// <param name="measurementID"></param>
        /// <returns></returns>
        public virtual List<ReagentInfo> GetReagent(int measurementID)
        {
            if (featureDataBase == null)
            {
                // Unlike the list getters, this returns null rather than an empty list when the
                // database is gone, so callers must check for null.
                return null;
            }
            lock (lockObjeFDB)
            {
                return featureDataBase.GetReagent(measurementID);
            }
        }

        /// <summary>
        /// Set Reagents
        /// </summary>
        /// <param name="reagents"></param>
        /// <returns></returns>
        public virtual ResultObj SetReagent(List<ReagentInfo> reagents)
        {
            if (featureDataBase == null)
            {
                return ResultObj.NothingFeatureDB;
            }
            lock (lockObjeFDB)
            {
                // The lock is held for the whole transaction, so begin, the reagent write and
                // commit or rollback run with no other call in between.
                return ExecuteInTransaction(() => featureDataBase.SetReagent(reagents));
            }
        }

        /// <summary>
        /// Get Link Information
        /// </summary>
        /// <returns></returns>
        public virtual List<LinkInfo> GetLinkInfo()
        {
            if (featureDataBase == null)
            {
                return new List<LinkInfo>();
            }
            lock (lockObjeFDB)
            {
                return featureDataBase.GetLinkInfo();
            }
        }

        /// <summary>
        /// Insert Well Information
        /// </summary>
        /// <returns></returns>
        public virtual ResultObj InsertWellInfo(int measurementID, int column, int row, string caption, int containerID, string cell, string description)
        {
            // This insert is not wrapped in ExecuteInTransaction. It runs in whatever transaction
            // state the inner database is currently in.
            if (featureDataBase == null)
            {
                return ResultObj.NothingFeatureDB;
            }
            lock (lockObjeFDB)
            {
                return featureDataBase.InsertWellInfo(measurementID, column, row, caption, containerID, cell, description);
            }
        }

        /// <summary>
        /// Get Well Information
        /// </summary>
        /// <returns></returns>
        public virtual WellInfo GetWellInfo(int measurementID, int column, int row)
        {
            if (featureDataBase == null)
            {
                return null;
            }
            lock (lockObjeFDB)
            {
                return featureDataBase.GetWellInfo(measurementID, column, row);
            }
        }

        /// <summary>
        /// Get Well Information
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public virtual WellInfo GetWellInfo(int id)
        {
            if (featureDataBase == null)
            {
                return null;
            }
            lock (lockObjeFDB)
            {
                return featureDataBase.GetWellInfo(id);
            }
        }

        /// <summary>
        /// Get Well ID
        /// </summary>
        /// <returns></returns>
        public virtual int GetWellID(int measurementID, int column, int row)
        {
            if (featureDataBase == null)
            {
                // -1 is the result when there is no database to ask.
                return -1;
            }
            lock (lockObjeFDB)
            {
                return featureDataBase.GetWellID(measurementID, column, row);
            }
        }

        /// <summary>
        /// Get Well Information List
        /// </summary>
        /// <param name="measurementID"></param>
        /// <returns></returns>
        public virtual List<WellInfo> GetWellInfoList(int measurementID)
        {
            if (featureDataBase == null)
            {
                return new List<WellInfo>();
            }
            lock (lockObjeFDB)
            {
                return featureDataBase.GetWellInfoList(measurementID);
            }
        }

        #region SelectObject

        /// <summary>
        /// Select Object
        /// </summary>
        /// <returns></returns>
        public virtual ObjectData SelectObject(string objName, long id, bool getLink = false)
        {
            if (featureDataBase == null)
            {
                // A disposed instance yields the shared NullObjectData value instead of null.
                return ObjectData.NullObjectData;
            }
            lock (lockObjeFDB)
            {
                return featureDataBase.SelectObject(objName, id, getLink);
            }
        }

        /// <summary>
        /// Select Objects in Well
        /// </summary>
        /// <returns></returns>
        public virtual List<ObjectData> SelectObjectInWell(string objName, int measurementID, int column, int row, int? timepoint, int? z, bool getLink = false)
        {
            if (featureDataBase == null)
            {
                return new List<ObjectData>();
            }
            // Here timepoint and z are nullable and passed through as given, whereas the area and
            // field variants below require a timepoint.
            lock (lockObjeFDB)
            {
                return featureDataBase.SelectObjectInWell(objName, measurementID, column, row, timepoint, z, getLink);
            }
        }

        /// <summary>
        /// Select Objects in Area
        /// </summary>
        /// <returns></returns>
        public virtual List<ObjectData> SelectObjectInArea(string objName, int measurementID, int column, int row, int area, int timepoint, int? z, bool getLink = false)
        {
            if (featureDataBase == null)
            {
                return new List<ObjectData>();
            }
            lock (lockObjeFDB)
            {
                return featureDataBase.SelectObjectInArea(objName, measurementID, column, row, area, timepoint, z, getLink);
            }
        }

        /// <summary>
        /// Select Objects in Field
        /// </summary>
        /// <returns></returns>
        public virtual List<ObjectData> SelectObjectInField(string objName, int measurementID, int column, int row, int field, int timepoint, int? z, bool getLink = false)
        {
            if (featureDataBase == null)
            {
                return new List<ObjectData>();
            }
            lock (lockObjeFDB)
            {
                return featureDataBase.SelectObjectInField(objName, measurementID, column, row, field, timepoint, z, getLink);
            }
        }

        #endregion

        /// <summary>
        /// Select Time Statistics Data in Well
        /// </summary>
        /// <returns></returns>
        public virtual List<TimeSTAData> SelectTimeSTAData(int measurementID, int column, int row)
        {
            if (featureDataBase == null)
            {
                return new List<TimeSTAData>();
            }
            lock (lockObjeFDB)
            {
                return featureDataBase.SelectTimeSTAData(measurementID, column, row);
            }
        }

        /// <summary>
        /// Select Time Statistics Data at Time Point
        /// </summary>
        /// <returns></returns>
        public virtual List<TimeSTAData> SelectTimeSTAData(int measurementID, int timepoint)
        {
            if (featureDataBase == null)
            {
                return new List<TimeSTAData>();
            }
            lock (lockObjeFDB)
            {
                return featureDataBase.SelectTimeSTAData(measurementID, timepoint);
            }
        }

        /// <summary>
        /// Select Time Statistics Data in Well at Time Point
        /// </summary>
        /// <returns></returns>
        public virtual List<TimeSTAData> SelectTimeSTAData(int measurementID, int column, int row, int timepoint)
        {
            if (featureDataBase == null)
            {
                return new List<TimeSTAData>();
            }
            lock (lockObjeFDB)
            {
                return featureDataBase.SelectTimeSTAData(measurementID, column, row, timepoint);
            }
        }

        /// <summary>
        /// Calculate Time Statistics Data
        /// </summary>
        /// <returns></returns>
        public virtual ResultObj CalcTimeSTAData(int measurementID, int column, int row, int timePoint, DateTimeOffset dateTime, int elapsdTime)
        {
            if (featureDataBase == null)
            {
                return ResultObj.NothingFeatureDB;
            }
            lock (lockObjeFDB)
            {
                // Runs inside ExecuteInTransaction. When no transaction is open, the calculation
                // commits on success and rolls back when its result reports failure or it throws.
                return ExecuteInTransaction(() => featureDataBase.CalcTimeSTAData(measurementID, column, row, timePoint, dateTime, elapsdTime));
            }
        }

        /// <summary>
        /// Insert Data
        /// </summary>
        /// <param name="table">Target Table</param>
        /// <param name="staticValueDic">Values common to all rows</param>
        /// <param name="values">Values per column</param>
        /// <returns></returns>
        public virtual ResultObj InsertData(string table, Dictionary<string, object> staticValueDic, Dictionary<string, Array> values)
        {
            if (featureDataBase == null)
            {
                return ResultObj.NothingFeatureDB;
            }
            lock (lockObjeFDB)
            {
                // staticValueDic supplies values shared by every row, and values supplies one
                // array per column. Both go unchanged to the inner InsertData inside a
                // transaction.
                return ExecuteInTransaction(() => featureDataBase.InsertData(table, staticValueDic, values));
            }
        }

        /// <summary>
        /// Remove Objects without Link
        /// </summary>
        /// <returns></returns>
        public virtual ResultObj RemoveNoLinkObjectOfFeatureDB(int wellID, int field, int timepoint)
        {
            if (featureDataBase == null)
            {
                return ResultObj.NothingFeatureDB;
            }
            lock (lockObjeFDB)
            {
                // Removal also goes through ExecuteInTransaction, so a failed result undoes the
                // deletions when this call owns the transaction.
                return ExecuteInTransaction(() => featureDataBase.RemoveNoLinkObject(wellID, field, timepoint));
            }
        }

        /// <summary>
        /// Run the action inside a transaction when none is open
        /// Commit on success, Rollback on failure
        /// </summary>
        /// <param name="action"></param>
        /// <returns></returns>
        private ResultObj ExecuteInTransaction(Func<ResultObj> action)
        {
            // Records whether this call opened the transaction, so only the owner finishes it. A
            // transaction begun through BeginTransactionFeatureDB is left open for its caller.
            bool ownTransaction = false;
            if (!featureDataBase.IsTransaction)
            {
                // BeginTransaction runs before the try, so an exception thrown while beginning
                // propagates without any rollback attempt.
                featureDataBase.BeginTransaction();
                ownTransaction = true;
            }
            ResultObj result;
            try
            {
                result = action();
            }
            catch
            {
                // On an exception, the owned transaction is rolled back and the exception is
                // rethrown with its original stack trace. An outer transaction is left for its
                // owner to settle.
                if (ownTransaction)
                {
                    featureDataBase.Rollback();
                }
                throw;
            }
            if (ownTransaction)
            {
                // Failure is reported through result.Result rather than by an exception, and a
                // false value rolls the owned transaction back. For example, SetReagent returning
                // a failed result with no transaction open leaves the database as it was before
                // the call.
                if (result.Result)
                {
                    featureDataBase.Commit();
                }
                else
                {
                    featureDataBase.Rollback();
                }
            }
            // When an outer transaction was already open, the result is returned without
            // committing or rolling back anything.
            return result;
        }

        #endregion

        /// <summary>
        /// Close database
        /// </summary>
        public virtual void Dispose()
        {
            // Disposing twice is harmless: the first call sets the field to null, and the second
            // skips this block.
            if (featureDataBase != null)
            {
                lock (lockObjeFDB)
                {
                    featureDataBase.Dispose();
                    // Setting the field to null after disposing is what sends later calls down
                    // their fallback paths.
                    featureDataBase = null;
                }
            }
        }
    }
}
