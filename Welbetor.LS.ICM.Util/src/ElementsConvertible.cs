using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Xml;
using System.Xml.Linq;

namespace Welbetor.LS.ICM.Util
{
    /// <summary>
    /// 公開プロパティをそのままXMLへ変換する設定クラスの基底
    /// 単純型は属性、それ以外は子要素（プロパティ名）として ICMSchemaUtil.NS で読み書きする
    /// </summary>
    [Serializable]
    public abstract class ElementsConvertible
    {
        /// <summary>
        /// XMLのエレメントを取得する（名前がnullなら型名）
        /// </summary>
        public XElement GetElement(string elementName = null)
        {
            // Null properties are skipped, so reading leaves them at their initializer values.
            XNamespace ns = ICMSchemaUtil.NS;
            var element = new XElement(ns + (elementName ?? this.GetType().Name));
            foreach (var property in GetConvertibleProperties(this.GetType()))
            {
                var value = property.GetValue(this, null);
                if (value == null)
                {
                    continue;
                }
                var type = property.PropertyType;
                if (IsSimpleType(type))
                {
                    // XAttribute formats values with XmlConvert, which is culture-invariant, and
                    // FromString parses the same forms. Enums are written by name, so renaming a
                    // member breaks existing files.
                    element.SetAttributeValue(ns + property.Name, value);
                }
                else if (type.IsArray)
                {
                    var arrayElement = new XElement(ns + property.Name);
                    var itemType = type.GetElementType();
                    foreach (var item in (Array)value)
                    {
                        // Each item is named after its element type. Reading ignores item names
                        // and takes every child in order.
                        arrayElement.Add(ToElement(item, itemType, itemType.Name));
                    }
                    element.Add(arrayElement);
                }
                else
                {
                    element.Add(ToElement(value, type, property.Name));
                }
            }
            return element;
        }

        /// <summary>
        /// XMLのエレメントから値を設定する（名前空間がnullなら ICMSchemaUtil.NS）
        /// 要素にない値は現在の値のまま
        /// </summary>
        public void SetElement(XElement element, XNamespace ns = null)
        {
            if (element == null)
            {
                return;
            }
            ns = ns ?? ICMSchemaUtil.NS;
            // Attributes and children are found by name, so property order need not match the
            // file.
            foreach (var property in GetConvertibleProperties(this.GetType()))
            {
                var type = property.PropertyType;
                if (IsSimpleType(type))
                {
                    var attribute = element.Attribute(ns + property.Name);
                    if (attribute != null)
                    {
                        // A missing attribute keeps the current value, and a malformed one throws.
                        property.SetValue(this, FromString(attribute.Value, type), null);
                    }
                    continue;
                }
                var child = element.Element(ns + property.Name);
                if (child == null)
                {
                    continue;
                }
                if (type.IsArray)
                {
                    var itemType = type.GetElementType();
                    var items = child.Elements().Select(e => FromElement(e, itemType, ns)).ToArray();
                    // Select yields object[]. Copying into a typed array lets it be assigned to a
                    // property such as ImageCorrectionMethodSetting[].
                    var array = Array.CreateInstance(itemType, items.Length);
                    Array.Copy(items, array, items.Length);
                    property.SetValue(this, array, null);
                }
                else
                {
                    property.SetValue(this, FromElement(child, type, ns), null);
                }
            }
        }

        private static PropertyInfo[] GetConvertibleProperties(Type type)
        {
            return type.GetProperties(BindingFlags.Public | BindingFlags.Instance)
                .Where(p => p.CanRead && p.GetSetMethod(true) != null && p.GetIndexParameters().Length == 0)
                .ToArray();
        }

        private static bool IsSimpleType(Type type)
        {
            // Nullable wrappers are unwrapped, so int? is stored as an attribute just like int.
            type = Nullable.GetUnderlyingType(type) ?? type;
            return type.IsPrimitive || type.IsEnum || type == typeof(string) || type == typeof(decimal)
                || type == typeof(DateTime) || type == typeof(DateTimeOffset) || type == typeof(TimeSpan);
        }

        private static object FromString(string text, Type type)
        {
            type = Nullable.GetUnderlyingType(type) ?? type;
            if (type == typeof(string)) return text;
            if (type.IsEnum) return Enum.Parse(type, text);
            if (type == typeof(bool)) return XmlConvert.ToBoolean(text);
            if (type == typeof(DateTimeOffset)) return XmlConvert.ToDateTimeOffset(text);
            if (type == typeof(DateTime)) return XmlConvert.ToDateTime(text, XmlDateTimeSerializationMode.RoundtripKind);
            if (type == typeof(TimeSpan)) return XmlConvert.ToTimeSpan(text);
            // Numbers use invariant culture, e.g. "0.5" for a decimal regardless of the system
            // locale.
            return Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
        }

        private static XElement ToElement(object value, Type type, string name)
        {
            var convertible = value as ElementsConvertible;
            if (convertible != null)
            {
                return convertible.GetElement(name);
            }
            // 他の設定クラスは GetElement(string) か GetElement() を持つ
            var method = value.GetType().GetMethod("GetElement", new[] { typeof(string) });
            if (method != null)
            {
                return (XElement)method.Invoke(value, new object[] { name });
            }
            // The parameterless form picks its own name, so the element is renamed to the property
            // name in ICMSchemaUtil.NS.
            var element = (XElement)value.GetType().GetMethod("GetElement", Type.EmptyTypes).Invoke(value, null);
            element.Name = ICMSchemaUtil.NS + name;
            return element;
        }

        private static object FromElement(XElement element, Type type, XNamespace ns)
        {
            if (typeof(ElementsConvertible).IsAssignableFrom(type))
            {
                // Passing true also allows a non-public parameterless constructor.
                var instance = (ElementsConvertible)Activator.CreateInstance(type, true);
                instance.SetElement(element, ns);
                return instance;
            }
            // 他の設定クラスは static GetInstance(XElement) を持つ
            var method = type.GetMethod("GetInstance", BindingFlags.Public | BindingFlags.Static, null, new[] { typeof(XElement) }, null);
            // The element is passed as is, and the nested type reads it with its own namespace,
            // not ns.
            return method.Invoke(null, new object[] { element });
        }
    }
}
