/*
 * Asks the feature database to compute time STA data for one well position. The inputs are the
 * measurement, column, row and time point, plus the date and elapsed time held in a per-field
 * parameter object taken from the shared object dictionary. The database, dictionary key, source
 * and gate must be set before Execution. A missing database throws, and an exception returned
 * inside the result object is rethrown, so the failure reaches whoever runs the action.
 */
using System;
using System.Collections.Generic;
using Welbetor.LS.PFAnalysis.DBManager;
using Welbetor.LS.Utility.SQLite;

namespace Welbetor.LS.PFAnalysis.ImageAnalyzing
{
    internal class FeatureDBCalcSTAAction : IFeatureDBAction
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

        protected string sourceName;

        public string SourceName
        {
            get { return sourceName; }
            set { sourceName = value; }
        }

        protected string gateName;

        public string GateName
        {
            get { return gateName; }
            set { gateName = value; }
        }

        public virtual void Execution(Dictionary<string, object> objectDic)
        {
            //STAデータ算出

            if (db == null) throw new Exception("Set DB Property");
            // The entry under oneAnalysisParamName must be a OneFieldAnalysisParameter; a missing
            // key throws KeyNotFoundException and another type throws InvalidCastException.
            OneFieldAnalysisParameter oneFieldAnalysisParameter = (OneFieldAnalysisParameter)objectDic[oneAnalysisParamName];
            //データベース
            ResultObj resultObj = db.CalcTimeSTAData(sourceName, gateName, oneFieldAnalysisParameter.measurementID, oneFieldAnalysisParameter.ColumnIndex, oneFieldAnalysisParameter.RowIndex, oneFieldAnalysisParameter.TimePoint, oneFieldAnalysisParameter.dateTimeWithWellID, oneFieldAnalysisParameter.elapsedTimeWithWellID);
            //Exceptionがあったら投げる
            if (resultObj.Exception != null) throw resultObj.Exception;
        }

        public override string ToString()
        {
            // Source Src and gate G give "Calc Time STA Data:Src,G".
            string sourceGateName = sourceName + "," + gateName;
            return "Calc Time STA Data:" + sourceGateName;
        }
    }
}
