/*
 * Describes one analysis input as a text setting item that also carries an input image type and a
 * rule for choosing the input selection type for each imaging method. GetInputType always goes
 * through the replaceable GetInputTypeFunc delegate. By default that delegate just returns
 * DefaultInputType, so callers can plug in method-specific logic without subclassing.
 */
using System;
using Welbetor.LS.PF.ModelCommon;

namespace Welbetor.LS.PFAnalysis.Model
{
    /// <summary>
    /// 解析対象情報.
    /// </summary>
    public class AnalysisObjectValueInfo : TextSettingItemBase
    {
        /// <summary>
        /// Public properties.
        /// </summary>
        #region Prop

        /// <summary>
        /// 入力ImageのTypeを取得・設定.
        /// </summary>
        public AnalysisObjectType ObjectType
        {
            get { return this.objectType; }
            set { this.objectType = value; }
        }
        private AnalysisObjectType objectType = AnalysisObjectType.None;

        /// <summary>
        /// デフォルトの入力Type指定情報を取得・設定.
        /// </summary>
        /// <remarks>解析対象取得定義ファイルで指定.</remarks>
        public InputSelectionType DefaultInputType
        {
            get { return this.defaultInputType; }
            set { this.defaultInputType = value; }
        }
        private InputSelectionType defaultInputType = InputSelectionType.AllSameObjectType;

        /// <summary>
        /// 入力判定メソッドを取得・設定.
        /// </summary>
        /// <remarks>解析対象取得定義ファイルにより定義される項目指定による差異を補完するために設定.</remarks>
        public Func<AnalysisObjectValueInfo, ImagingMethod, InputSelectionType> GetInputTypeFunc
        {
            get { return this.getInputTypeFunc; }
            set { this.getInputTypeFunc = value; }
        }
        /// <summary>
        /// The default points at GetInputType_Default. Assigning null makes GetInputType throw, so
        /// any replacement must be a working function.
        /// </summary>
        private Func<AnalysisObjectValueInfo, ImagingMethod, InputSelectionType> getInputTypeFunc = GetInputType_Default;
        #endregion

        /// <summary>
        /// Public methods.
        /// </summary>
        #region PM

        /// <summary>
        /// 入力Type指定を取得.
        /// </summary>
        public InputSelectionType GetInputType(ImagingMethod method)
        {
            // Passes this instance as the first argument, so a replacement delegate can read
            // ObjectType, DefaultInputType or other settings of the item it is attached to.
            return this.getInputTypeFunc(this,method);
        }

        #region ICloneable メンバ
        /// <summary>
        /// 複製を取得.
        /// </summary>
        /// <returns></returns>
        public override object Clone()
        {
            // MemberwiseClone copies the delegate and enum fields as they are, so the clone keeps
            // the same input-type function. Only Attribute is deep-copied below, and a null
            // Attribute stays null.
            AnalysisObjectValueInfo newInstance = (AnalysisObjectValueInfo)this.MemberwiseClone();
            newInstance.Attribute = (this.Attribute != null) ? (ItemAttr)this.Attribute.Clone() : (null);
            return newInstance;
        }
        #endregion
        #endregion

        /// <summary>
        /// Private method.
        /// </summary>
        #region pm

        //getInputTypeFunc
        private static InputSelectionType GetInputType_Default(AnalysisObjectValueInfo target, ImagingMethod method)
        {
            return target.DefaultInputType;
        }
        #endregion
    }
}
