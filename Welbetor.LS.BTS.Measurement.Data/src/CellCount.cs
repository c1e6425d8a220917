/*
 * Holds the per-spot cell count settings, three scalar values plus a nested CellRecognition, and
 * maps them to and from a CellCount element. SerializeToXml adds the recognition element after the
 * attributes. DeserializeFromXml reads the attributes and then passes the child CellRecognition
 * element to the existing recognition object.
 */
namespace Welbetor.LS.BTS.Measurement.Data
{
    using System.Xml.Linq;
    using Welbetor.LS.BTS.Portal;

    /// <summary>
    /// Measurementクラスの1スポットあたりの細胞カウント設定
    /// </summary>
    public class CellCount : IXmlDataSerializable
    {
        public static readonly XName ELEMENT_NAME = XmlUtil.NS + "CellCount";

        /// <summary>
        /// New objects require one cell, whereas CellSearch starts its CellNumber at -1.
        /// </summary>
        public const int DEFAULT_CELLNUMBER = 1;
        public const int DEFAULT_REPEATNUMBER = 1;

        bool _SearchEveryTime = false;
        int _CellNumber = DEFAULT_CELLNUMBER;
        int _RepeatNumber = DEFAULT_REPEATNUMBER;
        /// <summary>
        /// Created once with the object and never replaced, since the property has no setter;
        /// DeserializeFromXml fills this same instance, so a held reference sees the loaded values.
        /// </summary>
        CellRecognition _CellRecognition = new CellRecognition();

        public CellCount()
        { }

        /// <summary>
        /// 撮影順号：細胞管理番号
        /// (非対応)
        /// </summary>
        public bool SearchEveryTime
        {
            get { return _SearchEveryTime; }
            set { _SearchEveryTime = value; }
        }

        /// <summary>
        /// 必須細胞数
        /// </summary>
        public int CellNumber
        {
            get { return _CellNumber; }
            set { _CellNumber = value; }
        }

        /// <summary>
        /// 撮影リトライ回数
        /// (検体番号ごとの撮影が終了するまで その検体番号の撮影を繰り返し行う)
        /// (0の時はリトライを行わない SpecimenNo:1でのみ繰り返し可能)
        /// </summary>
        public int RepeatNumber
        {
            get { return _RepeatNumber; }
            set { _RepeatNumber = value; }
        }

        /// <summary>
        /// 細胞認識
        /// </summary>
        public CellRecognition CellRecognition
        {
            get { return _CellRecognition; }
        }


        public XElement SerializeToXml()
        {
            XNamespace ns = XmlUtil.NS;
            XElement _element = new XElement(ELEMENT_NAME
                , new XAttribute(ns + "SearchEveryTime", _SearchEveryTime)
                , new XAttribute(ns + "CellNumber", _CellNumber)
                , new XAttribute(ns + "RepeatNumber", _RepeatNumber)
                );

            _element.Add(_CellRecognition.SerializeToXml());

            return _element;
        }

        public void DeserializeFromXml(XElement element)
        {
            // All three values are read without checking the returned flag, unlike CellSearch,
            // which falls back to fixed values for CellNumber and ImageNumber.
            XmlUtil.GetAttributeValue(element, ".", "SearchEveryTime", out _SearchEveryTime);
            XmlUtil.GetAttributeValue(element, ".", "CellNumber", out _CellNumber);
            XmlUtil.GetAttributeValue(element, ".", "RepeatNumber", out _RepeatNumber);

            _CellRecognition.DeserializeFromXml(element.Element(Data.CellRecognition.ELEMENT_NAME));
        }
    }
}
