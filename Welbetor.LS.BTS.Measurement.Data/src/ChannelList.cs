using System.Collections.Generic;
using System.Xml.Linq;

using Welbetor.LS.BTS.Portal;

namespace Welbetor.LS.BTS.Measurement.Data
{
	/// <summary>
	/// Stores a collection of the channel setting.
	/// </summary>
	public class ChannelList : IXmlDataSerializable
	{
		private List<Channel> _Channel = new List<Channel>();

		/// <summary>
		/// Defines the XML element name of <see cref="ChannelList"/>.
		/// </summary>
		public static readonly XName ELEMENT_NAME = XmlUtil.NS + "ChannelList";

		//--------------------------------
		#region ** Properties **

		/// <summary>
		/// Defines the collection of <see cref="Channel"/>.
		/// </summary>
		public List<Channel> Channel
		{
			get { return _Channel; }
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
			XElement element = new XElement(ELEMENT_NAME);

			foreach (Channel channel in _Channel)
			{
				element.Add(channel.SerializeToXml());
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
			_Channel.Clear();
			// set properties
			foreach (XElement subElement in element.Elements(Welbetor.LS.BTS.Measurement.Data.Channel.ELEMENT_NAME))
			{
				Channel channel = new Channel();
				channel.DeserializeFromXml(subElement);
				_Channel.Add(channel);
			}
		}

		#endregion

		/// <summary>
		/// Gets the channel information with specified channel number.
		/// </summary>
		/// <param name="ch">The channel number</param>
		public Channel GetChannel(int ch)
		{
			// List.Find returns the first channel with a matching number, or null if there is
			// none; later duplicates are never returned.
			return this.Channel.Find(channel => { return channel.Ch == ch; });
		}
	}
}
