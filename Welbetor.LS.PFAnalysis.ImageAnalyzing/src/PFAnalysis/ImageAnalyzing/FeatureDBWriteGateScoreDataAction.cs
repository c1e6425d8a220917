/*
 * Writes one score column per gate for every object in a field. Each gate outputs only its own
 * object IDs and scores, so Execution realigns those scores to the full UID list, keeping each
 * inserted score column in step with the ID column. GetIndexDic turns a gate's ID array into an
 * ID-to-position map, so each lookup is a dictionary probe rather than a scan. All columns go into
 * one InsertData call together with the gate-specific static values.
 */
using System;
using System.Collections.Generic;
using Welbetor.LS.PFAnalysis.DBManager;
using Welbetor.LS.Utility.SQLite;

namespace Welbetor.LS.PFAnalysis.ImageAnalyzing
{
    internal class FeatureDBWriteGateScoreDataAction : FeatureDBInsertAction
    {
        /// <summary>
        /// Item1 is the gate name, whose IDs sit under "UID" plus that name; Item2 names the score
        /// column and, through ColumnInfoToKey, gives the dictionary key of the score array.
        /// </summary>
        private List<Tuple<string, ColumnInfo>> gateScoreIDNames;

        public List<Tuple<string, ColumnInfo>> GateScoreIDNames
        {
            get { return gateScoreIDNames; }
            set { gateScoreIDNames = value; }
        }

        public override void Execution(Dictionary<string, object> objectDic)
        {
            //Gate で検出された Object ID と Score を紐づける
            //--Gate で検出された Object ID と Score の配列であるため、これを出現した領域の ID に当てはめる

            if (db == null) throw new Exception("Set DB Property");
            OneFieldAnalysisParameter oneFieldAnalysisParameter = (OneFieldAnalysisParameter)objectDic[oneAnalysisParamName];
            //フィールド固有の情報
            Dictionary<string, Array> valueDic = new Dictionary<string, Array>();
            valueDic["ID"] = (Array)objectDic["UID" + objectName];

            foreach (Tuple<string, ColumnInfo> tuple in GateScoreIDNames)
            {
                string gateIDName = tuple.Item1;
                ColumnInfo columnInfo = tuple.Item2;
                //Gate Result
                Array gateObjIDObj = (Array)objectDic["UID" + gateIDName];
                Array gateScoreObj = (Array)objectDic[ImageAnalyzerProtocolCompiler.ColumnInfoToKey(columnInfo)];
                //Gateの出力を辞書化し、早く算出できるようにする
                Dictionary<long, int> gateObjIDToIndex = GetIndexDic(gateObjIDObj);
                //IDを入れる
                int count = ((Array)valueDic["ID"]).Length;
                // Objects the gate did not report get -1; e.g. UIDs [10,11,12] with gate IDs
                // [12,10] and scores [0.7,0.2] give [0.2,-1,0.7].
                float[] scores = new float[count];
                for (int i = 0; i < count; i++)
                {
                    // UID elements must be boxed longs, because unboxing another integer type
                    // throws InvalidCastException.
                    long uid = (long)(((Array)valueDic["ID"]).GetValue(i));
                    if (gateObjIDToIndex.ContainsKey(uid) == true)
                    {
                        int gateIndex = gateObjIDToIndex[uid];
                        // The gate score array must hold floats for the same unboxing reason, and
                        // its positions must match the gate ID array.
                        scores[i] = (float)gateScoreObj.GetValue(gateIndex);
                    }
                    else
                    {
                        scores[i] = -1f;
                    }
                }
                valueDic[columnInfo.Name] = (Array)scores;
            }

            ResultObj resultObj = db.InsertData(tableName, oneFieldAnalysisParameter.staticValueGateDic, valueDic);
            if (resultObj.Exception != null) throw resultObj.Exception;
        }

        /// <summary>
        /// Maps each ID to its position, so IDs [12,10] give {12:0, 10:1}; a repeated ID makes Add
        /// throw ArgumentException.
        /// </summary>
        private Dictionary<long, int> GetIndexDic(Array array)
        {
            Dictionary<long, int> dic = new Dictionary<long, int>();

            int length = array.Length;
            for (int i = 0; i < length; i++)
            {
                long id = (long)array.GetValue(i);
                dic.Add(id, i);
            }

            return dic;
        }
    }
}
