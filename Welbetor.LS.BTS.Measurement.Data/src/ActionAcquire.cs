/*
 * Holds the settings of one 2D fluorescence acquisition step: stage offsets, whether soft focus is
 * ignored, a link to another action, optional live options and the channel numbers to capture.
 * SerializeToXml writes the scalar settings as attributes and each live option and channel as a
 * child element, and DeserializeFromXml reads the same layout back. The ActionItem overrides turn
 * these settings into the answers a run asks for. They give a Z offset only when soft focus is
 * ignored, the first live option if there is one, and a connection flag that holds only for a
 * positive ConnectedAction.
 */
namespace Welbetor.LS.BTS.Measurement.Data
{
    using System.Collections.Generic;
    using System.Xml.Linq;

    using Welbetor.LS.BTS.Portal;

    public class ActionAcquire : ActionItem, IHasChannelInAction, IActionAcquire, IMeasurementRecordAction
    {
        public static readonly XName ELEMENT_NAME = XmlUtil.NS + "ActionAcquire";

        double _XOffset;
        double _YOffset;
        double _ZOffset;
        int _ConnectedAction;
        /// <summary>
        /// Starts true for a new instance, but DeserializeFromXml sets it to false when the
        /// attribute is absent, so a loaded action and a freshly built one can differ.
        /// </summary>
        bool _IgnoreSoftFocus = true;
        List<LiveOption> _LiveOption = new List<LiveOption>();
        List<int> _Ch = new List<int>();

        public ActionAcquire()
        {
        }

        public override string Description { get { return "Fluorescence Acquisition"; } }

        public double XOffset
        {
            get { return _XOffset; }
            set { _XOffset = value; }
        }

        public double YOffset
        {
            get { return _YOffset; }
            set { _YOffset = value; }
        }
        public double ZOffset
        {
            get { return _ZOffset; }
            set { _ZOffset = value; }
        }

        public bool IgnoreSoftFocus
        {
            get { return _IgnoreSoftFocus; }
            set { _IgnoreSoftFocus = value; }
        }

        /// <summary>
        /// このAcquireにSofwareFocusが後続している場合は-1
        /// </summary>
        public int ConnectedAction
        {
            get { return _ConnectedAction; }
            set { _ConnectedAction = value; }
        }
        public List<LiveOption> LiveOption
        {
            get { return _LiveOption; }
            set { _LiveOption = value; }
        }
        /// <summary>
        /// There is no setter, so callers change channels through the returned list itself;
        /// ActionList.ReplaceCh relies on this to rewrite them in place.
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

        public override XElement SerializeToXml()
        {
            XNamespace ns = XmlUtil.NS;
            XElement e = new XElement(ELEMENT_NAME
                , new XAttribute(ns + "XOffset", _XOffset)
                , new XAttribute(ns + "YOffset", _YOffset)
                , new XAttribute(ns + "ZOffset", _ZOffset)
                , new XAttribute(ns + "IgnoreSoftFocus", _IgnoreSoftFocus)
                , new XAttribute(ns + "ConnectedAction", _ConnectedAction)
                );

            foreach (var item in LiveOption)
            {
                e.Add(item.SerializeToXml());
            }
            foreach (var item in _Ch)
            {
                e.Add(new XElement(ns + "Ch", item));
            }

            return e;
        }

        public override void DeserializeFromXml(XElement element)
        {
            XNamespace ns = XmlUtil.NS;

            // Channels are emptied first so that a reload replaces them, while the live options
            // parsed below are appended to whatever LiveOption already holds.
            this._Ch.Clear();

            XmlUtil.GetAttributeValue(element, ".", "XOffset", out _XOffset);
            XmlUtil.GetAttributeValue(element, ".", "YOffset", out _YOffset);
            XmlUtil.GetAttributeValue(element, ".", "ZOffset", out _ZOffset);

            bool attr;
            _IgnoreSoftFocus = (XmlUtil.GetAttributeValue(element, ".", "IgnoreSoftFocus", out attr)) ? attr : false;
            int attr2;
            // A missing ConnectedAction becomes -2, the same value
            // ActionSoftFocus.GetConnectedAction returns; like 0 and -1, it leaves
            // IsConnectedLiveOption false.
            _ConnectedAction = (XmlUtil.GetAttributeValue(element, ".", "ConnectedAction", out attr2)) ? attr2 : -2;

            foreach (var item in element.Elements(Data.LiveOption.ELEMENT_NAME))
            {
                var _opt = new LiveOption();
                _opt.DeserializeFromXml(item);
                LiveOption.Add(_opt);
            }
            foreach (var item in element.Elements(ns + "Ch"))
            {
                int ch;
                XmlUtil.GetElementValue(item, ".", out ch);
                _Ch.Add(ch);
            }
        }

        public override bool HasLiveOption
        {
            get
            {
                // The null test is needed because the LiveOption setter accepts any list,
                // including null.
                return (this._LiveOption != null && this._LiveOption.Count > 0);
            }
        }

        public override bool IsConnectedLiveOption { get { return (ConnectedAction > 0); } }

        public override bool IsWrite { get { return true; } }

        public override bool IsWirte3D { get { return false; } }

        public override bool IsAction3D { get { return false; } }

        /// <summary>
        /// Example: IgnoreSoftFocus true with ZOffset 2.5 gives 2.5, while IgnoreSoftFocus false
        /// gives null whatever ZOffset holds.
        /// </summary>
        public override double? GetZOffset()
        {
            if (!this.IgnoreSoftFocus)
            {
                return null;
            }

            return this.ZOffset;
        }

        public override int GetConnectedAction()
        {
            return this.ConnectedAction;
        }

        /// <summary>
        /// Only the first live option is reported; any further entries are still serialized but are
        /// not returned here.
        /// </summary>
        public override LiveOption GetLiveOption()
        {
            if (!this.HasLiveOption)
            {
                return null;
            }

            return LiveOption[0];
        }
    }
}
