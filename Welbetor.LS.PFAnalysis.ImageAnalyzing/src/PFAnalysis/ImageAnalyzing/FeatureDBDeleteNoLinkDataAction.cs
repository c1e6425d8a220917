/*
 * Removes objects that have no link from the feature database for the well, field and time point
 * taken from the per-field parameter. It derives from the insert action only for the database and
 * parameter-key properties. The table, object and column settings are not read, and an exception
 * returned by the database is rethrown.
 */
using System;
using System.Collections.Generic;
using Welbetor.LS.PFAnalysis.DBManager;
using Welbetor.LS.Utility.SQLite;

namespace Welbetor.LS.PFAnalysis.ImageAnalyzing
{
    internal class FeatureDBDeleteNoLinkDataAction : FeatureDBInsertAction
    {
        public override void Execution(Dictionary<string, object> objectDic)
        {
            //Delete Linkの無いObject
            if (db == null) throw new Exception("Set DB Property");
            OneFieldAnalysisParameter oneFieldAnalysisParameter = (OneFieldAnalysisParameter)objectDic[oneAnalysisParamName];
            ResultObj resultObj = db.RemoveNoLinkObjectOfFeatureDB(oneFieldAnalysisParameter.wellID, oneFieldAnalysisParameter.FieldIndex, oneFieldAnalysisParameter.TimePoint);
            //Exceptionがあったら投げる
            if (resultObj.Exception != null) throw resultObj.Exception;
        }

        public override string ToString()
        {
            return "FeatureDB Delete NoLink Data:";
        }
    }
}
