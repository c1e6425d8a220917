/*
 * Holds an ordered list of Channel objects plus two flags, and converts the whole set to and from
 * one XML element in the ICMSchemaUtil.NS namespace. GetInstance builds a fresh list and fills it
 * from an element. GetElement writes the flags as namespace-qualified attributes, followed by one
 * child element per channel, so the two methods form a round-trip pair. Clone gives an independent
 * copy whose channels are cloned one by one.
 */
using Welbetor.LS.ICM.Util;
using System;
using System.Collections.Generic;
using System.Xml.Linq;

namespace Welbetor.LS.ICM.Models.ModelData.Schema
{
    [Serializable]
    public class ChannelList : List<Channel>, ICloneable
    {
        public const string Element_Name = "ChannelList";

        bool doShutterManagement;
        bool doLaserEnhancement;

        public bool DoShutterManagement
        {
            get { return doShutterManagement; }
            set { doShutterManagement = value; }
        }

        public bool DoLaserEnhancement
        {
            get { return doLaserEnhancement; }
            set { doLaserEnhancement = value; }
        }

        public static ChannelList GetInstance(XElement element)
        {
            var p = new ChannelList();
            p.SetValuesFromXElement(element, ICMSchemaUtil.NS);
            return p;
        }

        public XElement GetElement()
        {
            XNamespace ns = ICMSchemaUtil.NS;
            var element = new XElement(ns + Element_Name);
            element.SetAttributeValue(ns + "DoShutterManagement", this.DoShutterManagement);
            element.SetAttributeValue(ns + "DoLaserEnhancement", this.DoLaserEnhancement);

            for (int i = 0; i < this.Count; i++)
            {
                element.Add(this[i].GetElement());
            }

            return element;
        }

        void SetValuesFromXElement(XElement element, XNamespace ns)
        {
            // A missing attribute sets the flag to false instead of keeping the current value. A
            // present attribute goes through the XAttribute bool cast, which throws
            // FormatException for text that is not a boolean such as true, false, 1 or 0.
            var doShutterManagement = element.Attribute(ns + "DoShutterManagement");
            if (doShutterManagement != null)
            {
                this.DoShutterManagement = (bool)doShutterManagement;
            }
            else
            {
                this.DoShutterManagement = false;
            }

            var doLaserEnhancement = element.Attribute(ns + "DoLaserEnhancement");
            if (doLaserEnhancement != null)
            {
                this.DoLaserEnhancement = (bool)doLaserEnhancement;
            }
            else
            {
                this.DoLaserEnhancement = false;
            }

            // Only children named Channel.Element_Name in the same namespace are read, and any
            // other child is ignored. Channels are appended, so the list keeps document order.
            foreach (var item in element.Elements(ns + Channel.Element_Name))
            {
                this.Add(Channel.GetInstance(item));
            }
        }

        #region ICloneable メンバー

        public object Clone()
        {
            var r = new ChannelList()
            {
                DoShutterManagement = this.DoShutterManagement,
                DoLaserEnhancement = this.DoLaserEnhancement,
            };

            // Each Channel is cloned through its own Clone, so changes to the copy's channels do
            // not reach the original.
            foreach (var item in this)
            {
                r.Add((Channel)item.Clone());
            }

            return r;
        }

        #endregion

    }
}
