/*
 * Groups the typed values that belong to one named well entry and serializes them as a single
 * element. Values are kept in three separate lists by type. SerializeToXml writes all int values,
 * then all double values, then all string values. DeserializeFromXml clears the lists and refills
 * each one from the children with that type's element name, so order within a type is preserved
 * but interleaving across types is not. The Get*Value helpers find a value by its row and column
 * tags.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using Welbetor.LS.BTS.Portal;

namespace Welbetor.LS.BTS.Measurement.Data
{
    public sealed class WellData : IXmlDataSerializable
    {
        // Element/Attribute Names
        public static readonly XName ELEMENT_NAME = XmlUtil.NS + "WellData";

        string _Name;
        string _Type;
        List<IntValue> _IntValue = new List<IntValue>();
        List<DoubleValue> _DoubleValue = new List<DoubleValue>();
        List<StringValue> _StringValue = new List<StringValue>();


        public WellData()
        {

        }

        public string Name
        {
            get { return _Name; }
            set { _Name = value; }
        }

        public string Type
        {
            get { return _Type; }
            set { _Type = value; }
        }

        /// <summary>
        /// Only a getter: callers edit the list in place, and deserializing clears and refills this
        /// same instance.
        /// </summary>
        public List<IntValue> IntValue
        {
            get { return _IntValue; }
        }

        public List<DoubleValue> DoubleValue
        {
            get { return _DoubleValue; }
        }

        public List<StringValue> StringValue
        {
            get { return _StringValue; }
        }

        #region IXmlDataSerializable メンバ
        // シリアライズ
        public XElement SerializeToXml()
        {
            XNamespace ns = XmlUtil.NS;
            // Name and Type must be non-null, because XAttribute rejects a null value.
            XElement elem = new XElement(ELEMENT_NAME
                , new XAttribute(ns + "Name", _Name)
                , new XAttribute(ns + "Type", _Type)
            );

            foreach (IntValue value in _IntValue)
            {
                elem.Add(value.SerializeToXml());
            }

            foreach (DoubleValue value in _DoubleValue)
            {
                elem.Add(value.SerializeToXml());
            }

            foreach (StringValue value in _StringValue)
            {
                elem.Add(value.SerializeToXml());
            }

            return elem;
        }

        // デシリアライズ
        public void DeserializeFromXml(XElement element)
        {
            _IntValue.Clear();
            _DoubleValue.Clear();
            _StringValue.Clear();

            XmlUtil.GetAttributeValue(element, ".", "Name", out _Name);
            XmlUtil.GetAttributeValue(element, ".", "Type", out _Type);

            // Fully qualified because inside this class IntValue names the list property, not the
            // type.
            foreach (var e in element.Elements(Welbetor.LS.BTS.Measurement.Data.IntValue.ELEMENT_NAME))
            {
                var v = new IntValue();
                v.DeserializeFromXml(e);
                _IntValue.Add(v);
            }

            foreach (var e in element.Elements(Welbetor.LS.BTS.Measurement.Data.DoubleValue.ELEMENT_NAME))
            {
                var v = new DoubleValue();
                v.DeserializeFromXml(e);
                _DoubleValue.Add(v);
            }

            foreach (var e in element.Elements(Welbetor.LS.BTS.Measurement.Data.StringValue.ELEMENT_NAME))
            {
                var v = new StringValue();
                v.DeserializeFromXml(e);
                _StringValue.Add(v);
            }
        }

        #endregion

        #region Utilities
        public int? GetIntValue(int row, int col)
        {
            // Returns the first match when several values share a position; values with a null Row
            // or Column never match, because a lifted comparison with null is false. For example,
            // GetIntValue(2, 3) returns null when no value is tagged Row 2, Column 3.
            IntValue data = _IntValue.Find(value => (value.Row == row && value.Column == col));
            return (data != null) ? (int?)(data.Value) : null;
        }

        public double? GetDoubleValue(int row, int col)
        {
            DoubleValue data = _DoubleValue.Find(value => (value.Row == row && value.Column == col));
            return (data != null) ? (double?)(data.Value) : null;
        }

        public string GetStringValue(int row, int col)
        {
            StringValue data = _StringValue.Find(value => (value.Row == row && value.Column == col));
            // A stored null string and a missing entry both return null.
            return (data != null) ? data.Value : null;
        }
        #endregion
    }
}
