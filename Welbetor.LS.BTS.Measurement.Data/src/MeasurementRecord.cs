/*
 * Represents one measurement log entry: a type code, a timestamp, a text value and a set of
 * optional position, index and processing attributes. SerializeToXml writes Type and Time as
 * attributes and Value as element text. It then adds each optional attribute only when its field
 * is non-null. DeserializeFromXml reads Type and Time directly and sets each optional field to
 * null whenever the attribute call returns false. IsImage, IsConnectedImage and Priority classify
 * a record by its Type string alone.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using Welbetor.LS.BTS.Portal;

namespace Welbetor.LS.BTS.Measurement.Data
{
    public class MeasurementRecord : IXmlDataSerializable, ILog
    {
        public static readonly XName ELEMENT_NAME = XmlUtil.NS + "MeasurementRecord";

        // Fields
        private string _Type;
        private DateTime _Time;
        private int? _Column;
        private int? _Row;
        private int? _TimePoint;
        private int? _FieldIndex;
        private int? _PartialTileIndex;
        private int? _TileXIndex;
        private int? _TileYIndex;
        private int? _ZIndex;
        private int? _Ch;
        private double? _X;
        private double? _Y;
        private double? _Z;
        private double? _MIPTopZ;
        private double? _MIPBottomZ;
        private int? _TimelineIndex;
        private int? _ActionIndex;
        private string _Action;
        private string _ZImageProcessing;
        private double? _ZTop;
        private double? _ZBottom;
        /// <summary>
        /// Stored as the element's text content, not as an attribute.
        /// </summary>
        private string _Value;

        // Properties
        public string Type { get { return _Type; } set { _Type = value; } }
        public DateTime Time { get { return _Time; } set { _Time = value; } }
        public int? Column { get { return _Column; } set { _Column = value; } }
        public int? Row { get { return _Row; } set { _Row = value; } }
        public int? TimePoint { get { return _TimePoint; } set { _TimePoint = value; } }
        public int? FieldIndex { get { return _FieldIndex; } set { _FieldIndex = value; } }
        public int? PartialTileIndex { get { return _PartialTileIndex; } set { _PartialTileIndex = value; } }
        public int? TileXIndex { get { return _TileXIndex; } set { _TileXIndex = value; } }
        public int? TileYIndex { get { return _TileYIndex; } set { _TileYIndex = value; } }
        public int? ZIndex { get { return _ZIndex; } set { _ZIndex = value; } }
        public int? Ch { get { return _Ch; } set { _Ch = value; } }
        public double? X { get { return _X; } set { _X = value; } }
        public double? Y { get { return _Y; } set { _Y = value; } }
        public double? Z { get { return _Z; } set { _Z = value; } }
        public double? MIPTopZ { get { return _MIPTopZ; } set { _MIPTopZ = value; } }
        public double? MIPBottomZ { get { return _MIPBottomZ; } set { _MIPBottomZ = value; } }
        public int? TimelineIndex { get { return _TimelineIndex; } set { _TimelineIndex = value; } }
        public int? ActionIndex { get { return _ActionIndex; } set { _ActionIndex = value; } }
        public string Action { get { return _Action; } set { _Action = value; } }
        public string ZImageProcessing { get { return _ZImageProcessing; } set { _ZImageProcessing = value; } }
        public double? ZTop { get { return _ZTop; } set { _ZTop = value; } }
        public double? ZBottom { get { return _ZBottom; } set { _ZBottom = value; } }
        public string Value { get { return _Value; } set { _Value = value; } }

        /// <summary>
        /// Type must be set, since XAttribute rejects a null value with ArgumentNullException. Time
        /// goes through XAttribute's DateTime conversion. A null Value adds no text node, because
        /// XElement ignores null content.
        /// </summary>
        public XElement SerializeToXml()
        {
            XNamespace ns = XmlUtil.NS;
            XElement elm = new XElement(ELEMENT_NAME
                                       , new XAttribute(ns + "Type", _Type)
                                       , new XAttribute(ns + "Time", _Time)
                                       , _Value);
            // Only null is skipped, so a zero is still written; for example, Ch = 0 produces a Ch
            // attribute of "0".
            if (_Column != null) elm.Add(new XAttribute(ns + "Column", _Column.Value));
            if (_Row != null) elm.Add(new XAttribute(ns + "Row", _Row.Value));
            if (_TimePoint != null) elm.Add(new XAttribute(ns + "TimePoint", _TimePoint.Value));
            if (_FieldIndex != null) elm.Add(new XAttribute(ns + "FieldIndex", _FieldIndex.Value));
            if (_ZIndex != null) elm.Add(new XAttribute(ns + "ZIndex", _ZIndex.Value));
            if (_Ch != null) elm.Add(new XAttribute(ns + "Ch", _Ch.Value));
            if (_X != null) elm.Add(new XAttribute(ns + "X", _X.Value));
            if (_Y != null) elm.Add(new XAttribute(ns + "Y", _Y.Value));
            if (_Z != null) elm.Add(new XAttribute(ns + "Z", _Z.Value));
            if (_PartialTileIndex != null) elm.Add(new XAttribute(ns + "PartialTileIndex", _PartialTileIndex.Value));
            if (_TileXIndex != null) elm.Add(new XAttribute(ns + "TileXIndex", _TileXIndex.Value));
            if (_TileYIndex != null) elm.Add(new XAttribute(ns + "TileYIndex", _TileYIndex.Value));
            if (_MIPTopZ != null) elm.Add(new XAttribute(ns + "MIPTopZ", _MIPTopZ.Value));
            if (_MIPBottomZ != null) elm.Add(new XAttribute(ns + "MIPBottomZ", _MIPBottomZ.Value));
            if (_TimelineIndex != null) elm.Add(new XAttribute(ns + "TimelineIndex", _TimelineIndex.Value));
            if (_ActionIndex != null) elm.Add(new XAttribute(ns + "ActionIndex", _ActionIndex.Value));
            // Any non-null string is written, and only null leaves the attribute out.
            if (_Action != null) elm.Add(new XAttribute(ns + "Action", _Action));
            if (_ZImageProcessing != null) elm.Add(new XAttribute(ns + "ZImageProcessing", _ZImageProcessing));
            if (_ZTop != null) elm.Add(new XAttribute(ns + "ZTop", _ZTop.Value));
            if (_ZBottom != null) elm.Add(new XAttribute(ns + "ZBottom", _ZBottom.Value));

            return elm;
        }

        public void DeserializeFromXml(XElement element)
        {
            // Type and Time are read without checking the returned flag, unlike the optional
            // attributes below.
            XmlUtil.GetAttributeValue(element, ".", "Type", out _Type);
            XmlUtil.GetAttributeValue(element, ".", "Time", out _Time);
            // element.Value joins all text inside the element; for records written by
            // SerializeToXml, that is exactly Value.
            _Value = element.Value;

            // These scratch variables are reused by every line below, which is safe because each
            // conditional reads its variable straight after its own call.
            int i;
            double d;
            string s;

            // For example, an element without Row makes the call return false, so _Row becomes
            // null rather than keeping the scratch value.
            _Column = XmlUtil.GetAttributeValue(element, ".", "Column", out i) ? i : (int?)null;
            _Row = XmlUtil.GetAttributeValue(element, ".", "Row", out i) ? i : (int?)null;
            _TimePoint = XmlUtil.GetAttributeValue(element, ".", "TimePoint", out i) ? i : (int?)null;
            _FieldIndex = XmlUtil.GetAttributeValue(element, ".", "FieldIndex", out i) ? i : (int?)null;
            _ZIndex = XmlUtil.GetAttributeValue(element, ".", "ZIndex", out i) ? i : (int?)null;
            _Ch = XmlUtil.GetAttributeValue(element, ".", "Ch", out i) ? i : (int?)null;
            _X = XmlUtil.GetAttributeValue(element, ".", "X", out d) ? d : (double?)null;
            _Y = XmlUtil.GetAttributeValue(element, ".", "Y", out d) ? d : (double?)null;
            _Z = XmlUtil.GetAttributeValue(element, ".", "Z", out d) ? d : (double?)null;
            _PartialTileIndex = XmlUtil.GetAttributeValue(element, ".", "PartialTileIndex", out i) ? i : (int?)null;
            _TileXIndex = XmlUtil.GetAttributeValue(element, ".", "TileXIndex", out i) ? i : (int?)null;
            _TileYIndex = XmlUtil.GetAttributeValue(element, ".", "TileYIndex", out i) ? i : (int?)null;
            _MIPTopZ = XmlUtil.GetAttributeValue(element, ".", "MIPTopZ", out d) ? d : (double?)null;
            _MIPBottomZ = XmlUtil.GetAttributeValue(element, ".", "MIPBottomZ", out d) ? d : (double?)null;
            _TimelineIndex = XmlUtil.GetAttributeValue(element, ".", "TimelineIndex", out i) ? i : (int?)null;
            _ActionIndex = XmlUtil.GetAttributeValue(element, ".", "ActionIndex", out i) ? i : (int?)null;
            _Action = XmlUtil.GetAttributeValue(element, ".", "Action", out s) ? s : null;
            _ZImageProcessing = XmlUtil.GetAttributeValue(element, ".", "ZImageProcessing", out s) ? s : null;
            _ZTop = XmlUtil.GetAttributeValue(element, ".", "ZTop", out d) ? d : (double?)null;
            _ZBottom = XmlUtil.GetAttributeValue(element, ".", "ZBottom", out d) ? d : (double?)null;
        }

        /// <summary>
        /// The comparison is exact and case-sensitive, so "img" counts as neither type.
        /// </summary>
        public bool IsImage
        {
            get { return Type == "IMG" || Type == "CIMG"; }
        }

        public bool IsConnectedImage
        {
            get { return Type == "CIMG"; }
        }

        /// <summary>
        /// A single static table shared by all records maps known type codes to ranks.
        /// </summary>
        private static Dictionary<string, int> PriorityDic = new Dictionary<string, int>()
        {
            { "IMG", 0 },
            { "CIMG", 1 }
        };

        public int Priority
        {
            // For example, "IMG" gives 0, "CIMG" gives 1 and any other type gives 65535, so known
            // image types have the lowest numbers. A null Type makes ContainsKey throw
            // ArgumentNullException.
            get { return PriorityDic.ContainsKey(Type) ? PriorityDic[Type] : 65535; }
        }
    }
}
