/*
 * Describes an image analysis method and turns it into an ImagingMethod whose parameter list keeps
 * only the values of recognised parameter kinds. Each ParamValueAndInfo pairs a value with an
 * untyped info object, and the run-time type of that info object decides whether the value is
 * passed on.
 */
using Welbetor.LS.ICM.Models.ModelData.Schema;
using System.Collections.Generic;
using Welbetor.LS.ICM.Models.ModelData.Schema.AnalysisMethodParam;

namespace Welbetor.LS.ICM.Models.ModelData.Primitive
{
    /// <summary>
    /// 画像解析方法情報クラス
    /// </summary>
    public class ImagingMethodInfo
    {
        /// <summary>
        ///  画像解析方法名(「はさみ取り」「はさみ取り（円）」「キルビス」　等)
        /// </summary>
        public string MethodName { get; set; }

        /// <summary>
        /// 出力 情報 
        /// </summary>
        public AnalysisObjectValueInfo OutputInfo { get; set; }

        /// <summary>
        /// 画像解析方法パラメーター情報 リスト
        /// パラメーター情報リストからIValueObject FunctionDataに渡すパラメーターを生成する方法でおねがいします。
        /// </summary>
        public IEnumerable<ParamValueAndInfo> ParamValueAndInfos { get; set; }
        
        /// <summary>
        /// 画像解析方法の分類（検出、演算、判定）
        /// </summary>
        public AnalysisMethodType MethodType { get; set; }
        
        /// <summary>
        /// 説明内容(「はさみ取りしたものを検出します」　等)
        /// </summary>
        public string Description { get; set; }

        /// <summary>
        /// 説明画像のファイルパス
        /// </summary>
        public string FigurePath { get; set; }

        /// <summary>
        /// ImagingMethodに変更
        /// </summary>
        /// <returns></returns>
        public ImagingMethod ToImagingMethod()
        {
            // Only the name and type carry over; OutputInfo, Description and FigurePath are not
            // copied.
            var ret = new ImagingMethod() { MethodName = this.MethodName, MethodType = this.MethodType, ParameterList = new List<IValueData>() };
            // ParamValueAndInfos must be set, since a null sequence makes the loop throw.
            foreach (var valueAndInfo in this.ParamValueAndInfos)
            {
                if (valueAndInfo.ValueInfo != null)
                {
                    // Range, numeric, bool and string infos always pass their value on, while an
                    // analysis-object info passes it only when ValueObj is set. Entries with no
                    // info or another info type are dropped, and the kept values stay in input
                    // order.
                    if ((valueAndInfo.ValueInfo is RangeValueInfo
                            || valueAndInfo.ValueInfo is NumericValueInfo
                            || valueAndInfo.ValueInfo is BoolValueInfo
                            || valueAndInfo.ValueInfo is StringValueInfo
                            || (valueAndInfo.ValueInfo is AnalysisObjectValueInfo
                                && valueAndInfo.ValueData.ValueObj != null)))
                    {
                        ret.ParameterList.Add(valueAndInfo.ValueData);
                    }
                }
            }
            return ret;
        }
    }

    public class ParamValueAndInfo
    {
        /// <summary>
        /// Not carried into the built ImagingMethod.
        /// </summary>
        public string ParametaName { get; set; }
        public IValueData ValueData { get; set; }
        public object ValueInfo { get; set; }
    }
}
