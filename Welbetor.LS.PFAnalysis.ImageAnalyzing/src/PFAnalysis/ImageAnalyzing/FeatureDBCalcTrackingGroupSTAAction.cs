/*
 * Computes group STA data for tracked objects. Instead of the per-field parameter, it reads the
 * tracking parameter stored under "TrackingParameter" plus the source name and passes its
 * measurement ID and the inherited well group ID to the database. Gate name and time point are not
 * sent, and an exception carried in the result is rethrown.
 */
using System;
using System.Collections.Generic;
using Welbetor.LS.PFAnalysis.DBManager;
using Welbetor.LS.Utility.SQLite;

namespace Welbetor.LS.PFAnalysis.ImageAnalyzing
{
    internal class FeatureDBCalcTrackingGroupSTAAction : FeatureDBCalcGroupSTAAction
    {
        public override void Execution(Dictionary<string, object> objectDic)
        {
            //STAデータ算出

            if (db == null) throw new Exception("Set DB Property");
            // The key is built from the source name, so source Src needs an entry
            // "TrackingParameterSrc" written by an earlier action.
            TrackingParameter trackingParameter = (TrackingParameter)objectDic["TrackingParameter" + sourceName];
            //データベース
            ResultObj resultObj = db.CalcGroupSTAData(sourceName, trackingParameter.MeasurementID, wellGroupID);
            //Exceptionがあったら投げる
            if (resultObj.Exception != null) throw resultObj.Exception;
        }

        public override string ToString()
        {
            string sourceGateName = wellGroupID + "," + sourceName;
            return "Calc Group Tracking STA Data:" + sourceGateName;
        }
    }
}
