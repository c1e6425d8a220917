/*
 * Turns lists of feature records into flat arrays, passes them to one shared GatePreviewManager to
 * run a gate, and maps the manager's result back to records. The entry points cover 2D chart
 * gates, 1D linear gates (optionally in log10 space), logic gates that combine two record lists,
 * and machine-learning gates. Chart and linear gates treat the results as positions in the input
 * list. Logic gates treat them as record IDs, and the ML gate returns the manager's integer list
 * without mapping it. Records are read through DataDic, using the ID column name and axis or
 * feature names built with ToName.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Welbetor.LS.PFAnalysis.Controller;
using Welbetor.LS.PFAnalysis.DBManager;
using Welbetor.LS.PFAnalysis.Model;
using Welbetor.LS.PFAnalysis.ModelCommon;

namespace Welbetor.LS.PFAnalysis.Provider
{
    /// <summary>
    /// ゲートプレビューを管理するクラス
    /// </summary>
    public class GatePreviewProvider
    {
        /// <summary>
        /// ゲートプレビュー管理マネージャ
        /// </summary>
        private GatePreviewManager GatePreviewManager = new GatePreviewManager();

        #region 2D用

        /// <summary>
        /// 2D用ゲートを実行する
        /// </summary>
        /// <returns>フィルタリングしたIFeatureData</returns>
        public List<IFeatureData> GetGatedChartData(List<IFeatureData> inputDatas, IGateParameter parameter,
            string xAxiesName = null, string yAxiesName = null)
        {
            // Linear parameters have no Y axis, so they go to the 1D path, which is also the only
            // path here that applies log scaling.
            if (parameter is LinearParameter)
            {
                return GetGatedChartDataLinear(inputDatas, parameter, xAxiesName);
            }

            // An axis name left null is derived from the graph's feature info, so callers can pass
            // explicit names to read other DataDic columns.
            if (xAxiesName == null) { var x = parameter.GraphParameter.XAxisFeature.GetIFeatureInfoForGate(); xAxiesName = x.ToName(x.TargetObjectName); }
            if (yAxiesName == null) { var y = parameter is LinearParameter ? null : parameter.GraphParameter.YAxisFeature.GetIFeatureInfoForGate(); yAxiesName = y.ToName(y.TargetObjectName); }

            // The three arrays are parallel: index i holds the ID and both axis values of
            // inputDatas[i], with no log transform applied on this path.
            int featureLength = inputDatas.Count;
            long[] featureKey = new long[featureLength];
            double[] xAxies = new double[featureLength];
            double[] yAxies = new double[featureLength];


            //FeatureDataから実行値リストに変換
            for (int i = 0; i < featureLength; i++)
            {
                // Convert.ChangeType throws if a stored value cannot be converted to long or
                // double, so one bad record stops the whole gate.
                var key = Convert.ChangeType(inputDatas[i].DataDic[ObjectData.GetIDColumnName()], typeof(long));
                var x = Convert.ChangeType(inputDatas[i].DataDic[xAxiesName], typeof(double));
                var y = Convert.ChangeType(inputDatas[i].DataDic[yAxiesName], typeof(double));

                featureKey[i] = (long)key;
                xAxies[i] = (double)x;
                yAxies[i] = (double)y;
            }

            var execedKeyList = GatePreviewManager.ExecChartGate(featureKey, xAxies, yAxies, parameter);

            List<IFeatureData> ret = new List<IFeatureData>();


            //フィルタリング
            for (int i = 0; i < execedKeyList.Count(); i++)
            {
                // Each returned value is used as a position in inputDatas, not looked up as an ID;
                // for example, a result of [0, 2] keeps the first and third records in that order.
                ret.Add(inputDatas[(int)execedKeyList[i]]);
            }
            return ret;

        }
        
        /// <summary>
        /// 2D-Linear用ゲートを実行する
        /// </summary>
        /// <returns>フィルタリングしたIFeatureData</returns>
        public List<IFeatureData> GetGatedChartDataLinear(List<IFeatureData> inputDatas, IGateParameter parameter,
            string xAxiesName = null)
        {
            // 入力引数チェック
            if (xAxiesName == null) { var x = parameter.GraphParameter.XAxisFeature.GetIFeatureInfoForGate(); xAxiesName = x.ToName(x.TargetObjectName); }
        
            //対数変換するかどうか
            bool xPlog = (parameter.GraphParameter.GraphScaleX == GraphScaleType.Logarithmic) ? true : false;
        
            int featureLength = inputDatas.Count;
            long[] featureKey = new long[featureLength];
            double[] xAxies = new double[featureLength];
        
        
            //FeatureDataから実行値リストに変換
            for (int i = 0; i < featureLength; i++)
            {
                var key = Convert.ChangeType(inputDatas[i].DataDic[ObjectData.GetIDColumnName()], typeof(long));
                // When the X scale is logarithmic the value is turned into log10 before gating, so
                // 1000 becomes 3; zero gives negative infinity and a negative value gives NaN.
                var x = Convert.ChangeType(inputDatas[i].DataDic[xAxiesName], typeof(double));
        
                //対数変換
                if (xPlog) { x = Math.Log((double)x, 10); }
        
                featureKey[i] = (long)key;
                xAxies[i] = (double)x;
        
            }
        
            var execedKeyList = GatePreviewManager.Exec_Linear(featureKey, xAxies, parameter);
        
            List<IFeatureData> ret = new List<IFeatureData>();
        
        
            //フィルタリング
            for (int i = 0; i < execedKeyList.Count(); i++)
            {
                // As in the 2D path, the results are positions into inputDatas rather than IDs.
                ret.Add(inputDatas[(int)execedKeyList[i]]);
            }
            return ret;
        
        }

        #endregion

        #region 論理演算用

        /// <summary>
        /// 論理演算用ゲートを実行する
        /// </summary>
        /// <returns>フィルタリングしたIFeatureData</returns>
        public List<IFeatureData> GetGatedLogictData(List<IFeatureData> inputDatas, List<IFeatureData> inputDatas2, IGateParameter parameter)
        {
            int featureLength = inputDatas.Count;
            int featureLength2 = inputDatas2.Count;
            long[] featureKey = new long[featureLength];
            long[] featureKey2 = new long[featureLength2];
            // These dictionaries map each record ID to its position, so results returned as IDs
            // can be turned back into records.
            Dictionary<long, int> featureKeyDic = new Dictionary<long, int>();
            Dictionary<long, int> featureKeyDic2 = new Dictionary<long, int>();
            
            //FeatureDataから実行値リストに変換
            for (int i = 0; i < featureLength; i++)
            {
                var key = Convert.ChangeType(inputDatas[i].DataDic[ObjectData.GetIDColumnName()], typeof(long));
                featureKey[i] = (long)key;
                // Dictionary.Add throws on a repeated key, so IDs must be unique within each input
                // list, though the same ID may appear in both lists.
                featureKeyDic.Add((long)key, i);
            }
            for (int i = 0; i < featureLength2; i++)
            {
                var key = Convert.ChangeType(inputDatas2[i].DataDic[ObjectData.GetIDColumnName()], typeof(long));

                featureKey2[i] = (long)key;
                featureKeyDic2.Add((long)key, i);
            }


            var execedKeyList = GatePreviewManager.ExecLogicGate(featureKey, featureKey2, parameter);

            List<IFeatureData> ret = new List<IFeatureData>();

            //フィルタリング
            for (int i = 0; i < execedKeyList.Length; i++)
            {
                // An ID found in both lists yields the record from the first list, and an ID found
                // in neither is dropped.
                if (featureKeyDic.ContainsKey(execedKeyList[i]))
                {
                    ret.Add(inputDatas[featureKeyDic[execedKeyList[i]]]);
                }
                else if (featureKeyDic2.ContainsKey(execedKeyList[i]))
                {
                    ret.Add(inputDatas2[featureKeyDic2[execedKeyList[i]]]);
                }
            }
            return ret;

        }
        #endregion

        #region 機械学習用

        /// <summary>
        /// 機械学習用ゲートを実行する
        /// </summary>
        /// <returns></returns>
        public List<int> GetGatedMLFeatureData(List<IFeatureData> inputDatas, MLFeatureParameter parameter)
        {
            // featureLength is the number of values per record: plain features plus expression
            // features, with a null list counting as zero.
            int featureLength = 0;
            if (parameter.FeatureSetting.FeatureInfoList != null) featureLength += parameter.FeatureSetting.FeatureInfoList.Count;
            if (parameter.FeatureSetting.ExpressionFeatureInfoList != null) featureLength += parameter.FeatureSetting.ExpressionFeatureInfoList.Count;

            // Values are laid out row-major, one record after another; for example, 3 records with
            // 2 plain and 1 expression feature give 9 floats, with the second record at indices 3
            // to 5.
            float[] featureValueList = new float[inputDatas.Count * featureLength];

            //FeatureDataから実行値リストに変換
            int featureValueIndex = 0;
            foreach (var data in inputDatas)
            {
                // Within each record, plain features come before expression features, in the same
                // order the column count was built.
                if (parameter.FeatureSetting.FeatureInfoList != null)
                {
                    foreach (var info in parameter.FeatureSetting.FeatureInfoList)
                    {
                        float value = Convert.ToSingle(data.DataDic[info.ToName(info.TargetObjectName)]);
                        featureValueList[featureValueIndex] = value;
                        featureValueIndex++;
                    }
                }
                if (parameter.FeatureSetting.ExpressionFeatureInfoList != null)
                {
                    foreach (var info in parameter.FeatureSetting.ExpressionFeatureInfoList)
                    {
                        float value = Convert.ToSingle(data.DataDic[info.ToName(info.TargetObjectName)]);
                        featureValueList[featureValueIndex] = value;
                        featureValueIndex++;
                    }
                }
            }

            // The manager gets the record count and width to read the flat array as rows; its int
            // list is returned as is, with no mapping back to records.
            return GatePreviewManager.ExecMLFeatureGate(featureValueList, featureLength, inputDatas.Count, parameter);
        }

        #endregion
    }
}
