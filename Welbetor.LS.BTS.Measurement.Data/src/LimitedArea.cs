/*
 * Holds one acquisition region, stored as an offset pair plus a bottom width and height, for the
 * condition string in Condition, and converts it to and from an XML element. SerializeToXml writes
 * flat attributes, and DeserializeFromXml reads them back, accepting either of two names for the
 * width and height. A copy comes from a memberwise clone. Its fields are numbers, a decimal and a
 * string, so the copy holds no mutable objects in common with the source.
 */
using System;
using System.Xml.Linq;
using System.Xml.Schema;
using Welbetor.LS.BTS.Portal;


namespace Welbetor.LS.BTS.Measurement.Data
{
    /// <summary>
    /// A limited acquisition area of the well bottom for a given condition.
    /// </summary>
    public class LimitedArea : IXmlDataSerializable, ICloneable
    {
        #region Version
        /// <summary>
        /// Current version.
        /// Now supported the values up to two decimal places.
        /// </summary>		
        static readonly decimal CURRENT_VERSION = 1.0M;

        /// <summary>
        /// Element name of this data.
        /// </summary>
        public static readonly XName ELEMENT_NAME = XmlUtil.NS + "LimitedArea";
        #endregion

        private const string PATH_KEY = "LimitedArea";

        public const string WATERIMMERSION = "WaterImmersion";


        private string _Condition;
        private double _WellBottomWidth;
        private double _WellBottomHeight;
        private double _HorizontalOffset;
        private double _VerticalOffset;
       
        /// <summary>
        /// A new instance starts at CURRENT_VERSION. DeserializeFromXml reassigns it through its
        /// out argument.
        /// </summary>
        private decimal _Version = CURRENT_VERSION;

        public LimitedArea()
        {

        }

        /// <summary>
        /// Gets or sets the version of data.
        /// </summary>
        public decimal Version
        {
            get { return _Version; }
            set { _Version = value; }
        }

        public string Condition
        {
            get { return _Condition; }
            set { _Condition = value; }
        }

        public double WellBottomWidth
        {
            get { return _WellBottomWidth; }
            set { _WellBottomWidth = value; }
        }

        public double WellBottomHeight
        {
            get { return _WellBottomHeight; }
            set { _WellBottomHeight = value; }
        }

        public double HorizontalOffset
        {
            get { return _HorizontalOffset; }
            set { _HorizontalOffset = value; }
        }

        public double VerticalOffset
        {
            get { return _VerticalOffset; }
            set { _VerticalOffset = value; }
        }

        public XElement SerializeToXml()
        {
            XNamespace ns = XmlUtil.NS;
            // The XElement constructor skips null content, so a null Condition leaves the
            // attribute out. Width and height are written under the shorter names BottomWidth and
            // BottomHeight.
            XElement element = new XElement(ELEMENT_NAME,
                new XAttribute(ns + "Version", _Version),
                _Condition != null ? new XAttribute(ns + "Condition", _Condition) : null,
                new XAttribute(ns + "HorizontalOffset", _HorizontalOffset),
                new XAttribute(ns + "VerticalOffset", _VerticalOffset),
                new XAttribute(ns + "BottomWidth", _WellBottomWidth),
                new XAttribute(ns + "BottomHeight", _WellBottomHeight)
            );

            return element;
        }

        public void DeserializeFromXml(XElement element)
        {
            XmlUtil.GetAttributeValue(element, ".", "Version", out _Version);
            XmlUtil.GetAttributeValue(element, ".", "Condition", out _Condition);
            XmlUtil.GetAttributeValue(element, ".", "HorizontalOffset", out _HorizontalOffset);
            XmlUtil.GetAttributeValue(element, ".", "VerticalOffset", out _VerticalOffset);
            // The longer name WellBottomWidth is read first. BottomWidth, the name SerializeToXml
            // writes, is read only when that call returns false, so elements that use either name
            // load. Height follows the same order.
            if (!XmlUtil.GetAttributeValue(element, ".", "WellBottomWidth", out _WellBottomWidth))
                XmlUtil.GetAttributeValue(element, ".", "BottomWidth", out _WellBottomWidth);
            if (!XmlUtil.GetAttributeValue(element, ".", "WellBottomHeight", out _WellBottomHeight))
                XmlUtil.GetAttributeValue(element, ".", "BottomHeight", out _WellBottomHeight);
        }

        /// <summary>
        /// This only casts Clone's result. A memberwise copy already gives every field its own
        /// value here.
        /// </summary>
        public LimitedArea DeepCopy()
        {
            return (LimitedArea)Clone();
        }

        public object Clone()
        {
            return this.MemberwiseClone();
        }
    }
}
