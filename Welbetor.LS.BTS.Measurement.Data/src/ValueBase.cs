/*
 * Defines one typed value that can be tagged with a name, a group and a row/column position and
 * serialized to XML, with concrete subclasses for int, double and string. The base class owns the
 * tag attributes and leaves the element itself to the subclass. SerializeToXml asks ValueToElement
 * for an element holding the value and then adds whichever tags are non-null. DeserializeFromXml
 * calls ElementToValue before reading the tags back.
 */
using System;
using System.Xml.Linq;
using Welbetor.LS.BTS.Portal;

namespace Welbetor.LS.BTS.Measurement.Data
{
    public abstract class ValueBase<T> : IXmlDataSerializable
    {
        T _Value;
        string _Name;
        /// <summary>
        /// Optional position tags; null means the tag is absent from the XML and, for Row and
        /// Column, that WellData's position lookups never match this value.
        /// </summary>
        int? _Group;
        int? _Row;
        int? _Column;

        public ValueBase()
        {
        }

        public T Value
        {
            get { return _Value; }
            set { _Value = value; }
        }

        public string Name
        {
            get { return _Name; }
            set { _Name = value; }
        }

        public int? Group
        {
            get { return _Group; }
            set { _Group = value; }
        }

        public int? Row
        {
            get { return _Row; }
            set { _Row = value; }
        }

        public int? Column
        {
            get { return _Column; }
            set { _Column = value; }
        }

        #region IXmlDataSerializable メンバ

        /// <summary>
        /// Must return a new element named for the subclass with the value as its text, because
        /// SerializeToXml appends the tag attributes to it.
        /// </summary>
        protected abstract XElement ValueToElement();
        protected abstract void ElementToValue(XElement element);

        // シリアライズ
        public XElement SerializeToXml()
        {
            XNamespace ns = XmlUtil.NS;
            XElement elem = ValueToElement();

            // Each tag is written only when set, so a reload maps missing attributes back to null.
            if (_Name != null)
            {
                elem.Add(new XAttribute(ns + "Name", _Name));
            }

            if (_Group != null)
            {
                elem.Add(new XAttribute(ns + "Group", _Group.Value));
            }

            if (_Row != null)
            {
                elem.Add(new XAttribute(ns + "Row", _Row.Value));
            }

            if (_Column != null)
            {
                elem.Add(new XAttribute(ns + "Column", _Column.Value));
            }
            return elem;
        }

        // デシリアライズ
        public void DeserializeFromXml(XElement element)
        {
            ElementToValue(element);
            // Unlike the position tags, the result of reading Name is ignored, so its value after
            // a missing attribute depends on XmlUtil.
            XmlUtil.GetAttributeValue(element, ".", "Name", out _Name);

            int i;
            _Group = XmlUtil.GetAttributeValue(element, ".", "Group", out i) ? (int?)i : null;
            _Row = XmlUtil.GetAttributeValue(element, ".", "Row", out i) ? (int?)i : null;
            _Column = XmlUtil.GetAttributeValue(element, ".", "Column", out i) ? (int?)i : null;
        }

        #endregion
    }

    public class IntValue : ValueBase<int>
    {
        // Element/Attribute Names
        public static readonly XName ELEMENT_NAME = XmlUtil.NS + "IntValue";

        #region IXmlDataSerializable メンバ
        protected override XElement ValueToElement()
        {
            // Value becomes the element text; the element name tells WellData which subclass to
            // create when reading children back.
            return new XElement(ELEMENT_NAME, Value);
        }

        protected override void ElementToValue(XElement element)
        {
            int i;
            XmlUtil.GetElementValue(element, ".", out i);
            Value = i;
        }
        #endregion
    }

    public class DoubleValue : ValueBase<double>
    {
        // Element/Attribute Names
        public static readonly XName ELEMENT_NAME = XmlUtil.NS + "DoubleValue";

        #region IXmlDataSerializable メンバ
        protected override XElement ValueToElement()
        {
            return new XElement(ELEMENT_NAME, Value);
        }

        protected override void ElementToValue(XElement element)
        {
            double d;
            XmlUtil.GetElementValue(element, ".", out d);
            Value = d;
        }
        #endregion
    }

    public class StringValue : ValueBase<string>
    {
        // Element/Attribute Names
        public static readonly XName ELEMENT_NAME = XmlUtil.NS + "StringValue";

        #region IXmlDataSerializable メンバ
        protected override XElement ValueToElement()
        {
            // A null Value adds no content, giving an empty element.
            return new XElement(ELEMENT_NAME, Value);
        }

        protected override void ElementToValue(XElement element)
        {
            string s;
            XmlUtil.GetElementValue(element, ".", out s);
            Value = s;
        }
        #endregion
    }
}
