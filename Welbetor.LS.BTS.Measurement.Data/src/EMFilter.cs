/*
 * Describes one emission filter by camera, acquisition, transmittance and wavelength bounds,
 * together with the ISDM entries it holds, and maps all of it to one XML element. Scalar fields
 * become attributes, and each ISDM serializes itself as a child element.
 */
using System.Collections.Generic;
using System.Xml.Linq;

using Welbetor.LS.BTS.Measurement.Data;
using Welbetor.LS.BTS.Portal;

namespace Welbetor.LS.BTS.Measurement.Data
{
    public class EMFilter : IXmlDataSerializable
    {
        #region Public Properties

        public static readonly XName ELEMENT_NAME = XmlUtil.NS + "EMFilter";

        private int _FilterID;
        public int FilterID
        {
            get { return _FilterID; }
            set { _FilterID = value; }
        }
         
        private int _CameraID;
        public int CameraID
        {
            get { return _CameraID; }
            set { _CameraID = value; }
        }

        private string _Acquisition;
        public string Acquisition
        {
            get { return _Acquisition; }
            set { _Acquisition = value; }
        }
        
        private double _AverageTransmittance;
        public double AverageTransmittance
        {
            get { return _AverageTransmittance; }
            set { _AverageTransmittance = value; }
        }

        private int _MinWaveLength;
        public int MinWaveLength
        {
            get { return _MinWaveLength; }
            set { _MinWaveLength = value; }
        }

        private int _MaxWaveLength;
        public int MaxWaveLength
        {
            get { return _MaxWaveLength; }
            set { _MaxWaveLength = value; }
        }

        /// <summary>
        /// Starts as an empty list, so deserialization can clear and fill it without creating a new
        /// one.
        /// </summary>
        private List<ISDM> _DMList = new List<ISDM>();
        public List<ISDM> DMList
        {
            get { return _DMList; }
            set { _DMList = value; }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// All six attributes are written every time. Acquisition must not be null, because an
        /// XAttribute cannot take a null value. ISDM children follow in list order, and a null list
        /// writes none.
        /// </summary>
        public XElement SerializeToXml()
        {
            XNamespace ns = XmlUtil.NS;

            var element = new XElement(ELEMENT_NAME,
                new XAttribute(ns + "FilterID", _FilterID),
                new XAttribute(ns + "CameraID", _CameraID),
                new XAttribute(ns + "Acquisition", _Acquisition),
                new XAttribute(ns + "AverageTransmittance", _AverageTransmittance),
                new XAttribute(ns + "MinWaveLength", _MinWaveLength),
                new XAttribute(ns + "MaxWaveLength", _MaxWaveLength));

            if (_DMList != null)
            {
                foreach (var item in _DMList)
                    element.Add(item.SerializeToXml());
            }

            return element;
        }

        /// <summary>
        /// Clearing first means a reload replaces the previous ISDM entries instead of adding to
        /// them. Attributes are read under the same names they were written with. Only direct ISDM
        /// children are taken, so ISDM elements nested deeper are ignored.
        /// </summary>
        public void DeserializeFromXml(XElement element)
        {
            _DMList.Clear();

            XmlUtil.GetAttributeValue(element, ".", "FilterID", out _FilterID);
            XmlUtil.GetAttributeValue(element, ".", "CameraID", out _CameraID);
            XmlUtil.GetAttributeValue(element, ".", "Acquisition", out _Acquisition);
            XmlUtil.GetAttributeValue(element, ".", "AverageTransmittance", out _AverageTransmittance);
            XmlUtil.GetAttributeValue(element, ".", "MinWaveLength", out _MinWaveLength);
            XmlUtil.GetAttributeValue(element, ".", "MaxWaveLength", out _MaxWaveLength);

            foreach (XElement xml in element.Elements(ISDM.ELEMENT_NAME))
            {
                ISDM data = new ISDM();
                data.DeserializeFromXml(xml);
                _DMList.Add(data);
            }
        }
        #endregion
    }
}
