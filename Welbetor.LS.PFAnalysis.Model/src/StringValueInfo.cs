/*
 * Describes a free-text parameter with a decimal predicate and a message for range checks. By
 * default every value passes and the message is null.
 */
using System;

namespace Welbetor.LS.PFAnalysis.Model
{
    /// <summary>
    /// 解析に使用するパラメータ情報(文字列).
    /// </summary>
    public class StringValueInfo : TextSettingItemBase
    {
        #region Prop

        /// <summary>
        /// 値範囲チェック.
        /// </summary>
        public Func<decimal, bool> Constraint
        {
            get { return this.constraint; }
            set { this.constraint = value; }
        }
        /// <summary>
        /// The predicate takes a decimal, so text must be converted before it can be checked.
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
    }
}
