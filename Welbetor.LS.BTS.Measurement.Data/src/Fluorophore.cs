/*
 * Names a fluorophore and lists its average intensity per filter. It is saved as one XML element
 * with a Name attribute and one FluorophoreIntensity child per list entry.
 */
using System.Collections.Generic;
using System.Xml.Linq;

using Welbetor.LS.BTS.Measurement.Data;
using Welbetor.LS.BTS.Portal;

namespace Welbetor.LS.BTS.Measurement.Data
{
    public class Fluorophore : IXmlDataSerializable
    {
        #region Public Properties

        public static readonly XName ELEMENT_NAME = XmlUtil.NS + "Fluorophore";

        private string _Name;
        public string Name
        {
            get { return _Name; }
            set { _Name = value; }
        }

        private List<FluorophoreIntensity> _FluorophoreIntensityList = new List<FluorophoreIntensity>();
        public List<FluorophoreIntensity> FluorophoreIntensityList
        {
            get { return _FluorophoreIntensityList; }
            set { _FluorophoreIntensityList = value; }
        }

        #endregion

        #region Public Methods

        public XElement SerializeToXml()
        {
            XNamespace ns = XmlUtil.NS;

            // Name must not be null, because XAttribute cannot take a null value. A null intensity
            // list writes no children.
            var element = new XElement(ELEMENT_NAME,
                new XAttribute(ns + "Name", _Name));

            if (_FluorophoreIntensityList != null)
            {
                foreach (var item in _FluorophoreIntensityList)
                    element.Add(item.SerializeToXml());
            }

            return element;
        }

        public void DeserializeFromXml(XElement element)
        {
            // Reloading replaces earlier entries. Each direct FluorophoreIntensity child becomes a
            // new item, in document order.
            _FluorophoreIntensityList.Clear();

            XmlUtil.GetAttributeValue(element, ".", "Name", out _Name);

            foreach (XElement xml in element.Elements(FluorophoreIntensity.ELEMENT_NAME))
            {
                FluorophoreIntensity data = new FluorophoreIntensity();
                data.DeserializeFromXml(xml);
                _FluorophoreIntensityList.Add(data);
            }
        }
        #endregion
    }
}
