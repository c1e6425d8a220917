/*
 * Holds one numeric setting of a value type T, with optional Minimum, Maximum and Default values
 * and an optional ItemAttr describing the item, and converts it to and from XML. The optional
 * values are written as attributes only when set and read back as null when absent. Value is
 * always written and is required on read. GetParameterList and ToString(object) supply the display
 * data, and subclasses can override them to expose several branches of one item. Clone copies the
 * values and gives the copy its own ItemAttr.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using Welbetor.LS.PF.ModelCommon;

namespace Welbetor.LS.PFAnalysis.Model
{
    [Serializable]
    public class NumericSettingItemBase<T> : ICloneable, ISettingItemBase where T : struct, IComparable
    {
        #region プロパティ

        /// <summary>
        /// 値
        /// </summary>
        private T value;
        /// <summary>
        /// Value is stored as given; nothing in this class checks it against Minimum or Maximum.
        /// </summary>
        public T Value
        {
            get { return value; }
            set { this.value = value; }
        }

        /// <summary>
        /// 最小値
        /// </summary>
        private T? minimum;
        public T? Minimum
        {
            get { return minimum; }
            set { minimum = value; }
        }

        /// <summary>
        /// 最大値
        /// </summary>
        private T? maximum;
        public T? Maximum
        {
            get { return maximum; }
            set { maximum = value; }
        }

        /// <summary>
        /// 初期値
        /// </summary>
        private T? defaultVal;
        public T? Default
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
            // The method group this.ToString binds to the ToString(object) overload because the
            // delegate takes an object. Since that method is virtual, the tuple carries a
            // subclass's override when there is one. The tuple also holds the current attribute
            // reference.
            Tuple<ItemAttr, object, Func<object, string>> param = new Tuple<ItemAttr, object,Func<object,string>>(attribute, data.ValueObj, this.ToString);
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
        /// string変換
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // With a Caption of "Gain" and Value 5 this returns "Gain:5". Without an Attribute it
            // returns just "5".
            return (this.Attribute != null? this.Attribute.Caption + ":" : "") + this.Value.ToString();
        }

        /// <summary>
        /// ディープコピー
        /// </summary>
        public object Clone()
        {
            // MemberwiseClone copies Value and the nullable bounds. Attribute is then replaced
            // with its own clone, so edits to the copy's ItemAttr do not reach the original.
            NumericSettingItemBase<T> ret = (NumericSettingItemBase<T>)this.MemberwiseClone();
            ret.Attribute = this.Attribute != null ? (ItemAttr)this.Attribute.Clone() : null;
            return ret;
        }

        #region インスタンス生成及びXElement生成

        /// <summary>
        /// XElementから設定項目の値を生成します
        /// </summary>
        /// <param name="element"></param>
        /// <returns></returns>
        public static NumericSettingItemBase<T> GetInstance(XElement element)
        {
            NumericSettingItemBase<T> ret = new NumericSettingItemBase<T>();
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
            // An absent bound writes no attribute, and SetValuesFromXElement reads that back as
            // null, so null survives the round trip.
            if (Minimum != null)
            {
                ret.SetAttributeValue(defaultNS + "Minimum", Minimum);
            }
            if (Maximum != null)
            {
                ret.SetAttributeValue(defaultNS + "Maximum", Maximum);
            }
            if (Default != null)
            {
                ret.SetAttributeValue(defaultNS + "Default", Default);
            }
            // Value is always written because the reader requires it.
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
            var minimumElement = element.Attribute(ns + "Minimum");
            if (minimumElement != null)
            {
                // Each optional attribute is parsed through PFSchemaUtil.FromStringUseParseMethod
                // when present. The else branches reset the value to null, so an earlier bound
                // never remains after a load.
                this.Minimum = PFSchemaUtil.FromStringUseParseMethod<T>(minimumElement.Value);
            }
            else
            {
                this.Minimum = null;
            }
            var maximumElement = element.Attribute(ns + "Maximum");
            if (maximumElement != null)
            {
                this.Maximum = PFSchemaUtil.FromStringUseParseMethod<T>(maximumElement.Value);
            }
            else
            {
                this.Maximum = null;
            }
            var defaultElement = element.Attribute(ns + "Default");
            if (defaultElement != null)
            {
                this.Default = PFSchemaUtil.FromStringUseParseMethod<T>(defaultElement.Value);
            }
            else
            {
                this.Default = null;
            }

            var valueElement = element.Attribute(ns + "Value");
            // There is no null check here, so a missing Value attribute fails on .Value.
            this.Value = PFSchemaUtil.FromStringUseParseMethod<T>(valueElement.Value);

            var itemAttrElement = element.Element(ns + ItemAttr.Element_Name);
            // The ItemAttr is an optional child element, not an attribute.
            this.Attribute = itemAttrElement != null ? ItemAttr.GetInstance(itemAttrElement): null;
        }

        #endregion
    }
}
