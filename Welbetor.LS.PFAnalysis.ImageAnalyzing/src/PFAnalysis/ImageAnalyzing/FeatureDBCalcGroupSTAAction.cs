/*
 * Runs the per-group time STA calculation on the feature database as one step of an action list.
 * It reuses the database, parameter key, source and gate names of the single-well STA action, adds
 * a well group ID, and sends these with the measurement ID and time point from the shared object
 * dictionary.
 */
using System;
using System.Collections.Generic;
using Welbetor.LS.PFAnalysis.DBManager;
using Welbetor.LS.Utility.SQLite;

namespace Welbetor.LS.PFAnalysis.ImageAnalyzing
{
    internal class FeatureDBCalcGroupSTAAction : FeatureDBCalcSTAAction
    {
        /// <summary>
        /// Group ID is sent to the database in place of the column and row that the base action
        /// sends.
        /// </summary>
        protected int wellGroupID;

        public int WellGroupID
        {
            get { return wellGroupID; }
            set { wellGroupID = value; }
        }

        public override void Execution(Dictionary<string, object> objectDic)
        {
            //STAデータ算出

            if (db == null) throw new Exception("Set DB Property");
            OneFieldAnalysisParameter oneFieldAnalysisParameter = (OneFieldAnalysisParameter)objectDic[oneAnalysisParamName];
            //データベース
            ResultObj resultObj = db.CalcGroupTimeSTAData(sourceName, gateName, oneFieldAnalysisParameter.measurementID, wellGroupID, oneFieldAnalysisParameter.TimePoint);
            //Exceptionがあったら投げる
            if (resultObj.Exception != null) throw resultObj.Exception;
        }

        public override string ToString()
        {
            // The group ID comes first, so group 3, source Src and gate G give "Calc Group Time
            // STA Data:3,Src,G".
            string sourceGateName = wellGroupID + "," + sourceName + "," + gateName;
            return "Calc Group Time STA Data:" + sourceGateName;
        }
    }
}
