/*
 * Adapts a cell-path-finder feature database for analysis reads, wrapping a
 * CellPathfinderFeatureDataBase that Open connects to and Dispose releases. Every call to the
 * wrapped database runs inside one lock object, so calls from different threads are serialized.
 * TargetObject narrows which object-data tables GetTableInfo reports. TargetObject together with
 * TargetGate forms the name of the well-time statistics table. TargetGate is also passed into each
 * object query, so changing either value changes what later calls read. After Dispose the wrapped
 * database is null, and most query methods then return an empty list, null or -1 instead of
 * querying.
 */
using Welbetor.LS.ICM.Analysis.DBManager;
using System.Collections.Generic;
using System;
using System.Linq;
using System.Security.Cryptography;
using Welbetor.LS.ICM.Analysis.DBManager.Basic;
using System.IO;
using System.Xml.Linq;

#nullable enable

namespace Welbetor.LS.ICM.Analysis.DBManager
{
    /// <summary>
    /// 解析用DBのセルパスファインダー用アダプタ。
    /// </summary>
    public class FeatureDBWithCPf : FeatureDB
    {
        /// <summary>
        /// 指定したFeatureDBを開く
        /// </summary>
        /// <param name="path">FeatureDBのファイルパス</param>
        public static FeatureDBWithCPf Open(string path)
        {
            // The file is checked before connecting, so a missing path fails with "File not
            // found." rather than as a connection error.
            if (!File.Exists(path)) { throw new Exception("File not found."); }
            FeatureDBWithCPf feature = new FeatureDBWithCPf();
            // The wrapped database is created with the instance, so CheckConnect can be called on
            // it right away; a false result throws, and no instance is returned.
            bool open = feature.featureDataBase.CheckConnect(path);
            if (!open) { throw new Exception("Open database error."); }
            return feature;
        }

        /// <summary>
        /// 指定したFeatureDBを開く
        /// </summary>
        /// <param name="path">FeatureDBのファイルパス</param>
        /// <param name="password">パスワード</param>
        public static FeatureDBWithCPf Open(string path, string password)
        {
            if (!File.Exists(path)) { throw new Exception("File not found."); }
            FeatureDBWithCPf feature = new FeatureDBWithCPf();
            bool open = feature.featureDataBase.CheckConnect(path, password);
            if (!open) { throw new Exception("Open database error."); }
            return feature;
        }

        #region メンバ変数
        /// <summary>
        /// Created at construction and set to null only by Dispose; the null checks in the query
        /// methods test for that disposed state.
        /// </summary>
        private CellPathfinderFeatureDataBase featureDataBase = new CellPathfinderFeatureDataBase();

        /// <summary>
        /// A single lock guards all access to featureDataBase; C# locks are re-entrant, so
        /// GetColumnInfo can call GetTableInfo while already holding it.
        /// </summary>
        private object lockObjeFDB = new object();

        /// <summary>
        /// 特徴抽出対象のオブジェクト名
        /// </summary>
        public string targetObject = "LTree1";

        /// <summary>
        /// 特徴抽出対象のゲート
        /// </summary>
        public string targetGate = "";

        #endregion メンバ変数

        #region プロパティ

        /// <summary>
        /// 特徴抽出対象のオブジェクト名
        /// </summary>
        public string TargetObject
        {
            get { return targetObject; }
            set { targetObject = value; }
        }

        /// <summary>
        /// 特徴抽出対象のゲート(無検索条件は)Nothing
        /// </summary>
        public string TargetGate
        {
            get { return targetGate; }
            set { targetGate = value; }
        }
        /// <summary>
        /// 特徴DBのファイルパス
        /// </summary>
        public string? FeatureDBPath
        {
            // Returns null once Dispose has run.
            get
            {
                if (featureDataBase == null)
                { return null; }
                return featureDataBase.DatabasePath;
            }
        }

        /// <summary>
        /// 現在設定されている特徴DB
        /// </summary>
        internal CellPathfinderFeatureDataBase FeatureDataBase => featureDataBase;

        #endregion プロパティ

        #region メソッド

        /// <summary>
        /// WT情報のTable名を取得
        /// </summary>
        private string GetSTATableName()
        {
            //ゲートが指定されているか（DMSOなど）で、呼出すテーブルを変える必要あり
            if ((targetGate == null) || (targetGate == ""))
            {
                // Example: TargetObject "LTree1" with no gate gives
                // "LTree1WellTimeDataStatistics"; with gate "G1" it gives
                // "LTree1G1WellTimeDataStatistics".
                return TargetObject + "WellTimeDataStatistics";
            }
            else { return TargetObject + TargetGate + "WellTimeDataStatistics"; }
        }

        #region 設定情報取得・設定
        /// <summary>
        /// 特徴DBの情報取得
        /// </summary>
        public override DBInfo GetFeatureDBInfo()
        {
            // Passes straight through under the lock, with no disposed check.
            lock (lockObjeFDB) { return featureDataBase.GetDBInfo(); }
        }

        /// <summary>
        /// 解析プロトコルを取得
        /// </summary>
        public XElement? GetAnalysisProtocolXElement(string protocolColumn)
        {
            lock (lockObjeFDB) { return featureDataBase.GetAnalysisProtocolXElement(protocolColumn); }
        }

        /// <summary>
        /// テーブル情報取得
        /// </summary>
        public override List<TableInfo> GetTableInfo()
        {
            if (featureDataBase == null)
            { return new List<TableInfo>(); }
            lock (lockObjeFDB)
            {
                // Keeps every table that is not object data, plus object-data tables whose
                // SourceName is null or equals TargetObject; with TargetObject "LTree1", an object
                // table whose source is "LTree2" is dropped.
                return featureDataBase.GetTableInfo().Where((item) => item.OriginalType != EOriginalTableType.ObjectData || item.SourceName == null || item.SourceName == TargetObject).ToList();
            }
        }

        /// <summary>
        /// カラム情報取得。FeatureがTrueなら特徴カラムの情報のみ取得する。
        /// WT統計(tableName = "WellTimeDataStatistics")の場合はGetSTATableNameを使用
        /// </summary>
        /// <param name="tableName">テーブル（オブジェクト）名</param>
        /// <param name="isFeature">特徴項目のみ取得</param>
        public override List<ColumnInfo> GetColumnInfo(string tableName, bool isFeature)
        {
            if (featureDataBase == null)
            { return new List<ColumnInfo>(); }
            lock (lockObjeFDB)
            {
                // The generic statistics name is replaced by the one for the current object and
                // gate, so callers need not build it themselves.
                if (tableName == "WellTimeDataStatistics") {
                    tableName = GetSTATableName();
                }

                // Uses the already filtered list, so an object table of another target object
                // cannot be matched here.
                List<TableInfo> tableInfos = GetTableInfo();

                // SingleOrDefault throws when two ObjectData tables share this source name, and
                // returns null when none does; the table is then looked up by its own name, and an
                // unknown tableName gives an empty list.
                TableInfo targetTable = tableInfos.Where((item) => item.OriginalType == EOriginalTableType.ObjectData && item.SourceName == tableName).SingleOrDefault()
                    ?? tableInfos.FirstOrDefault((item) => item.Name == tableName);
                if (targetTable == null)
                { return new List<ColumnInfo>(); }
                // The table's own columns come first; gate-score columns, if any, are appended
                // after them.
                List<ColumnInfo> infoList = featureDataBase.GetColumnInfo(targetTable.Name, isFeature);
                // For object-data tables, the feature columns of the matching gate-score table are
                // appended, but only when exactly one such table shares the source name; zero or
                // several add nothing.
                if (targetTable.OriginalType == EOriginalTableType.ObjectData)
                {
                    var TableList = tableInfos.Where((table) => table.OriginalType == EOriginalTableType.ObjectGateScoreData && table.SourceName == targetTable.SourceName);
                    //本来なら参照が０のテーブルをいれたいけど、現状でゲートを選択していないときはスコア格納テーブルにアクセスしており、Nullが返却される。
                    if (TableList != null && TableList.Count() == 1)
                    {
                        foreach (var col in FeatureDataBase.GetColumnInfo(TableList.First().Name, isFeature: true))
                        {
                            // Gate-score columns are given the object table's ID, so callers see
                            // them as columns of the table they asked for.
                            col.TableID = targetTable.ID;
                            infoList.Add(col);
                        }
                    }
                }
                return infoList;
            }
        }

        /// <summary>
        /// カラム情報取得。FeatureがTrueなら特徴カラムの情報のみ取得する。Actionがすべての条件に合致すれば有効
        /// </summary>
        /// <param name="tableName">テーブル（オブジェクト）名</param>
        /// <param name="isFeature">特徴項目のみ取得</param>
        /// <param name="fileterActionList">取得情報に対してのフィルタ処理</param>
        public override List<ColumnInfo> GetColumnInfo(string tableName, bool isFeature, List<Func<ColumnInfo, bool>> fileterActionList)
        {
            List<ColumnInfo> infoList = GetColumnInfo(tableName, isFeature);

            // With no columns or no filters, the unfiltered result is returned as is.
            if (infoList == null || infoList.Count == 0 || fileterActionList == null || fileterActionList.Count == 0)
            {
                return infoList;
            }

            // A column is kept only if every filter returns true; the first false stops the checks
            // for that column.
            return infoList.Where((item) =>
            {
                foreach (var filterAction in fileterActionList)
                {
                    if (filterAction(item) != true)
                    {
                        return false;
                    }
                }
                return true;
            }).ToList();
        }
        #endregion 設定情報取得・設定

        #region LINKテーブル操作
        /// <summary>
        /// LINK情報の取得
        /// </summary>
        public override List<LinkInfo> GetLinkInfo()
        {
            if (featureDataBase == null)
            { return new List<LinkInfo>(); }
            lock (lockObjeFDB)
            {
                return featureDataBase.GetLinkInfo();
            }
        }
        #endregion LINKテーブル操作

        #region WELLテーブル操作
        /// <summary>
        /// Wellの情報を取得
        /// </summary>
        /// <param name="measurementID">測定ID</param>
        /// <param name="column">カラム</param>
        /// <param name="row">行</param>
        public override WellInfo GetWellInfo(int measurementID, int column, int row)
        {
            if (featureDataBase == null)
            { return null; }
            lock (lockObjeFDB)
            {

                return featureDataBase.GetWellInfo(measurementID, column, row);
            }
        }

        /// <summary>
        /// Wellの情報を取得
        /// </summary>
        /// <param name="id">WellID</param>
        public override WellInfo GetWellInfo(int id)
        {
            if (featureDataBase == null)
            { return null; }
            lock (lockObjeFDB)
            {
                return featureDataBase.GetWellInfo(id);
            }
        }

        /// <summary>
        /// WellIDを取得
        /// </summary>
        /// <param name="measurementID">測定ID</param>
        /// <param name="column">カラム</param>
        /// <param name="row">行</param>
        public override int GetWellID(int measurementID, int column, int row)
        {
            // -1 stands for "no well" once the database has been disposed.
            if (featureDataBase == null)
            { return -1; }
            lock (lockObjeFDB)
            {
                return featureDataBase.GetWellID(measurementID, column, row);
            }
        }

        /// <summary>
        /// Measurement配下のWell情報リストを作成する。
        /// </summary>
        /// <param name="measurementID">測定ID</param>
        public override List<WellInfo> GetWellInfoList(int measurementID)
        {
            if (featureDataBase == null)
            { return new List<WellInfo>(); }
            lock (lockObjeFDB)
            {
                return featureDataBase.GetWellInfoList(measurementID);
            }
        }

        #endregion WELLテーブル操作

        #region SELECTオブジェクトテーブル操作
        /// <summary>
        /// IDを指定して、オブジェクトを取得する
        /// </summary>
        /// <param name="objName">オブジェクト名</param>
        /// <param name="id">オブジェクトID</param>
        /// <param name="getLink">リンク情報の取得</param>
        /// <returns>オブジェクト情報</returns>
        public override ObjectData SelectObject(string objName, long id, bool getLink = false)
        {
            // Every object query passes the current TargetGate along, so the same call can return
            // different objects after TargetGate changes.
            if (featureDataBase == null)
            { return ObjectData.NullObjectData; }
            lock (lockObjeFDB)
            {
                return featureDataBase.SelectObject(objName, TargetGate, id, getLink);
            }
        }

        /// <summary>
        /// 指定したウェル内で検索
        /// </summary>
        /// <param name="objName">オブジェクト名</param>
        /// <param name="measurementID">測定ID</param>
        /// <param name="column">カラム</param>
        /// <param name="row">行</param>
        /// <returns>オブジェクト情報のリスト</returns>
        public override List<ObjectData> SelectObjectInWell(string objName, int measurementID, int column, int row, int? timepoint = null, int? z = null, bool getLink = false)
        {
            if (featureDataBase == null)
            { return new List<ObjectData>(); }
            lock (lockObjeFDB)
            {
                return featureDataBase.SelectObjectInWell(objName,
                                                          TargetGate,
                                                          measurementID,
                                                          column,
                                                          row,
                                                          timepoint,
                                                          z,
                                                          getLink);
            }
        }

        /// <summary>
        /// 指定したウェル、・タイムポイント毎に検索
        /// </summary>
        /// <param name="objName">オブジェクト名</param>
        /// <param name="measurementID">測定ID</param>
        /// <param name="column">カラム</param>
        /// <param name="row">行</param>
        /// <param name="area" >視野番号</param>
        /// <param name="timepoint">タイムポイント</param>
        /// <param name="z">Z番号</param>
        /// <returns>オブジェクト情報のリスト</returns>
        public override List<ObjectData> SelectObjectInArea(string objName, int measurementID, int column, int row, int area, int timepoint, int? z = null, bool getLink = false)
        {
            if (featureDataBase == null)
            { return new List<ObjectData>(); }
            lock (lockObjeFDB)
            {
                return featureDataBase.SelectObjectInArea(objName,
                                                          TargetGate,
                                                          measurementID,
                                                          column,
                                                          row,
                                                          area,
                                                          timepoint,
                                                          z,
                                                          getLink);
            }
        }

        /// <summary>
        /// 指定したウェル、視野、タイムポイント毎に検索
        /// </summary>
        /// <param name="objName">オブジェクト名</param>
        /// <param name="measurementID">測定ID</param>
        /// <param name="column">カラム</param>
        /// <param name="row">行</param>
        /// <param name="field">フィールド番号</param>
        /// <param name="timepoint">タイムポイント</param>
        /// <param name="z">Z番号</param>
        /// <returns>オブジェクト情報のリスト</returns>
        public override List<ObjectData> SelectObjectInField(string objName, int measurementID, int column, int row, int field, int timepoint, int? z = null, bool getLink = false)
        {
            if (featureDataBase == null)
            { return new List<ObjectData>(); }
            lock (lockObjeFDB)
            {
                return featureDataBase.SelectObjectInField(objName,
                                                           TargetGate,
                                                           measurementID,
                                                           column,
                                                           row,
                                                           field,
                                                           timepoint,
                                                           z,
                                                           getLink);
            }
        }

        /// <summary>
        /// Looks up well-time statistics for one well, reading from the table named for the current
        /// object and gate.
        /// </summary>
        public override List<TimeSTAData> SelectTimeSTAData(int measurementID, int column, int row)
        {
            if (featureDataBase == null)
            { return new List<TimeSTAData>(); }
            lock (lockObjeFDB)
            {
                // GetSTATableName is evaluated inside the lock on each call, so it follows the
                // current TargetObject and TargetGate.
                return featureDataBase.SelectTimeSTAData(GetSTATableName(), measurementID, column, row);
            }
        }

        /// <summary>
        /// 指定した測定と指定したタイムポイントの解析結果を取得する
        /// </summary>
        /// <param name="measurementID">測定ID</param>
        /// <param name="timepoint">タイムポイント</param>
        /// <returns>時系列WellData情報列</returns>
        public override List<TimeSTAData> SelectTimeSTAData(int measurementID, int timepoint)
        {
            if (featureDataBase == null)
            { return new List<TimeSTAData>(); }
            lock (lockObjeFDB)
            {
                return featureDataBase.SelectTimeSTAData(GetSTATableName(), measurementID, timepoint);
            }
        }
        /// <summary>
        /// 指定した測定と指定したウェル（カラムと行）のタイムポイントの解析結果を取得する
        /// </summary>
        /// <param name="measurementID">測定ID</param>
        /// <param name="column">ウェルカラム</param>
        /// <param name="row">ウェル行</param>
        /// <param name="timepoint">タイムポイント</param>
        /// <returns>時系列WellData情報列</returns>
        public override List<TimeSTAData> SelectTimeSTAData(int measurementID, int column, int row, int timepoint)
        {
            if (featureDataBase == null)
            { return new List<TimeSTAData>(); }
            lock (lockObjeFDB)
            {
                return featureDataBase.SelectTimeSTAData(GetSTATableName(), measurementID, column, row, timepoint);
            }
        }


        #endregion SELECTオブジェクトテーブル操作

        /// <summary>
        /// 解析プロトコルを取得
        /// </summary>
        /// <returns>解析プロトコル文字列</returns>
        public string GetAnalysisProtocolStr()
        {
            lock (lockObjeFDB) { return featureDataBase.GetAnalysisProtocolStr(); }
        }

        /// <summary>
        /// Disposeするのに使う。
        /// </summary>
        public override void Dispose()
        {
            if (featureDataBase != null)
            {
                lock (lockObjeFDB)
                {
                    featureDataBase.Dispose();
                    // Setting the field to null makes later calls take the disposed early returns,
                    // and a second Dispose skips the inner dispose.
                    featureDataBase = null;
                }
            }
            // The base class is disposed on every call, whether or not the wrapped database was
            // still open.
            base.Dispose();
        }
        #endregion メソッド
    }
}
