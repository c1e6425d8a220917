/*
 * Selects how measurement points are obtained through the Method string and keeps a separate
 * settings list for each of the five supported methods. Only the list matching Method is written
 * to and read from XML. On read, every list is cleared first, so the lists for other methods come
 * back empty. An unknown Method throws when writing, but when reading it just leaves every list
 * empty. OverlappingPixels exposes the overlap of the first tiled entry, and Clear returns the
 * instance to its freshly constructed state.
 */
using System.Linq;
using System.Xml.Linq;
using System.Collections.Generic;
using Welbetor.LS.BTS.Portal;

namespace Welbetor.LS.BTS.Measurement.Data
{
    /// <summary>
    /// 測定ポイント情報
    /// </summary>
    public class PointSequence : IXmlDataSerializable
    {
        // Each measurement method
        public const string METHOD_FIXEDPOSITION = "FixedPosition";
        /// <summary>
        /// These strings are written verbatim into the Method attribute and matched
        /// case-sensitively on read. Renaming one stops previously saved XML with the old value
        /// from loading its point data.
        /// </summary>
        public const string METHOD_CELLCOUNT = "CellCount";
        public const string METHOD_CELLSEARCH = "CellSearch";
        public const string METHOD_TILEDPOSITION = "TiledPosition";
        public const string METHOD_PARTIALTILEDPOSITION = "PartialTiledPosition";
        /// <summary>
        /// 測定ポイント抽出方法。
        /// </summary>
        private string _Method = METHOD_FIXEDPOSITION;

        /// <summary>
        /// 固定位置測定情報
        /// </summary>
        private List<FixedPosition> _FixedPosition = new List<FixedPosition>();

        /// <summary>
        /// セル数指定情報
        /// </summary>
        private List<CellCount> _CellCount = new List<CellCount>();

        /// <summary>
        /// 自動計数情報
        /// </summary>
        private List<CellSearch> _CellSearch = new List<CellSearch>();

        /// <summary>
        /// タイル連結設定情報
        /// </summary>
        private List<TiledPosition> _TiledPosition = new List<TiledPosition>();

        /// <summary>
        /// Partial tileing information
        /// </summary>
        private List<PartialTiledPosition> _PartialTiledPosition = new List<PartialTiledPosition>();

        /// <summary>
        /// A new instance uses the fixed-position method with all five lists empty.
        /// </summary>
        public PointSequence() { }


        public string Method
        {
            get { return _Method; }
            set { _Method = value; }
        }

        /// <summary>
        /// The lists are exposed without setters. Entries may sit in several lists at once, but
        /// only the list selected by Method is serialized.
        /// </summary>
        public List<FixedPosition> FixedPosition { get { return _FixedPosition; } }

        public List<CellCount> CellCount { get { return _CellCount; } }

        public List<CellSearch> CellSearch { get { return _CellSearch; } }

        public List<TiledPosition> TiledPosition { get { return _TiledPosition; } }

        public List<PartialTiledPosition> PartialTiledPosition
        {
            get { return _PartialTiledPosition; }
        }

        #region シリアライズ

        public static readonly XName ELEMENT_NAME = XmlUtil.NS + "PointSequence";

        public XElement SerializeToXml()
        {
            XNamespace ns = XmlUtil.NS;

            XElement element = new XElement(ELEMENT_NAME,
                new XAttribute(ns + "Method", _Method)
            );

            // Only the current method's entries are emitted; data in the other lists is dropped
            // from the XML.
            switch (_Method)
            {
                case METHOD_FIXEDPOSITION:
                    foreach (var fixedPosition in _FixedPosition)
                        element.Add(fixedPosition.SerializeToXml());
                    break;

                case METHOD_CELLCOUNT:
                    foreach (var cellCount in _CellCount)
                        element.Add(cellCount.SerializeToXml());
                    break;

                case METHOD_CELLSEARCH:
                    foreach (var cellSearch in _CellSearch)
                        element.Add(cellSearch.SerializeToXml());
                    break;

                case METHOD_TILEDPOSITION:
                    foreach (var tiledPosition in _TiledPosition)
                        element.Add(tiledPosition.SerializeToXml());
                    break;

                case METHOD_PARTIALTILEDPOSITION:
                    foreach (var tiledPosition in _PartialTiledPosition)
                        element.Add(tiledPosition.SerializeToXml());
                    break;
                default:
                    // A null Method also reaches this branch, because a string switch has no case
                    // that matches null.
                    throw new InvalidMeasurementSettingException("Invalid PointSequence.Method value.");

            }

            return element;
        }

        public void DeserializeFromXml(XElement element)
        {

            // Method must be read first, since it decides which child elements are loaded below.
            XmlUtil.GetAttributeValue(element, ".", "Method", out _Method);

            // All five lists are emptied whatever the method, so stale entries from earlier use
            // never survive a load.
            _FixedPosition.Clear();
            _CellCount.Clear();
            _CellSearch.Clear();
            _TiledPosition.Clear();
            _PartialTiledPosition.Clear();

            // There is no default branch. An unrecognised Method is kept as read, and with no
            // points loaded a later SerializeToXml will throw.
            switch (_Method)
            {
                case METHOD_FIXEDPOSITION:
                    foreach (XElement fixedPositionElement in element.Elements(Welbetor.LS.BTS.Measurement.Data.FixedPosition.ELEMENT_NAME))
                    {
                        var fixedPosition = new FixedPosition();
                        fixedPosition.DeserializeFromXml(fixedPositionElement);
                        _FixedPosition.Add(fixedPosition);
                    }
                    break;

                case METHOD_CELLCOUNT:
                    foreach (XElement cellCountElement in element.Elements(Welbetor.LS.BTS.Measurement.Data.CellCount.ELEMENT_NAME))
                    {
                        var cellCount = new CellCount();
                        cellCount.DeserializeFromXml(cellCountElement);
                        _CellCount.Add(cellCount);
                    }
                    break;

                case METHOD_CELLSEARCH:
                    foreach (XElement cellSearchElement in element.Elements(Welbetor.LS.BTS.Measurement.Data.CellSearch.ELEMENT_NAME))
                    {
                        var cellSearch = new CellSearch();
                        cellSearch.DeserializeFromXml(cellSearchElement);
                        _CellSearch.Add(cellSearch);
                    }
                    break;

                case METHOD_TILEDPOSITION:
                    foreach (XElement tiledPositionElement in element.Elements(Welbetor.LS.BTS.Measurement.Data.TiledPosition.ELEMENT_NAME))
                    {
                        var tiledPosition = new TiledPosition();
                        tiledPosition.DeserializeFromXml(tiledPositionElement);
                        _TiledPosition.Add(tiledPosition);
                    }
                    break;

                case METHOD_PARTIALTILEDPOSITION:
                    foreach (XElement tiledPositionElement in element.Elements(Welbetor.LS.BTS.Measurement.Data.PartialTiledPosition.ELEMENT_NAME))
                    {
                        var tiledPosition = new PartialTiledPosition();
                        tiledPosition.DeserializeFromXml(tiledPositionElement);
                        _PartialTiledPosition.Add(tiledPosition);
                    }
                    break;

            }
        }

        public int? OverlappingPixels
        {
            get
            {
                // Only the first tiled entry is consulted. Example: an overlap of 20 returns 20,
                // while 0 or a negative value returns null.
                if (Method == METHOD_TILEDPOSITION && TiledPosition.Count > 0)
                {
                    var r = TiledPosition.First().OverlappingPixels;
                    if(r <= 0)
                    {
                        return null;
                    }
                    return r;
                }
                else if (Method == METHOD_PARTIALTILEDPOSITION && PartialTiledPosition.Count > 0)
                {
                    var r = PartialTiledPosition.First().OverlappingPixels;
                    if(r <= 0)
                    {
                        return null;
                    }
                    return r;
                }
                // Any other method, or a tiled method with no entries, has no overlap value.
                return null;
            }

        }
        #endregion

        /// <summary>
        /// 測定ポイント情報を全てクリアします。
        /// </summary>
        public void Clear()
        {
            // This leaves the same state a new instance starts with: the default method and five
            // empty lists.
            this.Method = METHOD_FIXEDPOSITION;
            this.FixedPosition.Clear();
            this.CellCount.Clear();
            this.CellSearch.Clear();
            this.TiledPosition.Clear();
            this.PartialTiledPosition.Clear();
        }
    }
}
