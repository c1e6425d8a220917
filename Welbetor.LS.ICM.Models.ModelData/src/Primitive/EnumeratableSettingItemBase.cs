using System;
using System.Collections.Generic;

namespace Welbetor.LS.ICM.Models.ModelData.Primitive
{
    /// <summary>
    /// 列挙型設定項目基底クラス
    /// </summary>
    /// <typeparam name="T"></typeparam>
    [Serializable]
    public class EnumeratableSettingItemBase<T> : ICloneable
    {
        private T value;
        private List<T> multiSelectValues;
        private List<EnumeratValue<T>> selectableValues;
        private T defaultVal;
        private ItemAttr attribute;

        /// <summary>
        /// Gets or sets the value.
        /// </summary>
        /// <value>
        /// The value.
        /// </value>
        public T Value
        {
            get { return this.value; }
            set { this.value = value; }
        }

        /// <summary>
        /// Gets or sets the multi select values.
        /// </summary>
        /// <value>
        /// The multi select values.
        /// </value>
        public List<T> MultiSelectValues
        {
            get { return this.multiSelectValues; }
            set { this.multiSelectValues = value; }
        }

        /// <summary>
        /// Gets or sets the selectable values.
        /// </summary>
        /// <value>
        /// The selectable values.
        /// </value>
        public List<EnumeratValue<T>> SelectableValues
        {
            get { return this.selectableValues; }
            set { this.selectableValues = value; }
        }

        /// <summary>
        /// Gets or sets the default.
        /// </summary>
        /// <value>
        /// The default.
        /// </value>
        public T Default
        {
            get { return this.defaultVal; }
            set { this.defaultVal = value; }
        }

        /// <summary>
        /// Gets or sets the attribute.
        /// </summary>
        /// <value>
        /// The attribute.
        /// </value>
        public ItemAttr Attribute
        {
            get { return this.attribute; }
            set { this.attribute = value; }
        }

        /// <summary>
        /// Clone
        /// </summary>
        /// <returns></returns>
        public object Clone()
        {
            // Both lists are rebuilt, so the clone can add or remove entries without affecting the
            // original.
            EnumeratableSettingItemBase<T> cloned = (EnumeratableSettingItemBase<T>)this.MemberwiseClone();
            cloned.Attribute = this.Attribute != null ? (ItemAttr)this.Attribute.Clone() : null;
            // A null list, the initial value, stays null in the clone. Items are copied by
            // reference; for reference types the elements themselves are shared.
            cloned.MultiSelectValues = this.MultiSelectValues != null ? new List<T>(this.MultiSelectValues) : null;

            // Each selectable value is cloned so its attribute is not shared.
            cloned.SelectableValues = this.SelectableValues?.ConvertAll(obj => (EnumeratValue<T>)obj.Clone());
            return cloned;
        }
    }
}
