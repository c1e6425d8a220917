/*
 * Computes STA data for one tracked well position. The tracking parameter keyed by
 * "TrackingParameter" plus the source name supplies the measurement ID, column and row for the
 * database call. An exception carried in the result is rethrown.
 */
using System;
using System.Collections.Generic;
using Welbetor.LS.PFAnalysis.DBManager;
using Welbetor.LS.Utility.SQLite;

namespace Welbetor.LS.PFAnalysis.ImageAnalyzing
{
    internal class FeatureDBCalcTrackingSTAAction : FeatureDBCalcSTAAction
    {
        public override void Execution(Dictionary<string, object> objectDic)
        {
            //STAデータ算出

            if (db == null) throw new Exception("Set DB Property");
            TrackingParameter trackingParameter = (TrackingParameter)objectDic["TrackingParameter" + sourceName];
            //データベース
            ResultObj resultObj = db.CalcSTAData(sourceName, trackingParameter.MeasurementID, trackingParameter.Column, trackingParameter.Row);
            //Exceptionがあったら投げる
            if (resultObj.Exception != null) throw resultObj.Exception;
        }

        public override string ToString()
        {
            // The label carries only the source, because the gate name is not used by this
            // calculation.
            string source = sourceName;
            return "Calc Tracking STA Data:" + source;
        }
    }
}
