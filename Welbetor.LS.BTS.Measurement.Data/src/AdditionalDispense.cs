using System.Xml.Linq;

using Welbetor.LS.BTS.Portal;

namespace Welbetor.LS.BTS.Measurement.Data
{
	/// <summary>
	/// Stores additional milestone settings of 8k/NUV Live operation.
	/// </summary>
	public class AdditionalDispense : IXmlDataSerializable
	{
		/// <summary>
		/// Defines the XML element name of <see cref="AdditionalDispense"/>.
		/// </summary>
		public static readonly XName ELEMENT_NAME = XmlUtil.NS + "AdditionalDispense";

		private string _DispenseSettingName;
		private int _DispenseTiming;

		#region ** Properties **

		/// <summary>
		/// Gets or sets the dispense setting name.
		/// The default value is null.
		/// </summary>
		public string DispenseSettingName
		{
			get { return _DispenseSettingName; }
			set { _DispenseSettingName = value; }
		}

		/// <summary>
		/// Gets or sets a timing when to dispense.
		/// 0 or larger is dispensing timing, -1 is dispensing starts before line scan starts.
		/// The default value is 0.
		/// </summary>
		public int DispenseTiming
		{
			get { return _DispenseTiming; }
			set { _DispenseTiming = value; }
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
			// The timing attribute is always written, unlike the optional ones in LiveOption, so every
			// element read back has a timing value. The setting name is omitted when it is null.
			return new XElement(ELEMENT_NAME,
				_DispenseSettingName == null ? null : new XAttribute(ns + "DispenseSettingName", _DispenseSettingName),
				new XAttribute(ns + "DispenseTiming", _DispenseTiming));
		}

		/// <summary>
		/// Deserializes data settings from an XML element to itself.
		/// </summary>
		/// <param name="element">
		/// The XElement.
		/// </param>
		public void DeserializeFromXml(XElement element)
		{
			// The out parameters overwrite both fields directly, so what remains after a missing
			// attribute depends only on XmlUtil.GetAttributeValue.
			XmlUtil.GetAttributeValue(element, ".", "DispenseSettingName", out _DispenseSettingName);
			XmlUtil.GetAttributeValue(element, ".", "DispenseTiming", out _DispenseTiming);
		}

		#endregion
	}
}
