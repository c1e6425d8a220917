/*
 * Represents one well position as a row and a column, both 1 by default, with a bool flag. In XML,
 * Column and Row are attributes and the flag is the element text. Equality and hashing compare all
 * three values.
 */
using System.Xml.Linq;
using Welbetor.LS.BTS.Portal;

namespace Welbetor.LS.BTS.Measurement.Data
{
	public class TargetWell : IXmlDataSerializable
	{
		public static readonly XName ELEMENT_NAME = XmlUtil.NS + "TargetWell";

		bool _Value = true;
		int _Column = 1;
		int _Row = 1;

		public TargetWell()
		{
		}

		public bool Value
		{
			get { return _Value; }
			set { _Value = value; }
		}
		public int Column
		{
			get { return _Column; }
			set { _Column = value; }
		}
		public int Row
		{
			get { return _Row; }
			set { _Row = value; }
		}

		public XElement SerializeToXml()
		{
			XNamespace ns = XmlUtil.NS;
			XElement element = new XElement(ELEMENT_NAME,
				new XAttribute(ns + "Column", _Column),
				new XAttribute(ns + "Row", _Row),
				_Value);
			return element;
		}
		public void DeserializeFromXml(XElement element)
		{
			XmlUtil.GetAttributeValue(element, ".", "Column", out _Column);
			XmlUtil.GetAttributeValue(element, ".", "Row", out _Row);
			// Element text that bool.TryParse can't read, such as an empty element, leaves Value
			// false rather than its default of true.
			_Value = false;
			bool.TryParse(element.Value, out _Value);
		}

		public override string ToString()
		{
			return string.Format("{0},{1}: {2}", _Row, _Column, _Value); 
		}

		#region override
		public override int GetHashCode()
		{
			// Example: row 2, column 3 and Value true give 20000 + 30 + 1 = 20031.
			return _Row * 10000 + _Column * 10 + (_Value ? 1 : 0);
		}
		public override bool Equals(object obj)
		{
			if (obj is TargetWell)
			{
				TargetWell tw = (TargetWell)(obj);
				return ((_Row == tw._Row) && (_Column == tw._Column) && (_Value == tw._Value));
			}
			return false;
		}
		#endregion
	}
}
