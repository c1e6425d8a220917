/*
 * Describes a numeric parameter whose value is a min-max pair rather than a single number, reusing
 * the limits and decimal places of NumericValueInfo. Its ToString leaves formatting to the pair
 * itself.
 */
using System;
using System.Collections.Generic;
using Welbetor.LS.PF.ModelCommon;

namespace Welbetor.LS.PFAnalysis.Model
{
    /// <summary>
    /// 解析に使用するパラメータ情報(数値系).
    /// </summary>
    public class RangeValueInfo: NumericValueInfo
    {
        #region Prop
        /// <summary>
        /// 値レンジラジオボタンのデフォルト値(Begin)を取得・設定.
        /// </summary>
        public decimal BeginDefault
        {
            get { return beginDefault; }
            set { beginDefault = value; }
        }
        /// <summary>
        /// The Begin and End defaults both start at 1000.
        /// </summary>
        private decimal beginDefault = 1000;

        /// <summary>
        /// 値レンジラジオボタンのデフォルト値(End)を取得・設定.
        /// </summary>
        public decimal EndDefault
        {
            get { return endDefault; }
            set { endDefault = value; }
        }
        private decimal endDefault = 1000;
        #endregion

        /// <summary>
        /// Public methods.
        /// </summary>
        #region PM

        /// <summary>
        /// パラメータ設定項目情報取得.       
        /// </summary>
        /// <returns></returns>
        public override List<Tuple<ItemAttr, object, Func<object, string>>> GetParameterList(IValueData data)
        {
            // Still returns one row. The value object is the pair taken from data, and the
            // formatter is the override below.
            Tuple<ItemAttr, object, Func<object, string>> attrList_single = new Tuple<ItemAttr, object, Func<object, string>>(this.Attribute, data.ValueObj, this.ToString);
            return new List<Tuple<ItemAttr, object, Func<object, string>>>() { attrList_single };
        }
        #endregion

        #region private method

        /// <summary>
        /// オブジェクトを文字列に変換して返す(小数部桁数指定版).
        /// </summary>
        /// <param name="val">パラメータ値.</param>
        /// <returns></returns>
        public override string ToString(object val)
        {
            // val must implement IMinMax, otherwise the cast throws InvalidCastException. The pair
            // formats itself using this item's DecimalPlaces.
            return ((IMinMax)val).ToString(this.DecimalPlaces);
        }
        #endregion
    }
}
