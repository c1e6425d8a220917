using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

using Welbetor.LS.BTS.Portal;

namespace Welbetor.LS.BTS.Measurement.Data
{
    /// <summary>
    /// Bright-field/Phase-Contrast Acquisition action in a step.
    /// 明視野位相差観察取得アクションのデータを格納する型です。
    /// </summary>
    public class ActionAcquireBF : ActionItem, IHasChannelInAction, IActionAcquire, IMeasurementRecordAction
    {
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
            XElement element = new XElement(ELEMENT_NAME,
                new XAttribute(ns + "XOffset", _XOffset),
                new XAttribute(ns + "YOffset", _YOffset),
                new XAttribute(ns + "ZOffset", _ZOffset));
            // Each LiveOption is written as its own child element before the Ch elements, and the
            // deserializer reads both kinds back by element name, so their order in the XML does
            // not matter on reading.
            foreach (var item in _LiveOption)
            {
                element.Add(item.SerializeToXml());
            }

            // One Ch element is written per channel number in list order; an empty list writes no
            // Ch elements at all.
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

            // Only the channel list is cleared before reading, so deserializing twice into the
            // same object accumulates LiveOption entries from both elements.
            _Ch.Clear();
            XmlUtil.GetAttributeValue(element, ".", "XOffset", out _XOffset);
            XmlUtil.GetAttributeValue(element, ".", "YOffset", out _YOffset);
            XmlUtil.GetAttributeValue(element, ".", "ZOffset", out _ZOffset);

            // LiveOption children are matched by the element name that LiveOption declares, not by
            // ns + "LiveOption".
            foreach (XElement item in element.Elements(Welbetor.LS.BTS.Measurement.Data.LiveOption.ELEMENT_NAME))
            {
                var Item = new LiveOption();
                Item.DeserializeFromXml(item);
                _LiveOption.Add(Item);
            }

            foreach (XElement item in element.Elements(ns + "Ch"))
            {
                // Each Ch element's text is read as an int into a fresh local, and that value is
                // appended whatever the read returned.
                int Item;
                XmlUtil.GetElementValue(item, ".", out Item);
                _Ch.Add(Item);
            }
        }
        /// <summary>
        /// XML namespace and name.
        /// XMLの名前空間と名称を表す値です。
        /// </summary>
        public static readonly XName ELEMENT_NAME = XmlUtil.NS + "ActionAcquireBF";
        /// <summary>
        /// The description to display in list.
        /// 一覧の表示名を表す文字列です。
        /// </summary>
        public override string Description
        {
            get { return "Bright-field/Phase-Contrast Acquisition"; }
        }

        double _XOffset, _YOffset, _ZOffset;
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
        /// Gets or sets Z-stage offset, in micrometer from general focus level.
        /// Zステージのオフセットを一般合焦位置からのマイクロメートル単位で取得または設定します。
        /// </summary>
        public double ZOffset
        {
            get { return _ZOffset; }
            set { _ZOffset = value; }
        }

        List<LiveOption> _LiveOption = new List<LiveOption>();
        /// <summary>
        /// Gets the array of LiveOption objects.
        /// LiveOptionオブジェクトの一覧を取得します。
        /// </summary>
        public List<LiveOption> LiveOption
        {
            get { return _LiveOption; }
            set { _LiveOption = value; }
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

        // IMeasurementRecordAction: a 2D acquisition records plain images, no Z projection.
        public string ActionName { get { return ELEMENT_NAME.LocalName; } }
        public string ZImageProcessing { get { return null; } }
        public bool IsMIP { get { return false; } }
        public bool IsSum { get { return false; } }
        public bool IsProjection { get { return false; } }

        /// <summary>
        /// Gets whether LiveOption has been specified.
        /// LiveOptionが指定されているかどうかを取得します。
        /// </summary>
        public override bool HasLiveOption
        {
            // The null check guards the setter, which accepts a null list; both null and empty
            // count as having no LiveOption.
            get { return this._LiveOption != null && this._LiveOption.Count > 0; }
        }

        /// <summary>
        /// Gets whether there is connection to Account.
        /// 計測アプリケーションとの接続があるかどうかを取得します。
        /// </summary>
        public override bool IsConnectedLiveOption
        {
            // Always false for this action even when LiveOption entries exist, so HasLiveOption
            // and IsConnectedLiveOption can differ.
            get { return false; }
        }
        public override bool IsWrite
        {
            get { return true; }
        }

        /// <summary>
        /// A single-plane bright-field action never writes 3D output and is never a 3D action.
        /// </summary>
        public override bool IsWirte3D { get { return false; } }

        public override bool IsAction3D { get { return false; } }

        /// <summary>
        /// The Z offset is returned as stored, so a value of zero still means an offset is present
        /// rather than no offset.
        /// </summary>
        public override double? GetZOffset()
        {
            return ZOffset;
        }

        /// <summary>
        /// Minus two is the value every action type here returns to say it links to no other
        /// action.
        /// </summary>
        public override int GetConnectedAction()
        {
            // 明視野位相差は、コネクトアクションを持たない
            // BF can not link other actions
            return -2;
        }

        /// <summary>
        /// Only the first LiveOption is returned; any further entries are kept and serialized but
        /// not exposed here.
        /// </summary>
        public override LiveOption GetLiveOption()
        {
            if (!HasLiveOption)
                return null;

            return this.LiveOption[0];
        }
    }
}
