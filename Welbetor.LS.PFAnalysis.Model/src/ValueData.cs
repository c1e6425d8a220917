/*
 * Stores a named value of any type and serializes it to and from XML. ValueData<T> writes either
 * text or a nested Value element, depending on whether the value implements IValueObject, and
 * reads it back by the same rule. The non-generic ValueData holds two lookup tables. One maps a
 * value type to the element name that GetElement() writes, and the other maps that name back to a
 * reader producing the matching ValueData<T>, so a loader can pick the type from the element name
 * alone.
 */
using System;
using System.Xml.Linq;
using System.Collections.Generic;
using Welbetor.LS.PF.ModelCommon;

namespace Welbetor.LS.PFAnalysis.Model
{
    [Serializable]
    public class ValueData<T> : IValueData, IValueObject, ICloneable
    {
        #region Method

        /// <summary>
        /// 文字列表現を取得.
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // A null value is written as empty text. GetHashCode builds on this string, so name
            // and value together decide the hash.
            return "Name:" + this.name + ", Value:" + this.value;
        }

        /// <summary>
        /// ハッシュコードを取得.
        /// </summary>
        /// <returns></returns>
        public override int GetHashCode()
        {
            // Equal name and value text give equal hashes: Name Count with Value 3 always hashes
            // the string Name:Count, Value:3.
            return this.ToString().GetHashCode();
        }
        #endregion

        #region Defalut

        public string Name { get { return this.name; } set { this.name = value; } }
        /// <summary>
        /// Null means unnamed, and the Name attribute is then left out of the XML.
        /// </summary>
        private string name = null;

        public T Value { get { return this.value; } set { this.value = value; } }
        private T value = default(T);        
        #endregion

        #region ValueData

        /// <summary>
        /// 要素名.
        /// </summary>
        public const string SubElement_Name = "Value";

        /// <summary>
        /// Reports the declared type T, not the runtime type of the value. GetElement() looks up
        /// element names by this type.
        /// </summary>
        public Type ValueType
        {
            get { return typeof(T); }
        }

        public object ValueObj
        {
            // Boxes the value for callers that only know IValueData, such as the GetParameterList
            // methods.
            get { return this.value; }
        }
        #endregion

        /// <summary>
        /// 情報取得(新規).
        /// </summary>
        /// <returns></returns>
        public static ValueData<T> GetInstance(XElement element)
        {
            var newInstance = new ValueData<T>();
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
            // Writes under the caller's element name. Unlike GetElement(), it does not lowercase
            // booleans, so a bool becomes True or False.
            if ((this.name != null))
            {
                tElement.SetAttributeValue(ns + "Name", this.Name);
            }
            // A value that serializes itself is nested as a child named Value, which
            // SetValuesFromXElement detects to choose its reading path. A null value leaves the
            // element empty.
            if ((this.value is IValueObject))
            {
                tElement.Add(((this.value as IValueObject)).GetElement(ValueData<T>.SubElement_Name));

            }
            else if( this.value!=null)
            {
                tElement.Value = this.value.ToString();
            }
            return tElement;
        }

        /// <summary>
        /// 要素情報を取得.
        /// </summary>
        /// <returns></returns>
        public XElement GetElement()
        {
            XNamespace ns = PFSchemaUtil.NS;
            string elementName = null;
            // The name comes from the type table and falls back to Value for types not listed. For
            // example, ValueData<int> named Count holding 3 becomes a ValueInt element with Name
            // Count and text 3.
            if( ValueData.Element_Name_Dic.ContainsKey(this.ValueType) )
            {
                elementName = ValueData.Element_Name_Dic[this.ValueType];
            }
            else
            {
                elementName = ValueData<T>.SubElement_Name;
            }
            XElement tElement = new XElement(ns + elementName);
            if ((this.name != null))
            {
                tElement.SetAttributeValue(ns + "Name", this.Name);
            }
            if ((this.value is IValueObject))
            {
                tElement.Add(((this.value as IValueObject)).GetElement(ValueData<T>.SubElement_Name));

            }
            else if (this.value is Boolean )
            {
                // bool.ToString gives True or False, and lowercasing yields the true or false form
                // used in XML.
                tElement.Value = this.value.ToString().ToLower();
            }
            else if (this.value != null)
            {
                // As in the overload above, a null value writes an empty element.
                tElement.Value = this.value.ToString();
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
            XAttribute nameAtt = element.Attribute(ns + "Name");
            if ((nameAtt != null))
            {
                this.Name = ((string)(nameAtt));
            }
            // A child Value element marks a self-serializing value, which is rebuilt from that
            // child through PFSchemaUtil. Otherwise the element's own text is converted through
            // PFSchemaUtil. Name stays null when its attribute is absent.
            XElement value_ValueEleme = element.Element(ns + ValueData<T>.SubElement_Name);
            if( value_ValueEleme != null )
            {
                this.Value = PFSchemaUtil.FromXElementUseGetInstanceMethod<T>(value_ValueEleme);
            }
            else
            {
                this.Value = PFSchemaUtil.FromStringUseParseMethod<T>(element.Value);
            }
        }
        #region ICloneable メンバ
        /// <summary>
        /// 複製を取得.
        /// </summary>
        /// <returns></returns>
        public object Clone()
        {
            var newInstance = this.MemberwiseClone() as ValueData<T>;
            // Only IValueObject values are deep-copied. Other reference values, such as strings,
            // are shared with the clone.
            if( this.Value is IValueObject )
            {
                newInstance.Value = (T)(this.Value as IValueObject).Clone();
            }
            return newInstance;
        }
        #endregion
    }

    public class ValueData
    {
        #region Element
        public const string Element_Name = "Value";

        public const string BoolElement_Name = "ValueBool";

        public const string IntElement_Name = "ValueInt";

        public const string DoubleElement_Name = "ValueDouble";

        public const string DecimalElement_Name = "ValueDecimal";

        public const string StringElement_Name = "ValueString";

        public const string MinMaxIntElement_Name = "ValueMinMaxInt";

        public const string MinMaxDoubleElement_Name = "ValueMinMaxDouble";

        public const string MinMaxDecimalElement_Name = "ValueMinMaxDecimal";

        public const string KeyDataListElement_Name = "ValueKeyDataList";
        #endregion

        /// <summary>
        /// Keyed by exact type, so a subclass of a listed type falls back to the generic Value
        /// element name.
        /// </summary>
        public static readonly Dictionary<Type, string> Element_Name_Dic
            = new Dictionary<Type, String>()
            { 
                { typeof(Boolean),        BoolElement_Name }                
             ,  { typeof(Int32),          IntElement_Name }                 
             ,  { typeof(Double),         DoubleElement_Name }              
             ,  { typeof(Decimal),        DecimalElement_Name }             
             ,  { typeof(String),         StringElement_Name }              
             ,  { typeof(MinMax<Int32>),     MinMaxIntElement_Name }     
             ,  { typeof(MinMax<Double>),    MinMaxDoubleElement_Name }  
             ,  { typeof(MinMax<Decimal>),   MinMaxDecimalElement_Name } 
             ,  { typeof(KeyDataList),    KeyDataListElement_Name }         
            };

        /// <summary>
        /// Inverse of Element_Name_Dic: each name maps to the reader for the same type. Adding a
        /// value type means adding an entry to both tables, or written elements cannot be read back
        /// by name.
        /// </summary>
        public static readonly Dictionary<string, Func<XElement, IValueData>> Get_Instance_Function_Dic
                            = new Dictionary<string, Func<XElement, IValueData>>()
            {
                { BoolElement_Name,        GetInstance<Boolean> }                
             ,  { IntElement_Name,         GetInstance<Int32> }                 
             ,  { DoubleElement_Name,      GetInstance<Double> }              
             ,  { DecimalElement_Name,     GetInstance<Decimal> }             
             ,  { StringElement_Name,      GetInstance<String> }              
             ,  { MinMaxIntElement_Name,     GetInstance<MinMax<Int32>> }     
             ,  { MinMaxDoubleElement_Name,  GetInstance<MinMax<Double>> }  
             ,  { MinMaxDecimalElement_Name, GetInstance<MinMax<Decimal>> } 
             ,  { KeyDataListElement_Name,   GetInstance<KeyDataList> }         
            };

        /// <summary>
        /// Private, so this class serves only as a holder for the static tables.
        /// </summary>
        private ValueData()
        { }


        private static IValueData GetInstance<T>(XElement element)
        {
            // Wraps ValueData<T>.GetInstance so that each generic reader fits the Func<XElement,
            // IValueData> signature used by the table.
            return (IValueData)ValueData<T>.GetInstance(element);
        }
    }
}
