using System;
using System.Collections.Generic;
using Welbetor.LS.PF.ModelCommon;

namespace Welbetor.LS.PFAnalysis.Model
{
    /// <summary>
    /// Enum系のパラメータ入力設定情報基底クラス
    /// </summary>
    [Serializable]
    public class EnumeratableSettingItemBase<T> : ICloneable, ISettingItemBase
    {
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
        /// 多重選択値一覧を取得・設定.
        /// </summary>
        public List<T> MultiSelectValues
        {
            get { return this.multiSelectValues; }
            set { this.multiSelectValues = value; }
        }
        private List<T> multiSelectValues = null;

        /// <summary>
        /// 単正統値一覧を取得・設定.
        /// </summary>
        public List<EnumeratValue<T>> SelectableValues
        {
            get { return this.selectableValues; }
            set { this.selectableValues = value; }
        }
        private List<EnumeratValue<T>> selectableValues = null;

        /// <summary>
        /// デフォルト値を取得・設定.
        /// </summary>
        public T Default
        {
            get { return this.defaultVal; }
            set { this.defaultVal = value; }
        }
        private T defaultVal = default(T);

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
            // Same contract as the other setting items: one entry built from the data's value,
            // formatted by ToString.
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
            EnumeratableSettingItemBase<T> newInstance = new EnumeratableSettingItemBase<T>();

            // MemberwiseClone shares the two lists, so both are rebuilt below to keep the clone
            // independent.
            newInstance = (EnumeratableSettingItemBase<T>)this.MemberwiseClone();
            newInstance.Attribute = (this.Attribute != null) ? (ItemAttr)this.Attribute.Clone() : (null);

            // A null MultiSelectValues, which is its initial value, stays null in the clone.
            // Elements are copied by reference; for reference types of T the clone shares the
            // items themselves.
            newInstance.MultiSelectValues = (this.MultiSelectValues != null) ? new List<T>(this.MultiSelectValues) : null;

            // A null SelectableValues stays null in the clone; each choice is cloned so its attribute is
            // not shared.
            newInstance.SelectableValues = this.SelectableValues?.ConvertAll(attr => (EnumeratValue<T>)attr.Clone());
            return newInstance;
        }
        #endregion
        #endregion
    }
}
