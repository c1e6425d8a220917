/*
 * Describes a decimal analysis parameter: its limits, displayed decimal places, a scale value, and
 * a validation predicate with its message. Minimum and Maximum hide the base nullable limits and
 * read them with local fallbacks. ToString formats values using DecimalPlaces.
 */
using System;
using System.Collections.Generic;
using Welbetor.LS.PF.ModelCommon;

namespace Welbetor.LS.PFAnalysis.Model
{
    /// <summary>
    /// 解析に使用するパラメータ情報(数値系).
    /// </summary>
    public class NumericValueInfo : NumericSettingItemBase<decimal>
    {
        #region Prop

        /// <summary>
        /// 項目の最小値を取得・設定.
        /// </summary>
        public decimal Minimum { get { return base.Minimum ?? minimum; } set { base.Minimum = value; } }
        /// <summary>
        /// Fallback returned by Minimum while base.Minimum is null. The setter writes only the base
        /// property, so once Minimum is set, for example to 5, it returns 5.
        /// </summary>
        private decimal minimum = 0;

        /// <summary>
        /// 項目の最大値を取得・設定.
        /// </summary>
        public decimal Maximum { get { return base.Maximum ?? maximum; } set { base.Maximum = value; } }
        /// <summary>
        /// Fallback of 1000 returned by Maximum while base.Maximum is null.
        /// </summary>
        private decimal maximum = 1000;

        /// <summary>
        /// 少数部桁数を取得・設定.
        /// </summary>
        public int DecimalPlaces { get; set; }

        /// <summary>
        /// 単位を取得・設定.
        /// </summary>
        public decimal Gamma { get { return gamma; } set { gamma = value; } }
        private decimal gamma = decimal.One;

        /// <summary>
        /// 値範囲チェック.
        /// </summary>
        public Func<decimal, bool> Constraint
        {
            get { return this.constraint; }
            set { this.constraint = value; }
        }
        /// <summary>
        /// Accepts every value until a caller assigns a stricter check.
        /// </summary>
        private Func<decimal, bool> constraint = (v) => { return true; };


        /// <summary>
        /// 範囲チェック文言.
        /// </summary>
        public string ConstraintText
        {
            get { return constraintText; }
            set { constraintText = value; }
        }
        private string constraintText = null;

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
            // val is first converted to decimal, so ints, doubles or numeric strings are accepted.
            // The N format adds group separators: 1234.5 with DecimalPlaces 2 gives 1,234.50 under
            // an English culture such as en-US.
            return ((decimal)(System.Convert.ChangeType(val, typeof(decimal)))).ToString("N" + this.DecimalPlaces);
        }
        #endregion
    }
}
