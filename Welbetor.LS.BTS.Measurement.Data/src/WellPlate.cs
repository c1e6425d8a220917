/*
 * Describes a well plate, with its name, product ID, usage, density unit, grid size, description
 * and a list of WellData entries, and stores it as an XML file. SerializeToXml and
 * DeserializeFromXml map the plate to a WellPlate element with WellData children. SaveFile and
 * LoadFile wrap them with document I/O through XmlUtil and, when asked, first check the document
 * against XmlUtil.BTSSchema. A validation failure raises InvalidWellPlateException before anything
 * is written on save or read into a plate on load.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using System.Xml.Schema;
using Welbetor.LS.BTS.Portal;

namespace Welbetor.LS.BTS.Measurement.Data
{
    public class WellPlate : IXmlDataSerializable
    {
        // Element/Attribute Names
        public static readonly XName ELEMENT_NAME = XmlUtil.NS + "WellPlate";

        // For usage
        public const string FILE_EXTENSION = @".wpi";
        const string PATH_KEY = @"WellPlateInfo";
        
        // Default Columns And Rows
        const int DEFAULT_COLUMNS = 12;
        /// <summary>
        /// Default grid of 12 columns by 8 rows, i.e. 96 wells, used until set or overwritten by
        /// deserialization.
        /// </summary>
        const int DEFAULT_ROWS = 8;

        public WellPlate()
        {

        }

        // Version
        const decimal CURRENT_VERSION = 1.0m;
        /// <summary>
        /// Serialized as the Version attribute; deserializing overwrites it with the file's value.
        /// </summary>
        decimal _Version = CURRENT_VERSION;

        public decimal Version
        {
            get { return _Version; }
            set { _Version = value; }
        }

        string _Name;
        int _ProductID;
        string _Usage;
        string _DensityUnit;
        int _Columns = DEFAULT_COLUMNS;
        int _Rows = DEFAULT_ROWS;
        string _Description;
        List<WellData> _WellData = new List<WellData>();

        public string Name
        {
            get { return _Name; }
            set { _Name = value; }
        }

        public int ProductID
        {
            get { return _ProductID; }
            set { _ProductID = value; }
        }

        public string Usage
        {
            get { return _Usage; }
            set { _Usage = value; }
        }

        public string DensityUnit
        {
            get { return _DensityUnit; }
            set { _DensityUnit = value; }
        }

        public int Columns
        {
            get { return _Columns; }
            set { _Columns = value; }
        }

        public int Rows
        {
            get { return _Rows; }
            set { _Rows = value; }
        }

        public string Description
        {
            get { return _Description; }
            set { _Description = value; }
        }

        /// <summary>
        /// Getter only; the list is edited in place and is cleared on deserialization.
        /// </summary>
        public List<WellData> WellData
        {
            get { return _WellData; }
        }

        #region IXmlDataSerializable メンバ
        // シリアライズ
        public XElement SerializeToXml()
        {
            XNamespace ns = XmlUtil.NS;
            // Name, Usage and DensityUnit must be non-null, because XAttribute rejects null
            // values.
            XElement elem = new XElement(ELEMENT_NAME
                , new XAttribute(ns + "Version", _Version)
                , new XAttribute(ns + "Name", _Name)
                , new XAttribute(ns + "ProductID", _ProductID)
                , new XAttribute(ns + "Usage", _Usage)
                , new XAttribute(ns + "DensityUnit", _DensityUnit)
                , new XAttribute(ns + "Columns", _Columns)
                , new XAttribute(ns + "Rows", _Rows)
            );

            // Description is a child element and is always written; a null description gives an
            // empty element.
            elem.Add(new XElement(ns + "Description", _Description));
            foreach (WellData wellData in _WellData)
            {
                elem.Add(wellData.SerializeToXml());
            }

            return elem;
        }

        // デシリアライズ
        public void DeserializeFromXml(XElement element)
        {
            // Cleared so that reloading into an existing plate does not append to earlier well
            // data.
            _WellData.Clear();

            XmlUtil.GetAttributeValue(element, ".", "Version", out _Version);
            XmlUtil.GetAttributeValue(element, ".", "Name", out _Name);
            XmlUtil.GetAttributeValue(element, ".", "ProductID", out _ProductID);
            XmlUtil.GetAttributeValue(element, ".", "Usage", out _Usage);
            XmlUtil.GetAttributeValue(element, ".", "DensityUnit", out _DensityUnit);
            XmlUtil.GetAttributeValue(element, ".", "Columns", out _Columns);
            XmlUtil.GetAttributeValue(element, ".", "Rows", out _Rows);

            // Read from the Description child element rather than from an attribute.
            XmlUtil.GetElementValue(element, "bts:Description", out _Description);
            foreach (var dataElem in element.Elements(Welbetor.LS.BTS.Measurement.Data.WellData.ELEMENT_NAME))
            {
                var data = new WellData();
                data.DeserializeFromXml(dataElem);
                _WellData.Add(data);
            }
        }

        #endregion

        #region Utilities
        public void SaveFile(string filePath, bool validation)
        {
            XElement x_WellPlate = this.SerializeToXml();
            var doc = new XDocument(x_WellPlate);

            // Validation runs on the built document before saving, so an invalid plate throws and
            // no file is written.
            if (validation)
            {
                Validate(doc);
            }

            XmlUtil.SaveDocument(doc, filePath);
        }

        public static WellPlate LoadFile(string filePath, bool validation)
        {
            var doc = XmlUtil.LoadDocument(filePath);

            if (validation)
            {
                Validate(doc);
            }
            WellPlate data = new WellPlate();
            // doc.Element returns null when the root is not a WellPlate element in the XmlUtil
            // namespace.
            data.DeserializeFromXml(doc.Element(ELEMENT_NAME));
            return data;
        }

        static void Validate(XDocument doc)
        {
            var messages = new List<string>();
            // Only errors are collected; warnings reported by the schema check are ignored.
            doc.Validate(XmlUtil.BTSSchema, (sender, e) =>
            {
                if (e.Severity == XmlSeverityType.Error)
                {
                    messages.Add(e.Message);
                }
            });

            if (messages.Count > 0)
            {
                // The first message becomes the exception message and the full list goes into
                // Messages, so callers can show every schema error.
                throw new InvalidWellPlateException(messages[0])
                {
                    Messages = messages
                };
            }
        }

        #endregion

        #region Change Data
        public bool IsUsageSamplePlate
        {
            get
            {
                // Exact, case-sensitive match on Usage; a null Usage gives false.
                return (Usage == "SamplePlate");
            }
        }

        public bool IsUsageSecondPlate
        {
            get
            {
                return (Usage == "SecondPlate");
            }
        }


        /// <summary>
        /// Nameからデータを検索する。
        /// </summary>
        public WellData Find(string name)
        {
            // Returns the first entry with the given name, or null when none matches.
            return WellData.Find(data => data.Name == name);
        }


        #endregion
    }


    public class InvalidWellPlateException : Exception
    {
        #region Constructor
        public InvalidWellPlateException()
        {
        }

        public InvalidWellPlateException(string message)
            : base(message)
        {
        }
        #endregion

        /// <summary>
        /// Filled by Validate; null when the exception is constructed directly.
        /// </summary>
        public List<string> Messages
        {
            get;
            set;
        }
    }
}
