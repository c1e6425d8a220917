/*
 * Pairs a filter ID with an average intensity and maps the two to attributes of a single XML
 * element that has no children.
 */
using System.Xml.Linq;

using Welbetor.LS.BTS.Measurement.Data;
using Welbetor.LS.BTS.Portal;

namespace Welbetor.LS.BTS.Measurement.Data
{
    public class FluorophoreIntensity : IXmlDataSerializable
    {
        #region Public Properties

        public static readonly XName ELEMENT_NAME = XmlUtil.NS + "FluorophoreIntensity";

        private int _FilterID;
        public int FilterID
        {
            get { return _FilterID; }
            set { _FilterID = value; }
        }

        private double _AverageIntensity;
        public double AverageIntensity
        {
            get { return _AverageIntensity; }
            set { _AverageIntensity = value; }
        }

        #endregion

        #region Public Methods

        public XElement SerializeToXml()
        {
            XNamespace ns = XmlUtil.NS;

            // Both values are always written, including zero.
            var element = new XElement(ELEMENT_NAME,
                new XAttribute(ns + "FilterID", _FilterID),
                new XAttribute(ns + "AverageIntensity", _AverageIntensity));
           
            return element;
        }

        public void DeserializeFromXml(XElement element)
        {
      
            // The return value of each read is ignored, so a missing attribute leaves whatever
            // XmlUtil assigns to the out parameter.
            XmlUtil.GetAttributeValue(element, ".", "FilterID", out _FilterID);
            XmlUtil.GetAttributeValue(element, ".", "AverageIntensity", out _AverageIntensity);
        }
        #endregion
    }
}
