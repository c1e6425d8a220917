/*
 * Creates or opens a feature database file through the inherited FeatureDataBase, and reads
 * measurement tables through a separate MeasurementDB held in Feature. The Create overloads
 * require the path not to exist, and the Open overloads require it to exist. Both throw
 * System.Exception when that check fails or when FeatureDataBase reports false. The read methods
 * use Feature, which OpenMeasurementDB connects to a path. They turn the DataTable rows it returns
 * into ImagingPointData or FeatureData_NFKB values.
 */
using System.Data;
using System.IO;
using Welbetor.LS.ICM.Models.ModelData.Schema;
using System.Collections.Generic;

namespace Welbetor.LS.ICM.Analysis.DBManager
{
    public class TestFeatureDB : FeatureDB
    {
        /// <summary>
        /// パスをDBファイルを生成し、DBから値を読み出す準備を行います。
        /// 例：パスが\\xx.dbの場合は、パスは\\、ファイル名はxx.dbになります。
        /// </summary>
        /// <param name="path">DBパス</param>
        /// <returns>TestFeatureDB</returns>
        public static TestFeatureDB Create(string path)
        {
            // Checked before any database work, so an existing file is never overwritten by
            // Create.
            if (File.Exists(path))
                throw new System.Exception("File already exists.");
            TestFeatureDB tdb = new TestFeatureDB();
            // CreateDB returns false on failure, and that is turned into an exception instead of
            // returning a half-made object.
            if (!tdb.FeatureDataBase.CreateDB(path))
                throw new System.Exception("Create database error.");
            return tdb;
        }
        /// <summary>
        /// パスをDBファイルを生成し、DBから値を読み出す準備を行います。
        /// 例：パスが\\xx.dbの場合は、パスは\\、ファイル名はxx.dbになります。
        /// </summary>
        /// <param name="path">DBパス</param>
        /// <param name="password">パスワード</param>
        /// <returns>TestFeatureDB</returns>
        public static TestFeatureDB Create(string path, string password)
        {
            if (File.Exists(path))
                throw new System.Exception("File already exists.");
            TestFeatureDB tdb = new TestFeatureDB();
            if (!tdb.FeatureDataBase.CreateDB(path, password))
                throw new System.Exception("Create database error.");
            return tdb;
        }
        /// <summary>
        /// パスにあるDBファイルを開き、DBから値を読み出す準備を行います。
        /// </summary>
        /// <param name="path">DBパス</param>
        /// <returns>TestFeatureDB</returns>
        public static TestFeatureDB Open(string path)
        {
            // Open works only on an existing file, the opposite precondition to Create.
            if (!File.Exists(path))
                throw new System.Exception("File not found.");
            TestFeatureDB tdb = new TestFeatureDB();
            // CheckConnect is used as the open step; a false result becomes an exception.
            if (!tdb.FeatureDataBase.CheckConnect(path))
                throw new System.Exception("Open database error.");
            return tdb;
        }
        /// <summary>
        /// パスにあるDBファイルを開き、DBから値を読み出す準備を行います。
        /// </summary>
        /// <param name="path">DBパス</param>
        /// <param name="password">パスワード</param>
        /// <returns>TestFeatureDB</returns>
        public static TestFeatureDB Open(string path, string password)
        {
            if (!File.Exists(path))
                throw new System.Exception("File not found.");
            TestFeatureDB tdb = new TestFeatureDB();
            if (!tdb.FeatureDataBase.CheckConnect(path,password))
                throw new System.Exception("Open database error.");
            return tdb;
        }

        /// <summary>
        /// 解析プロトコルを設定し、データベースへ格納します。
        /// </summary>
        /// <param name="protocol">解析プロトコル</param>
        /// <param name="function">使用する特徴量</param>
        /// <returns>ResultObject</returns>
        public ResultObj Initialize(AnalysisProtocol protocol, List<GroupFunctionType> function)
        {
            // Passes the protocol and feature list straight to FeatureDataBase and returns its
            // ResultObj unchanged.
            return FeatureDataBase.Initialize(protocol, function);
        }
        /// <summary>
        /// 測定データ
        /// </summary>
        internal MeasurementDB Feature { get => feature; set => feature = value; }
        /// <summary>
        /// Each instance gets its own MeasurementDB, separate from the inherited FeatureDataBase.
        /// </summary>
        MeasurementDB feature = new MeasurementDB();
        public void OpenMeasurementDB(string path)
        {
            // Points Feature at the measurement database that the Get methods below read from.
            Feature.CheckConnect(path);
        }

        /// <summary>
        /// すべての撮影点データを取得します。
        /// </summary>
        /// <returns>撮影点データ</returns>
        public Dictionary<long, ImagingPointData> GetAllImagingPointData()
        {
            // Reads the whole imaging-point table through Feature into a DataTable.
            Feature.Select(ImagingPointData.Table_Name, out var dt);
            Dictionary<long, ImagingPointData> ret = new Dictionary<long, ImagingPointData>();
            foreach(DataRow row in dt.Rows)
            {
                ImagingPointData ipd = new ImagingPointData();
                ipd.SetDataRow(row);
                // Entries are keyed by ID, and Dictionary.Add throws ArgumentException if two rows
                // share an ID.
                ret.Add(ipd.ID, ipd);
            }
            return ret;
        }
        /// <summary>
        /// データベースから特徴量をロードし、リストに変換します。
        /// </summary>
        /// <returns>特徴量データ</returns>
        public List<FeatureData_NFKB> GetNFkBData()
        {
            // Reads every row of the NF-κB feature table; there is no per-well filter here.
            Feature.Select(FeatureData_NFKB.Table_Name, out var dt);
            List<FeatureData_NFKB> ret = new List<FeatureData_NFKB>();
            foreach (DataRow row in dt.Rows)
            {
                // A new default struct per row means optional columns absent from that row stay
                // null instead of carrying over from the previous row.
                FeatureData_NFKB ipd = new FeatureData_NFKB();
                ipd.SetDataRow(row);
                ret.Add(ipd);
            }
            return ret;
        }

        public List<object> GetScatterDataFromDBManager(WellKey wellKey)
        {
            // Passes the key's column, row, Z and time point, with null for the third and fourth
            // arguments; Field is not passed.
            return Feature.SelectFeatureDataNFKBObject( wellKey.Column, wellKey.Row, null, null,wellKey.Z , wellKey.TimePoint);
        }
    }
}
