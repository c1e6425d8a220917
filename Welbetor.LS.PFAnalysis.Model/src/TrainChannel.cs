using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Welbetor.LS.PF.ModelCommon;

namespace Welbetor.LS.PFAnalysis.Model
{
    /// <summary>
    /// A channel a deep-learning model is trained on, with the light sources and the emission
    /// filter it was measured with.
    /// </summary>
    [Serializable]
    public class TrainChannel : ICloneable
    {
        public const string Element_Name = "TrainChannel";

        public Channel Channel { get; set; }

        public List<string> LightSourceList { get; set; } = new List<string>();

        public string EmissionFilter { get; set; } = "";

        public TrainChannel()
        {
        }

        /// <summary>
        /// Takes the light sources and the emission filter of the measured channel.
        /// </summary>
        public TrainChannel(Channel channel, Welbetor.LS.PFData.MetaData.Channel metaChannel)
        {
            // metaChannel and its LightSourceList must not be null. Light source names keep the
            // measured order, and a channel with no emission filter gets "".
            Channel = channel;
            foreach (var light in metaChannel.LightSourceList)
            {
                LightSourceList.Add(light.Item1.Name);
            }
            EmissionFilter = metaChannel.EmissionFilter == null ? "" : metaChannel.EmissionFilter.Name;
        }

        /// <summary>
        /// Light sources and emission filter, e.g. "LED405+LED488,BP447"; channels measured alike
        /// give the same text.
        /// </summary>
        public override string ToString()
        {
            // Order counts: the same light sources listed in another order give different text. No
            // light sources and no filter give ",".
            return string.Join("+", LightSourceList) + "," + EmissionFilter;
        }

        public static TrainChannel GetInstance(XElement element)
        {
            XNamespace ns = PFSchemaUtil.NS;
            var result = new TrainChannel();
            var channel = element.Element(ns + Channel.Element_Name);
            if (channel != null)
            {
                result.Channel = Channel.GetInstance(channel);
            }
            // LightSource children in document order; none gives an empty list, never null.
            result.LightSourceList = element.Elements(ns + "LightSource").Select(item => item.Value).ToList();
            // A missing attribute reads as "", matching the constructor's default.
            result.EmissionFilter = (string)element.Attribute(ns + "EmissionFilter") ?? "";
            return result;
        }

        public XElement GetElement()
        {
            XNamespace ns = PFSchemaUtil.NS;
            var element = new XElement(ns + Element_Name);
            // Written even when empty; a null EmissionFilter writes no attribute and reads back as
            // "".
            element.SetAttributeValue(ns + "EmissionFilter", EmissionFilter);
            // Channel is optional; GetInstance leaves it null when the element is absent.
            if (Channel != null)
            {
                element.Add(Channel.GetElement());
            }
            foreach (var light in LightSourceList)
            {
                element.Add(new XElement(ns + "LightSource", light));
            }
            return element;
        }

        public object Clone()
        {
            // Copies the list and the Channel, so the clone shares no changeable state with this
            // one.
            return new TrainChannel
            {
                Channel = Channel?.Clone() as Channel,
                LightSourceList = new List<string>(LightSourceList),
                EmissionFilter = EmissionFilter,
            };
        }
    }

    /// <summary>
    /// The channels of a train setting, in input order, with the field and Z targets they were taken with.
    /// </summary>
    [Serializable]
    public class TrainChannelList : List<TrainChannel>, ICloneable
    {
        public const string Element_Name = "TrainChannelList";

        public FTargetEnum FTarget { get; set; }

        public ZTargetEnum ZTarget { get; set; }

        public TTargetEnum TTarget { get; set; }

        public static TrainChannelList GetInstance(XElement element)
        {
            XNamespace ns = PFSchemaUtil.NS;
            var result = new TrainChannelList();
            // A missing target attribute keeps that enum's zero value; an unknown name makes
            // Enum.Parse throw.
            var fTarget = element.Attribute(ns + "FTarget");
            if (fTarget != null)
            {
                result.FTarget = (FTargetEnum)Enum.Parse(typeof(FTargetEnum), fTarget.Value);
            }
            var zTarget = element.Attribute(ns + "ZTarget");
            if (zTarget != null)
            {
                result.ZTarget = (ZTargetEnum)Enum.Parse(typeof(ZTargetEnum), zTarget.Value);
            }
            var tTarget = element.Attribute(ns + "TTarget");
            if (tTarget != null)
            {
                result.TTarget = (TTargetEnum)Enum.Parse(typeof(TTargetEnum), tTarget.Value);
            }
            foreach (var item in element.Elements(ns + TrainChannel.Element_Name))
            {
                result.Add(TrainChannel.GetInstance(item));
            }
            return result;
        }

        public XElement GetElement()
        {
            XNamespace ns = PFSchemaUtil.NS;
            var result = new XElement(ns + Element_Name);
            // Targets are always written by member name, so GetInstance parses them back.
            result.SetAttributeValue(ns + "FTarget", FTarget);
            result.SetAttributeValue(ns + "ZTarget", ZTarget);
            result.SetAttributeValue(ns + "TTarget", TTarget);
            foreach (var item in this)
            {
                result.Add(item.GetElement());
            }
            return result;
        }

        public object Clone()
        {
            // The targets are properties of the list itself, so they are copied alongside the
            // cloned items.
            var ret = new TrainChannelList { FTarget = FTarget, ZTarget = ZTarget, TTarget = TTarget };
            ret.AddRange(this.Select(item => item.Clone() as TrainChannel));
            return ret;
        }
    }
}
