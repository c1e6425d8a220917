/*
 * Holds the per-spot cell search settings, four scalar values plus a nested CellRecognition, and
 * maps them to and from a CellSearch element. Loading applies fallbacks to CellNumber and
 * ImageNumber only. Those two keep their defaults when absent, while the other attributes do not.
 */
namespace Welbetor.LS.BTS.Measurement.Data
{
    using System.Xml.Linq;
    using Welbetor.LS.BTS.Portal;

    /// <summary>
    /// Measurementクラスの1スポットあたりの細胞探索設定
    /// </summary>
    public class CellSearch : IXmlDataSerializable
    {
        public static readonly XName ELEMENT_NAME = XmlUtil.NS + "CellSearch";

        /// <summary>
        /// Differs from CellCount, whose default required cell number is 1.
        /// </summary>
        public const int DEFAULT_CELLNUMBER = -1;
        public const int DEFAULT_REPEATNUMBER = 1;
        public const int DEFAULT_IMAGENUMBER = 1;

        bool _SearchEveryTime = false;
        int _CellNumber = DEFAULT_CELLNUMBER;
        int _RepeatNumber = DEFAULT_REPEATNUMBER;
        int _ImageNumber = DEFAULT_IMAGENUMBER;
        CellRecognition _CellRecognition = new CellRecognition();

        public CellSearch()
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
        /// 但し、-1 の場合は無限を示す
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
        /// スポット領域内に細胞が見つからなかったとき、
        /// 何枚居取得するか指定
        /// </summary>
        public int ImageNumber
        {
            get { return _ImageNumber; }
            set { _ImageNumber = value; }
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
                , new XAttribute(ns + "ImageNumber", _ImageNumber)
                );

            _element.Add(_CellRecognition.SerializeToXml());

            return _element;
        }

        public void DeserializeFromXml(XElement element)
        {
            // These two are read without checking the returned flag, so no default is reapplied to
            // them.
            XmlUtil.GetAttributeValue(element, ".", "SearchEveryTime", out _SearchEveryTime);
            XmlUtil.GetAttributeValue(element, ".", "RepeatNumber", out _RepeatNumber);

            int attr;
            // The fallbacks -1 and 1 are written as literals equal to DEFAULT_CELLNUMBER and
            // DEFAULT_IMAGENUMBER, so changing a constant does not change what a missing attribute
            // loads as. Example: an element with only ImageNumber 3 loads CellNumber -1 and
            // ImageNumber 3.
            _CellNumber = (XmlUtil.GetAttributeValue(element, ".", "CellNumber", out attr)) ? attr : -1;
            _ImageNumber = (XmlUtil.GetAttributeValue(element, ".", "ImageNumber", out attr)) ? attr : 1;

            // Reloads the same CellRecognition instance that the property exposes; the child is
            // found by element name among the direct children.
            _CellRecognition.DeserializeFromXml(element.Element(Data.CellRecognition.ELEMENT_NAME));
        }
    }
}
