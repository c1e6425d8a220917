/*
 * Reads the time STA record for one well position and time point back from the feature database.
 * Its date and elapsed time are copied into the per-field parameter, in the two fields that
 * FeatureDBCalcSTAAction passes to its database call. Unlike the other database actions, it
 * neither inspects a result object nor throws on a failed read.
 */
using System;
using System.Collections.Generic;
using Welbetor.LS.PFAnalysis.DBManager;
using Welbetor.LS.Utility.SQLite;

namespace Welbetor.LS.PFAnalysis.ImageAnalyzing
{
    internal class FeatureDBSelectSTAAction : FeatureDBCalcSTAAction
    {
        public override void Execution(Dictionary<string, object> objectDic)
        {
            if (db == null) throw new Exception("Set DB Property");
            OneFieldAnalysisParameter oneFieldAnalysisParameter = (OneFieldAnalysisParameter)objectDic[oneAnalysisParamName];
            //STA DATA データベースより取得
            List<TimeSTAData> times = db.SelectTimeSTAData(sourceName, gateName, oneFieldAnalysisParameter.measurementID, oneFieldAnalysisParameter.ColumnIndex, oneFieldAnalysisParameter.RowIndex, oneFieldAnalysisParameter.TimePoint);
            //登録数をチェックする
            if (times.Count == 1)
            {
                // Only a single match is copied; zero or several matches leave the parameter's
                // previous values in place.
                oneFieldAnalysisParameter.dateTimeWithWellID = times[0].DateTime;
                oneFieldAnalysisParameter.elapsedTimeWithWellID = (int)times[0].ElapsdTime;
            }
        }

        public override string ToString()
        {
            string sourceGateName = sourceName + "," + gateName;
            return "Select Time STA Data:" + sourceGateName;
        }
    }
}
