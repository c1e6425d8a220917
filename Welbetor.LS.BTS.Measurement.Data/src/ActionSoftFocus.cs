/*
 * Holds the settings of a software focus step: stage offsets, an AF shift base, top and bottom
 * search distances, a slice length and the channels used. SerializeToXml writes the six numbers as
 * attributes and each channel as a Ch child element, and DeserializeFromXml reads that layout
 * back. Its ActionItem overrides describe a step that records nothing: no live option, no
 * WriteSpace allocation, no 3D action, no Z offset, and -2 as the connected action.
 */
namespace Welbetor.LS.BTS.Measurement.Data
{
    using System.Collections.Generic;
    using System.Xml.Linq;

    using Welbetor.LS.BTS.Portal;

    public class ActionSoftFocus : ActionItem, IHasChannelInAction
    {
        public static readonly XName ELEMENT_NAME = XmlUtil.NS + "ActionSoftFocus";

        double _XOffset;
        double _YOffset;
        double _AFShiftBase;
        double _TopDistance;
        double _BottomDistance;

        /// <summary>
        /// 一工程分かけて AF をするように指定する
        /// </summary>
        double _SliceLength;

        List<int> _Ch = new List<int>();

        public ActionSoftFocus()
        {
        }

        public override string Description
        {
            get { return "Software Focus"; }
        }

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

        public double AFShiftBase
        {
            get { return _AFShiftBase; }
            set { _AFShiftBase = value; }
        }

        public double TopDistance
        {
            get { return _TopDistance; }
            set { _TopDistance = value; }
        }

        public double BottomDistance
        {
            get { return _BottomDistance; }
            set { _BottomDistance = value; }
        }

        public double SliceLength
        {
            get { return _SliceLength; }
            set { _SliceLength = value; }
        }

        /// <summary>
        /// There is no setter, and the returned list is the stored one, so changes made through it,
        /// such as those from ActionList.ReplaceCh, alter this step.
        /// </summary>
        public List<int> Ch
        {
            get { return _Ch; }
        }

        public override XElement SerializeToXml()
        {
            XNamespace ns = XmlUtil.NS;
            XElement e = new XElement(ELEMENT_NAME
                , new XAttribute(ns + "XOffset", _XOffset)
                , new XAttribute(ns + "YOffset", _YOffset)
                , new XAttribute(ns + "AFShiftBase", _AFShiftBase)
                , new XAttribute(ns + "TopDistance", _TopDistance)
                , new XAttribute(ns + "BottomDistance", _BottomDistance)
                , new XAttribute(ns + "SliceLength", _SliceLength)
                );

            // Channel order is kept in the output, which matters to ActionItem.CompareChList.
            foreach (var item in _Ch)
            {
                e.Add(new XElement(ns + "Ch", item));
            }

            return e;
        }

        public override void DeserializeFromXml(XElement element)
        {
            XNamespace ns = XmlUtil.NS;

            // Emptied first so that repeated loads do not pile up channels; the Ch child elements
            // are then added in document order.
            _Ch.Clear();
            
            // Unlike ActionAcquire's flag and link, these numbers are read without checking the
            // returned success value.
            XmlUtil.GetAttributeValue(element, ".", "XOffset", out _XOffset);
            XmlUtil.GetAttributeValue(element, ".", "YOffset", out _YOffset);
            XmlUtil.GetAttributeValue(element, ".", "AFShiftBase", out _AFShiftBase);
            XmlUtil.GetAttributeValue(element, ".", "TopDistance", out _TopDistance);
            XmlUtil.GetAttributeValue(element, ".", "BottomDistance", out _BottomDistance);
            XmlUtil.GetAttributeValue(element, ".", "SliceLength", out _SliceLength);

            foreach (var item in element.Elements(ns + "Ch"))
            {
                int ch;
                XmlUtil.GetElementValue(item, ".", out ch);
                _Ch.Add(ch);
            }
        }

        public override bool HasLiveOption { get { return false; } }

        public override bool IsConnectedLiveOption { get { return false; } }

        /// <summary>
        /// False here, so this step does not ask for WriteSpace, in contrast to ActionAcquire.
        /// </summary>
        public override bool IsWrite { get { return false; } }

        public override bool IsWirte3D { get { return false; } }

        public override bool IsAction3D { get { return false; } }

        public override double? GetZOffset()
        {
            return null;
        }

        public override int GetConnectedAction()
        {
            // The same -2 that ActionAcquire stores when its ConnectedAction attribute is missing.
            return -2;
        }

        public override LiveOption GetLiveOption()
        {
            return null;
        }
    }
}
