/*
 * Holds a boolean parameter setting together with an optional default and display attribute, and
 * converts it to and from XML. GetElement and SetValuesFromXElement mirror each other, using the
 * Default and Value attributes and an optional ItemAttr child. GetInstance builds a new item
 * through the reading side. GetParameterList and ToString supply the single row and the formatter
 * used to display the item's value.
 */
using System;
using System.Xml.Linq;
using System.Collections.Generic;
using Welbetor.LS.PF.ModelCommon;

namespace Welbetor.LS.PFAnalysis.Model
{
    /// <summary>
    /// TextBox手入力系のパラメータ入力設定情報基底クラス
    /// </summary>
    [Serializable]
    public class BoolSettingItemBase : ICloneable, ISettingItemBase
    {
        #region Property

        /// <summary>
        /// 値を取得・設定.
        /// </summary>
        public bool Value
        {
            get { return this.value; }
            set { this.value = value; }
        }
        private bool value = false;

        /// <summary>
        /// デフォルト値 null可.
        /// </summary>
        public Nullable<bool> Default
        {
            get { return this.defaultVal; }
            set { this.defaultVal = value; }
        }
        /// <summary>
        /// Null means no default is defined. GetElement then leaves out the Default attribute, and
        /// reading a file without it restores null.
        /// </summary>
        private Nullable<bool> defaultVal = null;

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
        public virtual List<Tuple<ItemAttr, object, Func<object,string>>> GetParameterList(IValueData data )
        {
            // Produces exactly one row: this item's attribute, the raw value taken from data, and
            // this item's ToString as the formatter. data must be non-null. The method is virtual
            // so a derived item can return more rows.
            Tuple<ItemAttr, object, Func<object, string>> attrList_single = new Tuple<ItemAttr, object, Func<object, string>>( this.attribute, data.ValueObj, this.ToString);
            return new List<Tuple<ItemAttr, object, Func<object,string>>>(){attrList_single};
        }
        #endregion

        #region Method

        /// <summary>
        /// オブジェクトを文字列にして返す.
        /// </summary>
        /// <param name="val">Union.GetSettingValueを使用して取得したオブジェクト.</param>
        /// <returns></returns>
        public virtual string ToString(object val)
        {
            // val must be non-null, and a boolean is formatted by bool.ToString, giving True or
            // False.
            return val.ToString();
        }

        #region ICloneable メンバ
        /// <summary>
        /// 複製を取得.
        /// </summary>
        /// <returns></returns>
        public object Clone()
        {
            BoolSettingItemBase newInstance = new BoolSettingItemBase();
            newInstance = (BoolSettingItemBase)this.MemberwiseClone();
            // The attribute is deep-copied so that editing the clone's attribute leaves the
            // original untouched. Value and Default are plain values copied by MemberwiseClone.
            newInstance.Attribute = (this.Attribute != null) ? (ItemAttr)this.Attribute.Clone() : (null);
            return newInstance;
        }
        #endregion

        #region XElement
        /// <summary>
        /// 情報取得(新規).
        /// </summary>
        /// <returns></returns>
        public static BoolSettingItemBase GetInstance(XElement element)
        {
            var newInstance = new BoolSettingItemBase();
            newInstance.SetValuesFromXElement(element, PFSchemaUtil.NS);
            return newInstance;
        }

        /// <summary>
        /// 要素情報を取得.
        /// </summary>
        /// <param name="elementName"></param>
        /// <returns></returns>
        public XElement GetElement(string elementName)
        {
            XNamespace ns = PFSchemaUtil.NS;
            XElement tElement = new XElement(ns + elementName);
            // Default is written only when it has a value, and XML formatting writes the boolean
            // as lowercase true or false.
            if ((this.Default.HasValue))
            {
                tElement.SetAttributeValue(ns + "Default", this.Default);
            }
            tElement.SetAttributeValue(ns + "Value", this.Value);
            if ((this.Attribute != null))
            {
                tElement.Add(this.Attribute.GetElement());
            }
            return tElement;
        }

        /// <summary>
        /// 要素情報を設定.
        /// </summary>
        /// <param name="element"></param>
        /// <param name="ns"></param>
        protected void SetValuesFromXElement(XElement element, XNamespace ns)
        {
            XAttribute default_value_ValueAttrbute = element.Attribute(ns + "Default");
            if ((default_value_ValueAttrbute != null))
            {
                this.Default = ((Nullable<bool>)(default_value_ValueAttrbute));
            }
            else
            {
                this.Default = null;
            }
            // Value is required, since the explicit bool cast throws when the attribute is
            // missing.
            this.Value = (bool)(element.Attribute(ns + "Value"));
            XElement attrElem = element.Element(ns + "ItemAttr");
            // A missing ItemAttr child sets Attribute to null, matching GetElement, which leaves
            // the child out when Attribute is null.
            this.Attribute = ((attrElem != null)) ? ItemAttr.GetInstance(attrElem) : (null);
        }
        #endregion
        #endregion
    }
}
