/*
 * Holds a proportional flag and an ordered list of Point entries, and converts them to and from an
 * XML element. The flag becomes an attribute, and each point writes its own child element in list
 * order. Reading replaces the list with the child Point elements it finds.
 */
using System.Collections.Generic;
using System.Xml.Linq;
using Welbetor.LS.BTS.Portal;

namespace Welbetor.LS.BTS.Measurement.Data
{
	public class FixedPosition : IXmlDataSerializable
	{
		public static readonly XName ELEMENT_NAME = XmlUtil.NS + "FixedPosition";

		bool _IsProportional;
		List<Point> _Point = new List<Point>();

		public FixedPosition()
		{
		}

		public bool IsProportional
		{
			get { return _IsProportional; }
			set { _IsProportional = value; }
		}
		public List<Point> Point
		{
			get { return _Point; }
		}

		public XElement SerializeToXml()
		{
			XNamespace ns = XmlUtil.NS;
			XElement element = new XElement(ELEMENT_NAME,
				new XAttribute(ns + "IsProportional", _IsProportional));
			foreach (Point p in _Point)
			{
				element.Add(p.SerializeToXml());
			}
			return element;
		}
		public void DeserializeFromXml(XElement element)
		{
			// Clearing first makes a reload replace the points instead of adding them to ones left
			// from an earlier load.
			_Point.Clear();

			XmlUtil.GetAttributeValue(element, ".", "IsProportional", out _IsProportional);
			foreach (XElement node in element.Elements(Welbetor.LS.BTS.Measurement.Data.Point.ELEMENT_NAME))
			{
				Point p = new Point();
				p.DeserializeFromXml(node);
				_Point.Add(p);
			}
		}
	}
}
