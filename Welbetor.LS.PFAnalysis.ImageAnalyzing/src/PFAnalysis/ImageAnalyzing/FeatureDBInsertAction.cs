/*
 * Inserts per-object rows for one field into a feature database table. Execution takes the values
 * shared by every row from the per-field parameter, and CreateValueDic gathers the per-object
 * arrays from the object dictionary. The ID, object number and track ID columns are filled first,
 * followed by each configured column. Earlier actions must have stored arrays under "UID", "OID"
 * and "TrackingID" followed by objectName, and under every key listed in columnNameAndKey.
 */
using System;
using System.Collections.Generic;
using Welbetor.LS.PFAnalysis.DBManager;
using Welbetor.LS.Utility.SQLite;

namespace Welbetor.LS.PFAnalysis.ImageAnalyzing
{
    internal class FeatureDBInsertAction : IFeatureDBAction
    {
        protected FeatureDB db;

        public FeatureDB DB
        {
            get { return db; }
            set { db = value; }
        }

        protected string oneAnalysisParamName;

        public string OneAnalysisParamName
        {
            get { return oneAnalysisParamName; }
            set { oneAnalysisParamName = value; }
        }

        protected string tableName;

        public string TableName
        {
            get { return tableName; }
            set { tableName = value; }
        }

        protected string objectName;

        public string ObjectName
        {
            get { return objectName; }
            set { objectName = value; }
        }

        /// <summary>
        /// Item1 is the destination column name and Item2 is the object dictionary key that holds
        /// that column's per-object array.
        /// </summary>
        protected List<Tuple<string, string>> columnNameAndKey;

        public List<Tuple<string, string>> ColumnNameAndKey
        {
            get { return columnNameAndKey; }
            set { columnNameAndKey = value; }
        }

        public virtual void Execution(Dictionary<string, object> objectDic)
        {
            if (db == null) throw new Exception("Set DB Property");
            OneFieldAnalysisParameter oneFieldAnalysisParameter = (OneFieldAnalysisParameter)objectDic[oneAnalysisParamName];
            ResultObj resultObj = db.InsertData(tableName, oneFieldAnalysisParameter.staticValueDic, CreateValueDic(objectDic));
            if (resultObj.Exception != null) throw resultObj.Exception;
        }

        /// <summary>
        /// The three fixed columns are set with the indexer, but configured columns use Add, so a
        /// configured column named ID, ObjectNumber or TrackID throws ArgumentException; any
        /// missing key throws KeyNotFoundException.
        /// </summary>
        private Dictionary<string, Array> CreateValueDic(Dictionary<string, object> objectDic)
        {
            Dictionary<string, Array> dic = new Dictionary<string, Array>();
            Array uidArray = (Array)objectDic["UID" + objectName];
            Array onArray = (Array)objectDic["OID" + objectName];
            Array tgAreaArray = (Array)objectDic["TrackingID" + objectName];
            dic["ID"] = uidArray;
            dic["ObjectNumber"] = onArray;
            dic["TrackID"] = tgAreaArray;
            // For example, objectName "Cell" with one pair (Area, AreaKey) yields columns ID,
            // ObjectNumber, TrackID and Area, read from UIDCell, OIDCell, TrackingIDCell and
            // AreaKey.
            for (int i = 0; i < columnNameAndKey.Count; i++)
            {
                Tuple<string, string> tuple = columnNameAndKey[i];
                Array valueArray = (Array)objectDic[tuple.Item2];
                dic.Add(tuple.Item1, valueArray);
            }
            return dic;
        }

        public override string ToString()
        {
            return "Insert:" + tableName;
        }
    }
}
