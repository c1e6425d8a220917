using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

using Welbetor.LS.BTS.Portal;

namespace Welbetor.LS.BTS.Measurement.Data
{
    /// <summary>
    /// 3D Fluorescence Acquisition action in a step.
    /// 蛍光観察(3D)取得アクションのデータを格納する型です。
    /// </summary>
    public class ActionAcquire3D : ActionItem, IHasChannelInAction, IActionAcquire3D, IMeasurementRecordAction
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

            // MIP, UseSoftFocus and ImageProcessing are optional attributes, written only when
            // they have a value so a reader can tell "unset" from false or empty.
            if (_MIP.HasValue)
            {
                element.Add(new XAttribute(ns + "MIP", _MIP));
            }

            if (_UseSoftFocus.HasValue)
            {
                element.Add(new XAttribute(ns + "UseSoftFocus", _UseSoftFocus));
            }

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

            _Ch.Clear();
            XmlUtil.GetAttributeValue(element, ".", "XOffset", out _XOffset);
            XmlUtil.GetAttributeValue(element, ".", "YOffset", out _YOffset);
            XmlUtil.GetAttributeValue(element, ".", "AFShiftBase", out _AFShiftBase);
            XmlUtil.GetAttributeValue(element, ".", "TopDistance", out _TopDistance);
            XmlUtil.GetAttributeValue(element, ".", "BottomDistance", out _BottomDistance);
            XmlUtil.GetAttributeValue(element, ".", "SliceLength", out _SliceLength);

            bool value;
            // A missing MIP or UseSoftFocus attribute becomes null, even though a new object
            // starts with UseSoftFocus false, so a round trip of an unset value gives null.
            _MIP = XmlUtil.GetAttributeValue(element, ".", "MIP", out value) ? (bool?)value : null;
            _UseSoftFocus = XmlUtil.GetAttributeValue(element, ".", "UseSoftFocus", out value) ? (bool?)value : null;
            string s;
            // ImageProcessing stays null when the attribute is absent, which IsWirte3D reads as
            // "no image processing chosen".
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
        public static readonly XName ELEMENT_NAME = XmlUtil.NS + "ActionAcquire3D";
        /// <summary>
        /// The description to display in list.
        /// 一覧の表示名を表す文字列です。
        /// </summary>
        public override string Description
        {
            get { return "3D Fluorescence Acquisition"; }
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
        public double TopDistance { 
            get { return _TopDistance; }
            set { _TopDistance = value; }
        }
        /// <summary>
        /// Gets or sets Bottom Z distance to AF level.
        /// AFレベルから下方向へのZ移動距離を取得または設定します。
        /// </summary>
        public double BottomDistance { 
            get { return _BottomDistance; }
            set { _BottomDistance = value; }
        }
        /// <summary>
        /// Gets or sets slice length for Z distance.
        /// Z移動距離のスライス長を取得または設定します。
        /// </summary>
        public double SliceLength { 
            get { return _SliceLength; }
            set { _SliceLength = value; }
        }
        bool? _MIP;
        /// <summary>
        /// Gets or sets MIP(Maximum Intensity Projection) for Z-Slice processing as  ImageProcess setting item.
        /// </summary>
        public bool? MIP
        {
            get { return _MIP; }
            set { _MIP = value; }
        }
        /// <summary>
        /// Starts as false rather than null, so a freshly built object serializes an explicit
        /// UseSoftFocus attribute.
        /// </summary>
        bool? _UseSoftFocus = false;
        /// <summary>
        /// Gets or sets whether AF will not be executed before the measurement.
        /// AFを使用しないかどうかを取得または設定します。
        /// </summary>
        public bool? UseSoftFocus
        {
            get { return _UseSoftFocus; }
            set { _UseSoftFocus = value; }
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

        // IMeasurementRecordAction: the projection kind follows ImageProcessing (null for slices).
        public string ActionName { get { return ELEMENT_NAME.LocalName; } }
        public string ZImageProcessing { get { return this.ImageProcessing; } }
        public bool IsMIP { get { return this.ImageProcessing == Data.ImageProcessing.MAXIMUM; } }
        public bool IsSum { get { return this.ImageProcessing == Data.ImageProcessing.SUM; } }
        public bool IsProjection { get { return this.ImageProcessing != null; } }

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
            get
            {
                // 3D output is written only when MIP is explicitly false, or when neither MIP nor
                // ImageProcessing is set; MIP true, or MIP null with ImageProcessing set, gives no
                // 3D output.
                if (((this.MIP != null) && this.MIP == false) || (this.MIP == null && this.ImageProcessing == null))
                {
                    // Even then at least two slices are needed; a single slice is written as a
                    // plain image.
                    return GetZSliceCount() > 1;
                }

                return false;
            }
        }
        public override bool IsAction3D { get { return true; } }

        public override double? GetZOffset()
        {
            // A null UseSoftFocus is treated the same as false, so AF runs and the stack starts at
            // AFShiftBase plus BottomDistance; for example base 5 and bottom -10 gives -5.
            if (!UseSoftFocus.HasValue || (UseSoftFocus.HasValue && !(bool)UseSoftFocus))
            {
                return AFShiftBase + BottomDistance;
            }
            else
            {
                // With soft focus on there is no fixed Z offset to report.
                return null;
            }
        }

        public int GetZSliceCount()
        {
            return GetZSliceCount(TopDistance, BottomDistance, SliceLength);
        }

        public override int GetConnectedAction()
        {
            // 3D 蛍光は、コネクトアクションを持たない
            // 3D FL can not link other actions.
            return -2;
        }

        public override LiveOption GetLiveOption()
        {
            return null;
        }

        /// <summary>
        /// Counts slices by stepping from bottom up to and including top; for example bottom -10,
        /// top 10, step 5 gives -10, -5, 0, 5, 10, which is 5 slices. Top below bottom gives 0. A
        /// step of zero or less counts only the bottom slice. Floating-point sums can
        /// drop the last slice when the step does not add up exactly.
        /// </summary>
        internal static int GetZSliceCount(double top, double bottom, double step)
        {
            int sliceCount = 0;
            for (double i = bottom; i <= top; i += step)
            {
                sliceCount++;
                if (step <= 0)
                {
                    break;
                }
            }

            return sliceCount;
        }
    }
}
