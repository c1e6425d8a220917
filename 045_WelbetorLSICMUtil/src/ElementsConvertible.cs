using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Xml;
using System.Xml.Linq;

namespace Welbetor.LS.ICM.Util
{
    /// <summary>
    /// Base of the settings classes whose public properties of simple type are written to and read
    /// from the attributes of one XML element (namespace ICMSchemaUtil.NS, element named after the
    /// type). A property missing from the element keeps its value; a null value is not written.
    /// </summary>
    [Serializable]
    public abstract class ElementsConvertible
    {
        public XElement GetElement()
        {
            XNamespace ns = ICMSchemaUtil.NS;
            var element = new XElement(ns + this.GetType().Name);
            foreach (var property in GetConvertibleProperties(this.GetType()))
            {
                var value = property.GetValue(this, null);
                if (value != null)
                {
                    element.SetAttributeValue(ns + property.Name, value);
                }
            }
            return element;
        }

        public void SetElement(XElement element)
        {
            if (element == null)
            {
                return;
            }
            XNamespace ns = ICMSchemaUtil.NS;
            foreach (var property in GetConvertibleProperties(this.GetType()))
            {
                var attribute = element.Attribute(ns + property.Name);
                if (attribute != null)
                {
                    property.SetValue(this, FromString(attribute.Value, property.PropertyType), null);
                }
            }
        }

        private static PropertyInfo[] GetConvertibleProperties(Type type)
        {
            return type.GetProperties(BindingFlags.Public | BindingFlags.Instance)
                .Where(p => p.CanRead && p.CanWrite && p.GetIndexParameters().Length == 0 && IsSimpleType(p.PropertyType))
                .ToArray();
        }

        private static bool IsSimpleType(Type type)
        {
            type = Nullable.GetUnderlyingType(type) ?? type;
            return type.IsPrimitive || type.IsEnum || type == typeof(string) || type == typeof(decimal);
        }

        private static object FromString(string text, Type type)
        {
            type = Nullable.GetUnderlyingType(type) ?? type;
            if (type.IsEnum) return Enum.Parse(type, text);
            if (type == typeof(bool)) return XmlConvert.ToBoolean(text);
            return Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
        }
    }
}
