/*
 * Copies every ObjectTrackingData held by the tracking parameter stored under "TrackingParameter"
 * plus the source name into a list. It hands that list with the source name to
 * InsertObjectTrackingData. It uses only the database and source name of the STA action it derives
 * from, and rethrows an exception carried in the result.
 */
using System;
using System.Collections.Generic;
using Welbetor.LS.PFAnalysis.DBManager;
using Welbetor.LS.Utility.SQLite;

namespace Welbetor.LS.PFAnalysis.ImageAnalyzing
{
    internal class FeatureDBWriteTrackingDataAction : FeatureDBCalcSTAAction
    {
        public override void Execution(Dictionary<string, object> objectDic)
        {
            //ObjectTrackingData テーブルに登録する

            if (db == null) throw new Exception("Set DB Property");
            List<ObjectTrackingData> objectTrackingDatas = new List<ObjectTrackingData>();
            // The list follows the dictionary's enumeration order, with no sorting by key.
            foreach (KeyValuePair<long, ObjectTrackingData> pair in ((TrackingParameter)objectDic["TrackingParameter" + sourceName]).TrackingDataDic)
            {
                objectTrackingDatas.Add(pair.Value);
            }
            ResultObj resultObj = db.InsertObjectTrackingData(sourceName, objectTrackingDatas);
            //Exceptionがあったら投げる
            if (resultObj.Exception != null) throw resultObj.Exception;
        }

        public override string ToString()
        {
            string source = sourceName;
            return "Insert Object Tracking Data:" + source;
        }
    }
}
