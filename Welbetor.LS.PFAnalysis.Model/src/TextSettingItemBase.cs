/*
 * Holds one text setting with an optional default and an optional ItemAttr describing the item,
 * and converts it to and from XML. It follows NumericSettingItemBase but has no bounds. Default is
 * written only when non-null, Value and the ItemAttr child are read back when present, and Clone
 * gives the copy its own ItemAttr. GetParameterList, ToString(object) and Clone are virtual, so
 * subclasses can expose several branches of one item or change how values are shown and copied.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using Welbetor.LS.PF.ModelCommon;

namespace Welbetor.LS.PFAnalysis.Model
{
    [Serializable]
    public class TextSettingItemBase:ICloneable,ISettingItemBase
    {
        #region プロパティ

        /// <summary>
        /// 値
        /// </summary>
        private string value;
        public string Value
        {
            get { return value; }
            set { this.value = value; }
        }

        /// <summary>
        /// 初期値
        /// </summary>
        private string defaultVal;
        public string Default
        {
            get { return defaultVal; }
            set { defaultVal = value; }
        }

        /// <summary> 項目情報 </summary>
        private ItemAttr attribute;
        public ItemAttr Attribute
        {
            get { return attribute; }
            set { attribute = value; }
        }

        /// <summary>
        /// 設定項目に含まれる設定値情報を返す。
        /// ラジオボタンやチェックボックスなど、一つの設定項目のアイテムの中に、複数の枝のパターンの設定がある場合はオーバーライドして実装する。
        /// （枝のパターンが増加するたびに種類ごとのクラス作るよりも、毎回一つのクラスにまとめたほうが綺麗だと思ったので、パターン数可変にしました。）
        /// </summary>
        /// <returns></returns>
        public virtual List<Tuple<ItemAttr, object, Func<object, string>>> GetParameterList(IValueData data)
        {
            // The delegate binds to the virtual ToString(object) overload, so callers get a
            // subclass's override for formatting when there is one.
            Tuple<ItemAttr, object, Func<object, string>> param = new Tuple<ItemAttr, object, Func<object, string>>(attribute, data.ValueObj, this.ToString);
            return new List<Tuple<ItemAttr, object, Func<object, string>>>() { param };
        }

        /// <summary>
        /// 表示用に、値を文字列で返します
        /// </summary>
        /// <param name="val"></param>
        /// <returns></returns>
        public virtual string ToString(object val)
        {
            // A null val throws NullReferenceException.
            return val.ToString();
        }

        #endregion

        /// <summary>
        /// ディープコピー
        /// </summary>
        public virtual object Clone()
        {
            // MemberwiseClone shares the strings, which are immutable. Attribute is then replaced
            // with its own clone so the copy can be edited separately.
            TextSettingItemBase ret = (TextSettingItemBase)this.MemberwiseClone();
            ret.Attribute = this.Attribute != null ? (ItemAttr)this.Attribute.Clone() : null;
            return ret;
        }

        #region インスタンス生成及びXElement生成

        /// <summary>
        /// XElementから設定項目の値を生成します
        /// </summary>
        /// <param name="element"></param>
        /// <returns></returns>
        public static TextSettingItemBase GetInstance(XElement element)
        {
            TextSettingItemBase ret = new TextSettingItemBase();
            ret.SetValuesFromXElement(element, PFSchemaUtil.NS);
            return ret;
        }

        /// <summary>
        /// 設定項目の値のXElementを返します
        /// </summary>
        public XElement GetElement(string elementName)
        {
            XNamespace defaultNS = PFSchemaUtil.NS;
            XElement ret = new XElement(defaultNS + elementName);
            // A null Default writes no attribute, and SetValuesFromXElement reads that back as
            // null.
            if (Default != null)
            {
                ret.SetAttributeValue(defaultNS + "Default", Default);
            }
            // SetAttributeValue also omits Value when it is null. The reader's string conversion
            // then yields null again, so null survives the round trip.
            ret.SetAttributeValue(defaultNS + "Value", Value);
            if (this.Attribute != null)
            {
                ret.Add(Attribute.GetElement());
            }
            return ret;
        }

        /// <summary>
        /// XMLの設定値から設定項目の値を設定します。
        /// </summary>
        /// <param name="element"></param>
        /// <param name="ns"></param>
        protected void SetValuesFromXElement(XElement element, XNamespace ns)
        {
            var defaultElement = element.Attribute(ns + "Default");
            // Missing attributes become null instead of throwing, unlike the required Value in
            // NumericSettingItemBase.
            this.Default = defaultElement != null ? (string)defaultElement : null;

            this.Value = (string)element.Attribute(ns + "Value");

            var itemAttrElement = element.Element(ns + ItemAttr.Element_Name);
            // The ItemAttr child element is optional; without it, Attribute is null.
            this.Attribute = itemAttrElement != null ? ItemAttr.GetInstance(itemAttrElement) : null;
        }

        #endregion
    }
}
