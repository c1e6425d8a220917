/*
 * Holds an ID, a name, a reflection flag and an average transmittance, written as four attributes
 * on one XML element. EMFilter serializes a list of these as its children.
 */
using System.Xml.Linq;

using Welbetor.LS.BTS.Measurement.Data;
using Welbetor.LS.BTS.Portal;

namespace Welbetor.LS.BTS.Measurement.Data
{
    public class ISDM : IXmlDataSerializable
    {
        #region Public Properties

        public static readonly XName ELEMENT_NAME = XmlUtil.NS + "ISDM";

        private int _ID;
        public int ID
        {
            get { return _ID; }
            set { _ID = value; }
        }
        
        private string _Name;
        public string Name
        {
            get { return _Name; }
            set { _Name = value; }
        }

        private bool _Reflection;
        public bool Reflection
        {
            get { return _Reflection; }
            set { _Reflection = value; }
        }

 
        private double _AverageTransmittance;
        public double AverageTransmittance
        {
            get { return _AverageTransmittance; }
            set { _AverageTransmittance = value; }
        }
       
        #endregion

        #region Public Methods

        public XElement SerializeToXml()
        {
            XNamespace ns = XmlUtil.NS;

            // Name must not be null, because XAttribute rejects null values. The bool is written
            // through XAttribute's usual conversion, as true or false.
            var element = new XElement(ELEMENT_NAME,
                new XAttribute(ns + "ID", _ID),
                new XAttribute(ns + "Name", _Name),
                new XAttribute(ns + "Reflection", _Reflection),
                new XAttribute(ns + "AverageTransmittance", _AverageTransmittance)); 
        
            return element;
        }

        public void DeserializeFromXml(XElement element)
        {
            // The results of the reads are not checked, so when an attribute is absent each field
            // takes whatever XmlUtil returns through the out parameter.
            XmlUtil.GetAttributeValue(element, ".", "ID", out _ID);
            XmlUtil.GetAttributeValue(element, ".", "Name", out _Name);
            XmlUtil.GetAttributeValue(element, ".", "Reflection", out _Reflection);
            XmlUtil.GetAttributeValue(element, ".", "AverageTransmittance", out _AverageTransmittance);

        }
        #endregion
    }
}
