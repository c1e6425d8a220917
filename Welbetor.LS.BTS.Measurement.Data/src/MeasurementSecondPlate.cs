/*
 * Stores a second plate's name and two well-plate file paths and maps them to and from a single
 * XML element in XmlUtil.NS. MeasurementDetail creates one instance per matching child element and
 * calls DeserializeFromXml on it, and it calls SerializeToXml on each instance when writing.
 */
using System.Xml.Linq;
using Welbetor.LS.BTS.Portal;

namespace Welbetor.LS.BTS.Measurement.Data
{
    public class MeasurementSecondPlate : IXmlDataSerializable
    {
        /// <summary>
        /// MeasurementDetail selects second-plate children by this name, so the name must differ
        /// from the sample-plate element name.
        /// </summary>
        public static readonly XName ELEMENT_NAME = XmlUtil.NS + "MeasurementSecondPlate";

        #region フィールド
        private string _Name = null;
        private string _WellPlateFileName = null;
        private string _WellPlateProductFileName = null;
        #endregion
        #region プロパティ
        /// <summary>
        /// SecondPlateのユーザ名を取得または設定します。
        /// </summary>
        public string Name
        {
            get { return _Name; }
            set { _Name = value; }
        }

        /// <summary>
        /// SecondPlateの情報を含むWellPlateファイルのパスを取得または設定します。
        /// </summary>
        public string WellPlateFileName
        {
            get { return _WellPlateFileName; }
            set { _WellPlateFileName = value; }
        }

        /// <summary>
        /// SecondPlateの情報を含むWellPlateファイルの絶対パスを取得または設定します。
        /// </summary>
        public string WellPlateProductFileName
        {
            get { return _WellPlateProductFileName; }
            set { _WellPlateProductFileName = value; }
        }
        #endregion

        #region IXmlDataSerializable メンバ
        /// <summary>
        /// このフィールド値をXMLにシリアライズします。
        /// </summary>
        /// <returns>XEmelent</returns>
        public XElement SerializeToXml()
        {
            XNamespace ns = XmlUtil.NS;

            // All three attributes are written unconditionally, and XAttribute throws
            // ArgumentNullException on a null value, so each property must be set before
            // serializing.
            return new XElement(ELEMENT_NAME,
                new XAttribute(ns + "Name", _Name),
                new XAttribute(ns + "WellPlateFileName", _WellPlateFileName),
                new XAttribute(ns + "WellPlateProductFileName", _WellPlateProductFileName)
                );
        }

        /// <summary>
        /// このフィールド値をXMLから逆シリアライズします。
        /// </summary>
        /// <param name="element">シリアライズされたインスタンスを含むXEmelent</param>
        public void DeserializeFromXml(XElement element)
        {
            // Each attribute goes straight into its field through XmlUtil's out parameter; the
            // helper's success result is not checked.
            XmlUtil.GetAttributeValue(element, ".", "Name", out _Name);
            XmlUtil.GetAttributeValue(element, ".", "WellPlateFileName", out _WellPlateFileName);
            XmlUtil.GetAttributeValue(element, ".", "WellPlateProductFileName", out _WellPlateProductFileName);
        }
        #endregion
    }
}
