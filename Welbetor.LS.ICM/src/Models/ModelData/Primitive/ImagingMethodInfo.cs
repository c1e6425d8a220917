/*
 * Describes one image-integration method together with its parameters and turns it into an
 * ImagingMethod through ToImagingMethod. Each parameter pairs its value data with a ValueInfo
 * object, and the runtime type of that ValueInfo decides whether the value is carried over.
 */
using System.Collections.Generic;
using Welbetor.LS.ICM.Models.ModelData.Engine;
using Welbetor.LS.ICM.Models.ModelData.Schema;

namespace Welbetor.LS.ICM.Models.ModelData.Primitive
{
    /// <summary>
    /// 画像統合方法情報
    /// </summary>
    public class ImagingMethodInfo
    {
        /// <summary>
        /// 画像統合方法の名称
        /// </summary>
        public string MethodName{ get; set; }

        /// <summary>
        /// 処理結果の名称
        /// </summary>
        public AnalysisObjectValueInfo OutputInfo { get; set; }

        /// <summary>
        /// パラメータ(とその値)
        /// </summary>
        public IEnumerable<ParamValueAndInfo> ParamValueAndInfos { get; set; }

        public AnalysisMethodType MethodType { get; set; }

        /// <summary>
        /// 画像統合方法の説明
        /// </summary>
        public string Description { get; set; }

        /// <summary>
        /// 画像統合方法に対応する図のパス
        /// </summary>
        public string FigurePath { get; set; }

        /// <summary>
        /// ADSに含ませる情報を生成する
        /// </summary>
        /// <returns></returns>
        public ImagingMethod ToImagingMethod()
        {
            // Only MethodName, MethodType and the filtered parameters are copied; OutputInfo,
            // Description and FigurePath stay in this object.
            ImagingMethod ret = new ImagingMethod()
            {
                MethodName = MethodName,
                MethodType = MethodType,
                ParameterList = new List<IValueData>(),
            };

            // ParamValueAndInfos must be set before this is called, and parameters are added in
            // enumeration order.
            foreach (var paramValueAndInfo in this.ParamValueAndInfos)
            {
                if (paramValueAndInfo.ValueInfo != null)
                {
                    // Range, numeric, bool and string parameters are always passed on. An
                    // AnalysisObjectValueInfo parameter is passed only when its ValueData.ValueObj
                    // is not null. A ValueInfo of any other type, or a null one, is dropped, so an
                    // analysis-object parameter whose ValueObj is null adds no entry to the list.
                    if (paramValueAndInfo.ValueInfo is RangeValueInfo
                        || paramValueAndInfo.ValueInfo is NumericValueInfo
                        || paramValueAndInfo.ValueInfo is BoolValueInfo
                        || paramValueAndInfo.ValueInfo is StringValueInfo
                        || (paramValueAndInfo.ValueInfo is AnalysisObjectValueInfo
                        && paramValueAndInfo.ValueData.ValueObj != null))
                    {
                        ret.ParameterList.Add(paramValueAndInfo.ValueData);

                    }
                }
            }

            return ret;
        }
    }

    /// <summary>
    /// 画像統合方法が受ける引数の情報
    /// </summary>
    public class ParamValueAndInfo
    {
        /// <summary>
        /// パラメータの名称
        /// </summary>
        public string ParametaName { get; set; }

        /// <summary>
        /// 値
        /// </summary>
        public IValueData ValueData { get; set; }

        /// <summary>
        /// 値
        /// </summary>
        public object ValueInfo { get; set; }
    }
}
