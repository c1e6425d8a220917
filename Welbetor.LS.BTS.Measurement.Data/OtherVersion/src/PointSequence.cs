/*
 * Chooses one of five point-placement methods by a string and keeps a separate list for each
 * method. Only the list that matches the chosen method is written to XML or read from it.
 * SerializeToXml writes the method as an attribute, followed by that list's child elements.
 * DeserializeFromXml reads the method first, empties all five lists, then fills only the matching
 * one. Clear returns to the fixed-position method with all lists empty.
 */
using System.Collections.Generic;
using System.Xml.Linq;
using Welbetor.LS.BTS.Portal;

namespace Welbetor.LS.BTS.Measurement.Data
{
	public class PointSequence : IXmlDataSerializable
	{
		public static readonly XName ELEMENT_NAME = XmlUtil.NS + "PointSequence";

		/// <summary>
		/// These strings are both the allowed values of Method and the text stored in the Method
		/// attribute, so changing one stops existing XML with the old text from matching.
		/// </summary>
		public const string METHOD_FIXEDPOSITION = "FixedPosition";
		public const string METHOD_CELLCOUNT = "CellCount";
		public const string METHOD_CELLSEARCH = "CellSearch";
		public const string METHOD_TILEDPOSITION = "TiledPosition";
		public const string METHOD_PARTIALTILEDPOSITION = "PartialTiledPosition";

		/// <summary>
		/// New instances start with the fixed-position method, which is also what Clear restores.
		/// </summary>
		string _Method = METHOD_FIXEDPOSITION;
		List<FixedPosition> _FixedPosition = new List<FixedPosition>();
		List<CellCount> _CellCount = new List<CellCount>();
		List<CellSearch> _CellSearch = new List<CellSearch>();
		List<TiledPosition> _TiledPosition = new List<TiledPosition>();
		List<PartialTiledPosition> _PartialTiledPosition = new List<PartialTiledPosition>();


		public PointSequence()
		{
		}

		public string Method
		{
			get { return _Method; }
			set { _Method = value; }
		}
		public List<FixedPosition> FixedPosition
		{
			get { return _FixedPosition; }
		}
		public List<CellCount> CellCount
		{
			get { return _CellCount; }
		}
		public List<CellSearch> CellSearch
		{
			get { return _CellSearch; }
		}
		public List<TiledPosition> TiledPosition
		{
			get { return _TiledPosition; }
		}
		public List<PartialTiledPosition> PartialTiledPosition
		{
			get { return _PartialTiledPosition; }
		}

		public XElement SerializeToXml()
		{
			XNamespace ns = XmlUtil.NS;
			XElement element = new XElement(ELEMENT_NAME,
				new XAttribute(ns + "Method", _Method));
			// Lists for the other methods stay in memory but are not written, so their contents
			// are lost after a round trip through XML.
			switch (_Method)
			{
				case METHOD_FIXEDPOSITION:
					foreach (FixedPosition fp in _FixedPosition)
					{
						element.Add(fp.SerializeToXml());
					}
					break;
				case METHOD_CELLCOUNT:
					foreach (CellCount cc in _CellCount)
					{
						element.Add(cc.SerializeToXml());
					}
					break;
				case METHOD_CELLSEARCH:
					foreach (CellSearch cs in _CellSearch)
					{
						element.Add(cs.SerializeToXml());
					}
					break;
				case METHOD_TILEDPOSITION:
					foreach (TiledPosition tp in _TiledPosition)
					{
						element.Add(tp.SerializeToXml());
					}
					break;
				case METHOD_PARTIALTILEDPOSITION:
					foreach (PartialTiledPosition ptp in _PartialTiledPosition)
					{
						element.Add(ptp.SerializeToXml());
					}
					break;
				default:
					// Any other Method string, null included, reaches this default and stops
					// serialization.
					throw new InvalidMeasurementSettingException("Invalid PointSequence.Method value.");
			}
			return element;
		}
		public void DeserializeFromXml(XElement element)
		{
			// Method has to be read before the switch below, because it decides which child
			// elements are loaded.
			XmlUtil.GetAttributeValue(element, ".", "Method", out _Method);
			_FixedPosition.Clear();
			_CellCount.Clear();
			_CellSearch.Clear();
			_TiledPosition.Clear();
			_PartialTiledPosition.Clear();
			// An unrecognized Method matches no case here, so all five lists stay empty, whereas
			// SerializeToXml throws for the same value.
			switch (_Method)
			{
				case METHOD_FIXEDPOSITION:
					foreach (XElement node in element.Elements(Welbetor.LS.BTS.Measurement.Data.FixedPosition.ELEMENT_NAME))
					{
						FixedPosition fp = new FixedPosition();
						fp.DeserializeFromXml(node);
						_FixedPosition.Add(fp);
					}
					break;
				case METHOD_CELLCOUNT:
					foreach (XElement node in element.Elements(Welbetor.LS.BTS.Measurement.Data.CellCount.ELEMENT_NAME))
					{
						CellCount cp = new CellCount();
						cp.DeserializeFromXml(node);
						_CellCount.Add(cp);
					}
					break;
				case METHOD_CELLSEARCH:
					foreach (XElement node in element.Elements(Welbetor.LS.BTS.Measurement.Data.CellSearch.ELEMENT_NAME))
					{
						CellSearch cs = new CellSearch();
						cs.DeserializeFromXml(node);
						_CellSearch.Add(cs);
					}
					break;
				case METHOD_TILEDPOSITION:
					foreach (XElement node in element.Elements(Welbetor.LS.BTS.Measurement.Data.TiledPosition.ELEMENT_NAME))
					{
						TiledPosition tp = new TiledPosition();
						tp.DeserializeFromXml(node);
						_TiledPosition.Add(tp);
					}
					break;
				case METHOD_PARTIALTILEDPOSITION:
					foreach (XElement node in element.Elements(Welbetor.LS.BTS.Measurement.Data.PartialTiledPosition.ELEMENT_NAME))
					{
						PartialTiledPosition ptp = new PartialTiledPosition();
						ptp.DeserializeFromXml(node);
						_PartialTiledPosition.Add(ptp);
					}
					break;
			}
		}
		/// <summary>
		/// Goes through the public properties, which return the same list instances, so the lists
		/// are emptied in place and any outside references see the change.
		/// </summary>
		public void Clear()
		{
			this.Method = METHOD_FIXEDPOSITION;
			this.FixedPosition.Clear();
			this.CellCount.Clear();
			this.CellSearch.Clear();
			this.TiledPosition.Clear();
			this.PartialTiledPosition.Clear();
		}
	}
}
