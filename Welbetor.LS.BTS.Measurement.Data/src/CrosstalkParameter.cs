/*
 * Holds the filter and fluorophore lists for crosstalk data and converts them to and from one XML
 * element. Serialization writes a Version attribute, then each EMFilter element, then each
 * Fluorophore element, with each item writing itself through its own SerializeToXml.
 * Deserialization empties both lists and rebuilds them from the matching child elements.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;

using Welbetor.LS.BTS.Measurement.Data;
using Welbetor.LS.BTS.Portal;

namespace Welbetor.LS.BTS.Measurement.Data
{
    public class CrosstalkParameter : IXmlDataSerializable
    {
        #region Constants

        private const decimal CURRENT_VERSION = 1.0m;
        public static readonly XName ELEMENT_NAME = XmlUtil.NS + "CrosstalkParameter";

        #endregion

        #region Public Properties

        private decimal _Version = 1.0m;
        public decimal Version
        {
            get { return _Version; }
            set { _Version = value; }
        }

        private List<EMFilter> _EMFilterList = new List<EMFilter>();
        public List<EMFilter> EMFilterList
        {
            get { return _EMFilterList; }
            set { _EMFilterList = value; }
        }
        private List<Fluorophore> _FluorophoreList = new List<Fluorophore>();
        public List<Fluorophore> FluorophoreList
        {
            get { return _FluorophoreList; }
            set { _FluorophoreList = value; }
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// A null list is skipped, so when both lists are null the element carries only Version.
        /// </summary>
        public XElement SerializeToXml()
        {
            XNamespace ns = XmlUtil.NS;

            // Version comes from the property, which defaults to 1.0.
            var element = new XElement(ELEMENT_NAME, new XAttribute(ns + "Version", Version));

            if (EMFilterList != null)
            {
                foreach (var item in EMFilterList)
                    element.Add(item.SerializeToXml());
            }

            if (FluorophoreList != null)
            {
                foreach (var item in FluorophoreList)
                    element.Add(item.SerializeToXml());
            }

            return element;
        }

        public void DeserializeFromXml(XElement element)
        {
            // Clearing first means a repeated load replaces earlier content rather than adding to
            // it.
            _EMFilterList.Clear();
            _FluorophoreList.Clear();

            XmlUtil.GetAttributeValue(element, ".", "Version", out _Version);

            // Elements picks only direct children with this name, so filters and fluorophores are
            // both found even if they are interleaved in the input.
            foreach (XElement xml in element.Elements(EMFilter.ELEMENT_NAME))
            {
                EMFilter data = new EMFilter();
                data.DeserializeFromXml(xml);
                _EMFilterList.Add(data);
            }

            foreach (XElement xml in element.Elements(Fluorophore.ELEMENT_NAME))
            {
                Fluorophore data = new Fluorophore();
                data.DeserializeFromXml(xml);
                _FluorophoreList.Add(data);
            }
        }
        #endregion
    }
}
