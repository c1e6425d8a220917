/*
 * Inserts the IDs of the objects caught by a gate into the configured table. The array stored
 * under gateIDName becomes the ObjectID column, and the per-field parameter's gate-specific static
 * values fill the columns shared by every row. Unlike the base insert, no UID, OID, track or
 * configured columns are added.
 */
using System.Collections.Generic;

namespace Welbetor.LS.PFAnalysis.ImageAnalyzing
{
    internal class FeatureDBWriteGateDataAction : FeatureDBInsertAction
    {
        private string gateIDName;

        public string GateIDName
        {
            get { return gateIDName; }
            set { gateIDName = value; }
        }

        public override void Execution(Dictionary<string, object> objectDic)
        {         
            if (db == null) throw new System.Exception("Set DB Property");
            OneFieldAnalysisParameter oneFieldAnalysisParameter = (OneFieldAnalysisParameter)objectDic[oneAnalysisParamName];

            Dictionary<string, System.Array> valueDic = new Dictionary<string, System.Array>();
            //gate に引っかかったIDを入れる
            System.Array onObj = (System.Array)objectDic[gateIDName];//ID
            valueDic["ObjectID"] = onObj;

            Welbetor.LS.Utility.SQLite.ResultObj resultObj = db.InsertData(tableName, oneFieldAnalysisParameter.staticValueGateDic, valueDic);
            if (resultObj.Exception != null) throw resultObj.Exception;
        }
    }
}
