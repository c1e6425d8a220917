/*
 * Describes one imaging method with its display details and parameters, and turns it into an
 * ImagingMethod that carries only the parameter values that can be chosen.
 */
using System;
using System.Collections.Generic;
using Welbetor.LS.PFCommon.EnumDefine;

namespace Welbetor.LS.PFAnalysis.Model
{
    /// <summary>
    /// 画像取得メソッド情報のクラスです
    /// </summary>
    public class ImagingMethodInfo
    {
        #region ImagingMethodInfo member

        /// <summary>
        /// メソッド名を設定、参照します。
        /// </summary>
        public string MethodName { get; set; }

        /// <summary>
        /// Imaging (deconvolution) method ID, its display order and its display name.
        /// </summary>
        public string ImagingMethodId { get; set; }

        public int Index { get; set; }

        public string ImagingMethodName { get; set; }

        private string caption;
        /// <summary>
        /// キャプションを設定、参照します。
        /// </summary>
        public string Caption
        {
            get
            {
                // Caption defaults to MethodName on first read and caches it. Once a non-null
                // value is cached, later changes to MethodName no longer reach Caption unless
                // Caption is set directly.
                if (caption == null)
                {
                    caption = this.MethodName;
                }
                return caption;
            }
            set { caption = value; }
        }

        /// <summary>
        /// 画像取得メソッドの出力情報を設定、参照します。
        /// </summary>
        public AnalysisObjectValueInfo OutputInfo { get; set; }

        /// <summary>
        /// パラメータとパラメータ情報のリストを設定、参照します。
        /// </summary>
        public IEnumerable<ParamValueAndInfo> ParamValueAndInfos { get; set; }

        /// <summary>
        /// 分析メソッドのタイプを設定、参照します。
        /// </summary>
        public AnalysisMethodType MethodType { get; set; }

        /// <summary>
        /// 説明を設定参照します.
        /// </summary>
        public string Description { get; set; }

        /// <summary>
        /// 分析手法のサムネイル画像のファイルパスを設定参照します.
        /// </summary>
        public string FigurePath { get; set; }
        
        /// <summary>
        /// ConfigAnalysisPage用にDescriptionを再格納した辞書
        /// </summary>
        public Dictionary<string, string> FinderDescriptionInfoDic { get; set; }        

        /// <summary>
        /// 画像取得メソッドのインスタンスを返します。
        /// </summary>
        /// <returns>画像取得メソッドのインスタンス</returns>
        public ImagingMethod ToImagingMethod()
        {
            // MethodName must be a member name of AnalysisMethodName. Enum.Parse throws
            // ArgumentNullException for null and ArgumentException for any other text.
            ImagingMethod method = new ImagingMethod()
            {
                MethodName = (AnalysisMethodName)Enum.Parse(typeof(AnalysisMethodName), this.MethodName),
                MethodType = this.MethodType,
                ParameterList = new List<IValueData>()
            };
            // ParamValueAndInfos must be set before this call, and entries whose ValueInfo is null
            // are skipped.
            foreach (var paramValueInfo in ParamValueAndInfos)
            {
                if (paramValueInfo.ValueInfo != null)
                {
                    //選択できないパラメータの場合にはValueDataが存在しないため、選択できる場合にのみパラメータを格納する
                    if (paramValueInfo.ValueInfo is RangeValueInfo || paramValueInfo.ValueInfo is NumericValueInfo
                        || paramValueInfo.ValueInfo is BoolValueInfo || paramValueInfo.ValueInfo is StringValueInfo
                        || (paramValueInfo.ValueInfo is AnalysisObjectValueInfo && paramValueInfo.ValueData.ValueObj != null))
                    {
                        // Range, numeric, boolean and string parameters are always added.
                        // Analysis-object parameters are added only when their ValueData holds a
                        // value, and any other ValueInfo type is left out.
                        method.ParameterList.Add(paramValueInfo.ValueData);
                    }
                }
            }
            return method;
        }
        #endregion
    }
}
