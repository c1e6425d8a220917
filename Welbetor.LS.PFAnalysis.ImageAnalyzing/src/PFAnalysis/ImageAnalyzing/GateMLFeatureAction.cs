/*
 * Runs a machine-learning classifier over per-object feature arrays as one step that updates the
 * shared object dictionary. Execution packs three things into one tuple: the labeling array under
 * srcName, the array under oriName and the feature arrays named in listName. The classifier fills
 * a dictionary keyed by output number, and each output array is stored under the key that DstName
 * gives for that number. Dispose releases the classifier, so this action owns it.
 */
using System;
using System.Collections.Generic;
using Welbetor.LS.PFAnalysis.ImageProcessing;

namespace Welbetor.LS.PFAnalysis.ImageAnalyzing
{
    internal class GateMLFeatureAction : IUpdateObjectDicAction, IDisposable
    {
        //--LabelingData
        protected string srcName;

        public string SrcName
        {
            get { return srcName; }
            set { srcName = value; }
        }

        protected string oriName;

        public string OriName
        {
            get { return oriName; }
            set { oriName = value; }
        }

        //--InputData
        protected List<string> listName;

        public List<string> ListName
        {
            get { return listName; }
            set { listName = value; }
        }

        //分類器のインスタンス
        protected IMachineLearningClassifier mlClassifier;

        public IMachineLearningClassifier MLClassifier
        {
            get { return mlClassifier; }
            set { mlClassifier = value; }
        }

        //Output
        protected Dictionary<int, string> dstName;

        public Dictionary<int, string> DstName
        {
            get { return dstName; }
            set { dstName = value; }
        }

        public virtual void Execution(ref Dictionary<string, object> objectDic)
        {
            //分類器が登録されていない場合は処理を実行できない
            if (mlClassifier == null) throw new Exception("Set MLClassifier Property");
            //入力作成
            List<Array> list = new List<Array>(listName.Count);
            // Feature arrays keep the order of listName, which is the order the classifier
            // receives them in.
            for (int i = 0; i < listName.Count; i++)
            {
                list.Add((Array)objectDic[listName[i]]);
            }
            // Both srcName and oriName entries must be long arrays, or the cast throws
            // InvalidCastException.
            Tuple<long[], long[], List<Array>> mlData = new Tuple<long[], long[], List<Array>>((long[])objectDic[srcName], (long[])objectDic[oriName], list);
            Dictionary<int, long[]> dstData = new Dictionary<int, long[]>();

            mlClassifier.Classify(mlData, dstData, -1, null);

            // Every DstName key must be present in dstData after Classify, or KeyNotFoundException
            // is thrown; existing entries under the target keys are overwritten.
            foreach (KeyValuePair<int, string> pair in dstName)
            {
                objectDic[pair.Value] = dstData[pair.Key];
            }
        }

        public override string ToString()
        {
            // An unset classifier shows as an empty engine name instead of throwing.
            string engineName = this.mlClassifier != null ? this.mlClassifier.GetType().Name : "";
            string dsts = "";
            if (this.dstName.Count > 0)
            {
                foreach (string s in this.dstName.Values)
                {
                    dsts += s + ", ";
                }

            }
            return "Imaging:" + engineName + " Output:" + dsts;
        }

        /// <summary>
        /// The classifier must implement IDisposable, or the cast throws InvalidCastException; an
        /// unset classifier throws NullReferenceException here.
        /// </summary>
        public void Dispose()
        {
            ((IDisposable)this.MLClassifier).Dispose();
        }
    }
}
