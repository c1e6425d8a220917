/*
 * Provides a named value of any type that can be written to and read from XML. ValueData<T> stores
 * the name and value and serializes them, using a child element for values that are themselves
 * IValueObject and plain text otherwise. The non-generic ValueData holds two lookup tables. One
 * maps supported types to element names, and the other maps element names back to factories, so a
 * reader can pick the generic type from the tag it meets.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using System.Xml.Serialization;
using Welbetor.LS.ICM.Util;


namespace Welbetor.LS.ICM.Models.ModelData.Primitive
{
    /// <summary>
    /// 汎用的に使用する名前付き値オブジェクト
    /// </summary>
    public class ValueData<T> : IValueData, IValueObject, ICloneable
    {
        public const string SubElement_Name = "Value";

        private string name;
        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        private T value;
        public T Value
        {
            get { return value; }
            set { this.value = value; }
        }

        public override string ToString()
        {
            // A null Value is written as empty text.
            return "Name:" + name + ", Value:" + value;
        }

        /// <summary>
        /// The hash comes from the name and value text, such as "Name:gain, Value:3", so instances
        /// with equal texts hash alike.
        /// </summary>
        public override int GetHashCode()
        {
            return ToString().GetHashCode();
        }

        #region IValueData メンバ

        public Type ValueType
        {
            get { return typeof(T); }
        }

        public object ValueObj
        {
            // ValueObj boxes the value, so code holding only IValueData can read it without
            // knowing T.
            get { return value; }
        }

        #endregion


        public static ValueData<T> GetInstance(XElement element)
        {
            ValueData<T> result = new ValueData<T>();
            result.SetValuesFromXElement(element, ICMSchemaUtil.NS);
            return result;
        }

        /// <summary>
        /// Name属性付きのXMLタグを取得する
        /// </summary>
        public XElement GetElement(string elementName)
        {
            XNamespace ns = ICMSchemaUtil.NS;
            XElement result = new XElement(ns + elementName);

            if (name != null)
            {
                result.SetAttributeValue(ns + "Name", Name);
            }

            // The runtime value decides the form. An IValueObject is nested as a child named
            // "Value"; anything else non-null becomes text via ToString, so a bool is written
            // "True".
            if (this.value is IValueObject)
            {
                result.Add(((this.value as IValueObject).GetElement(SubElement_Name)));
            }
            else if (this.value != null)
            {
                result.Value = value.ToString();
            }
            return result;
        }


        /// <summary>
        /// Name属性付きのXMLタグを取得する
        /// </summary>
        public XElement GetElement()
        {
            XNamespace ns = ICMSchemaUtil.NS;
            string elementName = null;
            // The tag follows T: ValueData<int> becomes "ValueInt" and ValueData<MinMax<double>>
            // becomes "ValueMinMaxDouble". Types without an entry fall back to "Value".
            if (ValueData.Element_Name_Dic.ContainsKey(ValueType))
            {
                elementName = ValueData.Element_Name_Dic[ValueType];
            }
            else
            {
                elementName = SubElement_Name;
            }
            XElement result = new XElement(ns + elementName);

            if (name != null)
            {
                result.SetAttributeValue(ns + "Name", Name);
            }

            if (this.value is IValueObject)
            {
                result.Add(((this.value as IValueObject).GetElement(SubElement_Name)));
            }
            else if (this.value is bool)
            {
                // Bools are lowercased here, giving "true" or "false" instead of ToString's
                // "True".
                result.Value = value.ToString().ToLower();
            }
            else if (this.value != null)
            {
                // As in the overload above, a null value leaves the element empty.
                result.Value = value.ToString();
            }

            return result;
        }

        /// <summary>
        /// XElementから値を割り当てる
        /// </summary>
        protected void SetValuesFromXElement(XElement element, XNamespace ns)
        {
            // Name is optional; without the attribute it keeps its current value, which is null on
            // a new instance.
            var nameAttr = element.Attribute(ns + "Name");
            if (nameAttr != null)//NameつかずWValueみたいのもある
            {
                Name = (string)nameAttr;
            }

            // A child named "Value" marks a nested IValueObject as written by GetElement;
            // otherwise the element's own text is parsed into T.
            XElement valueElem = element.Element(ns + SubElement_Name);
            if (valueElem != null)
            {
                Value = ICMSchemaUtil.FromXElementUseGetInstanceMethod<T>(valueElem);
            }
            else
            {
                Value = ICMSchemaUtil.FromStringUseParseMethod<T>(element.Value);
            }
        }

        public object Clone()
        {
            var clone = MemberwiseClone() as ValueData<T>;
            // Nested IValueObject values are cloned so the copy does not share them; other values
            // are copied member-wise.
            if (Value is IValueObject)
            {
                clone.Value = (T)(Value as IValueObject).Clone();
            }
            return clone;
        }
    }

    /// <summary>
    /// ValueDataクラスのユーティリティクラス
    /// </summary>
    public class ValueData
    {
        /// <summary>
        /// Element_Name equals SubElement_Name, the tag used for types absent from
        /// Element_Name_Dic.
        /// </summary>
        public const string Element_Name = "Value";
        public const string BoolElement_Name = "ValueBool";
        public const string IntElement_Name = "ValueInt";
        public const string DoubleElement_Name = "ValueDouble";
        public const string DecimalElement_Name = "ValueDecimal";
        public const string StringElement_Name = "ValueString";
        public const string MinMaxIntElement_Name = "ValueMinMaxInt";
        public const string MinMaxDoubleElement_Name = "ValueMinMaxDouble";
        public const string MinMaxDecimalElement_Name = "ValueMinMaxDecimal";

        /// <summary>
        /// The private constructor leaves only the static members usable.
        /// </summary>
        private ValueData()
        {
        }

        /// <summary>
        /// 対象型とXMLタグ名のDictionary
        /// </summary>
        public static readonly Dictionary<Type, string> Element_Name_Dic = new Dictionary<Type, string>(){
            {typeof(bool), BoolElement_Name},
            {typeof(int), IntElement_Name},
            {typeof(double), DoubleElement_Name},
            {typeof(decimal), DecimalElement_Name},
            {typeof(string), StringElement_Name},
            {typeof(MinMax<int>), MinMaxIntElement_Name},
            {typeof(MinMax<double>), MinMaxDoubleElement_Name},
            {typeof(MinMax<decimal>), MinMaxDecimalElement_Name}
        };

        /// <summary>
        /// XMLタグ名とインスタンス生成用のSystem.Funcを対応付けたディクショナリ
        /// </summary>
        public static readonly Dictionary<string, Func<XElement, IValueData>> Get_Instance_Function_Dic = new Dictionary<string, Func<XElement, IValueData>>(){
            {BoolElement_Name, GetInstance<bool>},
            {IntElement_Name, GetInstance<int>},
            {DoubleElement_Name, GetInstance<double>},
            {DecimalElement_Name, GetInstance<decimal>},
            {StringElement_Name, GetInstance<string>},
            {MinMaxIntElement_Name, GetInstance<MinMax<int>>},
            {MinMaxDoubleElement_Name, GetInstance<MinMax<double>>},
            {MinMaxDecimalElement_Name, GetInstance<MinMax<decimal>>},
        };

        /// <summary>
        /// XElementからインスタンスを生成するメソッド
        /// </summary>
        static IValueData GetInstance<T>(XElement element)
        {
            // Example: an element named "ValueDouble" is looked up in Get_Instance_Function_Dic,
            // reaches GetInstance<double> and returns a ValueData<double>. This table is the
            // reverse of Element_Name_Dic.
            return ValueData<T>.GetInstance(element);
        }
    }
}
