using System.Xml.Linq;

using Welbetor.LS.BTS.Portal;

namespace Welbetor.LS.BTS.Measurement.Data
{
	/// <summary>
	/// Expected dispense time information
	/// </summary>
	public class ExpectedDispenseTime : IXmlDataSerializable
	{
		/// <summary>
		/// Defines the XML element name of <see cref="ExpectedDispenseTime"/>.
		/// </summary>
		public static readonly XName ELEMENT_NAME = XmlUtil.NS + "ExpectedDispenseTime";

		private int _Begin;
		private int _End;

		#region ** Properties **

		/// <summary>
		/// Gets or sets begin frame or line index.
		/// The default value is 0.
		/// </summary>
		public int Begin
		{
			get { return _Begin; }
			set { _Begin = value; }
		}

		/// <summary>
		/// Gets or sets end frame or line index.
		/// The default value is 0.
		/// </summary>
		public int End
		{
			get { return _End; }
			set { _End = value; }
		}

		#endregion

		#region ** IXmlDataSerializable implementation **

		/// <summary>
		/// Serializes itself to XML element and returns it.
		/// </summary>
		/// <returns>
		/// serialized XElement
		/// </returns>
		public XElement SerializeToXml()
		{
			XNamespace ns = XmlUtil.NS;
			// Begin and End are written as given; nothing here checks that Begin is not greater
			// than End.
			return new XElement(ELEMENT_NAME,
				new XAttribute(ns + "Begin", _Begin),
				new XAttribute(ns + "End", _End));
		}

		/// <summary>
		/// Deserializes data settings from an XML element to itself.
		/// </summary>
		/// <param name="element">
		/// The XElement.
		/// </param>
		public void DeserializeFromXml(XElement element)
		{
			// The values are read straight into the fields with no range or order check against
			// each other.
			XmlUtil.GetAttributeValue(element, ".", "Begin", out _Begin);
			XmlUtil.GetAttributeValue(element, ".", "End", out _End);
		}

		#endregion
	}
}
