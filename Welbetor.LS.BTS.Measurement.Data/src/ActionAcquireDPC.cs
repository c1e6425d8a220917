using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

using Welbetor.LS.BTS.Portal;

namespace Welbetor.LS.BTS.Measurement.Data
{
    /// <summary>
    /// DPC Acquisition action in a step.
    /// DPC(Digital Phase Contrast)モードの観察で取得したデータを格納する型です。
    /// </summary>
    public class ActionAcquireDPC : ActionItem, IHasChannelInAction, IActionAcquire3D
    {
        /// <summary>
        /// The default filter value; new objects start with this before any XML is read.
        /// </summary>
        public const string FILTER_TYPE_S = "S";

        /// <summary>
        /// Serialize this item to an XElement.
        /// このアクション情報のデータをXElementにシリアライズします。
        /// </summary>
        /// <returns>
        /// XElement that represents an ActionItem object.
        /// アクション情報を表すXElementオブジェクトを返します。
        /// </returns>
        public override XElement SerializeToXml()
        {
            XNamespace ns = XmlUtil.NS;
            // Every DPC attribute is always written, so even default values appear in the XML.
            XElement element = new XElement(ELEMENT_NAME,
                new XAttribute(ns + "XOffset", _XOffset),
                new XAttribute(ns + "YOffset", _YOffset),
                new XAttribute(ns + "AFShiftBase", _AFShiftBase),
                new XAttribute(ns + "TopDistance", _TopDistance),
                new XAttribute(ns + "BottomDistance", _BottomDistance),
                new XAttribute(ns + "SliceLength", _SliceLength),
                new XAttribute(ns + "SearchZCenter", _SearchZCenter),
                new XAttribute(ns + "DeltaZ", _DeltaZ),
                new XAttribute(ns + "Alpha", _Alpha),
                new XAttribute(ns + "Filter", _Filter),
                new XAttribute(ns + "Contrast", _Contrast));

            foreach (var item in _Ch)
            {
                element.Add(new XElement(ns + "Ch", item));
            }

            return element;
        }


        /// <summary>
        /// Deserialize content XElement to this item.
        /// XElementのデータをこのアクション情報にデシリアライズします。
        /// </summary>
        /// <param name="element">
        /// an XElement object that be deserialized.
        /// デシリアライズされたXElementオブジェクトを渡します。
        /// </param>
        public override void DeserializeFromXml(XElement element)
        {
            XNamespace ns = XmlUtil.NS;

            // Only the channel list is reset; any attribute missing from the element leaves
            // whatever value the field already held, such as the defaults on a new object.
            _Ch.Clear();
            XmlUtil.GetAttributeValue(element, ".", "XOffset", out _XOffset);
            XmlUtil.GetAttributeValue(element, ".", "YOffset", out _YOffset);
            XmlUtil.GetAttributeValue(element, ".", "AFShiftBase", out _AFShiftBase);
            XmlUtil.GetAttributeValue(element, ".", "TopDistance", out _TopDistance);
            XmlUtil.GetAttributeValue(element, ".", "BottomDistance", out _BottomDistance);
            XmlUtil.GetAttributeValue(element, ".", "SliceLength", out _SliceLength);
            XmlUtil.GetAttributeValue(element, ".", "SearchZCenter", out _SearchZCenter);
            XmlUtil.GetAttributeValue(element, ".", "DeltaZ", out _DeltaZ);
            XmlUtil.GetAttributeValue(element, ".", "Alpha", out _Alpha);
            XmlUtil.GetAttributeValue(element, ".", "Filter", out _Filter);
            XmlUtil.GetAttributeValue(element, ".", "Contrast", out _Contrast);

            foreach (XElement item in element.Elements(ns + "Ch"))
            {
                int Item;
                XmlUtil.GetElementValue(item, ".", out Item);
                _Ch.Add(Item);
            }
        }
        /// <summary>
        /// XML namespace and name.
        /// XMLの名前空間と名称を表す値です。
        /// </summary>
        public static readonly XName ELEMENT_NAME = XmlUtil.NS + "ActionAcquireDPC";
        /// <summary>
        /// The description to display in list.
        /// 一覧の表示名を表す文字列です。
        /// </summary>
        public override string Description
        {
            get { return "DPC Acquisition"; }
        }

        /// <summary>
        /// SliceLength starts at 1 and DeltaZ at 10 unless XML overrides them; the other doubles
        /// start at zero.
        /// </summary>
        double _XOffset, _YOffset, _AFShiftBase, _TopDistance, _BottomDistance, _SliceLength = 1, _DeltaZ = 10;
        /// <summary>
        /// Starts true, so a new DPC action reports no fixed Z offset until this is turned off.
        /// </summary>
        bool _SearchZCenter = true;
        /// <summary>
        /// Gets or sets XY-stage offset on X-axis, in micrometer from top-left corner of well.
        /// XYステージのX軸方向のオフセットをwell左上のマイクロメートル単位で取得または設定します。
        /// </summary>
        public double XOffset
        {
            get { return _XOffset; }
            set { _XOffset = value; }
        }
        /// <summary>
        /// Gets or sets XY-stage offset on Y-axis, in micrometer from top-left corner of well.
        /// XYステージのY軸方向のオフセットをwell左上のマイクロメートル単位で取得または設定します。
        /// </summary>
        public double YOffset
        {
            get { return _YOffset; }
            set { _YOffset = value; }
        }
        /// <summary>
        /// Gets or sets AutoFocusShiftBase value.
        /// AFシフト基準値を取得または設定します。
        /// </summary>
        public double AFShiftBase
        {
            get { return _AFShiftBase; }
            set { _AFShiftBase = value; }
        }
        /// <summary>
        /// Gets or sets Top Z distance to AF level.
        /// AFレベルから上方向へのZ移動距離を取得または設定します。
        /// </summary>
        public double TopDistance
        {
            get { return _TopDistance; }
            set { _TopDistance = value; }
        }
        /// <summary>
        /// Gets or sets Bottom Z distance to AF level.
        /// AFレベルから下方向へのZ移動距離を取得または設定します。
        /// </summary>
        public double BottomDistance
        {
            get { return _BottomDistance; }
            set { _BottomDistance = value; }
        }
        /// <summary>
        /// Gets or sets slice length for Z distance.
        /// Z移動距離のスライス長を取得または設定します。
        /// </summary>
        public double SliceLength
        {
            get { return _SliceLength; }
            set { _SliceLength = value; }
        }
        /// <summary>
        /// Gets or sets flag value for DPC center Z level.
        /// </summary>
        public bool SearchZCenter
        {
            get { return _SearchZCenter; }
            set { _SearchZCenter = value; }
        }
        /// <summary>
        /// Gets or sets Z distance for phase level acquisition.
        /// </summary>
        public double DeltaZ
        {
            get { return _DeltaZ; }
            set { _DeltaZ = value; }
        }
        double _Alpha = 3;
        /// <summary>
        /// Gets or set alpha value.
        /// </summary>
        public double Alpha
        {
            get { return _Alpha; }
            set { _Alpha = value; }
        }
        string _Filter = FILTER_TYPE_S;
        /// <summary>
        /// Gets or set filter setting value.
        /// </summary>
        public string Filter
        {
            get { return _Filter; }
            set { _Filter = value; }
        }
        double _Contrast = 0.01;
        /// <summary>
        /// Gets or set contrast base value.
        /// </summary>
        public double Contrast
        {
            get { return _Contrast; }
            set { _Contrast = value; }
        }

        string _ImageProcessing;
        /// <summary>
        /// Z image processing of IActionAcquire3D; DPC has none of its own, so it is not written
        /// to XML and stays null unless set.
        /// </summary>
        public string ImageProcessing
        {
            get { return this._ImageProcessing; }
            set { this._ImageProcessing = value; }
        }

        List<int> _Ch = new List<int>();
        /// <summary>
        /// Gets array of channel number.
        /// チャンネル番号の一覧を取得します。
        /// </summary>
        public List<int> Ch
        {
            get { return _Ch; }
        }

        /// <summary>
        /// Gets whether LiveOption has been specified.
        /// LiveOptionが指定されているかどうかを取得します。
        /// </summary>
        public override bool HasLiveOption
        {
            get { return false; }
        }

        /// <summary>
        /// Gets whether there is connection to Account.
        /// 計測アプリケーションとの接続があるかどうかを取得します。
        /// </summary>
        public override bool IsConnectedLiveOption
        {
            get { return false; }
        }
        public override bool IsWrite
        {
            get { return true; }
        }

        public override bool IsWirte3D
        {
            // DPC is counted as a 3D action but never writes 3D output.
            get { return false; }
        }
        public override bool IsAction3D { get { return true; } }

        public override double? GetZOffset()
        {
            // When the Z center is searched there is no fixed offset; otherwise it is the stack
            // bottom relative to the AF shift base, for example 2 plus -4 gives -2.
            if (!SearchZCenter)
            {
                return AFShiftBase + BottomDistance;
            }
            else
            {
                return null;
            }
        }

        public int GetZSliceCount()
        {
            // Always one slice, whatever TopDistance, BottomDistance and SliceLength hold.
            return 1;
        }

        public override int GetConnectedAction()
        {
            // DPCは、コネクトアクションを持たない
            // DPC can not link other actions.
            return -2;
        }

        public override LiveOption GetLiveOption()
        {
            return null;
        }
    }
}
