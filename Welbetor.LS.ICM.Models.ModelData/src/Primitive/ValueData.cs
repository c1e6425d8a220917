/*
 * Wraps a named value of any type so it can be written to and read back from XML elements in the
 * ICMSchemaUtil namespace. ValueData<T> writes the value either as element text or, when the value
 * is itself an IValueObject, as a nested child element named Value. SetValuesFromXElement reverses
 * this by checking for that child first. The non-generic ValueData holds two lookup tables, one
 * tying the supported value types to element names and one tying element names back to factories.
 * The parameterless GetElement uses the first table to pick a type-specific name, and a reader can
 * use the second to build the matching ValueData<T> from an element's name.
 */
using System;
using System.Collections.Generic;
using Welbetor.LS.ICM.Util;

namespace Welbetor.LS.ICM.Models.ModelData.Primitive
{
    /// <summary>
    /// 文字列、数値、列挙子などの値を示すデータクラスのジェネリック型
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public class ValueData<T> : IValueData, IValueObject, ICloneable
    {
        #region "▼メンバ"
        /// <summary>
        /// Used both as the nested child element name and as the fallback element name for types
        /// absent from ValueData.Element_Name_Dic.
        /// </summary>
        public const string SubElement_Name = "Value";
        private string name;
        private T value;
        #endregion
        #region "▼プロパティ"
        /// <summary>
        /// ノード名属性
        /// </summary>
        public string Name
        {
            get
            {
                return this.name;
            }
            set
            {
                this.name = value;
            }
        }

        /// <summary>
        /// 値
        /// もし値が、IValueObjectのインターフェースを実装したオブジェクトなら、子要素としてエレメントを追加
        /// それ以外ならそのまま文字列として出力してエレメントの文字列とする
        /// </summary>
        public T Value
        {
            get
            {
                return this.value;
            }
            set
            {
                this.value = value;
            }
        }
        #endregion
        #region "▼メソッド"
        /// <summary>
        /// 文字列化
        /// </summary>
        /// <returns>文字列</returns>
        public override string ToString()
        {
            // A null Value is written as empty text, in the same way that GetElement skips a
            // null value.
            return "Name:" + this.name + ", Value:" + this.value;
        }

        /// <summary>
        /// ハッシュコードの生成
        /// </summary>
        /// <returns></returns>
        public override int GetHashCode()
        {
            // Derived from the ToString text, so two instances with equal names and equal value
            // text hash the same; Equals is not overridden here.
            return this.ToString().GetHashCode();
        }
        #endregion
        #region IValueData メンバ

        /// <summary>
        /// 値の型
        /// </summary>
        public Type ValueType
        {
            // Resolved from the type argument rather than the runtime value, so a
            // ValueData<object> holding an int still reports object.
            get { return typeof(T); }
        }

        /// <summary>
        /// 値のオブジェクト
        /// </summary>
        public object ValueObj
        {
            get { return this.value; }
        }

        /// <summary>
        /// XElementからValueDataのインスタンスを生成
        /// </summary>
        /// <param name="element"></param>
        /// <returns></returns>
        public static ValueData<T> GetInstance(System.Xml.Linq.XElement element)
        {
            ValueData<T> Instance = new ValueData<T>();
            // Reads with the same namespace that both GetElement overloads write with, so their
            // output can be read back here.
            Instance.SetValuesFromXElement(element, ICMSchemaUtil.NS);
            return Instance;
        }
        #endregion

        #region IValueObject メンバ

        /// <summary>
        /// 値を示すオブジェクトからXElementを取得する
        /// </summary>
        /// <param name="elementName">要素名</param>
        /// <returns>XElement</returns>
        public System.Xml.Linq.XElement GetElement(string elementName)
        {
            System.Xml.Linq.XNamespace ns = ICMSchemaUtil.NS;
            System.Xml.Linq.XElement element = new System.Xml.Linq.XElement(ns + elementName);
            // 属性値に名前（なければ出力しない）
            if (this.name != null)
            {
                // The attribute is put in the element's namespace, so readers must look it up as
                // ns + Name, as SetValuesFromXElement does.
                element.SetAttributeValue(ns + "Name", this.Name);
            }
            //　値がIValueObjectならエレメントを追加、それ以外なら文字列としそのまま
            if (this.value is IValueObject)
            {
                // The nested object's own GetElement builds the child, always named Value whatever
                // elementName is.
                element.Add((this.value as IValueObject).GetElement(SubElement_Name));
            }
            else if (this.value != null)
            {
                // Unlike the parameterless overload, bool is not lowercased here, so true is
                // written as True.
                element.Value = this.value.ToString();
            }
            return element;
        }
        /// <summary>
        /// DefaultElementNameを用いてXElementを取得する
        /// </summary>
        /// <returns></returns>
        public System.Xml.Linq.XElement GetElement()
        {
            System.Xml.Linq.XNamespace ns = ICMSchemaUtil.NS;
            string elementName = null;
            // For example, ValueData<int> produces a ValueInt element, while ValueData<float>,
            // which has no entry, produces a Value element.
            if (ValueData.Element_Name_Dic.ContainsKey(this.ValueType))
            {
                elementName = ValueData.Element_Name_Dic[this.ValueType];
            }
            else
            {
                elementName = SubElement_Name;
            }
            System.Xml.Linq.XElement element = new System.Xml.Linq.XElement(ns + elementName);
            // 属性値に名前（なければ出力しない）
            if (this.name != null)
            {
                element.SetAttributeValue(ns + "Name", this.Name);
            }
            //　値がIValueObjectならエレメントを追加、それ以外なら文字列としそのまま
            if (this.value is IValueObject)
            {
                element.Add((this.value as IValueObject).GetElement(SubElement_Name));
            }
            else if (this.value is bool)
            {
                // bool.ToString yields True or False; lowercasing gives true and false, the
                // xs:boolean lexical form.
                element.Value = this.value.ToString().ToLower();
            }
            else if (this.value != null)
            {
                element.Value = this.value.ToString();
            }
            return element;
        }
        #endregion

        /// <summary>
        /// XElementからValueData.Valueの部分を設定する 
        /// </summary>
        protected void SetValuesFromXElement(System.Xml.Linq.XElement element, System.Xml.Linq.XNamespace ns)
        {
            System.Xml.Linq.XAttribute attr = element.Attribute(ns + "Name");
            if (attr != null)
            {
                // Without the attribute, Name keeps its default null, which GetElement then omits
                // again.
                this.Name = (string)attr;
            }
            // A Value child is present only when the writer nested an IValueObject, so its
            // presence chooses between the two read paths.
            System.Xml.Linq.XElement valueElelement = element.Element(ns + SubElement_Name);
            //エレメントに構造体名の要素が含まれていればそれを使って取得
            if (valueElelement != null)
            {
                this.Value = ICMSchemaUtil.FromXElementUseGetInstanceMethod<T>(valueElelement);
            }
            //そうでなければ要素の値を使って取得
            else
            {
                // The element text is parsed through T's parse method; an element written for a
                // null value has no text and is passed as an empty string.
                this.Value = ICMSchemaUtil.FromStringUseParseMethod<T>(element.Value);
            }
        }
        /// <summary>
        /// ディープコピー
        /// </summary>
        /// <returns>コピーされたオブジェクト</returns>
        public object Clone()
        {
            // MemberwiseClone copies the name and the value field as they are, so reference-type
            // values that are not IValueObject stay shared with the original.
            ValueData<T> result = this.MemberwiseClone() as ValueData<T>;
            if (this.Value is IValueObject)
            {
                // Only IValueObject values get their own Clone, and the result is cast back to T.
                result.Value = (T)(this.Value as IValueObject).Clone();
            }
            return result;
        }
    }

    /// <summary>
    /// Static-only holder of the element-name tables; its private constructor prevents instances.
    /// </summary>
    public class ValueData
    {
        #region "▼メンバ"
        public const string Element_Name = "Value";
        /// <summary>
        /// Each type-specific name appears in both lookup tables; adding a type means adding it to
        /// both, so that writing and reading agree.
        /// </summary>
        public const string BoolElement_Name = "ValueBool";
        public const string IntElement_Name = "ValueInt";
        public const string DoubleElement_Name = "ValueDouble";
        public const string DecimalElement_Name = "ValueDecimal";
        public const string StringElement_Name = "ValueString";
        public const string MinMaxIntElement_Name = "ValueMinMaxInt";  
        public const string MinMaxDoubleElement_Name = "ValueMinMaxDouble";
        public const string MinMaxDecimalElement_Name = "ValueMinMaxDecimal";
        /// <summary>
        /// Value要素の名前とデータ型の対応Dictionary
        /// </summary>
        public static readonly Dictionary<Type, string> Element_Name_Dic = new Dictionary<Type, string>()
        {
            {typeof(bool), BoolElement_Name},
            {typeof(int), IntElement_Name},
            {typeof(double), DoubleElement_Name},
            {typeof(decimal), DecimalElement_Name},
            {typeof(string), StringElement_Name},
            {typeof(MinMax<int>), MinMaxIntElement_Name},         
            {typeof(MinMax<double>), MinMaxDoubleElement_Name},
            {typeof(MinMax<decimal>), MinMaxDecimalElement_Name},
        };

        /// <summary>
        /// Value要素の名前とデータ型からインスタンスを生成する関数の対応Dictionary
        /// </summary>
        public static readonly Dictionary<string, Func<System.Xml.Linq.XElement, IValueData>> Get_Instance_Function_Dic = new Dictionary<string, Func<System.Xml.Linq.XElement, IValueData>>()
        {
            {BoolElement_Name, GetInstance<bool>},
            {IntElement_Name, GetInstance<int>},
            {DoubleElement_Name, GetInstance<double>},
            {DecimalElement_Name, GetInstance<decimal>},
            {StringElement_Name, GetInstance<string>},
            {MinMaxIntElement_Name, GetInstance<MinMax<int>>},
            {MinMaxDoubleElement_Name, GetInstance<MinMax<double>>},
            {MinMaxDecimalElement_Name, GetInstance<MinMax<decimal>>},
        };
        #endregion
        #region "▼コンストラクタ"
        private ValueData()
        { }
        #endregion
        #region "▼メソッド"
        /// <summary>
        /// Adapts ValueData&lt;T&gt;.GetInstance to the Func&lt;XElement, IValueData&gt; shape used
        /// by Get_Instance_Function_Dic, so that, for example, a ValueDouble element yields a
        /// ValueData&lt;double&gt;.
        /// </summary>
        private static IValueData GetInstance<T>(System.Xml.Linq.XElement element)
        {
            return ValueData<T>.GetInstance(element);
        }
        #endregion
    }
}
