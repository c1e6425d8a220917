using System;
using System.Collections.Generic;

namespace Welbetor.LS.ICM.Models.ModelData.Primitive
{
    /// <summary>
    /// 設定可能な値
    /// </summary>
    /// <typeparam name="T"></typeparam>
    [Serializable]
    public class EnumeratValue<T> : ICloneable
    {
        private T value;
        private ItemAttr attribute;

        /// <summary>
        /// Specialized utility functions used to convert enumeratable.
        /// </summary>
        /// <param name="valus"></param>
        /// <returns></returns>
        public static List<EnumeratValue<T>> GenValues(List<T> valus)
        {
            // Produces entries that carry only a value and a null attribute; a null list throws.
            return valus.ConvertAll<EnumeratValue<T>>(val => new EnumeratValue<T>() { Value = val});
        }

        /// <summary>
        /// Value of EnumeratValue.
        /// </summary>
        public T Value
        {
            get { return this.value; }
            set { this.value = value; }
        }

        /// <summary>
        /// Attribute of EnumeratValue.
        /// </summary>
        public ItemAttr Attribute
        {
            get { return this.attribute; }
            set { this.attribute = value; }
        }


        /// <summary>
        /// Duplicate own object.
        /// </summary>
        /// <returns>Copied enumeratValue object</returns>
        public object Clone()
        {
            EnumeratValue<T> cloned = (EnumeratValue<T>)this.MemberwiseClone();
            cloned.Attribute = this.Attribute != null ? (ItemAttr)this.Attribute.Clone() : null;
            return cloned;
        }
    }
}
