using System.Collections.Generic;
using System.Xml.Linq;

using Welbetor.LS.BTS.Portal;

namespace Welbetor.LS.BTS.Measurement.Data
{
	/// <summary>
	/// Stores a collection of light source data for a measurement component (ex. channel, LAUD).
	/// This is a renewal data model for device control, which did not exist previously.
	/// </summary>
	public class LightSourceList : IXmlDataSerializable
	{
		/// <summary>
		/// Defines the XML element name of <see cref="LightSourceList"/>.
		/// </summary>
		public static readonly XName ELEMENT_NAME = XmlUtil.NS + "LightSourceList";

		/// <summary>
		/// This field is public, so callers can change it without going through
		/// UseCalibratedLaserPower; both give the same value that serialization reads.
		/// </summary>
		public bool? _UseCalibratedLaserPower;

		private List<LightSource> _LightSource = new List<LightSource>();

		#region ** Properties **

		/// <summary>
		/// Gets or sets a value indicating whether or not to use the laser power value which was imported from INI file.
		/// The default value is null.
		/// </summary>
		public bool? UseCalibratedLaserPower
		{
			get { return _UseCalibratedLaserPower; }
			set { _UseCalibratedLaserPower = value; }
		}

		/// <summary>
		/// Defines the collection of <see cref="LightSource"/>.
		/// </summary>
		public List<LightSource> LightSource
		{
			get { return _LightSource; }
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
			XElement element = new XElement(ELEMENT_NAME);

			// The attribute is omitted when the value is null, and deserializing maps an absent
			// attribute back to null, so all three states survive a round trip.
			if (UseCalibratedLaserPower.HasValue) element.Add(new XAttribute(ns + "UseCalibratedLaserPower", _UseCalibratedLaserPower));

			foreach (LightSource item in _LightSource)
			{
				element.Add(item.SerializeToXml());
			}

			return element;
		}

		/// <summary>
		/// Deserializes data settings from an XML element to itself.
		/// </summary>
		/// <param name="element">
		/// The XElement.
		/// </param>
		public void DeserializeFromXml(XElement element)
		{
			// clean up collections
			_LightSource.Clear();

			// set properties
			_UseCalibratedLaserPower = XmlUtil.GetAttributeValue(element, ".", "UseCalibratedLaserPower", out bool tempBool) ? (bool?)tempBool : default(bool?);

			foreach (XElement subElement in element.Elements(Welbetor.LS.BTS.Measurement.Data.LightSource.ELEMENT_NAME))
			{
				LightSource item = new LightSource();
				item.DeserializeFromXml(subElement);
				_LightSource.Add(item);
			}
		}
		#endregion

		/// <summary>
		/// Gets the LightSource by name. It returns null if not exist.
		/// </summary>
		/// <param name="name">Name of LightSource</param>
		/// <returns></returns>
		public LightSource GetLightSource(string name)
		{
			// Names are compared with ordinal equality, so matching is case-sensitive. With
			// duplicate names, the first match in list order is returned.
			foreach (LightSource ls in LightSource)
			{
				if (ls.Name == name)
				{
					return ls;
				}
			}
			return null;

		}
	}

	/// <summary>
	/// Stores light source data for a measurement component (ex. channel, LAUD).
	/// This is a renewal data model for device control, which did not exist previously.
	/// </summary>
	public class LightSource : IXmlDataSerializable
	{
		/// <summary>
		/// Defines the XML element name of <see cref="LightSource"/>.
		/// </summary>
		public static readonly XName ELEMENT_NAME = XmlUtil.NS + "LightSource";

		private string _Name;
		private string _Type;
		private int? _WaveLength;
		private int _Power;

		#region ** Properties **

		/// <summary>
		/// Gets or sets name.
		/// The default value is null.
		/// </summary>
		public string Name
		{
			get { return _Name; }
			set { _Name = value; }
		}

		/// <summary>
		/// Gets or sets light source type name.
		/// The default value is null.
		/// </summary>
		public string Type
		{
			get { return _Type; }
			set { _Type = value; }
		}

		/// <summary>
		/// Gets or sets wave length.
		/// The default value is null.
		/// </summary>
		public int? WaveLength
		{
			get { return _WaveLength; }
			set { _WaveLength = value; }
		}

		/// <summary>
		/// Gets or sets laser power value. (mW)
		/// The default value is 0.
		/// </summary>
		public int Power
		{
			get { return _Power; }
			set { _Power = value; }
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
			XElement element = new XElement(ELEMENT_NAME);

			// Name, Type and Power are always written. If Name or Type is null, LINQ to XML's
			// XAttribute constructor throws ArgumentNullException.
			element.Add(new XAttribute(ns + "Name", _Name));
			element.Add(new XAttribute(ns + "Type", _Type));
			// WaveLength is the only optional attribute here; it is left out when null so that
			// reading it back gives null again.
			if (_WaveLength != null)
			{
				element.Add(new XAttribute(ns + "WaveLength", _WaveLength.Value));
			}
			element.Add(new XAttribute(ns + "Power", _Power));

			return element;
		}

		/// <summary>
		/// Deserializes data settings from an XML element to itself.
		/// </summary>
		/// <param name="element">
		/// The XElement.
		/// </param>
		public void DeserializeFromXml(XElement element)
		{
			XmlUtil.GetAttributeValue(element, ".", "Name", out _Name);
			XmlUtil.GetAttributeValue(element, ".", "Type", out _Type);
			// A missing or unparsable WaveLength becomes null rather than 0, so it can be told
			// apart from a real value.
			_WaveLength = XmlUtil.GetAttributeValue(element, ".", "WaveLength", out int tempInt) ? (int?)tempInt : default(int?);
			XmlUtil.GetAttributeValue(element, ".", "Power", out _Power);
		}

		#endregion
	}
}
