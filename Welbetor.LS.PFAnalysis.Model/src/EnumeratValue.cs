/*
 * Wraps one selectable value of type T with an optional display attribute, for use as a choice
 * entry in enumerated settings. GenValues turns a plain list into entries, and Clone keeps each
 * entry's attribute independent.
 */
using System;
using System.Collections.Generic;
using Welbetor.LS.PF.ModelCommon;

namespace Welbetor.LS.PFAnalysis.Model
{
    [Serializable]
    public class EnumeratValue<T> : ICloneable, ISettingItemBase
    {
        #region Method;

        public static List<EnumeratValue<T>> GenValues(List<T> valus)
        {
            // Each element becomes a new entry with only Value set, so every entry starts without
            // an attribute. The result has the same order and count as the input list, which must
            // be non-null.
            return valus.ConvertAll<EnumeratValue<T>>((val) => { return new EnumeratValue<T>() { Value = val }; });
        }
        #endregion

        #region Property
        /// <summary>
        /// 値を取得・設定.
        /// </summary>
        public T Value
        {
            get { return this.value; }
            set { this.value = value; }
        }
        private T value = default(T);

        /// <summary>
        /// 属性情報.
        /// </summary>
        public ItemAttr Attribute
        {
            get { return this.attribute; }
            set { this.attribute = value; }
        }
        private ItemAttr attribute = null;

        /// <summary>
        /// パラメータ設定項目情報取得.
        /// </summary>
        /// <returns></returns>
        public virtual List<Tuple<ItemAttr, object, Func<object, string>>> GetParameterList(IValueData data)
        {
            // Returns one row that pairs this entry's attribute with the value held by data, using
            // this entry's ToString as the formatter.
            Tuple<ItemAttr, object, Func<object, string>> attrList_single = new Tuple<ItemAttr, object, Func<object, string>>(this.attribute, data.ValueObj, this.ToString);
            return new List<Tuple<ItemAttr, object, Func<object, string>>>() { attrList_single };
        }
        #endregion

        #region Method;

        /// <summary>
        /// オブジェクトを文字列にして返す.
        /// </summary>
        /// <param name="val">Union.GetSettingValueを使用して取得したオブジェクト.</param>
        /// <returns></returns>
        public virtual string ToString(object val)
        {
            return val.ToString();
        }

        #region ICloneable メンバ
        /// <summary>
        /// 複製を取得.
        /// </summary>
        /// <returns></returns>
        public object Clone()
        {
            EnumeratValue<T> newInstance = new EnumeratValue<T>();

            // Value is copied as it is, so for a reference type T the clone shares the same value
            // object. Only Attribute is deep-copied.
            newInstance = (EnumeratValue<T>)this.MemberwiseClone();
            newInstance.Attribute = (this.Attribute != null) ? (ItemAttr)this.Attribute.Clone() : (null);
            return newInstance;
        }
        #endregion
        #endregion
    }
}
