/*
 * Loads the stored objects for one field and turns them into per-object arrays in the shared
 * object dictionary. Execution calls the configured delegate with the object name and the field's
 * measurement, column, row, field, time point and Z index. It writes the object IDs under "UID"
 * plus objectName, the object numbers under "OID" plus objectName, and one typed array per
 * configured column under that column's key. These are the keys the insert and gate-score actions
 * read.
 */
using System;
using System.Collections.Generic;
using Welbetor.LS.PFAnalysis.DBManager;

namespace Welbetor.LS.PFAnalysis.ImageAnalyzing
{
    internal class GenerateIDAndFeatureAction : IImageProcessorAction, IUpdateObjectDicAction
    {
        /// <summary>
        /// Invoked through DynamicInvoke with eight arguments, the last being false, and must
        /// return List&lt;ObjectData&gt;, or the cast throws InvalidCastException.
        /// </summary>
        private Delegate function;

        public Delegate Function
        {
            get { return function; }
            set { function = value; }
        }

        private string objectName;

        public string ObjectName
        {
            get { return objectName; }
            set { objectName = value; }
        }

        private string oneAnalysisParamName;

        public string OneAnalysisParamName
        {
            get { return oneAnalysisParamName; }
            set { oneAnalysisParamName = value; }
        }

        /// <summary>
        /// Item1 is the column name in each object's DataDic, Item2 is the element type of the
        /// array created for it, and Item3 is the object dictionary key the array is stored under.
        /// </summary>
        private List<Tuple<string, Type, string>> columnAndKey;

        public List<Tuple<string, Type, string>> ColumnAndKey
        {
            get { return columnAndKey; }
            set { columnAndKey = value; }
        }

        public virtual void Execution(ref Dictionary<string, object> objectDic)
        {
            //Function
            if (function == null) throw new Exception("Set Function Property");
            OneFieldAnalysisParameter oneParam = (OneFieldAnalysisParameter)objectDic[OneAnalysisParamName];
            object[] param = new object[] { ObjectName, oneParam.measurementID, oneParam.ColumnIndex, oneParam.RowIndex, oneParam.FieldIndex, oneParam.TimePoint, oneParam.ZIndex, false };
            List<ObjectData> data = (List<ObjectData>)function.DynamicInvoke(param);
            long[] uidArr = new long[data.Count];
            int[] onArr = new int[data.Count];
            Dictionary<string, Array> columnAndValueDic = new Dictionary<string, Array>(ColumnAndKey.Count);
            foreach (var tuple in ColumnAndKey)
            {
                // Arrays are sized to the object count, so zero objects give empty arrays, which
                // are still stored.
                columnAndValueDic[tuple.Item1] = Array.CreateInstance(tuple.Item2, data.Count);
            }
            for (int i = 0; i < data.Count; i++)
            {
                ObjectData objectData = data[i];
                uidArr[i] = objectData.ID;
                onArr[i] = (int)objectData.ObjectNumber;
                foreach (var tuple in ColumnAndKey)
                {
                    // The stored value's runtime type must fit the Item2 element type, or SetValue
                    // throws InvalidCastException; a column missing from DataDic throws
                    // KeyNotFoundException. E.g. with 2 objects and column (Area, double,
                    // AreaKey), AreaKey gets a double[2] filled from each DataDic["Area"].
                    columnAndValueDic[tuple.Item1].SetValue(((Dictionary<string, object>)objectData.DataDic)[tuple.Item1], i);
                }
            }
            // Add throws ArgumentException if any of these keys already exists, for instance when
            // the action runs twice on the same dictionary.
            objectDic.Add("UID" + objectName, uidArr);
            objectDic.Add("OID" + objectName, onArr);
            foreach (var tuple in ColumnAndKey)
            {
                objectDic.Add(tuple.Item3, columnAndValueDic[tuple.Item1]);
            }
        }

        public override string ToString()
        {
            return "GenerateIDAndFeatureAction Target:" + objectName;
        }
    }
}
