using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

using Welbetor.LS.BTS.Portal;

namespace Welbetor.LS.BTS.Measurement.Data
{
    /// <summary>
    /// Z-stack Bright-field/Phase-Contrast Acquisition action in a step.
    /// Z-stack明視野位相差観察取得アクションのデータを格納する型です。
    /// </summary>
    public class ActionAcquireBF3D : ActionItem, IHasChannelInAction, IActionAcquire3D, IMeasurementRecordAction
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
                new XAttribute(ns + "AFShiftBase", _AFShiftBase),
                new XAttribute(ns + "TopDistance", _TopDistance),
                new XAttribute(ns + "BottomDistance", _BottomDistance),
                new XAttribute(ns + "SliceLength", _SliceLength));
            // ImageProcessing is the only optional attribute here; this type has no MIP or
            // UseSoftFocus.
            if (_ImageProcessing != null)
            {
                element.Add(new XAttribute(ns + "ImageProcessing", _ImageProcessing));
            }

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

            // The channel list is cleared first, so reading into an existing object replaces its
            // channels instead of adding to them.
            _Ch.Clear();
            XmlUtil.GetAttributeValue(element, ".", "XOffset", out _XOffset);
            XmlUtil.GetAttributeValue(element, ".", "YOffset", out _YOffset);
            XmlUtil.GetAttributeValue(element, ".", "AFShiftBase", out _AFShiftBase);
            XmlUtil.GetAttributeValue(element, ".", "TopDistance", out _TopDistance);
            XmlUtil.GetAttributeValue(element, ".", "BottomDistance", out _BottomDistance);
            XmlUtil.GetAttributeValue(element, ".", "SliceLength", out _SliceLength);
            string s;
            // A missing ImageProcessing attribute reads back as null, which IsWirte3D needs in
            // order to report 3D output.
            _ImageProcessing = XmlUtil.GetAttributeValue(element, ".", "ImageProcessing", out s) ? s : null;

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
        public static readonly XName ELEMENT_NAME = XmlUtil.NS + "ActionAcquireBF3D";
        /// <summary>
        /// The description to display in list.
        /// 一覧の表示名を表す文字列です。
        /// </summary>
        public override string Description
        {
            get { return "Z-Stack Bright-field/Phase-Contrast Acquisition"; }
        }

        double _XOffset, _YOffset, _AFShiftBase, _TopDistance, _BottomDistance, _SliceLength;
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
        string _ImageProcessing;
        /// <summary>
        /// Gets or sets the setting value of MultiProcess/ImageProcess.
        /// MultiProcess/ImageProcessの設定値を取得または設定します。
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

        // IMeasurementRecordAction: the projection kind follows ImageProcessing (null for slices);
        // the bright-field projection is a minimum one, recorded under the MIP flag.
        public string ActionName { get { return ELEMENT_NAME.LocalName; } }
        public string ZImageProcessing { get { return this.ImageProcessing; } }
        public bool IsMIP { get { return this.ImageProcessing == Data.ImageProcessing.MINIMUM; } }
        public bool IsSum { get { return this.ImageProcessing == Data.ImageProcessing.SUM; } }
        public bool IsProjection { get { return this.ImageProcessing != null; } }

        /// <summary>
        /// Gets whether LiveOption has been specified.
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
            // 3D output is written only when no image processing is set and the stack has more
            // than one slice; for example top 4, bottom 0, slice 2 gives 3 slices.
            get { return this.ImageProcessing == null && GetZSliceCount() > 1; }
        }

        public override bool IsAction3D
        {
            get { return true; }
        }

        public override double? GetZOffset()
        {
            // This type has no soft-focus option, so the Z offset is always the stack bottom
            // relative to the AF shift base.
            return AFShiftBase + BottomDistance;
        }

        public int GetZSliceCount()
        {
            // The slice count uses the same shared loop as the fluorescence 3D action, so the same
            // zero-step and rounding rules apply.
            return ActionAcquire3D.GetZSliceCount(TopDistance, BottomDistance, SliceLength);
        }

        public override int GetConnectedAction()
        {
            // 明視野位相差Z-Stackは、コネクトアクションを持たない
            // BF Z-Stack can not link other actions
            return -2;
        }

        public override LiveOption GetLiveOption()
        {
            return null;
        }
    }
}
